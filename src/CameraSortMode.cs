/*
 * Applies the chosen opaque sort mode to the attached Camera once at Start; later changes to
 * m_mode have no effect.
 */
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(Camera))]
public class CameraSortMode : MonoBehaviour
{
    public OpaqueSortMode m_mode = OpaqueSortMode.NoDistanceSort;

    void Start()
    {
        GetComponent<Camera>().opaqueSortMode = m_mode;
    }
}
