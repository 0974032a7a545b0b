// Stand-ins, not the real libraries, for: Unity's NavMeshAgent (UnityEngine.AI, walks in a straight line) and
// NavMeshSurface (Unity.AI.Navigation), URP's Light2D, Addressables (prefabs registered by the host, data assets
// read from Configs/<address>.json beside the program, blank sprites), Kryz.CharacterStats, Animancer, and
// Behavior Designer's tasks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3? destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        public void ResetPath() => destination = null;

        void OnDisable() => destination = null;

        void Update()
        {
            if (destination is not { } target) return;
            // Moves in a straight line, with no path, obstacle avoidance or acceleration, and
            // clears the destination on arrival; Unity's agent follows a baked NavMesh path.
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            if (transform.position == target) destination = null;
        }
    }
}

namespace Unity.AI.Navigation
{
    public class NavMeshSurface : UnityEngine.MonoBehaviour { }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : MonoBehaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>Done at once.</summary>
    public readonly struct AsyncOperationHandle<T>
    {
        public T Result { get; }
        public AsyncOperationHandle(T result) => Result = result;
        public TaskAwaiter<T> GetAwaiter() => Task.FromResult(Result).GetAwaiter();
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly Dictionary<string, Func<GameObject>> prefabs = new();
        static readonly Dictionary<string, object> assets = new();
        static readonly JsonSerializerOptions json = new() { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

        /// <summary>The host registers a prefab as a function that builds a fresh GameObject.</summary>
        public static void Register(string address, Func<GameObject> build) => prefabs[address] = build;

        public static AsyncOperationHandle<GameObject> InstantiateAsync(string key, Transform parent = null, bool instantiateInWorldSpace = false)
        {
            var instance = prefabs[key]();
            instance.transform.SetParent(parent, instantiateInWorldSpace);
            instance.SetActive(true);
            return new(instance);
        }

        /// <summary>Each address is loaded once.</summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(string key)
        {
            if (!assets.TryGetValue(key, out var asset))
                assets[key] = asset = typeof(T) == typeof(Sprite)
                    ? new Sprite { name = key }
                    : JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Configs", key + ".json")), json);
            return new((T)asset);
        }

        public static bool ReleaseInstance(GameObject instance)
        {
            // Destroys any object and reports true; Unity's Addressables returns false for an
            // instance it did not create.
            Object.Destroy(instance);
            return true;
        }
    }
}

namespace Kryz.CharacterStats
{
    public enum StatModType { PercentAdd }

    public class StatModifier
    {
        public float Value;
        public readonly StatModType Type;

        public StatModifier(float value, StatModType type)
        {
            Value = value;
            Type = type;
        }
    }

    /// <summary>Value is the base value raised by the sum of the percent modifiers, recomputed when dirty.</summary>
    public class CharacterStat
    {
        readonly List<StatModifier> modifiers = new();
        float baseValue, value;
        bool isDirty = true;

        public CharacterStat(float baseValue) => this.baseValue = baseValue;

        public float BaseValue
        {
            get => baseValue;
            set { baseValue = value; isDirty = true; }
        }

        public float Value
        {
            get
            {
                // Sums only percent modifiers and does no rounding; Kryz.CharacterStats also
                // applies flat and percent-multiply modifiers and rounds the final value to four
                // decimals.
                if (isDirty) value = baseValue * (1 + modifiers.Sum(m => m.Value));
                isDirty = false;
                return value;
            }
        }

        public void AddModifier(StatModifier modifier)
        {
            modifiers.Add(modifier);
            isDirty = true;
        }

        public bool RemoveModifier(StatModifier modifier)
        {
            isDirty = true;
            return modifiers.Remove(modifier);
        }

        public void SetDirty() => isDirty = true;
    }
}

namespace Animancer
{
    /// <summary>A clip of a length in seconds, with named events at normalized times set on the asset.</summary>
    public class ClipTransition
    {
        public float length = 1;
        public ClipEvents Events { get; } = new();
    }

    public class ClipEvents
    {
        internal readonly List<(string name, float time)> times = new();
        internal readonly Dictionary<string, Action> callbacks = new();
        public Action OnEnd;

        public void Add(string name, float normalizedTime) => times.Add((name, normalizedTime));
        public void AddCallback(string name, Action callback) => callbacks[name] = callbacks.GetValueOrDefault(name) + callback;
    }

    /// <summary>Playing fires each event when its time passes and OnEnd at the end.</summary>
    public class AnimancerComponent : UnityEngine.MonoBehaviour
    {
        ClipTransition playing;
        float time;

        public void Play(ClipTransition clip)
        {
            playing = clip;
            time = 0;
        }

        void Update()
        {
            if (playing is not { } clip) return;
            var before = time;
            time += UnityEngine.Time.deltaTime;
            foreach (var (name, at) in clip.Events.times)
                if (before < at * clip.length && at * clip.length <= time)
                    clip.Events.callbacks.GetValueOrDefault(name)?.Invoke();
            if (time < clip.length || playing != clip) return;
            playing = null;
            clip.Events.OnEnd?.Invoke();
        }
    }
}

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
        public virtual void OnEnd() { }
    }

    public abstract class Action : Task { }
}
