/*
 * Tests the lock puzzles. Keypad builds a number reader for the code 1984 whose success event
 * counts openings. Dial builds a linear slider with value points at 0 and 0.3 along x, which
 * DragTo moves through scripted pointer input. The tests cover keypad entry and reset timing, dial
 * codes, the older interactable's resting rule and a turned slider's start offset. They also cover
 * discs settling in a trigger, the nexus krystal's states from infected to cleansed, and icon
 * matching with a slider-driven progress reader.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static Build;

public class LockTests
{
    /// <summary>
    /// The display background gets three materials because the tests read the color of material 2.
    /// Its one code needs 1984 and invokes opened when matched.
    /// </summary>
    static NumberCodeReader Keypad(UnityAction opened)
    {
        var keypad = World.Add<NumberCodeReader>("Keypad", k =>
        {
            k.DisplayBackground = k.gameObject.Add<MeshRenderer>();
            k.DisplayBackground.sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
            k.CurrentCodeDisplay = Go("Display", k.transform).Add<TextMeshPro>();
            k.Sound = Sounds("Beep", k.transform);
            k.CorrectClip = Clip("Correct");
            k.IncorrectClip = Clip("Wrong");
        });
        var code = new NumberCodeReader.CodeSettings { CodeNeeded = "1984", OnCorrectCode = new UnityEvent() };
        code.OnCorrectCode.AddPersistentListener(opened);
        keypad.Codes.Add(code);
        return keypad;
    }

    [Fact]
    public void TheRightFourDigitsOpenTheLockAndAWrongCodeResets()
    {
        World.Start();
        NumberCodeReader keypad = null;
        int opened = 0;
        World.Load(() => keypad = Keypad(() => opened++));
        // Four wrong digits fill the code and show the incorrect text. A fifth press during that
        // display leaves it unchanged, and after 2.1 s the code is empty and material 2 is cyan.
        foreach (int n in new[] { 1, 2, 3, 4 }) keypad.NumberPressed(n);
        Assert.Equal(keypad.IncorrectDisplayText, keypad.CurrentCodeDisplay.text);
        keypad.NumberPressed(5);
        Assert.Equal(keypad.IncorrectDisplayText, keypad.CurrentCodeDisplay.text);
        World.Seconds(2.1f);
        Assert.Equal("", keypad.CurrentCode);
        Assert.Equal(Color.cyan, keypad.DisplayBackground.materials[2].GetColor("_Color"));

        foreach (int n in new[] { 1, 9, 8 }) keypad.NumberPressed(n);
        // Partial input is echoed on the display as typed.
        Assert.Equal("198", keypad.CurrentCodeDisplay.text);
        keypad.NumberPressed(4);
        Assert.Equal(keypad.CorrectDisplayText, keypad.CurrentCodeDisplay.text);
        Assert.Equal(Color.green, keypad.DisplayBackground.materials[2].GetColor("_Color"));
        // The correct code turns material 2 green at once, but the open event only fires once 2.1
        // s have passed.
        Assert.Equal(0, opened);
        World.Seconds(2.1f);
        Assert.Equal(1, opened);
    }

    /// <summary>A slider dial with value points at 0 and 0.3 along x; the second is the one needed.</summary>
    static InteractablePhys Dial(string name, Vector3 position, out Transform needed)
    {
        var dial = Go(name, null, position);
        dial.Add<BoxCollider>(b => b.size = Vector3.one * 0.1f);
        dial.Add<Rigidbody>(r => r.useGravity = false);
        var phys = dial.Add<InteractablePhys>(p =>
        {
            p.m_Type = InteractablePhys.Type.Linear;
            p.PrimaryLocalAxis = InteractablePhys.Axis.X;
            p.m_dragForce = 20;
            p.AddDragWhenManipulating = true;
        });
        phys.MeasurePoint = Go("Measure", dial.transform).transform;
        var points = Go(name + "Points", null, position);
        phys.ValuePoints.Add(new InteractablePhys.ValuePoint { transform = Go("Zero", points.transform).transform, value = 0 });
        // The needed point carries a sprite, which a code reader is expected to show as its hint.
        needed = Go("Needed", points.transform, new Vector3(0.3f, 0, 0)).transform;
        needed.gameObject.Add<SpriteRenderer>(s => s.sprite = new Sprite());
        phys.ValuePoints.Add(new InteractablePhys.ValuePoint { transform = needed, value = 1 });
        return phys;
    }

    /// <summary>
    /// Presses on the dial's screen position and drags in 20 equal steps, with a frame before each
    /// step. It then holds at the target for 1 s, releases, and waits 0.5 s before the caller
    /// asserts.
    /// </summary>
    static void DragTo(InteractablePhys dial, Vector3 to)
    {
        Vector2 from = UnityEngine.Camera.main.WorldToScreenPoint(dial.transform.position), target = UnityEngine.Camera.main.WorldToScreenPoint(to);
        EngineHost.PointerDown(from);
        for (int i = 1; i <= 20; i++)
        {
            EngineHost.Frame();
            EngineHost.PointerDrag(Vector2.Lerp(from, target, i / 20f));
        }
        World.Seconds(1);
        EngineHost.PointerUp(target);
        World.Seconds(0.5f);
    }

    [Fact]
    public void DialsDraggedOntoTheirNeededPointsSolveTheCode()
    {
        World.Start();
        InteractablePhys first = null, second = null;
        PhysCodeReader reader = null;
        int correct = 0;
        World.Load(() =>
        {
            World.PointerScene();
            first = Dial("First", Vector3.zero, out Transform a);
            second = Dial("Second", new Vector3(0, 0.3f, 0), out Transform b);
            reader = World.Add<PhysCodeReader>("Reader");
            reader.CodeValuePoints.Add(new PhysCodeReader.CodeValuePoint { NeededValuePoint = a, CurrentValuePoint = first, CodeSpriteRenderer = Go("HintA").Add<SpriteRenderer>() });
            reader.CodeValuePoints.Add(new PhysCodeReader.CodeValuePoint { NeededValuePoint = b, CurrentValuePoint = second, CodeSpriteRenderer = Go("HintB").Add<SpriteRenderer>() });
            reader.OnCorrectCode.AddPersistentListener(() => correct++);
        });
        World.Enter();
        // Each hint renderer is expected to show the same sprite as its needed point.
        Assert.Same(reader.CodeValuePoints[0].NeededValuePoint.GetComponent<SpriteRenderer>().sprite, reader.CodeValuePoints[0].CodeSpriteRenderer.sprite);
        // With only the first dial on its needed point, the code stays unsolved, even though that
        // dial's closest value point is already the needed one. Moving the second dial completes
        // the code and fires the event once.
        DragTo(first, new Vector3(0.3f, 0, 0));
        Assert.Equal(0, correct);
        Assert.Same(reader.CodeValuePoints[0].NeededValuePoint, first.m_closestValuePoint.transform);
        DragTo(second, new Vector3(0.3f, 0.3f, 0));
        Assert.Equal(1, correct);
    }

    [Fact]
    public void AnOldMoverAwayFromEveryValuePointRestsAndATurnedSliderStartsAlongItsAxis()
    {
        World.Start();
        InteractablePhys slider = null;
        InteractableOld old = null;
        World.Load(() =>
        {
            World.PointerScene();
            slider = Dial("Slider", Vector3.zero, out _);
            // Turned 90° about z, the slider's local x runs along world y, so StartOffset 0.2 is
            // expected to leave it at (0, 0.2, 0).
            slider.transform.rotation = Quaternion.Euler(0, 0, 90);
            slider.StartOffset = 0.2f;
            old = Go("Old", null, new Vector3(0, 1, 0)).Add<Rigidbody>(r => r.useGravity = false).gameObject.Add<InteractableOld>();
            old.MeasurePoint = old.transform;
            old.ValuePoints.Add(new InteractableOld.ValuePoint { transform = Go("Near", null, new Vector3(0.01f, 1, 0)).transform });
        });
        EngineHost.Frame();
        // With its only value point 0.01 away, the old mover's body stays non-kinematic. After
        // that point moves 1 unit away, the body becomes kinematic and its value returns to the
        // signal default.
        Assert.False(old.GetComponent<Rigidbody>().isKinematic);
        old.ValuePoints[0].transform.position = new Vector3(0, 2, 0);
        World.Seconds(0.5f);
        Assert.True(Vector3.Distance(new Vector3(0, 0.2f, 0), slider.transform.position) < 1e-3f);
        Assert.True(old.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(old.m_SignalSource.m_DefaultValue, old.Value);
    }

    [Fact]
    public void DiscsInLineCompleteThePatternAfterTheySettle()
    {
        World.Start();
        PatternDiscsPuzzle pattern = null;
        var discs = new List<GameObject>();
        int complete = 0;
        World.Load(() =>
        {
            // A trigger box 4 wide along x covers both final disc positions, x = 0 and x = 1. The
            // discs start at y = 3, outside it.
            pattern = World.Add<PatternDiscsPuzzle>("Line", p => p.gameObject.Add<BoxCollider>(c => { c.isTrigger = true; c.size = new Vector3(4, 0.2f, 0.2f); }));
            for (int i = 0; i < 2; i++)
            {
                var disc = Go("Disc" + i, null, new Vector3(i, 3, 0));
                pattern.Discs.Add(disc.Add<SphereCollider>(s => s.radius = 0.1f));
                discs.Add(disc);
            }
            pattern.OnComplete.AddPersistentListener(() => complete++);
        });
        discs[0].transform.position = Vector3.zero;
        // One disc in place for 3 s does not complete the pattern.
        World.Seconds(3);
        Assert.Equal(0, complete);
        discs[1].transform.position = new Vector3(1, 0, 0);
        World.Seconds(1);
        Assert.Equal(0, complete);
        // With both discs in, completion has not come after 1 s but has after 2.5 s, and the
        // pattern's value becomes 1.
        World.Seconds(1.5f);
        Assert.Equal(1, complete);
        Assert.Equal(1f, pattern.Value);
    }

    [Fact]
    public void TheNexusKrystalChargesBreaksAssemblesFivePackagesAndIsCleansed()
    {
        World.Start();
        NexusKrystal nexus = null;
        GameObject survey = null;
        World.Load(() =>
        {
            var finish = World.Add<UIFinish>("Finish");
            finish.LevelFinishSurveyPanel = survey = Go("Survey");
            survey.SetActive(false);
            nexus = World.Add<NexusKrystal>("Nexus", n =>
            {
                n.NexusAnimator = n.gameObject.Add<Animator>();
                n.BatteryAnimator = Go("Battery").Add<Animator>();
                n.CleanseTapEffect = Go("Tap").Add<ParticleSystem>();
                n.StartSpinEffect = Go("Spin").Add<ParticleSystem>();
            });
            for (int i = 0; i < 2; i++)
            {
                var rock = Go("Rock" + i);
                rock.Add<Rigidbody>(r => r.useGravity = false);
                Go("Glow", rock.transform).Add<ParticleSystem>(p => p.main.playOnAwake = false);
                nexus.EnergyRocks.Add(new NexusKrystal.RotationRocks { RockPhys = rock.Add<InteractablePhys>() });
            }
        });
        // Assembling a package before charging leaves the krystal Infected.
        nexus.AssemblePackage(1);
        Assert.Equal(NexusKrystal.NexusKrystalState.Infected, nexus.CurrentState);
        // Charging enables the rocks' interaction. Spinning the first rock at +2 about y reaches
        // Charged. Spinning the second at -2 reaches ReadyToCleanse, records its direction sign as
        // -1 and disables the rocks.
        nexus.Charge();
        Assert.True(nexus.EnergyRocks[0].RockPhys.enabled);
        nexus.EnergyRocks[0].RockPhys.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 2, 0);
        World.Seconds(0.2f);
        Assert.Equal(NexusKrystal.NexusKrystalState.Charged, nexus.CurrentState);
        nexus.EnergyRocks[1].RockPhys.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, -2, 0);
        World.Seconds(0.2f);
        Assert.Equal(NexusKrystal.NexusKrystalState.ReadyToCleanse, nexus.CurrentState);
        Assert.Equal(-1, nexus.EnergyRocks[1].DirSign);
        Assert.False(nexus.EnergyRocks[0].RockPhys.enabled);
        for (int i = 1; i <= 4; i++) nexus.AssemblePackage(i);
        // Packages 1 to 4 plus a repeated 4 keep the krystal ReadyToCleanse, and package 5 starts
        // the cleanse.
        nexus.AssemblePackage(4);
        Assert.Equal(NexusKrystal.NexusKrystalState.ReadyToCleanse, nexus.CurrentState);
        nexus.AssemblePackage(5);
        Assert.Equal(NexusKrystal.NexusKrystalState.DoingTheCleanse, nexus.CurrentState);
        // Completing the cleanse shows the finish survey panel, which started hidden.
        nexus.CompleteCleanse();
        Assert.Equal(NexusKrystal.NexusKrystalState.Cleansed, nexus.CurrentState);
        Assert.True(survey.activeSelf);
    }

    [Fact]
    public void IconsMatchAndResetAndASliderMovesItsReader()
    {
        World.Start();
        IconReader icons = null;
        InteractablePhys slider = null;
        PhysLimitProgressReader reader = null;
        int correct = 0, incorrect = 0;
        var sprite = new Sprite();
        World.Load(() =>
        {
            icons = World.Add<IconReader>("Icons", i =>
            {
                i.IconToRead = Go("Read").Add<SpriteRenderer>(r => r.sprite = sprite);
                i.IconToMeasure = Go("Measure").Add<SpriteRenderer>();
                i.CanReset = true;
                i.ResetTime = 0.5f;
            });
            icons.OnCorrect.AddPersistentListener(() => correct++);
            icons.OnIncorrect.AddPersistentListener(() => incorrect++);
            var body = Go("Slider");
            body.Add<Rigidbody>(r => r.useGravity = false);
            body.Add<ConfigurableJoint>(j => j.linearLimit = new SoftJointLimit { limit = 0.5f });
            slider = body.Add<InteractablePhys>(p => { p.m_EnableLimits = true; p.m_Type = InteractablePhys.Type.Linear; p.PrimaryLocalAxis = InteractablePhys.Axis.X; });
            reader = World.Add<PhysLimitProgressReader>("Needle", r => { r.PhysToRead = slider; r.CurrentType = PhysLimitProgressReader.Type.Angular; });
        });
        // A different sprite on the measured icon gives no correct event. Once both icons share
        // the sprite, one correct event fires, and with CanReset and ResetTime 0.5 one incorrect
        // event follows by 0.6 s.
        icons.ReadEvent();
        Assert.Equal(0, correct);
        icons.IconToMeasure.sprite = sprite;
        icons.ReadEvent();
        Assert.Equal(1, correct);
        World.Seconds(0.6f);
        Assert.Equal(1, incorrect);

        // The joint's linear limit is 0.5. With the slider at x = 0.25, the test expects a
        // progress of 0.25 and the angular needle at 90° about z.
        slider.transform.localPosition = new Vector3(0.25f, 0, 0);
        World.Seconds(0.1f);
        Assert.Equal(0.25f, slider.LimitsProgressValue, 3);
        Assert.Equal(90, reader.transform.localEulerAngles.z, 1);
    }
}
