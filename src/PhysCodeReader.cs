/*
 * Watches pairs of a rotatable InteractablePhys and the value point it must settle on. Start
 * copies each target's sprite onto that pair's display renderer and fires OnWrongCode. Update
 * checks every pair each frame until solved. Once all pairs match, CodeCorrect plays the solved
 * sound, fires OnCorrectCode and can zoom the view out. After that the solved flag stops further
 * checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class PhysCodeReader : MonoBehaviour
{
    ///
    /// The idea is for two VPs to be rotated until they match a code.
    /// Once the rotations match (Like a lock), something else happens.
    ///

    [Serializable]
    public class CodeValuePoint {
        public Transform NeededValuePoint;
        public InteractablePhys CurrentValuePoint;
        public SpriteRenderer CodeSpriteRenderer;
    }
    public List<CodeValuePoint> CodeValuePoints = new List<CodeValuePoint>();

    public UnityEvent OnCorrectCode;
    public UnityEvent OnWrongCode;

    void Start() {
        foreach(var codeValuePoint in CodeValuePoints) {
            codeValuePoint.CodeSpriteRenderer.sprite = codeValuePoint.NeededValuePoint.GetComponent<SpriteRenderer>().sprite;
        }
        OnWrongCode.Invoke();
    }

    void Update() {
        if(m_solved) {return;}
        foreach(var codeValuePoint in CodeValuePoints) {
            // A single unsettled or mismatched pair returns early, so CodeCorrect runs only when
            // all pairs match.
            if(codeValuePoint.CurrentValuePoint.m_closestValuePoint == null) {return;}
            if(codeValuePoint.NeededValuePoint != codeValuePoint.CurrentValuePoint.m_closestValuePoint.transform) {return;}
        }

        CodeCorrect();
    }

    bool m_solved = false;

    public bool AutoZoomOut = true;

    public void CodeCorrect() {
        m_solved = true;

        if(GlobalSounds.Instance) {
            GlobalSounds.Instance.PlaySolved();
        }

        OnCorrectCode.Invoke();

        if(AutoZoomOut) {
            // The Zoom is looked up from the first pair's interactable upward, and ZoomOut runs
            // only if that zoom is currently zoomed in.
            var zoom = CodeValuePoints[0].CurrentValuePoint.transform.GetComponentInParent<Zoom>();
            if(zoom && zoom.IsZoomedIn) {
                zoom.ZoomOut();
            }
        }
    }
}
