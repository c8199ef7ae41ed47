/*
 * Controls the emissive colour of the material whose name contains M_Main_Atlast on each listed
 * renderer. Start gives every one a black _Color and DeactiveColor emission, and SetActiveColor
 * switches the renderer at one list index to ActiveColor.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainAtlasColorChanger : MonoBehaviour
{
    public Color DeactiveColor;
    public Color ActiveColor;
    public List<MeshRenderer> Renderers;


    public Material m_atlasMatInstance;

    private void Start()
    {
        foreach (var rend in Renderers)
        {
            m_atlasMatInstance = GetAtlasMat(rend);
            m_atlasMatInstance.SetColor("_Color", Color.black);
            m_atlasMatInstance.SetColor("_EmissiveColor", DeactiveColor);
        }
    }

    public void SetActiveColor(int listIndex)
    {
        var rend = Renderers[listIndex];
        m_atlasMatInstance = GetAtlasMat(rend);
        m_atlasMatInstance.SetColor("_EmissiveColor", ActiveColor);
    }

    /// <summary>
    /// Returns the first matching material, also caching it in m_atlasMatInstance, or null when
    /// none matches.
    /// </summary>
    private Material GetAtlasMat(MeshRenderer rend)
    {
        foreach (var m in rend.materials)
        {
            if (m.name.Contains("M_Main_Atlast"))
            {
                return m_atlasMatInstance = m;
            }
        }
        return null;
    }

}
