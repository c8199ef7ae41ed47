/*
 * Ties a slider to the global volume: Start shows the current volume, SetSlideValue stores the
 * slider's value, and Update applies it every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioMute : MonoBehaviour
{
	public Slider SlideToRead;
	public float MasterVolumeValue;

	private void Start()
	{
		if (SlideToRead)
		{
			MasterVolumeValue = AudioListener.volume;
			SlideToRead.value = MasterVolumeValue;
		}
	}

	public void SetSlideValue()
	{
		MasterVolumeValue = SlideToRead.value;
	}

	private void Update()
	{
		if (SlideToRead)
		{
			AudioListener.volume = MasterVolumeValue;
		}
	}
}
