using UnityEngine;

/// <summary>
/// Shows a puzzle item held in the inventory in front of the camera, at InspectPivot.
/// </summary>
public class InventoryInspect : MonoBehaviour
{
    public Transform InspectPivot;

    public ItemPuzzle ItemInspected { get; private set; }

    public void InspectItem( ItemPuzzle item )
    {
        if ( ItemInspected && ItemInspected != item )
        {
            StopInspect( false );
        }

        ItemInspected = item;
        if ( !item )
        {
            return;
        }

        item.transform.SetParent( InspectPivot, false );
        item.transform.localPosition = Vector3.zero;
        item.transform.localRotation = Quaternion.Euler( item.DefaultInspectAngles );
        item.transform.localScale = item.OverrideInspectScale ? item.InspectScale : item.StartScale;
        item.gameObject.SetActive( true );

        if ( item.InspectTouchClip && GlobalSounds.Instance )
        {
            GlobalSounds.Instance.GlobalAudio.PlayOneShot( item.InspectTouchClip );
        }
    }

    /// <summary>
    /// After a use in the scene the item stays where its scene slot put it; otherwise it is put
    /// away again as an inventory item, shown in its slot.
    /// </summary>
    public void StopInspect( bool usedInScene )
    {
        if ( ItemInspected && !usedInScene )
        {
            ItemInspected.gameObject.SetActive( false );
            InventoryPuzzle.Instance.EnlargePuzzleSlot( ItemInspected );
        }
        ItemInspected = null;
    }
}
