/*
 * Gathers the power nodes, segments and canvases under this object, prepares them, and steps power
 * circuits each frame. Awake and every edit-mode Update rerun AutoSetup, so the cached arrays
 * follow the hierarchy. In play mode circuits are rebuilt lazily: AutoSetup or InvalidateCircuits
 * clears m_circuits, and the next Update resets every node and segment and regroups nodes into
 * circuits before updating each one. GainedPower gives sound and particle feedback when a segment
 * is powered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class PowerSystem : MonoBehaviour
{
    [Header( "Auto Transform Settings" )]
    public bool ClearPrefabs;
    public bool UseSounds = true;
    public GenericSounds PoweredSegmentAudio;
    public LayerMask AutoSnapLayers;
    public bool AutoRotNodes    = true;
    public bool AutoRotSegments = true;
    public float AutoSnapDist   = 0.1f;

    [Header( "Default graphics for nodes and segments." )]
    [Tooltip( "Unity default Cube mesh" )]               public Mesh CubeMesh;
    [Tooltip( "Unity default diffuse material" )]        public Material DefaultMaterial;

    [Header("Colors")]
    public Color m_UnpoweredEmissiveColor   = Color.blue;
    public Color m_PoweredEmissiveColor     = Color.cyan;

    public PowerParticles m_PowerParticles;

    [Header("Prefabs")]
    public GameObject Prefab_PowerParticles;
    public GameObject Prefab_PowerStart;
    public GameObject Prefab_PowerFinish;
    public GameObject Prefab_PowerNodeRoute;
    public GameObject Prefab_PowerNodeTouch;
    public GameObject Prefab_PowerNodeSolderEnd;
    public GameObject Prefab_PowerNodeSolderRoute;
    public GameObject Prefab_PowerKrystal;
    public GameObject Prefab_PowerBeam;
    public GameObject Prefab_PowerMagnet;
    public GameObject Prefab_PowerGate;
    public GameObject Prefab_PowerFuseBox;
    public GameObject Prefab_PowerSegment;
    public GameObject Prefab_PowerSegmentSolder;

    [Header("AutoSetup")]
    public PowerNode[]            m_nodes;
    public PowerSegment[]         m_segments;
    public PowerCanvas[]          m_canvases;
    public List<PowerCircuit>     m_circuits;
    
    public void AutoSetup()
    {
        // Passing true includes inactive children, so disabled parts are still set up.
        m_nodes    = GetComponentsInChildren<PowerNode>( true );
        m_segments = GetComponentsInChildren<PowerSegment>( true );
        m_canvases = GetComponentsInChildren<PowerCanvas>( true );

        foreach ( var node in m_nodes )             node.AutoPreSetup();
        foreach ( var segment in m_segments )       segment.AutoSetup();
        foreach ( var canvas in m_canvases )        canvas.AutoSetup();
        foreach ( var fuseBox in GetComponentsInChildren<PowerFuseBox>( true ) ) fuseBox.AutoSetup();

        // Clearing the list forces the next play-mode Update to rebuild circuits from the freshly
        // gathered arrays.
        InvalidateCircuits();
    }

    public void InvalidateCircuits()
    {
        m_circuits = null;
    }

    void RebuildCircuits()
    {
        // Relies on m_nodes and m_segments being filled, which Awake does through AutoSetup before
        // the first Update.
        foreach ( var node in m_nodes )
        {
            node.ResetCircuit();
            // Logs any node that still reports a circuit right after its reset.
            if ( node.m_circuit != null )
            {
                Debug.Log( node.gameObject.name + " " + node.m_circuit.m_guid );
            }
        }

        foreach ( var segment in m_segments )
        {
            segment.ResetCircuit();
        }

        // build a list of circuits
        m_circuits = new List<PowerCircuit>();

        // The null test runs per node inside the loop, so a node given a circuit while an earlier
        // PowerCircuit was built is not used as a new start.
        foreach ( var node in m_nodes )
        {
            if ( node.m_circuit == null )             // if this node was not placed in a circuit then add it as a new circuit start point
            {
                // The index is the position the circuit is about to take, so indices run 0, 1, 2
                // in creation order.
                PowerCircuit circuit = new PowerCircuit( this, m_circuits.Count, node );
                m_circuits.Add( circuit );
            }
        }
    }

    void        Awake()
    {
        AutoSetup();
    }

    void        Update()
    {
        // In edit mode the component only re-gathers and re-prepares its parts each frame;
        // circuits are never updated.
        if ( !Application.isPlaying )
        {
            AutoSetup();

            return;
        }

        if ( !gameObject.activeInHierarchy )
            return;

        if ( m_circuits == null )
        {
            RebuildCircuits();
        }

        // update circuits
        foreach ( var circuit in m_circuits )
        {
            circuit.Update();
        }
    }

    public void GainedPower(PowerSegment powerSegment)
    {
        // Without the particle prefab, the sound is skipped as well.
        if ( Prefab_PowerParticles == null )
            return;

        if (PoweredSegmentAudio)
        {
            PoweredSegmentAudio.transform.position = powerSegment.transform.position;
            PoweredSegmentAudio.PlaySequence();
        }

        // The particle instance is made once, parented here, and reused for every later segment.
        if ( !m_PowerParticles )
            m_PowerParticles = Instantiate( Prefab_PowerParticles, transform ).GetComponent<PowerParticles>();

        m_PowerParticles.EmitSegment( powerSegment.EndPointA, powerSegment.EndPointB );
    }

    public void RemoveInteractionsInsidePowerSystem()
    {
        // Without the true flag, only components on active objects are found.
        foreach (InteractablePhys p in this.GetComponentsInChildren<InteractablePhys>())
        {
            if (p.GetComponent<ConfigurableJoint>())
            {
                // Destroy takes effect at the end of the frame, so the repeated GetComponent calls
                // here still return the components.
                Destroy( p.GetComponent<ConfigurableJoint>() );
                Destroy( p.GetComponent<Rigidbody>() );
                Destroy( p );
            }
        }
    }
}
