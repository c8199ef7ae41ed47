/*
 * Contract for a signal: a float value and the GameObject behind it.
 */
using UnityEngine;
public interface ISignalSource {

    float Value { get; }
    
    GameObject SourceObject { get; }

}
