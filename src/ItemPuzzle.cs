using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A puzzle piece that goes into the puzzle inventory and is placed into a matching ItemSceneSlot.
/// </summary>
public class ItemPuzzle : Item
{
    public Sprite Icon;

    public ItemSceneSlot AttachedSlot;

    public InventoryPuzzle m_puzzleInventory;

    public GenericSounds PlaceSound;

    /// <summary>
    /// Makes the save restore run once, so later re-enables do not pick the item up again.
    /// </summary>
    bool m_savePickupComplete = false;

    private void OnEnable()
    {
        if ( !m_puzzleInventory )
            m_puzzleInventory = InventoryPuzzle.Instance;

        // In absence of the puzzle inventory, we can't attach or detach items; but
        // we can try to find the inventory at a later time.
        if ( !m_puzzleInventory )
        {
            Debug.LogWarning( "PuzzleInventory Cant be found in itempuzzle" );
            return;
        }

        // Checking whether items have been picked up
        if ( !m_savePickupComplete )
        {
            if ( ItemCollectableReference != null )
            {
                // Whether or not the collectable has been used
                if ( ItemCollectableReference.Used )
                {
                    // Put away if we are relying on a save
                    this.gameObject.transform.SetParent( null );
                    // Moved far out of view and unparented so no room or zoom re-enables it in
                    // place.
                    this.gameObject.transform.position = new Vector3( 0, 1000, 0 );

                    this.gameObject.SetActive( false );
                    return;
                }

                if ( ItemCollectableReference.Picked )
                {
                    // Restores a picked but unused item into a slot and shows its icon, then hides
                    // the scene object.
                    this.m_puzzleInventory.PickupItemFromSave( this );
                    this.m_puzzleInventory.EnlargePuzzleSlot( this );

                    this.gameObject.transform.SetParent( null );
                    this.gameObject.transform.position = new Vector3( 0, 1000, 0 );

                    this.gameObject.SetActive( false );
                }
            }
            else
            {
                Debug.LogWarning( "ItemPuzzle: " + this.gameObject.name + " is missing its item asset reference and cannot be saved" );
            }

            m_savePickupComplete = true;
        }
    }

    public override void OnPointerDown( UnityEngine.EventSystems.PointerEventData eventData, RaycastHit hit )
    {
        base.OnPointerDown( eventData, hit );

        if ( this.AttachedSlot )
        {
            // Detaching first clears the slot's signal before the item goes back to inventory.
            this.AttachedSlot.DetachItem( this );
        }

        if ( m_puzzleInventory != null )
        {
            m_puzzleInventory.PickupItemFromScene( this );
        }

        this.GenericSound.PlaySequence();
    }
}
