/*
 * Orbits the camera around a point while the right mouse button is dragged. Pressing records the
 * mouse position and current angles, and each dragged frame recomputes the angles from that
 * snapshot, so no error builds up between frames. Every frame then turns the yaw and pitch angles
 * into a rotation and places the camera m_dist back along it, aimed at ContentFrame's origin when
 * one is set.
 */
using UnityEngine;

public class MouseCamControl : MonoBehaviour {

	bool m_rotating = false;
	Vector2 m_startAngles;
    Vector3 m_startScreenPos;
	public Vector2 m_angles;
	public GameObject ContentFrame;

	public float m_dist = 1.5f;
	public float m_RateH = 1.0f;
	public float m_RateV = 1.0f;

	// Use this for initialization
	void Start () {
		m_angles.x = 0.0f;
		if ( !ContentFrame ) {
			// Without a ContentFrame, the starting pitch and distance come from the local
			// position. Example: (0,1,0) gives 90 degrees and distance 1.
			m_angles.y = Mathf.Atan2( transform.localPosition.y, transform.localPosition.x ) * Mathf.Rad2Deg;
			m_dist = transform.localPosition.magnitude;
		}
	}
	
	// Update is called once per frame
	void Update () {		
		// mouse button pressed...
		if ( Input.GetMouseButtonDown( 1 ) ) {
			m_startScreenPos = Input.mousePosition;
			m_startAngles = m_angles;
			m_rotating = true;
		}

		// mouse button released...
		if ( Input.GetMouseButtonUp( 1 ) ) {
			m_rotating = false;
		}

		// mouse dragging
		if ( m_rotating ) {			
            Vector3 screenDelta = Input.mousePosition - m_startScreenPos;
			m_angles.x = m_startAngles.x + screenDelta.x * m_RateH;
			// Subtracting means that dragging the mouse upward lowers the pitch angle.
			m_angles.y = m_startAngles.y - screenDelta.y * m_RateV;
		}

		// now update the eye position
		Quaternion qZ = Quaternion.AngleAxis( m_angles.x, Vector3.up );
		Quaternion qX = Quaternion.AngleAxis( m_angles.y, Vector3.right );
		Quaternion q = qZ * qX;

        Vector3 deltaDir = q * Vector3.back;
        if ( ContentFrame ) {
            // TransformPoint applies ContentFrame's scale, so m_dist is measured in the frame's
            // local units.
            transform.position = ContentFrame.transform.TransformPoint( deltaDir * m_dist );
            transform.rotation = Quaternion.LookRotation( ContentFrame.transform.position - transform.position, Vector3.up );
        } else {
            transform.localRotation = q;
            transform.localPosition = Quaternion.LookRotation( q * Vector3.back, Vector3.up ) * Vector3.forward * m_dist;
        }
	}
}
