/*
 * Holds per-level saves, each pairing a Level with a list of ItemPuzzle entries, and registers
 * itself as Instance in Awake. SavePuzzleItem picks the save whose level equals the level
 * currently selected in LevelManager and stores it as CurrentOperatingSave.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelProgressSaver : MonoBehaviour
{
    public LevelStateManager LevelManager;
    public LevelProgressSaver Instance;

    public InventoryPuzzle Inventory;

    public List<Save> Saves;

    public Save CurrentOperatingSave;
    
    Level m_currentLevel { get { return LevelManager.m_selectedLevel; } }

    private void Awake()
    {
        Instance = this;
    }


    // Start is called before the first frame update
    void Start()
    {

    }

    public void SavePuzzleItem(ItemPuzzle puzzleItem)
    {
        // The loop stops at the first match; with no match, CurrentOperatingSave keeps its
        // previous value.
        foreach (Save lvlSave in Saves)
        {
            if (lvlSave.LevelSave == m_currentLevel)
            {
                CurrentOperatingSave = lvlSave;
                return;
            }
        }

    }
    [System.Serializable]
    public class Save
    {
        public Level LevelSave;
        public List<ItemPuzzle> ItemsSaved;
    }
}
