// Stand-in for UnityEngine (object model): Object with fake null, GameObject, Component, Behaviour, MonoBehaviour, Transform, coroutine types, attributes, Debug.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    /// <summary>
    /// Destroying an object sets this flag but leaves its members working in this stub. Unity
    /// throws MissingReferenceException when most members of a destroyed object are used. Null
    /// checks and the bool conversion do reflect destruction here, as in Unity.
    /// </summary>
    [NonSerialized] internal bool destroyed;
    [NonSerialized] internal int id = Engine.NextId();
    [NonSerialized] string m_Name = "";
    public virtual string name { get => m_Name; set => m_Name = value; }
    internal static bool Alive(Object o) => (object)o != null && !o.destroyed;
    public static implicit operator bool(Object o) => Alive(o);
    public static bool operator ==(Object a, Object b)
    {
        bool an = !Alive(a), bn = !Alive(b);
        return an || bn ? an && bn : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => o is Object ob ? this == ob : o == null && !Alive(this);
    public override int GetHashCode() => id;
    public override string ToString() => $"{name} ({GetType().FullName})";
    internal virtual Object Copy() { var c = (Object)MemberwiseClone(); c.id = Engine.NextId(); return c; }

    public static Object Instantiate(Object original) => Engine.Instantiate(original, null, null);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Instantiate(original, position, rotation);
    public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
    public static void Destroy(Object obj, float t = 0) => Engine.QueueDestroy(obj, t);
    public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
    public static void DontDestroyOnLoad(Object target)
    {
        var go = target as GameObject ?? (target as Component)?.gameObject;
        if (Alive(go)) go.transform.root.gameObject.dontDestroy = true;
    }
    /// <summary>Active scene objects only.</summary>
    public static T[] FindObjectsOfType<T>() where T : Object
    {
        var r = new List<T>();
        foreach (var go in Engine.objects)
            if (go.activeInHierarchy)
            {
                if (go is T g) r.Add(g);
                foreach (var c in go.comps) if (c is T t) r.Add(t);
            }
        return r.ToArray();
    }
    public static T FindObjectOfType<T>() where T : Object { var a = FindObjectsOfType<T>(); return a.Length > 0 ? a[0] : null; }
}

public sealed class GameObject : Object
{
    [NonSerialized] internal List<Component> comps = new List<Component>();
    [NonSerialized] internal Transform tr;
    [NonSerialized] internal bool asset, dontDestroy, self = true;
    string m_Tag = "Untagged";

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, false, typeof(Transform)) { }
    internal GameObject(string name, bool asset, Type transformType)
    {
        this.name = name;
        this.asset = asset;
        tr = (Transform)Activator.CreateInstance(transformType, true);
        Attach(tr);
        if (!asset) Engine.objects.Add(this);
    }

    internal void Attach(Component c)
    {
        c.go = this;
        comps.Add(c);
        if (c is MonoBehaviour mb && !asset) Engine.behaviours.Add(mb);
    }

    public Transform transform => tr;
    /// <summary>
    /// Any string is accepted as a tag, and null becomes Untagged. Unity throws for a tag that is
    /// not defined in its tag manager.
    /// </summary>
    public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
    /// <summary>
    /// Any int is stored here. Unity accepts only 0 to 31 and logs an error for other values.
    /// </summary>
    public int layer { get; set; }
    public bool activeSelf => self;
    public bool activeInHierarchy => !destroyed && self && (tr.m_Parent == null || tr.m_Parent.gameObject.activeInHierarchy);
    public bool CompareTag(string t) => m_Tag == t;

    public void SetActive(bool value)
    {
        if (self == value) return;
        bool was = activeInHierarchy;
        self = value;
        if (!asset && was != activeInHierarchy) Engine.ActiveChanged(this, !was);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        if (type == typeof(Transform)) return tr;
        if (type == typeof(RectTransform)) return tr is RectTransform rt ? rt : MakeRect();
        foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
        var c = (Component)Activator.CreateInstance(type, true);
        Attach(c);
        if (c is MonoBehaviour mb) Engine.Wake(mb);
        return c;
    }

    RectTransform MakeRect()
    {
        // Unity swaps the Transform for a RectTransform when a UI component needs one.
        var old = tr;
        var rt = new RectTransform { go = this, lp = old.lp, lr = old.lr, ls = old.ls, m_Parent = old.m_Parent, children = old.children };
        if (old.m_Parent != null) old.m_Parent.children[old.m_Parent.children.IndexOf(old)] = rt;
        foreach (var c in rt.children) c.m_Parent = rt;
        comps[comps.IndexOf(old)] = rt;
        old.destroyed = true;
        return (RectTransform)(tr = rt);
    }

    public T GetComponent<T>()
    {
        foreach (var c in comps) if (c is T t) return t;
        return default;
    }
    public Component GetComponent(Type type)
    {
        foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
        return null;
    }
    public T[] GetComponents<T>()
    {
        var r = new List<T>();
        foreach (var c in comps) if (c is T t) r.Add(t);
        return r.ToArray();
    }
    public T GetComponentInChildren<T>(bool includeInactive = false)
    {
        var a = GetComponentsInChildren<T>(includeInactive, true);
        return a.Count > 0 ? a[0] : default;
    }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive, false).ToArray();
    List<T> GetComponentsInChildren<T>(bool inactive, bool first)
    {
        var r = new List<T>();
        void Walk(GameObject g)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.comps) if (c is T t) { r.Add(t); if (first) return; }
            foreach (var ch in g.tr.children) { Walk(ch.gameObject); if (first && r.Count > 0) return; }
        }
        Walk(this);
        return r;
    }
    public T GetComponentInParent<T>()
    {
        for (var t = tr; t != null; t = t.m_Parent)
            if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c) return c;
        return default;
    }

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Engine.Message(this, false, methodName, value, options);

    public static GameObject Find(string name)
    {
        bool abs = name.StartsWith("/");
        var parts = name.Trim('/').Split('/');
        foreach (var go in Engine.objects)
        {
            if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
            var t = go.tr;
            bool ok = true;
            for (int i = parts.Length - 2; i >= 0 && ok; i--)
            {
                t = t.m_Parent;
                ok = t != null && t.gameObject.name == parts[i];
            }
            if (ok && (!abs || t.m_Parent == null)) return go;
        }
        return null;
    }
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.FindAll(g => g.m_Tag == tag && g.activeInHierarchy).ToArray();
}

public class Component : Object
{
    [NonSerialized] internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go?.tr;
    public override string name { get => go?.name; set => go.name = value; }
    public string tag { get => go.tag; set => go.tag = value; }
    public bool CompareTag(string t) => go.CompareTag(t);
    public T GetComponent<T>() => go.GetComponent<T>();
    public Component GetComponent(Type type) => go.GetComponent(type);
    public T[] GetComponents<T>() => go.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Engine.Message(go, true, methodName, parameter, options);
}

public class Behaviour : Component
{
    bool m_Enabled = true;
    public bool enabled
    {
        get => m_Enabled;
        set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb) Engine.EnabledChanged(mb); }
    }
    public bool isActiveAndEnabled => m_Enabled && Alive(go) && go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    [NonSerialized] internal bool awoken, onEnabled, started, startQueued, wakeQueued;
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    public static void print(object message) => Debug.Log(message);
}

public class Transform : Component, IEnumerable
{
    [NonSerialized] internal Transform m_Parent;
    [NonSerialized] internal List<Transform> children = new List<Transform>();
    internal Vector3 lp, ls = Vector3.one;
    internal Quaternion lr = Quaternion.identity;
    protected internal Transform() { }

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value.normalized; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 position
    {
        get => m_Parent == null ? lp : m_Parent.TransformPoint(lp);
        set => lp = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
    }
    public Quaternion rotation
    {
        get => m_Parent == null ? lr : m_Parent.rotation * lr;
        set => lr = (m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value).normalized;
    }
    public Vector3 lossyScale => m_Parent == null ? ls : Vector3.Scale(m_Parent.lossyScale, ls);
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
    public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    /// <summary>
    /// Unity uses the full local-to-world matrix. This stub instead combines world rotation with
    /// lossyScale, so results differ when a rotated child sits under a non-uniformly scaled parent.
    /// </summary>
    public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
    public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);
    static Vector3 Div(Vector3 a, Vector3 s) => new Vector3(s.x == 0 ? a.x : a.x / s.x, s.y == 0 ? a.y : a.y / s.y, s.z == 0 ? a.z : a.z / s.z);

    public Transform parent { get => m_Parent; set => SetParent(value, true); }
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (p == m_Parent) return;
        if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot parent a transform under itself or its children"); return; }
        Vector3 wp = position, ws = lossyScale;
        Quaternion wr = rotation;
        bool was = go.activeInHierarchy;
        m_Parent?.children.Remove(this);
        m_Parent = p;
        p?.children.Add(this);
        if (worldPositionStays)
        {
            position = wp;
            rotation = wr;
            ls = p == null ? ws : Div(ws, p.lossyScale);
        }
        Engine.Reparented(go, was);
    }

    public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
    public int childCount => children.Count;
    public Transform Find(string path)
    {
        var t = this;
        foreach (var part in path.Split('/'))
        {
            if (part.Length == 0) continue;
            t = t.children.Find(c => c.name == part);
            if (t == null) return null;
        }
        return t;
    }
    public Transform FindChild(string path) => Find(path);
    public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }
    public int GetSiblingIndex() => m_Parent == null ? 0 : m_Parent.children.IndexOf(this);
    public void SetSiblingIndex(int index)
    {
        if (m_Parent == null) return;
        var l = m_Parent.children;
        l.Remove(this);
        l.Insert(Mathf.Clamp(index, 0, l.Count), this);
    }
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

    public void LookAt(Transform target) => LookAt(target.position);
    public void LookAt(Vector3 worldPosition) { var d = worldPosition - position; if (d != Vector3.zero) rotation = Quaternion.LookRotation(d); }
}

public sealed class RectTransform : Transform
{
    public Vector2 sizeDelta = new Vector2(100, 100);
}

public class YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal bool done;
    internal int kind, frame; // kind: 0 next frame, 1 seconds, 2 end of frame, 3 other coroutine
    internal float until;
    internal Coroutine other;
}

public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

// Inspector attributes carry nothing at run time except SerializeField (read by Instantiate) and RequireComponent.
public sealed class SerializeField : Attribute { }
public sealed class HideInInspector : Attribute { }
public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    public Type m_Type0, m_Type1, m_Type2;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
    public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
}

public static class Debug
{
    static string Text(object m) => m?.ToString() ?? "Null";
    public static void Log(object message) => Engine.Console.Add(Text(message));
    /// <summary>
    /// The context is ignored here. In the Unity editor it selects that object when the message is
    /// clicked.
    /// </summary>
    public static void Log(object message, Object context) => Log(message);
    public static void LogWarning(object message) => Engine.Console.Add("[Warning] " + Text(message));
    public static void LogWarning(object message, Object context) => LogWarning(message);
    public static void LogError(object message) => Engine.Console.Add("[Error] " + Text(message));
    public static void LogError(object message, Object context) => LogError(message);
    public static void LogException(Exception e) => LogError(e);
    // Nothing is drawn headless.
    public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
}
