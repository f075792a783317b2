// Stand-in for the Unity 4 engine, not rebuilt: what src/ and stubs/ call, run by a host. Nothing is
// drawn or heard; sounds are told through Debug.Log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool m_destroyed;

    // A destroyed object equals null, as in the engine.
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (object)a == null && b.m_destroyed || (object)b == null && a.m_destroyed;
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        // Only a GameObject can be copied here; Unity's Instantiate also accepts a component and
        // clones that component's object.
        GameObject copy = Copy((GameObject)original, null);
        // The copy is always made active, whereas Unity keeps the original's active state, so an
        // inactive prefab gives an inactive clone there.
        copy.m_active = true;
        copy.transform.position = position;
        copy.transform.localRotation = rotation;
        return copy;
    }

    private static GameObject Copy(GameObject original, Transform parent)
    {
        GameObject copy = new GameObject(original.name) { m_active = original.m_active };
        copy.transform.parent = parent;
        copy.transform.localPosition = original.transform.localPosition;
        copy.transform.localRotation = original.transform.localRotation;
        // Components are shallow-copied, so fields pointing at objects inside the original still
        // point there; Unity remaps such references to the copy.
        original.m_components.ForEach(c => copy.Add((Component)c.MemberwiseClone()));
        original.transform.m_children.ForEach(t => Copy(t.gameObject, copy.transform));
        return copy;
    }

    public static void Destroy(Object obj)
    {
        // Destruction takes effect at once, whereas Unity delays Destroy until after the current
        // frame's update.
        obj.m_destroyed = true;

        if (obj is Component c)
        {
            c.gameObject.m_components.Remove(c);
            return;
        }

        GameObject go = (GameObject)obj;
        go.transform.parent = null;
        GameObject.s_scene.Remove(go);
        go.m_components.ForEach(x => x.m_destroyed = true);
        Array.ForEach(go.transform.m_children.ToArray(), t => Destroy(t.gameObject));
    }
}

public class GameObject : Object
{
    // The level's objects, children too, in the order made.
    internal static List<GameObject> s_scene = new();
    internal List<Component> m_components = new();
    internal bool m_active = true;
    public Transform transform;

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        s_scene.Add(this);
    }

    public AudioSource audio => GetComponent<AudioSource>();
    public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
    public T GetComponent<T>() where T : Component => m_components.Find(c => c is T) as T;
    public void SetActive(bool value) => m_active = value;
    public static GameObject Find(string name) => s_scene.Find(go => go.name == name && go.activeInHierarchy);

    internal Component Add(Component c)
    {
        c.gameObject = this;
        (c as MonoBehaviour)?.m_state = 0;
        m_components.Add(c);
        return c;
    }

    // Calls the method, private ones too, on each script.
    public void SendMessage(string methodName)
    {
        // A script without the method is skipped silently, whereas Unity's default SendMessage
        // logs an error when nothing receives it.
        Array.ForEach(m_components.ToArray(), c => (c as MonoBehaviour)?.Call(methodName));
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public AudioSource audio => GetComponent<AudioSource>();
    public Renderer renderer => GetComponent<Renderer>();
    public Collider collider => GetComponent<Collider>();
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    internal List<Transform> m_children = new();
    private Transform m_parent;
    public Vector3 localPosition;
    public Quaternion localRotation;

    public int childCount => m_children.Count;
    public Transform GetChild(int index) => m_children[index];

    public Transform parent
    {
        get { return m_parent; }
        set
        {
            m_parent?.m_children.Remove(this);
            m_parent = value;
            m_parent?.m_children.Add(this);
        }
    }

    public Vector3 position
    {
        // Only the parent's position is added; Unity also applies the parent's rotation and scale.
        get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
        set { localPosition = m_parent == null ? value : value - m_parent.position; }
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    // Coroutines, and InvokeRepeating's timers as coroutines.
    internal static List<(MonoBehaviour owner, string invoke, IEnumerator routine)> s_routines = new();
    // 0: new, 1: awoken, 2: started.
    internal int m_state;

    public static void print(object message) => Debug.Log(message);
    public void InvokeRepeating(string methodName, float time, float repeatRate) => Run(methodName, Repeat(methodName, time, repeatRate));
    public void CancelInvoke(string methodName) => s_routines.RemoveAll(r => r.owner == this && r.invoke == methodName);
    public void StartCoroutine(string methodName) => Run(null, (IEnumerator)Call(methodName));

    private void Run(string invoke, IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            s_routines.Add((this, invoke, routine));
        }
    }

    private IEnumerator Repeat(string methodName, float time, float repeatRate)
    {
        for (float left = time; ; left -= Time.deltaTime)
        {
            if (left <= 0.0f)
            {
                left += repeatRate;
                Call(methodName);
            }

            yield return null;
        }
    }

    internal object Call(string methodName)
    {
        return GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    // Messages the scripts in that state on active objects (from Start on, enabled ones).
    internal static void Each(int state, string message)
    {
        foreach (GameObject go in GameObject.s_scene.ToArray())
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour b && b != null && go.activeInHierarchy && b.m_state == state && (state == 0 || b.enabled))
                {
                    b.m_state = Math.Min(state + 1, 2);
                    b.Call(message);
                }
            }
        }
    }
}

public class Camera : Behaviour
{
    // The first camera on an active object.
    public static Camera main => GameObject.s_scene.Find(go => go.activeInHierarchy && go.GetComponent<Camera>() != null)?.GetComponent<Camera>();
}

public class Animator : Behaviour { }

public class AudioSource : Behaviour
{
    public float volume = 1.0f;

    public void PlayOneShot(AudioClip clip) => Debug.Log(gameObject.name + " plays " + clip.name);
    public void Stop() => Debug.Log(gameObject.name + " stops");
}

public class AudioClip : Object { }

public class Texture : Object { }

public class Material : Object
{
    public Vector2 mainTextureOffset;
}

public class Renderer : Component
{
    public Material material = new();
}

// A box, centred from the object's position.
public class Collider : Component
{
    public Vector3 center, size;

    public Bounds bounds => new(transform.position + center, size);
}

public class GUIText : Behaviour
{
    public string text;
}

public class GUITexture : Behaviour
{
    public Rect pixelInset;
}

public class GUIStyle { }

public static class GUI
{
    public static Matrix4x4 matrix;
    public static Color color;

    public static void DrawTexture(Rect position, Texture image) { }

    // True when this frame's touch is in the rectangle; the press uses the event.
    public static bool RepeatButton(Rect position, string text, GUIStyle style)
    {
        Vector3 t = matrix.m_pos, s = matrix.m_scale;
        // Touches count from the bottom, the GUI from the top.
        bool pressed = Input.touches.Any(p => position.Contains(new Vector2((p.position.x - t.x) / s.x, (Screen.height - p.position.y - t.y) / s.y)));

        if (pressed)
        {
            Event.current.type = EventType.Used;
        }

        return pressed;
    }
}

public enum EventType { Repaint, Used }

public class Event
{
    public static Event current;
    public EventType type;
}

public enum TouchPhase { Began }

public struct Touch
{
    public TouchPhase phase;
    public Vector2 position;
}

public static class Input
{
    // Set by the host; a touch lasts one frame.
    public static Touch[] touches = new Touch[0];
    public static int touchCount => touches.Length;
}

public static class Screen
{
    public static int width, height;
}

public static class Time
{
    public static float deltaTime;
}

public static class Application
{
    public static int targetFrameRate;
    public static bool isEditor;
    // What builds each level, set by the host.
    public static Action[] levels;
    private static int s_loading = -1;

    // Loaded at the end of the frame, as in the engine.
    public static void LoadLevel(int index) => s_loading = index;

    // The host runs each frame.
    public static void RunFrame(float deltaTime)
    {
        if (s_loading >= 0)
        {
            Array.ForEach(GameObject.s_scene.ToArray(), Object.Destroy);
            levels[s_loading]();
            s_loading = -1;
        }

        Time.deltaTime = deltaTime;
        var routines = MonoBehaviour.s_routines.ToArray();
        MonoBehaviour.Each(0, "Awake");
        MonoBehaviour.Each(1, "Start");
        MonoBehaviour.Each(2, "Update");

        // A coroutine goes on from the frame after its start.
        foreach (var r in routines)
        {
            if (MonoBehaviour.s_routines.Contains(r) && (r.owner == null || !r.routine.MoveNext()))
            {
                MonoBehaviour.s_routines.Remove(r);
            }
        }

        Event.current = new Event();
        MonoBehaviour.Each(2, "OnGUI");
        Input.touches = new Touch[0];
    }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

// Kept for the process.
public static class PlayerPrefs
{
    private static Dictionary<string, int> s_ints = new();

    public static int GetInt(string key, int defaultValue) => s_ints.GetValueOrDefault(key, defaultValue);
    public static void SetInt(string key, int value) => s_ints[key] = value;
}

public static class Social
{
    public static SocialPlatforms.ISocialPlatform Active;

    public static SocialPlatforms.ILocalUser localUser => Active.localUser;
    public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
}

public static class Random
{
    public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
}

public static class Mathf
{
    public const float Deg2Rad = (float)Math.PI / 180.0f;

    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float Ceil(float f) => (float)Math.Ceiling(f);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static int Max(int a, int b) => Math.Max(a, b);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0.0f, 1.0f);
}

public struct Vector2(float x, float y)
{
    public float x = x, y = y;

    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
}

public struct Vector3(float x, float y, float z = 0.0f)
{
    public static readonly Vector3 zero = new();
    public float x = x, y = y, z = z;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
}

// Kept as Euler angles: nothing is drawn.
public struct Quaternion
{
    public static readonly Quaternion identity = new();
    public Vector3 eulerAngles;

    public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
    {
        Vector3 p = a.eulerAngles, q = b.eulerAngles;
        // Each Euler angle is blended on its own, unlike Unity's quaternion blend, so going from
        // 350° to 10° here passes through 180°.
        return new Quaternion { eulerAngles = new(Mathf.Lerp(p.x, q.x, t), Mathf.Lerp(p.y, q.y, t), Mathf.Lerp(p.z, q.z, t)) };
    }
}

public struct Rect(float x, float y, float width, float height)
{
    public float x = x, y = y, width = width, height = height;

    public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
}

public struct Color(float r, float g, float b, float a)
{
    public static readonly Color white = new(1.0f, 1.0f, 1.0f, 1.0f);
    public float r = r, g = g, b = b, a = a;
}

// Kept as translation and scale: the GUI turns nothing.
public struct Matrix4x4
{
    internal Vector3 m_pos, m_scale;

    public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new() { m_pos = pos, m_scale = s };
}

public struct Bounds(Vector3 center, Vector3 size)
{
    public Vector3 center = center, size = size;

    public bool Contains(Vector3 p) => Math.Abs(p.x - center.x) * 2 <= size.x && Math.Abs(p.y - center.y) * 2 <= size.y && Math.Abs(p.z - center.z) * 2 <= size.z;
}
