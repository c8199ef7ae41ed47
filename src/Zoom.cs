/*
 * Makes an object clickable for zooming: on release it asks the scene's ContentFrameManager to
 * zoom into it and fires OnZoomIn. Zooming out goes back through the manager, which calls
 * ZoomOutEvent to fire OnZoomOut. m_canZoom, set by ActivateZoom and DeactivateZoom, decides
 * whether a release zooms at all.
 */
using UnityEngine.Events;
using UnityEngine;

public class Zoom : Interactable
{
    public bool m_canZoom = true;
    public GameObject ContentFrame;
    private ContentFrameManager m_ContentFrameManager;

    public UnityEvent OnZoomIn;
    public UnityEvent OnZoomOut;

    [HideInInspector]
    public float EnterTime;
    public float TimeSinceEnter { get { return Time.time - EnterTime; } }

    public override void Start()
    {
        base.Start();
        ContentFrame.GetComponent<MeshRenderer>().enabled = false;
        // The manager is looked up once here, and IsZoomedIn reports false if none was found.
        m_ContentFrameManager = GameObject.FindObjectOfType<ContentFrameManager>();
    }

    public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData, RaycastHit hit)
    {
        base.OnPointerDown(eventData, hit);
    }

    public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        if (!m_canZoom)
        {
            return;
        }

        if (GlobalSounds.Instance)
        {
            GlobalSounds.Instance.PlayNavigateZoom();
        }
        // ZoomInto runs before OnZoomIn, so listeners already see this as the current zoom.
        m_ContentFrameManager.ZoomInto(this);
        OnZoomIn.Invoke();
    }

    public override bool OnPointerDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (base.OnPointerDrag(eventData))
        {
            return true;
        }
        // Same thresholds as Portal: longer than 0.5 s or more than 0.3 world units reports true.
        if (PressDuration > 0.5f)
        {
            return true;
        }
        if (PressDistanceWorld > 0.3f)
        {
            return true;
        }
        return false;
    }

    public bool IsZoomedIn
    {
        get { return m_ContentFrameManager && m_ContentFrameManager.m_curZoom == this; }
    }

    public void ZoomOut()
    {
        // Does nothing unless this zoom is the manager's current one.
        if (IsZoomedIn)
        {
            m_ContentFrameManager.ZoomOutToRoomView();
        }
    }

    public void ZoomOutEvent()
    {
        OnZoomOut.Invoke();
    }

    public void DeactivateZoom() {
        ContentFrame.SetActive(false);
        this.ContentFrame.GetComponent<Collider>().enabled = false;
        m_canZoom = false;
    }

    public void ActivateZoom() {
        ContentFrame.SetActive(true);
        this.ContentFrame.GetComponent<Collider>().enabled = true;
        m_canZoom = true;
    }
}
