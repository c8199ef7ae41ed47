using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

/// <summary>
/// Plain class that keeps orbit angles (x is yaw, y is pitch in degrees) and drives a camera
/// transform around the content.
/// </summary>
public class OrbitHelper
{
	[Serializable]
	public class Params
	{
		public GameObject ContentFrame;

		public float m_RoomDist = 0.95f;
		public float m_ZoomDist = 1.5f;
		public float m_Dist = 1.5f;
		public float m_HeightOffset = -0.1f;
		public float m_PinchDist = 0.0f;
		public GameObject CameraLookObject;

		public float m_RateH = 0.1f;
		public float m_RateV = 0.1f;
		public float m_MaxH = 60;
		public float m_MinV = -20;
		public float m_MaxV = 60;
	}

	bool m_dragging;
	public bool IsDragging { get { return m_dragging; } }
	public bool IsPinching = false;
	public float m_stopPinchDist;

	Vector2 m_startAngles;
	Vector2 m_angles;

	public OrbitHelper()
	{
		m_angles.x = 0;
		m_angles.y = 30;
	}

	public void ResetZoomAngles()
	{
		m_angles.x = 0;
		m_angles.y = 0;
	}

	public void ResetRoomAngles()
	{
		m_angles.x = 0;
		m_angles.y = 30;
	}

	public void StartDrag( PointerEventData eventData, Transform camTransform )
	{
		m_startAngles = m_angles;
		m_dragging = true;
	}

	public void UpdateDrag( PointerEventData eventData, Transform camTransform, Params p )
	{
		// The offset is measured from the press point, not from the last frame, so angles are
		// always start angles plus the total drag and do not build up error.
		Vector2 delta = eventData.position - eventData.pressPosition;

		// not really in pixels, but whatever
		float toAngleH = delta.x * p.m_RateH;
		float toAngleV = delta.y * p.m_RateV;

		// [ -maxH, maxH ] and [ minV, maxV ]
		m_angles.x = m_startAngles.x + toAngleH;
		// Subtracted so dragging upward lowers the pitch.
		m_angles.y = m_startAngles.y - toAngleV;

		m_angles.x = Mathf.Clamp( m_angles.x, -p.m_MaxH, p.m_MaxH );
		m_angles.y = Mathf.Clamp( m_angles.y, p.m_MinV, p.m_MaxV );

		Update( camTransform, p );
	}
	public void EndDrag()
	{
		m_dragging = false;
	}

	public void UpdatePinch(  Transform camTransform, Params p )
	{
		Debug.Log("UPDATE Pinch");
		// Needs at least two active touches; GetTouch throws otherwise.
		Touch touch0 = Input.GetTouch( 0 );
		Touch touch1 = Input.GetTouch( 1 );

		// get prev touch positions
		Vector2 prev0 = touch0.position - touch0.deltaPosition;
		Vector2 prev1 = touch1.position - touch1.deltaPosition;

		// Get the magnitude of the vector difference between the touches from the previous frame
		float mag = ( prev0 - prev1 ).magnitude;

		// Get the magnitude of the vector delta between the touches from the current frame
		float delta = ( touch0.position - touch1.position ).magnitude;

		// Get the change in magnitude from the previous frame to this frame
		float pinchDiff = ( mag - delta ) / 1000.0f;

		p.m_PinchDist = m_stopPinchDist;
		p.m_PinchDist += pinchDiff;
		// Limited to -0.5..0; the pointer handler adds it to the room or zoom distance.
		p.m_PinchDist = Mathf.Clamp( p.m_PinchDist, -0.5f, 0.0f );
		m_stopPinchDist = p.m_PinchDist;

		Update( camTransform, p );
	}

	public void Update( Transform camTransform, Params p )
	{
		{
			// First, rotate camera
			Quaternion xQ = Quaternion.AngleAxis( m_angles.x, Vector3.up );
			Quaternion yQ = Quaternion.AngleAxis( m_angles.y, Vector3.right );
			Quaternion orbitQ = xQ * yQ;
			Vector3 dirToEye = orbitQ * Vector3.back;

			if(p.ContentFrame)
			{
				// Eases toward the orbit position at a rate of 5 per second instead of jumping.
				// The look-at needs CameraLookObject to be set.
				Vector3 heightOffset = p.ContentFrame.transform.TransformVector ( Vector3.up * p.m_HeightOffset );
				camTransform.position = Vector3.Lerp(camTransform.position - heightOffset, p.ContentFrame.transform.TransformPoint(dirToEye * p.m_Dist  ), Time.deltaTime * 5.0f);
				camTransform.rotation = Quaternion.LookRotation(p.CameraLookObject.transform.position - camTransform.position, Vector3.up);
				// The height offset is added after the look rotation, so it shifts the camera
				// without tilting it; it is taken off again before the next ease.
				camTransform.position += heightOffset;
			}
			else
			{
				// Then set final position (this is effectively a rotate about an object at an angle)
				camTransform.localRotation = orbitQ;
				camTransform.localPosition = Quaternion.LookRotation ( orbitQ * Vector3.back, Vector3.up ) * Vector3.forward * p.m_Dist + Vector3.up * p.m_HeightOffset;
			}
		}
	}
}
