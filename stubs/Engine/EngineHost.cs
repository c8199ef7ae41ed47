// The host side of the engine stand-in: what the engine does for a scene file and a device.
// It registers scenes, advances frames by a fixed step, feeds key and pointer input and sets the
// data folder. It is not part of the engine's API.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static bool LogToConsole = true;
        public static readonly List<(LogType type, string message)> Log = new List<(LogType, string)>();
        public static float FrameTime = 1f / 30f;
        internal static readonly List<GameObject> s_prefabs = new List<GameObject>();

        /// <summary>A fresh start of the game process: no scenes, objects, loaded assets, time or input;
        /// PlayerPrefs are read again from the data folder, so a save survives.</summary>
        public static void Reset(string persistentDataPath = null)
        {
            Engine.Reset();
            Physics.Reset();
            s_prefabs.Clear();
            Resources.Reset();
            Time.Reset();
            AudioListener.volume = 1f;
            Shader.s_globals.Clear();
            LightmapSettings.lightProbes = null;
            Input.Reset();
            EventSystems.EventSystem.Reset();
            Log.Clear();
            Application.s_quit = false;
            Application.platform = RuntimePlatform.LinuxPlayer;
            if (persistentDataPath != null) Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Reload();
            Purchasing.Store.AnswerPaid(false);
            XR.ARFoundation.ARDevice.Disconnect();
        }

        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);
        /// <summary>A prefab asset at a Resources path, made by build on its first load.</summary>
        public static void RegisterPrefab(string path, Action<GameObject> build) => Resources.s_prefabs[path] = build;
        public static RuntimePlatform Platform { get => Application.platform; set => Application.platform = value; }
        public static bool QuitRequested => Application.s_quit;

        public static void Frame(int count = 1)
        {
            for (int i = 0; i < count; i++) Engine.Frame(FrameTime);
        }

        /// <summary>Runs frames until done() holds or the game quits; false when maxFrames ran out first.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done() || Application.s_quit) return done();
                Engine.Frame(FrameTime);
            }
            return done();
        }

        /// <summary>A prefab: an object in no scene, never awake, for Instantiate to clone.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.m_scene?.roots.Remove(go);
            go.m_scene = null;
            s_prefabs.Add(go);
            return go;
        }

        /// <summary>A press, drag and release at a screen position, fed to the handler under it.</summary>
        public static void PointerDown(Vector2 position, int pointerId = 0) => EventSystems.EventSystem.Down(pointerId, position);
        public static void PointerDrag(Vector2 position, int pointerId = 0) => EventSystems.EventSystem.Drag(pointerId, position);
        public static void PointerUp(Vector2 position, int pointerId = 0) => EventSystems.EventSystem.Up(pointerId, position);
        /// <summary>The immediate-mode GUI button with this label counts as pressed in the next frame.</summary>
        public static void GUIButton(string label) => GUI.s_pressed = label;

        public static void Key(KeyCode key, bool down) => Input.SetKey(key, down);
        public static void Touches(params Touch[] touches) => Input.s_touches = touches;
        public static void Mouse(Vector2 position, int button, bool down)
        {
            Input.mousePosition = position;
            Input.SetKey(KeyCode.Mouse0 + button, down);
        }
    }
}
