/*
 * Marks the trailer as watched by setting the saver's TrailerWatch to 1.
 */
using UnityEngine;
    
public class SaveTrailerWatch : MonoBehaviour
{
    public void SaveWatch()
    {
        GameSaver.Instance.TrailerWatch = 1;
    }
}
