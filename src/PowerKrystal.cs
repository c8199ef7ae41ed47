/*
 * Stores power as a charge between zero and m_maxCharge, acting as both consumer and producer.
 * ProcessPower pulls charge from the highest connected producer at m_powerChargePerSecond while
 * ShouldCharge holds. RequestPower hands charge out to others, and beam hits add power directly.
 * Update shows the charge fraction on a progress material and on the emissive color of every child
 * material.
 */
using UnityEngine;

public class PowerKrystal : PowerNode, IPowerConsumer, IPowerProducer
{
    private PowerKrystalFeedback m_krystalFeedback = null;


    [Header("Colors")]
    public Color m_colorEmpty = Color.blue;
    public Color m_colorFull = Color.cyan;

    public bool UseImpactEffect = true;
    public float m_powerChargePerSecond = 1;
    public float m_maxCharge = 2;
    public bool NeverDischarge = false;
    float m_effectDelayAfterRequestOfPower = 0.1f;
    public float ChargePercentage;
    public Material ProgressMat = null;

    [Header("Debug")]
    public float m_currentCharge = 0;
    public bool m_wasEmpty = true;
    public bool m_wasFull = false;
    public bool m_discharging = false;
    float m_effectTimer = 0;
    public float m_beamHitTime = 0;

    public float PowerConsumptionPerSecond { get { return m_powerChargePerSecond; } }
    public float AvailablePower { get { return m_currentCharge; } }

    public new void Start()
    {
        base.Start();
        if (UseImpactEffect)
        {
             m_krystalFeedback = this.gameObject.AddComponent<PowerKrystalFeedback>();
        }
        // Expects a first child with a MeshRenderer carrying at least two materials; the second
        // one drives the progress display.
        ProgressMat = this.transform.GetChild(0).GetComponent<MeshRenderer>().materials[1];

    }

    public virtual void ReceivePower(float transferredPower)
    {
        m_currentCharge += transferredPower;
        if (m_currentCharge >= m_maxCharge)
        {
            m_currentCharge = m_maxCharge;
            m_wasFull = true;
            m_wasEmpty = false;
        }
        else
        {
            // Feedback spawns at most once per m_effectDelayAfterRequestOfPower seconds, because
            // Update counts the timer down and this branch resets it.
            if (m_effectTimer < 0 && m_krystalFeedback)
            {
                m_krystalFeedback.CreateKrystalFeedback();
                m_effectTimer = m_effectDelayAfterRequestOfPower;
            }
        }
        m_transferredPower += transferredPower;
    }

    public virtual float RequestPower(float transferredPower)
    {
        // A request larger than the current charge is cut down to the charge and marks the krystal
        // empty.
        if (transferredPower > m_currentCharge)
        {
            transferredPower = m_currentCharge;
            m_wasEmpty = true;
            m_wasFull = false;
            m_discharging = false;

        }
        // With NeverDischarge the charge stays as it is, yet the full granted amount is still
        // returned.
        if (!NeverDischarge)
        {
            m_currentCharge -= transferredPower;
        }
        m_transferredPower -= transferredPower;
        return transferredPower;
    }

    public void HitByBeam(PowerBeam emitter, Vector3 hitPoint, Vector3 hitNormal)
    {
        ReceivePower(emitter.m_transferredPower);
        m_beamHitTime = Time.time;
    }

    void Update()
    {
        base.Update();

        m_effectTimer -= Time.deltaTime;

        MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>(true);

        // For example, a charge of 1 with m_maxCharge 2 gives 0.5, halfway between the unpowered
        // and powered colors.
        ChargePercentage = m_currentCharge / m_maxCharge;
        ProgressMat.SetFloat("_Progress", ChargePercentage);
        foreach (MeshRenderer mr in mrs)
        {
            foreach (Material m in mr.materials)
            {
                m.SetColor("_EmissiveColor", GetColorFromPowerFrac(ChargePercentage));
            }
        }
    }

    bool ShouldCharge
    {
        get
        {
            bool canReceiveMorePower = m_currentCharge < m_maxCharge;

            // Never charges from itself, and only from a producer holding more than this charge.
            // At a charge of 1.5 against a neighbour offering 1.0, it does not charge.
            bool doesProducerProducePower = !(HighestConnectedProducer == Producer) && (m_currentCharge < HighestConnectedProducer.AvailablePower);
            bool shouldCharge = canReceiveMorePower && doesProducerProducePower;

            // Reading this property has a side effect: it sets m_discharging, which only
            // RequestPower clears, and only once the krystal runs empty.
            if (shouldCharge == false)
            {
                m_discharging = true;
            }

            return shouldCharge;
        }
    }

    public override bool ProcessPower()
    {
        if (ShouldCharge)
        {
             m_beamHitTime = 0;
            ConsumePower(m_powerChargePerSecond);
            return m_discharging;
        }
        else
        {
            m_beamHitTime = 0;
            return true;
        }
    }
}
