/*
 * Asset that groups collectable item assets per level into four lists; entry order also serves as
 * level order, since completion checks elsewhere walk CollectableLevels by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CollectableData", menuName = "KrystalQuest/DataKrystals")]
public class CollectableData : ScriptableObject
{
    [Serializable]
    public class CollectablesLevelSettings
    {
        public Level Level;
        public List<ItemCollectable> DataKrystals;
        public List<ItemCollectable> Relics;
        public List<ItemCollectable> Photos;
        public List<ItemCollectable> PuzzleItems;
    }
    public List<CollectablesLevelSettings> CollectableLevels;

}
