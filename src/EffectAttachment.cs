/*
 * Drives the configured effects and particle systems from view lifecycle calls. OnViewInit runs
 * each effect's Init and resets the particles to hidden. OnViewEnterEnd starts the effects and
 * plays each particle system once, hiding it after its duration. OnViewExitBegin stops them all.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SYVORIX;

/// <summary>
/// Effect play when view enter and stop when exit.
/// </summary>
public class EffectAttachment : MonoBehaviour, SYVORIX.UIFrame.IAY_ViewAttachment
{
	[SerializeField]
	ISimpleEffect[] m_OnEnterEffects = new ISimpleEffect[0];

	[SerializeField]
	ParticleSystem[] m_OnEnterParticles = new ParticleSystem[0];

	void Start ()
	{
	}

	void OnViewInit ()
	{
		foreach (ISimpleEffect effect in m_OnEnterEffects) {
			effect.Init ();
		}
		foreach (ParticleSystem particle in m_OnEnterParticles) {
			// Rewinding and hiding here keeps every particle off until the enter animation has
			// finished.
			particle.time = 0;
			particle.Stop ();
			particle.gameObject.SetActive (false);
		}
	}

	IEnumerator StopParticleOnComplete (ParticleSystem particle)
	{
		// The extra 0.05 s lets the last burst end. If the view exits first, OnViewExitBegin has
		// already hidden the particle.
		yield return new WaitForSeconds (particle.duration + 0.05f);
		particle.Stop ();
		particle.gameObject.SetActive (false);
	}

	void OnViewEnterEnd ()
	{
		foreach (ISimpleEffect effect in m_OnEnterEffects) {
			effect.StartEffect ();
		}

		foreach (ParticleSystem particle in m_OnEnterParticles) {
			particle.gameObject.SetActive (true);
			particle.time = 0;
			particle.Play ();
			StartCoroutine (StopParticleOnComplete (particle));
		}
	}

	void OnViewExitBegin ()
	{
		StopAllCoroutines ();
		foreach (ISimpleEffect effect in m_OnEnterEffects) {
			effect.StopEffect ();
		}
		foreach (ParticleSystem particle in m_OnEnterParticles) {
			particle.Stop ();
			particle.gameObject.SetActive (false);
		}
	}
}
