/*
 * Holds a room's content frame, hides that frame's mesh at start, and reports seconds since
 * EnterTime, which room navigation sets.
 */
using UnityEngine;

public class Room : MonoBehaviour
{
    public bool StartRoom = false;
    public GameObject ContentFrame;

    [HideInInspector]
    public float EnterTime;
    public float TimeSinceEnter { get { return Time.time - EnterTime; } }

    public void Start()
    {
        ContentFrame.GetComponent<MeshRenderer>().enabled = false;
    }
}
