/*
 * Puzzle asset: a GUID made at creation identifies it, plus its solved state.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Puzzle", menuName = "Krystopia/Puzzle")]
public class Puzzle : ScriptableObject
{
    public string ID = System.Guid.NewGuid().ToString();
    public bool Solved = false;
}
