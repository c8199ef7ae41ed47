// Stand-in for the engine's scene management (UnityEngine.SceneManagement). A scene is code the host
// registers by name that creates the scene's objects; loads complete on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps straight from 0 to 1 when the operation completes, whereas Unity reports
        /// intermediate values as a load advances.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData m_data;
        internal Scene(SceneData data) { m_data = data; }
        public string name => m_data?.name;
        /// <summary>
        /// The path is always built from the name under one fixed folder, whereas Unity gives the
        /// scene asset's real project path.
        /// </summary>
        public string path => m_data == null ? null : "Assets/Scenes/" + m_data.name + ".unity";
        public int buildIndex => m_data?.buildIndex ?? -1;
        public bool isLoaded => m_data != null && m_data.isLoaded;
        public int handle => m_data?.handle ?? 0;
        public bool IsValid() => m_data != null;
        public GameObject[] GetRootGameObjects() => m_data?.roots.Where(g => !g.m_destroyed).ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.m_data == b.m_data;
        public static bool operator !=(Scene a, Scene b) => a.m_data != b.m_data;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        static readonly List<string> s_buildOrder = new List<string>();
        static readonly List<(string name, LoadSceneMode mode, SceneData unload, AsyncOperation op)> s_pending = new List<(string, LoadSceneMode, SceneData, AsyncOperation)>();
        internal static readonly List<SceneData> s_loaded = new List<SceneData>();
        internal static SceneData s_active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount => s_loaded.Count;
        public static Scene GetActiveScene() => new Scene(s_active);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            s_active = scene.m_data;
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(s_loaded[index]);
        public static Scene GetSceneByName(string name) => new Scene(s_loaded.FirstOrDefault(s => s.name == name));

        internal static void Register(string name, Action build)
        {
            if (!s_buildOrder.Contains(name)) s_buildOrder.Add(name);
            s_builders[name] = build;
        }

        internal static void Reset()
        {
            s_loaded.Clear(); s_pending.Clear(); s_active = null;
            sceneLoaded = null; sceneUnloaded = null;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        /// <summary>
        /// An index outside the build list throws here from the list lookup, whereas Unity logs an
        /// error and loads nothing.
        /// </summary>
        public static void LoadScene(int index) => LoadScene(s_buildOrder[index], LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode, null);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unity refuses to unload the last loaded scene, but this stub queues it anyway; once
            // processed, no scene is loaded and the active scene becomes invalid.
            if (!scene.isLoaded) { Debug.LogError("Scene to unload is invalid"); return null; }
            return Queue(null, LoadSceneMode.Additive, scene.m_data);
        }

        static AsyncOperation Queue(string name, LoadSceneMode mode, SceneData unload)
        {
            if (name != null && !s_builders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            s_pending.Add((name, mode, unload, op));
            return op;
        }

        /// <summary>Runs at the start of each frame: what was asked for in the frame before happens now.</summary>
        internal static void ProcessPending()
        {
            var pending = s_pending.ToArray();
            s_pending.Clear();
            foreach (var (name, mode, unload, op) in pending)
            {
                if (!op.allowSceneActivation) { s_pending.Add((name, mode, unload, op)); continue; }
                if (unload != null) Unload(unload);
                else Load(name, mode);
                op.Complete();
            }
        }

        static void Unload(SceneData scene)
        {
            if (!scene.isLoaded) return;
            foreach (GameObject go in scene.roots.ToArray()) Engine.DestroyNow(go);
            scene.isLoaded = false;
            s_loaded.Remove(scene);
            if (s_active == scene) s_active = s_loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(scene));
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData s in s_loaded.ToArray()) Unload(s);
            var scene = new SceneData { name = name, buildIndex = s_buildOrder.IndexOf(name), isLoaded = true };
            s_loaded.Add(scene);
            if (mode == LoadSceneMode.Single || s_active == null) s_active = scene;
            SceneData previous = Engine.s_building;
            Engine.s_building = scene;
            Engine.s_loadDepth++;
            try { s_builders[name](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Engine.s_loadDepth--; Engine.s_building = previous; }
            foreach (GameObject go in scene.roots.ToArray()) Engine.Activate(go);
            sceneLoaded?.Invoke(new Scene(scene), mode);
            if (mode == LoadSceneMode.Single)
                foreach (MonoBehaviour mb in Engine.s_behaviours.ToArray())
                    if (mb.m_live) Engine.Send(mb, "OnLevelWasLoaded", scene.buildIndex);
        }
    }
}
