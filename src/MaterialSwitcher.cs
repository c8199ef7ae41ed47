/*
 * Start puts BeforeMat into slot MaterialIndex of MaterialRend when one is assigned; DoSwitch
 * later puts AfterMat there.
 */
using UnityEngine;

public class MaterialSwitcher : MonoBehaviour
{
    //Replaces the current material at MaterialIndex with AfterMat
    public int MaterialIndex;
    public Renderer MaterialRend;
    public Material BeforeMat;
    public Material AfterMat;

    void Start()
    {
        if (BeforeMat)
        {
            Material[] mats = MaterialRend.materials;
            mats[MaterialIndex] = BeforeMat;
            MaterialRend.materials = mats;
        }
    }

    public void DoSwitch()
    {
        Debug.Log(gameObject.name + " switched materials to: " + AfterMat.name);
        // The edited array must be reassigned, since changing the returned copy alone leaves the
        // renderer unchanged.
        Material[] mats = MaterialRend.materials;
        mats[MaterialIndex] = AfterMat;
        MaterialRend.materials = mats;
    }
}
