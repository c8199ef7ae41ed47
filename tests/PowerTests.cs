/*
 * Tests of the power puzzle: drawn segments carry power from starts through nodes to finishes,
 * beams are reflected and blocked, and gates, motors, krystals and fuse boxes pass power on.
 * Scenes come from a few builders. PuzzleScene loads the level 1 puzzle asset with a camera and
 * pointer input. Beam wires a start to a beam aimed along +x. Node, Krystal and Wire assemble
 * small networks under one PowerSystem. Segments are switched on either by pointer drawing or by
 * setting isFullyDrawn, and results are read from charges, events and fields after simulated time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Build;

public class PowerTests
{
    /// <summary>The beam effect prefabs, with the particles and sounds they hold.</summary>
    static void BeamEffects()
    {
        foreach (string effect in new[] { "BeamImpactEffect", "BeamBlockImpactEffect", "BeamKrystalImpactEffect" })
            EngineHost.RegisterPrefab("Effects/" + effect, p => { p.Add<ParticleSystem>(); p.Add<GenericSounds>(); });
    }

    /// <summary>A power system with a start wired to a beam that points along x.</summary>
    static PowerBeam Beam(Vector3 position)
    {
        BeamEffects();
        Camera("Camera").transform.position = new Vector3(0, 0, -5);
        var system = Go("Beams").Add<PowerSystem>();
        var start = Go("Start", system.transform).Add<PowerStart>();
        // The beam sits under the same system as the start. LookRotation aims it along +x, and the
        // wire below feeds it from the start.
        var beam = Go("Beam", system.transform, position).Add<PowerBeam>(b => b.m_BeamBlockingLayers = 1);
        Sounds("BeamSound", beam.transform);
        beam.transform.rotation = Quaternion.LookRotation(Vector3.right);
        Go("Wire", system.transform).Add<PowerSegment>(s => { s.m_nodeA = start; s.m_nodeB = beam; });
        return beam;
    }

    /// <summary>The camera and pointer input of the level, looking at the power puzzle of level 1.</summary>
    static PowerSystem PuzzleScene()
    {
        var camera = Camera("Camera");
        camera.transform.position = new Vector3(0, 0.5f, -1.1f);
        // The camera looks at (0,-0.2,0), the same point where the puzzle is placed below.
        camera.transform.LookAt(new Vector3(0, -0.2f, 0));
        Go("EventSystem").Add<EventSystem>();
        Ui<Image>("Pointer", Canvas("Canvas"), Vector2.zero, Vector2.zero).gameObject.Add<ScenePointerHandler>();
        return GameScenes.PowerPuzzle(null, new Vector3(0, -0.2f, 0), Resources.Load<Puzzle>("Puzzles/Level1_Power"));
    }

    [Fact]
    public void DrawingThePathCarriesPowerToTheFinishWhichChargesFiresAndSignals()
    {
        World.Start();
        PowerSystem system = null;
        PowerNodeReader reader = null;
        LaserCompletionReader completion = null;
        int finished = 0, powered = 0, completed = 0;
        World.Load(() =>
        {
            system = PuzzleScene();
            var finish = system.GetComponentInChildren<PowerFinish>();
            finish.m_finishEvent.AddPersistentListener(() => finished++);
            // The reader and the completion reader both watch the one finish, so each event can be
            // counted separately.
            reader = World.Add<PowerNodeReader>("Reader", r => { r.NodesToRead.Add(finish); r.m_canSwitchToHave = true; });
            reader.OnHavePower.AddPersistentListener(() => powered++);
            completion = World.Add<LaserCompletionReader>("Completion", c => c.PowerFinishes.Add(finish));
            completion.OnCompletion.AddPersistentListener(() => completed++);
        });
        // After three frames the system lists the puzzle's 3 nodes, and nothing is powered yet.
        EngineHost.Frame(3);
        Assert.Equal(3, system.m_nodes.Length);
        Assert.Equal(0, powered);

        PlayThrough.DrawPowerPath();
        var path = GameObject.Find("Path").GetComponent<PowerSegment>();
        Assert.True(path.isFullyDrawn);
        // The finish event, the reader's OnHavePower and the completion must each fire exactly
        // once.
        Assert.Equal((1, 1, 1), (finished, powered, completed));
        Assert.Equal(1f, system.GetComponentInChildren<PowerFinish>().m_SignalSource.Value);
        // The solved state is stored under "level-1-power".
        Assert.Equal(1, PlayerPrefs.GetInt("level-1-power"));
        Assert.True(system.m_PowerParticles.GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void ADrawThatLeavesThePathFailsAndCarriesNoPower()
    {
        World.Start();
        PowerSystem system = null;
        World.Load(() => system = PuzzleScene());
        EngineHost.Frame(3);
        var cam = UnityEngine.Camera.main;
        Vector2 from = cam.WorldToScreenPoint(GameObject.Find("Node").transform.position);
        // The away point is (0.1,0.3,0) from Node in world space, off the path. The drag goes
        // there in two steps, is released, and then 3 s pass.
        Vector2 away = cam.WorldToScreenPoint(GameObject.Find("Node").transform.position + new Vector3(0.1f, 0.3f, 0));
        EngineHost.PointerDown(from);
        EngineHost.Frame();
        EngineHost.PointerDrag(Vector2.Lerp(from, away, 0.5f));
        EngineHost.Frame();
        EngineHost.PointerDrag(away);
        EngineHost.PointerUp(away);
        World.Seconds(3);
        Assert.False(GameObject.Find("Path").GetComponent<PowerSegment>().isFullyDrawn);
        Assert.Equal(0, system.GetComponentInChildren<PowerFinish>().m_currentCharge);
    }

    [Fact]
    public void OnlyAManualSegmentDrawnToItsEndCommitsAndAReleaseShortOfItUndrawsIt()
    {
        World.Start();
        PowerCanvas canvas = null;
        World.Load(() => canvas = PuzzleScene().GetComponentInChildren<PowerCanvas>());
        EngineHost.Frame(3);
        var cam = UnityEngine.Camera.main;
        Vector2 node = cam.WorldToScreenPoint(GameObject.Find("Node").transform.position);
        EngineHost.PointerDown(node);
        EngineHost.Frame();
        // Dragging from Node onto Start does not draw Wire: the canvas has no current node and
        // Wire's m_drawToFrac stays 0.
        EngineHost.PointerDrag(cam.WorldToScreenPoint(GameObject.Find("Start").transform.position));
        EngineHost.Frame();
        Assert.Null(canvas.m_node);
        Assert.Equal(0, GameObject.Find("Wire").GetComponent<PowerSegment>().m_drawToFrac);

        // partway is 40% of the screen distance from Node to Finish. Releasing there must reset
        // both of Path's fractions to 0.
        Vector2 partway = Vector2.Lerp(node, cam.WorldToScreenPoint(GameObject.Find("Finish").transform.position), 0.4f);
        EngineHost.PointerUp(node);
        EngineHost.PointerDown(node);
        EngineHost.Frame();
        EngineHost.PointerDrag(Vector2.Lerp(node, partway, 0.5f));
        EngineHost.Frame();
        EngineHost.PointerDrag(partway);
        EngineHost.Frame();
        EngineHost.PointerUp(partway);
        EngineHost.Frame();
        var path = GameObject.Find("Path").GetComponent<PowerSegment>();
        Assert.Equal((0f, 0f, false), (path.m_drawFromFrac, path.m_drawToFrac, path.isFullyDrawn));
    }

    [Fact]
    public void APoweredBeamReflectsOffAReflectorAndChargesTheFinishItHits()
    {
        World.Start();
        PowerBeam beam = null;
        PowerFinish finish = null;
        World.Load(() =>
        {
            beam = Beam(new Vector3(0.5f, 0, 0));
            // The mirror at (2,0,0), turned -45° about Y, is placed so the reflected beam reaches
            // the finish at (2,0,-1.5). Start to mirror is 1.5 and mirror to finish another 1.5,
            // so m_animatedDist > 2 shows that the length counts past the reflection.
            var mirror = Tappable<BeamReflector>("Mirror", null, new Vector3(2, 0, 0), 0.2f);
            mirror.transform.rotation = Quaternion.Euler(0, -45, 0);
            finish = GameScenes.PowerFinish(beam.transform.parent, new Vector3(2, 0, -1.5f));
            finish.gameObject.Add<BoxCollider>(b => b.size = Vector3.one * 0.5f);
        });
        Assert.True(EngineHost.RunUntil(() => finish.Finished, 200));
        Assert.True(beam.m_animatedDist > 2);
        Assert.Equal(finish.gameObject, beam.m_hitObject);
    }

    [Fact]
    public void ABeamBetweenTwoFacingReflectorsEndsAtItsLength()
    {
        World.Start();
        PowerBeam beam = null;
        World.Load(() =>
        {
            // The beam is at the origin, between reflectors at x = ±1. After 6 s its length is
            // capped at m_MaxBeamDist, and both reflectors are recorded as hit.
            beam = Beam(Vector3.zero);
            Tappable<BeamReflector>("Ahead", null, new Vector3(1, 0, 0), 0.2f);
            Tappable<BeamReflector>("Behind", null, new Vector3(-1, 0, 0), 0.2f);
        });
        World.Seconds(6);
        Assert.Equal(beam.m_MaxBeamDist, beam.m_animatedDist);
        Assert.Equal(2, beam.GetComponent<BeamFeedback>().ReflectorHits.Count);
    }

    [Fact]
    public void ABeamStopsAtABlock()
    {
        World.Start();
        PowerBeam beam = null;
        PowerFinish finish = null;
        World.Load(() =>
        {
            beam = Beam(Vector3.zero);
            // The block at x = 1 stands before the finish at x = 2. The finish stays uncharged,
            // the beam records no hit object, and exactly one block hit is recorded.
            Tappable<BeamBlock>("Block", null, new Vector3(1, 0, 0), 0.2f);
            finish = GameScenes.PowerFinish(beam.transform.parent, new Vector3(2, 0, 0));
            finish.gameObject.Add<BoxCollider>(b => b.size = Vector3.one * 0.2f);
        });
        World.Seconds(4);
        Assert.Equal(0, finish.m_currentCharge);
        Assert.Null(beam.m_hitObject);
        Assert.Single(beam.GetComponent<BeamFeedback>().BlockHits);
    }

    /// <summary>
    /// Adds a node of type T at (x, y, 0) under the system.
    /// </summary>
    static T Node<T>(PowerSystem system, string name, float x, float y = 0) where T : PowerNode =>
        Go(name, system.transform, new Vector3(x, y, 0)).Add<T>();

    /// <summary>A krystal with the body its prefab holds: the progress is its second material.</summary>
    static PowerKrystal Krystal(PowerSystem system, float x)
    {
        var krystal = Node<PowerKrystal>(system, "Krystal", x);
        Go("Body", krystal.transform).Add<MeshRenderer>(r => r.sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) });
        return krystal;
    }

    /// <summary>
    /// The segment is named "a-b" and parented with node a. Tests switch manual segments on and off
    /// by setting isFullyDrawn.
    /// </summary>
    static PowerSegment Wire(PowerNode a, PowerNode b, bool manual = false) =>
        Go(a.name + "-" + b.name, a.transform.parent).Add<PowerSegment>(w => { w.m_nodeA = a; w.m_nodeB = b; w.isManual = manual; });

    [Fact]
    public void AGateOpensOnlyWithEnoughLiveInputsAndDrivesAMotor()
    {
        World.Start();
        PowerSegment second = null;
        PowerMotor motor = null;
        World.Load(() =>
        {
            Camera("Camera");
            var system = Go("Power").Add<PowerSystem>();
            // The gate gets two inputs: A through an automatic wire and B through a manual one.
            // Its output wire drives the motor.
            var gate = Node<PowerGate>(system, "Gate", 0);
            Wire(Node<PowerStart>(system, "A", -1), gate);
            second = Wire(Node<PowerStart>(system, "B", -1, 1), gate, true);
            motor = Node<PowerMotor>(system, "Motor", 1);
            Go("Body", motor.transform);
            motor.Target = Go("Door").transform;
            motor.OffState = Go("Closed").transform;
            // The motor moves Door between Closed at y = 0 and Open at y = 2.
            motor.OnState = Go("Open", null, new Vector3(0, 2, 0)).transform;
            gate.OutputSegment = Wire(gate, motor);
        });
        World.Seconds(1);
        Assert.Equal(0, motor.Target.position.y, 3);
        // Drawing B opens the gate, and undrawing it closes the gate again. Each change is seen as
        // the door at 2, then at 0, one second later.
        second.isFullyDrawn = true;
        World.Seconds(1);
        Assert.Equal(2, motor.Target.position.y, 3);
        second.isFullyDrawn = false;
        World.Seconds(1);
        Assert.Equal(0, motor.Target.position.y, 3);
    }

    [Fact]
    public void AKrystalChargesFromItsProducerThenDischargesIntoTheFinish()
    {
        World.Start();
        BeamEffects();
        PowerSegment feed = null;
        PowerKrystal krystal = null;
        PowerFinish finish = null;
        World.Load(() =>
        {
            Camera("Camera");
            var system = Go("Power").Add<PowerSystem>();
            krystal = Krystal(system, 0);
            // The krystal is fed by a manual wire that is already drawn. After 1 s its charge is
            // about 1, and the finish has received nothing while the feed is live.
            feed = Wire(Node<PowerStart>(system, "Start", -1), krystal, true);
            feed.isFullyDrawn = true;
            finish = GameScenes.PowerFinish(system.transform, new Vector3(1, 0, 0));
            Wire(krystal, finish);
        });
        World.Seconds(1);
        Assert.InRange(krystal.m_currentCharge, 0.8f, 1.2f);
        Assert.Equal(0, finish.m_currentCharge);
        Assert.True(EngineHost.RunUntil(() => krystal.m_wasFull, 60));
        // Once the krystal is full, cutting the feed makes it discharge into the finish: after 1 s
        // both charges are about 1, and 1.5 s later the krystal is empty and the finish is done.
        feed.isFullyDrawn = false;
        World.Seconds(1);
        Assert.InRange(krystal.m_currentCharge, 0.5f, 1.5f);
        Assert.InRange(finish.m_currentCharge, 0.5f, 1.5f);
        World.Seconds(1.5f);
        Assert.Equal(0, krystal.m_currentCharge);
        Assert.True(finish.Finished);
    }

    [Fact]
    public void AFinishWithoutChargeAndFinishEffectsStillFinishes()
    {
        World.Start();
        PowerFinish finish = null;
        World.Load(() =>
        {
            Camera("Camera");
            var system = Go("Power").Add<PowerSystem>();
            // The finish is built directly, with only a Progress renderer and no effects. It must
            // still finish and signal 1.
            finish = Go("Finish", system.transform, new Vector3(1, 0, 0)).Add<PowerFinish>();
            Go("Progress", finish.transform).Add<MeshRenderer>();
            Wire(Node<PowerStart>(system, "Start", -1), finish);
        });
        Assert.True(EngineHost.RunUntil(() => finish.Finished, 200));
        Assert.Equal(1f, finish.m_SignalSource.Value);
    }

    [Fact]
    public void AFuseBoxPassesPowerOnlyOnceAFuseSitsInItsSlot()
    {
        World.Start();
        ItemSceneSlot slot = null;
        ItemPuzzle fuse = null;
        PowerFinish finish = null;
        World.Load(() =>
        {
            Camera("Camera");
            var system = Go("Power").Add<PowerSystem>();
            var box = Node<PowerFuseBox>(system, "Box", 0);
            // The slot accepts an item named Fuse. The fuse starts away from the box at (0,5,0).
            slot = Go("Slot", box.transform).Add<ItemSceneSlot>(s => s.RequiredItemName = "Fuse");
            slot.ItemPivot = Go("Pivot", slot.transform).transform;
            Wire(Node<PowerStart>(system, "Start", -1), box);
            finish = GameScenes.PowerFinish(system.transform, new Vector3(1, 0, 0));
            Wire(box, finish);
            fuse = Go("Fuse", null, new Vector3(0, 5, 0)).Add<ItemPuzzle>();
        });
        World.Seconds(1);
        // With no fuse in place, the finish has no charge after 1 s.
        Assert.Equal(0, finish.m_currentCharge);
        Assert.True(slot.CanAttachItem(fuse));
        // Attaching the fuse connects the box and disables the fuse's ItemPuzzle. A second later
        // the finish charge is above 0.5.
        slot.AttachItem(fuse);
        Assert.True(slot.transform.parent.GetComponent<PowerFuseBox>().IsConnected);
        Assert.False(fuse.enabled);
        World.Seconds(1);
        Assert.True(finish.m_currentCharge > 0.5f);
    }

    [Fact]
    public void TheStrongerProducerClaimsTheNodesItReaches()
    {
        World.Start();
        PowerNode middle = null;
        PowerStart start = null;
        World.Load(() =>
        {
            Camera("Camera");
            var system = Go("Power").Add<PowerSystem>();
            BeamEffects();
            var krystal = Krystal(system, 1);
            // The krystal holds charge 2 and never discharges, and both it and the start are wired
            // into middle. After 0.2 s the test expects the start to be middle's highest connected
            // producer.
            krystal.m_currentCharge = 2;
            krystal.NeverDischarge = true;
            middle = Node<PowerNode>(system, "Middle", 0);
            start = Node<PowerStart>(system, "Start", -1);
            Wire(krystal, middle);
            Wire(start, middle);
        });
        World.Seconds(0.2f);
        Assert.Same(start, middle.HighestConnectedProducer);
    }
}
