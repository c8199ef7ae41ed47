/*
 * Moves and rotates the object by fixed offsets per physics step, independent of frame rate.
 */
using UnityEngine;

public class LocationMover : MonoBehaviour
{
    public Vector3 PositionMove;
    public Vector3 RotationMove;

    void FixedUpdate()
    {
        transform.position += PositionMove;
        transform.Rotate(RotationMove);

    }
}
