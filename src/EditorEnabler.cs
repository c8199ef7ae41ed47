/*
 * Each time this component is enabled, switches ObjectToEnable on or off using the flag for the
 * editor, for iOS and Android, or for any other platform.
 */
using UnityEngine;

public class EditorEnabler : MonoBehaviour
{
	public bool EnableInEditor = true;
	public GameObject ObjectToEnable;

	public bool EnableOnMobile;
	public bool EnableOnPCAndMac;

	void OnEnable()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.LinuxEditor:
				ObjectToEnable.SetActive(EnableInEditor);
				break;

			case RuntimePlatform.IPhonePlayer:
			case RuntimePlatform.Android:
				ObjectToEnable.SetActive(EnableOnMobile);
				break;

			default:
				ObjectToEnable.SetActive(EnableOnPCAndMac);
				break;
		}
	}
}
