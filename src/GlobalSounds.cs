/*
 * Plays interface sound effects as one-shots on a shared AudioSource reached through the static
 * Instance. Awake silences that source and a coroutine restores its volume after
 * m_noSoundStartWindow seconds, so sounds requested at startup play muted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlobalSounds : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the last GlobalSounds to awake replaces any earlier one.
    /// </summary>
    public static GlobalSounds Instance;

    public AudioSource GlobalAudio;
    /// <summary>
    /// The inspector volume, captured before Awake zeroes the source so the coroutine can restore
    /// it.
    /// </summary>
    private float m_startVolume;
    public AudioClip PlaceARClip;
    public AudioClip NavigateRoomClip;
    public AudioClip NavigateZoomClip;
    public AudioClip UseClip;
    public AudioClip PickupClip;
    public AudioClip ConfirmClip;
    public AudioClip CancelClip;
    public AudioClip SolvedClip;
    public AudioClip UnsolvedClip;
    public AudioClip PhotoClip;
    public AudioClip QuickItemSlotClip;
    public AudioClip BagOpenClip;
    public AudioClip BagCloseClip;
    public AudioClip FinishPortalClip;
    public AudioClip OptionsButtonClip;
    public AudioClip LevelsUnlockedClip;

    /// <summary>
    /// Seconds after Awake during which GlobalAudio stays at volume 0.
    /// </summary>
    private float m_noSoundStartWindow = 1.0f;

    void Awake ()
    {
        Instance = this;
        // The volume must be read before it is set to 0, or the restored value would also be 0.
        m_startVolume = GlobalAudio.volume;
        GlobalAudio.volume = 0.0f;
        StartCoroutine(SoundWindowRoutine());
	}

    private IEnumerator SoundWindowRoutine()
    {
        yield return new WaitForSeconds(m_noSoundStartWindow);
        GlobalAudio.volume = m_startVolume;
    }

    /// <summary>
    /// Every Play method uses Instance rather than this, so it works when called on any
    /// GlobalSounds. PlayOneShot lets sounds overlap instead of cutting each other off.
    /// </summary>
    public void PlayPlaceAR()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.PlaceARClip);
    }
    
    public void PlayNavigateRoom()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.NavigateRoomClip);
    }

    public void PlayNavigateZoom()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.NavigateZoomClip);
    }

    public void PlayUse()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.UseClip);
    }

    public void PlayPickup()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.PickupClip);
    }

    public void PlayConfirm()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.ConfirmClip);
    }

    public void PlayCancel()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.CancelClip);
    }

    public void PlaySolved()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.SolvedClip);
    }

    public void PlayUnsolved()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.UnsolvedClip);
    }

    public void PlayPhoto()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.PhotoClip);
    }

    public void PlayQuickItemSlot()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.QuickItemSlotClip);
    }

    public void PlayBagOpen()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.BagOpenClip);
    }

    public void PlayBagClose()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.BagCloseClip);
    }

    public void PlayFinishPortal()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.FinishPortalClip);
    }

    public void PlayOptionsButton()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.OptionsButtonClip);
    }

    public void PlayLevelsUnlocked()
    {
        Instance.GlobalAudio.PlayOneShot(Instance.LevelsUnlockedClip);
    }
}
