using UnityEngine;

/// <summary>
/// Turns its object off in non-debug builds on the first Update.
/// </summary>
public class DisableInRelease : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (!Debug.isDebugBuild)
        {
            gameObject.SetActive(false);
        }
    }
}
