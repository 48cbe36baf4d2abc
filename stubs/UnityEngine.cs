// Stand-in for the Unity engine, written from what src/ and example/ call: not Unity's code.
// Objects, components, messages, timers and the frame loop; no physics, rendering or sound.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable 660, 661
namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    internal static readonly List<GameObject> scene = new();

    static Object Live(Object o) => o is null || o.destroyed ? null : o;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static void Destroy(Object obj, float t = 0)
    {
        if (t > 0) { Engine.At(t, () => Destroy(obj)); return; }
        if (obj == null) return;
        obj.destroyed = true;
        // Destruction takes effect at once here, so GetComponent gives null in the same frame;
        // Unity defers the actual destruction until after the current Update loop.
        if (obj is Component c) c.gameObject.components.Remove(c);
        if (obj is GameObject g)
        {
            scene.Remove(g);
            g.components.ForEach(x => x.destroyed = true);
        }
    }

    public static void DontDestroyOnLoad(GameObject target) => target.kept = true;

    /// <summary>
    /// Components on inactive objects are found here as well; Unity's FindObjectOfType skips
    /// inactive objects.
    /// </summary>
    public static T FindObjectOfType<T>() where T : Object => scene.SelectMany(g => g.components).OfType<T>().FirstOrDefault();
}

public class GameObject : Object
{
    public string tag;
    public readonly Transform transform;
    public bool activeSelf { get; private set; } = true;
    internal bool kept;
    internal readonly List<Component> components = new();

    public GameObject()
    {
        scene.Add(this);
        transform = AddComponent<Transform>();
    }

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        (c as MonoBehaviour)?.Call("Awake");
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public void SendMessage(string methodName, object value)
    {
        foreach (var b in components.OfType<MonoBehaviour>().ToList()) b.Call(methodName, value);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();
}

public class MonoBehaviour : Component
{
    internal bool started;

    public void Invoke(string methodName, float time) => Engine.At(time, () => Call(methodName));

    // Messages are found by name, private or not, and reach no destroyed behaviour.
    internal void Call(string name, params object[] args)
    {
        if (this != null) GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }
}

// The engine's loop; the host calls Frame once a frame.
public static class Engine
{
    static readonly List<(float at, Action act)> due = new();

    internal static void At(float delay, Action act) => due.Add((Time.time + delay, act));

    public static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        var behaviours = Object.scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
        foreach (var b in behaviours.Where(b => !b.started).ToList())
        {
            b.started = true;
            b.Call("Start");
        }
        foreach (var b in behaviours) b.Call("Update");
        // a thousandth of a second takes up the rounding of the summed steps
        foreach (var d in due.Where(d => d.at <= Time.time + 0.001f).ToList())
        {
            due.Remove(d);
            d.act();
        }
    }
}

public class Transform : Component
{
    public Vector3 position;
    /// <summary>
    /// This is always the x axis, whatever the rotation; in Unity it follows the transform's
    /// rotation.
    /// </summary>
    public Vector3 right => new Vector3(1, 0, 0);
    public void Translate(Vector3 translation) => position += translation;
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 operator *(Vector3 v, float d) => new Vector3(v.x * d, v.y * d, v.z * d);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
}

public struct Vector2
{
    public float x, y;
    public static Vector2 up => new Vector2 { y = 1 };
    public static Vector2 operator *(Vector2 v, float d) => new Vector2 { x = v.x * d, y = v.y * d };
}

public static class Time { public static float deltaTime, time; }

public enum KeyCode { W, Escape }

// Fed by the host each frame.
public static class Input
{
    internal static float horizontal;
    internal static KeyCode? pressed;
    public static bool GetKeyDown(KeyCode key) => pressed == key;
    /// <summary>
    /// The host's value is returned unsmoothed, and unknown axis names give 0; Unity smooths
    /// keyboard axes and throws for an axis that is not set up.
    /// </summary>
    public static float GetAxis(string axisName) => axisName == "Horizontal" ? horizontal : 0;
}

public static class Application
{
    public static event Action quitting;
    public static void Quit() => quitting?.Invoke();
}

public class Animator : Component
{
    readonly Dictionary<string, bool> values = new();
    public void SetBool(string name, bool value) => values[name] = value;
    /// <summary>
    /// The trigger stays true until set otherwise; Unity resets a trigger once a transition
    /// consumes it.
    /// </summary>
    public void SetTrigger(string name) => values[name] = true;
    public bool GetBool(string name) => values.TryGetValue(name, out var value) && value;
}

// A blank placeholder: a name and no sound.
public class AudioClip : Object { public string name; }

// Prints what a speaker would play.
public class AudioSource : Component
{
    public bool isPlaying { get; private set; }
    public void Play() { isPlaying = true; Console.WriteLine("[music] on"); }
    public void Stop() { isPlaying = false; Console.WriteLine("[music] off"); }
    public void PlayOneShot(AudioClip clip) => Console.WriteLine("[sound] " + clip.name);
}

public class SpriteRenderer : Component { public bool flipX; }

public enum RigidbodyConstraints2D { None, FreezeAll }

public class Rigidbody2D : Component
{
    public RigidbodyConstraints2D constraints;
    public void AddForce(Vector2 force) { } // no physics here: the force moves nothing
}

public class Collider2D : Component { public bool isTrigger; }

public class BoxCollider2D : Collider2D { }

public class CapsuleCollider2D : Collider2D { }

public class Collision2D { public GameObject gameObject; }
