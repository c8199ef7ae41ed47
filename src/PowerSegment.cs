/*
 * A wire between two nodes, m_nodeA and m_nodeB, carrying the same per-pass processing state and
 * highest connected producer that nodes do. AutoSetup registers it with both nodes, and AutoRot
 * aligns it to a nearby surface. Each frame, Update recolors the wire by whether its producer has
 * power and tells the PowerSystem when the wire first becomes powered. It also invalidates
 * circuits when a manual wire's drawn state changes.
 */
using UnityEngine;

[SelectionBase]
public class PowerSegment : MonoBehaviour
{
    public PowerCircuit m_circuit = null;
    [Header("Debug")]
    public int m_Debug_Circuit = -2;

    [SerializeField] PowerSystem m_system = null;
    public PowerSystem System { get { return m_system; } }

    [Header("Connectivity")]
    public PowerNode m_nodeA = null;
    public PowerNode m_nodeB = null;

    public bool isManual = false;

    // --

    public Vector3 EndPointA { get { return m_nodeA != null ? m_nodeA.transform.position : transform.position; } }
    public Vector3 EndPointB { get { return m_nodeB != null ? m_nodeB.transform.position : transform.position; } }

    // --

    bool m_processed = false;
    public void SetProcessed()
    {
        m_processed = true;
    }
    public bool IsProcessed { get { return m_processed; } }

    /// <summary>
    /// Unlike a node, a segment starts each pass with no producer.
    /// </summary>
    public void ResetProcessing()
    {
        m_processed = false;
        SetHighestConnectedProducer(null);
    }

    IPowerProducer m_hcp = null;
    public PowerNode m_Debug_HCP = null;
    public float m_flowDir = 0;

    public bool isFullyDrawn = false;
    public bool wasFullyDrawn = false;
    public float m_drawFromFrac;
    public float m_drawToFrac;

    internal void SetHighestConnectedProducer(IPowerProducer highestConnectedProducer)
    {
        m_hcp = highestConnectedProducer;

        m_Debug_HCP = m_hcp as PowerNode;
    }


    public IPowerProducer HighestConnectedProducer { get { return m_hcp; } }

    /// <summary>
    /// Sets +1 when the node is m_nodeA, -1 when it is m_nodeB, and 0 when it is neither. If both
    /// ends are the same node, -1 wins.
    /// </summary>
    public void SetFlowDirFromNode(PowerNode node)
    {
        m_flowDir = 0;
        if (m_nodeA == node) m_flowDir = 1;
        if (m_nodeB == node) m_flowDir = -1;
    }
    // --

    public void AutoSetup()
    {
        m_system = GetComponentInParent<PowerSystem>();
        if (m_nodeA) m_nodeA.AttachSegment(this);
        if (m_nodeB) m_nodeB.AttachSegment(this);
    }

    public void AutoRot()
    {
        if (!m_system.AutoRotSegments)
            return;

        // Casts along six world axes from the segment's center and from both endpoints, keeping
        // the normal of the nearest hit.
        Vector3[] axes = new Vector3[]{ 
            Vector3.forward, Vector3.back,
            Vector3.right, Vector3.left,
            Vector3.up, Vector3.down };

        float minDist = float.PositiveInfinity;
        Vector3 bestNorm = Vector3.zero;
        bool bestHit = false;

        foreach (Vector3 axis in axes)
        {
            RaycastHit hit;
            if (Physics.Raycast(transform.position - axis.normalized * 0.0f, axis.normalized, out hit, m_system.AutoSnapDist + 0, m_system.AutoSnapLayers))
            {
                if(hit.distance < minDist)
                {
                    minDist = hit.distance;
                    bestNorm = hit.normal;
                    bestHit = true;
                }
            }
            // Endpoint rays start 0.01 behind the point and reach 0.01 further, so a surface the
            // endpoint sits exactly on is still hit.
            if (Physics.Raycast(EndPointA - axis.normalized * 0.01f, axis.normalized, out hit, m_system.AutoSnapDist + 0.01f, m_system.AutoSnapLayers))
            {
                if(hit.distance < minDist)
                {
                    minDist = hit.distance;
                    bestNorm = hit.normal;
                    bestHit = true;
                }
            }
            if (Physics.Raycast(EndPointB - axis.normalized * 0.01f, axis.normalized, out hit, m_system.AutoSnapDist + 0.01f, m_system.AutoSnapLayers))
            {
                if(hit.distance < minDist)
                {
                    minDist = hit.distance;
                    bestNorm = hit.normal;
                    bestHit = true;
                } 
            }
        }

        Vector3 n = (bestHit ? bestNorm : transform.up);
        // Keeps the current forward axis and turns up toward the chosen normal. With no hit within
        // AutoSnapDist, transform.up is kept.
        Quaternion finalRot = Quaternion.LookRotation(transform.forward, n);

        transform.rotation = finalRot;
    }

    // --

    public void ResetCircuit()
    {
        m_circuit = null;
        m_Debug_Circuit = -1;

        CheckDrawn();
    }

    // --

    public PowerNode GetOtherNode(PowerNode node)
    {
        // Returns null for a node that is at neither end.
        if (node == m_nodeA) return m_nodeB;
        if (node == m_nodeB) return m_nodeA;
        return null;
    }

    // --

    float PoweredFraction
    {
        get
        {
            if (HighestConnectedProducer == null)
                return 0;

            // Any positive available power counts as fully powered, so the fraction is only ever 0
            // or 1.
            return HighestConnectedProducer.AvailablePower > 0 ? 1 : 0;
        }
    }

    Color GetColor()
    {
        float frac = PoweredFraction;
        Color poweredCol = Color.Lerp(System.m_UnpoweredEmissiveColor, System.m_PoweredEmissiveColor, frac);
        Color undrawnCol = Color.black;
        Color col;

        if (isManual)
        {
            // Manual wires stay black until fully drawn, whatever their power.
            col = isFullyDrawn ? poweredCol : undrawnCol;
        }
        else
        {
            col = poweredCol;
        }
        return col;
    }

    // ----

    MeshRenderer[] m_mrs;
    MaterialPropertyBlock m_block;
    private Color m_mrsColor = Color.clear;

    private void Start()
    {
        m_mrs = GetComponentsInChildren<MeshRenderer>(true);
        m_block = new MaterialPropertyBlock();
    }

    private void UpdateMaterial()
    {
        Color c = GetColor();

        // Property blocks are rewritten only when the color changes. The cache starts as clear, so
        // the first update normally writes.
        if (c == m_mrsColor)
            return;

        m_mrsColor = c;

        foreach (MeshRenderer mr in m_mrs)
        {
            mr.GetPropertyBlock(m_block);
            m_block.SetColor("_EmissiveColor", c);
            mr.SetPropertyBlock(m_block);
        }
    }

    bool m_isPowered = false;

    void Update()
    {
        bool isPowered = PoweredFraction >= 0.5f;

        // Reports only the rising edge from unpowered to powered, once per transition.
        if(m_isPowered == false && isPowered == true)
        {
            System.GainedPower(this);
        }
        m_isPowered = isPowered;

        UpdateMaterial();

        CheckDrawn();
    }

    public void CheckDrawn()
    {
        // Comparing with the previous value means a change in isFullyDrawn invalidates circuits
        // only once. ResetCircuit runs this check as well.
        if(isFullyDrawn != wasFullyDrawn)
        {
            InvalidateCircuits();
        }
        wasFullyDrawn = isFullyDrawn;
    }
    private void InvalidateCircuits()
    {
        System.InvalidateCircuits();
    }
}
