/*
 * Shows a saved photo on a bag item: on bag open it reads persistentDataPath/Photos/<collectable
 * name>.png and sets it as the renderer material's main texture.
 */
using UnityEngine;

using System.IO;
using TMPro;

public class ItemPhoto : Item
{

    private InventoryBag m_inventory;

    public MeshRenderer m_renderer;
    public float photoWidth;
    public float photoHeigth;

    public override void BagOpenSetup( ItemCollectable collectable )
    {
        base.BagOpenSetup( collectable );

        string ScreenPhotoDirectory = Application.persistentDataPath + "/Photos/";
        string ScreenPhotoPath = ScreenPhotoDirectory + collectable.name + ".png";

        Debug.Log( ScreenPhotoPath );

        byte[] byteArray = File.ReadAllBytes( ScreenPhotoPath );
        // The 1x1 size is only a placeholder; LoadImage resizes the texture to the PNG's
        // dimensions.
        Texture2D texture = new Texture2D( 1, 1 );
        texture.LoadImage( byteArray );

        m_renderer.material.SetTexture( "_MainTex", texture );
    }
}
