using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level set
/// </summary>
[CreateAssetMenu(fileName = "LevelPack", menuName = "KrystalQuest/LevelPack", order = 2)]
public class LevelPack : ScriptableObject
{
    /// <summary>
    /// The levels grouped in this pack, kept in list order.
    /// </summary>
    public List<Level> Levels;
}
