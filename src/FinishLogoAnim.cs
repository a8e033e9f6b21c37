/*
 * Pulses each star in m_Star on its own repeating timer. StartEffect draws a random cycle length
 * for each star and schedules StarAnim0, StarAnim1 or StarAnim2 by name. Each of those starts a
 * coroutine that scales the star up over half a cycle and back to 1 over the other half. SparkAnim
 * plays the first particle system once and hides it after its duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FinishLogoAnim : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_Star;
	[SerializeField]
	private ParticleSystem[] particle = new ParticleSystem[0];

	/// <summary>
	/// Sized for three stars. StartEffect indexes these arrays by star, and InvokeRepeating can
	/// only find StarAnim0 to StarAnim2, so m_Star must hold at most three entries.
	/// </summary>
	float[] timeCycle = new float[3];
	float[] timeDelay = new float[3];

	public void Init ()
	{
		Debug.Log ("devuser");
	}

	public void StartEffect ()
	{
		int i;
		for (i = 0; i < m_Star.Length; i++) {
			timeCycle [i] = Random.Range (1.6f, 2.4f);
			timeDelay [i] = Random.Range (0.1f, 0.3f);
			// The method name is built from the index: with i = 1, StarAnim1 runs at once and then
			// every timeCycle[1] seconds.
			InvokeRepeating ("StarAnim" + i, 0, timeCycle [i]);
		}
	}

	void SparkAnim ()
	{
		particle [0].gameObject.SetActive (true);
		particle [0].time = 0;
		particle [0].Play ();
		StartCoroutine (StopParticleOnComplete (particle [0]));
	}

	IEnumerator StopParticleOnComplete (ParticleSystem particle)
	{
		yield return new WaitForSeconds (particle.duration + 0.05f);
		particle.Stop ();
		particle.gameObject.SetActive (false);
	}

	public void StarAnim0 ()
	{
		StartCoroutine (StarAnim (0, timeCycle [0] / 2));
	}

	public void StarAnim1 ()
	{
		StartCoroutine (StarAnim (1, timeCycle [1] / 2));
	}

	public void StarAnim2 ()
	{
		StartCoroutine (StarAnim (2, timeCycle [2] / 2));
	}

	/// <summary>
	/// The grow and shrink steps together take one cycle. With timeCycle 2.0 the star grows to a
	/// random 1.3–1.6 over 1 s and shrinks back over 1 s, and the next call resets it to 1.
	/// </summary>
	IEnumerator StarAnim (int index, float time)
	{
		m_Star [index].transform.localScale = Vector3.one;
		float scale = Random.Range (1.3f, 1.6f);
		AY_Tween.ScaleTo (m_Star [index], AY_Tween.Hash (
			"time", time,
			"islocal", true,
			"x", scale,
			"y", scale,
			"easetype", AY_Tween.EaseType.linear
		));
		yield return new WaitForSeconds (time);
		AY_Tween.ScaleTo (m_Star [index], AY_Tween.Hash (
			"time", time,
			"islocal", true,
			"x", 1f,
			"y", 1f,
			"easetype", AY_Tween.EaseType.linear
		));
	}

	public void StopEffect ()
	{
	}
}
