/*
 * An unlimited producer: it reports infinite available power, grants every request in full, and
 * paints its renderers with the powered color on Awake.
 */
using UnityEngine;

[SelectionBase]
public class PowerStart : PowerNode, IPowerProducer
{
    public float AvailablePower { get { return Mathf.Infinity; } }

    void Awake()
    {
		foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>(true))
		{
			mr.material.SetColor("_EmissiveColor", System.m_PoweredEmissiveColor);
		}
	}

    public float RequestPower(float power)
    {
        return power;
    }
}
