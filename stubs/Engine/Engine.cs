// Stand-in for the engine's player loop (UnityEngine): lifecycle messages, coroutines, destruction,
// cloning and the serializer's defaults. Internal; the host drives it through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal class SceneData
    {
        static int s_nextHandle;
        public readonly int handle = ++s_nextHandle;
        public string name;
        public int buildIndex;
        public bool isLoaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    internal static class Engine
    {
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> s_toDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static SceneData s_building;
        internal static int s_loadDepth;
        internal static bool s_inEndOfFrame;
        internal static readonly SceneData s_dontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };

        internal static SceneData SceneForNewObjects => s_building ?? SceneManager.s_active;

        internal static void Reset()
        {
            foreach (SceneData s in SceneManager.s_loaded.Append(s_dontDestroy).ToList())
                foreach (GameObject go in s.roots.ToList()) DestroyNow(go);
            s_behaviours.Clear(); s_coroutines.Clear(); s_toDestroy.Clear(); Video.VideoPlayer.s_playing.Clear();
            SceneManager.Reset();
            s_building = null; s_loadDepth = 0;
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return s_methods[(type, name)] = m;
        }

        internal static bool Send(MonoBehaviour mb, string name, object arg = null, bool onlyActive = false)
        {
            if (mb.m_destroyed || (onlyActive && !mb.gameObject.activeInHierarchy)) return false;
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine) StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.m_awoken || mb.m_destroyed) return;
            mb.m_awoken = true;
            Send(mb, "Awake");
        }

        static void Enable(MonoBehaviour mb)
        {
            if (mb.m_live || mb.m_destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) return;
            mb.m_live = true;
            Send(mb, "OnEnable");
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_live) return;
            mb.m_live = false;
            Send(mb, "OnDisable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                s_behaviours.Add(mb);
                if (s_loadDepth == 0 && c.gameObject.activeInHierarchy) { Awake(mb); Enable(mb); }
            }
            else if (s_loadDepth == 0 && c.gameObject.activeInHierarchy) (c as IEngineComponent)?.OnActivated();
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb) { Awake(mb); Enable(mb); }
                else (c as IEngineComponent)?.OnActivated();
            }
            foreach (Transform child in go.transform.m_children.ToArray()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && mb.m_live)
                {
                    Disable(mb);
                    StopCoroutines(mb, x => true);
                }
                else (c as IEngineComponent)?.OnDeactivated();
            foreach (Transform child in go.transform.m_children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (s_loadDepth > 0) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.m_awoken && s_loadDepth == 0)
            {
                if (mb.enabled) Enable(mb); else Disable(mb);
            }
        }

        internal static void SetSceneRecursive(GameObject go, SceneData scene)
        {
            go.m_scene = scene;
            foreach (Transform c in go.transform.m_children) SetSceneRecursive(c.gameObject, scene);
        }

        // ---- frames ----
        static IEnumerable<MonoBehaviour> Running() => s_behaviours.ToArray().Where(b => b.m_live && b.m_started && !b.m_destroyed);

        internal static void Frame(float dt)
        {
            Time.Advance(dt);
            SceneManager.ProcessPending();
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (mb.m_live && !mb.m_started && !mb.m_destroyed) { mb.m_started = true; Send(mb, "Start"); }
            while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-5f)
            {
                Time.s_fixedTime += Time.fixedDeltaTime;
                Time.s_inFixedStep = true;
                foreach (MonoBehaviour mb in Running()) if (mb.m_live) Send(mb, "FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.s_inFixedStep = false;
            }
            foreach (MonoBehaviour mb in Running()) if (mb.m_live) Send(mb, "Update");
            foreach (Video.VideoPlayer vp in Video.VideoPlayer.s_playing.ToArray()) vp.Tick();
            RunCoroutines(false);
            foreach (MonoBehaviour mb in Running()) if (mb.m_live) Send(mb, "LateUpdate");
            // OnGUI runs once per frame here; Unity can call it several times a frame, once for
            // each GUI event such as layout, repaint and input.
            foreach (MonoBehaviour mb in Running()) if (mb.m_live) Send(mb, "OnGUI");
            GUI.s_pressed = null;
            s_inEndOfFrame = true;
            RunCoroutines(true);
            s_inEndOfFrame = false;
            // Scheduled destructions run only after the end-of-frame coroutines; Unity destroys
            // such objects before rendering, so its WaitForEndOfFrame code no longer sees them.
            foreach (var (obj, time) in s_toDestroy.ToArray())
                if (time <= Time.time) { s_toDestroy.Remove((obj, time)); if (!Object.IsNull(obj)) DestroyNow(obj); }
            Input.EndFrame();
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                if (co.m_stack.Count == 0) { co.m_done = true; break; }
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_done = true; break; }
                if (co.m_done) break;
                if (!moved) { co.m_stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested) { co.m_stack.Push(nested); continue; }
                co.m_wait = cur;
                co.m_frame = Time.frameCount;
                co.m_yieldedAtEnd = s_inEndOfFrame;
                if (cur is WaitForSeconds w) co.m_until = Time.time + w.m_Seconds;
                return;
            }
            s_coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.m_wait)
            {
                case WaitForEndOfFrame _: return endOfFrame && (co.m_frame < Time.frameCount || !co.m_yieldedAtEnd);
                case WaitForSeconds _: return !endOfFrame && Time.time >= co.m_until - 1e-5f && co.m_frame < Time.frameCount;
                case Coroutine other: return other.m_done;
                case AsyncOperation op: return op.isDone;
                // A WaitForFixedUpdate falls to this case, so it resumes after the next Update;
                // Unity resumes it after the next fixed step's FixedUpdate and physics.
                default: return !endOfFrame && co.m_frame < Time.frameCount;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co.m_done && Ready(co, endOfFrame)) Advance(co);
            s_coroutines.RemoveAll(c => c.m_done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (co.m_owner == (object)owner && !co.m_done && which(co)) { co.m_done = true; s_coroutines.Remove(co); }
        }

        internal static bool HasCoroutine(MonoBehaviour owner, string methodName) =>
            s_coroutines.Any(c => c.m_owner == (object)owner && !c.m_done && c.m_methodName == methodName);

        internal static IEnumerator Delayed(MonoBehaviour mb, string methodName, float time, float repeat)
        {
            yield return new WaitForSeconds(time);
            do
            {
                Send(mb, methodName);
                if (repeat >= 0) yield return new WaitForSeconds(repeat);
            } while (repeat >= 0);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t) => s_toDestroy.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    if (go.m_destroyed) return;
                    if (go.activeInHierarchy) Deactivate(go);
                    DestroyTree(go);
                    Transform p = go.transform.m_parent;
                    if (p != null) p.m_children.Remove(go.transform);
                    else go.m_scene?.roots.Remove(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    if (c.m_destroyed) return;
                    DestroyComponent(c);
                    c.gameObject.m_components.Remove(c);
                    break;
                default:
                    obj.m_destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.m_components.ToArray()) DestroyComponent(c);
            go.m_destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                StopCoroutines(mb, x => true);
                if (mb.m_awoken) Send(mb, "OnDestroy");
                s_behaviours.Remove(mb);
            }
            else (c as IEngineComponent)?.OnDeactivated();
            c.m_destroyed = true;
        }

        internal static void DontDestroy(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go == null || go.transform.m_parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects."); return; }
            go.m_scene?.roots.Remove(go);
            SetSceneRecursive(go, s_dontDestroy);
            s_dontDestroy.roots.Add(go);
        }

        // ---- finding ----
        internal static IEnumerable<GameObject> AllGameObjects(bool prefabsToo = false)
        {
            // The scene loaded last is searched first.
            var scenes = SceneManager.s_loaded.AsEnumerable().Reverse().Append(s_dontDestroy);
            var roots = scenes.SelectMany(s => s.roots);
            if (prefabsToo) roots = roots.Concat(EngineHost.s_prefabs.Where(p => !p.m_destroyed));
            return roots.ToArray().SelectMany(Tree);
        }

        static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.m_children.ToArray().SelectMany(c => Tree(c.gameObject)));

        internal static IEnumerable<Object> FindObjects(Type type, bool all)
        {
            var gos = AllGameObjects(all).Where(g => all || g.activeInHierarchy);
            if (type == typeof(GameObject)) return gos;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return Resources.Loaded().Where(type.IsInstanceOfType);
            return gos.SelectMany(g => g.m_components).Where(c => !c.m_destroyed && type.IsInstanceOfType(c));
        }

        // ---- the serializer ----
        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (stub ? all && !f.IsInitOnly : IsSerialized(f)) yield return f;
            }
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t);

        static bool IsCollection(Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        /// <summary>Gives null serialized fields the serializer's empty values; nested collections
        /// are not serialized and stay null.</summary>
        internal static void FillSerializedFields(object obj, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(obj.GetType(), false))
            {
                if (f.GetValue(obj) != null) continue;
                Type t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (IsCollection(t)) { if (!IsCollection(ElementType(t))) v = t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t); }
                else if (typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) v = Activator.CreateInstance(t);
                else if (IsSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    v = Activator.CreateInstance(t);
                    FillSerializedFields(v, depth + 1);
                }
                if (v != null) f.SetValue(obj, v);
            }
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return v;
                case UnityEventBase e: return e.Clone();
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                    return na;
            }
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) list.Add(CloneValue(x, map, depth));
                return list;
            }
            if (IsSerializableClass(t) && depth < 8)
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(v, copy, map, depth + 1, true);
                return copy;
            }
            return v;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth, bool all)
        {
            foreach (FieldInfo f in Fields(src.GetType(), all))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
        }

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            s_loadDepth++;
            GameObject root;
            try
            {
                root = CloneTree(src, map, pairs);
                foreach (var (s, d) in pairs) CopyFields(s, d, map, 0, true);
                root.name = src.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
                if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
            }
            finally { s_loadDepth--; }
            if (s_loadDepth == 0) Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            dst.m_activeSelf = src.m_activeSelf;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_go = dst;
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                dst.m_components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
                ComponentAdded(copy);
            }
            foreach (Transform child in src.transform.m_children)
            {
                GameObject cc = CloneTree(child.gameObject, map, pairs);
                cc.m_scene?.roots.Remove(cc);
                cc.transform.m_parent = dst.transform;
                dst.transform.m_children.Add(cc.transform);
            }
            return dst;
        }
    }

    /// <summary>Engine components that react to their object becoming active or inactive.</summary>
    internal interface IEngineComponent
    {
        void OnActivated();
        void OnDeactivated();
    }
}
