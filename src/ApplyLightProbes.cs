/*
 * Keeps baked light probe spherical harmonics in a flat, serializable Vector3 array and writes
 * them back into the lighting of this object's scene, also in edit mode. Set flattens probes into
 * SH2, Get rebuilds them, and Apply briefly makes this object's scene active to assign the rebuilt
 * probes, then restores the previously active scene.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class ApplyLightProbes : MonoBehaviour
{
    public int Count;
    public Vector3[] SH2;

    public void Set(SphericalHarmonicsL2[] bakedProbes)
    {
        Count = bakedProbes.Length;
        // Each probe gets nine coefficients, one Vector3 per coefficient, holding the three colour
        // channels in x, y and z; e.g. 3 probes give 27 entries, and probe 1, coefficient 4 sits
        // at index 13.
        SH2 = new Vector3[Count * 9];

        for (int i = 0; i < Count; ++i)
        {
            for (int k = 0; k < 9; ++k)
            {
                SH2[i * 9 + k].x = bakedProbes[i][0, k];
                SH2[i * 9 + k].y = bakedProbes[i][1, k];
                SH2[i * 9 + k].z = bakedProbes[i][2, k];
            }
        }
    }

    public SphericalHarmonicsL2[] Get()
    {
        SphericalHarmonicsL2[] bakedProbes = new SphericalHarmonicsL2[Count];

        for (int i = 0; i < Count; ++i)
        {
            for (int k = 0; k < 9; ++k)
            {
                bakedProbes[i][0, k] = SH2[i * 9 + k].x;
                bakedProbes[i][1, k] = SH2[i * 9 + k].y;
                bakedProbes[i][2, k] = SH2[i * 9 + k].z;
            }
        }

        return bakedProbes;
    }

    public void Apply()
    {
        Debug.Log("Apply LightProbes");
        if (SH2 == null)
        {
            Debug.Log("No data");
            return;
        }

        // Saved so that every exit path below can restore it once this scene's lightmap settings
        // have been used.
        Scene activeScene = SceneManager.GetActiveScene();
        SceneManager.SetActiveScene(gameObject.scene);

        if (LightmapSettings.lightProbes == null)
        {
            Debug.LogWarning("No light probes 1");
            SceneManager.SetActiveScene(activeScene);
            return;
        }
        if (LightmapSettings.lightProbes.bakedProbes == null)
        {
            Debug.LogWarning("No light probes 2");
        }
        else if (LightmapSettings.lightProbes.bakedProbes.Length == 0)
        {
            Debug.LogWarning("No light probes 3");
        }

        Debug.Log("Set baked probes!");

        LightmapSettings.lightProbes.bakedProbes = Get();

        SceneManager.SetActiveScene(activeScene);
    }

    private void OnEnable()
    {
    }
}
