/*
 * Plays a relic's voice clip and shows its subtitle for the clip's length; a null clip shows no
 * subtitle either.
 */
using TMPro;
using UnityEngine;

public class RelicController : MonoBehaviour
{
    public GenericSounds VoiceOverAudio;
    public TextFade Subtitles;

    public void PlayRelic(AudioClip audio, string subtitle)
    {
        if (audio != null)
        {
            VoiceOverAudio.PlayClip(audio);
            Subtitles.NewFadeText(subtitle, audio.length);
        }
    }
}
