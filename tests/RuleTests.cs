/*
 * Tests scene loading, combined loader states, saver flags, components given empty lists, and
 * light-probe write-back, all on a host that runs frames on demand. Each test starts the world
 * with World.Start, builds its scene in a World.Load callback, then drives it with
 * EngineHost.Frame or direct calls and checks the results.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Build;

public class RuleTests
{
    [Fact]
    public void ASceneLoaderLoadsAndUnloadsAndOnlyFromASettledState()
    {
        World.Start();
        // Registers a builder for "Extra" so the loader has a scene to open; "Nowhere" below is
        // not registered.
        EngineHost.RegisterScene("Extra", () => Go("Thing"));
        World.Load(() => Go("Main"));
        var loader = new SceneLoader { m_name = "Extra" };
        loader.ShouldBeLoaded = true;
        // Setting the flag starts loading at once, but the loader reaches Loaded only after one
        // frame, and the loaded scene then becomes the active scene.
        Assert.Equal(SceneLoader.States.Loading, loader.State);
        EngineHost.Frame();
        Assert.Equal(SceneLoader.States.Loaded, loader.State);
        Assert.Equal("Extra", SceneManager.GetActiveScene().name);
        loader.ShouldBeLoaded = false;
        Assert.Equal(SceneLoader.States.Unloading, loader.State);
        // Asking for the scene while it is unloading does not reverse the unload: the next frame
        // finishes it and starts loading, and one more frame reaches Loaded.
        loader.ShouldBeLoaded = true;
        EngineHost.Frame();
        Assert.Equal(SceneLoader.States.Loading, loader.State);
        EngineHost.Frame();
        Assert.Equal(SceneLoader.States.Loaded, loader.State);

        var missing = new SceneLoader { m_name = "Nowhere" };
        // An unregistered scene cannot start loading, so the loader stays NotLoaded and reads the
        // flag back as false.
        missing.ShouldBeLoaded = true;
        Assert.Equal(SceneLoader.States.NotLoaded, missing.State);
        Assert.False(missing.ShouldBeLoaded);
    }

    /// <summary>
    /// Builds a loader in any state by writing the private m_state field, which skips the
    /// transitions that would need real scenes. If that field is renamed, GetField returns null and
    /// every aggregate case throws.
    /// </summary>
    static SceneLoader Loader(SceneLoader.States state)
    {
        var loader = new SceneLoader();
        typeof(SceneLoader).GetField("m_state", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(loader, state);
        return loader;
    }

    /// <summary>
    /// Two equal states give that state. A loading or unloading loader next to one already at the
    /// matching end (Loaded or NotLoaded) gives the transition. Loaded next to NotLoaded, or
    /// anything with Undefined, gives Undefined.
    /// </summary>
    [Theory]
    [InlineData(SceneLoader.States.NotLoaded, SceneLoader.States.NotLoaded, SceneLoader.States.NotLoaded)]
    [InlineData(SceneLoader.States.Loaded, SceneLoader.States.Loaded, SceneLoader.States.Loaded)]
    [InlineData(SceneLoader.States.Loading, SceneLoader.States.Loaded, SceneLoader.States.Loading)]
    [InlineData(SceneLoader.States.Unloading, SceneLoader.States.NotLoaded, SceneLoader.States.Unloading)]
    [InlineData(SceneLoader.States.Loaded, SceneLoader.States.NotLoaded, SceneLoader.States.Undefined)]
    [InlineData(SceneLoader.States.Undefined, SceneLoader.States.Loaded, SceneLoader.States.Undefined)]
    public void TheAggregateStateNamesOnlyConsistentMixes(SceneLoader.States a, SceneLoader.States b, SceneLoader.States expected)
    {
        Assert.Equal(expected, SceneLoader.GetAggregateState(new[] { Loader(a), Loader(b) }));
    }

    [Fact]
    public void AnEmptyOrMissingSceneListIsUndefined()
    {
        Assert.Equal(SceneLoader.States.Undefined, SceneLoader.GetAggregateState(null));
        Assert.Equal(SceneLoader.States.Undefined, SceneLoader.GetAggregateState(new SceneLoader[0]));
    }

    [Fact]
    public void SavedValuesMeanPickedOrPickedAndUsedAndTheRatingFlagsLatch()
    {
        World.Start();
        GameSaver saver = null;
        World.Load(() => saver = GameScenes.Saver());
        var level = saver.Collectables.CollectableLevels[0];
        // SaveID marks an item as picked only. SaveIDUsed marks it as used, and the data krystal
        // case shows it does not also mark the item picked.
        GameSaver.SaveID(level.PuzzleItems[0].ID);
        Assert.True(level.PuzzleItems[0].Picked);
        Assert.False(level.PuzzleItems[0].Used);
        GameSaver.SaveIDUsed(level.PuzzleItems[0].ID);
        Assert.True(level.PuzzleItems[0].Used);
        GameSaver.SaveIDUsed(level.DataKrystals[0].ID);
        Assert.False(level.DataKrystals[0].Picked);
        Assert.True(saver.GetCollectablePickSave(level.PuzzleItems[0].ID));
        // An ID that was never saved reads false rather than throwing.
        Assert.False(saver.GetCollectablePickSave("unknown"));

        // The first read reports false and the next reads true, so reading the flag sets it. An
        // explicit set afterwards overrides it either way.
        Assert.False(saver.HasRatedAfterLevel2);
        Assert.True(saver.HasRatedAfterLevel2);
        saver.HasRatedAfterLevel2 = true;
        Assert.True(saver.HasRatedAfterLevel2);
        saver.HasRatedAfterLevel2 = false;
        Assert.False(saver.HasRatedAfterLevel2);
        Assert.Equal(0, saver.TrailerWatch);
    }

    [Fact]
    public void ASecondGameSaverGivesWayToTheFirst()
    {
        World.Start();
        GameSaver first = null, second = null;
        World.Load(() => first = GameScenes.Saver());
        World.Load(() => second = GameScenes.Saver());
        EngineHost.Frame();
        Assert.Same(first, GameSaver.Instance);
        Assert.False(second);
        Assert.True(first);
    }

    [Fact]
    public void EmptyListsCompleteReadNothingOrShowNothingAsTheCodeSays()
    {
        World.Start();
        LaserCompletionReader lasers = null;
        PowerNodeReader reader = null;
        SignalCombo2 combo = null;
        SignalCondition condition = null;
        Text found = null;
        int completed = 0, solved = 0, yes = 0;
        World.Load(() =>
        {
            lasers = World.Add<LaserCompletionReader>("Lasers");
            lasers.OnCompletion.AddPersistentListener(() => completed++);
            reader = World.Add<PowerNodeReader>("Reader", r => r.m_canSwitchToHave = true);
            combo = World.Add<SignalCombo2>("Combo");
            combo.m_TrueEvent.AddPersistentListener(() => solved++);
            condition = World.Add<SignalCondition>("Condition");
            condition.m_TrueEvent.AddPersistentListener(() => yes++);
            World.Add<CollectableDisplay>("Display", d =>
            {
                d.Data = Resources.Load<CollectableData>("Items/CollectableData");
                d.LevelToTrack = ScriptableObject.CreateInstance<Level>();
                // The text starts as "x", so the empty string checked at the end proves the
                // display wrote it for a fresh level with nothing to track.
                d.DataKrystalText = found = Go("Found").Add<Text>(t => t.text = "x");
                d.RelicText = Go("Relics").Add<Text>();
            });
        });
        // After two frames the condition is checked by hand. Each list-driven component has
        // nothing to wait for, so completion, solve and true events fire once each, while the
        // reader reports no power.
        EngineHost.Frame(2);
        condition.CheckCondition();
        Assert.Equal((1, 1, 1), (completed, solved, yes));
        Assert.False(reader.HasPower);
        Assert.Equal("", found.text);
    }

    [Fact]
    public void StoredLightProbesAreWrittenBackIntoTheLightingOfALoadedLevel()
    {
        World.Start();
        var baked = new UnityEngine.Rendering.SphericalHarmonicsL2[2];
        // Sets probe 1, colour channel 2, coefficient 8. Stored as nine Vector3 coefficients per
        // probe, this lands at SH2[1*9+8] = SH2[17], component z, and two probes give 18 entries.
        baked[1][2, 8] = 0.5f;
        ApplyLightProbes probes = null;
        World.Load(() =>
        {
            LightmapSettings.lightProbes = new LightProbes { bakedProbes = new UnityEngine.Rendering.SphericalHarmonicsL2[2] };
            probes = World.Add<ApplyLightProbes>("Probes");
            probes.Set(baked);
        });
        Assert.Equal(18, probes.SH2.Length);
        Assert.Equal(0.5f, probes.SH2[17].z);
        probes.Apply();
        Assert.Equal(0.5f, LightmapSettings.lightProbes.bakedProbes[1][2, 8]);
        Assert.Equal(0f, LightmapSettings.lightProbes.bakedProbes[0][2, 8]);
        LightmapSettings.lightProbes = null;
        // With no probes in the lighting settings, Apply must return without throwing for the test
        // to pass.
        probes.Apply();
    }
}
