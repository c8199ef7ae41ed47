/*
 * Holds puzzle items in a fixed list of UI slots and connects them to sockets in the scene. Items
 * arrive through PickupItemFromScene, which fills a slot, selects it, opens the inspector and
 * saves the ID, or through PickupItemFromSave, which only fills a slot. Each frame Update matches
 * the inspector's item to its slot, finds the nearest free ItemSceneSlot in the current zoom, and
 * shows the use button only when that socket accepts the item. UseItemInScene then attaches the
 * selected item to that socket, saves it as used and resets the slot's UI. Start must run before
 * slot taps work, since it wires each slot button and publishes Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InventoryPuzzle : MonoBehaviour
{

    /// <summary>
    /// Assigned in Start, so objects that read it earlier see null.
    /// </summary>
    public static InventoryPuzzle Instance;

    public Camera ContentCamera;
    public ContentFrameManager ContentFrame;

    public InventoryInspect Inspector;

    public Sprite SlotDefaultSprite;
    public Button UseItemButton;

    [Header( "UI Settings" )]
    public Color EmptySlotColor = Color.white;
    public Color FullSlotColor = Color.white;

    [Header( "Item Scene Slot Scan Settings" )]
    public LayerMask SceneSlotScanLayers;

    public float SceneSlotScanRadius = 0.2f;
    public float SceneSlotScanDist = 2f;

    #region Private and Protected Variables

    /// <summary>
    /// Marks that no slot is selected; UseItemInScene indexes m_Slots with the selection, so by
    /// then it must hold a real index.
    /// </summary>
    private const int SlotIndex_None = -1;

    [Header( "Debug" )]
    public int m_selectedSlotIndex = SlotIndex_None;

    /// <summary>
    /// Nearest free ItemSceneSlot picked by ScanForTarget each frame while an item is inspected;
    /// null when there is none.
    /// </summary>
    public ItemSceneSlot m_targetSceneSlot;

    public bool DevShowItemDefaultAngles;

    #endregion

    [Header( "Inventory UI Slots" )]
    public List<Slot> m_Slots;

    [System.Serializable]
    public class Slot
    {
        public Image icon;
        public ItemPuzzle item;
    }

    /// <summary>
    /// Puts a saved item into the first empty slot without inspecting it or saving again. If the
    /// scan meets the same object before an empty slot, it stops without adding, so repeated loads
    /// don't duplicate it; with every slot full, nothing happens.
    /// </summary>
    public void PickupItemFromSave( ItemPuzzle itemInScene )
    {
        for ( int i = 0; i < m_Slots.Count; i++ )
        {
            var slot = m_Slots[ i ];

            if ( slot.item == null )
            {
                slot.item = itemInScene;

                Debug.Log( "[InventoryPuzzle] + Picked up: " + slot.item.name + " from save" );

                return;
            }
            else if ( slot.item.gameObject == itemInScene.gameObject )
            {
                break;
            }
        }
    }

    /// <summary>
    /// Fills the first empty slot, with no check for duplicates; with no empty slot the item goes
    /// nowhere and no ID is saved.
    /// </summary>
    public void PickupItemFromScene( ItemPuzzle itemInScene )
    {
        for ( int i = 0; i < m_Slots.Count; i++ )
        {
            var slot = m_Slots[ i ];

            if ( slot.item == null )
            {
                slot.item = itemInScene;

                this.m_selectedSlotIndex = i;

                this.Inspector.InspectItem( itemInScene );

                GameSaver.SaveID( itemInScene.ItemCollectableReference.ID );

                return;
            }
        }
    }

    /// <summary>
    /// Shows the item's icon in the slot holding it, tints the slot full and fires Enlarge; expects
    /// the slot icon's first child to be an Image and the icon itself to carry an Animator.
    /// </summary>
    public void EnlargePuzzleSlot( ItemPuzzle puzzleItem )
    {
        for ( int i = 0; i < m_Slots.Count; i++ )
        {
            var slot = m_Slots[ i ];
            if ( slot.item == puzzleItem )
            {
                Image iconChild = slot.icon.transform.GetChild( 0 ).GetComponent<Image>();

                iconChild.gameObject.SetActive( true );
                iconChild.sprite = puzzleItem.Icon;
                slot.icon.color = FullSlotColor;

                slot.icon.GetComponent<Animator>().SetTrigger( "Enlarge" );

                return;
            }
        }
    }

    public void DeselectItem()
    {
        Debug.Log( "DeselectItem" );
        this.m_selectedSlotIndex = SlotIndex_None;
    }

    /// <summary>
    /// Bound to the slot buttons in Start; tapping an empty slot passes a null item to the
    /// inspector.
    /// </summary>
    public void TapItemSlot( int index )
    {
        var item = m_Slots[ index ].item;
        this.Inspector.InspectItem( item );
    }

    /// <summary>
    /// Preconditions: m_selectedSlotIndex must be a valid index and m_targetSceneSlot must be
    /// non-null, which is how Update leaves them whenever the use button is shown.
    /// </summary>
    public void UseItemInScene()
    {
        var slot = this.m_Slots[ this.m_selectedSlotIndex ];

        Debug.Log( "UseItemInScene: " + slot.item.gameObject.name + " on " + this.m_targetSceneSlot.gameObject.name );

        // The shown ItemSceneSlot.AttachItem always returns true, so this branch runs on every
        // call.
        if ( m_targetSceneSlot.AttachItem( slot.item ) )
        {
            GameSaver.SaveIDUsed( slot.item.ItemCollectableReference.ID );
            slot.item.PlaceSound.PlaySequence();

            // Layer 0 is Unity's Default layer.
            slot.item.gameObject.layer = 0;

            // Cleared before the icon is reset so that later pickups see this slot as empty.
            slot.item = null;

            var iconChild = slot.icon.transform.GetChild( 0 ).GetComponent<Image>();
            iconChild.gameObject.SetActive( false );
            iconChild.sprite = this.SlotDefaultSprite;
            slot.icon.color = EmptySlotColor;
            m_selectedSlotIndex = SlotIndex_None;

            this.Inspector.StopInspect( true );
        }
    }

    /// <summary>
    /// Publishes the singleton and resets every slot to the default sprite and the empty colour.
    /// </summary>
    void Start()
    {
        Instance = this;

        m_selectedSlotIndex = SlotIndex_None;

        for ( int i = 0; i < m_Slots.Count; i++ )
        {
            var slot = this.m_Slots[ i ];
            slot.icon.sprite = SlotDefaultSprite;
            slot.icon.color = EmptySlotColor;

            // Copy of i for the lambda; a for-loop variable is shared across iterations, so
            // capturing i itself would give every button the loop's final value.
            int tapIndex = i;
            slot.icon.GetComponent<Button>().onClick.AddListener( () => { TapItemSlot( tapIndex ); } );
        }


    }

    /// <summary>
    /// While the inspector holds an item, finds its slot (the last match wins), applies the debug
    /// angles, rescans for a target and toggles the use button. An inspected item that is in no
    /// slot returns early, so the button keeps its previous state.
    /// </summary>
    void Update()
    {
        if ( Inspector.ItemInspected )
        {
            ItemPuzzle itemInspected = null;

            for ( int i = 0; i < m_Slots.Count; i++ )
            {
                if ( (Inspector.ItemInspected == m_Slots[ i ].item) )
                {
                    this.m_selectedSlotIndex = i;
                    itemInspected = m_Slots[ m_selectedSlotIndex ].item;
                }
            }

            if ( itemInspected == null ) return;


            // Show item default angles for testing
            if ( this.DevShowItemDefaultAngles )
            {
                var q = Quaternion.Euler(
                    itemInspected.DefaultInspectAngles.x,
                    itemInspected.DefaultInspectAngles.y,
                    itemInspected.DefaultInspectAngles.z
                );

                itemInspected.transform.localRotation = q;
            }

            ScanForTarget();

            // Show UseItemButton when we have a slot target for it
            if ( this.m_targetSceneSlot )
            {
                // CanAttachItem compares the item's GameObject name with the socket's
                // RequiredItemName, so the button appears only for the matching item.
                if ( this.m_targetSceneSlot.CanAttachItem( itemInspected ) )
                {
                    this.UseItemButton.interactable = true;
                    this.UseItemButton.gameObject.SetActive( true );
                }
                else
                {
                    this.UseItemButton.interactable = false;
                    this.UseItemButton.gameObject.SetActive( false );
                }
            }
            else
            {
                this.UseItemButton.interactable = false;
                this.UseItemButton.gameObject.SetActive( false );
            }
        }
        else
        {
            // Hide UseItemButton
            if ( this.UseItemButton.gameObject.activeSelf )
                this.UseItemButton.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Finds the nearest free item scene slot in the current zoom
    /// </summary>
    private void ScanForTarget()
    {

        // Find slots
        if ( this.ContentFrame.m_curZoom == null )
        {
            // With no active zoom, no socket can be targeted.
            if ( m_targetSceneSlot )
                m_targetSceneSlot = null;
            return;
        }

        // Searches the zoom and its descendants; by default GetComponentsInChildren skips inactive
        // objects.
        List<ItemSceneSlot> slots = new List<ItemSceneSlot>( this.ContentFrame.m_curZoom.GetComponentsInChildren<ItemSceneSlot>() );
        if ( slots.Count > 0 )
        {
            // Least bad way I could think of sorting game objects by distance
            slots.Sort( delegate ( ItemSceneSlot a, ItemSceneSlot b )
            {
                // Distances from the content camera are recomputed on every comparison; for
                // example, sockets at 3.0 and 1.5 units sort with the 1.5 one first.
                var distA = Vector3.Distance( a.transform.position, ContentCamera.transform.position );
                var distB = Vector3.Distance( b.transform.position, ContentCamera.transform.position );

                if ( distA < distB ) return -1;     // a before b
                else if ( distA > distB ) return 1; // b before a
                else return 0;                      // a and b match, idc
            } );

            // Picks the closest slot with nothing attached; if every slot is full none is targeted.
            foreach ( var slot in slots )
            {
                if ( slot.AttachedItem == null )
                {
                    this.m_targetSceneSlot = slot;
                    return;
                }
            }
            m_targetSceneSlot = null;
        }
        else
        {
            m_targetSceneSlot = null;
            return;
        }
    }
}
