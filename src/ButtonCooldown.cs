/*
 * Disables its Button for CooldownTime seconds after every click, counting elapsed time in Update
 * and re-enabling the button once the timer passes the limit.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonCooldown : MonoBehaviour
{
    private Button m_button;
    public float CooldownTime = 1f;
    public float m_timer;

    public bool m_cooldownStarted;

    void Start()
    {
        m_button = GetComponent<Button>();

        m_button.onClick.AddListener(() => StartCooldown());
    }

    private void Update()
    {
        if(m_cooldownStarted)
        {
            m_timer += Time.deltaTime;

            // The check is strictly greater, so with the default of 1 the button returns on the
            // first frame after a full second.
            if(m_timer > CooldownTime)
            {
                m_button.interactable= true;

                m_cooldownStarted = false;
            }
        }
    }

    private void StartCooldown()
    {
        Debug.Log("StartCooldown");
        m_timer = 0;

        m_cooldownStarted = true;

        m_button.interactable = false;
    }
}
