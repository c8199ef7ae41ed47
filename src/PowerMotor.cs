/*
 * Moves a Target transform between an off pose and an on pose depending on whether the motor
 * received power. ProcessPower draws m_PowerConsumptionPerSecond from the highest connected
 * producer through ConsumePower, which lands in ReceivePower. Update then uses the accumulated
 * m_transferredPower to pick the pose and to start or stop a charge particle effect. Transitions
 * between powered and unpowered play the optional on and off sounds.
 */
using UnityEngine;
using UnityEngine.ParticleSystemJobs;
using System.Linq.Expressions;

public class PowerMotor : PowerNode, IPowerConsumer
{
    [Header("Mover Settings - Target")]
    [Tooltip("Target transform moved by this motor.")]
    public Transform Target;

    [Header("Mover Settings - Direct States")]
    public bool m_hasDirectStates;
    [HideInInspector] [SerializeField]

    public Vector3 m_OnStatePos = Vector3.zero;
    [HideInInspector] [SerializeField]
    public Vector3 m_OffStatePos = Vector3.zero;
    [HideInInspector] [SerializeField]
    public Quaternion m_OnStateRot = Quaternion.identity;
    [HideInInspector] [SerializeField]
    public Quaternion m_OffStateRot = Quaternion.identity;


    [Header("Mover Settings - Indirect States")]
    [Tooltip("When motor IS NOT powered target will be moved to this transform.")]
    public Transform OffState;
    [Tooltip("When motor IS powered target will be moved to this transform.")]
    public Transform OnState;

    [Tooltip("It is recommended not to change this value unless you really know what you are doing.")]
    public float m_PowerConsumptionPerSecond = 1;

    public float PowerConsumptionPerSecond { get { return m_PowerConsumptionPerSecond; } }

    public AudioClip OnSound;
    public AudioClip OffSound;

    private GenericSounds GenericSound;

    public virtual void ReceivePower(float transferredPower)
    {
        m_transferredPower += transferredPower;
        // Plays the on sound only on the transition from unpowered to receiving power, not on
        // every call.
        if (!m_hasPower && m_transferredPower > 0)
        {
            if (OnSound)
            {
                Debug.Log("OOOOOONNNNNNN       m_transferredPower: " + m_transferredPower);
                GenericSound.PlayClip(OnSound);
            }
            m_hasPower = true;
        }
    }

    bool m_hasPower = false;

    Material[] m_METargetEmmissive;

    private GameObject m_chargeEffectObj;
    private ParticleSystem m_chargeEffect;
    private void Awake()
    {
        // Loads the effect prefab from Resources and parents the copy under the first child, so
        // the object needs at least one child.
        ParticleSystem PS = Resources.Load<ParticleSystem>("Effects/MagnetPoweredEffect");
        m_chargeEffectObj = GameObject.Instantiate(PS.gameObject, transform.GetChild(0));
        m_chargeEffect = m_chargeEffectObj.GetComponent<ParticleSystem>();

        GenericSound = GetComponent<GenericSounds>();
        // Reuses an existing GenericSounds component, or adds one when none is present.
        if (!GenericSound)
        {
             GenericSound = gameObject.AddComponent<GenericSounds>();
        }
    }

    public override bool ProcessPower()
    {
        ConsumePower(m_PowerConsumptionPerSecond);
        // A value of exactly zero after consuming means nothing has been granted since
        // ResetProcessing last zeroed it. The motor then turns off and plays the off sound once.
        if (m_hasPower && m_transferredPower == 0)
        {
            if (OffSound)
            {
                Debug.Log("OOOOOOOFFFFFFFF      m_transferredPower: " + m_transferredPower);
                GenericSound.PlayClip(OffSound);
            }
            m_hasPower = false;
        }
        return true;
    }

    void Update()
    {
        base.Update();

        if (System.enabled)
        {
            bool state = m_transferredPower > 0f;
            // Closes deltaTime/0.05 of the remaining gap each frame, which is about 0.33 per frame
            // at 60 frames a second. Frames longer than 0.05 s reach the pose at once, because
            // Lerp clamps to 1.
            float lerpFrac = Time.deltaTime / 0.05f;
            LerpTowardsState(state, lerpFrac);
        }
    }

    public void LerpTowardsState(bool state, float lerpFrac)
    {
        if (state)
        {
            if (!m_chargeEffect.isPlaying) m_chargeEffect.Play();
        }
        else
        {
            if (m_chargeEffect.isPlaying) m_chargeEffect.Stop();
        }

        // The particle effect is updated even when there is no Target.
        if (!Target)
            return;

        Vector3 pOff; Quaternion rOff;
        Vector3 pOn; Quaternion rOn;

        // Direct states take precedence over the OnState/OffState transforms. With neither
        // available, the target is left where it is. Both kinds are world-space poses.
        if(m_hasDirectStates)
        {
            pOff = m_OffStatePos; rOff = m_OffStateRot;
            pOn = m_OnStatePos; rOn = m_OnStateRot;
        }
        else if(OnState != null && OffState != null)
        {
            pOff = OffState.position; rOff = OffState.rotation;
            pOn = OnState.position; rOn = OnState.rotation;
        }
        else
        {
            return;
        }

        Target.position = Vector3.Lerp(Target.position, state ? pOn : pOff, lerpFrac);
        Target.rotation = Quaternion.Lerp(Target.rotation, state ? rOn : rOff, lerpFrac);


    }
}
