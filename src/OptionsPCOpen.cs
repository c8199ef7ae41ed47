/*
 * Each frame, a fresh Escape key press flips the assigned ToggleEvents through DoToggle.
 */
using UnityEngine;

public class OptionsPCOpen : MonoBehaviour
{

    public ToggleEvents OptionsToggle;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            OptionsToggle.DoToggle();
        }
    }
}
