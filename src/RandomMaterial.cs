/*
 * Gives the target renderer a shared material picked at random from the list at Start.
 */
using UnityEngine;

public class RandomMaterial : MonoBehaviour {
    public Renderer targetRenderer;

    public Material[] materials;

    public void Start() {
        ChangeMaterial();
    }

    public void ChangeMaterial() {
        targetRenderer.sharedMaterial = materials[ Random.Range(0, materials.Length) ];
    }
}
