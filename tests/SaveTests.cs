/*
 * Checks that picked, used, solved, completed and bought flags written through GameSaver survive a
 * restart from the same save, and that they change only for the IDs that were saved.
 */
using UnityEngine;
using Xunit;

public class SaveTests
{
    [Fact]
    public void PickedUsedSolvedAndCompletedComeBackAfterARestart()
    {
        string save = World.Start();
        var data = Resources.Load<CollectableData>("Items/CollectableData");
        var puzzles = Resources.Load<PuzzleCollection>("Items/PuzzleCollection");
        World.Load(() => GameScenes.Saver());
        var level = data.CollectableLevels[0];
        GameSaver.SaveID(level.DataKrystals[0].ID);
        GameSaver.SaveIDUsed(level.PuzzleItems[0].ID);
        GameSaver.SaveID(puzzles.AllPuzzles[0].LevelPuzzles[0].ID);
        GameSaver.SaveID(level.Level.ID);

        // A restart with the returned save keeps what was written; assets are fetched again so the
        // checks read the restarted world.
        World.Start(save);
        data = Resources.Load<CollectableData>("Items/CollectableData");
        puzzles = Resources.Load<PuzzleCollection>("Items/PuzzleCollection");
        level = data.CollectableLevels[0];
        // Before a GameSaver is loaded, the restored assets still show defaults; loading it is
        // what applies the saved IDs.
        Assert.False(level.DataKrystals[0].Picked);
        World.Load(() => GameScenes.Saver());

        Assert.True(level.DataKrystals[0].Picked);
        Assert.True(level.PuzzleItems[0].Picked && level.PuzzleItems[0].Used);
        Assert.True(puzzles.AllPuzzles[0].LevelPuzzles[0].Solved);
        // Neighbouring entries stay unset, so only saved IDs are restored.
        Assert.False(puzzles.AllPuzzles[0].LevelPuzzles[1].Solved);
        Assert.True(level.Level.Completed);
        Assert.False(data.CollectableLevels[1].Level.Completed);
    }

    [Fact]
    public void LevelsStayUnboughtUntilThePurchaseKeyIsSaved()
    {
        World.Start();
        var data = Resources.Load<CollectableData>("Items/CollectableData");
        World.Load(() => GameScenes.Saver());
        Assert.False(data.CollectableLevels[1].Level.Bought);
        // Saving the purchase key as an ordinary ID is enough to mark the second level as bought.
        GameSaver.SaveID(GameSaver.Instance.ChaptersBoughtSave);
        Assert.True(data.CollectableLevels[1].Level.Bought);
    }
}
