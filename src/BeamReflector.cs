/*
 * Empty marker component: a beam that hits a collider under it bounces off the hit surface's
 * normal.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeamReflector : MonoBehaviour
{
}
