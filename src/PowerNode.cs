/*
 * Base class for nodes of the power network. It keeps the list of attached segments, the per-pass
 * processing state and the highest connected producer. It also provides helpers that consumers use
 * to draw power and that subclasses use to color their renderers. AutoPreSetup finds the parent
 * PowerSystem and clears the segment list, after which each segment's AutoSetup attaches itself
 * through AttachSegment. Endpoint nodes also watch their position and link to a touching node
 * nearby, invalidating the system's circuits whenever that link changes.
 */
using UnityEngine;
using System.Collections.Generic;

[SelectionBase]
public class PowerNode : MonoBehaviour
{
    public PowerCircuit m_circuit = null;
    public int m_Debug_Circuit = -2;

    [HideInInspector][SerializeField] PowerSystem m_system;
    public PowerSystem System
    {
        get { return m_system; }
    }

    [Header("AutoSetup (Debug)")]
    [SerializeField] List<PowerSegment> m_segments = null;

    public IEnumerable<PowerSegment> Segments
    {
        get { return m_segments; }
    }
    public int SegmentCount { get { return m_segments.Count; } }
    public PowerSegment GetSegmentWithIndex(int index)
    {
        return m_segments[index];
    }
    public PowerSegment GetLastSegment() { return m_segments[m_segments.Count-1]; }

    // --
    
    [Header("Debug")]
    public float m_transferredPower = 0;
    public PowerNode m_touchingConnectedNode = null;
    public float m_order = 0;

    public PowerNode m_Debug_HCP = null;
    public bool m_Debug_IsProcessed = false;


    // --

    bool m_processed = false;

    public void SetProcessed()
    {
        m_processed = true;
    }

    public bool IsProcessed {
        get{ return m_processed; }
    }

    /// <summary>
    /// Starts each pass with nothing transferred. A producer node becomes its own highest connected
    /// producer; any other node gets null.
    /// </summary>
    public void ResetProcessing()
    {
        m_transferredPower = 0;
        m_processed = false;
        SetHighestConnectedProducer(this as IPowerProducer);
    }

    IPowerProducer m_hcp = null;

    public IPowerProducer HighestConnectedProducer
    {
        get { return m_hcp; }
    }

    internal void SetHighestConnectedProducer(IPowerProducer highestConnectedProducer)
    {
        m_hcp = highestConnectedProducer;

        m_Debug_HCP = m_hcp as PowerNode;
    }

    /// <summary>
    /// Subclasses override these two methods to set their own power behavior; the base node returns
    /// true and conducts to any segment.
    /// </summary>
    public virtual bool ProcessPower()
    {
        return true;
    }

    public virtual bool ConductsPowerToSegment(PowerSegment segment)
    {
        return true;
    }
    // --

    protected void ConsumePower(float consumptionPerSecond)
    {
        // Only nodes that implement IPowerConsumer draw power; any other node returns without
        // effect.
        IPowerConsumer consumer = this as IPowerConsumer;

        if (consumer == null)
            return;

        // Converts the rate into this frame's amount: 1 per second at a 0.02 s frame requests
        // 0.02. The producer may grant less, and HighestConnectedProducer must be non-null here.
        float powerRequired = consumptionPerSecond * Time.deltaTime;
        powerRequired = HighestConnectedProducer.RequestPower(powerRequired);
        consumer.ReceivePower(powerRequired);
    }

    public IPowerProducer Producer { get { return this as IPowerProducer; } }
    public IPowerConsumer Consumer { get { return this as IPowerConsumer; } }

    public bool IsProducer { get { return Producer != null; } }
    public bool IsConsumer { get { return Consumer != null; } }
    public bool IsEndPoint { get { return m_segments.Count == 1; } }
    /// <summary>
    /// True when some but not all segments are manual, or when the only segment is manual. For
    /// example, three segments with one manual gives true, while two manual out of two gives false.
    /// </summary>
    public bool IsDrawEndPoint
    {
        get
        {
            int manualCount = 0;
            foreach (PowerSegment seg in m_segments)
            {
                if (seg.isManual) manualCount++;
            }

            if (manualCount > 0 && manualCount < m_segments.Count) return true;
            if (manualCount == 1 && m_segments.Count == 1) return true;
            
            return false;
        }
    }
    /// <summary>
    /// True only when there is at least one segment and every segment is manual.
    /// </summary>
    public bool IsDrawRoute
    {
        get
        {
            int manualCount = 0;
            foreach (PowerSegment seg in m_segments)
            {
                if (seg.isManual) manualCount++;
            }
            return manualCount == m_segments.Count && m_segments.Count > 0;
        }
    }
    public bool IsCheckpoint { get {return IsProducer || IsConsumer || IsEndPoint || IsDrawEndPoint; } }

    // --

    public void ResetCircuit()
    {
        m_circuit = null;
        m_Debug_Circuit = -1;

        // Endpoints re-check their position here, so a moved endpoint rescans for a touching node.
        if (IsEndPoint)
        {
            CheckPositionChange();
        }
    }

    Vector3 m_cachedPos = Vector3.zero;
    public void AutoPreSetup()
    {
        m_system = GetComponentInParent<PowerSystem>();
        // Must run before the segments attach, since clearing afterwards would drop them.
        m_segments.Clear();
    }

    public void AutoPostSetup()
    {

    }

    public void AttachSegment(PowerSegment seg)
    {
        m_segments.Add(seg);
    }
    
    // --

    public void PropagateCircuit(PowerCircuit circuit)
    {
        foreach (PowerSegment seg in m_segments)
        {
            if(seg != null)
            {
                // Manual segments join a circuit only once fully drawn; automatic segments always
                // join.
                if (!seg.isManual || seg.isFullyDrawn)
                {
                    // The node at the far end is added only when AddSegment returns true.
                    if (circuit.AddSegment(seg))
                    {
                        PowerNode node = seg.GetOtherNode(this);
                        if (node) circuit.AddNode(node);
                    }
                }
            }
        }

        // A touch-connected partner is added to the circuit held in m_circuit, which joins the two
        // nodes without a segment.
        if (m_touchingConnectedNode)
        {
            m_circuit.AddNode(m_touchingConnectedNode);
        }
    }

    // --

    protected Color GetColorFromPowerFrac(float frac)
    {
        return Color.Lerp(m_system.m_UnpoweredEmissiveColor, m_system.m_PoweredEmissiveColor, frac);
    }

    Color GetColor()
    {
        // Maps available power onto 0..1, reaching 1 at 0.1 units, and then squares it. For
        // example, 0.05 gives 0.5 and then 0.25, and infinite power clamps to 1.
        float poweredFrac = (HighestConnectedProducer != null) ?
            Mathf.Min(1, HighestConnectedProducer.AvailablePower / 0.1f) : 0;

        poweredFrac = Mathf.Pow(poweredFrac, 2);
        Color p = GetColorFromPowerFrac(poweredFrac);

        // A node with no automatic or fully drawn segment is shown black whatever its power, and
        // this includes a node with no segments at all.
        if (m_segments.Find(s => !s.isManual || s.isFullyDrawn) == null)
        {
            return Color.black;
        }

        return p;
    }

    // ----

    private Color m_mrsColor = Color.clear;
    MeshRenderer[] m_mrs;
    MaterialPropertyBlock m_block;

    protected void Start()
    {
        m_mrs = GetComponentsInChildren<MeshRenderer>();
        if (m_mrs == null) { Debug.LogError(gameObject.name + " has no renderers!"); }
        m_block = new MaterialPropertyBlock();
    }

    protected bool SetColor(MeshRenderer[] mrs, Color color, bool force)
    {
        // m_mrsColor is a single cache for every renderer array passed in, so a caller painting a
        // second array in the same color must pass force.
        if (!force && color == m_mrsColor)
            return false;

        m_mrsColor = color;

        foreach (MeshRenderer mr in mrs)
        {
            mr.GetPropertyBlock(m_block);
            m_block.SetColor("_EmissiveColor", color);
            mr.SetPropertyBlock(m_block);
        }

        return true;
    }

    protected void SetColor(Color c)
    {
        SetColor(m_mrs, c, false);
    }

    public ParticleSystem m_touchNodePoweredEffect;
    public bool m_isTouchingPrefab = false;

    protected virtual void UpdateMaterial()
    {
        // These three node types keep their own coloring and are skipped here.
        if (this as PowerKrystal || this as PowerFinish || this as PowerStart)
        {
            return;
        }
        SetColor(GetColor());
    }

    protected void Update()
    {
        if (m_isTouchingPrefab)
        {
            if(m_touchNodePoweredEffect == null)
            {
                m_touchNodePoweredEffect = GetComponentInChildren<ParticleSystem>();
            }

            // Plays the touch effect while the highest producer has power, and stops it when there
            // is no producer or no power.
            if (HighestConnectedProducer != null && HighestConnectedProducer.AvailablePower > 0 && !m_touchNodePoweredEffect.isPlaying)
            {
                m_touchNodePoweredEffect.Play();
            }
            else if (HighestConnectedProducer == null || (HighestConnectedProducer != null &&
                     HighestConnectedProducer.AvailablePower == 0 && m_touchNodePoweredEffect.isPlaying))
            {
                m_touchNodePoweredEffect.Stop();
            }
        }


        if (IsEndPoint)
        {
            CheckPositionChange();
        }

        UpdateMaterial();
    }

    // ----

    private float m_scanRadius = 0.1f;
    private LayerMask m_scanLayers;
    /// <summary>
    /// Shared by all nodes; each scan considers at most ten colliders.
    /// </summary>
    static Collider[] s_hitColliders = new Collider[10];


    /// <summary>
    /// Rescans only after the node has moved since the last scan.
    /// </summary>
    public void CheckPositionChange()
    {
        if (transform.position != m_cachedPos)
        {
            ScanForTouchingNodes();
            m_cachedPos = transform.position;
        }
    }

    private void ScanForTouchingNodes()
    {
        // Only colliders on this node's own layer are considered.
        m_scanLayers = 1 << gameObject.layer;

        int numHit = Physics.OverlapSphereNonAlloc(transform.position, m_scanRadius, s_hitColliders, m_scanLayers);

        if (numHit > 0)
        {
            PowerNode node = null;
            // Picks the nearest other node whose origin lies closer than 0.1, measured between
            // transform positions rather than collider surfaces.
            float minDist = 0.1f;
            for (int i = 0; i < numHit; i++)
            {
                Collider hitCollider = s_hitColliders[i];
                PowerNode n = hitCollider.GetComponentInParent<PowerNode>();
                if (n && n != this)
                {
                    float dist = Vector3.Distance(transform.position, n.transform.position);
                    if (dist < minDist)
                    {
                        node = n;
                        minDist = dist;
                    }
                }
            }

            if (node)
                Connect(node);
            else
                Disconnect();
        }
        else
        {
            Disconnect();
        }
    }

    protected void Connect(PowerNode node)
    {
        // The link is mutual. This side is set before calling the partner, so the partner's call
        // back hits the early return instead of recursing.
        if (m_touchingConnectedNode == node)
            return;
        
        // Breaks any previous link first, which also clears the old partner's side.
        Disconnect();
        m_touchingConnectedNode = node;
        m_touchingConnectedNode.Connect(this);
        InvalidateCircuits();
    }

    protected void Disconnect()
    {
        if (!m_touchingConnectedNode)
            return;

        PowerNode node = m_touchingConnectedNode;
        // Cleared before notifying the partner so that its reciprocal Disconnect call returns
        // immediately.
        m_touchingConnectedNode = null;
        node.Disconnect();
        InvalidateCircuits();
    }

    private void InvalidateCircuits()
    {
        if(System) System.InvalidateCircuits();
    }
}
