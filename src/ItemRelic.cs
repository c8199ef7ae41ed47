/*
 * A relic item that goes into the bag on tap and, when opened from the bag, plays its voice-over
 * along with its note text. Start forces the parent zoom to close on pickup, and an instance
 * already picked hides itself on enable unless it is the bag's copy.
 */
using UnityEngine;
using UnityEngine.Events;

public class ItemRelic : Item
{
    private InventoryBag m_inventory;
    private CollectableData m_collectableData;
    private RelicController m_relicControl;

    /// <summary>
    /// Found in the scene on first use and cached.
    /// </summary>
    public RelicController RelicControl
    {
        get
        {
            if ( m_relicControl == null )
            {
                m_relicControl = FindObjectOfType<RelicController>();
            }
            return m_relicControl;
        }
    }

    void OnEnable()
    {
        if ( ItemCollectableReference != null )
            if ( ItemCollectableReference.Picked == true && FromBagInventory == false )
                this.gameObject.SetActive( false );
    }

    void Start()
    {
        base.Start();
        m_collectableData = Resources.Load<CollectableData>( "Items/CollectableData" );
        m_inventory = FindObjectOfType<InventoryBag>();

        // Set after Item.Start, so it overrides any value set in the Inspector.
        this.DeactivateParentZoomOnPickup = true;
    }

    public override void OnPointerDown( UnityEngine.EventSystems.PointerEventData eventData, RaycastHit hit )
    {
        base.OnPointerDown( eventData, hit );
        m_inventory.PickupBagItem( this, this.ItemCollectableReference );

        GenericSound.PlaySequence();
    }

    public void PlayRelicVoiceOver()
    {
        RelicControl.PlayRelic( ItemCollectableReference.VoiceOver, ItemCollectableReference.NoteText );
    }

    public override void BagOpenSetup( ItemCollectable collectable )
    {
        base.BagOpenSetup( collectable );
        PlayRelicVoiceOver();
    }
}
