// Stand-in for the engine's player loop, scene loading and screen: a frame loop with simulated
// time (30 frames a second), messages sent by reflection, coroutines, deferred destruction, a text
// renderer and pointer input driven by the host program (the player or a test).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Step moves one frame through pending downloads, the simulated clock, a deferred scene load,
    /// Start and Update, coroutines, tweens, animator events, end-of-frame coroutines and due
    /// destructions, in that order. Unlike Unity, it never sends FixedUpdate or LateUpdate to
    /// behaviours.
    /// </summary>
    public static class EngineHost
    {
        public const int FramesPerSecond = 30;
        /// <summary>Scene name -> what builds its objects (scenes themselves are not written).</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static bool quitRequested;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly HashSet<Behaviour> awoken = new HashSet<Behaviour>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Animator> animators = new List<Animator>();
        static readonly List<KeyValuePair<float, Object>> doomed = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Func<bool>> pendingIo = new List<Func<bool>>();
        static string pendingScene;

        // ---------------- tree ----------------
        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        public static IReadOnlyList<GameObject> Roots => roots;
        internal static IEnumerable<GameObject> AllLive()
        {
            var stack = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i].transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        // ---------------- messages ----------------
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            methods[key] = m;
            return m;
        }
        internal static void Send(Component c, string message)
        {
            var m = FindMethod(c.GetType(), message);
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
        internal static void SendMessage(GameObject go, string method)
        {
            bool any = false;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || FindMethod(c.GetType(), method) == null) continue;
                any = true;
                Send(c, method);
            }
            if (!any) Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }
        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Behaviour b && c.gameObject.activeInHierarchy) Wake(b);
        }
        static void Wake(Behaviour b)
        {
            if (b.destroyed) return;
            if (awoken.Add(b)) Send(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }
        static void Sleep(Behaviour b)
        {
            if (awoken.Contains(b) && b.enabled) Send(b, "OnDisable");
            if (b is MonoBehaviour mb) StopAllCoroutines(mb);
            if (b is Animator a) { foreach (var go in a.shown) if (go) go.SetActive(false); a.shown.Clear(); a.pending.Clear(); }
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else if (awoken.Contains(b)) Send(b, "OnDisable");
        }

        /// <summary>Sends Awake/OnEnable or OnDisable through the subtree whose activeInHierarchy changed.</summary>
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            foreach (var obj in Subtree(go))
            {
                if (obj != go && !obj.activeSelf) continue;
                foreach (var c in obj.components.ToArray())
                {
                    if (!(c is Behaviour b)) continue;
                    if (now) { if (obj.activeInHierarchy) Wake(b); }
                    else Sleep(b);
                }
            }
        }
        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.children.ToArray())
                if (c.gameObject.activeSelf)
                    foreach (var g in Subtree(c.gameObject)) yield return g;
        }

        // ---------------- destruction ----------------
        internal static void Destroy(Object obj, float delay)
        {
            if (!obj) return;
            doomed.Add(new KeyValuePair<float, Object>(delay <= 0 ? float.MinValue : Time.time + delay, obj));
        }
        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) { go.activeSelfFlag = false; ActivationChanged(go, true); go.activeSelfFlag = true; }
                foreach (var c in go.transform.children.ToArray()) DestroyNow(c.gameObject);
                foreach (var c in go.components.ToArray()) Remove(c);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                roots.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && c.gameObject.activeInHierarchy) Sleep(b);
                Remove(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }
        static void Remove(Component c)
        {
            if (c is Behaviour b && awoken.Contains(b)) Send(c, "OnDestroy");
            if (c is MonoBehaviour mb) { behaviours.Remove(mb); started.Remove(mb); StopAllCoroutines(mb); }
            if (c is Behaviour b2) awoken.Remove(b2);
            c.destroyed = true;
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines) if (co.owner == owner && co.routine == routine) Finish(co);
        }
        internal static void StopCoroutine(Coroutine co) { if (co != null) Finish(co); }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.ToArray()) if (co.owner == owner) Finish(co);
        }
        static void Finish(Coroutine co)
        {
            co.finished = true;
            if (co.inner != null) Finish(co.inner);
        }
        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || co.finished) { co.finished = true; return; }
            object y = co.routine.Current;
            co.waitingOn = y;
            if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
            else if (y is IEnumerator nested) co.waitingOn = co.inner = StartCoroutine(co.owner, nested);
        }
        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object y = co.waitingOn;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (y == null) return true;
            if (y is WaitForSeconds) return Time.time + 1e-4f >= co.resumeTime;
            if (y is Coroutine c) return c.finished;
            if (y is AsyncOperation op) return op.isDone;
            return true;
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.finished) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
            coroutines.RemoveAll(c => c.finished);
        }

        /// <summary>Frames wait on outstanding downloads (a little real time per frame) so simulated time doesn't outrun them.</summary>
        internal static void TrackIo(Func<bool> isDone) { pendingIo.Add(isDone); }
        internal static void TrackAnimator(Animator a) { if (!animators.Contains(a)) animators.Add(a); }

        // ---------------- scenes ----------------
        internal static void RequestScene(string name) { pendingScene = name; }
        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            if (!Scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var go in roots.ToArray()) if (!go.keepOnLoad) DestroyNow(go);
            Console.Error.WriteLine("[scene] " + name);
            SceneManagement.SceneManager.activeSceneName = name;
            build();
        }

        // ---------------- the frame ----------------
        /// <summary>Runs one frame of 1/30 s of unscaled time.</summary>
        public static void Step()
        {
            foreach (var io in pendingIo.ToArray())
            {
                var until = DateTime.UtcNow.AddSeconds(5);
                while (!io() && DateTime.UtcNow < until) System.Threading.Thread.Sleep(2);
            }
            pendingIo.RemoveAll(io => io());

            Time.frameCount++;
            Time.unscaledDeltaTime = 1f / FramesPerSecond;
            Time.deltaTime = Time.timeScale / FramesPerSecond;
            Time.unscaledTime += Time.unscaledDeltaTime;
            Time.time += Time.deltaTime;

            if (pendingScene != null) LoadPendingScene();

            var list = behaviours.ToArray();
            foreach (var b in list)
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy && started.Add(b)) Send(b, "Start");
            foreach (var b in list)
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy && started.Contains(b)) Send(b, "Update");

            RunCoroutines(false);
            DG.Tweening.DOTween.Step(Time.deltaTime);
            RunAnimatorEvents();
            RunCoroutines(true);

            foreach (var kv in doomed.ToArray())
                if (kv.Key <= Time.time) { doomed.Remove(kv); DestroyNow(kv.Value); }

            Input.down = Input.up = false;
        }

        static void RunAnimatorEvents()
        {
            foreach (var a in animators.ToArray())
            {
                if (!a || !a.gameObject.activeInHierarchy) { animators.Remove(a); continue; }
                foreach (var p in a.pending.ToArray())
                {
                    if (p.Key > Time.time + 1e-4f) continue;
                    a.pending.Remove(p);
                    if (p.Value.call) SendMessage(a.gameObject, p.Value.target);
                    else
                    {
                        var child = a.transform.Find(p.Value.target);
                        if (child != null && !child.gameObject.activeSelf) { child.gameObject.SetActive(true); a.shown.Add(child.gameObject); }
                    }
                }
                if (a.pending.Count == 0) animators.Remove(a);
            }
        }

        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * FramesPerSecond);
            for (int i = 0; i < frames && !quitRequested; i++) Step();
        }

        /// <summary>Sends OnApplicationQuit to every behaviour, as the engine does before exiting.</summary>
        public static void Quit()
        {
            foreach (var b in behaviours.ToArray()) if (!b.destroyed) Send(b, "OnApplicationQuit");
        }

        // ---------------- input ----------------
        static void Pointer(bool held, Vector2 pos)
        {
            Input.down = held && !Input.held;
            Input.up = !held && Input.held;
            Input.held = held;
            Input.position = new Vector3(pos.x, pos.y, 0);
        }

        static string PathOf(Transform t) => t.parentTransform == null ? t.gameObject.name : PathOf(t.parentTransform) + "/" + t.gameObject.name;
        static T FindAt<T>(string path, Func<T, bool> usable) where T : Component
        {
            T found = null;
            foreach (var go in AllLive())
            {
                if (!go.activeInHierarchy) continue;
                string p = PathOf(go.transform);
                if (p != path && !p.EndsWith("/" + path)) continue;
                foreach (var c in go.components) if (c is T t && usable(t)) found = t;
            }
            return found;
        }

        /// <summary>Clicks the topmost active Button whose path ends with the given path: a press frame, then release and onClick.</summary>
        public static string Click(string path)
        {
            // Of several buttons at that path (e.g. the map's stages), the topmost interactable one.
            var button = FindAt<Button>(path, b => b.interactable) ?? FindAt<Button>(path, b => true);
            if (button == null) return "error: no active button at " + path;
            if (!button.interactable) return "error: button " + path + " is not interactable";
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Pointer(true, centre);
            Step();
            Pointer(false, centre);
            // The click reaches the button by calling Press directly, not through an EventSystem
            // raycast from the pointer position as in Unity, so the centre point only sets the
            // Input state and a covered button is still clicked.
            button.Press();
            Step();
            return "clicked " + PathOf(button.transform);
        }

        /// <summary>Presses at (x1,y1), moves to (x2,y2) over a few frames and releases; pointer events go to the handler at path.</summary>
        public static string Drag(string path, Vector2 from, Vector2 to)
        {
            Component target = null;
            if (path != null)
            {
                target = FindAt<Component>(path, c => c is IPointerDownHandler || c is IPointerUpHandler);
                if (target == null) return "error: nothing to drag at " + path;
            }
            const int steps = 6;
            Pointer(true, from);
            (target as IPointerDownHandler)?.OnPointerDown(new PointerEventData { position = from, pressPosition = from });
            Step();
            // Between press and release, only the Input state moves; unlike Unity's EventSystem,
            // no begin-drag, drag or end-drag events are sent to the target.
            for (int i = 1; i <= steps; i++)
            {
                Pointer(true, Vector2.Lerp(from, to, (float)i / steps));
                Step();
            }
            Pointer(false, to);
            (target as IPointerUpHandler)?.OnPointerUp(new PointerEventData { position = to, pressPosition = from });
            Step();
            return "dragged" + (target != null ? " " + PathOf(target.transform) : "");
        }

        // ---------------- the text renderer ----------------
        static readonly Regex spriteTag = new Regex("<sprite=(\\d+)>");
        static readonly Regex richTag = new Regex("</?color[^>]*>");
        static string Glyphs(string text)
        {
            text = spriteTag.Replace(text ?? "", m => (int.Parse(m.Groups[1].Value) % 10).ToString());
            return richTag.Replace(text, "").Replace("\n", "\\n");
        }

        /// <summary>Every active object under the live roots, one a line, with what it shows.</summary>
        public static string Render()
        {
            var sb = new StringBuilder();
            foreach (var r in roots.ToArray()) Render(r.transform, 0, sb);
            return sb.ToString();
        }
        static void Render(Transform t, int depth, StringBuilder sb)
        {
            var go = t.gameObject;
            if (!go.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (var c in go.components)
            {
                switch (c)
                {
                    case Text x: sb.Append(" \"").Append(Glyphs(x.text)).Append('"'); break;
                    case TMPro.TextMeshProUGUI x: sb.Append(" \"").Append(Glyphs(x.text)).Append('"'); break;
                    case Image x when x.enabled && x.sprite: sb.Append(" [").Append(x.sprite.name).Append(']'); break;
                    case Slider x: sb.Append(" <").Append(x.value.ToString("0.00")).Append('>'); break;
                    case Animator x when x.lastTrigger != null: sb.Append(" {").Append(x.lastTrigger).Append('}'); break;
                }
                if (c is Button b) sb.Append(b.interactable ? " (button)" : " (button, off)");
            }
            sb.Append('\n');
            foreach (var child in t.children.ToArray()) Render(child, depth + 1, sb);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// In this stub, Scene carries only a public name field, while Unity's Scene is a handle whose
    /// name, path, buildIndex and isLoaded are properties.
    /// </summary>
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        internal static string activeSceneName = "";
        /// <summary>Loads at the start of the next frame, as the engine does.</summary>
        public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName); }
        public static Scene GetActiveScene() => new Scene { name = activeSceneName };
    }
}
