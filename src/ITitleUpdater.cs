/*
 * Base component whose UpdateDisplay does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class ITitleUpdater : MonoBehaviour
{
    public virtual void UpdateDisplay()
    {
    }
}
