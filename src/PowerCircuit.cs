/*
 * Holds the nodes and segments of one connected circuit, grown from a seed node. It also holds the
 * producers and consumers that PostProcess collects from those nodes. Each Update resets the
 * processing flags and sorts the producers strongest first. It then floods power from each
 * producer that is still unprocessed. ProcessNodeFlow and ProcessSegmentQueue call each other
 * through a shared segment queue. As a result, a node or segment takes the strongest producer that
 * reaches it, along with an m_order that adds up segment lengths from the source.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class PowerCircuit
{
	public int                              m_index = -3;
	private List<PowerNode>                 m_nodes;
	private List<PowerSegment>              m_segments;
	private List<IPowerProducer>            m_producers;
	private List<IPowerConsumer>            m_consumers;
    private PowerSystem                     m_system;
    public PowerSystem System { get { return m_system; } }
    public Color                            m_debugColor;
	public Guid								m_guid;
    private List<PowerSegment>				m_segmentQueue;

	public PowerCircuit(PowerSystem system, int index, PowerNode seedNode)
	{
		m_guid = Guid.NewGuid();

        m_system	= system;
		m_index		= index;
        m_nodes		= new List<PowerNode>();
		m_segments	= new List<PowerSegment>();

		AddNode(seedNode);

		PostProcess();
        		
		SetIndex( index );

		m_segmentQueue = new List<PowerSegment>();
		// The capacity is set after the seed node's propagation, so it uses the final segment
		// count.
		m_segmentQueue.Capacity = m_segments.Count * 2;
	}

	private void PostProcess()
	{
		m_producers = new List<IPowerProducer>();
		m_consumers = new List<IPowerConsumer>();

        foreach (PowerNode node in m_nodes)
        {
            IPowerProducer producer = node.Producer;
			IPowerConsumer consumer = node.Consumer;

			if (producer != null)
			{
                m_producers.Add(producer);
			}
			if (consumer != null)
			{
                m_consumers.Add(consumer);
			}
        }
    }
	public void SetIndex(int i)
	{
		// The debug colour comes from the low three bits of i+1. For i=2, 3 is binary 011, giving
		// (1,1,0), yellow. Colours repeat every 8 indices.
		float c0 = ((i + 1) >> 0) & 1;
		float c1 = ((i + 1) >> 1) & 1;
		float c2 = ((i + 1) >> 2) & 1;
		m_debugColor = new Color(c0, c1, c2, 1f);
		foreach (PowerNode node in m_nodes)
		{
			node.m_Debug_Circuit = i;
		}
		foreach (PowerSegment segment in m_segments)
		{
			segment.m_Debug_Circuit = i;
		}
	}

	public void AddNode(PowerNode node)
	{
		if (node.m_circuit != null)
		{
			// Setting m_circuit before PropagateCircuit means any later AddNode of this node,
			// including one reached during propagation, returns here.
			return; // "The node is (for some reason) already in the circuit"
		}

		m_nodes.Add(node);

		node.m_circuit = this;

		node.PropagateCircuit(this);
	}
	public bool AddSegment(PowerSegment segment)
	{
		// Returns false so callers can tell that the segment already belongs to a circuit.
		if (segment.m_circuit != null) { return false; }

		m_segments.Add(segment);

		segment.m_circuit = this;

		return true;
	}

	public void Update()
	{
		m_nodes.ForEach(node => node.ResetProcessing());
		m_segments.ForEach(seg => seg.ResetProcessing());

		m_segmentQueue.Clear();

		// Sorts descending: 5, 2, 8 become 8, 5, 2. Nodes the strongest producer reaches are
		// processed first. A weaker producer re-floods them only where HigherPower allows.
		m_producers.Sort((a, b) => (a.AvailablePower > b.AvailablePower) ? -1 : (a.AvailablePower < b.AvailablePower) ? 1 : 0);

		foreach (IPowerProducer producer in m_producers)
		{
			PowerNode node = producer as PowerNode;

			if (node.IsProcessed == false)
			{
                node.m_order = 0f;
				ProcessNodeFlow(node);
			}
		}
	}

	void QueueSegment(PowerSegment segment, PowerNode fromNode, IPowerProducer producer)
	{
		// A manual segment carries power only after PowerCanvas has finished drawing it.
		if (segment.isManual && segment.isFullyDrawn == false)
		{
			return;
		}

		segment.ResetProcessing();
		segment.SetHighestConnectedProducer(producer);
		segment.SetFlowDirFromNode(fromNode);

		// A segment already queued is not added twice, but its producer and direction have just
		// been overwritten.
		if (!m_segmentQueue.Contains(segment))
		{
			m_segmentQueue.Add(segment);
		}
	}

	void ProcessNodeFlow(PowerNode node)
	{
		// The node is marked processed first, so a flow coming back through segments or body
		// contact does not start over here unless it has more power.
		node.SetProcessed();

		// Find highest producer by segments
		foreach (PowerSegment segment in node.Segments)
		{
			if (segment.IsProcessed)
			{
				if (node.HighestConnectedProducer == null || segment.HighestConnectedProducer.AvailablePower > node.HighestConnectedProducer.AvailablePower)
				{
					node.SetHighestConnectedProducer(segment.HighestConnectedProducer);
				}
			}
		}

		// Find highest producer by body contact
		if (node.m_touchingConnectedNode && !HigherPower(node.HighestConnectedProducer, node.m_touchingConnectedNode.HighestConnectedProducer))
		{
			node.SetHighestConnectedProducer(node.m_touchingConnectedNode.HighestConnectedProducer);
		}

		if (node.ProcessPower())
		{
			// Queue segments
			foreach (PowerSegment segment in node.Segments)
			{
				if (node.ConductsPowerToSegment(segment))    // Be careful which direction to check
				{
					// A segment is re-queued if it has not been reached yet, or if this node
					// brings a stronger producer than the segment has.
					if ((segment.IsProcessed == false && !m_segmentQueue.Contains(segment)) || HigherPower(node.HighestConnectedProducer, segment.HighestConnectedProducer))     // Queue if not already processed or higher power producer
					{
						QueueSegment(segment, node, node.HighestConnectedProducer);
					}
				}
			}

			// Propogate over body contact
			if (node.m_touchingConnectedNode)
			{
				if (node.m_touchingConnectedNode.IsProcessed == false || HigherPower(node.HighestConnectedProducer, node.m_touchingConnectedNode.HighestConnectedProducer))
				{
                    node.m_touchingConnectedNode.m_order = node.m_order;
					ProcessNodeFlow(node.m_touchingConnectedNode);
				}
			}
		}
		// The queue is shared, so a nested call can drain segments queued by an outer one.
		ProcessSegmentQueue();
	}

	/// <summary>
	/// Non-null beats null. Null against anything, and a tie, return false.
	/// </summary>
	private static bool HigherPower(IPowerProducer a, IPowerProducer b)
	{
		if (a != null && b != null)
		{
            return a.AvailablePower > b.AvailablePower;
		}
		else if (a != null)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	void ProcessSegmentQueue()
	{
		while (m_segmentQueue.Count > 0)
		{
			PowerSegment segment = m_segmentQueue[0];
			// First in, first out: segments are handled in the order they were queued.
			m_segmentQueue.RemoveAt(0);
			segment.SetProcessed();

			if (segment.m_nodeA != null && segment.m_nodeB != null) // For edge case when segment is not conneted to another node. 
			{
				float length = Vector3.Distance(segment.EndPointA, segment.EndPointB);
				if (segment.m_flowDir < 0)
				{
					// m_order adds up path length. A source at order 0 across a 2.5-long segment
					// gives the next node 2.5. A flow direction of 0 moves nowhere.
					segment.m_nodeA.m_order = segment.m_nodeB.m_order + length;
					ProcessNodeFlow(segment.m_nodeA);
				}
				if (segment.m_flowDir > 0)
				{
					segment.m_nodeB.m_order = segment.m_nodeA.m_order + length;
					ProcessNodeFlow(segment.m_nodeB);
				}
			}
		}
	}
}
