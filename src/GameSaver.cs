/*
 * Keeps game progress in PlayerPrefs, keyed by each item's ID, and mirrors it onto collectable,
 * puzzle and level data objects. One instance persists across scenes. SetupSavedData copies the
 * stored integers onto the objects and asks every LevelEnabler in the scene to recheck its
 * conditions; it runs on startup, after each scene load, after ResetTheGame, and after each SaveID
 * or SaveIDUsed write. Stored values are 0 for none, 1 for picked, solved or completed, and 2 for
 * a used puzzle item; a missing key reads as 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSaver : MonoBehaviour {

	public static GameSaver Instance;

	public CollectableData Collectables;
	public PuzzleCollection PuzzlesCollectables;

	private readonly string m_afterLevel2Rate = "AfterLevel2Rate";
	/// <summary>
	/// Reading has a side effect. When the flag is not yet 1, the getter writes 1 and returns
	/// false, so the first read returns false and later reads return true. Setting true writes
	/// nothing, and setting false clears the flag.
	/// </summary>
	public bool HasRatedAfterLevel2
	{
		get
		{
			if (PlayerPrefs.GetInt(m_afterLevel2Rate) == 1)
				return true;
			else
			{
                PlayerPrefs.SetInt(m_afterLevel2Rate,
					1);
				return false;
			}
		}
		set
		{
            if (!value)
            {
                PlayerPrefs.SetInt(m_afterLevel2Rate,
                0);
            }
		}
	}

	private readonly string m_afterLevel4Rate = "AfterLevel4Rate";
	/// <summary>
	/// Same read-marks-rated behaviour as the level 2 flag, on its own key.
	/// </summary>
	public bool HasRatedAfterLevel4
	{
		get
		{
			if (PlayerPrefs.GetInt(m_afterLevel4Rate) == 1)
				return true;
			else
			{
                PlayerPrefs.SetInt(m_afterLevel4Rate,
					1);
				return false;
			}
		}
		set
		{
            if (!value)
            {
                PlayerPrefs.SetInt(m_afterLevel4Rate,
                0);
            }
		}
	}

	private string TrailerWatchedSave = "TrailerWatched";
	/// <summary>
	/// A raw stored integer with no range check; it is 0 when never set.
	/// </summary>
	public int TrailerWatch
	{
		get{
			return PlayerPrefs.GetInt(TrailerWatchedSave);
		}
		set
		{
			PlayerPrefs.SetInt(TrailerWatchedSave, value);
		}
	}

	readonly string m_chaptersBoughtSave = "buy_all_chapters";
	public string ChaptersBoughtSave
	{
		get{
			return m_chaptersBoughtSave;
		}
	}

	/// <summary>
	/// True only when the purchase key holds exactly 1.
	/// </summary>
	public bool AllChaptersHasBeenBought
	{
		get{
            if (PlayerPrefs.GetInt(ChaptersBoughtSave) == 1)
			{
				return true;
			}
			return false;
		}
	}

	public class PuzzleItemsSaveSettings
	{
		public bool Picked;
		public bool Used;
	}

	/// <summary>
	/// Each of these list properties builds a new flattened list on every access, in
	/// CollectableLevels order.
	/// </summary>
	public List<ItemCollectable> DataKrystals
	{
		get
		{
			var list = new List<ItemCollectable>();

			foreach (var c in Collectables.CollectableLevels)
			{
				foreach (var kris in c.DataKrystals)
				{
					list.Add(kris);
				}
			}

			return list;
		}
	}

	public List<ItemCollectable> Relics
	{
		get
		{
			var list = new List<ItemCollectable>();

			foreach (var c in Collectables.CollectableLevels)
			{
				foreach (var kris in c.Relics)
				{
					list.Add(kris);
				}
			}

			return list;
		}
	}

	public List<ItemCollectable> PuzzleItems
	{
		get
		{
			var list = new List<ItemCollectable>();

			foreach (var c in Collectables.CollectableLevels)
			{
				foreach (var kris in c.PuzzleItems)
				{
					list.Add(kris);
				}
			}

			return list;
		}
	}

	public List<Puzzle> Puzzles
	{
		get
		{
			var list = new List<Puzzle>();

			foreach (var c in PuzzlesCollectables.AllPuzzles)
			{
				foreach (var p in c.LevelPuzzles)
				{
					list.Add(p);
				}
			}

			return list;
		}
	}

	/// <summary>
	/// A later duplicate removes only this component and returns before touching saved data.
	/// </summary>
	public void Awake()
	{
		if (Instance)
		{
			Destroy(this);
			return;
		}

		DontDestroyOnLoad(this);
		Instance = this;
		SetupSavedData();
	}

	public void OnLevelWasLoaded(int level)
	{
		SetupSavedData();
	}

	/// <summary>
	/// Writes 0 for every known key, including each level's completion and the shared purchase
	/// flag, then resyncs the data objects and level enablers.
	/// </summary>
	public void ResetTheGame()
	{
		TrailerWatch = 0;
		HasRatedAfterLevel4 = false;
		HasRatedAfterLevel2 = false;
		foreach (var item in DataKrystals)
		{
			PlayerPrefs.SetInt(item.ID, 0);
		}
		foreach (var item in Relics)
		{
			PlayerPrefs.SetInt(item.ID, 0);
		}
		foreach (var item in PuzzleItems)
		{
            PlayerPrefs.SetInt(item.ID, 0);
		}
		foreach (var item in Puzzles)
		{
            PlayerPrefs.SetInt(item.ID, 0);
		}
		{
            PlayerPrefs.SetInt(ChaptersBoughtSave, 0);
		}
		foreach (var item in Collectables.CollectableLevels)
		{
            PlayerPrefs.SetInt(item.Level.ID, 0);
		}

		SetupSavedData();
	}

	/// <summary>
	/// Forces every LevelEnabler in the current scene to be available and rechecks it. Nothing is
	/// saved to PlayerPrefs.
	/// </summary>
	public void DevUnlockLevels()
	{
		var enablers = FindObjectsOfType<LevelEnabler>();
		foreach (var level in enablers)
		{
			level.ForceAvailable = true;
			level.CheckEnableConditions();
		}
	}

	public void SetupSavedData()
	{
		foreach (var item in DataKrystals)
		{
			if (PlayerPrefs.GetInt(item.ID) == 1)
			{
				item.Picked = true;
			}
            else
            {
				item.Picked = false;
            }
		}
		foreach (var item in Relics)
		{
            if (PlayerPrefs.GetInt(item.ID) == 1)
            {
                item.Picked = true;
            }
            else
            {
                item.Picked = false;
            }
		}
        // Puzzle items read 1 as picked only and 2 as picked and used; any other value clears both
        // flags.
        foreach (var item in PuzzleItems)
        {
            if (PlayerPrefs.GetInt(item.ID) == 1)
            {
				item.Picked = true;

            }
            else if (PlayerPrefs.GetInt(item.ID) == 2)
            {
                item.Picked = true;
				item.Used = true;
            }
            else
            {
                item.Picked = false;
                item.Used = false;
            }
        }
		foreach (var item in Puzzles)
		{
            if (PlayerPrefs.GetInt(item.ID) == 1)
			{
                item.Solved = true;
			}
            else
            {
				item.Solved = false;
            }
		}
        {
            PlayerPrefs.GetInt(ChaptersBoughtSave);
        }
        foreach (var item in Collectables.CollectableLevels)
        {
                // Every level's Bought flag comes from the one all-chapters key.
                item.Level.Bought = AllChaptersHasBeenBought;
            if (PlayerPrefs.GetInt(item.Level.ID) == 1)
            {
				item.Level.Completed = true;
            }
            else
            {
                item.Level.Completed = false;
            }
        }

        var enablers = FindObjectsOfType<LevelEnabler>();
        foreach (var level in enablers)
        {
            level.CheckEnableConditions();
        }
	}

	/// <summary>
	/// Searches data crystals, then relics, then puzzle items, and returns the Picked flag of the
	/// first ID match. Puzzles are not searched, and an unknown ID gives false.
	/// </summary>
	public bool GetCollectablePickSave(string Id)
	{
		var data = DataKrystals;
		foreach (var item in data)
		{
			if (Id == item.ID)
			{
				return item.Picked;
			}
		}
		var relics = Relics;
        foreach (var item in relics)
        {
            if (Id == item.ID)
            {
                return item.Picked;
            }
        }
		var puzzles = PuzzleItems;
        foreach (var item in puzzles)
        {
            if (Id == item.ID)
            {
                return item.Picked;
            }
        }

		return false;
	}

	/// <summary>
	/// Marks an ID as picked, solved or completed by writing 1, then resyncs when an instance
	/// exists.
	/// </summary>
	public static void SaveID(string Id)
	{
		Debug.Log("Saved: " + Id);
		PlayerPrefs.SetInt(Id, 1);
		if (Instance)
		{
			Instance.SetupSavedData();
		}
	}

	/// <summary>
	/// Writes 2, which SetupSavedData reads as used only for puzzle items; in the other categories
	/// a 2 reads as not picked.
	/// </summary>
	public static void SaveIDUsed(string Id)
	{
		Debug.Log("Saved: " + Id + " to Used");
		PlayerPrefs.SetInt(Id, 2);
        if (Instance)
        {
            Instance.SetupSavedData();
        }
	}

	void OnDestroy()
	{
	}
}
