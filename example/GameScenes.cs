/*
 * Builds each scene of the game in code and hands EngineHost a builder for every scene name and
 * prefab path. Splash holds a fade and the splash loader. MainMenu adds the saver, the music, the
 * level buttons, the comic and the scene loader. MainScene adds the game camera, content frames,
 * pointer, inventory, finish panels and level state manager. Level1Rooms adds two linked rooms,
 * the power puzzle, the fuse box zoom and the collectables. Components are wired to each other and
 * to assets loaded from Resources, mostly inside Add's setter, so the references exist before the
 * next line uses them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

/// <summary>
/// What the scene files hold: the splash, the menu, the level's main scene and the rooms of the
/// first level, each made of the game's own components with their fields set.
/// </summary>
public static class GameScenes
{
    /// <summary>
    /// Must run before any of these scenes loads; PlayThrough.Launch calls it just before loading
    /// Splash.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("Splash", Splash);
        EngineHost.RegisterScene("MainMenu", MainMenu);
        EngineHost.RegisterScene("MainScene", MainScene);
        EngineHost.RegisterScene("Level1_Rooms", Level1Rooms);
        // The krystal prefab and the krystal placed in Level1Rooms share DataKrystal, so both get
        // the same collider, note and animator.
        EngineHost.RegisterPrefab("Prefabs/DataKrystal", prefab => DataKrystal(prefab));
        EngineHost.RegisterPrefab("Prefabs/Relic", prefab => prefab.Add<ItemRelic>());
        // The renderer is added inside the setter, so m_renderer is a MeshRenderer on the prefab
        // itself.
        EngineHost.RegisterPrefab("Prefabs/Photo", prefab => prefab.Add<ItemPhoto>(p => p.m_renderer = prefab.Add<MeshRenderer>()));
        EngineHost.RegisterPrefab("Prefabs/FuseConnector", prefab =>
        {
            prefab.Add<BoxCollider>();
            prefab.Add<ItemPuzzle>();
        });
        EngineHost.RegisterPrefab("Effects/SolderEffectNew", prefab =>
        {
            prefab.Add<ParticleSystem>();
            prefab.Add<LineRenderer>();
        });
        EngineHost.RegisterPrefab("Prefabs/PowerParticles", prefab =>
        {
            prefab.Add<ParticleSystem>();
            prefab.Add<PowerParticles>();
        });
    }

    static void Splash()
    {
        RoomLoadFade fade = Fade(Canvas("Canvas"));
        Go("SplashLoad").Add<SplashLoad>(s => s.Fade = fade);
        Camera("Camera");
    }

    static void MainMenu()
    {
        Saver();
        var music = Go("GlobalMusic").Add<GlobalMusic>();
        music.MenuMusic = Sounds("MenuMusic", music.transform);
        music.MenuMusic.AddClip(Clip("Menu"), true);
        music.MenuMusic.PlayOnAwake = true;
        music.ComicMusic = Sounds("ComicMusic", music.transform, "Comic");
        music.ComicMusic.AudioToStopOnPlay = new List<GenericSounds> { music.MenuMusic };
        Go("EventSystem").Add<EventSystem>();
        // Kept so the comic can be given this camera as its GameCamera.
        Camera menuCamera = Camera("MenuCamera");

        Transform canvas = Canvas("Canvas");
        var load = Go("SceneLoad").Add<SimpleSceneLoad>();
        var level1 = Resources.Load<Level>("Levels/Level1");
        var level2 = Resources.Load<Level>("Levels/Level2");
        // Level2 passes level1 as the level it unlocks after; Level1 passes null. At x -200 and
        // 200 the buttons sit left and right of the canvas centre.
        LevelButton(canvas, "Level1", new Vector2(-200, 0), level1, null, load);
        LevelButton(canvas, "Level2", new Vector2(200, 0), level2, level1, load);
        load.ComicControl = Comic(menuCamera, level1);
        RoomLoadFade fade = Fade(canvas);
        fade.InstantClear();
        load.LoadFade = fade;
        // One fade object is shared by the scene loader and the comic.
        load.ComicControl.ComicFade = fade;
    }

    /// <summary>The game saver with the game's data.</summary>
    public static GameSaver Saver() => Go("GameSaver").Add<GameSaver>(s =>
    {
        s.Collectables = Resources.Load<CollectableData>("Items/CollectableData");
        s.PuzzlesCollectables = Resources.Load<PuzzleCollection>("Items/PuzzleCollection");
    });

    static LevelEnabler LevelButton(Transform canvas, string name, Vector2 position, Level level, Level after, SimpleSceneLoad load)
    {
        LevelEnabler enabler = null;
        // The lambda captures enabler while it is still null; it reads the variable only on click,
        // after the next statement has assigned it, so a click reaches TryStartLoad on the new
        // enabler.
        Button button = Button(name, canvas, position, new Vector2(300, 200), () => enabler.TryStartLoad());
        enabler = button.gameObject.Add<LevelEnabler>(e =>
        {
            e.LevelToLoad = level;
            e.UnlocksAfterLevel = after;
            e.SceneLoad = load;
            e.LevelButton = button;
            e.Anim = Go("Lock", button.transform).Add<Animator>();
            e.BuyButtonAnim = Go("Buy", button.transform).Add<Animator>();
        });
        return enabler;
    }

    static ComicStripController Comic(Camera gameCamera, Level level)
    {
        var comic = Go("Comic").Add<ComicStripController>();
        comic.GameCamera = gameCamera;
        comic.ComicCameraPivot = Go("ComicPivot", comic.transform).transform;
        // main is false, so Camera.main stays the menu camera.
        comic.ComicCamera = Camera("ComicCamera", comic.ComicCameraPivot, false);
        comic.VoiceOverAudio = Sounds("VoiceOver", comic.transform);
        // Sorting order 10 draws above the menu canvas at order 0. Reparenting with
        // SetParent(false) keeps the canvas's local values under the comic.
        Transform ui = Canvas("ComicUI", 10);
        ui.SetParent(comic.transform, false);
        var subtitles = Ui<Text>("Subtitles", ui, new Vector2(0, -300), new Vector2(1000, 80));
        comic.SubtitleText = subtitles.gameObject.Add<TextFade>(t => t.FadeText = subtitles);
        // A zero size stretches the button over the whole comic UI, so a tap anywhere hits it. It
        // gets no listener here; PrepareSkip is added on the next line.
        var skip = Button("Skip", ui, Vector2.zero, Vector2.zero, null).gameObject.Add<ClickToContinue>();
        skip.GetComponent<Button>().onClick.AddPersistentListener(skip.PrepareSkip);
        skip.SkipText = Ui<Text>("SkipText", ui, new Vector2(500, -300), new Vector2(200, 50));
        // Finishing the skip completes the comic.
        skip.OnSkip.AddPersistentListener(comic.CompletedComic);
        var strip = Go("Strip", comic.transform);
        // Ties level 1 to this strip. Panel1 sits at the strip origin and pans right; Panel2 sits
        // 2 units along x and pans left, each with its own voice-over clip and subtitle.
        comic.ComicCollection.Add(new ComicStripController.ComicStripSelector
        {
            LevelConnection = level,
            ComicObject = strip,
            Comic = new List<ComicStripController.ComicStripSettings>
            {
                new ComicStripController.ComicStripSettings { ImageTransform = Go("Panel1", strip.transform).transform, Panning = Vector3.right, VoiceOver = Clip("Comic1"), Subtitles = "Nova finds the workshop dark." },
                new ComicStripController.ComicStripSettings { ImageTransform = Go("Panel2", strip.transform, new Vector3(2, 0, 0)).transform, Panning = Vector3.left, VoiceOver = Clip("Comic2"), Subtitles = "Something hums below." },
            },
        });
        // The strip starts hidden.
        strip.SetActive(false);
        return comic;
    }

    static void MainScene()
    {
        // This camera carries the MainCamera tag, so PlayThrough's screen positions are taken from
        // it.
        Camera camera = Camera("GameCamera");
        // Both pivots are children of the camera and move with the view. The inspect pivot sits
        // right, down and forward of it; the bag pivot sits 0.6 straight ahead.
        var inspectPivot = Go("InspectPivot", camera.transform, new Vector3(0.25f, -0.15f, 0.5f)).transform;
        var bagPivot = Go("BagPivot", camera.transform, new Vector3(0, 0, 0.6f)).transform;
        Go("EventSystem").Add<EventSystem>();

        var frames = Go("ContentFrameManager").Add<ContentFrameManager>();
        // The target frame is made at the scene root, not under a room.
        frames.TargetFrame = Frame("TargetFrame", null);
        var navigator = Go("LevelNavigator").Add<LevelNavigator>(n => n.m_contentFrameManager = frames);

        Transform canvas = Canvas("Canvas");
        // A zero-size image covers the whole canvas under the pointer handler.
        var pointer = Ui<Image>("Pointer", canvas, Vector2.zero, Vector2.zero).gameObject.Add<ScenePointerHandler>();
        pointer.ContentFrameManager = frames;
        pointer.OrbitParams.ContentFrame = frames.TargetFrame;
        pointer.OrbitParams.CameraLookObject = frames.TargetFrame;
        // Frames and pointer hold references to each other.
        frames.ScenePointerHandler = pointer;

        var inspect = Go("InventoryInspect").Add<InventoryInspect>(i => i.InspectPivot = inspectPivot);
        var inventory = Go("InventoryPuzzle").Add<InventoryPuzzle>();
        inventory.ContentCamera = camera;
        inventory.ContentFrame = frames;
        inventory.Inspector = inspect;
        // Two slots along the bottom at y -280: x is -560 + 140 × i, so -560, then -420.
        for (int i = 0; i < 2; i++)
        {
            var slot = Button("Slot" + i, canvas, new Vector2(-560 + 140 * i, -280), new Vector2(120, 120), null);
            slot.gameObject.Add<Animator>();
            // The Icon child stretches over its slot and starts inactive.
            Ui<Image>("Icon", slot.transform, Vector2.zero, Vector2.zero).gameObject.SetActive(false);
            // The slot's icon is the slot button's own Image, not the Icon child.
            inventory.m_Slots.Add(new InventoryPuzzle.Slot { icon = slot.GetComponent<Image>() });
        }
        inventory.UseItemButton = Button("UseItem", canvas, new Vector2(560, -280), new Vector2(160, 120), inventory.UseItemInScene);
        Button("ZoomOut", canvas, new Vector2(560, 280), new Vector2(120, 120), frames.ZoomOutToRoomView);
        Go("InventoryBag").Add<InventoryBag>(b => b.ItemPivot = bagPivot);

        // The finish panels are children of this object and start hidden. GameObject.Find only
        // finds active objects, so PlayThrough's wait for "LevelFinished" ends once that panel is
        // shown.
        var finish = Go("UIFinish", canvas).Add<UIFinish>();
        finish.LevelFinishPanel = Panel("LevelFinished", finish.transform);
        finish.LevelFinishSurveyPanel = Panel("LevelFinishedSurvey", finish.transform);
        finish.GameFinishPanel = Panel("GameFinished", finish.transform);

        var music = Go("GlobalMusic").Add<GlobalMusic>(m => m.GameplayMusic = Sounds("GameplayMusic", m.transform, "Gameplay"));
        var fade = Fade(canvas);
        Go("LevelStateManager").Add<LevelStateManager>(l =>
        {
            // Gameplay music is started when the level state manager's load finishes.
            l.LoadFinished.AddPersistentListener(music.PlayGameplayMusic);
            l.Fade = fade;
            l.m_ContentFrameManager = frames;
            l.m_navigator = navigator;
        });
    }

    static GameObject Panel(string name, Transform parent)
    {
        var panel = Ui<Image>(name, parent, Vector2.zero, Vector2.zero).gameObject;
        panel.SetActive(false);
        return panel;
    }

    /// <summary>Two rooms joined by portals. The first holds the power puzzle, the fuse box zoom
    /// and the finish portal; the second the fuse and a data krystal.</summary>
    static void Level1Rooms()
    {
        // Index 0 of each collection is used here and index 1 of LevelPuzzles below, so a
        // collection with too few entries throws.
        Level level = Resources.Load<Level>("Levels/Level1");
        var data = Resources.Load<CollectableData>("Items/CollectableData").CollectableLevels[0];
        var puzzles = Resources.Load<PuzzleCollection>("Items/PuzzleCollection").AllPuzzles[0];

        // Both rooms sit at the origin; only Room1 is the start room.
        Room room1 = Room("Room1", Vector3.zero, true);
        Room room2 = Room("Room2", Vector3.zero, false);
        Portal to2 = PortalTo("ToRoom2", room1, new Vector3(0.5f, 0.2f, 0), room2);
        Portal to1 = PortalTo("ToRoom1", room2, new Vector3(-0.5f, 0.2f, 0), room1);
        // The two portals point at each other, so either one can lead back.
        to2.ConnectedPortal = to1;
        to1.ConnectedPortal = to2;
        // The finish portal has no destination room. It is set to finish the level loaded above.
        var finish = Tappable<Portal>("FinishPortal", room1.transform, new Vector3(-0.5f, 0.2f, 0), 0.2f);
        finish.FinishPortal = true;
        finish.LevelToFinish = level;

        // The power puzzle uses puzzle 0 and the fuse slot uses puzzle 1.
        PowerPuzzle(room1.transform, new Vector3(0, -0.2f, 0), puzzles.LevelPuzzles[0]);

        var zoom = Tappable<Zoom>("FuseBoxZoom", room1.transform, new Vector3(0, 0.35f, 0.3f), 0.2f);
        // The zoom sits at local z 0.3 and its frame at -0.3 inside it, which puts the frame at z
        // 0 in room space.
        zoom.ContentFrame = Frame("ZoomFrame", zoom.transform, new Vector3(0, 0, -0.3f));
        var slot = Go("FuseSlot", zoom.transform).Add<ItemSceneSlot>();
        slot.PuzzleAssetReference = puzzles.LevelPuzzles[1];
        slot.RequiredItemName = "Fuse";
        slot.ItemPivot = Go("Pivot", slot.transform).transform;
        // Prefabs/FuseConnector is a path that Register gives a builder for.
        slot.InstantiationFuseOnSolvedSave = Resources.Load<GameObject>("Prefabs/FuseConnector");

        Fuse(Go("Fuse", room2.transform, new Vector3(-0.2f, -0.2f, 0)));
        // The krystal is given the first data krystal entry of the level's collectable data.
        DataKrystal(Go("Krystal", room2.transform, new Vector3(0.2f, -0.2f, 0))).ItemCollectableReference = data.DataKrystals[0];

        Go("FakeMainScene").Add<FakeMainScene>();
    }

    static Room Room(string name, Vector3 position, bool start)
    {
        var room = Go(name, null, position).Add<Room>(r => r.StartRoom = start);
        // Each room gets its own content frame as a child.
        room.ContentFrame = Frame("ContentFrame", room.transform);
        return room;
    }

    static Portal PortalTo(string name, Room from, Vector3 position, Room to)
    {
        var portal = Tappable<Portal>(name, from.transform, position, 0.2f);
        portal.DestinationRoom = to.gameObject;
        // Nova is a child of the portal and has an Animator.
        portal.Nova = Go("Nova", portal.transform);
        portal.Nova.Add<Animator>();
        return portal;
    }

    static ItemPuzzle Fuse(GameObject go)
    {
        go.name = "Fuse";
        // The 0.15 box is the tap target.
        go.Add<BoxCollider>(b => b.size = Vector3.one * 0.15f);
        var fuse = go.Add<ItemPuzzle>();
        fuse.ItemCollectableReference = Resources.Load<ItemCollectable>("Items/Level1_Fuse");
        fuse.PlaceSound = Sounds("PlaceSound", go.transform, "Place");
        return fuse;
    }

    public static ItemDataKrystal DataKrystal(GameObject go)
    {
        go.Add<BoxCollider>(b => b.size = Vector3.one * 0.15f);
        var krystal = go.Add<ItemDataKrystal>();
        krystal.Text = Go("Note", go.transform).Add<TextMeshPro>();
        Go("NoteAnimator", go.transform).Add<Animator>();
        return krystal;
    }

    /// <summary>A power finish with the parts its prefab holds: progress mesh, sounds and effects.</summary>
    public static PowerFinish PowerFinish(Transform parent, Vector3 position)
    {
        // The progress mesh, sounds and effects are made as children before PowerFinish is added,
        // so they already exist when its Awake runs.
        var end = Go("Finish", parent, position);
        Go("Progress", end.transform).Add<MeshRenderer>();
        Sounds("ChargeAudio", end.transform);
        Sounds("FinishAudio", end.transform);
        Go("ChargeEffect", end.transform).Add<ParticleSystem>(p => p.main.playOnAwake = false);
        Go("FinishEffect", end.transform).Add<ParticleSystem>(p => p.main.playOnAwake = false);
        return end.Add<PowerFinish>();
    }

    /// <summary>A powered start wired to a node; the path from the node to the finish is drawn
    /// by the player on the canvas. The finished power solves the puzzle.</summary>
    public static PowerSystem PowerPuzzle(Transform parent, Vector3 position, Puzzle puzzle)
    {
        var system = Go("PowerPuzzle", parent, position).Add<PowerSystem>();
        system.Prefab_PowerParticles = Resources.Load<GameObject>("Prefabs/PowerParticles");
        // Start sits at x -0.3, the node at 0 and the finish at 0.3 inside the puzzle.
        var start = Go("Start", system.transform, new Vector3(-0.3f, 0, 0)).Add<PowerStart>();
        var node = Go("Node", system.transform).Add<PowerNode>();
        var finish = PowerFinish(system.transform, new Vector3(0.3f, 0, 0));
        var end = finish.gameObject;
        // Wire is a fixed segment from start to node. Path, from node to finish, is marked manual;
        // PlayThrough draws it by dragging from Node to Finish.
        Go("Wire", system.transform).Add<PowerSegment>(s => { s.m_nodeA = start; s.m_nodeB = node; });
        Go("Path", system.transform).Add<PowerSegment>(s => { s.m_nodeA = node; s.m_nodeB = finish; s.isManual = true; });
        // The 1 by 0.4 box spans x -0.5 to 0.5, 0.05 behind the parts. It covers the line from
        // start to finish, so a drag between them stays over it.
        Go("Canvas", system.transform, new Vector3(0, 0, 0.05f)).Add<BoxCollider>(b => b.size = new Vector3(1, 0.4f, 0.02f)).gameObject.Add<PowerCanvas>();
        Go("PowerLock", system.transform).Add<SignalCombo2>(c =>
        {
            c.PuzzleAssetReference = puzzle;
            // The puzzle's single source is the finish object; PlayThrough waits on this
            // component's IsSolved.
            c.m_sources.Add(new SignalCombo2.Source { Provider = end });
        });
        return system;
    }
}
