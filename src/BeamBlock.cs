/*
 * Empty marker component: a beam that hits a collider under it shows block feedback and does not
 * reflect.
 */
using UnityEngine;

public class BeamBlock : MonoBehaviour
{
}
