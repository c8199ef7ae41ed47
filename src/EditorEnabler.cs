using UnityEngine;

public class EditorEnabler : MonoBehaviour
{
	public bool EnableInEditor = true;
	public GameObject ObjectToEnable;

	public bool EnableOnMobile;
	public bool EnableOnPCAndMac;

	/// <summary>
	/// Only EnableOnPCAndMac is read here.
	/// </summary>
	void OnEnable()
	{
		ObjectToEnable.SetActive(EnableOnPCAndMac);
	}
}
