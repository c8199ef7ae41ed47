/*
 * Spins the object by localRotationVelocityEuler degrees per second about its own local axes.
 */
using UnityEngine;

public class MaterialShowcaseRotationScript : MonoBehaviour
{
	public Vector3 localRotationVelocityEuler = Vector3.zero;

	private void Update()
	{
		transform.localRotation *= Quaternion.Euler(localRotationVelocityEuler * Time.deltaTime);
	}
}
