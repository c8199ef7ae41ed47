/*
 * Hints asset tied to one level, holding only that level reference.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LevelHints", menuName = "KrystalQuest/LevelHints", order = 1)]
public class LevelHints : ScriptableObject
{
    public Level Level;
}
