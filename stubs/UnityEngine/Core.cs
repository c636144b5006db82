// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform, ScriptableObject, TextAsset and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    string _name = "";
    internal bool destroyed;
    public virtual string name { get => _name; set => _name = value; }

    static bool Alive(Object o) => (object)o != null && !o.destroyed;
    public static bool operator ==(Object a, Object b) => (object)a == null || (object)b == null ? !Alive(a) && !Alive(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => Alive(o);
    public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
    public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
    public override string ToString() => name + " (" + GetType().FullName + ")";

    public static T Instantiate<T>(T original, Transform parent = null) where T : Object => (T)Cloner.Clone(original, parent);
    public static void Destroy(Object obj)
    {
        if (Alive(obj) && !PlayerLoop.pendingDestroy.Contains(obj)) PlayerLoop.pendingDestroy.Add(obj);
    }
    public static void DestroyImmediate(Object obj) => PlayerLoop.Kill(obj);
    /// <summary>
    /// Does nothing in this stub, unlike Unity, which keeps the target object alive when a new
    /// scene is loaded.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) { }
}

public class GameObject : Object
{
    internal List<Component> comps = new List<Component>();
    internal bool asset;
    bool _active = true;
    public string tag = "Untagged";
    public Transform transform { get; private set; }
    public GameObject gameObject => this;
    public bool activeSelf => _active;
    public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, new Transform()) { }
    internal GameObject(string name, Transform t)
    {
        this.name = name;
        transform = t;
        t.gameObject = this;
        comps.Add(t);
        PlayerLoop.objects.Add(this);
    }

    /// <summary>
    /// Matches an exact name against every active, non-asset object, children included; Unity's
    /// GameObject.Find also takes a slash-separated hierarchy path, which finds nothing here.
    /// </summary>
    public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(g => !g.asset && g.name == name && g.activeInHierarchy);

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        if (type == typeof(RectTransform))
        {
            if (transform is RectTransform r) return r;
            var rt = new RectTransform { gameObject = this };
            rt.localPosition = transform.localPosition;
            rt.localRotation = transform.localRotation;
            rt.localScale = transform.localScale;
            rt.children = transform.children;
            foreach (Transform c in rt.children) c._parent = rt;
            rt._parent = transform._parent;
            if (rt._parent != null) rt._parent.children[rt._parent.children.IndexOf(transform)] = rt;
            transform.destroyed = true;
            comps[0] = transform = rt;
            return rt;
        }
        var comp = (Component)Activator.CreateInstance(type, true);
        comp.gameObject = this;
        comps.Add(comp);
        if (comp is MonoBehaviour mb)
        {
            PlayerLoop.behaviours.Add(mb);
            if (activeInHierarchy && !asset) PlayerLoop.Wake(mb);
        }
        return comp;
    }

    public T GetComponent<T>()
    {
        foreach (Component c in comps) if (c is T t) return t;
        return default;
    }
    public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

    public void SetActive(bool value)
    {
        if (_active == value) return;
        bool was = activeInHierarchy;
        _active = value;
        PlayerLoop.ActiveChanged(this, was);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
}

public class Behaviour : Component
{
    internal bool _enabled = true;
    public bool enabled
    {
        get => _enabled;
        set
        {
            if (_enabled == value) return;
            _enabled = value;
            if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy) PlayerLoop.Send(mb, value ? "OnEnable" : "OnDisable");
        }
    }
    public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;

    /// <summary>Runs the routine at once up to its first yield, then from the player loop.</summary>
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (routine == null) throw new NullReferenceException("routine is null");
        if (!gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = this, routine = routine };
        c.stack.Push(routine);
        PlayerLoop.coroutines.Add(c);
        PlayerLoop.Step(c);
        return c;
    }
    public void StopCoroutine(IEnumerator routine)
    {
        foreach (Coroutine c in PlayerLoop.coroutines) if (c.owner == this && c.routine == routine) c.done = true;
    }
    public void StopCoroutine(Coroutine routine)
    {
        if (routine != null && routine.owner == this) routine.done = true;
    }
    public void StopAllCoroutines()
    {
        foreach (Coroutine c in PlayerLoop.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
    }
}

public class Transform : Component, IEnumerable
{
    internal Transform _parent;
    internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    public Vector3 position
    {
        get => _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition);
        set
        {
            if (_parent == null) { localPosition = value; return; }
            Vector3 p = Quaternion.Inverse(_parent.rotation) * (value - _parent.position), s = _parent.lossyScale;
            localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
        }
    }
    public Quaternion rotation
    {
        get => _parent == null ? localRotation : _parent.rotation * localRotation;
        set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }
    public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
    public Transform parent { get => _parent; set => SetParent(value, true); }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    /// <summary>
    /// Looks only at direct children by exact name; Unity's Transform.Find also follows a
    /// slash-separated path down through descendants.
    /// </summary>
    public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        Vector3 wp = position;
        Quaternion wr = rotation;
        bool was = gameObject.activeInHierarchy;
        _parent?.children.Remove(this);
        _parent = p;
        p?.children.Add(this);
        if (worldPositionStays) { position = wp; rotation = wr; }
        PlayerLoop.ActiveChanged(gameObject, was);
    }
}

public class RectTransform : Transform
{
    public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    /// <summary>
    /// Built from sizeDelta and pivot alone, so the default 100 by 100 size with pivot (0.5, 0.5)
    /// gives x = -50, y = -50; Unity's rect also depends on the anchors and the parent's size, and
    /// the two agree only when the anchors coincide.
    /// </summary>
    public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
}

public class ScriptableObject : Object
{
    /// <summary>
    /// Only constructs the object in this stub; Unity's ScriptableObject.CreateInstance also sends
    /// Awake and OnEnable to the new instance.
    /// </summary>
    public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
}

public class TextAsset : Object
{
    public string text { get; }
    public TextAsset(string text) { this.text = text; }
}

[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute
{
    public readonly float min, max;
    public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
}
