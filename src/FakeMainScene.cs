/*
 * If there is no ARSessionAnchor in the scene, OnEnable frames the first Room found: it navigates
 * the content frame manager there, shows the content and aims the camera at the room's content
 * frame. If an anchor exists, Awake deactivates the object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR.ARFoundation;

public class FakeMainScene : MonoBehaviour
{
    void Awake()
    {
        if (FindObjectOfType<ARSessionAnchor>())
        {
            gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        var room = FindObjectOfType<Room>();

        if (!room)
        {
            Debug.LogWarning("No Rooms");
            return;
        }

        var contentFrameManager = FindObjectOfType<ContentFrameManager>();
        contentFrameManager.NavigateToRoom(room);
        contentFrameManager.SetContentVisibility(true);

        var camera = FindObjectOfType<Camera>();
        // Offsets are in the frame's local space: half a unit up and 1.1 units back.
        camera.transform.position = room.ContentFrame.transform.TransformPoint(new Vector3(0, .5f, -1.1f));
        camera.transform.LookAt(room.ContentFrame.transform.TransformPoint(new Vector3(0,-.2f,0)), Vector3.up);
    }
}
