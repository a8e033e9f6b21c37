/*
 * Base for effects that EffectAttachment sets up with Init, then starts and stops.
 */
using UnityEngine;

public abstract class ISimpleEffect : MonoBehaviour
{
	public abstract void Init ();

	public abstract void StartEffect ();

	public abstract void StopEffect ();
}
