/*
 * Screen fade: each frame moves the image's alpha, and the optional text's, toward
 * DesiredAlphaValue at AlphaLerpMultipier per second. The Fade methods set only the target, while
 * the Instant methods jump there too. While fully black the image catches raycasts, blocking
 * clicks beneath it; once fully clear it stops.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RoomLoadFade : MonoBehaviour
{
    public Image ImageToFade;
    public TextMeshProUGUI AdditionalFadeText;
    public float AlphaLerpMultipier = 1f;
    public float CurrentAlphaValue;
    public float DesiredAlphaValue;


    public bool IsBlack
    {
        get
        {
            // Exact comparison works because MoveTowards lands exactly on the target once it is
            // within one step.
            if (CurrentAlphaValue == 1)
                return true;

            return false;
        }
    }

    public bool IsClear
    {
        get
        {
            if (CurrentAlphaValue == 0)
                return true;

            return false;
        }
    }

    private void Start()
    {
        ImageToFade.raycastTarget = false;
    }

    private void Update()
    {
        // Example: a multiplier of 2 takes 0.5 seconds to go from clear to black.
        CurrentAlphaValue = Mathf.MoveTowards(CurrentAlphaValue, DesiredAlphaValue, Time.deltaTime * AlphaLerpMultipier);
        Color color = new Color(ImageToFade.color.r, ImageToFade.color.g, ImageToFade.color.b, CurrentAlphaValue);
        ImageToFade.color = color;

        if(AdditionalFadeText != null)
        {
            Color color2 = new Color(AdditionalFadeText.color.r, AdditionalFadeText.color.g, AdditionalFadeText.color.b, CurrentAlphaValue);
            AdditionalFadeText.color = color2;
        }

        // Toggled only at the exact ends, so during a fade the last setting stays in effect.
        if (IsBlack && ImageToFade.raycastTarget == false)
        {
            ImageToFade.raycastTarget = true;
        }
        else if (IsClear && ImageToFade.raycastTarget == true)
        {
            ImageToFade.raycastTarget = false;
        }
    }

    public void FadeToBlack()
    {
        Debug.Log("[RoomLoadFade] Started fading to black");
        DesiredAlphaValue = 1;
    }

    public void FadeToClear()
    {
        Debug.Log("[RoomLoadFade] Started fading to clear");
        DesiredAlphaValue = 0;
    }

    public void InstantBlack()
    {
        DesiredAlphaValue = 1;
        CurrentAlphaValue = 1;
    }
    public void InstantClear()
    {
        DesiredAlphaValue = 0;
        CurrentAlphaValue = 0;
    }
}
