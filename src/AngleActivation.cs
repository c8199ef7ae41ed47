/*
 * Each frame, turns the activation objects on only while Target lies within AngleCheck degrees of
 * FromObject's forward, and turns them all off while any required object is inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class AngleActivation : MonoBehaviour
{
	public List<GameObject> ActivationObjects;
	public List<GameObject> RequiredActiveObjects;
	public Transform FromObject;
	public Transform Target;
	public float AngleCheck = 60f;
	public bool Active;

	private void Update()
	{
		foreach (GameObject required in RequiredActiveObjects)
		{
			if (!required.activeSelf)
			{
				foreach (GameObject activation in ActivationObjects)
				{
					if (activation.activeSelf)
					{
						activation.SetActive(false);
					}
				}
				// Active keeps its previous value on this path.
				return;
			}
		}
		Vector3 forward = FromObject.forward;
		Vector3 toTarget = (Target.position - FromObject.transform.position).normalized;
		// Both vectors are unit length, so this is the plain angle; a target 90 degrees to the
		// side gives 90, above the default 60, so Active is false.
		float angle = Mathf.Acos(Vector3.Dot(forward, toTarget) / (forward.magnitude * toTarget.magnitude)) * Mathf.Rad2Deg;
		Active = angle < AngleCheck;
		foreach (GameObject activation in ActivationObjects)
		{
			if (activation.activeSelf != Active)
			{
				activation.SetActive(Active);
			}
		}
	}
}
