/*
 * Drags a rigidbody with the pointer toward where the pointer ray meets a plane through the grab
 * point, and reports a value when MeasurePoint lies near one of the ValuePoints. OnPointerDown
 * stores the hit point, its local position and the surface normal, then runs PointerUpdate to set
 * the target. OnPointerDrag moves the target again, and OnPointerUp clears the active flag.
 * FixedUpdate reads that flag: while held it pulls the grab point toward the target with the body
 * non-kinematic; otherwise it pushes the body toward a nearby value point and sets the kinematic
 * state from whether snapping is still going on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class InteractableOld : SignalSourceBase
{

	[System.Serializable]
	public class ValuePoint
	{
		public Transform transform;
		public float value = 1; // percentage value (normalized)
	}

	public bool AllowIndirectForce;

	public Transform MeasurePoint;
	public List<ValuePoint> ValuePoints;

    /// <summary>
    /// A zero vector means no axis, and the plane then uses the surface normal from the hit.
    /// </summary>
    public Vector3 PrimaryLocalAxis = Vector3.zero;
	private bool active;
	private Vector3 m_pointerDownWorldPos;
	private Vector3 m_pointerDownLocalPos;
	private Vector3 m_pointerDownWorldNormal;
	private Vector3 m_targetPos; // desired target position for mouse

	private bool m_isSnapping;
	private ValuePoint m_closestValuePoint;

	// Snap Params
	public float SnapDistMax = 0.02f;
	public float SnapDistMin = 0.001f;
	public float SnapForce = 5;

	public float force = 400;

	private void PointerUpdate( PointerEventData eventData )
	{
		Vector3 p = new Vector3( eventData.position.x, eventData.position.y, 0.0f );
		Ray ray = Camera.main.ScreenPointToRay( p );

		// With an axis, the double cross product gives a normal perpendicular to the axis and
		// leaning toward the camera, so the plane contains the axis and faces the viewer as much
		// as it can.
		Vector3 planeNormal = m_pointerDownWorldNormal;
		if ( PrimaryLocalAxis.magnitude > 0.0f )
		{
			Vector3 worldAxis = transform.TransformVector( PrimaryLocalAxis ).normalized;
			Vector3 tmp = Vector3.Cross( worldAxis, Camera.main.transform.forward ).normalized;
			planeNormal = Vector3.Cross( worldAxis, tmp ).normalized;
		}

		float frac = Geom.RayFracToPlane( 
			ray.origin, ray.direction,
			m_pointerDownWorldPos, planeNormal );
		// frac is used as a multiple of the ray direction, so this point lies on the plane through
		// the pointer-down position.
		Vector3 planeIsect = ray.origin + ray.direction * frac;

		m_targetPos = planeIsect;
	}

	public virtual void OnPointerDown( PointerEventData eventData, RaycastHit hit )
	{
		Debug.Log( gameObject.name + ".OnPointerDown()" );
		m_pointerDownWorldPos = hit.point;
		m_pointerDownLocalPos = transform.InverseTransformPoint( m_pointerDownWorldPos );
		m_pointerDownWorldNormal = hit.normal;
		PointerUpdate( eventData );
		active = true;
	}

	public virtual void OnPointerDrag( PointerEventData eventData )
	{
		Debug.Log( gameObject.name + ".OnPointerDrag()" );
		PointerUpdate( eventData );
	}

	public virtual void OnPointerUp( PointerEventData eventData )
	{
		Debug.Log( gameObject.name + ".OnPointerUp()" );
		active = false;
	}

	void SetKinematic( bool state )
	{
		// While snapping the body stays non-kinematic so the snap forces can still move it.
		if ( m_isSnapping ) state = false;

		// With AllowIndirectForce the kinematic flag is never changed here, so the body stays free
		// to be pushed.
		if ( !AllowIndirectForce )
			GetComponent<Rigidbody>().isKinematic = state;
	}

	void Start()
	{
		base.Start();

		m_isSnapping = false;
		SetKinematic( true );
	}

	void RefreshValue( bool snappingEnabled )
	{
		m_closestValuePoint = null;
		m_isSnapping = false;
		if ( ValuePoints.Count == 0 )
			return;

		foreach ( var valuePt in ValuePoints )
		{
			if ( valuePt.transform == null )
				continue;
			// Distance is measured only along the primary axis, if one is set, so sideways offset of
			// a value point is ignored.
			Vector3 worldAxis = transform.TransformVector( PrimaryLocalAxis ).normalized;
			Vector3 ptDiff = ( valuePt.transform.position - MeasurePoint.position );
			if ( PrimaryLocalAxis.magnitude > 0.0f )
				ptDiff = Vector3.Dot( ptDiff, worldAxis ) * worldAxis;
			float dist = ptDiff.magnitude;
			// Distance as a fraction of SnapDistMax: 0.01 m against 0.02 gives 0.5, and anything
			// over 1 is out of range.
			float normalDist = dist / SnapDistMax;
			if ( normalDist > 1.0f )
				continue;

			// found a value point
			m_closestValuePoint = valuePt;

			if ( snappingEnabled )
			{
				// snap into place
				if ( dist < SnapDistMin )
				{
					m_isSnapping = false;
				}
				else
				{
					m_isSnapping = true;
					Vector3 dir = ( ptDiff / dist );
					// Force grows linearly with distance: at 0.01 m it is 0.5 × 5 = 2.5 toward the
					// point.
					var snapSpeed = normalDist;
					GetComponent<Rigidbody>().AddForceAtPosition( dir * snapSpeed * SnapForce, MeasurePoint.position );
				}
			}
		}

		if ( m_closestValuePoint != null )
			Value = m_closestValuePoint.value;
		else
			Value = m_SignalSource.m_DefaultValue; //undefined value
	}

	void ApplyDragForce()
	{
		// To keep rotatable items aligned with the grab point
		var worldPos = transform.TransformPoint( m_pointerDownLocalPos );
		// The offset is capped at length 1 before scaling, so 0.3 m gives a force of 120 and 2 m
		// gives the maximum of 400.
		Vector3 forceVector = m_targetPos - worldPos;
		float forceMag = forceVector.magnitude;
		const float forceMagMax = 1.0f;
		if ( forceMag > forceMagMax )
		{
			forceVector /= forceMag;
			forceVector *= forceMagMax;
		}

		//# Move towards 
		GetComponent<Rigidbody>().AddForceAtPosition( forceVector * force, worldPos );
	}
	void FixedUpdate()
	{
		if ( !active )
		{
			// RefreshValue runs first so the m_isSnapping it sets decides the kinematic state in
			// the same step.
			RefreshValue( true );
			SetKinematic( true );
			return;
		}
		// While held, snapping is off and m_isSnapping is reset, so the body goes non-kinematic
		// for the drag force.
		RefreshValue( false );
		SetKinematic( false );
		ApplyDragForce();
	}
}
