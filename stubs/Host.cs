// Stand-in for the engine's player loop: the host part that lets a program play the engine. It
// keeps the objects, builds scenes by name, wakes and starts behaviours, steps frames (fixed steps
// of triggers and FixedUpdate, Update, invokes, tweens, destroys) and puts a finger's tap or a UI click.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        // A frame's time, settable for another frame rate; physics steps stay fixedDeltaTime apart.
        public static float deltaTime = fixedDeltaTime;
        public const float fixedDeltaTime = 0.02f;
        public static float time;
        static float fixedTime;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<GameObject> destroyed = new HashSet<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string sPendingScene;
        internal static bool building;
        public static string sScene;

        internal class Invocation
        {
            public MonoBehaviour behaviour;
            public string method;
            public float due, rate;
        }

        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;

        /// <summary>Forgets every object, invoke and tween, then opens the first scene.</summary>
        public static void Start(string scene)
        {
            objects.Clear();
            destroyed.Clear();
            sPendingScene = null;
            Input.touches.Clear();
            invokes.Clear();
            overlaps.Clear();
            LeanTween.tweens.Clear();
            deltaTime = fixedDeltaTime;
            time = fixedTime = 0f;
            Build(scene);
        }

        static void Build(string scene)
        {
            sScene = scene;
            building = true;
            scenes[scene]();
            building = false;
            foreach (GameObject go in Live().ToList()) Wake(go, false);
        }

        internal static IEnumerable<GameObject> Live() => objects.Where(go => go.activeInHierarchy);
        static IEnumerable<MonoBehaviour> Behaviours() => Live().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        internal static List<Collider> Colliders() => Live().SelectMany(go => go.components.OfType<Collider>()).ToList();

        /// <summary>Awake once, then OnEnable, for the object and its active children.</summary>
        internal static void Wake(GameObject go, bool enable = true)
        {
            foreach (Behaviour behaviour in go.components.OfType<Behaviour>().ToList())
            {
                if (!behaviour.bAwake)
                {
                    behaviour.bAwake = true;
                    Send(behaviour, "Awake");
                }
                else if (!enable) continue;
                if (behaviour.enabled) Send(behaviour, "OnEnable");
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.bActive) Wake(child.gameObject, enable);
            }
        }

        static void Send(Component component, string message, params object[] args)
        {
            component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, args);
        }

        public static void Frame()
        {
            time += deltaTime;
            if (sPendingScene != null)
            {
                string scene = sPendingScene;
                sPendingScene = null;
                foreach (GameObject go in objects.Where(go => !go.kept)) destroyed.Add(go);
                DestroyPending();
                Build(scene);
                foreach (MonoBehaviour behaviour in Behaviours()) Send(behaviour, "OnLevelWasLoaded");
            }
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.bAwake && !b.bStarted && b.enabled))
            {
                behaviour.bStarted = true;
                Send(behaviour, "Start");
            }
            // Each physics step due by now: none on some frames, several on others.
            for (; fixedTime + fixedDeltaTime <= time + 0.0001f; fixedTime += fixedDeltaTime)
            {
                Triggers();
                foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.enabled)) Send(behaviour, "FixedUpdate");
            }
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.enabled)) Send(behaviour, "Update");
            Input.touches.Clear();
            // A due invoke runs at most once a frame.
            foreach (Invocation invocation in invokes.Where(i => i.due <= time).ToList())
            {
                if (!invokes.Contains(invocation)) continue;
                if (invocation.rate > 0f) invocation.due += invocation.rate;
                else invokes.Remove(invocation);
                Send(invocation.behaviour, invocation.method);
            }
            LeanTween.Update(deltaTime);
            DestroyPending();
        }

        static void Triggers()
        {
            List<Collider> colliders = Colliders();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                // Any pair with at least one trigger counts here, whereas Unity also needs a
                // Rigidbody on one of the two colliders before it sends trigger messages. This
                // stub sends only OnTriggerEnter, never OnTriggerStay or OnTriggerExit.
                foreach (Collider b in colliders.Skip(i + 1).Where(b => a.isTrigger || b.isTrigger))
                {
                    if (!a.Overlaps(b)) overlaps.Remove((a, b));
                    else if (overlaps.Add((a, b)))
                    {
                        TriggerEnter(a, b);
                        TriggerEnter(b, a);
                    }
                }
            }
        }

        static void TriggerEnter(Collider collider, Collider other)
        {
            foreach (MonoBehaviour behaviour in collider.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(behaviour, "OnTriggerEnter", other);
        }

        static void DestroyPending()
        {
            foreach (GameObject go in destroyed.ToList()) AddChildren(go);
            foreach (GameObject go in destroyed.ToList())
            {
                if (!objects.Remove(go)) continue;
                foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>())
                {
                    invokes.RemoveAll(i => i.behaviour == behaviour);
                    // Every behaviour of a removed object gets OnDestroy here, whether or not it
                    // was ever awake, and no OnDisable comes first. Unity calls OnDisable before
                    // OnDestroy and calls OnDestroy only on objects that were once active.
                    Send(behaviour, "OnDestroy");
                }
            }
            destroyed.Clear();
        }

        static void AddChildren(GameObject go)
        {
            foreach (Transform child in go.transform.children)
            {
                destroyed.Add(child.gameObject);
                AddChildren(child.gameObject);
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>Steps frames until the condition holds, at most maxFrames; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) Frame();
            return condition();
        }

        /// <summary>A finger lifted at the screen point during the next frame.</summary>
        public static void Tap(Vector2 position)
        {
            Input.touches.Add(new Touch { position = position, phase = TouchPhase.Ended });
            Frame();
        }

        /// <summary>A UI button clicked: it becomes the selected object, then its handler runs.</summary>
        public static void Click(GameObject button, Action onClick)
        {
            EventSystem.current.currentSelectedGameObject = button;
            // Unlike a UI click in Unity, the handler runs at once with no frame stepped, and
            // nothing checks that the button is active or interactable.
            onClick();
        }
    }
}
