// Stand-in for the engine's services (UnityEngine): Time, Input, Application, Debug, PlayerPrefs,
// Random, the yield instructions and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_time, s_fixedTime, s_delta, s_unscaledTime, s_unscaledDelta;
        internal static int s_frame;
        internal static bool s_inFixedStep;
        /// <summary>Inside FixedUpdate these are the fixed step's time and length, as the engine gives them.</summary>
        public static float time => s_inFixedStep ? s_fixedTime : s_time;
        public static float deltaTime => s_inFixedStep ? fixedDeltaTime : s_delta;
        public static float unscaledTime => s_unscaledTime;
        public static float fixedTime => s_fixedTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => s_frame;
        internal static void Advance(float dt)
        {
            s_frame++;
            s_unscaledDelta = dt; s_unscaledTime += dt;
            s_delta = dt * timeScale; s_time += s_delta;
        }
        internal static void Reset() { s_time = s_fixedTime = s_delta = s_unscaledTime = s_unscaledDelta = 0; s_frame = 0; timeScale = 1; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304, LeftControl = 306, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        internal static Touch[] s_touches = new Touch[0];
        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; internal set; }
        public static bool GetKey(KeyCode k) => s_held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => s_down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => s_up.Contains(k);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        public static bool anyKey => s_held.Count > 0;
        public static int touchCount => s_touches.Length;
        public static Touch[] touches => s_touches.ToArray();
        public static Touch GetTouch(int index) => s_touches[index];
        internal static void SetKey(KeyCode k, bool down)
        {
            if (down && s_held.Add(k)) s_down.Add(k);
            else if (!down && s_held.Remove(k)) s_up.Add(k);
        }
        internal static void EndFrame() { s_down.Clear(); s_up.Clear(); mouseScrollDelta = Vector2.zero; }
        internal static void Reset() { s_held.Clear(); EndFrame(); s_touches = new Touch[0]; mousePosition = Vector3.zero; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Always true in this stub; Unity gives false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// Always false here, while Unity gives true when the code runs inside the editor.
        /// </summary>
        public static bool isEditor => false;
        /// <summary>
        /// A fixed string here; Unity returns the version set in the project's Player Settings.
        /// </summary>
        public static string version => "1.0";
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "game-data");
        internal static bool s_quit;
        public static void Quit()
        {
            foreach (MonoBehaviour mb in Engine.s_behaviours.ToArray()) if (mb.m_live) Engine.Send(mb, "OnApplicationQuit");
            s_quit = true;
        }
        /// <summary>
        /// Only logs the URL; Unity hands it to the platform to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        internal static void Log(string message, string stack, LogType type)
        {
            logMessageReceived?.Invoke(message, stack, type);
            logMessageReceivedThreaded?.Invoke(message, stack, type);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Fixed at true; Unity gives true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => true;
        /// <summary>
        /// The context argument is ignored here; in Unity it lets the editor's console select that
        /// object.
        /// </summary>
        static void Write(LogType type, object message, Object context = null)
        {
            string text = message?.ToString() ?? "Null";
            if (EngineHost.LogToConsole)
                Console.WriteLine(type == LogType.Log ? text : $"{type}: {text}");
            EngineHost.Log.Add((type, text));
            Application.Log(text, Environment.StackTrace, type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        public static void LogException(Exception e, Object context) => Write(LogType.Exception, e);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// DrawLine and Break do nothing here; Unity draws the line in the Scene view and pauses
        /// the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0, bool depthTest = true) { }
        public static void Break() { }
    }

    /// <summary>Kept in a file under Application.persistentDataPath, so a save survives a restart.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string s_loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null || s_loadedFrom != FilePath)
                {
                    s_loadedFrom = FilePath;
                    s_values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return s_values;
            }
        }
        internal static void Reload() => s_values = null;
        /// <summary>
        /// Each set rewrites the whole file at once; Unity keeps changes in memory and writes them
        /// on Save or on quit.
        /// </summary>
        static void Set(string key, string value) { Values[key] = value; Save(); }
        static string Get(string key, char type) => Values.TryGetValue(key, out string v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;
        public static void SetInt(string key, int value) => Set(key, "i" + value);
        public static void SetFloat(string key, float value) => Set(key, "f" + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, 'f') is string s ? float.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>The engine's xorshift128 generator, seedable.</summary>
    public static class Random
    {
        [Serializable]
        public struct State { internal uint s0, s1, s2, s3; }
        static State s_state = Seed(Environment.TickCount);
        public static State state { get => s_state; set => s_state = value; }
        static State Seed(int seed)
        {
            var s = new State { s0 = (uint)seed };
            s.s1 = s.s0 * 1812433253u + 1; s.s2 = s.s1 * 1812433253u + 1; s.s3 = s.s2 * 1812433253u + 1;
            return s;
        }
        public static void InitState(int seed) => s_state = Seed(seed);
        static uint Next()
        {
            uint t = s_state.s0 ^ (s_state.s0 << 11);
            s_state.s0 = s_state.s1; s_state.s1 = s_state.s2; s_state.s2 = s_state.s3;
            return s_state.s3 = s_state.s3 ^ (s_state.s3 >> 19) ^ t ^ (t >> 8);
        }
        public static float value => (Next() & 0x7FFFFF) / 8388607f;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max <= min ? min : min + (int)(Next() % (uint)(max - min));
        public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1); return v; } }
        /// <summary>
        /// Built from three random Euler angles; Unity's Random.rotation returns a uniformly
        /// distributed rotation.
        /// </summary>
        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => m_predicate();
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => !m_predicate();
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_until;
        public WaitForSecondsRealtime(float time) { m_until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < m_until;
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal string m_methodName;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal int m_frame;
        internal float m_until;
        internal bool m_done, m_yieldedAtEnd;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBase : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    /// <summary>
    /// These attribute constructors discard their arguments; Unity's versions keep them in public
    /// fields, such as RangeAttribute.min and max, for the inspector.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height = 8) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute(int lines = 3) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public sealed class ContextMenuItemAttribute : PropertyAttribute { public ContextMenuItemAttribute(string name, string function) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) => Debug.Assert(condition, message ?? "Assertion failed");
    }
}
