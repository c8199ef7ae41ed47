/*
 * Asset describing one collectable item, holding its identity, owning level, note text, pickup and
 * use state, and the media shown for it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ItemCollectable", menuName = "KrystalQuest/ItemAsset")]
public class ItemCollectable : ScriptableObject
{
    public string ID;
    public Level LevelConnectedTo;
    [TextAreaAttribute]
    public string NoteText;
    public bool Picked;
    public bool Used;
    public Sprite Thumbnail;
    public GameObject ObjectReference;
    public AudioClip VoiceOver;
}
