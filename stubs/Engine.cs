// Stand-in for the Unity engine (UnityEngine core types and its player loop), not the real library.
// Own code written from this project's callers: it keeps the live GameObjects and a host calls Engine
// to run frames of a fixed step, sending Unity's messages (Awake, OnEnable, Start, Update, ...) by name.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        internal bool destroyed;
        public virtual string name { get; set; }
        public int GetInstanceID() => id;

        // A destroyed object compares equal to null and is false, as in Unity.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (!a && !b) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj)
        {
            // Destroying a component does nothing in this stub, unlike Unity, which removes it
            // from its GameObject; only a GameObject is queued, to be removed at the end of the
            // frame.
            if (obj is GameObject go) Engine.doomed.Add(go);
        }

        /// <summary>Components of that type on active objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        bool active = true;
        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Attach(component);
            Engine.Refresh(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Only an exact name matches in this stub; Unity also takes a path with slashes through
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            // Unity's loader never leaves a serialized list or [Serializable] class null.
            for (var type = component.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(component) == null
                        && (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>)
                            || field.FieldType.IsDefined(typeof(SerializableAttribute)) && field.FieldType.GetConstructor(Type.EmptyTypes) != null))
                        field.SetValue(component, Activator.CreateInstance(field.FieldType));
        }
    }

    public class Component : Object
    {
        internal bool awoken, started, enabledState;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { _enabled = value; Engine.Refresh(gameObject); }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour { }

    /// <summary>position is the parent's position plus localPosition; scale and rotation are stored, not composed.</summary>
    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation;

        public Vector3 position
        {
            get => _parent ? _parent.position + localPosition : localPosition;
            set => localPosition = _parent ? value - _parent.position : value;
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public int childCount => children.Count;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
            Engine.Refresh(gameObject);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class ScriptableObject : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>Plays nothing.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { }
    }

    public class CanvasGroup : Component
    {
        public bool interactable = true;
    }

    /// <summary>One screen unit is one world unit.</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// This stub takes a camera on an active object even if the Camera component is disabled,
        /// unlike Unity's Camera.main, which returns only an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    /// <summary>The host sets the pointer and the buttons; Down and Up are true for one frame.</summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];

        public static void Press(int button) => held[button] = down[button] = true;

        public static void Release(int button)
        {
            held[button] = false;
            up[button] = true;
        }

        internal static void EndFrame()
        {
            Array.Clear(down);
            Array.Clear(up);
        }
    }

    public static class Time
    {
        public static float time => Engine.frame * Engine.FixedStep;
        /// <summary>
        /// Every frame lasts exactly FixedStep here, unlike Unity, where deltaTime is the measured
        /// time of the last frame.
        /// </summary>
        public static float deltaTime => Engine.FixedStep;
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }
        public static int targetFrameRate { get; set; }
    }

    public static class Debug
    {
        // Unity's console shows rich text; this one drops the colour tags.
        public static void Log(object message) => Console.WriteLine(Regex.Replace($"{message}", "</?color[^>]*>", ""));
        public static void LogException(Exception exception) => Console.WriteLine(exception);
    }

    public static class Random
    {
        static System.Random random = new();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : PropertyAttribute { }
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }
    /// <summary>
    /// The order is ignored in this stub: components get their messages in the order their objects
    /// were created, unlike Unity, which sorts scripts by it.
    /// </summary>
    public sealed class DefaultExecutionOrder : Attribute { public DefaultExecutionOrder(int order) { } }

    /// <summary>
    /// The player loop. Per frame: Start, Update, mouse and trigger messages, tweens, task timers, posted
    /// work, then deferred Destroy. An exception from one call is printed and the frame goes on.
    /// </summary>
    public static class Engine
    {
        public const float FixedStep = 0.02f;
        public static int frame { get; private set; }
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<GameObject> doomed = new();
        static readonly List<(Func<bool> done, TaskCompletionSource source, CancellationToken token)> waits = new();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new();
        static readonly LoopContext context = new();

        /// <summary>Destroys everything, for a fresh scene.</summary>
        public static void Reset()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (var go in objects.Where(go => !go.transform.parent).ToList())
                Kill(go);
            objects.Clear();
            doomed.Clear();
            waits.Clear();
            context.Clear();
            DG.Tweening.Tween.running.Clear();
            Physics2D.Clear();
            Input.EndFrame();
            frame = 0;
        }

        public static void Run(float seconds)
        {
            for (int i = Mathf.CeilToInt(seconds / FixedStep - 0.001f); i > 0; i--)
                Frame();
        }

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Application.isPlaying = true;
            frame++;
            // This stub sends only Start and Update, so FixedUpdate and LateUpdate never run, and
            // trigger messages come after Update, where Unity's physics step sends them before it.
            var live = Object.FindObjectsOfType<Behaviour>();
            foreach (var behaviour in live)
                if (!behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            foreach (var behaviour in live)
                if (behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                    Send(behaviour, "Update");
            Physics2D.Tick();
            DG.Tweening.Tween.Tick(FixedStep);
            foreach (var wait in waits.ToList())
            {
                if (wait.token.IsCancellationRequested) wait.source.TrySetCanceled(wait.token);
                else if (wait.done()) wait.source.TrySetResult();
                else continue;
                waits.Remove(wait);
            }
            context.Drain();
            while (doomed.Count > 0)
            {
                var go = doomed[0];
                doomed.RemoveAt(0);
                Kill(go);
            }
            Input.EndFrame();
        }

        /// <summary>A task that ends in the frame its condition holds, or is cancelled by the token.</summary>
        internal static Task Wait(Func<bool> done, CancellationToken token)
        {
            var source = new TaskCompletionSource();
            waits.Add((done, source, token));
            return source.Task;
        }

        /// <summary>Sends a message to a component by name, private methods too.</summary>
        internal static void Send(Component component, string message, params object[] args)
        {
            var type = component.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                // An IEnumerator Start is only called here, so its body never runs, unlike Unity,
                // which runs it as a coroutine.
                method.Invoke(component, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Awake, OnEnable and OnDisable for the object and its children, as their state changed.</summary>
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var component in go.components.ToList())
            {
                var active = go.activeInHierarchy;
                if (active && !component.awoken)
                {
                    component.awoken = true;
                    Send(component, "Awake");
                }
                var on = active && component.awoken && (component is not Behaviour b || b.enabled);
                if (on == component.enabledState) continue;
                component.enabledState = on;
                Send(component, on ? "OnEnable" : "OnDisable");
            }
            foreach (Transform child in go.transform)
                Refresh(child.gameObject);
        }

        static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform)
                Kill(child.gameObject);
            foreach (var component in go.components)
            {
                if (component.enabledState) Send(component, "OnDisable");
                if (component.awoken) Send(component, "OnDestroy");
                component.destroyed = true;
            }
            go.destroyed = true;
            go.transform.SetParent(null, false);
            objects.Remove(go);
        }

        /// <summary>Runs posted work in the loop, so await and async void continue on it.</summary>
        sealed class LoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback work, object state)> queue = new();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
            public void Clear() => queue.Clear();

            public void Drain()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
                {
                    try { item.work(item.state); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
