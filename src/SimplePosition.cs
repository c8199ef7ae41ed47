/*
 * Eases the local position between where it began and that point plus an offset. With Automated it
 * swaps target on arriving within SwitchDist. With AutomatedStartPosReturn it heads back once
 * ReturnTime has passed after MoveToOffset.
 */
using UnityEngine;

public class SimplePosition : MonoBehaviour 
{
	public Vector3 LocalPositionMoveOffset;
	
	public float MoveSpeedTo = 1.0f;
	public float MoveSpeedBack = 10.0f;
	
	Vector3 m_startLocalPos;
    public bool Automated = true;
	public bool AutomatedStartPosReturn = false;
	
	public float ReturnTime = 2.0f;
    public float SwitchDist = 0.05f;
	
	private float m_returnTimer;
	private bool m_movingToLocation;
	
	// Use this for initialization
	void Start () 
	{
		// Captured once, so both targets stay relative to the starting local position.
		m_startLocalPos = transform.localPosition;	
	}
	
	void FixedUpdate()
	{
		if(AutomatedStartPosReturn && m_movingToLocation)
		{
			m_returnTimer -= Time.deltaTime;
			if(m_returnTimer < 0.0f)
			{
				MoveToStart();
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(m_movingToLocation)
		{
			Vector3 targetLocalPos = m_startLocalPos + LocalPositionMoveOffset;
			// Each frame covers a fixed share of the remaining gap, e.g. MoveSpeedTo 1 at 60
			// frames per second moves about 1/60 of it, so motion slows near the target.
			transform.localPosition = Vector3.Lerp(transform.localPosition, targetLocalPos, Time.deltaTime * MoveSpeedTo );
            if (Automated && Vector3.Distance(transform.localPosition, targetLocalPos) < SwitchDist)
            {
                m_movingToLocation = false;
            }
		}
		else
		{
			transform.localPosition = Vector3.Lerp(transform.localPosition, m_startLocalPos, Time.deltaTime* MoveSpeedBack);
			if(Automated && Vector3.Distance(transform.localPosition, m_startLocalPos) < SwitchDist)
			{
				m_movingToLocation = true;
			}
		}
	}
	
	public void MoveToOffset()
	{
		m_movingToLocation = true;
		m_returnTimer = ReturnTime;
	}
	
	public void MoveToStart()
	{
		m_movingToLocation = false;
	
		m_returnTimer = ReturnTime;
	}
}
