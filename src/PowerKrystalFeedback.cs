/*
 * Shows a krystal's beam-impact particle effect and sound. A caller has to call
 * CreateKrystalFeedback on each frame the beam hits. Update uses up that flag: it keeps the effect
 * playing just above the object, and the sound runs only while the parent krystal's charge is
 * below its maximum. The first Update without a call stops both.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PowerKrystalFeedback : MonoBehaviour
{
    public ParticleSystem m_krystalFeedbackEffect;
    bool m_isHitting;

    private void Awake()
    {
        ParticleSystem impactPrefab = Resources.Load<ParticleSystem>("Effects/BeamKrystalImpactEffect");

        PowerSystem system = GetComponentInParent<PowerSystem>();
        // The effect is parented under the PowerSystem, not this object, so Update positions it by
        // hand.
        m_krystalFeedbackEffect = Instantiate(impactPrefab.gameObject, transform.position, transform.rotation, system.transform)
            .GetComponent<ParticleSystem>();
    }

    void Update()
    {
        if (m_isHitting)
        {
            m_krystalFeedbackEffect.transform.position = transform.position + transform.up * 0.05f;
            if (!m_krystalFeedbackEffect.isPlaying)
            {
                m_krystalFeedbackEffect.Play();
            }

            PowerKrystal krystal = GetComponentInParent<PowerKrystal>();            
            if (krystal.m_currentCharge < krystal.m_maxCharge)
            {
                m_krystalFeedbackEffect.GetComponent<GenericSounds>().PlaySequence();
            }
            else
            {
                m_krystalFeedbackEffect.GetComponent<GenericSounds>().StopSequence();
            }

            // Clearing the flag means the feedback needs a fresh call on every frame.
            m_isHitting = false;
        }
        else
        {
            if (m_krystalFeedbackEffect.isPlaying)
            {
                Debug.Log(gameObject.name + " stopped playing power krystal feedback");
                m_krystalFeedbackEffect.Stop();
                m_krystalFeedbackEffect.GetComponent<GenericSounds>().StopSequence();
            }

        }
    }

    public void CreateKrystalFeedback()
    {
        m_isHitting = true;
    }
}
