// Stand-in for the engine's object model (UnityEngine.Object, GameObject, Component, Transform,
// MonoBehaviour, Animator, Time, Input, Screen, Application, Debug and the small component types
// the game touches). Messages, activation and destruction follow the engine's documented order;
// EngineHost (UnityEngine.Engine.cs) runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public int GetInstanceID() => instanceId;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => instanceId;
        public override string ToString() => name;

        public static void Destroy(Object obj) => EngineHost.Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => EngineHost.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original) => Instantiate(original, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static Object Instantiate(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return Prefabs.Clone(go, parent);
            if (original is Component c) return ((GameObject)Prefabs.Clone(c.gameObject, parent)).GetComponent(c.GetType());
            // For other objects the copy is shallow: a cloned Material shares its float table, so
            // SetFloat on the clone also changes the original. Unity makes an independent copy.
            var copy = (Object)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keepOnLoad;
        /// <summary>Set on prefab assets from Resources/bundles: never live, instantiated from the layout.</summary>
        internal Layout layout;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }
        internal GameObject(string name, bool rect, bool live)
        {
            this.name = name;
            var t = rect ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            if (live) EngineHost.AddRoot(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && activeSelfFlag && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy) && layout == null;
        /// <summary>
        /// Any string is accepted, whereas Unity throws for a tag that is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            EngineHost.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            EngineHost.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.components) if (c is T t && !c.destroyed) list.Add(t);
            foreach (var child in go.transform.children) Collect(child.gameObject, includeInactive, list);
        }

        public void SendMessage(string methodName) => EngineHost.SendMessage(this, methodName);

        public static GameObject Find(string name)
        {
            foreach (var go in EngineHost.AllLive())
                if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get { return gameObject != null ? gameObject.name : base.name; } set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Quaternion localRotation { get { return Quaternion.Euler(localEulerAngles); } set { localEulerAngles = value.eulerAngles; } }
        public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }
        public Vector3 eulerAngles
        {
            // Angles are added component by component, while Unity composes the rotations. The two
            // agree only when every turn is about the same single axis.
            get { return parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles; }
            set { localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles; }
        }
        /// <summary>World position as the sum of the local offsets up the tree (scale and rotation of parents are ignored).</summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }
        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            // Nothing stops a transform from being parented to itself or to its own descendant,
            // which Unity refuses.
            if (p == parentTransform) return;
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else EngineHost.RemoveRoot(gameObject);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else EngineHost.AddRoot(gameObject);
            if (worldPositionStays) position = world;
            EngineHost.ActivationChanged(gameObject, was);
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // Roots are not reordered, and GetSiblingIndex gives 0 for any root. Unity orders and
            // counts the scene's root objects.
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition
        {
            // Plain local x and y: the anchors and pivot that Unity measures anchoredPosition from
            // are ignored.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                EngineHost.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => enabledFlag && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutine(routine);
        public void StopAllCoroutines() => EngineHost.StopAllCoroutines(this);
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool finished;
        internal object waitingOn;
        internal float resumeTime;
        internal Coroutine inner;
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
        public virtual float progress => isDone ? 1f : 0f;
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// Only runs the constructor, while Unity's CreateInstance also calls Awake and OnEnable on
        /// the new object.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    // ---- assets: blank placeholders that carry their name ----
    public class Sprite : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Mesh : Object { }
    public class AudioClip : Object { }
    public class Shader : Object
    {
        static readonly HashSet<string> builtIn = new HashSet<string> { "UI/Default", "Sprites/Default", "Standard", "Unlit/Texture" };
        /// <summary>Null for a shader name the engine doesn't have, as in the engine.</summary>
        public static Shader Find(string name) => builtIn.Contains(name) ? new Shader { name = name } : null;
    }
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : "Material"; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var kv in source.floats) floats[kv.Key] = kv.Value; }
        internal Material(string name) { this.name = name; }
        public void SetFloat(string property, float value) { floats[property] = value; }
        public float GetFloat(string property) => floats.TryGetValue(property, out float v) ? v : 0f;
    }

    // ---- small components ----
    public class Camera : Behaviour { public static Camera main => null; }
    public class Rigidbody : Component
    {
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        /// <summary>
        /// Moves at once, whereas Unity's MovePosition moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
    }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, since no clip ever ends here. In Unity it turns false
        /// when a non-looping clip finishes.
        /// </summary>
        public void Play() { isPlaying = clip; if (clip) Console.Error.WriteLine("[sound] " + clip.name + (loop ? " (loop)" : "")); }
        public void PlayOneShot(AudioClip c) { if (c) Console.Error.WriteLine("[sound] " + c.name); }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>
    /// Records what the code asks of the state machine. What a clip did that the code relies on is
    /// given by the prefab layout as events: after a trigger and a delay, call a method on this
    /// object or show one of its children. Children it showed are hidden again when it is disabled,
    /// as the clip's written values are reset.
    /// </summary>
    public class Animator : Behaviour
    {
        internal readonly List<AnimatorEvent> events = new List<AnimatorEvent>();
        internal readonly List<KeyValuePair<float, AnimatorEvent>> pending = new List<KeyValuePair<float, AnimatorEvent>>();
        internal readonly List<GameObject> shown = new List<GameObject>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public float speed = 1f;
        public string lastTrigger { get; private set; }

        public void SetTrigger(string name)
        {
            lastTrigger = name;
            foreach (var e in events)
                if (e.trigger == name) pending.Add(new KeyValuePair<float, AnimatorEvent>(Time.time + e.seconds / (speed <= 0 ? 1 : speed), e));
            if (pending.Count > 0) EngineHost.TrackAnimator(this);
        }
        /// <summary>
        /// Has no effect: events already scheduled by SetTrigger still fire. Unity's ResetTrigger
        /// clears a trigger that has not yet been consumed.
        /// </summary>
        public void ResetTrigger(string name) { }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        /// <summary>
        /// The value is discarded, while Unity stores it for the state machine.
        /// </summary>
        public void SetFloat(string name, float value) { }
    }
    internal class AnimatorEvent
    {
        public string trigger;
        public float seconds;
        public bool call;
        public string target;
    }

    // ---- attributes the scripts carry ----
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { public string fileName; public string menuName; public int order; }

    // ---- statics ----
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        /// <summary>Simulated seconds since start, not scaled by timeScale.</summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        internal static bool held, down, up;
        internal static Vector3 position;
        /// <summary>
        /// Only the left button, 0, is simulated; every other button always reads false.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static Vector3 mousePosition => position;
        public static int touchCount => 0;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed portrait size whatever the window, where Unity reports the real screen or window
        /// size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        static string persistent;
        /// <summary>The save folder: UNITY_PERSISTENT_DATA_PATH, else ./save under the working folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    persistent = Path.GetFullPath(string.IsNullOrEmpty(p) ? "save" : p);
                    Directory.CreateDirectory(persistent);
                }
                return persistent;
            }
        }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string dataPath => AppContext.BaseDirectory;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;
        public static void Quit() { EngineHost.quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine("[log] " + message);
        public static void LogWarning(object message) => Console.Error.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.Error.WriteLine("[error] " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("[exception] " + e);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen point relative to the rect's world position, the screen centre being the UI origin.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.position;
            // The cam argument and the rect's scale, rotation and pivot are ignored, and the
            // result is always true. Unity uses the camera for non-overlay canvases and returns
            // false when the point misses the rect's plane. Example: screen point (540, 960) on a
            // rect at world (0, 0) gives (0, 0).
            localPoint = new Vector2(screenPoint.x - Screen.width / 2f - p.x, screenPoint.y - Screen.height / 2f - p.y);
            return true;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
