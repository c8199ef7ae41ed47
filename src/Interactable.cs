/*
 * Base component for objects the player touches. OnPointerDown records the press time, hit point
 * and surface normal and marks the object active. Each later pointer update casts a ray from the
 * main camera and uses the projection normal to work out the pointer's world position. OnPointerUp
 * clears the active flag. Start attaches or reuses a GenericSounds and registers InteractionSound
 * on it with a random pitch.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Interactable : MonoBehaviour 
{
    public bool IsInteractable = true;
    private bool m_active;
    public bool UseSound = true;
    public bool LoopSound;
    public AudioClip InteractionSound;
    [HideInInspector]
    public GenericSounds GenericSound;

    protected float m_pointerDownTime;
    protected Vector3 m_pointerDownLocalPos;
    protected Vector3 m_pointerDownWorldPos;
    protected Vector3 m_pointerDownWorldNormal;
    protected Ray m_pointerRay;
    protected Vector3 m_pointerScreenPos;
    protected Vector3 m_pointerWorldPos;

    /// <summary>
    /// True between an accepted pointer-down and pointer-up.
    /// </summary>
    protected bool IsCurrentlyManipulated { get { return m_active; } }
    protected float PressDuration { get { return Time.time - m_pointerDownTime; } }
    /// <summary>
    /// World distance from the press point to the pointer's current projected position.
    /// </summary>
    protected float PressDistanceWorld { get { return Vector3.Distance( m_pointerDownWorldPos, m_pointerWorldPos ); } }

    public virtual void Start()
    {
        if(UseSound == true)
        {
            // An existing GenericSounds is reused, so its clip list may already hold other clips;
            // AddClip skips duplicates.
            GenericSound = GetComponent<GenericSounds>();
            if (!GenericSound)
            {
                GenericSound = gameObject.AddComponent<GenericSounds>();
            }
            if(GenericSound && InteractionSound != null)
            {
                GenericSound.AddClip(InteractionSound, LoopSound, true);
            }
        }
    }

    /// <summary>
    /// Subclasses can override this to change the plane that drags project onto. By default it uses
    /// the normal of the surface that was hit.
    /// </summary>
    protected virtual Vector3 CalculateProjectionPlaneNormal()
    {
        return m_pointerDownWorldNormal;
    }

    private void PointerUpdate( PointerEventData eventData )
    {
        m_pointerScreenPos = new Vector3( eventData.position.x, eventData.position.y, 0 );
        m_pointerRay = Camera.main.ScreenPointToRay( m_pointerScreenPos );

        Vector3 normal = CalculateProjectionPlaneNormal();
        // The result scales the ray direction from its origin to give m_pointerWorldPos, using the
        // press point and the chosen normal.
        float distance = Geom.RayFracToPlane(m_pointerRay.origin, m_pointerRay.direction, m_pointerDownWorldPos, normal);
        Vector3 intersection = m_pointerRay.origin + m_pointerRay.direction * distance;
        m_pointerWorldPos = intersection;
    }

    public virtual void OnPointerDown( PointerEventData eventData, RaycastHit hit )
    {
        // A non-interactable object records nothing and never becomes active.
        if(IsInteractable == false)
        {
            return;
        }
        m_pointerDownTime = Time.time;
        m_pointerDownWorldPos = hit.point;
        m_pointerDownLocalPos = transform.InverseTransformPoint( m_pointerDownWorldPos );
        m_pointerDownWorldNormal = hit.normal;
        PointerUpdate( eventData );

        m_active = true;
    }

    public virtual bool OnPointerDrag( PointerEventData eventData )
    {
        PointerUpdate( eventData );
        // The base class always returns false; subclasses can return their own value.
        return false;
    }

    public virtual void OnPointerUp( PointerEventData eventData )
    {
        if(IsInteractable == false)
        {
            return;
        }
        m_active = false;
    }
}
