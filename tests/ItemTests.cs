/*
 * Covers items from pickup to use and saving. The first test plays into the level, picks up the
 * fuse in the second room, puts it away and uses it on the fuse box, checking the inventory slot,
 * the inspector and the saved value at each step. The second test seeds the save as picked but
 * unused. It checks that the fuse is restored into the inventory and that the use button depends
 * on whether the zoomed view's slot is already filled. The third test builds collectables by hand
 * and follows them from tap to save, out of the scene and back through the bag.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Build;

public class ItemTests
{
    /// <summary>
    /// Collectable assets are loaded from Resources under Items/.
    /// </summary>
    static ItemCollectable Collectable(string name) => Resources.Load<ItemCollectable>("Items/" + name);

    [Fact]
    public void APickedItemIsInspectedUsedOnItsSlotAndSavedPickedThenUsed()
    {
        PlayThrough.Launch(World.Start());
        PlayThrough.StartLevel();
        var inventory = PlayThrough.Find<InventoryPuzzle>();
        PlayThrough.TakePortal("ToRoom2", "Room2");
        var fuse = GameObject.Find("Fuse").GetComponent<ItemPuzzle>();
        // A first tap picks the fuse into slot 0 and opens it in the inspector, parented to the
        // inspect pivot at its default angles. The save key becomes 1, and with no item slot in
        // view no use button exists.
        PlayThrough.TapObject("Fuse");
        Assert.Same(fuse, inventory.m_Slots[0].item);
        Assert.Same(fuse, inventory.Inspector.ItemInspected);
        Assert.Same(inventory.Inspector.InspectPivot, fuse.transform.parent);
        Assert.Equal(Quaternion.Euler(fuse.DefaultInspectAngles), fuse.transform.localRotation);
        Assert.Equal(1, PlayerPrefs.GetInt("level-1-fuse"));
        Assert.False(GameObject.Find("UseItem"));
        var icon = inventory.m_Slots[0].icon.transform.GetChild(0).gameObject;
        Assert.False(icon.activeSelf);

        // Tapping the inspected fuse again puts it away. The inspector clears, the fuse object
        // hides and the slot icon's child shows, while no second slot is filled.
        PlayThrough.TapObject("Fuse");
        Assert.Null(inventory.m_Slots[1].item);
        Assert.Null(inventory.Inspector.ItemInspected);
        Assert.True(icon.activeSelf && !fuse.gameObject.activeSelf);

        PlayThrough.TakePortal("ToRoom1", "Room1");
        PlayThrough.TapObject("FuseBoxZoom");
        PlayThrough.TapButton("Slot0");
        // Using the item on the fuse box moves it onto the slot's pivot and empties inventory slot
        // 0. The saved value rises from 1 to 2, and the slot's own key is set to 1.
        PlayThrough.TapButton("UseItem");
        var slot = PlayThrough.Find<ItemSceneSlot>();
        Assert.Same(fuse, slot.AttachedItem);
        Assert.Same(slot.ItemPivot, fuse.transform.parent);
        Assert.Null(inventory.m_Slots[0].item);
        Assert.Null(inventory.Inspector.ItemInspected);
        Assert.Equal(2, PlayerPrefs.GetInt("level-1-fuse"));
        Assert.Equal(1, PlayerPrefs.GetInt("level-1-fuse-slot"));
    }

    [Fact]
    public void APickedButUnusedItemComesBackIntoTheInventory()
    {
        string save = World.Start();
        // Seeding level-1-fuse with 1 before launch stands for an item that was picked but never
        // used.
        PlayerPrefs.SetInt("level-1-fuse", 1);
        PlayThrough.Launch(save);
        PlayThrough.StartLevel();
        var inventory = PlayThrough.Find<InventoryPuzzle>();
        Assert.Equal("Fuse", inventory.m_Slots[0].item.name);
        Assert.False(inventory.m_Slots[0].item.gameObject.activeSelf);
        Assert.True(inventory.m_Slots[0].icon.transform.GetChild(0).gameObject.activeSelf);
        // The restored item is hidden and its icon shown, and the slot icon's animator receives
        // the Enlarge trigger.
        Assert.Contains("Enlarge", inventory.m_Slots[0].icon.GetComponent<Animator>().triggered);

        inventory.TapItemSlot(0);
        Assert.True(inventory.m_Slots[0].item.gameObject.activeSelf);

        var frames = PlayThrough.Find<ContentFrameManager>();
        var full = Tappable<Zoom>("FullZoom", frames.m_curRoom.transform, new Vector3(-0.3f, 0.35f, 0.3f), 0.2f);
        full.ContentFrame = Frame("FullFrame", full.transform, new Vector3(0, 0, -0.3f));
        // This second zoom's slot already holds the fuse. The use button is therefore expected at
        // the fuse box zoom but not in this one.
        Go("TakenSlot", full.transform).Add<ItemSceneSlot>(s => { s.RequiredItemName = "Fuse"; s.AttachedItem = inventory.m_Slots[0].item; });
        frames.ZoomInto(GameObject.Find("FuseBoxZoom").GetComponent<Zoom>());
        EngineHost.Frame();
        Assert.True(GameObject.Find("UseItem"));
        frames.ZoomInto(full);
        EngineHost.Frame();
        Assert.False(GameObject.Find("UseItem"));
        // Stopping inspection with false hides the item again.
        inventory.Inspector.StopInspect(false);
        Assert.False(inventory.m_Slots[0].item.gameObject.activeSelf);
    }

    [Fact]
    public void PickedCollectablesAreSavedLeaveTheSceneAndShowFromTheBag()
    {
        World.Start();
        ItemDataKrystal krystal = null;
        ItemRelic relic = null;
        InventoryBag bag = null;
        RelicController relics = null;
        PhotoCreator photos = null;
        World.Load(() =>
        {
            World.PointerScene();
            GameScenes.Saver();
            bag = World.Add<InventoryBag>("Bag", b => b.ItemPivot = Go("BagPivot").transform);
            relics = World.Add<RelicController>("Relics", r =>
            {
                r.VoiceOverAudio = Sounds("VoiceOver", r.transform);
                var text = Ui<Text>("Subtitles", Canvas("Canvas"), new Vector2(0, -300), new Vector2(600, 60));
                r.Subtitles = text.gameObject.Add<TextFade>(t => t.FadeText = text);
            });
            photos = World.Add<PhotoCreator>("Photos");
            var room = UnityEngine.Object.FindObjectOfType<Room>().transform;
            krystal = GameScenes.DataKrystal(Go("Krystal", room, new Vector3(-0.3f, 0, 0)));
            krystal.ItemCollectableReference = Collectable("Level1_Krystal");
            relic = Tappable<ItemRelic>("Relic", room, new Vector3(0.3f, 0, 0), 0.15f);
            relic.ItemCollectableReference = Collectable("Level1_Relic");
        });
        World.Enter();
        World.Tap(krystal.transform.position);
        World.Tap(relic.transform.position);
        // Each tapped collectable saves its key as 1, and the relic asset is marked as picked.
        Assert.Equal(1, PlayerPrefs.GetInt("level-1-krystal"));
        Assert.Equal(1, PlayerPrefs.GetInt("level-1-relic"));
        Assert.True(Collectable("Level1_Relic").Picked);
        World.Seconds(1.1f);
        string note = Collectable("Level1_Krystal").NoteText, early = krystal.Text.text;
        // After 1.1 s the krystal's note is only partly typed out, as a prefix of the full text.
        // Four more frames add exactly four characters.
        Assert.True(early.Length > 0 && early.Length < note.Length && note.StartsWith(early));
        EngineHost.Frame(4);
        Assert.Equal(note.Substring(0, early.Length + 4), krystal.Text.text);

        var room1 = krystal.transform.parent.gameObject;
        // Turning the room off and on again is expected to keep picked collectables hidden.
        room1.SetActive(false);
        room1.SetActive(true);
        Assert.False(krystal.gameObject.activeSelf || relic.gameObject.activeSelf);

        bag.OpenBagItem(Collectable("Level1_Krystal"));
        var shown = bag.ItemPivot.GetComponentInChildren<ItemDataKrystal>();
        // Opening the krystal from the bag shows a copy flagged FromBagInventory under the bag
        // pivot. The copy is fully typed out after 4 s.
        Assert.True(shown.FromBagInventory && shown.gameObject.activeInHierarchy);
        World.Seconds(4);
        Assert.Equal(Collectable("Level1_Krystal").NoteText, shown.Text.text);

        bag.OpenBagItem(Collectable("Level1_Relic"));
        EngineHost.Frame();
        // A destroyed UnityEngine.Object compares as false, so this checks that opening the relic
        // removed the shown krystal copy.
        Assert.False(shown);
        World.Seconds(0.5f);
        // The relic plays its voice-over clip and puts its note text into the subtitles.
        Assert.Contains("Level1_Relic", relics.VoiceOverAudio.GetComponentsInChildren<AudioSource>()[0].clip.name);
        Assert.Equal(Collectable("Level1_Relic").NoteText, relics.Subtitles.FadeText.text);

        photos.TakePhoto();
        string file = Path.Combine(Application.persistentDataPath, "Photos", "Level1_Photo.png");
        // TakePhoto writes Level1_Photo.png under the Photos folder of the persistent data path.
        // The bag shows it with a 512-pixel-wide texture and destroys it on close.
        Assert.True(File.Exists(file));
        bag.OpenBagItem(Collectable("Level1_Photo"));
        var photo = bag.ItemPivot.GetComponentInChildren<ItemPhoto>();
        Assert.Equal(512, photo.m_renderer.material.GetTexture("_MainTex").width);
        bag.CloseBagItem();
        EngineHost.Frame();
        Assert.False(photo);
    }
}
