// Stand-in for the engine's asset loading: Resources (src/Resources copied beside the binaries),
// AssetBundle (a zip of one top folder of Resources), prefabs (a text layout, one line an object),
// ScriptableObjects (JSON through the JsonUtility stand-in) and blank placeholders for art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>A parsed prefab layout: its objects in child order and its Animator events.</summary>
    internal class Layout
    {
        internal class Node { public string path; public List<KeyValuePair<string, string>> components = new List<KeyValuePair<string, string>>(); public bool off; }
        public string name;
        public readonly List<Node> nodes = new List<Node>();
        public readonly List<KeyValuePair<string, AnimatorEvent>> events = new List<KeyValuePair<string, AnimatorEvent>>();

        public static Layout Parse(string name, string text)
        {
            var layout = new Layout { name = name };
            foreach (var raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts[0] == "@")
                {
                    // @ <path> <trigger> <seconds> call|show <target>
                    var e = new AnimatorEvent { trigger = parts[2], seconds = float.Parse(parts[3], CultureInfo.InvariantCulture), call = parts[4] == "call", target = parts[5] };
                    layout.events.Add(new KeyValuePair<string, AnimatorEvent>(parts[1], e));
                    continue;
                }
                var node = new Node { path = parts[0] };
                for (int i = 1; i < parts.Length; i++)
                {
                    if (parts[i] == "off") { node.off = true; continue; }
                    int eq = parts[i].IndexOf('=');
                    node.components.Add(eq < 0 ? new KeyValuePair<string, string>(parts[i], null)
                        : new KeyValuePair<string, string>(parts[i].Substring(0, eq), parts[i].Substring(eq + 1)));
                }
                layout.nodes.Add(node);
            }
            return layout;
        }
    }

    internal static class Prefabs
    {
        static Dictionary<string, Type> componentTypes;

        static Type ComponentType(string name)
        {
            if (componentTypes == null)
            {
                componentTypes = new Dictionary<string, Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                        if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !componentTypes.ContainsKey(t.Name)) componentTypes[t.Name] = t;
                }
            }
            if (!componentTypes.TryGetValue(name, out var type))
            {
                componentTypes = null;
                throw new UnityException("prefab layout names an unknown component: " + name);
            }
            return type;
        }

        /// <summary>Builds a live copy: the tree first, then Awake/OnEnable where active, as instantiation does.</summary>
        public static GameObject Clone(GameObject original, Transform parent)
        {
            GameObject root;
            if (original.layout != null) root = Build(original.layout);
            else root = CopyTree(original);
            root.name = original.name + "(Clone)";
            if (parent != null)
            {
                EngineHost.RemoveRoot(root);
                root.transform.parentTransform = parent;
                parent.children.Add(root.transform);
            }
            if (root.activeInHierarchy) EngineHost.ActivationChanged(root, false);
            return root;
        }

        static GameObject Build(Layout layout)
        {
            var made = new Dictionary<string, GameObject>();
            GameObject root = null;
            foreach (var node in layout.nodes)
            {
                string objName = node.path == "." ? layout.name : node.path.Substring(node.path.LastIndexOf('/') + 1);
                var go = new GameObject(objName, true, false);
                if (node.path == ".") root = go;
                else
                {
                    int slash = node.path.LastIndexOf('/');
                    var p = slash < 0 ? root : made[node.path.Substring(0, slash)];
                    go.transform.parentTransform = p.transform;
                    p.transform.children.Add(go.transform);
                }
                made[node.path] = go;
                go.activeSelfFlag = !node.off;
                foreach (var kv in node.components)
                {
                    var type = ComponentType(kv.Key);
                    Component c = typeof(Transform).IsAssignableFrom(type) ? go.transform : (Component)Activator.CreateInstance(type, true);
                    if (c != go.transform) { c.gameObject = go; go.components.Add(c); if (c is MonoBehaviour mb) EngineHost.Register(mb); }
                    if (kv.Value != null) SetArgument(c, kv.Value);
                }
            }
            foreach (var kv in layout.events)
            {
                var animator = made[kv.Key].GetComponent<Animator>();
                animator.events.Add(kv.Value);
            }
            EngineHost.AddRoot(root);
            return root;
        }

        static void SetArgument(Component c, string arg)
        {
            if (c is UI.Image image) { image.sprite = new Sprite { name = arg }; return; }
            var type = c.GetType();
            var text = type.GetProperty("text");
            if (text != null) { text.SetValue(c, arg.Replace('_', ' ')); return; }
            var id = type.GetField("id");
            if (id != null) id.SetValue(c, arg);
        }

        /// <summary>Copy of a tree that no layout describes: components cloned field by field.</summary>
        static GameObject CopyTree(GameObject original)
        {
            var go = new GameObject(original.name, original.transform is RectTransform, true);
            go.activeSelfFlag = original.activeSelfFlag;
            var t = go.transform;
            // Only position, scale and angles are copied, so the new tree keeps the default tag
            // and, for a RectTransform, the default sizeDelta. Unity copies these from the
            // original.
            t.localPosition = original.transform.localPosition;
            t.localScale = original.transform.localScale;
            t.localEulerAngles = original.transform.localEulerAngles;
            // Components are shallow MemberwiseClone copies, so lists and arrays are shared with
            // the original, and references to objects inside the original tree still point there.
            // Unity's Instantiate copies serialized values and redirects such references to the
            // clone.
            foreach (var c in original.components.Skip(1))
            {
                var copy = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                copy.gameObject = go;
                go.components.Add(copy);
                if (copy is MonoBehaviour mb) EngineHost.Register(mb);
            }
            foreach (var child in original.transform.children)
            {
                var cc = CopyTree(child.gameObject);
                EngineHost.RemoveRoot(cc);
                cc.transform.parentTransform = t;
                t.children.Add(cc.transform);
            }
            return go;
        }
    }

    /// <summary>Where assets are read from: the Resources folder or a bundle's zip entries.</summary>
    internal abstract class AssetSource
    {
        /// <summary>Bytes of the file at a path without extension, with one of the extensions; null when absent.</summary>
        public abstract byte[] Read(string pathWithoutExtension, string extension);
        public abstract IEnumerable<string> List(string folder);

        static readonly Type[] art = { typeof(Sprite), typeof(Texture), typeof(Material), typeof(Shader), typeof(AudioClip), typeof(Mesh), typeof(U2D.SpriteAtlas) };
        static readonly Dictionary<string, Layout> layouts = new Dictionary<string, Layout>();

        /// <summary>The source whose ScriptableObject is being read: the assets its fields name load through it.</summary>
        internal static AssetSource reading;
        internal virtual Object Reference(string path, Type type) => Resources.Load(path, type);

        public Object Load(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                byte[] text = Read(path, ".txt");
                if (text != null)
                {
                    string key = GetHashCode() + ":" + path;
                    if (!layouts.TryGetValue(key, out var layout)) layouts[key] = layout = Layout.Parse(name, Encoding.UTF8.GetString(text));
                    // Each load returns a new GameObject that shares the cached layout, so two
                    // loads of one path compare unequal. Unity returns the same prefab asset every
                    // time.
                    return new GameObject(name, true, false) { layout = layout };
                }
                if (type == typeof(GameObject)) return null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                byte[] json = Read(path, ".json");
                if (json == null) return null;
                var outer = reading;
                reading = this;
                ScriptableObject so;
                // A ScriptableObject is parsed anew on every load, so changes made to one instance
                // are not seen by later loads. Unity hands back the same asset each time.
                try { so = (ScriptableObject)JsonUtility.FromJson(Encoding.UTF8.GetString(json), type); }
                finally { reading = outer; }
                so.name = name;
                return so;
            }
            foreach (var a in art)
            {
                if (!a.IsAssignableFrom(type)) continue;
                // A placeholder is returned for any name, even when no such file exists, where
                // Unity gives null.
                var placeholder = a == typeof(Material) ? new Material(name) : (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
                placeholder.name = name;
                return placeholder;
            }
            return null;
        }
    }

    internal class FolderSource : AssetSource
    {
        readonly string root;
        public FolderSource(string root) { this.root = root; }
        public override byte[] Read(string path, string extension)
        {
            string f = Path.Combine(root, path + extension);
            return File.Exists(f) ? File.ReadAllBytes(f) : null;
        }
        public override IEnumerable<string> List(string folder)
        {
            string dir = Path.Combine(root, folder);
            if (!Directory.Exists(dir)) return Enumerable.Empty<string>();
            return Directory.GetFiles(dir).Select(f => folder.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f)).Distinct();
        }
    }

    public static class Resources
    {
        static AssetSource source;
        internal static AssetSource Source => source ?? (source = new FolderSource(Path.Combine(AppContext.BaseDirectory, "Resources")));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type) => Source.Load(path, type);
        public static T[] LoadAll<T>(string path) where T : Object
            => Source.List(path).Select(p => Load<T>(p)).Where(a => a != null).ToArray();
    }

    public class AssetBundle : Object
    {
        class ZipSource : AssetSource
        {
            public readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
            public override byte[] Read(string path, string extension)
            {
                if (files.TryGetValue(path + extension, out var bytes)) return bytes;
                // A bundle finds its assets by name alone, wherever they sit in it.
                foreach (var kv in files)
                    if (kv.Key.EndsWith("/" + path + extension) || kv.Key == path + extension) return kv.Value;
                return null;
            }
            public override IEnumerable<string> List(string folder) => files.Keys.Select(k => k.Substring(0, k.LastIndexOf('.')));
            // A bundle's asset names others by path: they come from the loaded bundles (its dependencies), not Resources.
            internal override Object Reference(string path, Type type) => loaded.Select(b => b.source.Load(path, type)).FirstOrDefault(o => o != null);
        }
        readonly ZipSource source = new ZipSource();
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();

        /// <summary>The stand-in bundle is a zip; null (with an error) when the file isn't one.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            try
            {
                var bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(path) };
                using (var zip = ZipFile.OpenRead(path))
                    foreach (var e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using (var s = e.Open()) using (var m = new MemoryStream()) { s.CopyTo(m); bundle.source.files[e.FullName] = m.ToArray(); }
                    }
                // Opening the same file again adds a second bundle. Unity refuses a bundle whose
                // files are already loaded and returns null.
                loaded.Add(bundle);
                return bundle;
            }
            catch (Exception e)
            {
                Debug.LogError("Unable to open archive file: " + path + " (" + e.Message + ")");
                return null;
            }
        }
        public T LoadAsset<T>(string name) where T : Object => source.Load(name, typeof(T)) as T;
        public T[] LoadAllAssets<T>() where T : Object => source.List("").Select(p => source.Load(p, typeof(T)) as T).Where(a => a != null).ToArray();
        /// <summary>
        /// Does nothing: the bundle stays in the loaded list and its objects stay usable. Unity
        /// frees the bundle and, with true, the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    /// <summary>Public fields (and [SerializeField] ones) to and from JSON; asset fields hold their name.</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        /// <summary>
        /// Accepts ScriptableObject types and builds a new instance of them, where Unity's FromJson
        /// rejects types derived from UnityEngine.Object.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            using (var doc = JsonDocument.Parse(json))
                return Read(doc.RootElement, type);
        }
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                    WriteObject(w, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var all = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
                all.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly));
            return all;
        }

        static object Read(JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return e.GetString();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt64());
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type))
                return e.ValueKind == JsonValueKind.String && e.GetString().Length > 0 ? (AssetSource.reading ?? Resources.Source).Reference(e.GetString(), type) : null;
            if (type.IsArray)
            {
                var items = e.EnumerateArray().Select(x => Read(x, type.GetElementType())).ToArray();
                var arr = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in e.EnumerateArray()) list.Add(Read(x, type.GetGenericArguments()[0]));
                return list;
            }
            object obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
            foreach (var f in Fields(type))
                if (e.TryGetProperty(f.Name, out var v)) f.SetValue(obj, Read(v, f.FieldType));
            return obj;
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (var f in Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(obj));
            }
            w.WriteEndObject();
        }

        static void Write(Utf8JsonWriter w, object v)
        {
            switch (v)
            {
                case null: w.WriteNullValue(); break;
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case Enum en: w.WriteNumberValue(Convert.ToInt64(en)); break;
                case float f: w.WriteNumberValue(f); break;
                case double d: w.WriteNumberValue(d); break;
                // Unity objects other than ScriptableObjects are written as their name, or as an
                // empty string once destroyed. Unity's JsonUtility writes an instanceID instead.
                case Object o when !(o is ScriptableObject): w.WriteStringValue(o ? o.name : ""); break;
                case IEnumerable list:
                    w.WriteStartArray();
                    foreach (var x in list) Write(w, x);
                    w.WriteEndArray();
                    break;
                default:
                    if (v.GetType().IsPrimitive || v is decimal) w.WriteNumberValue(Convert.ToDecimal(v, CultureInfo.InvariantCulture));
                    else WriteObject(w, v);
                    break;
            }
        }
    }
}

namespace UnityEngine.U2D
{
    /// <summary>Stand-in atlas: every sprite asked of it is a blank placeholder of that name.</summary>
    public class SpriteAtlas : Object
    {
        /// <summary>
        /// Always returns a new blank sprite, even for a name the atlas lacks, where Unity returns
        /// null.
        /// </summary>
        public Sprite GetSprite(string name) => new Sprite { name = name };
    }
}
