// Stand-in for the Unity engine: the types the scripts call, and a plain frame loop that runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// The cast makes destroying a component throw here, while Unity destroys just that
        /// component.
        /// </summary>
        public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = new GameObject(original.name + "(Clone)") { tag = original.tag };
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            // Skip(1) leaves out the Transform. Children are not cloned and the clone is always
            // active, unlike in Unity.
            clone.components.AddRange(original.components.Skip(1).Select(component => (Component)component.MemberwiseClone()));
            // A field that referred to a component of the original refers to the clone's own.
            foreach (var copy in clone.components)
            {
                copy.gameObject = clone;
                foreach (var field in copy.GetType().GetFields(Engine.Members))
                {
                    if (field.GetValue(copy) is Component target && target.gameObject == original)
                    {
                        field.SetValue(copy, clone.components[original.components.IndexOf(target)]);
                    }
                }
            }
            return clone;
        }

        public static T FindAnyObjectByType<T>() => Engine.Components<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() => Engine.Components<T>().ToArray();
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag that is not defined is set.
        /// </summary>
        public string tag;
        public Transform transform;
        internal List<Component> components = new();
        private bool active = true;

        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (!prefab)
            {
                Engine.scene.Add(this);
            }
        }

        public GameObject gameObject => this;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name) => Engine.Components<GameObject>().FirstOrDefault(o => o.name == name);

        /// <summary>
        /// No Awake or OnEnable is sent, unlike Unity, which calls Awake at once on an active
        /// object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Only a flag here: no OnEnable or OnDisable is sent and coroutines keep running, whereas
        /// Unity stops them on deactivation.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public bool CompareTag(string tag) => this.tag == tag;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        public Transform parent;

        /// <summary>
        /// Moves in world space, ignoring rotation, while Unity's default is the object's own
        /// space.
        /// </summary>
        public void Translate(Vector3 translation) => position = position + translation;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            coroutine.Resume();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) => Engine.coroutines.Remove(coroutine);

        public static void print(object message) => Console.WriteLine(message);
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resumeFrame;

        internal void Resume()
        {
            Engine.coroutines.Remove(this);
            if (routine.MoveNext())
            {
                // Each yield must be a WaitForSeconds, rounded to whole frames. Yield return null
                // throws here, while Unity waits one frame.
                resumeFrame = Engine.frame + (int)Math.Round(((WaitForSeconds)routine.Current).seconds / Time.deltaTime);
                Engine.coroutines.Add(this);
            }
        }
    }

    public static class Engine
    {
        internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static List<GameObject> scene = new();
        internal static List<GameObject> destroyed = new();
        internal static List<Coroutine> coroutines = new();
        internal static int frame;
        private static HashSet<(Collider, Collider)> contacts = new();

        // What is on the active objects still in the scene; a GameObject counts as its own.
        internal static List<T> Components<T>() => scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.Append<Object>(o).OfType<T>()).ToList();

        public static void Step()
        {
            frame++;
            foreach (var behaviour in Components<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            Simulate();
            foreach (var behaviour in Components<MonoBehaviour>().Where(b => b.started))
            {
                Send(behaviour, "Update");
            }
            foreach (var coroutine in coroutines.Where(c => c.resumeFrame <= frame).ToList())
            {
                coroutine.Resume();
            }
            scene.RemoveAll(destroyed.Contains);
            coroutines.RemoveAll(c => destroyed.Contains(c.owner.gameObject));
            destroyed.Clear();
            if (SceneManager.loading != null)
            {
                scene.Clear();
                coroutines.Clear();
                SceneManager.active.name = SceneManager.loading;
                SceneManager.loading = null;
                SceneManager.builders[SceneManager.active.name]();
            }
            Input.axes.Clear();
            Input.keysDown.Clear();
        }

        private static void Simulate()
        {
            var colliders = Components<Collider>();
            foreach (var body in Components<Rigidbody>())
            {
                var own = body.GetComponent<Collider>();
                body.velocity.y -= 9.81f * Time.deltaTime;
                body.transform.Translate(body.velocity * Time.deltaTime);
                foreach (var ground in colliders.Where(c => !c.isTrigger && c.GetComponent<Rigidbody>() == null && Overlap(own, c)))
                {
                    float top = ground.transform.position.y + ground.size.y / 2;
                    if (body.transform.position.y > top)
                    {
                        body.transform.position.y = top + own.size.y / 2;
                        body.velocity.y = Math.Max(body.velocity.y, 0);
                    }
                }
            }
            foreach (var agent in Components<NavMeshAgent>().Where(a => a.destination != null))
            {
                // A straight line at constant speed, with no acceleration or NavMesh, unlike
                // Unity's agent.
                agent.transform.position = Vector3.MoveTowards(agent.transform.position, agent.destination.Value, agent.speed * Time.deltaTime);
            }
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (Overlap(a, b) && touching.Add((a, b)) && !contacts.Contains((a, b)))
                    {
                        bool trigger = a.isTrigger || b.isTrigger;
                        foreach (var (self, other) in new[] { (a, b), (b, a) })
                        {
                            foreach (var behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                            {
                                // Sent even when neither object has a Rigidbody, while Unity sends
                                // these messages only when one of the pair has one.
                                Send(behaviour, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? other : new Collision { gameObject = other.gameObject });
                            }
                        }
                    }
                }
            }
            contacts = touching;
        }

        // Touching boxes overlap, so a body resting on the ground stays in contact.
        private static bool Overlap(Collider a, Collider b)
        {
            Vector3 distance = a.transform.position - b.transform.position, reach = (a.size + b.size) * 0.5f;
            return Math.Abs(distance.x) <= reach.x && Math.Abs(distance.y) <= reach.y && Math.Abs(distance.z) <= reach.z;
        }

        private static void Send(MonoBehaviour target, string message, params object[] arguments)
        {
            try
            {
                target.GetType().GetMethod(message, Members)?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.GetType().Name + ": " + exception.Message);
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        private float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : new Vector3();

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var toTarget = target - current;
            return toTarget.magnitude <= maxDistanceDelta ? target : current + toTarget.normalized * maxDistanceDelta;
        }
    }

    public struct Quaternion
    {
    }

    public static class Time
    {
        /// <summary>
        /// Fixed here, while Unity's deltaTime varies from frame to frame.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public enum KeyCode
    {
        Space,
    }

    // Holds what is set for the coming frame only.
    public static class Input
    {
        internal static Dictionary<string, float> axes = new();
        internal static HashSet<KeyCode> keysDown = new();

        /// <summary>
        /// The raw value for one frame, without the smoothing of Unity's GetAxis.
        /// </summary>
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static void PressKey(KeyCode key) => keysDown.Add(key);
    }

    public static class Random
    {
        /// <summary>
        /// Max is never returned here, while Unity's float Range can return it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)System.Random.Shared.NextDouble() * (max - min);

        public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public void AddForce(Vector3 force) => velocity = velocity + force * Time.deltaTime;
    }

    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material material;
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Component
    {
        public float speed = 3.5f;
        internal Vector3? destination;

        public void SetDestination(Vector3 target) => destination = target;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static readonly Dictionary<string, Action> builders = new();
        internal static Scene active;
        internal static string loading;

        public static void LoadScene(string sceneName) => loading = sceneName;

        public static Scene GetActiveScene() => active;
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public ButtonClickedEvent onClick = new();

        public class ButtonClickedEvent : List<Action>
        {
            public void AddListener(Action call) => Add(call);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public static class EventSystem
    {
        /// <summary>
        /// Clicks the first active button found, regardless of any selection.
        /// </summary>
        public static void Submit() => Object.FindAnyObjectByType<UI.Button>()?.onClick.ToList().ForEach(listener => listener());
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
