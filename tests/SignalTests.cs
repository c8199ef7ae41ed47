/*
 * Tests the signal components: sources push values to their targets, combos merge them, Not
 * inverts them, locks filter keys, conditions fire events, and outputs drive an animator, a sound
 * and a material colour. Each test wires sources to targets through m_SignalTarget, sets Value and
 * reads the result straight away, using frames only for physics and the restore after a restart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class SignalTests
{
    [Fact]
    public void SignalsCombineInvertAndFireEvents()
    {
        World.Start();
        int fired = 0;
        SignalSourceBase a = null, b = null;
        World.Load(() =>
        {
            var toEvent = World.Add<SignalToEvent>("ToEvent");
            var slot = new SignalToEvent.Slot { KeyValue = 1, Event = new UnityEvent() };
            slot.Event.AddPersistentListener(() => fired++);
            toEvent.Slots.Add(slot);
            // The chain runs A and B into an And combo, then through the Not, then into the event
            // slot keyed on 1.
            var not = World.Add<SignalNot>("Not", n => { n.m_SignalSource.m_SignalTarget = toEvent.gameObject; n.m_SignalSource.m_hasDefaultValue = false; });
            var combo = World.Add<SignalCombo>("Combo", c =>
            {
                c.m_Operation = SignalCombo.Operation.And;
                c.m_SignalSource.m_SignalTarget = not.gameObject;
                c.m_SignalSource.m_hasDefaultValue = false;
            });
            a = World.Add<SignalSourceBase>("A", s => s.m_SignalSource.m_SignalTarget = combo.gameObject);
            b = World.Add<SignalSourceBase>("B", s => s.m_SignalSource.m_SignalTarget = combo.gameObject);
        });

        a.Value = 1;
        b.Value = 1;
        // With both at 1, And gives 1 and Not gives 0, so the slot for 1 stays silent.
        Assert.Equal(0, fired);
        b.Value = 0;
        // With B at 0, And gives 0 and Not gives 1, which matches the slot key, so the slot fires
        // once.
        Assert.Equal(1, fired);
    }
}

public class SignalRuleTests
{
    /// <summary>
    /// Builds a combo with two sources aimed at it, all with default values off, and returns them
    /// for the theory below.
    /// </summary>
    static (SignalCombo combo, SignalSourceBase a, SignalSourceBase b) Combo(SignalCombo.Operation op)
    {
        SignalCombo combo = null;
        SignalSourceBase a = null, b = null;
        World.Load(() =>
        {
            combo = World.Add<SignalCombo>("Combo", c => { c.m_Operation = op; c.m_SignalSource.m_hasDefaultValue = false; });
            a = World.Add<SignalSourceBase>("A", s => { s.m_SignalSource.m_SignalTarget = combo.gameObject; s.m_SignalSource.m_hasDefaultValue = false; });
            b = World.Add<SignalSourceBase>("B", s => { s.m_SignalSource.m_SignalTarget = combo.gameObject; s.m_SignalSource.m_hasDefaultValue = false; });
        });
        return (combo, a, b);
    }

    /// <summary>
    /// Worked rows: Add gives 2 + 0.5 = 2.5; Mul gives 2 * 0.5 = 1; Or of 0 and 0.5 gives 1; Xor of
    /// 1 and 1 gives 0, but of 1 and 0 gives 1; And of 1 and 0 gives 0.
    /// </summary>
    [Theory]
    [InlineData(SignalCombo.Operation.Add, 2, 0.5f, 2.5f)]
    [InlineData(SignalCombo.Operation.Mul, 2, 0.5f, 1f)]
    [InlineData(SignalCombo.Operation.Or, 0, 0.5f, 1f)]
    [InlineData(SignalCombo.Operation.Xor, 1, 1, 0f)]
    [InlineData(SignalCombo.Operation.Xor, 1, 0, 1f)]
    [InlineData(SignalCombo.Operation.And, 1, 0, 0f)]
    public void ComboOperationsWaitForTheMinimumSourcesThenCombine(SignalCombo.Operation op, float a, float b, float expected)
    {
        World.Start();
        var (combo, sa, sb) = Combo(op);
        // Each source is first set to a different value, so the final assignment is a change even
        // when it is 0.
        sa.Value = a + 7;
        sa.Value = a;
        // With only one source reported, the combo still reads 0 because it is waiting for the
        // minimum number of sources.
        Assert.Equal(0f, combo.Value);
        sb.Value = b + 7;
        sb.Value = b;
        Assert.Equal(expected, combo.Value);
    }

    [Fact]
    public void ALockedLockOpensOnlyForItsKeysAndAnOpenOnePassesTheKeyOn()
    {
        World.Start();
        SignalFromLock locked = null, fallback = null, open = null;
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // The locks are built under German culture, where a comma is the decimal separator; the
        // key list "1,3.5" must still be read as two keys, 1 and 3.5, for the checks below.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        World.Load(() =>
        {
            locked = World.Add<SignalFromLock>("Locked", l => { l.Locked = true; l.KeyValueStr = "1,3.5"; });
            fallback = World.Add<SignalFromLock>("Fallback", l => l.Locked = true);
            open = World.Add<SignalFromLock>("Open");
        });
        // The earlier culture is restored right after loading, so later parsing and other tests
        // use it.
        System.Globalization.CultureInfo.CurrentCulture = culture;
        locked.TryKeyValue(3.5f);
        Assert.Equal(1f, locked.Value);
        locked.TryKeyValue(2);
        Assert.Equal(0f, locked.Value);
        // A locked lock with no key list opens for -1.
        fallback.TryKeyValue(-1);
        Assert.Equal(1f, fallback.Value);
        open.TryKeyValue(2);
        Assert.Equal(2f, open.Value);
    }

    [Fact]
    public void AConditionFiresItsTrueOrFalseEventOnEveryCheck()
    {
        World.Start();
        SignalCondition condition = null;
        SignalSourceBase source = null;
        int yes = 0, no = 0;
        World.Load(() =>
        {
            source = World.Add<SignalSourceBase>("Source");
            condition = World.Add<SignalCondition>("Condition", c => c.m_sources.Add(new SignalCondition.Source { Provider = source.gameObject, RequiredValue = 2 }));
            condition.m_TrueEvent.AddPersistentListener(() => yes++);
            condition.m_FalseEvent.AddPersistentListener(() => no++);
        });
        // Checking before the source reaches the required 2 fires the false event; each of the two
        // later checks fires the true event.
        condition.CheckCondition();
        source.Value = 2;
        condition.CheckCondition();
        condition.CheckCondition();
        Assert.Equal((2, 1), (yes, no));
    }

    [Fact]
    public void SignalsDriveTheAnimatorSoundAndColour()
    {
        World.Start();
        SignalSourceBase a = null, b = null;
        Animator animator = null;
        AudioSource sound = null;
        MeshRenderer renderer = null;
        World.Load(() =>
        {
            var target = Build.Go("Target");
            animator = target.Add<Animator>();
            // The animator property needs two signals, so it stays 0 until both A and B send 1.
            target.Add<SignalToAnimProp>(p => { p.Animator = animator; p.NumberOfSignalsNeeded = 2; });
            sound = target.Add<AudioSource>(s => { s.clip = Build.Clip("Click"); s.playOnAwake = false; });
            target.Add<SignalToSound>();
            renderer = target.Add<MeshRenderer>();
            target.Add<SignalToMaterialColor>(c => c.m_ColorGradient.SetKeys(
                new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.red, 1) },
                new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) }));
            a = World.Add<SignalSourceBase>("A", s => s.m_SignalSource.m_SignalTarget = target);
            b = World.Add<SignalSourceBase>("B", s => s.m_SignalSource.m_SignalTarget = target);
        });
        a.Value = 1;
        Assert.Equal(0f, animator.GetFloat("SignalValue"));
        b.Value = 1;
        Assert.Equal(1f, animator.GetFloat("SignalValue"));
        Assert.Single(sound.played);
        // A value of 1 picks the end key of the gradient, which is red.
        Assert.Equal(Color.red, renderer.material.color);
        b.Value = 0;
        Assert.Equal(0f, animator.GetFloat("SignalValue"));
        b.Value = 1;
        // The sound plays again when B rises back to 1, once for each rise seen here.
        Assert.Equal(2, sound.played.Count);
    }

    [Fact]
    public void ATriggerVolumeSignalsWhenSomethingEnters()
    {
        World.Start();
        SignalFromTrigger trigger = null;
        GameObject ball = null;
        World.Load(() =>
        {
            trigger = World.Add<SignalFromTrigger>("Trigger", t => t.gameObject.Add<BoxCollider>(c => c.isTrigger = true));
            // The ball starts five units away along x, outside the trigger box at the origin.
            ball = Build.Go("Ball", null, new Vector3(5, 0, 0));
            ball.Add<SphereCollider>();
        });
        EngineHost.Frame(2);
        Assert.Equal(0f, trigger.Value);
        ball.transform.position = Vector3.zero;
        EngineHost.Frame(2);
        Assert.Equal(1f, trigger.Value);
        // Once the ball is inside, the trigger reports 1 and deactivates its own object.
        Assert.False(trigger.gameObject.activeSelf);
    }

    [Fact]
    public void TappedFragmentsSolveASavedComboThatComesBackSolved()
    {
        string save = World.Start();
        Fragment fragment = null;
        SignalCombo2 combo = null;
        void Scene() => World.Load(() =>
        {
            GameScenes.Saver();
            World.PointerScene();
            var room = Build.Go("Puzzle");
            fragment = Build.Tappable<Fragment>("Fragment", room.transform, Vector3.zero, 0.3f);
            fragment.gameObject.Add<MeshRenderer>();
            // The combo sits under the puzzle root and uses the fragment as its only source.
            combo = World.Add<SignalCombo2>("Combo", parent: room.transform, set: c =>
            {
                c.PuzzleAssetReference = Resources.Load<Puzzle>("Puzzles/Level1_Power");
                c.m_sources.Add(new SignalCombo2.Source { Provider = fragment.gameObject });
            });
        });
        Scene();
        World.Enter();
        World.Tap(fragment.transform.position);
        Assert.True(combo.IsSolved);
        // Solving saves level-1-power as 1, and the scene built after the restart is expected to
        // come back solved.
        Assert.Equal(1, PlayerPrefs.GetInt("level-1-power"));

        World.Start(save);
        Scene();
        EngineHost.Frame();
        // The puzzle root is switched off and on before the checks, so the restored state must
        // hold through re-enabling.
        fragment.transform.parent.gameObject.SetActive(false);
        fragment.transform.parent.gameObject.SetActive(true);
        Assert.True(fragment.State);
        Assert.Equal(1f, combo.Value);
    }
}
