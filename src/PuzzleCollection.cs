/*
 * Asset grouping puzzle assets by level; each settings entry pairs one level with the puzzles
 * belonging to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PuzzleCollection", menuName = "Krystopia/PuzzleCollection")]
public class PuzzleCollection : ScriptableObject
{
    public List<PuzzleCollectionSettings> AllPuzzles;
}

[Serializable]
public class PuzzleCollectionSettings
{
    public Level Level;
    public List<Puzzle> LevelPuzzles;
}
