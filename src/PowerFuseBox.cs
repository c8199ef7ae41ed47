/*
 * Lets power through only while a fuse sits in its child item slot. The slot reports insertion and
 * removal to SignalValue, which records the fuse and its renderers. Update marks the box powered
 * when it is connected and any attached segment sees a producer with positive available power,
 * then recolors the box and the fuse.
 */
using UnityEngine;

[SelectionBase]
public class PowerFuseBox : PowerNode, ISignalTarget
{
    [Header("Debug")] public ItemSceneSlot Slot = null;
    public GameObject Fuse = null;
    public bool DevForceConnected = false;
    /// <summary>
    /// True when a fuse object is recorded or the debug override is set.
    /// </summary>
    public bool IsConnected
    {
        get { return Fuse != null || DevForceConnected; }
    }

    public bool m_isPowered = false;
    private bool IsPowered
    {
        get { return m_isPowered; }
    }

    public MeshRenderer[] m_mrsFuse;

    public override bool ProcessPower()
    {
        return IsConnected;
    }

    /// <summary>
    /// Refuses every segment while unpowered; otherwise accepts only segments in this node's own
    /// list.
    /// </summary>
    public override bool ConductsPowerToSegment(PowerSegment segment)
    {
        if (!IsPowered)
            return false;

        foreach (PowerSegment s in Segments)
        {
            if (s == segment)
                return true;
        }

        return false;
    }

    protected override void UpdateMaterial()
    {
        Color c = GetColorFromPowerFrac(IsPowered ? 1 : 0);
        SetColor(c);

        // Forced because SetColor(c) has just cached the same color, which would otherwise turn
        // the fuse call into a no-op.
        if (Fuse)
        {
            SetColor(m_mrsFuse, c, true);
        }
    }

    void Update()
    {
        // Recomputed from scratch every frame, so losing the fuse or the upstream producer drops
        // power on the next Update.
        m_isPowered = false;
        if (IsConnected)
        {
            foreach (PowerSegment segment in Segments)
            {
                if (segment.HighestConnectedProducer != null && segment.HighestConnectedProducer.AvailablePower > 0)
                    m_isPowered = true;
            }
        }

        UpdateMaterial();
    }

    public void AutoSetup()
    {
        Slot = GetComponentInChildren<ItemSceneSlot>();

        if (Slot)
        {
            // Routes the slot's signals back to this object so that fuse insertion and removal
            // reach SignalValue.
            Slot.m_SignalSource.m_SignalTarget = this.gameObject;
            Slot.AutoSetup();
            Fuse = (Slot.AttachedItem != null) ? Slot.AttachedItem.gameObject : null;

            if (Fuse)
            {
                m_mrsFuse = Fuse.GetComponentsInChildren<MeshRenderer>();
            }
        }
        else
        {
            Fuse = null;
            m_mrsFuse = null;

        }

    }

    public void SignalValue(ISignalSource source)
    {
        if (source == null)
        {
            Debug.Log("source is null");
            Fuse = null;
            m_mrsFuse = null;
            return;
        }

        // A positive value from a slot takes its attached item as the fuse and disables that
        // item's ItemPuzzle. A source that is not a slot leaves the fuse unchanged, and a value of
        // zero or less removes it.
        if (source.Value > 0)
        {
            if (source.SourceObject != null)
            {
                
                ItemSceneSlot slot = source.SourceObject.GetComponent<ItemSceneSlot>();
                if (slot != null)
                {
                    Debug.Log("source is slot");
                    Fuse = slot.AttachedItem.gameObject;
                    ItemPuzzle ip = Fuse.GetComponentInChildren<ItemPuzzle>();
                    if (ip) ip.enabled = false;
                    m_mrsFuse = Fuse.GetComponentsInChildren<MeshRenderer>();
                }
                else
                {
                    Debug.Log("source not slot");
                }
            }
            else
            {
                Debug.Log("source object is null");
                Fuse = null;
                m_mrsFuse = null;
            }
        }
        else
        {
            Fuse = null;
            m_mrsFuse = null;
        }
    }
}
