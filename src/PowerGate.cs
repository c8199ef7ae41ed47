/*
 * Acts as a threshold gate. It counts input segments fed by some other powered producer, and when
 * the count lies within [m_powerThresholdMin, m_powerThresholdMax] it becomes an unlimited
 * producer on its single OutputSegment. Update recomputes this every frame before recoloring.
 */
using UnityEngine;

[SelectionBase]
public class PowerGate : PowerNode, IPowerProducer
{
    [Header("Gate Settings")]
    public float m_powerThresholdMin = 2;
    public float m_powerThresholdMax = float.PositiveInfinity;

    [Header("Debug")]
    public float m_powerSum = 0;
    public bool m_isPowered = false;
    public PowerSegment OutputSegment = null;

    public bool LockedOnce = false;






    private bool IsPowered
    {
        get { return m_isPowered; }
    }

    public float AvailablePower
    {
        get { return IsPowered ? float.PositiveInfinity : 0; }
    }

    public override bool ProcessPower()
    {
        return IsPowered;
    }

    public override bool ConductsPowerToSegment(PowerSegment segment)
    {
        return segment == OutputSegment;
    }

    public float RequestPower(float transferredPower)
    {

        if (!IsPowered)
            return 0;
        return transferredPower;
    }

    protected override void UpdateMaterial()
    {
        Color color = GetColorFromPowerFrac(IsPowered ? 1 : 0);
        SetColor(color);
    }

    protected new void Start()
    {
        base.Start();
        m_isPowered = false;
    }

    private void ProcessPowerInternal()
    {
        if (OutputSegment == null)
        {
            m_isPowered = false;
            return;
        }

        // With LockedOnce set, a gate that is already powered keeps that state without recounting
        // its inputs.
        if (LockedOnce && m_isPowered)
        {
           
        }
        else
        {
            m_powerSum = 0;

            foreach (PowerSegment segment in Segments)
            {
                if (segment != OutputSegment)
                {
                    // Each qualifying input counts as one, however much power it carries. A
                    // segment whose highest producer is this gate itself is ignored, so the gate
                    // cannot feed its own count.
                    if (segment.HighestConnectedProducer != null && segment.HighestConnectedProducer != Producer &&
                        segment.HighestConnectedProducer.AvailablePower > 0)
                        m_powerSum++;
                }
            }

            // With the defaults (min 2, max infinity), one powered input gives 1 < 2 and the gate
            // stays off, while two or more turn it on.
            if (m_powerSum < m_powerThresholdMin)
            {
                m_isPowered = false;
            }
            else if (m_powerSum > m_powerThresholdMax)
            {
                m_isPowered = false;
            }
            else
            {
                m_isPowered = true;
            }
        }
    }

    void Update()
    {
        ProcessPowerInternal();
        UpdateMaterial();
    }
}
