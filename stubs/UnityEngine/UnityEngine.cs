// Stands in for the Unity engine: only the members that the scripts, example and tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeFieldAttribute : Attribute
    {
    }

    public record struct Vector2(float x, float y)
    {
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);

        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    public record struct Vector3(float x, float y, float z = 0);

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color cyan => new(0, 1, 1, 1);
    }

    public record struct LayerMask(int value)
    {
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new(value);
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

        public static float SmoothStep(float from, float to, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return Lerp(from, to, t * t * (3f - 2f * t));
        }
    }

    public static class Time
    {
        public static float deltaTime, time;
        public static int frameCount;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color;

        /// <summary>
        /// This prints a line to the console instead of drawing in the scene view as Unity does.
        /// The gizmo test compares this exact text.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) => Console.WriteLine($"Gizmo: wire sphere at {center}, radius {radius}, {color}");
    }

    public static class Shader
    {
        static readonly Dictionary<string, int> ids = new();

        public static int PropertyToID(string name) => ids.TryGetValue(name, out int id) ? id : ids[name] = ids.Count;
    }

    public class Material
    {
        readonly Dictionary<int, float> floats = new();

        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(int nameID) => floats.GetValueOrDefault(nameID);
    }

    public class Transform
    {
        public Vector3 position;
    }

    public class GameObject
    {
        public string name, tag = "Untagged";
        public int layer;
        public Transform transform = new();
        internal List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public bool CompareTag(string tag) => this.tag == tag;
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws. The stub
        /// keeps no list of defined tags.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.Find(o => o.CompareTag(tag));

        /// <summary>
        /// A method that no behaviour has is skipped silently, unlike Unity's default, which logs
        /// an error when no receiver is found.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.Call(methodName, value == null ? null : new[] { value });
            }
        }
    }

    public class Component
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.routines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        internal void Call(string name, object[] args = null) =>
            GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float time;

        internal void Resume()
        {
            if (!routine.MoveNext())
            {
                Engine.routines.Remove(this);
                return;
            }
            frame = Time.frameCount + 1;
            time = Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class SpriteRenderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material material = new();
    }

    public class Collider2D : Component
    {
    }

    public class Collision2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Each collider counts as a point at its object's position, unlike Unity, which tests the
        /// collider's shape against the circle.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Engine.objects.SelectMany(o => o.components).OfType<Collider2D>()
                .Where(c => (layerMask >> c.gameObject.layer & 1) == 1 && Vector2.Distance(c.transform.position, point) <= radius).ToArray();
    }

    // The host's side: the main loop, and what loading a scene file sets.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Coroutine> routines = new();

        public static void Step(float deltaTime, int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Time.frameCount++;
                Time.deltaTime = deltaTime;
                Time.time += deltaTime;
                var behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();
                foreach (var behaviour in behaviours.Where(b => !b.started))
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
                foreach (var behaviour in behaviours)
                {
                    behaviour.Call("Update");
                }
                foreach (var coroutine in routines.ToArray())
                {
                    if (!objects.Contains(coroutine.owner.gameObject))
                    {
                        routines.Remove(coroutine);
                    }
                    else if (Time.frameCount >= coroutine.frame && Time.time >= coroutine.time)
                    {
                        coroutine.Resume();
                    }
                }
            }
        }

        public static void Set(Component component, string field, object value) =>
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }
}
