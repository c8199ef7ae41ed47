/*
 * Sets the mesh material colour by sampling the gradient at the signal value.
 */
using UnityEngine;


public class SignalToMaterialColor : MonoBehaviour, ISignalTarget 
{
	public Gradient m_ColorGradient;

	public void SignalValue(ISignalSource source)
	{
		GetComponent<MeshRenderer>().material.color = m_ColorGradient.Evaluate(source.Value);
	}
}
