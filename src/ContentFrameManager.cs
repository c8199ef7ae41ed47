/*
 * Tracks the current room and zoom, switches room and zoom objects on and off as the user moves
 * between them, and eases TargetFrame toward whichever content frame is current. NavigateToRoom,
 * ZoomInto and ZoomOutToRoomView change state and call TransitionTo, which only records a target
 * pose; Update does the movement every frame. Zooms and portals hidden by DisableZooms or
 * DisablePortals are remembered in two lists, so LeaveZoom restores just those. Entering a room
 * also sends an analytics event built by GetEventParams.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContentFrameManager : MonoBehaviour
{
    /// <summary>
    /// Times are formatted with one decimal and invariant culture, e.g. 12.345 s becomes "12.3".
    /// The room keys are added only while a room is current.
    /// </summary>
    private Dictionary<string, object> GetEventParams()
    {
        Dictionary<string, object> parms = new Dictionary<string, object>();

        if (m_curRoom)
        {
            parms.Add("RoomName", m_curRoom.gameObject.name);
            parms.Add("TimeSinceRoomEnter", m_curRoom.TimeSinceEnter.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));
        }
        parms.Add("TimeSinceLevelStart", LevelStateManager.TimeSinceLevelStart.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));

        return parms;
    }

    public GameObject TargetFrame;
    public FrameClip FrameClip;

    public Room m_curRoom;
    public Zoom m_curZoom;
    public List<Zoom> m_disabledZooms;
    public List<Portal> m_disabledPortals;
    /// <summary>
    /// NavigateToRoom reads this, so a newly entered room follows the last SetContentVisibility
    /// call.
    /// </summary>
    private bool m_isContentVisible;

    public ScenePointerHandler ScenePointerHandler;

    public bool IsZoomed { get { return m_curZoom != null; } }

    void Awake()
    {
        m_curZoom = null;
        TargetFrame.GetComponent<MeshRenderer>().enabled = false;

        if (!FrameClip)
        {
            FrameClip = TargetFrame.GetComponent<FrameClip>();
            Debug.Log("Found FrameClip");
        }
    }

    public void DisableZooms()
    {
        // Inactive children are included, so every zoom in the room is visited. Only zooms that
        // were active get recorded, so EnableZooms does not turn on any that were hidden for other
        // reasons.
        Zoom[] zooms = m_curRoom.GetComponentsInChildren<Zoom>(true);
        foreach (Zoom tmpZoom in zooms)
        {
            if (tmpZoom == m_curZoom)
            {
                continue;
            }
            else
            {
                if (tmpZoom.gameObject.activeSelf)
                {
                    m_disabledZooms.Add(tmpZoom);
                }
                tmpZoom.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// The list is cleared once its zooms are shown again.
    /// </summary>
    public void EnableZooms()
    {
        foreach (Zoom tmpZoom in m_disabledZooms)
        {
            tmpZoom.gameObject.SetActive(true);
        }
        m_disabledZooms.Clear();
    }
    public void DisablePortals()
    {
        Portal[] portals = m_curRoom.GetComponentsInChildren<Portal>(true);
        foreach (Portal tmpPortal in portals)
        {
            // Portals inside the current zoom are left alone. With no zoom, portals outside any
            // zoom are skipped instead, because both sides are null.
            if (tmpPortal.GetComponentInParent<Zoom>() == m_curZoom)
            {
                continue;
            }
            else
            {
                if (tmpPortal.gameObject.activeSelf)
                {
                    m_disabledPortals.Add(tmpPortal);
                }
                tmpPortal.gameObject.SetActive(false);
            }
        }
    }
    public void EnablePortals()
    {
        foreach (Portal tmpPortal in m_disabledPortals)
        {
            tmpPortal.gameObject.SetActive(true);
        }
        m_disabledPortals.Clear();
    }

    public void SetContentVisibility(bool visible)
    {
        m_isContentVisible = visible;
        if (m_curRoom)
        {
            m_curRoom.gameObject.SetActive(visible);
        }
    }

    public void ZoomInto(Zoom zoom)
    {
        // ZoomOut on the old zoom goes back through ZoomOutToRoomView, which fires its OnZoomOut
        // and restores it before the new zoom takes over.
        if (m_curZoom != null)
        {
            m_curZoom.ZoomOut();
        }

        zoom.EnterTime = Time.time;
        Debug.Log(gameObject.name);
        m_curZoom = zoom;
        // The Zoom component and its frame object stay off until LeaveZoom turns both back on.
        m_curZoom.enabled = false;
        m_curZoom.ContentFrame.SetActive(false);

        TransitionTo(m_curZoom.ContentFrame);

        ScenePointerHandler.m_orbit.ResetZoomAngles();
        ScenePointerHandler.ResetPinchDist();

        if (FrameClip)
        {
            FrameClip.Enable();
        }
    }

    void LeaveZoom()
    {
        if (m_curZoom != null)
        {
            m_curZoom.enabled = true;
            m_curZoom.ContentFrame.SetActive(true);
            m_curZoom = null;

            EnableZooms();
            EnablePortals();
        }
    }

    public void ZoomOutToRoomView()
    {
        Debug.Log(m_curZoom.gameObject.name + ".ZoomExit");
        if (m_curZoom != null)
        {
            m_curZoom.ZoomOutEvent();
        }

        LeaveZoom();
        TransitionTo(m_curRoom.ContentFrame);

        ScenePointerHandler.m_orbit.ResetRoomAngles();
        ScenePointerHandler.ResetPinchDist();

        if (FrameClip)
        {
            FrameClip.Disable();
        }
    }

    public void NavigateToRoom(Room room)
    {
        Debug.Log("NavigateToRoom " + room.gameObject.name);
        // Any zoom is dropped first, so its component and frame, plus the hidden zooms and
        // portals, are restored before the room changes.
        LeaveZoom();


        if (m_curRoom != null)
        {
            m_curRoom.gameObject.SetActive(false);
            Debug.Log("[" + Time.time.ToString("0.0") + "] " + m_curRoom.gameObject.name + ".RoomLeave");
        }

        ScenePointerHandler.m_orbit.ResetRoomAngles();
        ScenePointerHandler.ResetPinchDist();

        m_curRoom = room;
        m_curRoom.gameObject.SetActive(m_isContentVisible);
        m_curRoom.EnterTime = Time.time;
        Debug.Log("[" + Time.time.ToString("0.0") + "] " + m_curRoom.gameObject.name + ".RoomEnter");
        // EnterTime was set just above, so TimeSinceRoomEnter in this event reads about "0.0".
        AnalyticsService.CustomEvent("Room.Enter" , GetEventParams());

        TransitionTo(m_curRoom.ContentFrame);

        if (FrameClip)
        {
            FrameClip.Disable();
        }
    }

    #region Frame Transition

    private Vector3 targetPos;
    private Quaternion targetRot;
    private Vector3 targetScale;

    /// <summary>
    /// This only stores the pose. Update later applies the source frame's world scale as
    /// TargetFrame's local scale.
    /// </summary>
    private void TransitionTo(GameObject sourceFrame)
    {
        targetPos = sourceFrame.transform.position;
        targetRot = sourceFrame.transform.rotation;
        targetScale = sourceFrame.transform.lossyScale;
    }

    void Update()
    {
        // Each frame closes deltaTime*5 of the remaining gap. At 0.02 s per frame that is 10%, so
        // a 1 m gap shrinks to 0.9 m. Lerp clamps t to 1, so a frame longer than 0.2 s snaps
        // straight to the target.
        TargetFrame.transform.position = Vector3.Lerp(TargetFrame.transform.position, targetPos, Time.deltaTime * 5.0f);
        TargetFrame.transform.rotation = Quaternion.Lerp(TargetFrame.transform.rotation, targetRot, Time.deltaTime * 5.0f);
        TargetFrame.transform.localScale = Vector3.Lerp(TargetFrame.transform.localScale, targetScale, Time.deltaTime * 5.0f);
    }

    #endregion
}
