/*
 * Base for tappable inventory items. Start caches the selected level, a child particle effect and
 * the starting scale; a tap can close the parent zoom and stops that effect. BagOpenSetup
 * activates an item and binds it to its collectable.
 */
using UnityEngine;
using UnityEngine.Events;

public class Item : Interactable
{
    [HideInInspector]
    public bool FromBagInventory = false;
    [HideInInspector]
    public Level LevelConnection;

    public Vector3 DefaultInspectAngles = new Vector3( 45.0f, -45.0f, 0.0f );

    public bool OverrideInspectScale;
    public Vector3 InspectScale;
    [HideInInspector]
    public Vector3 StartScale;

    public ItemCollectable ItemCollectableReference;

    public AudioClip InspectTouchClip;

    private ParticleSystem m_effect;

    public bool DeactivateParentZoomOnPickup;

    // Use this for initialization
    protected void Start()
    {
        // Runs Interactable's setup first; the subclass Start methods call this one in turn.
        base.Start();

        // LevelConnection stays null in scenes that have no LevelStateManager.
        if ( FindObjectOfType<LevelStateManager>() )
        {
            LevelConnection = FindObjectOfType<LevelStateManager>().m_selectedLevel;
        }

        m_effect = GetComponentInChildren<ParticleSystem>();

        StartScale = transform.localScale;
    }

    void Update()
    {
        if ( FromBagInventory && !this.gameObject.activeSelf )
        {
            this.gameObject.SetActive( true );
        }
    }

    public override void OnPointerDown( UnityEngine.EventSystems.PointerEventData eventData, RaycastHit hit )
    {
        base.OnPointerDown( eventData, hit );

        if ( DeactivateParentZoomOnPickup )
        {
            Zoom zoom = this.GetComponentInParent<Zoom>();
            if ( zoom )
            {
                zoom.DeactivateZoom();
            }
        }

        // m_effect is null when no child has a ParticleSystem.
        if ( m_effect )
        {
            m_effect.Stop();
        }
    }

    public virtual void BagOpenSetup( ItemCollectable collectable )
    {
        gameObject.SetActive( true );
        ItemCollectableReference = collectable;
    }
}
