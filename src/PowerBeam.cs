/*
 * Turns a power node into a beam emitter. The beam fires only while the power reaching it per
 * second is above 90% of what it consumes. Each frame, ReceivePower turns the power that arrived
 * into a rate. Update then grows the beam's length and casts it forward. Raycast follows the beam
 * through reflectors by calling itself, adds visual feedback, and passes hits on to krystals and
 * finish nodes. A ray that reaches its length without hitting anything calls Disconnect.
 */
using UnityEngine;

[SelectionBase]
public class PowerBeam : PowerNode, IPowerConsumer
{
    [Header("Beam Settings (don't change)")]
    public Color     m_BeamColor       = Color.yellow;
    public LayerMask m_BeamBlockingLayers;
    public float     m_MaxBeamDist     = 10f;
	public bool      UseBeamImpactEffect  = true;
    private BeamFeedback m_beamFeedback;
    
    [Tooltip("It is recommended not to change this value unless you really know what you are doing.")]
    public float m_PowerConsumptionPerSecond = 1f;
    public float PowerConsumptionPerSecond { get { return m_PowerConsumptionPerSecond; } }

    [Header("Debug")]
    public float m_transferredPowerPerSecond;
	public float  m_animatedDist;
    public GameObject m_hitObject = null;
    
    /// <summary>
    /// Calls within one frame add up in the inherited total. Dividing by the frame time gives a
    /// rate: 0.016 received in a 0.016 s frame is 1 per second.
    /// </summary>
    public void ReceivePower(float transferredPower)
    {
        m_transferredPower += transferredPower;
        m_transferredPowerPerSecond = m_transferredPower / Time.deltaTime;
    }

    protected void Start()
    {
        base.Start();

        if (UseBeamImpactEffect)
        {
            m_beamFeedback = gameObject.AddComponent<BeamFeedback>();
        }
    }

    void Update()
	{
		base.Update();

		// With nothing transferred, the rate from an earlier frame would stay stale, so it is
		// reset here.
		if (m_transferredPower == 0)
		{
			m_transferredPowerPerSecond = 0;
		}

		// With the default consumption of 1, more than 0.9 per second must arrive. Below that the
		// beam snaps back to zero length.
		if (m_transferredPowerPerSecond > (m_PowerConsumptionPerSecond * 0.9f))
		{
			// The length grows 2 units per second up to the maximum. The default 10 is reached
			// after 5 seconds.
			m_animatedDist  =  Mathf.Min(m_animatedDist +Time.deltaTime/ 0.5f,  m_MaxBeamDist);
			Raycast(transform.position, transform.forward, false);
		}
		else
		{
			m_animatedDist  =  0f;
		}

	}

	void DrawLine(Vector3 from, Vector3 to, Color color, bool gizmo)
	{
    }
           
    void Raycast(Vector3 rayOrigin, Vector3 rayDir, bool gizmo=false, float travelledDist=0f)
	{
		// Gizmo rays use the full length. Game rays use only the animated length. Each bounce gets
		// what the earlier ones left of it.
		float  rayDist =  (gizmo ? m_MaxBeamDist : m_animatedDist) - travelledDist;
		RaycastHit hit;
		// When rayDist has been used up by earlier bounces, the beam gets no further.
		if (Physics.Raycast(rayOrigin, rayDir, out hit, rayDist, m_BeamBlockingLayers))
		{
            if (m_beamFeedback && !gizmo)
            {
                m_beamFeedback.CreateBeamFeedback(rayOrigin, hit.collider.gameObject, hit.point);
            }
            else
            {
                DrawLine(rayOrigin, hit.point, m_BeamColor, gizmo);
            }

			if (hit.collider.GetComponentInParent<BeamReflector>())
			{
                if (m_beamFeedback && !gizmo)
                {
                    m_beamFeedback.CreateReflectorFeedback(hit.collider.gameObject, hit.point, hit.normal);
                }
                else
                {
                    DrawLine(hit.point, hit.point + hit.normal * 0.01f, Color.yellow, gizmo);
                }

                //reflector
                rayDir -=2*Vector3.Dot(rayDir, hit.normal) *hit.normal;
				// The distance already travelled is passed on, so the whole bounce chain stays
				// within one length budget.
				Raycast(hit.point, rayDir, gizmo, travelledDist + hit.distance);
			}
			else if (hit.collider.GetComponentInParent<BeamBlock>())
			{
				// No further ray is cast here, so the beam ends at the block.
				if (m_beamFeedback)
				{
					m_beamFeedback.CreateBlockFeedback(hit.collider.gameObject, hit.point, hit.normal);
				}
			}

			// Power krystal
			PowerKrystal  powerKrystal  =  hit.collider.GetComponentInParent<PowerKrystal>();
			if (powerKrystal)
			{
                // m_hitObject is set for gizmo rays as well. Only game rays deliver power.
                m_hitObject = powerKrystal.gameObject;
				if (!gizmo)
                {               
                    powerKrystal.HitByBeam(this, hit.point, hit.normal);
                }
			}

			// Power finish
			PowerFinish powerFinish = hit.collider.GetComponentInParent<PowerFinish>();
			if (powerFinish)
			{
                m_hitObject = powerFinish.gameObject;
                DrawLine(hit.point, hit.point + hit.normal * 0.01f, Color.yellow, gizmo);
				if(!gizmo)
                {
					powerFinish.HitByBeam(this, hit.point, hit.normal);
				}
			}
		}
		else
		{
            if (m_beamFeedback && !gizmo)
            {
                // The feedback runs to the point where the remaining length ends. This is the same
                // point DrawLine would use.
                m_beamFeedback.CreateBeamFeedback(rayOrigin, null, rayOrigin + rayDir * rayDist);
            }
            else
            {
                DrawLine(rayOrigin, rayOrigin + rayDir * rayDist, m_BeamColor, gizmo);
            }

            // This also runs when a reflected ray misses. A miss anywhere in the chain
            // disconnects.
            Disconnect();
		}
	}

	/// <summary>
	/// Returning true lets PowerCircuit go on to queue this node's outgoing segments.
	/// </summary>
	public override bool ProcessPower()
    {
        ConsumePower(m_PowerConsumptionPerSecond);
        return true;
    }
}
