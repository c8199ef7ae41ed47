using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Collects digits; at exactly four, the first entry in Codes whose CodeNeeded matches runs,
/// otherwise an error shows, and both clear after two seconds.
/// </summary>
public class NumberCodeReader : MonoBehaviour
{
    [Tooltip("Index 2 represents the scree display")]
    public int DisplayMaterialIndex = 2;
    [Tooltip("Player sound of play")]
    public AudioClip CorrectClip, IncorrectClip;

    [Tooltip("Player sound of play")]
    public GenericSounds Sound;

    [Tooltip("The correct code text")]
    public string CorrectDisplayText = "UV Location found!";

    [Tooltip("The incorrect code text")]
    public string IncorrectDisplayText = "Location not found";

    [Tooltip("Code reader will Zoom out when finish the correct code if zoom curve is available")]
    public bool ZoomOutOnCorrectCode = true;

    [Tooltip("This will be in X,Y format to make it easier to use in another areas")]
    public List<CodeSettings> Codes;

    public MeshRenderer DisplayBackground;
    private Material m_displayMaterial;
    public TextMeshPro CurrentCodeDisplay;
    public string CurrentCode;
    private bool m_canReceiveInput = true;

    [System.Serializable]
    public class CodeSettings
    {
        [Tooltip("Name what the code is, no ally name or x and y change as we want")]
        public string CodeName;
        public string CodeNeeded;
        [Tooltip("Attach the event that will be done when the code is correct")]
        public UnityEvent OnCorrectCode;
    }

    /// <summary>
    /// Disabling stops a running feedback routine before ResetCode, so input is reopened, the
    /// code cleared and the display colour reset on every enable.
    /// </summary>
    private void OnEnable()
    {
        //Call when enabled as the variable will null if the chip damage
        m_displayMaterial = DisplayBackground.materials[DisplayMaterialIndex];
        CurrentCode = "";
        CurrentCodeDisplay.text = CurrentCode;
        m_canReceiveInput = true;
        m_displayMaterial.SetColor("_Color", Color.cyan);
    }

    /// <summary>
    /// Call this to give a number
    /// </summary>
    public void NumberPressed(int pressedNumber)
    {
        // The material at the index can change while enabled; it is fetched again so feedback
        // colours go to the one now on the renderer.
        if (m_displayMaterial != DisplayBackground.materials[DisplayMaterialIndex])
        {
            m_displayMaterial = DisplayBackground.materials[DisplayMaterialIndex];
        }
        // Presses are ignored while feedback shows or after DeactivateFunctionality.
        if (!m_canReceiveInput)
            return;

        // Only presses of 0 to 9 add one character each, so four presses reach the length check.
        CurrentCode += pressedNumber.ToString();
        CurrentCodeDisplay.text = CurrentCode;

        //If the code has 4 digits, 
        if (CurrentCode.Length == 4)
        {
            //If the code is correct
            foreach (var code in Codes)
            {
                // A code must be exactly four characters to ever match.
                if (CurrentCode == code.CodeNeeded)
                {
                    StartCoroutine(CodeCorrectFeedbackRoutine(code));
                    return;
                }
            }

            //If the code wasn't found, display incorrect code text.
            StartCoroutine(CodeWrongFeedbackRoutine());
        }
    }

    private IEnumerator CodeCorrectFeedbackRoutine(CodeSettings code)
    {
        //Block input while we do the stuff
        m_canReceiveInput = false;

        // The display shader needs a "_Color" property; green here, red on error, cyan on reset.
        m_displayMaterial.SetColor("_Color", Color.green);
        Sound.PlayClip(CorrectClip);
        CurrentCodeDisplay.text = CorrectDisplayText;

        //Some delay what is going to happen.
        yield return new WaitForSeconds(2f);

        //Reset the code.
        ResetCode();

        //Open whatever we wanted to open
        code.OnCorrectCode.Invoke();

        //If we want to zoom out when correct code is entered
        if (ZoomOutOnCorrectCode)
        {
            //If we can zoom out (zoom curve connected), and we are actually zoomed in, zoom out.
            Zoom zoom = GetComponentInParent<Zoom>();
            // Zoom is looked up on this object and its parents; without one, or when not zoomed
            // in, nothing happens.
            if (zoom)
            {
                if (zoom.IsZoomedIn)
                {
                    zoom.ZoomOut();
                }
            }
        }
    }

    private IEnumerator CodeWrongFeedbackRoutine()
    {
        //Block input while we do the stuff
        m_canReceiveInput = false;

        m_displayMaterial.SetColor("_Color", Color.red);
        Sound.PlayClip(IncorrectClip);
        CurrentCodeDisplay.text = IncorrectDisplayText;

        //Some delay in what is going to happen.
        yield return new WaitForSeconds(2f);

        //Reset the code.
        ResetCode();
    }

    private void ResetCode()
    {
        CurrentCode = "";
        CurrentCodeDisplay.text = CurrentCode;
        m_canReceiveInput = true;

        //Set the color back to backscreen color after finished.
        m_displayMaterial.SetColor("_Color", Color.cyan);
    }

    /// <summary>
    /// A feedback routine already running still reopens input through ResetCode after its delay.
    /// </summary>
    public void DeactivateFunctionality()
    {
        m_canReceiveInput = false;
    }
}
