using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
    public Transform Target;

    // Update is called once per frame
    void Update()
    {
        // Turns to face the target every frame.
        transform.LookAt(Target);
    }
}
