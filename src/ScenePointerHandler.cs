using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The scene's pointer input. A press goes to the Interactable under it; its drags go there too
/// until the Interactable reports that the press has become a drag rather than a tap. That drag, or
/// one that started on nothing, orbits the camera; two touches pinch. A tap on the item being
/// inspected puts it away.
/// </summary>
public class ScenePointerHandler : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public OrbitHelper m_orbit = new OrbitHelper();
    public OrbitHelper.Params OrbitParams;
    public ContentFrameManager ContentFrameManager;

    private Interactable m_interactable;

    public void ResetPinchDist()
    {
        OrbitParams.m_PinchDist = 0.0f;
        m_orbit.m_stopPinchDist = 0.0f;
    }

    public void OnPointerDown( PointerEventData eventData )
    {
        m_interactable = null;
        RaycastHit hit;
        if ( Physics.Raycast( Camera.main.ScreenPointToRay( eventData.position ), out hit ) )
        {
            m_interactable = hit.collider.GetComponentInParent<Interactable>();
        }

        // A tap on the item being inspected puts it away into its slot instead of picking it again.
        InventoryInspect inspector = InventoryPuzzle.Instance ? InventoryPuzzle.Instance.Inspector : null;
        if ( m_interactable && inspector && m_interactable == inspector.ItemInspected )
        {
            inspector.StopInspect( false );
            m_interactable = null;
        }

        if ( m_interactable )
        {
            m_interactable.OnPointerDown( eventData, hit );
        }
        else
        {
            m_orbit.StartDrag( eventData, Camera.main.transform );
        }
    }

    public void OnDrag( PointerEventData eventData )
    {
        if ( Input.touchCount >= 2 )
        {
            m_orbit.IsPinching = true;
            m_orbit.UpdatePinch( Camera.main.transform, OrbitParams );
            return;
        }

        if ( m_interactable )
        {
            if ( !m_interactable.OnPointerDrag( eventData ) )
            {
                return;
            }
            // The press has turned into a drag: from here on it turns the camera.
            m_interactable = null;
            m_orbit.StartDrag( eventData, Camera.main.transform );
        }

        m_orbit.UpdateDrag( eventData, Camera.main.transform, OrbitParams );
    }

    public void OnPointerUp( PointerEventData eventData )
    {
        if ( m_interactable )
        {
            m_interactable.OnPointerUp( eventData );
            m_interactable = null;
        }
        m_orbit.EndDrag();
        m_orbit.IsPinching = false;
    }

    /// <summary>
    /// While the camera is dragged or pinched it keeps easing toward the orbit, at the room or zoom
    /// distance moved by the pinch.
    /// </summary>
    void Update()
    {
        bool zoomed = ContentFrameManager && ContentFrameManager.IsZoomed;
        OrbitParams.m_Dist = ( zoomed ? OrbitParams.m_ZoomDist : OrbitParams.m_RoomDist ) + OrbitParams.m_PinchDist;

        if ( m_orbit.IsDragging || m_orbit.IsPinching )
        {
            m_orbit.Update( Camera.main.transform, OrbitParams );
        }
    }
}
