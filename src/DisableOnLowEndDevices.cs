/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Assertions;

public class DisableOnLowEndDevices : MonoBehaviour
{
}
