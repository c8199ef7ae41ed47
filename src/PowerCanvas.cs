/*
 * Lets the player draw power paths with the pointer between end-point nodes. OnPointerDown starts
 * a stroke only at a draw end point whose strongest connected producer has power. OnPointerDrag
 * moves the head node along manual segments. It records the progress fraction on the segment being
 * drawn and the segments already finished. A stroke that reaches another end point completes, and
 * its segments are marked fully drawn so PowerCircuit lets power through them. A stroke that
 * strays too far fails, and its draw fractions are cleared. Draw runs every frame and writes the
 * fractions of the segment in progress.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PowerCanvas : Interactable
{
	/// <summary>
	/// Supplies the nodes searched for under the pointer. AutoSetup fills this from the parent
	/// hierarchy.
	/// </summary>
	[SerializeField]        PowerSystem                  m_system;
	SolderFeedback m_solder;

	/// <summary>
	/// Nodes already left and segments already finished in this stroke. Both searches skip them, so
	/// a path cannot go back over itself.
	/// </summary>
	public List<PowerNode>      m_nodeHistory;
	public List<PowerSegment>   m_segmentHistory;

	/// <summary>
	/// The head of the path being drawn. It is null when no stroke is active.
	/// </summary>
	public PowerNode            m_node;
	public PowerSegment         m_closestSegment;
	/// <summary>
	/// The drawn position on m_closestSegment, from 0 at EndPointA to 1 at EndPointB.
	/// </summary>
	public float				m_closestSegmentFrac;
	/// <summary>
	/// +1 means drawing from EndPointA toward B, -1 from EndPointB toward A. Draw relies on its
	/// sign.
	/// </summary>
	public float				m_closestSegmentDir;
	public bool UseSolderEffect = true;
	// Maximal distance from path comaputed by pointer
	public float MaxPointerDistFromPath = 0.1f;

	void Start()
	{
		base.Start();

		if (UseSolderEffect)
		{
			m_solder = gameObject.AddComponent<SolderFeedback>();
		}

		if (!InteractionSound)
		{
			AudioClip solderClip = Resources.Load<AudioClip>("InstancedPlaceholderSounds/AU_Puzzle_Solder_Instanced_Placeholder");
			GenericSound.AddClip(solderClip, true, false);
		}
	}

	public void AutoSetup()
	{
		m_system  =  GetComponentInParent<PowerSystem>();	
	}

	PowerNode FindClosestNode()
	{
		PowerNode  bestNode      =  null;
		// A node must be within half the tolerance to be picked: 0.05 with the default 0.1.
		// Because the test is <=, a tie goes to the later node in the list.
		float      bestDist      =  MaxPointerDistFromPath * 0.5f;
		foreach (PowerNode node in m_system.m_nodes)
		{
			if (!m_nodeHistory.Contains(node))
			{
				float dist  =  Geom.PointDistToRay(m_pointerRay.origin, m_pointerRay.direction, node.transform.position);
				if (dist <= bestDist)
				{
					bestDist  =  dist;
					bestNode  =  node;
				}
			}
		}

		return bestNode;
	}

	PowerSegment FindClosestSegment(PowerNode node)
	{
		PowerSegment  bestSeg    =  null;
		float         bestDist   =  MaxPointerDistFromPath * 0.5f;
		foreach (PowerSegment seg in node.Segments)
		{
			// Segments that are not manual cannot be drawn. Finished ones cannot be redrawn. Both
			// are shown only as debug lines.
			if (!seg.isManual)
			{
				DebugRender.DrawLine(seg.EndPointA, seg.EndPointB, Color.red, 10f);	
				continue;
			}

			if (m_segmentHistory.Contains(seg))
			{
				DebugRender.DrawLine(seg.EndPointA, seg.EndPointB, Color.green, 10f);	
				continue;
			}

			float   fracA, fracR = 1f;
			float   dist =  Geom.LineLineDist(seg.EndPointA, seg.EndPointB, m_pointerRay.origin, m_pointerRay.origin +m_pointerRay.direction, out fracA,out fracR);
			// The closest point lies beyond the segment's end, so the distance is measured to that
			// end point instead. For example, fracA = -0.3 uses EndPointA.
			if (fracA < 0f)
			{
				dist  =  Geom.PointDistToRay(m_pointerRay.origin, m_pointerRay.direction, seg.EndPointA);
			}
			else if (fracA > 1f)
			{
				dist  =  Geom.PointDistToRay(m_pointerRay.origin, m_pointerRay.direction, seg.EndPointB);
			}

			Vector3  p1       =  Vector3.Lerp(seg.EndPointA, seg.EndPointB, fracA);
			Vector3  p2       =  Vector3.Lerp(m_pointerRay.origin, m_pointerRay.origin +m_pointerRay.direction, fracR);
			DebugRender.DrawLine(p1, p2, Color.magenta, Color.cyan, 2f);

			if (dist <= bestDist)
			{
				bestSeg   =  seg;
				bestDist  =  dist;
			}

		}

		return bestSeg;
	}

	public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData, RaycastHit hit)
	{
		base.OnPointerDown(eventData, hit);

		m_node  =  null;

		// Only a node not in the history is considered. Before a stroke starts, that is any node.
		PowerNode node  =  FindClosestNode();
		if (!node)
		{
			return;
		}

		if (!node.IsDrawEndPoint)
		{
			return;
		}

		// Don't connect if there is no power coming from the producer
		if (node.HighestConnectedProducer == null)
		{
			return;
		}

		// Only an exact zero counts as no power.
		if (node.HighestConnectedProducer.AvailablePower == 0)
		{
			return;
		}
			
		m_node             =  node;
		m_closestSegment   =  null;
		// New lists for each stroke, so Fail and Complete clear only this stroke's state.
		m_nodeHistory      =  new List<PowerNode>();
		m_segmentHistory   =  new List<PowerSegment>();		
	}

	public override bool OnPointerDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		// When the base class handles the drag, no drawing happens.
		if (base.OnPointerDrag(eventData))
		{
			return true;
		}

		if (!m_node)
		{
			return false;
		}

		PowerNode seedNode  =  FindClosestNode();
		// While the pointer is still nearest the head node, nothing changes.
		if (seedNode != m_node)
		{
			// We didn't find another node.
			if (seedNode == null)
			{
				// Long segment
				if (!m_closestSegment)
				{
					m_closestSegment  =  FindClosestSegment(m_node);
					if (m_closestSegment)
					{
						// Which end of the segment the head is at sets where drawing starts and
						// which way it runs.
						if (m_closestSegment.m_nodeA == m_node)
						{
							m_closestSegmentFrac  = 0f;
							m_closestSegmentDir	  = 1f;
						}
						if (m_closestSegment.m_nodeB == m_node)
						{
							m_closestSegmentFrac  = 1f;
							m_closestSegmentDir	  = -1f;
						}
					}
					else
					{
						// Fail
						Fail();
					}
				}
				else
				{
					// We drag from bradket to segment
					
					float   closestFracR  =  1;
					float   closestFracA;
					float   closestDist   =  Geom.LineLineDist(m_closestSegment.EndPointA, m_closestSegment.EndPointB, m_pointerRay.origin, m_pointerRay.origin +m_pointerRay.direction, out closestFracA, out closestFracR);
					// The full tolerance applies here, twice the radius used to pick a node. This
					// lets the pointer wander a little once a segment is chosen.
					if (closestDist > MaxPointerDistFromPath)
					{
						// Fail
						Fail();
					}

					if (m_closestSegmentDir > 0f)
					{
						// Progress only moves forward. At 0.6, moving the pointer back to 0.4
						// keeps 0.6.
						m_closestSegmentFrac  =  Mathf.Max(m_closestSegmentFrac, closestFracA);
					}

					if (m_closestSegmentDir < 0f)
					{
						m_closestSegmentFrac  =  Mathf.Min(m_closestSegmentFrac, closestFracA);
					}
				}
			}
			else
			{
				// Found another non-history node
				bool  isSeedNodeNeighbour  =  false;
				if(m_closestSegment)
				{
					// A segment already in progress counts only if its far end is the node found.
					isSeedNodeNeighbour  =  (m_closestSegment.GetOtherNode(m_node))?  (m_closestSegment.GetOtherNode(m_node) == seedNode) : false;
				}
				else
				{
					foreach (PowerSegment toSeedSegment in m_node.Segments)
					{
						// The node found must be reached by an unused manual segment that starts
						// at the head.
						if (toSeedSegment.isManual && !m_segmentHistory.Contains(toSeedSegment) && toSeedSegment.GetOtherNode(m_node) == seedNode)
						{
							isSeedNodeNeighbour  =  true;
							m_closestSegment     =  toSeedSegment;
							break;
						}
					}
				}
				if (isSeedNodeNeighbour)
				{
					// Completed a segment 
					m_closestSegment.m_drawFromFrac = 0f;
					m_closestSegment.m_drawToFrac   = 1f;
					m_segmentHistory.Add(m_closestSegment);

					m_nodeHistory.Add(m_node);
					// The old head goes into the history, so it can no longer be picked, and the
					// new node becomes the head.
					m_node              =  seedNode;
					m_closestSegment    =  null;

					// We reached an endpoint
					if (m_node.IsDrawEndPoint)
					{
						Complete();
					}
				}
				else
				{
					// Long segment
					if (!m_closestSegment)
					{
						m_closestSegment  =  FindClosestSegment(m_node);
						if (m_closestSegment)
						{
							if (m_closestSegment.m_nodeA == m_node)
							{
								m_closestSegmentFrac  =0f;
								m_closestSegmentDir	  =1f;
							}
							if (m_closestSegment.m_nodeB == m_node)
							{
								m_closestSegmentFrac  =1f;
								m_closestSegmentDir	  =-1f;
							}
						}
						else
						{
							// Fail
							Fail();
						}
					}
					else
					{
						// We drag from bradket to segment
						
						float   closestFracR  =  1f;
						float   closestFracA;
						float   closestDist   =  Geom.LineLineDist(m_closestSegment.EndPointA, m_closestSegment.EndPointB, m_pointerRay.origin, m_pointerRay.origin +m_pointerRay.direction, out closestFracA, out closestFracR);
						if (closestDist > MaxPointerDistFromPath)
						{
							// Fail
							Fail();
						}

						if (m_closestSegmentDir > 0f)
						{
							m_closestSegmentFrac  =  Mathf.Max(m_closestSegmentFrac, closestFracA);
						}

						if (m_closestSegmentDir < 0f)
						{
							m_closestSegmentFrac  =  Mathf.Min(m_closestSegmentFrac, closestFracA);
						}
					}
				}
			}

		}

		return false;
	}

	public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnPointerUp(eventData);

		// With no active stroke, because it never started or already ended, release does nothing.
		if (!m_node)
		{
			return;
		}

		// On release, the path commits only if the drag ended on an end point other than its start.
		if (m_node.IsDrawEndPoint && m_nodeHistory.Count > 0)
		{
			// We reached an endpoint
			Complete();
		}
		else
		{
			// Otherwise Fail
			Fail();
		}
	}

	/// <summary>
	/// Clears the drawn extent of the segment in progress and of every finished segment, so nothing
	/// of the failed stroke stays visible. isFullyDrawn is left unchanged.
	/// </summary>
	private void Fail()
	{
		if (m_closestSegment)
		{
			m_closestSegment.m_drawFromFrac = 0f;
			m_closestSegment.m_drawToFrac   = 0f;
		}

		foreach (PowerSegment seg in m_segmentHistory)
		{
			seg.m_drawFromFrac = 0f;
			seg.m_drawToFrac   = 0f;
		}

		m_node             = null;
		m_closestSegment   = null;
		m_nodeHistory.Clear();
		m_segmentHistory.Clear();
	}

	private void EnableSegments()
	{
		foreach (PowerSegment seg in m_segmentHistory)
		{
			// PowerCircuit.QueueSegment skips manual segments that are not fully drawn. Setting
			// this flag is what lets power flow through the drawn path.
			seg.isFullyDrawn		=  true;
			seg.m_drawFromFrac		=  0f;
			seg.m_drawToFrac		=  1f;
		}

		m_segmentHistory.Clear();
	}

	/// <summary>
	/// EnableSegments already empties the segment history, so both histories are empty afterwards.
	/// </summary>
	private void Complete()
	{
		EnableSegments();

		m_node             = null;
		m_closestSegment   = null;
		m_nodeHistory.Clear();
	}
			
	void Update()
    {
        Draw();
    }

	void Draw()
	{
		Vector3 towardCam  = m_pointerRay.direction;

		// Draw overwrites the draw fractions of the segment in progress every frame, so Fail
		// clears them only for a segment it still holds.
		if      (m_closestSegment)
		{
			if (m_closestSegmentDir>0f)
			{
				m_closestSegment.m_drawFromFrac  =  0f;
				m_closestSegment.m_drawToFrac	 =  m_closestSegmentFrac;
				DebugRender.DrawCircleEx(Vector3.Lerp(m_closestSegment.EndPointA, m_closestSegment.EndPointB, m_closestSegmentFrac), towardCam, MaxPointerDistFromPath, Color.white, 5f);
			}
			else if (m_closestSegmentDir<0f)
			{
				m_closestSegment.m_drawFromFrac  =  m_closestSegmentFrac;
				m_closestSegment.m_drawToFrac	 =  1f;
				DebugRender.DrawCircleEx(Vector3.Lerp(m_closestSegment.EndPointA, m_closestSegment.EndPointB, m_closestSegmentFrac), towardCam, MaxPointerDistFromPath, Color.white, 5f);
			}
		}
		else if (m_node)
		{
			DebugRender.DrawCircleEx(m_node.transform.position, towardCam, MaxPointerDistFromPath, Color.white, 5f);
		}

		// Historically computed segments
		foreach (PowerSegment seg in m_segmentHistory)
		{
			DebugRender.DrawLine(seg.EndPointA, seg.EndPointB, Color.white, 5f);
		}

	}

}
