// Stand-in for the game engine (UnityEngine): the world that holds every object and runs the
// frames, message methods, coroutines, destroys, clones and scene loads. Written for this project
// from how src/ uses the engine; not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Each Step advances one frame of fixed scaled time: Start for unstarted live behaviours, then
    /// FixedUpdate and physics when time runs, Update, coroutine resumes, queued destroys, then
    /// queued scene loads and unloads, and finally the per-frame key sets are cleared. Scenes are
    /// built by registered callbacks while new objects take the building scene's handle, and enable
    /// or disable messages come from comparing live behaviour lists before and after a change.
    /// Reset empties all of this and restores the scripts' static fields.
    /// </summary>
    internal static class World
    {
        internal const int DontDestroyHandle = -1;
        internal const float FrameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(System.Type, string), MethodInfo> messages = new Dictionary<(System.Type, string), MethodInfo>();
        internal static int frame;
        internal static double clock;

        // Scenes: registered builders, loaded scenes, the active one and the loads and unloads
        // waiting for the end of the frame.
        internal static readonly Dictionary<int, (string name, Action build)> registry = new Dictionary<int, (string, Action)>();
        internal static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<(int index, LoadSceneMode mode)> pendingLoads = new List<(int, LoadSceneMode)>();
        static readonly List<(Scene scene, AsyncOperation operation)> pendingUnloads = new List<(Scene, AsyncOperation)>();
        internal static Scene active;
        static int nextHandle = 1, buildingHandle;

        internal static bool Building => buildingHandle != 0;
        internal static int NewObjectScene => Building ? buildingHandle : active.handle;

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(go => go.activeInHierarchy).ToList();

        /// <summary>The object and everything under it, parents before children.</summary>
        static IEnumerable<GameObject> Hierarchy(GameObject root) =>
            root.transform.children.SelectMany(t => Hierarchy(t.gameObject)).Prepend(root);

        internal static List<Behaviour> LiveBehaviours(GameObject root) =>
            Hierarchy(root).SelectMany(go => go.components).OfType<Behaviour>().Where(b => b.IsLive).ToList();

        /// <summary>Calls OnDisable on behaviours that stopped being live and OnEnable on new ones.</summary>
        internal static void Changed(List<Behaviour> before, List<Behaviour> after)
        {
            foreach (Behaviour b in before.Except(after)) Send(b, "OnDisable");
            foreach (Behaviour b in after.Except(before)) Send(b, "OnEnable");
        }

        /// <summary>Runs a message method: the one declared by the most derived type, private ones too.</summary>
        internal static void Send(Behaviour b, string message)
        {
            System.Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (System.Type t = type; method == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try { method.Invoke(b, null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void Report(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

        internal static Component AddComponent(GameObject go, System.Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = go;
            // As the engine's serializer does, serialized lists, arrays and strings are never null.
            foreach (FieldInfo f in SerializedFields(type).Where(f => f.GetValue(component) == null))
            {
                if (f.FieldType == typeof(string)) f.SetValue(component, "");
                else if (f.FieldType.IsArray) f.SetValue(component, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (typeof(IList).IsAssignableFrom(f.FieldType)) f.SetValue(component, Activator.CreateInstance(f.FieldType));
            }
            go.components.Add(component);
            return component;
        }

        static IEnumerable<FieldInfo> SerializedFields(System.Type type)
        {
            for (System.Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                        yield return f;
        }

        /// <summary>
        /// Copies a whole hierarchy. Serialized fields are copied, and references into the original
        /// hierarchy are pointed at the matching clones.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject CloneTree(GameObject source, Transform under)
            {
                var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
                if (!source.activeSelf) copy.SetActive(false);
                map[source] = copy;
                map[source.transform] = copy.transform;
                copy.transform.Attach(under);
                copy.transform.localPosition = source.transform.localPosition;
                copy.transform.localRotation = source.transform.localRotation;
                copy.transform.localScale = source.transform.localScale;
                foreach (Component c in source.components.Where(c => !(c is Transform)))
                    map[c] = AddComponent(copy, c.GetType());
                foreach (Transform child in source.transform.children) CloneTree(child.gameObject, copy.transform);
                return copy;
            }
            object Remap(object value)
            {
                if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
                if (!(value is IList list)) return value;
                IList copy = value is Array ? Array.CreateInstance(value.GetType().GetElementType(), list.Count) : (IList)Activator.CreateInstance(value.GetType());
                for (int i = 0; i < list.Count; i++)
                    if (copy is Array) copy[i] = Remap(list[i]); else copy.Add(Remap(list[i]));
                return copy;
            }
            GameObject root = CloneTree(original, parent);
            root.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                foreach (FieldInfo f in SerializedFields(pair.Key.GetType())) f.SetValue(pair.Value, Remap(f.GetValue(pair.Key)));
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).isEnabled = b.isEnabled;
            }
            Changed(new List<Behaviour>(), LiveBehaviours(root));
            return root;
        }

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double until;
            public int frame;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Advance(routine)) routines.Add(routine);
        }

        /// <summary>Coroutines end when their object is destroyed or made inactive.</summary>
        internal static void StopRoutines() => routines.RemoveAll(r => r.owner == null || !r.owner.gameObject.activeInHierarchy);

        static bool Advance(Routine r)
        {
            try
            {
                if (!r.body.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Report(e);
                return false;
            }
            r.frame = frame;
            r.until = r.body.Current is WaitForSeconds wait ? clock + wait.seconds - 1e-6 : 0;
            return true;
        }

        /// <summary>One frame of FrameTime seconds of scaled time.</summary>
        internal static void Step()
        {
            frame++;
            Time.deltaTime = FrameTime * Time.timeScale;
            clock += Time.deltaTime;
            // Start for behaviours not started yet, then the other messages for started ones.
            void Each(string message, bool unstarted)
            {
                bool Due(MonoBehaviour b) => b.IsLive && b.started != unstarted;
                foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>().Where(Due).ToList())
                    if (Due(b))
                    {
                        b.started = true;
                        Send(b, message);
                    }
            }
            Each("Start", true);
            if (Time.deltaTime > 0)
            {
                // FixedUpdate runs exactly once per frame with the frame's delta, and not at all
                // while timeScale is zero, unlike Unity, which runs it zero or more times per
                // frame at a fixed step.
                Each("FixedUpdate", false);
                Physics.Step(Time.deltaTime);
            }
            Each("Update", false);
            StopRoutines();
            foreach (Routine r in routines.ToList())
                if (routines.Contains(r) && r.frame != frame && clock >= r.until && !(r.body.Current is AsyncOperation { done: false }) && !Advance(r)) routines.Remove(r);
            while (pendingDestroy.Count > 0)
            {
                List<Object> batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            List<(int, LoadSceneMode)> loads = pendingLoads.ToList();
            pendingLoads.Clear();
            foreach ((int index, LoadSceneMode mode) in loads) Load(index, mode);
            List<(Scene, AsyncOperation)> unloads = pendingUnloads.ToList();
            pendingUnloads.Clear();
            foreach ((Scene scene, AsyncOperation operation) in unloads)
            {
                Unload(scene);
                operation.done = true;
            }
            Input.EndFrame();
        }

        internal static void DestroyNow(Object target)
        {
            if (target == null) return;
            if (target is Component c && !(c is Transform))
            {
                if (c is Behaviour b)
                {
                    if (b.IsLive) Send(b, "OnDisable");
                    Send(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            List<Behaviour> live = LiveBehaviours(go);
            List<GameObject> all = Hierarchy(go).ToList();
            foreach (Behaviour b in live) Send(b, "OnDisable");
            foreach (Behaviour b in all.SelectMany(o => o.components).OfType<Behaviour>()) Send(b, "OnDestroy");
            go.transform.Attach(null);
            foreach (GameObject o in all)
            {
                o.destroyed = true;
                foreach (Component part in o.components) part.destroyed = true;
                objects.Remove(o);
            }
        }

        /// <summary>The root objects whose scene handle passes the test.</summary>
        static List<GameObject> Roots(Func<int, bool> scene) => objects.Where(o => o.transform.parent == null && scene(o.sceneHandle)).ToList();

        internal static void QueueLoad(int index, LoadSceneMode mode) => pendingLoads.Add((index, mode));

        internal static AsyncOperation QueueUnload(Scene scene)
        {
            var operation = new AsyncOperation();
            pendingUnloads.Add((scene, operation));
            return operation;
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Roots(h => h != DontDestroyHandle)) DestroyNow(go);
                loaded.Clear();
            }
            var scene = new Scene(nextHandle++, index, registry[index].name);
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || active.handle == 0) active = scene;
            buildingHandle = scene.handle;
            try { registry[index].build(); }
            catch (Exception e) { Report(e); }
            finally { buildingHandle = 0; }
            foreach (GameObject go in Roots(h => h == scene.handle)) Changed(new List<Behaviour>(), LiveBehaviours(go));
            SceneManager.Loaded(scene, mode);
        }

        internal static void Unload(Scene scene)
        {
            // Unloading the only loaded scene does nothing here while its operation is still
            // marked done, unlike Unity, which does not support unloading the last scene.
            if (!loaded.Contains(scene) || loaded.Count < 2) return;
            foreach (GameObject go in Roots(h => h == scene.handle)) DestroyNow(go);
            loaded.Remove(scene);
            if (active == scene) active = loaded[0];
        }

        static Dictionary<FieldInfo, object> initialStatics;

        /// <summary>Empties the world and sets the scripts' static fields back, as a fresh start of play does.</summary>
        internal static void Reset()
        {
            objects.Clear();
            pendingDestroy.Clear();
            routines.Clear();
            registry.Clear();
            loaded.Clear();
            pendingLoads.Clear();
            pendingUnloads.Clear();
            active = default;
            frame = 0;
            clock = 0;
            Time.timeScale = 1;
            Time.deltaTime = 0;
            Input.Clear();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Random.rng = new System.Random(0);
            SceneManager.Clear();
            Application.Clear();
            if (initialStatics == null)
            {
                initialStatics = new Dictionary<FieldInfo, object>();
                foreach (System.Type t in typeof(World).Assembly.GetTypes().Where(t => t.Namespace == null && typeof(Object).IsAssignableFrom(t)))
                {
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = f.GetValue(null);
                }
            }
            foreach (KeyValuePair<FieldInfo, object> field in initialStatics) field.Key.SetValue(null, field.Value);
        }
    }

    /// <summary>The host's side of the stand-in: scenes, frames, input and the whole object list.</summary>
    public static class EngineHost
    {
        public static void RegisterScene(int buildIndex, string name, Action build) => World.registry[buildIndex] = (name, build);
        public static void Step() => World.Step();
        public static void SetKey(KeyCode key, bool pressed) => Input.Set(key, pressed);
        public static void SetAxis(string axis, float value) => Input.axes[axis] = value;
        public static IReadOnlyList<GameObject> AllObjects() => World.objects.ToList();
        public static void Reset() => World.Reset();
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time => (float)World.clock;
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { E, Q, R, Y, Z, Tab, Escape, Mouse0 }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool anyKeyDown => down.Count > 0;
        /// <summary>
        /// The stored value comes back at once with no smoothing, unlike Unity's GetAxis, which
        /// eases keyboard axes over time.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        internal static void Set(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Clear()
        {
            held.Clear();
            EndFrame();
            axes.Clear();
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed here, unlike Unity, where it follows the window or display.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Only the quitting event is raised and nothing stops, unlike Unity, where Quit ends the
        /// player.
        /// </summary>
        public static void Quit() => quitting?.Invoke();

        internal static void Clear() => quitting = null;
    }
}
