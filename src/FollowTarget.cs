/*
 * Each LateUpdate copies a target's position and rotation onto this object, with optional per-axis
 * masks on position. It snaps when LerpDelay is zero or less and eases toward the target
 * otherwise. If trackMainCamera is set and the target is missing or inactive, the object tagged
 * MainCamera becomes the target; without that flag, such a target makes the frame do nothing.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    public Transform Target;
    public bool trackMainCamera;
    public bool Position = true;
    public bool PosX = true;
    public bool PosY = true;
    public bool PosZ = true;
    public bool Rotation = true;
    public float LerpDelay = 0;

    void LateUpdate()
    {
        if (trackMainCamera && (!Target || !Target.gameObject.activeInHierarchy))
        {
            var mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
            if (mainCamera != null)
            {
                Target = mainCamera.transform;
            }
        }
        else if (!Target || !Target.gameObject.activeInHierarchy)
        {
            return;
        }

        // Target can still be null here when trackMainCamera found no MainCamera-tagged object.
        if (Target)
        {
            if (Position)
            {
                Vector3 pos = transform.position;
                if (LerpDelay > 0)
                {
                    // Eases by Time.deltaTime / LerpDelay of the remaining gap; e.g. a delay of
                    // 0.5 s at 60 fps moves about 3.3% per frame, and Lerp clamps the fraction to
                    // 1.
                    pos = Vector3.Lerp(transform.position, Target.transform.position, Time.deltaTime / LerpDelay);
                }
                else
                {
                    pos = Target.transform.position;
                }
                // Masked axes keep the object's current coordinate.
                if (!PosX)
                {
                    pos.x = transform.position.x;
                }
                if (!PosY)
                {
                    pos.y = transform.position.y;
                }
                if (!PosZ)
                {
                    pos.z = transform.position.z;
                }
                transform.position = pos;
            }
            if (Rotation)
            {
                if (LerpDelay > 0)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, Target.transform.rotation, Time.deltaTime / LerpDelay);
                }
                else
                {
                    transform.rotation = Target.transform.rotation;
                }
            }
        }
    }
}
