// Stand-in for the engine's Resources (UnityEngine): data assets are JSON files under the game's
// Resources folder, each loaded once; art that the game asks for is a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Action<GameObject>> s_prefabs = new Dictionary<string, Action<GameObject>>();
        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static void Reset() => s_cache.Clear();
        internal static IEnumerable<Object> Loaded() => s_cache.Values.ToArray();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (s_cache.TryGetValue(path, out Object cached) && AsType(cached, type) is Object found && type.IsInstanceOfType(found)) return found;
            string file = Path.Combine(Root, path + ".json");
            string name = Path.GetFileName(path);
            Object asset;
            if (File.Exists(file))
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
                JsonElement root = doc.RootElement;
                Type assetType = root.TryGetProperty("$type", out JsonElement t) ? FindType(t.GetString()) : type;
                if (!type.IsAssignableFrom(assetType)) return null;
                asset = (Object)Activator.CreateInstance(assetType, true);
                asset.name = name;
                s_cache[path] = asset;
                Populate(asset, root);
                Engine.FillSerializedFields(asset);
                return asset;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object)) return null;
            if (s_prefabs.TryGetValue(path, out Action<GameObject> build))
            {
                GameObject prefab = EngineHost.Prefab(name);
                s_cache[path] = prefab;
                build(prefab);
                return AsType(prefab, type);
            }
            asset = Placeholder(type, name);
            s_cache[path] = asset;
            return AsType(asset, type);
        }

        /// <summary>A prefab is kept as its GameObject and handed out as the component asked for.</summary>
        static Object AsType(Object asset, Type type) =>
            asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : asset;

        static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);

        /// <summary>A blank stand-in for art: a prefab holding the component asked for, or an empty asset.</summary>
        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(GameObject)) return EngineHost.Prefab(name);
            if (typeof(Component).IsAssignableFrom(type)) return EngineHost.Prefab(name).AddComponent(type).gameObject;
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 44100, 1, 44100, false);
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        static void Populate(object target, JsonElement json)
        {
            foreach (JsonProperty p in json.EnumerateObject())
            {
                // Any instance field named in the JSON is set, public or private, while Unity's
                // serializer fills only public fields and those marked SerializeField.
                FieldInfo f = target.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) f.SetValue(target, Convert(p.Value, f.FieldType));
            }
        }

        static object Convert(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (typeof(Object).IsAssignableFrom(t)) return Load(e.GetString(), t);
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t == typeof(int)) return e.GetInt32();
            if (t == typeof(float)) return e.GetSingle();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt32());
            if (t == typeof(Vector3)) { var a = e.EnumerateArray().Select(x => x.GetSingle()).ToArray(); return new Vector3(a[0], a[1], a[2]); }
            if (t == typeof(Color)) { var a = e.EnumerateArray().Select(x => x.GetSingle()).ToArray(); return new Color(a[0], a[1], a[2], a[3]); }
            if (t.IsArray)
            {
                var items = e.EnumerateArray().Select(x => Convert(x, t.GetElementType())).ToArray();
                var array = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement x in e.EnumerateArray()) list.Add(Convert(x, t.GetGenericArguments()[0]));
                return list;
            }
            object value = Activator.CreateInstance(t, true);
            Populate(value, e);
            Engine.FillSerializedFields(value);
            return value;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindObjects(typeof(T), true).OfType<T>().ToArray();
    }
}
