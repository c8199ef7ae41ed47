/*
 * Each frame, passes the distance from this object to DistanceFrom to the animator's "Dist" float
 * parameter.
 */
using UnityEngine;

public class AnimationByDistance : MonoBehaviour
{
	public float Dist;
	public Animator Anim;
	public Transform DistanceFrom;

	private void Update()
	{
		Dist = Vector3.Distance(transform.position, DistanceFrom.position);
		Anim.SetFloat("Dist", Dist);
	}
}
