/*
 * Base class with empty virtual Play and AnimWithSize hooks for subclasses to override.
 */
using UnityEngine;

public class ITitleAnim : MonoBehaviour
{
	public virtual void Play (string animName)
	{
		
	}

	public virtual void AnimWithSize ()
	{
		
	}
}
