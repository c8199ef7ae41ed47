/*
 * Turns this object to face a camera, the main one unless another is assigned, either once at
 * Start or every frame.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {

    public Camera lookAtCamera;

    public bool lookOnlyOnAwake;

    public void Start() {


        if (lookAtCamera == null) {
            lookAtCamera = Camera.main;
        }

        if (lookOnlyOnAwake) {
            LookCam();
        }
    }

    public void Update() {

        if (!lookOnlyOnAwake) {
            LookCam();
        }

    }

    public void LookCam() {
        transform.LookAt(lookAtCamera.transform);
    }
}
