// Stand-in for the Unity engine, which is not rebuilt: only the members the game's scripts call,
// with the rules they rely on (Awake when an object first becomes active, Start before the first
// Update, Destroy at the end of the frame, OnDestroy when the scene is unloaded, Instantiate
// copying a hierarchy as "name(Clone)", coroutines, scaled time, a top-down raycast on box
// colliders, PlayerPrefs kept in a file).
// Nothing is drawn or played. Engine is the player's side: it holds the scenes and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The engine player's loop: the registered scenes and resources, the frame, the scene load.</summary>
    public static class Engine
    {
        public static readonly List<(string name, Action build)> Scenes = new List<(string, Action)>();
        public static readonly Dictionary<string, GameObject> Resources = new Dictionary<string, GameObject>();
        public static int ActiveScene = -1;
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine, float until)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static string pendingScene;
        static bool building;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs build with no Awake calls: for scenes and for Resources prefabs.</summary>
        public static void Build(Action build)
        {
            building = true;
            try { build(); } finally { building = false; }
        }

        /// <summary>Takes an object built in the scene out of it and keeps it as a Resources asset.</summary>
        public static void AddResource(string path, GameObject prefab)
        {
            roots.Remove(prefab.transform);
            Resources[path] = prefab;
        }

        public static void LoadScene(string name)
        {
            foreach (Component c in roots.ToList().SelectMany(r => All(r.gameObject)).SelectMany(g => g.components).Where(c => c.awoken).ToList()) Call(c, "OnDestroy");
            roots.Clear();
            routines.Clear();
            loads.Clear();
            destroyed.Clear();
            pendingScene = null;
            ActiveScene = Scenes.FindIndex(s => s.name == name);
            if (ActiveScene < 0) throw new ArgumentException("No scene named " + name);
            Build(Scenes[ActiveScene].build);
            foreach (Transform root in roots.ToList()) Wake(root.gameObject);
        }

        /// <summary>One frame of dt real seconds: Start, Update, coroutines, loads, then destroys.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += dt;
            List<MonoBehaviour> live = Components().OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
            foreach (MonoBehaviour b in live.Where(b => b.started && b.gameObject.activeInHierarchy)) Call(b, "Update");
            foreach (var r in routines.ToList())
            {
                if (!r.owner.gameObject.activeInHierarchy || Time.time < r.until) continue;
                if (r.routine.Current is AsyncOperation op && !op.isDone) continue;
                routines.Remove(r);
                Step(r.owner, r.routine);
            }
            foreach (AsyncOperation op in loads.ToList())
            {
                if (op.progress >= 0.9f) { op.progress = 1f; op.isDone = true; pendingScene = op.scene; loads.Remove(op); }
                else op.progress = Math.Min(0.9f, op.progress + 0.3f);
            }
            foreach (GameObject go in destroyed) go.transform.Detach();
            destroyed.Clear();
            Input.ButtonDown = Input.ButtonUp = false;
            if (pendingScene != null) LoadScene(pendingScene);
        }

        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); return; }
            // Unity runs a yielded IEnumerator or Coroutine as a nested coroutine and waits for it
            // to finish; here any yield other than WaitForSeconds or an unfinished AsyncOperation
            // resumes on the next frame.
            if (more) routines.Add((owner, routine, routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f));
        }

        /// <summary>Every active object in the scene, parents before children.</summary>
        public static IEnumerable<GameObject> Active() => roots.ToList().SelectMany(r => Walk(r.gameObject));

        static IEnumerable<GameObject> All(GameObject go) => new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => All(c.gameObject)));

        static IEnumerable<GameObject> Walk(GameObject go) =>
            go.activeSelf ? new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Walk(c.gameObject))) : Enumerable.Empty<GameObject>();

        /// <summary>The enabled components of the active objects in the scene.</summary>
        public static IEnumerable<Component> Components() =>
            Active().SelectMany(g => g.components.ToList()).Where(c => !(c is Behaviour b) || b.enabled);

        internal static void Wake(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList().Where(c => !c.awoken))
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            foreach (Transform child in go.transform.children.ToList()) Wake(child.gameObject);
        }

        internal static void Call(Component c, string method)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo m))
                methods[(type, method)] = m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            // The return value is dropped, so a Start declared as IEnumerator only gets its
            // iterator created and none of its body runs, whereas Unity runs such a Start as a
            // coroutine.
            try { m?.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static bool InScene(Transform t) => t.parent == null ? roots.Contains(t) : InScene(t.parent);
    }

    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Unity's Instantiate also clones a component or other asset, but this stub casts the
        /// original to GameObject, so anything else throws InvalidCastException.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject copy = null;
            Engine.Build(() => copy = ((GameObject)original).Copy(null));
            copy.name = original.name + "(Clone)";
            Engine.Wake(copy);
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        /// <summary>
        /// Unity's Destroy accepts components and assets and calls OnDestroy on what it removes;
        /// this stub casts to GameObject, so a component throws, and at the end of the frame the
        /// object is only unlinked from its parent or the roots, with no OnDestroy.
        /// </summary>
        public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);

        public static T FindObjectOfType<T>() => Engine.Components().OfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() => Engine.Components().OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(transform);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null ? Engine.roots.Contains(transform) : transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unity calls OnEnable and OnDisable when the active state changes; this stub calls
        /// neither and only sends Awake to components that have not had it yet.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) Engine.Wake(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            Engine.Wake(this);
            return c;
        }

        public static GameObject Find(string name) => Engine.Active().FirstOrDefault(g => g.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Active().Where(g => g.tag == tag).ToArray();

        internal GameObject Copy(Transform parent)
        {
            GameObject go = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
            go.transform.SetParent(parent);
            go.transform.localPosition = transform.localPosition;
            go.transform.localScale = transform.localScale;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                Component k = c.Copy();
                k.gameObject = go;
                go.components.Add(k);
            }
            foreach (Transform child in transform.children) child.gameObject.Copy(go.transform);
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awoken;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Copy()
        {
            // MemberwiseClone keeps every reference field as it is, so a field that pointed into
            // the original hierarchy still points there, whereas Unity's Instantiate redirects
            // such references to the matching clones.
            Component c = (Component)MemberwiseClone();
            c.awoken = false;
            if (c is MonoBehaviour b) b.started = false;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine up to its first yield now, then a step a frame.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Step(this, routine);
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform FindChild(string name) => children.FirstOrDefault(c => c.name == name);

        public Vector3 position
        {
            // Unity's world position applies the parents' rotation and scale; here it is just the
            // sum of local positions, and localScale never enters it.
            get => (parentTransform == null ? Vector3.zero : parentTransform.position) + localPosition;
            set => localPosition = value - (parentTransform == null ? Vector3.zero : parentTransform.position);
        }

        /// <summary>Keeps the world position, as the engine does.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            Detach();
            parentTransform = newParent;
            if (newParent == null) Engine.roots.Add(this); else newParent.children.Add(this);
            position = world;
            Engine.Wake(gameObject);
        }

        internal void Detach()
        {
            if (parentTransform == null) Engine.roots.Remove(this); else parentTransform.children.Remove(this);
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.Active().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>The camera looks straight down: screen point (x, y) is world (x, z).</summary>
        public Ray ScreenPointToRay(Vector3 point) => new Ray(new Vector3(point.x, transform.position.y, point.y), new Vector3(0f, -1f, 0f));
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public void Play() { }
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }

    public class Material : Object { }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 to = target - current;
            float distance = to.magnitude;
            return distance <= maxDistanceDelta || distance == 0f ? target : current + to * (maxDistanceDelta / distance);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color green => new Color(0f, 1f, 0f);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Transform transform;
        public float distance;
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int GetMask(params string[] names) => names.Select(n => Array.IndexOf(layers, n)).Where(i => i >= 0).Aggregate(0, (m, i) => m | 1 << i);
    }

    public static class Physics
    {
        /// <summary>A straight-down ray hits the highest active box under it within the length and mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            foreach (BoxCollider box in Engine.Components().OfType<BoxCollider>())
            {
                if ((layerMask & 1 << box.gameObject.layer) == 0) continue;
                Vector3 c = box.transform.position + box.center;
                // The ray's direction is never read: every ray is treated as pointing straight
                // down, and boxes are treated as unrotated and unscaled, unlike Unity, which casts
                // along the direction against the collider's real bounds.
                float distance = ray.origin.y - (c.y + box.size.y / 2f);
                if (Math.Abs(ray.origin.x - c.x) > box.size.x / 2f || Math.Abs(ray.origin.z - c.z) > box.size.z / 2f
                    || distance < 0f || distance > maxDistance) continue;
                if (hit.transform == null || distance < hit.distance) hit = new RaycastHit { transform = box.transform, distance = distance };
            }
            return hit.transform != null;
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        /// <summary>Set by the player for one frame when the button goes down or up.</summary>
        public static bool ButtonDown, ButtonUp;
        /// <summary>
        /// Unity reports the right and middle buttons too; here only button 0 can be true, and any
        /// other index always gives false.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && ButtonDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && ButtonUp;
    }

    public static class Time
    {
        public static float timeScale = 1f, deltaTime, time, realtimeSinceStartup;
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static string persistentDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TowerDefence");

        /// <summary>
        /// The renderer is not rebuilt: the shot is a blank PNG. As on the phones the game is made
        /// for, the file name is appended to persistentDataPath.
        /// </summary>
        public static void CaptureScreenshot(string filename) =>
            File.WriteAllBytes(persistentDataPath + "/" + filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR42mP4//8/AAX+Av4zEpUUAAAAAElFTkSuQmCC"));
    }

    /// <summary>Kept in memory and written to a file under persistentDataPath by Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = File.Exists(FilePath)
                    ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]))
                    : new Dictionary<string, string>();
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception e) => Console.Error.WriteLine(e);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        /// <summary>
        /// Unity's Random.value can return 1.0, but NextDouble always stays below 1, so this stub
        /// never gives 1f.
        /// </summary>
        public static float value => (float)random.NextDouble();
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.Resources.TryGetValue(path, out GameObject go) ? go : null;
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        public bool isDone;
        public float progress;
        internal string scene;
    }
}
