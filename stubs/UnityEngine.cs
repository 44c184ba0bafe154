// Stand-in for the Unity engine, a host program that can't be had here: the members the scripts call, plainly, and the
// host side that example/ drives (PlayerLoop, the settable Input state, Resources.Store). No rendering, no real physics:
// 2D boxes that overlap, velocities that move, messages sent by reflection as Unity sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;

    public static void Destroy(Object obj, float t = 0f)
    {
        PlayerLoop.destroys.Add((obj, PlayerLoop.now + t));
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        // Only a GameObject can be copied here: a Component original throws InvalidCastException,
        // whereas Unity clones the component's GameObject. The rotation argument is ignored.
        GameObject copy = ((GameObject)original).Copy(null);
        copy.name += "(Clone)";
        copy.transform.position = position;
        PlayerLoop.Awake(copy);
        return copy;
    }

    public static bool operator ==(Object a, Object b)
    {
        bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) { return !(a == b); }

    public static implicit operator bool(Object obj) { return obj != null; }
}

public class GameObject : Object
{
    internal List<Component> components = new List<Component>();
    bool activeSelf = true;
    public string tag = "Untagged";
    public Transform transform { get; }

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        PlayerLoop.objects.Add(this);
    }

    public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

    public void SetActive(bool value)
    {
        // Only Awake is sent, to scripts not yet awoken. No OnEnable or OnDisable is called,
        // unlike Unity.
        activeSelf = value;
        PlayerLoop.Awake(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        PlayerLoop.Awake(this);
        return component;
    }

    public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

    public T GetComponentInChildren<T>() where T : Component
    {
        return GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    }

    public void SendMessage(string methodName) { PlayerLoop.Message(this, methodName); }

    internal GameObject Copy(Transform parent)
    {
        GameObject copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
        copy.transform.parent = parent;
        copy.transform.position = transform.position;
        copy.transform.localScale = transform.localScale;
        copy.transform.eulerAngles = transform.eulerAngles;
        foreach (Component c in components)
        {
            copy.components.Add(c.Copy(copy));
        }
        foreach (Transform child in transform.children)
        {
            child.gameObject.Copy(copy.transform);
        }
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public string tag { get { return gameObject.tag; } }

    public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

    public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }

    internal Component Copy(GameObject to)
    {
        Component copy = (Component)MemberwiseClone();
        copy.gameObject = to;
        if (copy is MonoBehaviour behaviour)
        {
            behaviour.awoken = behaviour.started = false;
        }
        return copy;
    }
}

public class MonoBehaviour : Component
{
    internal bool awoken, started;

    public void StartCoroutine(IEnumerator routine) { PlayerLoop.Run(new Routine { owner = this, body = routine }); }

    public void StartCoroutine(string methodName)
    {
        PlayerLoop.Run(new Routine { owner = this, name = methodName, body = (IEnumerator)PlayerLoop.Method(this, methodName).Invoke(this, null) });
    }

    public void StopCoroutine(string methodName) { PlayerLoop.routines.RemoveAll(r => r.owner == this && r.name == methodName && r.body != null); }

    public void Invoke(string methodName, float time) { PlayerLoop.routines.Add(new Routine { owner = this, name = methodName, due = PlayerLoop.now + time }); }

    public void CancelInvoke(string methodName) { PlayerLoop.routines.RemoveAll(r => r.owner == this && r.name == methodName && r.body == null); }

    public static void print(object message) { Debug.Log(message); }
}

public class Transform : Component
{
    internal List<Transform> children = new List<Transform>();
    Transform parentTransform;
    Vector3 local;
    public Vector3 localScale = new Vector3(1, 1, 1);
    public Vector3 eulerAngles;

    public Vector3 position
    {
        // Only the parent's position is added. Unity also applies the parent's rotation and scale.
        get { return parentTransform == null ? local : parentTransform.position + local; }
        set { local = parentTransform == null ? value : value - parentTransform.position; }
    }

    public Transform parent
    {
        get { return parentTransform; }
        set
        {
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = value;
            if (value != null) value.children.Add(this);
            position = world;
        }
    }

    public void Translate(Vector3 translation) { position += translation; }
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y); }

    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero { get { return new Vector3(0, 0); } }
    public static Vector3 up { get { return new Vector3(0, 1); } }
    public static Vector3 right { get { return new Vector3(1, 0); } }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
}

public struct Quaternion
{
    public static Quaternion identity { get { return new Quaternion(); } }
}

public struct Rect
{
    float x, y, width, height;

    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

    public float xMin { get { return x; } }
    public float xMax { get { return x + width; } }
    public float yMin { get { return y; } }
    public float yMax { get { return y + height; } }
}

public struct Bounds
{
    public Vector3 center, size;

    internal bool Overlaps(Bounds other)
    {
        return Mathf.Abs(center.x - other.center.x) * 2 < size.x + other.size.x && Mathf.Abs(center.y - other.center.y) * 2 < size.y + other.size.y;
    }
}

public static class Mathf
{
    /// <summary>
    /// Math.Clamp throws when min is greater than max, while Unity's Mathf.Clamp does not throw.
    /// </summary>
    public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
    public static float Abs(float f) { return Math.Abs(f); }
    public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    public static float Acos(float f) { return (float)Math.Acos(f); }
}

public static class Random
{
    static System.Random random = new System.Random();

    public static float value { get { return (float)random.NextDouble(); } }

    public static float Range(float min, float max) { return min + value * (max - min); }
}

public static class Time
{
    public static float deltaTime;
}

public class WaitForSeconds
{
    internal float seconds;

    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public static class Debug
{
    public static void Log(object message) { Console.WriteLine(message); }
}

public class SerializeField : Attribute { }

public enum KeyCode { Space, Escape }

public enum TouchPhase { Began, Moved, Ended, Canceled }

public struct Touch
{
    public Vector2 position;
    public TouchPhase phase;
}

// The device's state for one frame, set by the host and cleared at the frame's end (mousePosition stays).
public static class Input
{
    public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
    public static bool mouseDown, mouseHeld, mouseUp;
    public static Vector3 mousePosition;
    public static Touch[] touches = new Touch[0];

    public static int touchCount { get { return touches.Length; } }

    public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
    /// <summary>
    /// The button number is ignored: one mouse state answers for every button, whereas Unity tracks
    /// each button apart.
    /// </summary>
    public static bool GetMouseButtonDown(int button) { return mouseDown; }
    public static bool GetMouseButton(int button) { return mouseHeld; }
    public static bool GetMouseButtonUp(int button) { return mouseUp; }
    public static Touch GetTouch(int index) { return touches[index]; }

    internal static void Clear()
    {
        keysDown.Clear();
        keysUp.Clear();
        mouseDown = mouseHeld = mouseUp = false;
        touches = new Touch[0];
    }
}

public class Camera : Component
{
    public float orthographicSize;
    public int pixelWidth, pixelHeight;

    /// <summary>
    /// This returns the first active Camera whatever its tag. Unity returns the first enabled
    /// camera tagged MainCamera.
    /// </summary>
    public static Camera main { get { return PlayerLoop.Active<Camera>().FirstOrDefault(); } }

    float unitsPerPixel { get { return 2 * orthographicSize / pixelHeight; } }

    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        Vector3 c = transform.position;
        return new Vector3(c.x + (position.x - pixelWidth / 2f) * unitsPerPixel, c.y + (position.y - pixelHeight / 2f) * unitsPerPixel, c.z + position.z);
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
        Vector3 c = transform.position;
        return new Vector3((position.x - c.x) / unitsPerPixel + pixelWidth / 2f, (position.y - c.y) / unitsPerPixel + pixelHeight / 2f, position.z - c.z);
    }

    public Ray ScreenPointToRay(Vector3 position)
    {
        return new Ray { origin = ScreenToWorldPoint(new Vector3(position.x, position.y)), direction = new Vector3(0, 0, 1) };
    }
}

public struct Ray
{
    public Vector3 origin, direction;
}

public struct RaycastHit
{
    public Collider collider;
    public Transform transform { get { return collider.transform; } }
}

public struct RaycastHit2D
{
    public Collider2D collider;

    public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
}

public static class Physics
{
    public static bool Raycast(Ray ray, out RaycastHit hitInfo)
    {
        Bounds point = new Bounds { center = ray.origin };
        // Only the ray's origin point is tested against non-2D colliders. Unity casts along the
        // direction.
        hitInfo = new RaycastHit { collider = PlayerLoop.Active<Collider>().FirstOrDefault(c => !(c is Collider2D) && c.bounds.Overlaps(point)) };
        return hitInfo.collider != null;
    }
}

public static class Physics2D
{
    public static Collider2D OverlapPoint(Vector2 point)
    {
        return PlayerLoop.Active<Collider2D>().FirstOrDefault(c => c.bounds.Overlaps(new Bounds { center = point }));
    }

    /// <summary>
    /// The direction is ignored and only a collider at the origin counts, whereas Unity casts along
    /// the direction.
    /// </summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D { collider = OverlapPoint(origin) }; }
}

public class Collider : Component
{
    /// <summary>
    /// Every collider here is an axis-aligned box of this size. Unity's Collider has no size, and
    /// CircleCollider2D uses a radius.
    /// </summary>
    public Vector3 size;

    public Bounds bounds { get { return new Bounds { center = transform.position, size = size }; } }
}

public class Collider2D : Collider { }

public class BoxCollider2D : Collider2D { }

public class CircleCollider2D : Collider2D
{
    public PhysicsMaterial2D sharedMaterial;
}

public class PhysicsMaterial2D
{
    public float bounciness, friction;
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public bool freezeRotation;
    public float gravityScale;

    public void MovePosition(Vector2 position) { transform.position = new Vector3(position.x, position.y, transform.position.z); }
}

public class Animator : Component
{
    public string played;

    public void Play(string stateName) { played = stateName; }
}

public class AudioSource : Component
{
    public int plays;

    public void Play() { plays++; }
}

public static class Application
{
    public static string loadedLevel;
    public static bool quit;

    /// <summary>
    /// No scene is loaded: the name is recorded and every object is queued for destruction at the
    /// end of the current frame.
    /// </summary>
    public static void LoadLevel(string name)
    {
        loadedLevel = name;
        foreach (GameObject obj in PlayerLoop.objects)
        {
            Object.Destroy(obj);
        }
    }

    public static void Quit() { quit = true; }
}

public static class PlayerPrefs
{
    internal static Dictionary<string, float> values = new Dictionary<string, float>();

    public static float GetFloat(string key) { return values.GetValueOrDefault(key); }

    public static void SetFloat(string key, float value) { values[key] = value; }
}

public static class Resources
{
    internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    public static Object Load(string path) { return prefabs.GetValueOrDefault(path); }

    // For the host: keeps a prefab under its path, out of the scene.
    public static void Store(string path, GameObject prefab)
    {
        PlayerLoop.Remove(prefab);
        prefabs[path] = prefab;
    }
}

class Routine
{
    public MonoBehaviour owner;
    public string name;
    public IEnumerator body;
    public double due;
}

// For the host: the scene's objects and one frame of Unity's player loop.
public static class PlayerLoop
{
    public static List<GameObject> objects = new List<GameObject>();
    internal static List<Routine> routines = new List<Routine>();
    internal static List<(Object obj, double due)> destroys = new List<(Object, double)>();
    internal static double now;
    static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
    // What is due this close after now is due now (frame times add up in floats); a yield of null waits for the next frame.
    const double Early = 1e-4;

    /// <summary>
    /// Unity steps physics before Update. Here the order is Start, Update, coroutines and invokes,
    /// movement, trigger messages, then due destroys.
    /// </summary>
    public static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        now += deltaTime;
        foreach (MonoBehaviour b in Active<MonoBehaviour>())
        {
            if (!b.started && b.gameObject.activeInHierarchy)
            {
                b.started = true;
                Send(b, "Start");
            }
        }
        foreach (MonoBehaviour b in Active<MonoBehaviour>())
        {
            Send(b, "Update");
        }
        foreach (Routine r in routines.ToList())
        {
            if (!routines.Contains(r) || r.due > now + Early) continue;
            if (!r.owner) routines.Remove(r);
            else if (r.body != null) Run(r);
            else
            {
                routines.Remove(r);
                Send(r.owner, r.name);
            }
        }
        foreach (Rigidbody2D body in Active<Rigidbody2D>())
        {
            // Bodies move only by their velocity. No gravity is applied whatever gravityScale
            // says, unlike Unity.
            body.transform.position += (Vector3)body.velocity * deltaTime;
        }
        List<Collider2D> colliders = Active<Collider2D>();
        HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        // Each overlapping pair of active 2D colliders gets OnTriggerEnter2D both ways round.
        // Unity would need a trigger collider and a Rigidbody2D.
        foreach (Collider2D a in colliders)
        {
            foreach (Collider2D b in colliders)
            {
                if (a == b || !a.bounds.Overlaps(b.bounds)) continue;
                touching.Add((a, b));
                if (!contacts.Contains((a, b))) Message(a.gameObject, "OnTriggerEnter2D", b);
            }
        }
        contacts = touching;
        foreach (var d in destroys.Where(d => d.due <= now + Early).ToList())
        {
            destroys.Remove(d);
            DestroyNow(d.obj);
        }
        Input.Clear();
    }

    // A new scene: the old one's objects destroyed, nothing pending, the device, prefs and prefabs emptied.
    public static void Reset()
    {
        foreach (GameObject obj in objects.ToList())
        {
            DestroyNow(obj);
        }
        routines.Clear();
        destroys.Clear();
        contacts.Clear();
        Input.Clear();
        PlayerPrefs.values.Clear();
        Resources.prefabs.Clear();
        Application.loadedLevel = null;
        Application.quit = false;
    }

    internal static List<T> Active<T>() where T : Component
    {
        return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
    }

    internal static void Run(Routine r)
    {
        if (!routines.Contains(r)) routines.Add(r);
        if (!r.body.MoveNext()) routines.Remove(r);
        else r.due = now + (r.body.Current is WaitForSeconds wait ? wait.seconds : 10 * Early);
    }

    internal static MethodInfo Method(Component c, string name)
    {
        return c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    static void Send(MonoBehaviour b, string name, params object[] args)
    {
        if (!b.destroyed && b.gameObject.activeInHierarchy) Method(b, name)?.Invoke(b, args);
    }

    internal static void Message(GameObject obj, string name, params object[] args)
    {
        foreach (MonoBehaviour b in obj.components.OfType<MonoBehaviour>().ToList())
        {
            Send(b, name, args);
        }
    }

    internal static void Awake(GameObject obj)
    {
        if (!obj.activeInHierarchy) return;
        foreach (MonoBehaviour b in obj.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
        {
            b.awoken = true;
            Send(b, "Awake");
        }
        foreach (Transform child in obj.transform.children.ToList())
        {
            Awake(child.gameObject);
        }
    }

    internal static void Remove(GameObject obj)
    {
        objects.Remove(obj);
        foreach (Transform child in obj.transform.children)
        {
            Remove(child.gameObject);
        }
    }

    static void DestroyNow(Object obj)
    {
        if (obj is GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList())
            {
                DestroyNow(child.gameObject);
            }
            go.transform.parent = null;
            Remove(go);
            go.transform.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
        }
        obj.destroyed = true;
    }
}
