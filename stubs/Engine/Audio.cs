// Stand-in for the engine's audio, animation and video (UnityEngine, UnityEngine.Video): sources play
// for their clip's length at their pitch, the animator keeps its parameters, the video player plays for
// its clip's length and raises loopPointReached. Nothing is heard or seen.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioReverbPreset { Off, Generic, PaddedCell, Room, Bathroom, Livingroom, Stoneroom, Auditorium, Concerthall, Cave, Arena, Hangar, CarpetedHallway, Hallway, StoneCorridor, Alley, Forest }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioReverbFilter : Behaviour
    {
        public AudioReverbPreset reverbPreset { get; set; }
    }

    public class AudioSource : Behaviour, IEngineComponent
    {
        float m_playedUntil = -1f;
        float m_startTime;
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public bool mute;
        public float volume = 1f;
        public float pitch = 1f;
        public float panStereo;
        public float spatialBlend;
        public float dopplerLevel = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public int priority = 128;
        /// <summary>Every clip started on this source, in order, for a listener to read.</summary>
        public readonly List<AudioClip> played = new List<AudioClip>();

        float Length(AudioClip c) => c == null ? 0 : c.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
        public bool isPlaying => enabled && gameObject.activeInHierarchy && clip != null && (loop ? m_playedUntil >= 0 : Time.time < m_playedUntil);
        public float time
        {
            get => isPlaying && clip != null ? (Time.time - m_startTime) * pitch % clip.length : 0f;
            set => m_startTime = Time.time - value / Mathf.Max(pitch, 0.01f);
        }
        public void Play()
        {
            if (clip == null) return;
            m_startTime = Time.time;
            m_playedUntil = Time.time + Length(clip);
            played.Add(clip);
        }
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        /// <summary>
        /// Here volumeScale is ignored and the clip is only recorded, with no effect on isPlaying
        /// or time, whereas Unity plays the clip scaled by volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) played.Add(c); }
        public void Stop() => m_playedUntil = -1f;
        /// <summary>
        /// Pause works like Stop here and the position is lost, whereas Unity keeps the position so
        /// that playback can resume.
        /// </summary>
        public void Pause() => m_playedUntil = -1f;
        void IEngineComponent.OnActivated() { if (playOnAwake && clip != null && enabled) Play(); }
        void IEngineComponent.OnDeactivated() => Stop();
    }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        /// <summary>The triggers set, in order, for a reader to check.</summary>
        public readonly List<string> triggered = new List<string>();
        public float speed = 1f;
        public void SetTrigger(string name) { m_parameters[name] = true; triggered.Add(name); }
        public void SetBool(string name, bool value) => m_parameters[name] = value;
        public bool GetBool(string name) => m_parameters.TryGetValue(name, out object v) && v is bool b && b;
        /// <summary>
        /// Any name is stored here, whereas Unity stores nothing and warns when the controller has
        /// no parameter of that name.
        /// </summary>
        public void SetFloat(string name, float value) => m_parameters[name] = value;
        public float GetFloat(string name) => m_parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        /// <summary>
        /// Both Play overloads only record the state name in triggered and change no state, whereas
        /// Unity switches the animator to that state.
        /// </summary>
        public void Play(string stateName) => triggered.Add(stateName);
        public void Play(string stateName, int layer, float normalizedTime) => triggered.Add(stateName);
    }

    [System.Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        public int length => keys.Length;
        /// <summary>Adds a key in time order; none is added where one already stands at that time.</summary>
        public int AddKey(float time, float value)
        {
            if (keys.Any(k => k.time == time)) return -1;
            var list = keys.ToList();
            int index = list.Count(k => k.time < time);
            list.Insert(index, new Keyframe(time, value));
            keys = list.ToArray();
            return index;
        }
        /// <summary>
        /// This interpolates in straight lines between keys, whereas Unity follows each key's
        /// tangents, so only curves built by Linear give the same values.
        /// </summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color c, float t) { color = c; time = t; } }
    public struct GradientAlphaKey { public float alpha; public float time; public GradientAlphaKey(float a, float t) { alpha = a; time = t; } }

    [System.Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a) { colorKeys = c; alphaKeys = a; }
        public Color Evaluate(float t)
        {
            Color c = Pick(colorKeys.Select(k => (k.time, k.color)).ToArray(), t);
            float a = Pick(alphaKeys.Select(k => (k.time, new Color(k.alpha, 0, 0))).ToArray(), t).r;
            return new Color(c.r, c.g, c.b, a);
        }
        static Color Pick((float time, Color value)[] keys, float t)
        {
            if (keys.Length == 0) return Color.white;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time) return Color.Lerp(keys[i - 1].value, keys[i].value, (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }
}

namespace UnityEngine.Video
{
    using System.Collections.Generic;
    public class VideoClip : Object
    {
        public double length { get; set; } = 1.0;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public VideoClip clip;
        public bool isLooping;
        public bool playOnAwake = true;
        double m_endTime = -1;
        internal static readonly List<VideoPlayer> s_playing = new List<VideoPlayer>();
        public bool isPlaying => m_endTime >= 0;
        public void Play()
        {
            m_endTime = Time.time + (clip?.length ?? 0);
            if (!s_playing.Contains(this)) s_playing.Add(this);
        }
        public void Stop() => m_endTime = -1;
        /// <summary>
        /// Pause works like Stop here and the position is lost, whereas Unity's VideoPlayer keeps
        /// the position so that Play resumes from it.
        /// </summary>
        public void Pause() => m_endTime = -1;
        internal void Tick()
        {
            if (m_endTime < 0 || Time.time < m_endTime || !gameObject.activeInHierarchy) return;
            m_endTime = isLooping ? Time.time + (clip?.length ?? 0) : -1;
            loopPointReached?.Invoke(this);
        }
    }
}
