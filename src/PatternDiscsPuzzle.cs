/*
 * Finishes a puzzle once every collider in Discs sits inside this trigger together. The puzzle is
 * then marked complete, its signal value is set to 1 and OnComplete fires. Trigger enters and
 * exits keep CurrentDiscsInLine current. Each disc that enters restarts a countdown, and Update
 * only checks the line-up after the countdown runs out, so the discs must stay put for
 * ConsiderTime seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PatternDiscsPuzzle : SignalSourceBase
{
    public List<Collider> Discs;
    public List<Collider> CurrentDiscsInLine;

    public bool Completed = false;

    public float ConsiderTime = 2.0f;

    public UnityEvent OnComplete;

    public bool DevForceFinish = false;

    void OnTriggerEnter(Collider other) {
        if(Discs.Contains(other)) {
            CurrentDiscsInLine.Add(other);
            m_considerTimer = ConsiderTime;
        }
    }

    void OnTriggerExit(Collider other) {
        if(CurrentDiscsInLine.Contains(other)) {
            CurrentDiscsInLine.Remove(other);
        }
    }

    void Update() {
        if(Completed) {return;}
        m_considerTimer -= Time.deltaTime;
        if(m_considerTimer < 0) {
            CheckIfAllInLine();
        }
    }

    public void CheckIfAllInLine() {
        // DevForceFinish completes the puzzle at the next check, whatever the disc positions.
        if(DevForceFinish) {
            Completed = true;
                            m_SignalSource.Value = 1;
            OnComplete.Invoke();
            return;
        }

        // With equal counts and each listed collider found in Discs, every disc is in line; any
        // stray entry returns early without completing.
        if(Completed == false && Discs.Count == CurrentDiscsInLine.Count) {
            foreach(Collider disc in CurrentDiscsInLine) {
                if(!Discs.Contains(disc)){return;}
            }
            //Discs and CurrentDiscsInLine are both the same length and have the same content.
            Completed = true;
                            m_SignalSource.Value = 1;
            OnComplete.Invoke();
        }
    }

    float m_considerTimer;

    /// <summary>
    /// Removes the ConfigurableJoint from each direct child of the parent, this object included, so
    /// those bodies are no longer held by joints.
    /// </summary>
    public void BreakPhysics() {
        for(int i = 0; i < transform.parent.childCount; i++) {
            ConfigurableJoint joint = transform.parent.GetChild(i).GetComponent<ConfigurableJoint>();
            if(joint) {
                GameObject.Destroy(joint);
            }
        }
    }
}
