// Stand-in for the Unity engine: only what the game's scripts call, and EngineLoop, the small frame
// loop that plays the engine's part (Awake, Start, Update, OnApplicationQuit, coroutines, input, time).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Includes components of inactive GameObjects here, unlike Unity, whose FindObjectOfType
        /// skips inactive objects by default.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object => EngineLoop.components.OfType<T>().FirstOrDefault();

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || IsNull(a) && IsNull(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake does not run here until the next EngineLoop.Frame, unlike Unity, which calls
            // it inside AddComponent on an active GameObject.
            var component = new T { gameObject = this, name = name };
            EngineLoop.components.Add(component);
            return component;
        }

        public void SetActive(bool value) => activeSelf = value;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(routine);
    }

    public class Transform : Component
    {
        public Vector3 position, eulerAngles, localScale = Vector3.one;

        /// <summary>
        /// Adds raw Euler angles with no wrap, unlike Unity, which rotates in local space and keeps
        /// eulerAngles within 0 to 360.
        /// </summary>
        public void Rotate(float x, float y, float z) => eulerAngles += new Vector3(x, y, z);
    }

    public class RectTransform : Transform { }

    public class Camera : Component
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Ignores the camera's rotation and always treats it as orthographic, unlike Unity, which
        /// uses its full projection.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var offset = position - transform.position;
            float pixelsPerUnit = Screen.height / (2 * orthographicSize);
            return new Vector3(Screen.width / 2f + offset.x * pixelsPerUnit, Screen.height / 2f + offset.y * pixelsPerUnit, offset.z);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;

        public void Play() => Debug.Log("Sound: " + clip + (loop ? " (loop)" : ""));
        public void Stop() => Debug.Log("Sound stopped: " + clip);
        public void PlayOneShot(AudioClip oneShot) => Debug.Log("Sound: " + oneShot);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        /// <summary>
        /// Exact comparison here, unlike Unity, whose Vector2 == treats vectors within a small
        /// distance as equal.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public override bool Equals(object other) => other is Vector2 v && this == v;
        public override int GetHashCode() => (x, y).GetHashCode();
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Abs(float f) => Math.Abs(f);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
        /// <summary>
        /// An absolute tolerance here, unlike Unity, which scales the tolerance with the larger
        /// operand's size.
        /// </summary>
        public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-6f;

        public static float MoveTowards(float current, float target, float maxDelta) =>
            Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static bool held, wasHeld;

        public static Touch[] touches => Array.Empty<Touch>();
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// The button index is ignored here, unlike Unity, which tracks each mouse button
        /// separately.
        /// </summary>
        public static bool GetMouseButton(int button) => held;
        public static bool GetMouseButtonDown(int button) => held && !wasHeld;
        public static bool GetMouseButtonUp(int button) => !held && wasHeld;
    }

    public static class Screen
    {
        public static int width, height;
        public static float dpi;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
    }

    /// <summary>
    /// Kept in memory; Save writes them to a file in the working folder, read back at the next launch.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        static PlayerPrefs() => Load();

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(FileName)) return;
            foreach (var line in File.ReadAllLines(FileName))
            {
                int split = line.IndexOf('=');
                values[line[..split]] = line[(split + 1)..];
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => values[key] = value.ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// Only Save writes the file, and EngineLoop.Quit does not call it itself, unlike Unity,
        /// which also saves PlayerPrefs on quit.
        /// </summary>
        public static void Save() => File.WriteAllLines(FileName, values.Select(p => p.Key + "=" + p.Value));

        public static void DeleteAll()
        {
            values.Clear();
            File.Delete(FileName);
        }
    }

    /// <summary>
    /// The engine's part, for the host: the scene's components, the frame loop, the mouse and quitting.
    /// </summary>
    public static class EngineLoop
    {
        class Routine
        {
            public IEnumerator steps;
            public float resumeAt;
        }

        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Routine> routines = new List<Routine>();

        public static void SetMouse(Vector2 position, bool held)
        {
            Input.mousePosition = position;
            Input.held = held;
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var due = routines.Where(r => r.resumeAt <= Time.time).ToArray();
            var behaviours = components.OfType<MonoBehaviour>().ToArray();
            // Awake and Start run for inactive GameObjects too, unlike Unity, which holds them
            // until the object is first activated.
            foreach (var b in behaviours.Where(b => !b.awoken)) { b.awoken = true; Call(b, "Awake"); }
            foreach (var b in behaviours.Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
            foreach (var b in behaviours.Where(b => b.gameObject.activeSelf)) Call(b, "Update");
            foreach (var r in due) Step(r);
            Input.wasHeld = Input.held;
        }

        public static void Quit()
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray()) Call(b, "OnApplicationQuit");
        }

        /// <summary>
        /// Destroys the scene and reads the saved PlayerPrefs back, as a new launch does.
        /// </summary>
        public static void Clear()
        {
            foreach (var c in components) c.destroyed = c.gameObject.destroyed = true;
            components.Clear();
            routines.Clear();
            Time.time = 0;
            Input.held = Input.wasHeld = false;
            PlayerPrefs.Load();
        }

        public static void StartCoroutine(IEnumerator steps) => Step(new Routine { steps = steps });

        static void Step(Routine routine)
        {
            routines.Remove(routine);
            if (!routine.steps.MoveNext()) return;
            routine.resumeAt = Time.time + (routine.steps.Current is WaitForSeconds wait ? wait.seconds : 0);
            routines.Add(routine);
        }

        static void Call(MonoBehaviour behaviour, string message)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = behaviour.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(message, flags, null, Type.EmptyTypes, null);
                if (method == null) continue;
                method.Invoke(behaviour, null);
                return;
            }
        }
    }
}
