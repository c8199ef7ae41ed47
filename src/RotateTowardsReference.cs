/*
 * Turns Target to face a reference transform, or slides it to one, depending on CurrentMoveType,
 * at RotationSpeed degrees or units per second. RotateTowards and MoveTowards set the reference,
 * and Update steps toward it each frame. MovementSettings runs while a reference is set. It
 * compares Target's pose with the pose recorded the frame before, then switches spin audio, a
 * one-shot stop sound and the listed objects between moving and still states.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class RotateTowardsReference : MonoBehaviour
{
    public enum Type
    {
        Rotation = 0,
        Position = 1
    }
    public Type CurrentMoveType;
    public GenericSounds StopAudio;
    public GenericSounds SpinAudio;
    public Transform Target;
    public Transform CurrentRotTransform;
    public Transform CurrentPosTransform;
    public float RotationSpeed = 20f;

    public bool RemoveTransformObjectWhenThere = false;
    public List<GameObject> TurnOffOnRotationObjects;

    public Quaternion m_oldRot, m_newRot;
    public Vector3 m_oldPos, m_newPos;

    bool m_canPlayStopAudio = false;

    void Update()
    {
        if(CurrentMoveType == Type.Rotation)
        { 
            if (CurrentRotTransform != null)
            {
                MovementSettings();

                // Target's forward is aimed at the reference, with world up as the up hint.
                var targetRotation = Quaternion.LookRotation((CurrentRotTransform.position - Target.position).normalized, Vector3.up);
                // The step is capped per frame; at 20 degrees per second and a 0.02 s frame,
                // Target turns at most 0.4 degrees.
                Target.rotation = Quaternion.RotateTowards(Target.rotation, targetRotation, Time.deltaTime * RotationSpeed);
                // m_newRot holds the pre-move rotation, so the next frame compares the moved pose
                // against it and detects stillness one frame after motion stops.
                m_oldRot = m_newRot;

                if (RemoveTransformObjectWhenThere == true && Target.rotation == targetRotation)
                {
                    // Settings run once more at rest, so the spin stops before the reference goes.
                    m_oldRot = Target.rotation;
                    MovementSettings();
                    CurrentRotTransform = null;
                    return;
                }
            }
        }
        else if(CurrentMoveType == Type.Position)
        {
            if (CurrentPosTransform != null)
            {
                MovementSettings();

                Target.position = Vector3.MoveTowards(Target.position, CurrentPosTransform.position, Time.deltaTime * RotationSpeed);
                m_oldPos = m_newPos;

                if (RemoveTransformObjectWhenThere == true && Target.position == CurrentPosTransform.position)
                {
                    m_oldPos = Target.position;
                    MovementSettings();
                    CurrentPosTransform = null;
                }
            }
        }
    }

    private void MovementSettings()
    {
        m_newPos = Target.position;
        m_newRot = Target.rotation;

        bool isNotMoving = false;
        // Still means the pose recorded last frame equals the current one for whichever reference
        // is set.
        if ((CurrentPosTransform && m_oldPos == m_newPos) ||
            (CurrentRotTransform && m_oldRot == m_newRot))
        {
             isNotMoving = true;
        }

        if (isNotMoving == true)
        {
            if (SpinAudio)
                SpinAudio.StopSequence();

            // m_canPlayStopAudio is set on every moving frame and cleared here, so the stop sound
            // plays once per stop.
            if (StopAudio && m_canPlayStopAudio == true)
            {
                StopAudio.PlaySequence();
                m_canPlayStopAudio = false;
            }

            foreach(GameObject g in TurnOffOnRotationObjects)
            {
                // Listed objects are shown only while still.
                g.SetActive(true);
            }
        }
        else
        {
            if (SpinAudio)
                SpinAudio.PlaySequence();

            m_canPlayStopAudio = true;

            foreach (GameObject g in TurnOffOnRotationObjects)
            {
                g.SetActive(false);
            }
        }
    }

    public void RotateTowards(Transform rotToReference)
    {
        CurrentRotTransform = rotToReference;
    }

    public void MoveTowards(Transform posToReference)
    {
        CurrentPosTransform = posToReference;
    }
}
