using UnityEngine;

/// <summary>
/// The bag of collectables. A picked krystal or relic is saved and stays in the bag; a bag button
/// shows one again at ItemPivot, and its pair closes it.
/// </summary>
public class InventoryBag : MonoBehaviour
{
    public Transform ItemPivot;

    private Item m_shownItem;

    public void PickupBagItem( Item item, ItemCollectable collectable )
    {
        collectable.Picked = true;
        GameSaver.SaveID( collectable.ID );
    }

    /// <summary>
    /// Shows a collectable from the bag: the note prints, the relic can play its voice-over, the
    /// photo shows.
    /// </summary>
    public void OpenBagItem( ItemCollectable collectable )
    {
        CloseBagItem();
        m_shownItem = Instantiate( collectable.ObjectReference, ItemPivot ).GetComponent<Item>();
        m_shownItem.FromBagInventory = true;
        m_shownItem.BagOpenSetup( collectable );
    }

    public void CloseBagItem()
    {
        if ( m_shownItem )
        {
            Destroy( m_shownItem.gameObject );
        }
        m_shownItem = null;
    }
}
