// Stand-in for the Unity engine (UnityEngine): not the engine, only the members that src calls and
// the few that the example needs to build a scene and run frames. No rendering, decoding or sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The player loop, driven by the host: the scene's objects, each script's Start once before its
    /// first Update, coroutines, and the video players' clocks.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<(IEnumerator routine, float wake)> coroutines = new List<(IEnumerator, float)>();
        static float now;

        /// <summary>Empties the scene before the host builds a new one.</summary>
        public static void Reset(int displays)
        {
            roots.Clear();
            coroutines.Clear();
            now = 0;
            Application.hasQuit = false;
            Display.displays = Enumerable.Range(0, displays).Select(i => new Display()).ToArray();
        }

        /// <summary>The scene's objects, each before its children, in order.</summary>
        public static IEnumerable<GameObject> Objects() => roots.SelectMany(Tree);

        static IEnumerable<GameObject> Tree(GameObject o) =>
            Enumerable.Range(0, o.transform.childCount).SelectMany(i => Tree(o.transform.GetChild(i).gameObject)).Prepend(o);

        /// <summary>Runs one frame; the keys given are down during it.</summary>
        public static void Frame(float deltaTime, params KeyCode[] keys)
        {
            Time.deltaTime = deltaTime;
            now += deltaTime;
            Input.down = keys;
            List<Component> all = Objects().SelectMany(o => o.components).ToList();
            foreach (Video.VideoPlayer player in all.OfType<Video.VideoPlayer>())
            {
                player.Advance(deltaTime);
            }
            foreach (MonoBehaviour script in all.OfType<MonoBehaviour>().Where(s => !s.started))
            {
                script.started = true;
                Call(script, "Start");
            }
            foreach (MonoBehaviour script in all.OfType<MonoBehaviour>())
            {
                Call(script, "Update");
            }
            foreach (var due in coroutines.Where(c => c.wake <= now).ToList())
            {
                coroutines.Remove(due);
                Run(due.routine);
            }
        }

        static void Call(MonoBehaviour script, string method) =>
            script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, null, null);

        /// <summary>Runs a coroutine to its next yield and keeps it until its wait has passed.</summary>
        internal static void Run(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // Any yield other than WaitForSeconds gets a wake time of now. A coroutine that
                // yields null from Start or Update therefore resumes after the Updates of the same
                // frame, whereas Unity resumes it in the next frame.
                coroutines.Add((routine, now + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
            }
        }
    }

    public class Object
    {
        public string name;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        public void StartCoroutine(IEnumerator routine) => Engine.Run(routine);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<RectTransform>();
            Engine.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Matches the exact name over every object in tree order; unlike Unity, a '/' in the name
        /// is not read as a path.
        /// </summary>
        public static GameObject Find(string name) => Engine.Objects().FirstOrDefault(o => o.name == name);
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                // Only relinks the transform and keeps localPosition as it was, whereas Unity's
                // parent setter keeps the world position and changes the local one.
                if (parentTransform == null) Engine.roots.Remove(gameObject); else parentTransform.children.Remove(this);
                parentTransform = value;
                if (value == null) Engine.roots.Add(gameObject); else value.children.Add(this);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        public void SetSiblingIndex(int index)
        {
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(Math.Clamp(index, 0, parentTransform.children.Count), this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta, anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), offsetMin, offsetMax;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        /// <summary>The point a fraction t (clamped to 0..1) of the way from a to b.</summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        /// <summary>
        /// Compares exactly, whereas Unity's Vector3 == allows a tiny tolerance.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
    }

    public struct Color
    {
        public float r, g, b, a;

        /// <summary>Each component is clamped to 0..1.</summary>
        public Color(float r, float g, float b, float a)
        {
            // The clamp differs from Unity, whose Color constructor keeps values outside 0..1.
            this.r = Math.Clamp(r, 0, 1);
            this.g = Math.Clamp(g, 0, 1);
            this.b = Math.Clamp(b, 0, 1);
            this.a = Math.Clamp(a, 0, 1);
        }

        public static Color clear => new Color(0, 0, 0, 0);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>
        /// Exact, whereas Unity's Color == compares with a small tolerance.
        /// </summary>
        public static bool operator ==(Color c, Color d) => c.r == d.r && c.g == d.g && c.b == d.b && c.a == d.a;
        public static bool operator !=(Color c, Color d) => !(c == d);
        public override bool Equals(object other) => other is Color c && this == c;
        public override int GetHashCode() => (r, g, b, a).GetHashCode();
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Mathf
    {
        public static float Round(float f) => (float)Math.Round(f);
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output, where the tests capture it; Unity's Debug.Log goes to its
        /// console and log file instead.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host ends the run after the frame.</summary>
        public static bool hasQuit;
        public static void Quit() => hasQuit = true;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static KeyCode[] down = new KeyCode[0];
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public class Display
    {
        public static Display[] displays;
        public bool active;
        public void Activate() => active = true;
    }

    public class Camera : Component
    {
        public static int allCamerasCount => Engine.Objects().Count(o => o.GetComponent<Camera>() != null);
    }

    public class AnimationClip : Object { }

    public class AnimationState
    {
        public string name;
    }

    public class Animation : Component, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        /// <summary>The clip last played.</summary>
        public string played;

        public void AddClip(AnimationClip clip, string newName) => states.Add(new AnimationState { name = newName });

        public void Play(string animation)
        {
            if (states.Any(s => s.name == animation)) played = animation;
        }

        public IEnumerator GetEnumerator() => states.GetEnumerator();
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;
        /// <summary>What the texture holds: GL.Clear fills it.</summary>
        public Color color;
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor && RenderTexture.active != null) RenderTexture.active.color = backgroundColor;
        }
    }

    public class Sprite : Object { }

    public class AudioSource : Component
    {
        public float volume = 1;
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class SerializeField : Attribute { }
}
