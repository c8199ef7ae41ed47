/*
 * Asset holding a level's store, progress and scene data; GetScenePath builds an asset path from
 * ScenesPath and a scene name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds info on the levels
/// </summary>
[CreateAssetMenu(fileName = "Level", menuName = "KrystalQuest/Level", order = 0)]
public class Level : ScriptableObject
{
    public string ID = Guid.NewGuid().ToString();
    public LevelPack Pack;
    public string Name;
    public string Description;
    public Sprite Thumbnail;
    public bool ForFree;
    public bool Bought;
    public bool Completed;

    public string ScenesPath;
    public List<string> Scenes;

    private LevelHints m_hints;

    public string GetScenePath(string sceneName)
    {
        // Example: ScenesPath "Levels/Cave" and sceneName "Entry" give "Levels/Cave/Entry.unity";
        // separators are not trimmed.
        return ScenesPath + "/" + sceneName + ".unity";
    }
}
