/*
 * A scene socket that holds one puzzle item whose GameObject name equals RequiredItemName, and
 * reports occupancy as its signal Value (1 held, 0 empty). Attaching parents the item under
 * ItemPivot, zeroes its local pose, links it back through AttachedSlot and saves the puzzle ID;
 * detaching undoes the links. On enable, a puzzle already saved as solved with nothing attached
 * gets a fresh copy of the fuse prefab, named to match and with its colliders off, so the scene
 * shows the solved state.
 */
using UnityEngine;
using UnityEngine.Events;

public class ItemSceneSlot : SignalSourceBase
{

    public Puzzle PuzzleAssetReference;

    public string RequiredItemName;

    public Transform ItemPivot;
    public ItemPuzzle AttachedItem;

    public GameObject InstantiationFuseOnSolvedSave;

    void OnEnable()
    {
        if ( PuzzleAssetReference != null )
        {
            if ( PuzzleAssetReference.Solved && AttachedItem == null )
            {
                var connector = Instantiate( InstantiationFuseOnSolvedSave );
                foreach ( var itemTrigger in connector.GetComponentsInChildren<Collider>() )
                    itemTrigger.enabled = false;
                // Named after the requirement so that name checks against this socket pass.
                connector.name = RequiredItemName;
                AttachItem( connector.GetComponent<ItemPuzzle>() );
            }
        }
        else
        {
            Debug.LogWarning( "SignalCombo: " + this.gameObject.name + " is missing its puzzle asset reference and cannot be saved" );
        }

    }

    void Start()
    {
        base.Start();
        // Starts the signal from whatever item was assigned in the Inspector.
        this.Value = AttachedItem != null ? 1 : 0;
    }

    /// <summary>
    /// Does an initial auto-attach (for level readiness)
    /// </summary>
    public void AutoSetup()
    {
        // See if we have an item object attached
        if ( AttachedItem )
        {
            ConfigureAttachedItem();
        }
        else
        {
            // Search for details
            var item = GetComponentInChildren<ItemPuzzle>();

            // Only a child with a matching name is adopted; a null search result is rejected as
            // well.
            if ( this.CanAttachItem( item ) )
            {
                AttachedItem = item;
                ConfigureAttachedItem();
            }
        }

        // If after the search there is no atached item, set signal value to zero
        if ( AttachedItem == false )
            Value = 0;
    }

    private void ConfigureAttachedItem()
    {
        AttachedItem.transform.parent = ItemPivot.transform;
        AttachedItem.transform.localPosition = Vector3.zero;
        AttachedItem.transform.localRotation = Quaternion.identity;
        AttachedItem.AttachedSlot = this;
        Value = 1;

        // The zoom-out happens only the first time an item is configured while ZoomOutOnSignal is
        // on.
        if ( ZoomOutOnSignal && !m_initialZoomOutComplete )
        {
            this.ZoomOut();
            m_initialZoomOutComplete = true;
        }
    }

    public bool CanAttachItem( ItemPuzzle item )
    {
        // Check reference
        if ( item == null )
        {
            return false;
        }

        // Check required name
        if ( item.gameObject.name != this.RequiredItemName )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Skips CanAttachItem, so callers check first; InventoryPuzzle shows its use button only after
    /// that check. Always returns true.
    /// </summary>
    public bool AttachItem( ItemPuzzle item )
    {
        AttachedItem = item;
        ConfigureAttachedItem();

        if ( PuzzleAssetReference != null )
        {
            // Save the state of the puzzle
            GameSaver.SaveID( PuzzleAssetReference.ID );
        }

        return true;
    }

    /// <summary>
    /// Ignores any item other than the attached one, so a call for a different item can't clear the
    /// current item's link.
    /// </summary>
    public void DetachItem( ItemPuzzle item )
    {
        // Make sure we are detaching the right item
        if ( item != AttachedItem )
        {
            return;
        }

        AttachedItem.AttachedSlot = null;
        AttachedItem = null;
        this.Value = 0;
    }

}
