// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.EventSystems and
// UnityEngine.SceneManagement): only the members that the game's scripts call. Nothing is drawn and
// no sound is made; Host.cs plays the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// A component is removed at once here, unlike Unity, which destroys objects and components
        /// only after the current frame's update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null) Host.destroyed.Add(go);
            else ((Component)obj).gameObject.components.Remove((Component)obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            ((obj as Component)?.gameObject ?? (GameObject)obj).bKept = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool bActive = true, bKept;
        public string tag = "Untagged";
        public Transform transform;

        public GameObject(string name, Transform parent = null)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            transform.parent = parent;
            Host.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => bActive;
        public bool activeInHierarchy => bActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool kept => bKept || transform.parent != null && transform.parent.gameObject.kept;

        /// <summary>
        /// Turning an object off calls nothing here, whereas Unity sends OnDisable to its enabled
        /// behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            bActive = value;
            if (!was && activeInHierarchy && !Host.building) Host.Wake(this);
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// No Awake or OnEnable runs here, unlike Unity, which calls them at once for a component
        /// added to an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name) => Host.Live().FirstOrDefault(go => go.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.Live().Where(go => go.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        private Transform tParent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation;

        public Transform parent
        {
            get => tParent;
            set
            {
                // Like the engine, a new parent keeps the world position.
                Vector3 world = position;
                tParent?.children.Remove(this);
                tParent = value;
                tParent?.children.Add(this);
                position = world;
            }
        }

        public Vector3 position
        {
            // Only the parents' positions add up here: their rotation and scale are ignored,
            // unlike Unity's world position.
            get => tParent == null ? localPosition : tParent.position + localPosition;
            set => localPosition = tParent == null ? value : value - tParent.position;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform FindChild(string name) => children.FirstOrDefault(child => child.name == name);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool bAwake, bStarted;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string method, float time) => InvokeRepeating(method, time, 0f);
        public void InvokeRepeating(string method, float time, float repeatRate) => Host.invokes.Add(new Host.Invocation { behaviour = this, method = method, due = Host.time + time, rate = repeatRate });
        public void CancelInvoke(string method) => Host.invokes.RemoveAll(i => i.behaviour == this && i.method == method);
    }

    /// <summary>
    /// The attribute does nothing here: adding a component adds none of the components it requires,
    /// unlike Unity.
    /// </summary>
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        /// <summary>
        /// Any index other than 0 or 1 gives z here, whereas Unity throws for an index outside 0 to
        /// 2.
        /// </summary>
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        /// <summary>
        /// t is not clamped here, unlike Unity's Vector3.Lerp, which clamps it to 0..1, so t = 2
        /// from (0,0,0) to (1,0,0) gives (2,0,0).
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
    }

    /// <summary>Only Euler angles are kept: nothing is rotated.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static readonly List<string> openedURLs = new List<string>();
        public static bool bQuit;

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Console.WriteLine("OpenURL " + url);
        }

        public static void Quit() => bQuit = true;
    }

    public static class Screen
    {
        public static bool fullScreen;
    }

    public static class SystemInfo
    {
        public static string deviceModel = "Phone";
    }

    /// <summary>Kept as key=value lines in PlayerPrefs.txt in the working folder, written by Save.</summary>
    public static class PlayerPrefs
    {
        public const string sFile = "PlayerPrefs.txt";
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs => prefs ??= File.Exists(sFile)
            ? File.ReadAllLines(sFile).Select(line => line.Split('=', 2)).ToDictionary(kv => kv[0], kv => kv[1])
            : new Dictionary<string, string>();

        /// <summary>Forgets what is not saved and reads the file again on next use.</summary>
        public static void Reload() => prefs = null;
        public static void DeleteAll() => prefs = new Dictionary<string, string>();
        public static void Save() => File.WriteAllLines(sFile, Prefs.Select(kv => kv.Key + "=" + kv.Value));

        static string Get(string key) => Prefs.TryGetValue(key, out string value) ? value : null;
        public static int GetInt(string key, int defaultValue = 0) => Get(key) is string value ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key) is string value ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key) ?? defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Prefs[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Prefs[key] = value;
    }

    public static class Resources
    {
        /// <summary>Finds the file under the program's Resources folder, whatever its extension.</summary>
        public static Object Load(string path, Type type)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            bool found = Directory.Exists(dir) && Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Length > 0;
            return found && type == typeof(AudioClip) ? new AudioClip { name = Path.GetFileName(path) } : null;
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Plays nothing: records the name of each clip played.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;
        public readonly List<string> played = new List<string>();
        public void Play() => played.Add(clip?.name);
        public void PlayOneShot(AudioClip oneShot) => played.Add(oneShot?.name);
        public void Stop() { }
    }

    public class Material : Object
    {
    }

    public class MeshRenderer : Behaviour
    {
        public Material material;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    /// <summary>A plain top-down camera: screen point (x, y) looks straight down on world (x, z).</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault()?.GetComponent<Camera>();
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(new Vector3(pos.x, transform.position.y, pos.y), new Vector3(0f, -1f, 0f));
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static readonly List<Touch> touches = new List<Touch>();
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform => collider.transform;
    }

    /// <summary>A box of the given size around its object's position.</summary>
    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        internal float Min(int axis) => transform.position[axis] - size[axis] / 2f;
        internal float Max(int axis) => transform.position[axis] + size[axis] / 2f;

        internal bool Overlaps(Collider other) =>
            Enumerable.Range(0, 3).All(axis => Min(axis) < other.Max(axis) && other.Min(axis) < Max(axis));
    }

    public static class Physics
    {
        /// <summary>The nearest non-trigger collider that the ray crosses within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { distance = maxDistance };
            // Trigger colliders are always skipped here, whereas Unity's Raycast hits triggers by
            // default.
            foreach (Collider box in Host.Colliders().Where(c => !c.isTrigger))
            {
                float near = 0f, far = maxDistance;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    float origin = ray.origin[axis], direction = ray.direction[axis];
                    if (direction == 0f)
                    {
                        if (origin < box.Min(axis) || origin > box.Max(axis)) near = float.MaxValue;
                        continue;
                    }
                    float t1 = (box.Min(axis) - origin) / direction, t2 = (box.Max(axis) - origin) / direction;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                // A ray that starts inside a box hits it at distance 0 here, whereas Unity does
                // not report colliders that contain the ray's origin.
                if (near <= far && (hit.collider == null || near < hit.distance))
                {
                    hit = new RaycastHit { collider = box, distance = near };
                }
            }
            return hit.collider != null;
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float value;
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        public GameObject currentSelectedGameObject;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) => Host.sPendingScene = sceneName;
    }
}
