/*
 * Moves the renderer onto m_sharedMaterial while keeping this object's own colours. The listed
 * colour properties are read from the current shared material into a property block. That block is
 * applied after the material swap, so the old colours override the new material's values on this
 * renderer only.
 */
using UnityEngine;

public class PerObjectColor : MonoBehaviour
{

    public Material m_sharedMaterial;
    public string[] m_colors;

    void TransferColor(string name, Material material, MaterialPropertyBlock block) {
        // Names the material lacks are skipped, leaving the block unchanged for them.
        if(material.HasProperty(name) == false) {return;}
        Color color = material.GetColor(name);
        block.SetColor(name, color);
    }

    void Start()
    {
        if(!m_sharedMaterial) {return;}
        if(m_colors == null || m_colors.Length == 0) {
            m_colors = new string[]{"_Color", "_EmissiveColor"};
        }
        var renderer = GetComponent<MeshRenderer>();
        var block = new MaterialPropertyBlock();
        renderer.GetPropertyBlock(block);
        foreach(var color in m_colors) {
            TransferColor(color, renderer.sharedMaterial, block);
        }
        renderer.material = m_sharedMaterial;
        renderer.SetPropertyBlock(block);
    }
}
