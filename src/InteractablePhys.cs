/*
 * Moves a rigidbody with the pointer in one of several ways: along an axis, around an axis, or
 * freely. Once released, it snaps onto nearby value points and publishes the value of the point it
 * settles on through m_SignalSource. CalculateProjectionPlaneNormal chooses the plane the pointer
 * is projected onto for each movement type. FixedUpdate applies force or torque toward the pointer
 * while the object is held and the body is non-kinematic. After release, RefreshValue pulls the
 * measure point toward the nearest value point within SnapDistMax and sleeps once inside
 * SnapDistMin. Play-only setup in OnEnable and Start is guarded because the component also runs in
 * the editor.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class InteractablePhys : Interactable
{
	[System.Serializable]
	public class ValuePoint
	{
        public Transform transform;
		public float value = 1; // percentage value (normalized)
	}

    [Header( "Signal" )]
    public SignalSource m_SignalSource;
    /// <summary>
    /// When set, RefreshValue forces the value to 1 and skips all measuring.
    /// </summary>
    public bool DevForceConnect = false;

    public enum Type
    {
        Undefined = 0,
        Linear,
        AngularSide,
        AngularFace,
        Free
    }

    [Header( "Movement Settings" )]
    public Type m_Type;
    [HideInInspector]
    public Type m_TypeCached; //> forcing inspector update


    public enum Axis
    {
        Undefined = 0,
        X,
        Y,
        Z
    }

    public Axis PrimaryLocalAxis;

    [Header( "Limits" )]
    public bool m_EnableLimits = false;
    /// <summary>
    /// Written in FixedUpdate from the distance moved and the joint's linear limit.
    /// </summary>
    public float LimitsProgressValue;

    Vector3 m_startLocalPos;
    Vector3 m_startWorldPos;

    [Header( "Snap Points" )]
    public Transform MeasurePoint;
    public bool MoveMeasurePointOutsideOnStart = false;
    public List<ValuePoint> ValuePoints;

    [HideInInspector, SerializeField]
    public float m_MoverSize = 0.1f; //> The size of the movable, used to help determine where its center is
    [Header( "Snap Settings" )]
    public float SnapDistMax = 0.1f; //> How close, in meters, the element has to be to be able to snap to a value
    public float SnapDistMin = 0.001f; //> How close, in meters, the element has to be to be able to snap to a value
    public float SnapForce = 50; //> How fast the element will move to snap to a value in meters per second
    public float AcceptValueDistMax = 0.02f; //> If not currently attracted to a point, and range to nearest value point changes, will change if within this distance             

    [Header("Misc Settings")]
    [Tooltip( "True if this object can be pushed (indirectly) by other movers. False if it can only be moved by player directly." )]
    public bool AllowIndirectForce;

    public bool AddDragWhenManipulating = false;

    [Tooltip("Default start offset in meters along or degrees around primary axis.")]
    public float StartOffset = 0;

    [Header( "Debug" )]
    public bool m_sleeping;
    public bool m_isSnapping;
    public ValuePoint m_closestValuePoint;

    // Audio
    [Header( "Audio Settings" )]
    public float m_AudioVelocityLinMul = 1.0f;
    public float m_AudioVelocityAngMul = 0.2f;
    public float m_AudioVelocity;

    Quaternion m_pointerDownRot;
    Rigidbody m_rb;
    ConfigurableJoint m_joint;

    public float m_dragForce = 2000;
    public float m_dragTorque = 0.4f;

    /// <summary>
    /// The cast just returns m_SignalSource.
    /// </summary>
    public static explicit operator SignalSource( InteractablePhys phys ) { return phys.m_SignalSource; }


    // if measure point is outside of object then we don't consider it a mover any more
    [HideInInspector, SerializeField]
    bool m_hasExternalMeasurePoint = false;

    public bool IsLinear
    {
        get { return m_Type == Type.Linear; }
    }


    public bool IsFree
    {
        get { return m_Type == Type.Free; }
    }

    public bool IsAngular
    {
        get { return m_Type == Type.AngularFace || m_Type == Type.AngularSide; }
    }

    public bool IsAngularFace
    {
        get { return m_Type == Type.AngularFace; }
    }

    public bool IsAngularSide
    {
        get { return m_Type == Type.AngularSide; }
    }

    /// <summary>
    /// Undefined maps to the zero vector, which callers test for through its magnitude.
    /// </summary>
    public Vector3 PrimaryLocalAxisVector
    {
        get
        {
            if ( PrimaryLocalAxis == Axis.X )
                return Vector3.right;
            if ( PrimaryLocalAxis == Axis.Y )
                return Vector3.up;
            if ( PrimaryLocalAxis == Axis.Z )
                return Vector3.forward;
            return Vector3.zero;
        }
    }

    public Vector3 PrimaryWorldAxisVector
    {
        get
        {
            // TransformVector includes scale, so the result is normalized; an undefined axis stays
            // zero.
            return transform.TransformVector( PrimaryLocalAxisVector ).normalized;
        }
    }

    /// <summary>
    /// Smoothed drag angle in degrees for AngularSide, reset on each pointer down.
    /// </summary>
    float m_angularSideDragAngle;

    public void AutoSetup()
    {
    }

    /// <summary>
    /// Sets a ConfigurableJointMotion property found by name through reflection, writing only when
    /// it differs. A name that is not a public property makes GetProperty return null and the call
    /// then throws.
    /// </summary>
    void SetMotion( object o, string propertyName, ConfigurableJointMotion desiredMotion )
    {
        PropertyInfo propInfo = o.GetType().GetProperty( propertyName );
        if ( (ConfigurableJointMotion)propInfo.GetValue( o, null ) != desiredMotion )
        {
            propInfo.SetValue( o, desiredMotion, null );
        }
    }

    protected override Vector3 CalculateProjectionPlaneNormal()
    {
        Vector3 planeNormal = m_pointerDownWorldNormal;
        if ( PrimaryLocalAxisVector.magnitude > 0.0f )
        {
            if ( IsLinear )
            {
                Vector3 primaryWorldAxis = PrimaryWorldAxisVector;
                if ( Vector3.Dot( primaryWorldAxis, planeNormal ) < 0 )
                    primaryWorldAxis = -primaryWorldAxis;
                Vector3 tmp = Vector3.Cross( primaryWorldAxis, Camera.main.transform.forward ).normalized;
                // For axis X and camera forward +Z, tmp is (0,-1,0) and the normal is (0,0,-1):
                // the plane holds the axis and faces the camera.
                planeNormal = Vector3.Cross( primaryWorldAxis, tmp ).normalized;
            }
            else if ( IsAngularFace )
            {
                Vector3 primaryWorldAxis = PrimaryWorldAxisVector;
                // For AngularFace the plane is perpendicular to the rotation axis, with the normal
                // turned against the pointer ray so it faces back toward the viewer.
                if ( Vector3.Dot( primaryWorldAxis, m_pointerRay.direction ) > 0 ) // don't match direction
                    primaryWorldAxis = -primaryWorldAxis;
                planeNormal = primaryWorldAxis;
            }
            else if ( IsAngularSide )
            {
                Vector3 primaryWorldAxis = PrimaryWorldAxisVector;
                // first find a vector that's perpendicular to both axis and pointer down pos
                Vector3 diff = m_pointerDownWorldPos - transform.position;
                float diffMag = diff.magnitude;
                Vector3 diffDir = diff / diffMag;
                Vector3 tmp = Vector3.Cross( diffDir, primaryWorldAxis ); // gives a vector perpendicular to [ dir from transform center to down pos ] and [ axis ]
                // Together the two crosses leave the part of the center-to-grab direction
                // perpendicular to the axis, so the plane is tangent to the turning circle at the
                // grab point.
                tmp = Vector3.Cross( primaryWorldAxis, tmp ); // give a vector that is perpendicular to axis but along the plane formed by [ dir from transform center to down pos ] and [ axis ]
                if ( Vector3.Dot( diffDir, tmp ) < 0 ) // don't match direction
                    tmp = -tmp;
                planeNormal = tmp;
            }
        }
        else
        {
            Debug.LogWarning( "UNDEFINED AXIS" );
        }

        // The result is written back into the field this method reads as its starting normal.
        m_pointerDownWorldNormal = planeNormal;

        return planeNormal;
    }

    public override void OnPointerDown( PointerEventData eventData, RaycastHit hit )
    {
        base.OnPointerDown( eventData, hit );
        // The grab rotation is the base that AngularSide turns from, and the smoothed angle
        // restarts at zero.
        m_pointerDownRot = transform.rotation;
        m_angularSideDragAngle = 0;
    }

    public override void OnPointerUp( PointerEventData eventData )
    {
        base.OnPointerUp( eventData );
    }

    void SetKinematic( bool state )
    {
        if ( m_isSnapping ) state = false;

        // Only writes on a change; with AllowIndirectForce the flag is never touched here.
        if ( !AllowIndirectForce && m_rb.isKinematic != state )
            m_rb.isKinematic = state;
    }

    public void Awake()
    {
        // Awake runs before OnEnable, which needs m_rb through SetKinematic.
        m_rb = GetComponent<Rigidbody>();
        m_joint = GetComponent<ConfigurableJoint>();
    }

    void OnEnable()
    {
        if ( Application.isPlaying )
        {
            m_isSnapping = false;
            // Starts asleep so RefreshValue is skipped. Start wakes it only on the first enable,
            // so after a later re-enable it stays asleep until it is manipulated.
            m_sleeping = true;
            SetKinematic( true );

            m_SignalSource.SourceObject = gameObject; ////> Currently assuming player is directly manually moving obj...
            m_SignalSource.SendSignal();
        }
    }

    void Start()
    {
        base.Start();

        m_startLocalPos = transform.localPosition;
        m_startWorldPos = transform.position;

        if ( Application.isPlaying )
        {
            // The measure point is moved to the body's parent so it no longer moves with the body.
            // The serialized flag stops this from happening twice, and in RefreshValue the same
            // flag reverses the snap direction.
            if ( MeasurePoint && !m_hasExternalMeasurePoint && MoveMeasurePointOutsideOnStart )
            {
                MeasurePoint.transform.parent = transform.parent;
                m_hasExternalMeasurePoint = true;
            }

            if ( StartOffset != 0 )
            {
                if ( IsLinear )
                {
                    // Puts the local position's component along the axis, turned into the parent's
                    // space, at exactly StartOffset metres and leaves the other components unchanged.
                    Vector3 parentAxis = transform.localRotation * PrimaryLocalAxisVector;
                    transform.localPosition +=
                        ( StartOffset - Vector3.Dot( transform.localPosition, parentAxis ) )
                        * parentAxis;
                }
                else if ( IsAngular )
                {
                    // Reads the current Euler angle about the unit axis and turns by the
                    // difference. With axis X, a current angle of 30 and StartOffset 90, the body
                    // turns 60 degrees about local X.
                    float cur = Vector3.Dot( transform.localRotation.eulerAngles, PrimaryLocalAxisVector );
                    transform.localRotation = transform.localRotation * Quaternion.AngleAxis( StartOffset - cur, PrimaryLocalAxisVector );
                }
            }

            m_isSnapping = true;
            // Awake, so the first released FixedUpdate measures and snaps.
            m_sleeping = false;

            m_SignalSource.SetDefaultValue();


            if ( GenericSound )
            {
                GenericSound.PhysicalSpeedAffectsVolume = true;
                // Without an InteractionSound, a looping clip is loaded from Resources.
                if ( !InteractionSound )
                {
                    AudioClip clip = Resources.Load<AudioClip>( "InstancedPlaceholderSounds/AU_Rock_Loop_Instanced_Placeholder" );
                    GenericSound.AddClip( clip );
                    GenericSound.LoopSequence = true;
                }
            }
        }
    }

    /// <summary>
    /// Linear keeps only the component along the axis, angular removes it, and Free leaves the
    /// point unchanged. With axis X, the point (0.2,0.1,0) becomes (0.2,0,0) for linear and
    /// (0,0.1,0) for angular.
    /// </summary>
    Vector3 Project( Vector3 point )
    {
        Vector3 axis = PrimaryWorldAxisVector;
        if ( IsLinear )
        {
            point = Vector3.Dot( point, axis ) * axis;
        }
        else if ( IsAngular )
        {
            point = point - Vector3.Dot( point, axis ) * axis;
        }

        return point;
    }

    /// <summary>
    /// Walks up the parent chain; a GameObject counts as its own ancestor.
    /// </summary>
    public static bool HasAncestor( GameObject go, GameObject ancestor )
    {
        if ( go == null )
            return false;

        if ( go == ancestor )
            return true;

        if ( go.transform.parent == null )
            return false;

        return HasAncestor( go.transform.parent.gameObject, ancestor );
    }

    void RefreshValue( bool snappingEnabled )
    {

        if ( DevForceConnect )
        {
            m_SignalSource.Value = 1;
            return;
        }

        if ( m_sleeping ) return;

        m_closestValuePoint = null;
        m_isSnapping = false;
        // Returns before setting a value, so the signal keeps whatever it last held.
        if ( ValuePoints.Count == 0 || MeasurePoint == null )
            return;

        bool inverted = m_hasExternalMeasurePoint;

        // Both points are projected relative to the body center, so only the axis distance
        // (linear) or the in-plane offset (angular) is compared.
        Vector3 projectedMeasurePoint = Project( MeasurePoint.transform.position - transform.position );
        Vector3 measurePointPos = transform.position + projectedMeasurePoint;

        float closestDist = Mathf.Infinity;
        Vector3 closestDiff = Vector3.zero;
        foreach ( var valuePt in ValuePoints )
        {
            if ( valuePt.transform == null )
                continue;

            Vector3 projectedValuePoint = Project( valuePt.transform.position - transform.position );
            Vector3 valuePointPos = transform.position + projectedValuePoint;

            Vector3 ptDiff = valuePointPos - measurePointPos;
            if ( IsAngular )
            {
                // to get nice angular, project value points along the radial direction used for measure point
                Vector3 toMeasure = measurePointPos - transform.position;
                float toMeasureDist = toMeasure.magnitude;
                Vector3 toValue = valuePointPos - transform.position;
                float toValueDist = toValue.magnitude;
                Vector3 normMeasure = toMeasure / toMeasureDist;
                Vector3 normValue = toValue / toValueDist;
                // The nearer point is pushed out to the farther one's radius along its own
                // direction, so the radial gap is ignored. A measure point at 0.1 m and a value
                // point at 0.15 m are compared at 0.15 m.
                if ( toValueDist > toMeasureDist )
                    measurePointPos = transform.position + normMeasure * toValueDist;
                else
                    valuePointPos = transform.position + normValue * toMeasureDist;

                ptDiff = valuePointPos - measurePointPos;
            }
            if ( inverted )
                ptDiff = -ptDiff;
            float dist = ptDiff.magnitude;
            if ( dist > SnapDistMax )
                continue;

            // is this closest so far?
            if ( dist > closestDist )
                continue;

            closestDist = dist;
            closestDiff = ptDiff;

            // found a value point
            m_closestValuePoint = valuePt;
        }


        if ( snappingEnabled && m_closestValuePoint != null )
        {
            // snap into place
            if ( closestDist < SnapDistMin )
            {
                m_isSnapping = false;
                // Inside SnapDistMin the body stops being pushed and sleeps.
                m_sleeping = true;
            }
            else
            {
                m_isSnapping = true;
                Vector3 dir = closestDiff / closestDist;

                // At 0.05 m with SnapDistMax 0.1 the force is 0.5 × 50 = 25. It is applied at the
                // measure point so that angular bodies get torque.
                float normalDist = closestDist / SnapDistMax;
                Vector3 force = dir * normalDist * SnapForce;
                m_rb.AddForceAtPosition( force, measurePointPos );
            }
        }

        // A value is published only when the body has settled, is not held and is within
        // AcceptValueDistMax; otherwise the default is sent. A body that falls asleep in this call
        // is published here and then keeps that value.
        if ( !m_isSnapping && !IsCurrentlyManipulated && closestDist <= AcceptValueDistMax && m_closestValuePoint != null )
            m_SignalSource.Value = m_closestValuePoint.value;
        else
            m_SignalSource.Value = m_SignalSource.m_DefaultValue;
    }

    void ApplyDragForce()
    {
        // Linear and Free bodies are pushed at the center of mass. The offset is capped at 1, so
        // the force is at most m_dragForce.
        if ( IsLinear || IsFree )
        {
            var worldPos = transform.TransformPoint( m_pointerDownLocalPos );
            Vector3 forceVector = m_pointerWorldPos - worldPos;
            float forceMag = forceVector.magnitude;
            const float forceMagMax = 1.0f;
            if ( forceMag > forceMagMax )
            {
                forceVector /= forceMag;
                forceVector *= forceMagMax;
            }

            m_rb.AddForce( forceVector * m_dragForce );
        }
        else if ( IsAngularSide )
        {
            var worldAxis = PrimaryWorldAxisVector;
            {
                Vector3 diff = m_pointerDownWorldPos - transform.position;
                float diffMag = diff.magnitude;
                Vector3 toPointerDownNorm = diff / diffMag;
                Vector3 tmp = Vector3.Cross( toPointerDownNorm, worldAxis );
                toPointerDownNorm = Vector3.Cross( worldAxis, tmp );
                // The cross of the axis and the radial direction gives the tangent at the grab
                // point.
                Vector3 worldPlaneNormal = Vector3.Cross( worldAxis, toPointerDownNorm ).normalized;

                Vector3 dragVec = ( m_pointerWorldPos - m_pointerDownWorldPos );

                // Turns the tangential drag into degrees as arc length over circumference times
                // 360. A radius of 0.1 m with a 0.05 m drag gives about 28.6°.
                float diffAngleRad = diffMag * Mathf.PI * 2.0f;
                float factor = 360.0f / diffAngleRad;
                float dragAngle = Vector3.Dot( worldPlaneNormal, dragVec ) * factor;

                // Inside FixedUpdate, Time.deltaTime is the fixed step, so at 0.02 s each step
                // closes 20% of the gap.
                m_angularSideDragAngle = Mathf.Lerp( m_angularSideDragAngle, dragAngle, Time.deltaTime / 0.1f );
                dragAngle = m_angularSideDragAngle;
                Quaternion nextDownRot = Quaternion.AngleAxis( dragAngle, worldAxis ) * m_pointerDownRot;

                Quaternion deltaRot = Quaternion.Inverse( transform.rotation ) * nextDownRot;
                // Euler angles run from 0 to 360, so 350 wraps to -10 and the torque turns the
                // short way.
                float delta = Vector3.Dot( deltaRot.eulerAngles, PrimaryLocalAxisVector );
                while ( delta > 180 ) delta -= 360;

                m_rb.AddRelativeTorque( PrimaryLocalAxisVector * delta * m_dragTorque );
            }

        }
        else if ( IsAngularFace )
        {
            var worldPos = transform.TransformPoint( m_pointerDownLocalPos );
            Vector3 forceVector = m_pointerWorldPos - worldPos;
            float forceMag = forceVector.magnitude;
            const float forceMagMax = 1.0f;
            if ( forceMag > forceMagMax )
            {
                forceVector /= forceMag;
                forceVector *= forceMagMax;
            }

            // Applied at the grab point, so the face rotates about the joint.
            m_rb.AddForceAtPosition( forceVector * m_dragForce, worldPos );
        }
    }

    void FixedUpdate()
    {
        if ( m_EnableLimits )
        {
            // Distance from the start position over twice the joint limit. With a limit of 0.1, a
            // 0.05 m move gives 0.25.
            Vector3 diff = transform.localPosition - m_startLocalPos;
            float max = m_joint.linearLimit.limit * 2;
            LimitsProgressValue = diff.magnitude / max;
        }

        if ( !IsCurrentlyManipulated )
        {
            RefreshValue( true );
            SetKinematic( true );
            if ( AddDragWhenManipulating )
            {
                // Drag goes back to 0, not to any earlier value.
                m_rb.drag = 0;
            }
            if ( GenericSound )
                GenericSound.StopSequence();
            return;
        }

        if ( GenericSound )
            GenericSound.PlaySequence();

        if ( AddDragWhenManipulating )
        {
            m_rb.drag = 15;
        }
        // Manipulation wakes the body so the next release snaps again.
        m_sleeping = false;
        RefreshValue( false );
        SetKinematic( false );
        ApplyDragForce();
    }

	void Update()
	{
		if ( !Application.isPlaying )
		{
			// AutoSetup only runs in the editor, outside Play mode.
			AutoSetup();
		}
	}
}
