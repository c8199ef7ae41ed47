/*
 * Drives this transform each frame from an InteractablePhys's LimitsProgressValue, either as a
 * rotation or as a position offset along one local axis. Start records the starting local position
 * and Euler angles. Update rebuilds the transform from those stored values every frame and changes
 * only the chosen axis. The other axes keep their starting values, and results never build up from
 * frame to frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rotates something based on the limit progress of a physics interactable.
/// </summary>
public class PhysLimitProgressReader : MonoBehaviour
{
    public enum Type {
        Angular,Linear
    }
    public Type CurrentType;

    public enum Axis {
        X,Y,Z
    }

    public Axis AxisToAffect = Axis.Z;

    /// <summary>
    /// Local distance moved at progress 1 in Linear mode.
    /// </summary>
    public float LocalPosOffset = 1;

    public bool Invert;

    public InteractablePhys PhysToRead;

    Vector3 m_startLocalPosition;
    Vector3 m_startLocalEuler;

    void Start()
    {
        m_startLocalPosition = transform.localPosition;
        m_startLocalEuler = transform.localEulerAngles;
    }

    void Update()
    {
        if(CurrentType == Type.Angular) {
            float x = m_startLocalEuler.x;
            float y = m_startLocalEuler.y;
            float z = m_startLocalEuler.z;

            switch(AxisToAffect) {
                case Axis.X:
                    // In Angular mode the chosen Euler angle is replaced, not offset: progress
                    // 0.25 gives 90 degrees, or -90 with Invert, whatever the starting angle was.
                    x = Invert ? PhysToRead.LimitsProgressValue*360*-1 : PhysToRead.LimitsProgressValue*360;  
                    break;
                case Axis.Y:
                    y = Invert ? PhysToRead.LimitsProgressValue*360*-1 : PhysToRead.LimitsProgressValue*360;  
                    break;
                case Axis.Z:
                    z = Invert ? PhysToRead.LimitsProgressValue*360*-1 : PhysToRead.LimitsProgressValue*360;  
                    break;
            }
            transform.localEulerAngles = new Vector3(x,y,z);
        }
        else if(CurrentType == Type.Linear) {
            float x = m_startLocalPosition.x;
            float y = m_startLocalPosition.y;
            float z = m_startLocalPosition.z;
            switch(AxisToAffect) {
                case Axis.X:
                    // In Linear mode the offset is added to the starting coordinate: with
                    // LocalPosOffset 1, progress 0.5 moves that axis by 0.5 units, or -0.5 with
                    // Invert.
                    x += Invert ? PhysToRead.LimitsProgressValue*LocalPosOffset*-1 : PhysToRead.LimitsProgressValue*LocalPosOffset;  
                    break;
                case Axis.Y:
                    y += Invert ? PhysToRead.LimitsProgressValue*LocalPosOffset*-1 : PhysToRead.LimitsProgressValue*LocalPosOffset;  
                    break;
                case Axis.Z:
                    z += Invert ? PhysToRead.LimitsProgressValue*LocalPosOffset*-1 : PhysToRead.LimitsProgressValue*LocalPosOffset;  
                    break;
            }
            transform.localPosition = new Vector3(x,y,z);
        }
    }
}
