// Stand-in for the Unity engine: the player loop (messages, coroutines, destroys), Instantiate's
// cloning, yield instructions, Time, Debug, Input, Screen and Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

public class YieldInstruction { }
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction
{
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}
public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal object wait;
    internal int frame;
    internal double since;
    internal bool done;
}

public static class PlayerLoop
{
    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static List<Coroutine> coroutines = new List<Coroutine>();
    internal static List<Object> pendingDestroy = new List<Object>();
    static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

    /// <summary>One frame in Unity's order: time, Start, Update, coroutines, LateUpdate, end of frame, destroys.</summary>
    public static void Frame(float deltaTime = 1f / 60f)
    {
        Time.frameCount++;
        Time.t += deltaTime;
        Time.deltaTime = deltaTime;
        foreach (MonoBehaviour b in behaviours.ToArray())
            if (!b.destroyed && b.awoken && !b.started && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
        // Only Start, Update and LateUpdate are sent during a frame; Unity also runs FixedUpdate
        // and its physics and rendering steps, which this stub never calls.
        Each("Update");
        foreach (Coroutine c in coroutines.ToArray())
            if (!c.done && !(c.wait is WaitForEndOfFrame) && Time.frameCount > c.frame && Ready(c)) Step(c);
        Each("LateUpdate");
        foreach (Coroutine c in coroutines.ToArray())
            if (!c.done && c.wait is WaitForEndOfFrame) Step(c);
        while (pendingDestroy.Count > 0)
        {
            Object[] list = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in list) Kill(o);
        }
        coroutines.RemoveAll(c => c.done);
    }

    /// <summary>For tests: destroys every object, clears time, input, prefabs, coroutines and reseeds Random(0).</summary>
    public static void Reset()
    {
        foreach (GameObject g in objects.ToArray()) if (g.transform.parent == null) Kill(g);
        objects.Clear();
        behaviours.Clear();
        coroutines.Clear();
        pendingDestroy.Clear();
        Time.t = 0;
        Time.deltaTime = 0;
        Time.frameCount = 0;
        Input.touches.Clear();
        Input.buttons.Clear();
        HedgehogTeam.EasyTouch.EasyTouch.Clear();
        Resources.Clear();
        Random.InitState(0);
    }

    static void Each(string message)
    {
        foreach (MonoBehaviour b in behaviours.ToArray())
            if (!b.destroyed && b.started && b.isActiveAndEnabled) Send(b, message);
    }

    static bool Ready(Coroutine c)
    {
        if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; return false; }
        switch (c.wait)
        {
            case WaitForSeconds w: return Time.t - c.since >= w.seconds - 1e-5;
            case Coroutine k: return k.done;
            default: return true;
        }
    }

    internal static void Step(Coroutine c)
    {
        while (!c.done)
        {
            IEnumerator top = c.stack.Peek();
            bool more;
            try { more = top.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); c.done = true; return; }
            if (c.done) return;
            if (!more)
            {
                c.stack.Pop();
                if (c.stack.Count > 0) continue;
                c.done = true;
                foreach (Coroutine w in coroutines.ToArray()) if (!w.done && w.wait == c) Step(w);
                return;
            }
            if (top.Current is IEnumerator inner) { c.stack.Push(inner); continue; }
            c.wait = top.Current;
            c.frame = Time.frameCount;
            c.since = Time.t;
            return;
        }
    }

    internal static void Send(MonoBehaviour b, string name)
    {
        Type type = b.GetType();
        if (!messages.TryGetValue((type, name), out MethodInfo m))
        {
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messages[(type, name)] = m;
        }
        if (m == null) return;
        try
        {
            if (m.Invoke(b, null) is IEnumerator routine) b.StartCoroutine(routine);
        }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    internal static void Wake(MonoBehaviour b)
    {
        b.awoken = true;
        Send(b, "Awake");
        if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
    }

    internal static void ActiveChanged(GameObject g, bool was)
    {
        bool now = g.activeInHierarchy;
        if (was != now && !g.asset) Activate(g, now);
    }

    internal static void Activate(GameObject g, bool on)
    {
        foreach (Component comp in g.comps.ToArray())
        {
            if (!(comp is MonoBehaviour b) || b.destroyed || g.activeInHierarchy != on) continue;
            if (on && !b.awoken) Wake(b);
            else if (b.awoken && b.enabled) Send(b, on ? "OnEnable" : "OnDisable");
            if (!on) foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner, b)) c.done = true;
        }
        foreach (Transform t in g.transform.children.ToArray())
            if (t.gameObject.activeSelf) Activate(t.gameObject, on);
    }

    internal static void Kill(Object o)
    {
        if ((object)o == null || o.destroyed) return;
        if (o is GameObject g)
        {
            foreach (Component comp in g.comps.ToArray()) if (!(comp is Transform)) Kill(comp);
            foreach (Transform t in g.transform.children.ToArray()) Kill(t.gameObject);
            g.transform._parent?.children.Remove(g.transform);
            g.transform.destroyed = g.destroyed = true;
            objects.Remove(g);
            return;
        }
        if (o is MonoBehaviour b)
        {
            if (b.awoken && b.isActiveAndEnabled) Send(b, "OnDisable");
            if (b.awoken) Send(b, "OnDestroy");
            foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner, b)) c.done = true;
            behaviours.Remove(b);
        }
        if (o is Component comp2 && !(o is Transform)) comp2.gameObject.comps.Remove(comp2);
        o.destroyed = true;
    }
}

/// <summary>Instantiate: deep clone of a hierarchy with references into it remapped to the clones.</summary>
static class Cloner
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    internal static Object Clone(Object original, Transform parent)
    {
        GameObject src = original as GameObject ?? (original as Component)?.gameObject;
        if (src == null)
        {
            // An object outside any hierarchy is shallow-copied with MemberwiseClone, so its
            // reference fields stay shared with the original; Unity copies the object's serialized
            // data instead.
            Object copy = original is Material m ? new Material(m) : (Object)original.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var pairs = new List<(Component, Component)>();
        GameObject clone = CloneTree(src, map, pairs);
        clone.name = src.name + "(Clone)";
        foreach ((Component a, Component b) in pairs)
        {
            if (a is Behaviour ba) ((Behaviour)b)._enabled = ba._enabled;
            for (Type t = a.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                CopyFields(t, a, b, map);
        }
        clone.transform.SetParent(parent, false);
        foreach ((Component a, Component b) in pairs) if (b is MonoBehaviour mb) PlayerLoop.behaviours.Add(mb);
        if (clone.activeInHierarchy) PlayerLoop.Activate(clone, true);
        return (Object)map[original];
    }

    static GameObject CloneTree(GameObject o, Dictionary<object, object> map, List<(Component, Component)> pairs)
    {
        Transform ot = o.transform;
        var g = new GameObject(o.name, ot is RectTransform ? new RectTransform() : new Transform()) { tag = o.tag };
        if (!o.activeSelf) g.SetActive(false);
        Transform t = g.transform;
        t.localPosition = ot.localPosition;
        t.localRotation = ot.localRotation;
        t.localScale = ot.localScale;
        if (ot is RectTransform ort) { ((RectTransform)t).sizeDelta = ort.sizeDelta; ((RectTransform)t).pivot = ort.pivot; }
        map[o] = g;
        map[ot] = t;
        foreach (Component c in o.comps.Skip(1))
        {
            var n = (Component)Activator.CreateInstance(c.GetType(), true);
            n.gameObject = g;
            g.comps.Add(n);
            map[c] = n;
            pairs.Add((c, n));
        }
        foreach (Transform child in ot.children)
        {
            Transform ct = CloneTree(child.gameObject, map, pairs).transform;
            ct._parent = t;
            t.children.Add(ct);
        }
        return g;
    }

    static void CopyFields(Type t, object a, object b, Dictionary<object, object> map)
    {
        foreach (FieldInfo f in t.GetFields(Fields))
            if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(b, Remap(f.GetValue(a), map, f.GetValue(b)));
    }

    /// <summary>Objects of the clone are remapped, arrays, lists and [Serializable] classes copied; system collections keep the new value; other objects are shared.</summary>
    static object Remap(object v, Dictionary<object, object> map, object fresh)
    {
        if (v == null) return null;
        if (map.TryGetValue(v, out object m)) return m;
        Type t = v.GetType();
        if (v is Object || v is string || t.IsValueType) return v;
        if (v is Array a)
        {
            var n = (Array)a.Clone();
            for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map, null), i);
            return n;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            var l = (IList)Activator.CreateInstance(t);
            foreach (object e in (IList)v) l.Add(Remap(e, map, null));
            return l;
        }
        bool system = t.Namespace != null && t.Namespace.StartsWith("System");
        if (system) return fresh;
        // An instance of a class without [Serializable] is shared with the original here; Unity
        // does not serialize such a field, so a Unity clone keeps whatever construction gave it.
        if (!t.IsDefined(typeof(SerializableAttribute), false)) return v;
        object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        map[v] = copy;
        for (Type x = t; x != typeof(object); x = x.BaseType) CopyFields(x, v, copy, map);
        return copy;
    }
}

public static class Time
{
    internal static double t;
    public static float time => (float)t;
    /// <summary>
    /// fixedTime and unscaledTime simply equal time here; in Unity fixedTime moves in fixed steps
    /// and the unscaled values ignore Time.timeScale, which this stub does not have.
    /// </summary>
    public static float fixedTime => (float)t;
    public static float unscaledTime => (float)t;
    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime => deltaTime;
    public static int frameCount { get; internal set; }
}

public static class Debug
{
    public static void Log(object message, Object context = null) => Console.WriteLine(message ?? "Null");
    public static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + (message ?? "Null"));
    public static void LogError(object message, Object context = null) => Console.WriteLine("Error: " + (message ?? "Null"));
    public static void LogException(Exception exception, Object context = null) => Console.WriteLine("Exception: " + exception);
}

/// <summary>
/// Only fingerId and position are kept; Unity's Touch also carries phase, deltaPosition, tapCount
/// and more, none of which exist here.
/// </summary>
public struct Touch
{
    public int fingerId;
    public Vector2 position;
}

public static class Input
{
    internal static List<Touch> touches = new List<Touch>();
    internal static HashSet<int> buttons = new HashSet<int>();
    public static int touchCount => touches.Count;
    public static Touch GetTouch(int index) => touches[index];
    public static bool GetMouseButton(int button) => buttons.Contains(button);
    /// <summary>Host side: presses or releases a mouse button.</summary>
    public static void SetMouseButton(int button, bool down)
    {
        if (down) buttons.Add(button);
        else buttons.Remove(button);
    }
    internal static void SetTouch(int finger, Vector2 position, bool down)
    {
        touches.RemoveAll(t => t.fingerId == finger);
        if (down) touches.Add(new Touch { fingerId = finger, position = position });
    }
}

public static class Screen
{
    /// <summary>
    /// Fixed at 1080 by 1920 in this stub; Unity reports the size of the actual screen or window.
    /// </summary>
    public static int width = 1080;
    public static int height = 1920;
}

public static class Application
{
    /// <summary>
    /// A folder under the system temp path here; Unity gives a platform-specific folder for each
    /// application.
    /// </summary>
    public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "UnityPersistentData");
}
