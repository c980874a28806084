/*
 * Restarts every child particle system whenever the object is activated, then deactivates the
 * object after 1.2 seconds.
 */
using UnityEngine;
using System.Collections;

public class BloodEffect : MonoBehaviour {
	void Start()
	{
		StartCoroutine(deActiveLifeTime());
	}
	protected IEnumerator deActiveLifeTime()
	{
		yield return new WaitForSeconds(1.2f);
		gameObject.SetActive(false);
	}
	void OnEnable () {
		ParticleSystem[] particles = transform.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particle in particles)
		{
			particle.time = 0.0f;
			// Resetting to time zero makes Play start a fresh burst instead of resuming.
			particle.Simulate(0.0f, true, true);
			particle.Stop();
			particle.Play();
		}
		StartCoroutine(deActiveLifeTime());
	}
}
