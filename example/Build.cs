/*
 * Creates scene objects in code. Go makes a named object under an optional parent at a local
 * position. Add attaches a component and runs an optional setter on it. The other helpers combine
 * these two into cameras, canvases, UI rectangles, buttons, fades, frames and tappable colliders.
 * Ui is the base that Button and Fade build on.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Small helpers that make objects the way a scene file holds them.</summary>
public static class Build
{
    public static GameObject Go(string name, Transform parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        // With worldPositionStays false the object keeps its local values, so the position set
        // next is relative to the parent; with no parent it is a world position.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    public static T Add<T>(this GameObject go, Action<T> set = null) where T : Component
    {
        var c = go.AddComponent<T>();
        // AddComponent runs Awake and OnEnable at once on an active object, so fields set here are
        // seen from Start onward, not in Awake.
        set?.Invoke(c);
        return c;
    }

    /// <summary>
    /// Clip("Menu") loads Resources/Audio/Menu; a missing clip gives null.
    /// </summary>
    public static AudioClip Clip(string name) => Resources.Load<AudioClip>("Audio/" + name);

    public static GenericSounds Sounds(string name, Transform parent, string clip = null)
    {
        var sounds = Go(name, parent).Add<GenericSounds>();
        if (clip != null) sounds.AddClip(Clip(clip));
        return sounds;
    }

    public static Camera Camera(string name, Transform parent = null, bool main = true)
    {
        var go = Go(name, parent);
        // Only a tagged camera is returned by Camera.main, so a second camera passed main false
        // leaves Camera.main on the first.
        if (main) go.tag = "MainCamera";
        return go.Add<Camera>();
    }

    public static Transform Canvas(string name, int sortingOrder = 0)
    {
        var go = Go(name);
        // The canvas is created at the root; callers reparent it where needed.
        go.Add<Canvas>(c => c.sortingOrder = sortingOrder);
        return go.transform;
    }

    /// <summary>A UI rectangle; a zero size stretches over its parent.</summary>
    public static T Ui<T>(string name, Transform parent, Vector2 position, Vector2 size) where T : Graphic
    {
        var go = Go(name, parent);
        var rt = go.AddComponent<RectTransform>();
        // Anchors 0 to 1 with a zero sizeDelta fill the parent, and position is ignored; Fade and
        // Panel use this to cover the whole canvas.
        if (size == Vector2.zero) { rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.sizeDelta = Vector2.zero; }
        else { rt.anchoredPosition = position; rt.sizeDelta = size; }
        return go.Add<T>();
    }

    public static Button Button(string name, Transform parent, Vector2 position, Vector2 size, UnityAction onClick)
    {
        var button = Ui<Image>(name, parent, position, size).gameObject.Add<Button>();
        // A null onClick leaves the button without a listener so the caller can wire it itself.
        if (onClick != null) button.onClick.AddPersistentListener(onClick);
        return button;
    }

    public static RoomLoadFade Fade(Transform canvas)
    {
        var image = Ui<Image>("Fade", canvas, Vector2.zero, Vector2.zero);
        image.color = Color.black;
        return image.gameObject.Add<RoomLoadFade>(f => f.ImageToFade = image);
    }

    /// <summary>A frame that marks where the view goes; its mesh is never drawn.</summary>
    public static GameObject Frame(string name, Transform parent, Vector3 position = default)
    {
        var frame = Go(name, parent, position);
        frame.Add<MeshFilter>();
        frame.Add<MeshRenderer>();
        return frame;
    }

    public static T Tappable<T>(string name, Transform parent, Vector3 position, float size) where T : Component
    {
        var go = Go(name, parent, position);
        // A size of 0.2 gives a 0.2 by 0.2 by 0.2 box that taps can hit.
        go.Add<BoxCollider>(b => b.size = Vector3.one * size);
        return go.Add<T>();
    }
}
