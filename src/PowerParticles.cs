/*
 * Moves a particle system step by step along a segment to show power travelling.
 */
using System.Collections;
using UnityEngine;

public class PowerParticles : MonoBehaviour
{
	ParticleSystem           m_PS;
	public  float            m_particleSpacing   = 0.02f;

	void Start()
	{
		m_PS = GetComponent<ParticleSystem>();
	}

	public void  EmitSegment(Vector3 fromPos, Vector3 toPos)
	{
		StartCoroutine(Emit(fromPos, toPos));
	}

	IEnumerator Emit (Vector3 fromPos, Vector3 toPos)
	{
		// A zero-length segment gives dist 0, so the loop never runs.
		Vector3  toPosOffs     = toPos -fromPos;
		float    dist          = toPosOffs.magnitude;
		Vector3  dir           = toPosOffs / dist;
		Vector3  camOffset     = -Camera.main.transform.forward * 0.01f;
		float    step          = 0;
		while (step < dist)
		{
			// Each step waits 0.02 s. A 0.1 segment with spacing 0.02 takes 5 steps, about 0.1 s.
			yield return new WaitForSeconds(0.02f);
			m_PS.Play();
			// The small offset toward the camera keeps particles in front of the segment.
			m_PS.transform.position  =fromPos +dir*step +camOffset;
			step += m_particleSpacing;
		}

	}

}
