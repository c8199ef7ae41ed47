/*
 * Polls each frame until every listed PowerFinish reports Finished, then raises OnCompletion once
 * and latches. An empty list completes on the first frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class LaserCompletionReader : MonoBehaviour
{
    public List<PowerFinish> PowerFinishes;
    public bool PowerFinishesAreCompleted;

    public UnityEvent OnCompletion;

    // Update is called once per frame
    void Update()
    {
        if ( this.PowerFinishesAreCompleted == true )
        {
            return;
        }

        foreach ( var iter in PowerFinishes )
        {
            if ( iter.Finished == false )
            {
                return;
            }
        }

        PowerFinishesAreCompleted = true;
        OnCompletion.Invoke();
    }
}
