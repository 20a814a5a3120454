// Stand-in for UnityEngine (engine driver and services): the frame loop, messages, scenes, prefabs, Resources, Time, Input, GUI, PlayerPrefs, Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine;

/// <summary>Plays Unity's part for the host and tests (not a Unity API).</summary>
public static class Engine
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>(), wakeQueue = new List<MonoBehaviour>();
    static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
    static readonly List<GameObject> prefabs = new List<GameObject>();
    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
    static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
    static readonly string[] defaultLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
    static int hold, lastId;
    static string pendingScene, dataDir;
    static float fixedAcc;
    internal static bool endOfFrame;

    public static int Frame { get; private set; }
    public static string ActiveScene { get; private set; } = "";
    public static bool SceneLoadPending => pendingScene != null;
    public static readonly List<string> Console = new List<string>(), AudioLog = new List<string>();
    public static readonly string[] LayerNames = new string[32];
    public static bool QuitRequested;
    public static event Action Resetting, BeforeUpdate, AfterLateUpdate;
    public static event Action<string> SceneLoaded;

    static Engine() { Array.Copy(defaultLayers, LayerNames, defaultLayers.Length); }

    public static string DataDir
    {
        get
        {
            var d = dataDir ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            return string.IsNullOrEmpty(d) ? Path.Combine(".", ".gamedata") : d;
        }
        set => dataDir = value;
    }

    internal static int NextId() => ++lastId;

    public static void Reset()
    {
        foreach (var go in objects.ToArray()) Kill(go);
        foreach (var p in prefabs) foreach (var go in Subtree(p)) Kill(go);
        foreach (var r in resources.Values) r.destroyed = true;
        objects.Clear(); behaviours.Clear(); coroutines.Clear(); startQueue.Clear(); wakeQueue.Clear();
        destroyQueue.Clear(); prefabs.Clear(); scenes.Clear(); resources.Clear();
        Console.Clear(); AudioLog.Clear();
        hold = 0; pendingScene = null; ActiveScene = ""; Frame = 0; fixedAcc = 0; QuitRequested = false; endOfFrame = false;
        Array.Clear(LayerNames, 0, 32);
        Array.Copy(defaultLayers, LayerNames, defaultLayers.Length);
        Time.Reset(); Input.Reset(); GUI.Reset(); PlayerPrefs.Reset(); Physics.Reset(); Shader.cache.Clear(); Animator.pending.Clear();
        EventSystems.EventSystem.current = null;
        EventSystems.Pointer.Clear();
        Resetting?.Invoke();
    }

    static void Kill(GameObject go) { go.destroyed = true; foreach (var c in go.comps) c.destroyed = true; }

    // ---------- frame loop ----------
    public static void Step(float dt)
    {
        Frame++;
        endOfFrame = false;
        Time.Advance(dt);
        Input.NextFrame();
        RunStarts();
        // No cap like Unity's Time.maximumDeltaTime applies, so one long step runs every fixed
        // update it covers. For example, Step(1) with fixedDeltaTime 0.02 runs FixedUpdate 50
        // times.
        for (fixedAcc += dt; fixedAcc >= Time.fixedDeltaTime - 1e-5f; fixedAcc -= Time.fixedDeltaTime)
        {
            Time.BeginFixed();
            Broadcast("FixedUpdate");
            Physics.Simulate(Time.fixedDeltaTime);
            Time.inFixed = false;
        }
        BeforeUpdate?.Invoke();
        Broadcast("Update");
        RunCoroutines(false);
        Broadcast("LateUpdate");
        AfterLateUpdate?.Invoke();
        GUI.inGUI = true;
        // OnGUI runs once per frame here. Unity calls it for every GUI event, which means at least
        // a layout pass and a repaint pass each frame.
        Broadcast("OnGUI");
        GUI.inGUI = false;
        endOfFrame = true;
        RunCoroutines(true);
        Animator.EndFrame();
        foreach (var d in destroyQueue.FindAll(d => d.at <= Time.time + 1e-5f)) { destroyQueue.Remove(d); DestroyNow(d.obj); }
        if (pendingScene != null) LoadNow(pendingScene);
    }

    static void RunStarts()
    {
        while (startQueue.Count > 0)
        {
            var list = startQueue.ToArray();
            startQueue.Clear();
            foreach (var mb in list)
            {
                mb.startQueued = false;
                if (mb.destroyed || mb.started || !mb.onEnabled || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                Call(mb, "Start");
            }
        }
    }

    static void Broadcast(string message)
    {
        foreach (var mb in behaviours.ToArray())
            if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, message);
    }

    // ---------- lifecycle ----------
    internal static void Wake(MonoBehaviour mb)
    {
        var go = mb.gameObject;
        if (mb.destroyed || go.asset || !go.activeInHierarchy) return;
        if (hold > 0)
        {
            if (!mb.wakeQueued) { mb.wakeQueued = true; wakeQueue.Add(mb); }
            return;
        }
        if (!mb.awoken)
        {
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.destroyed || !go.activeInHierarchy) return;
        }
        if (mb.enabled && !mb.onEnabled)
        {
            mb.onEnabled = true;
            Call(mb, "OnEnable");
            if (!mb.started && !mb.startQueued) { mb.startQueued = true; startQueue.Add(mb); }
        }
    }

    static void Disable(MonoBehaviour mb)
    {
        if (!mb.onEnabled) return;
        mb.onEnabled = false;
        Call(mb, "OnDisable");
    }

    internal static void EnabledChanged(MonoBehaviour mb)
    {
        if (mb.gameObject == null || mb.gameObject.asset || !mb.gameObject.activeInHierarchy) return;
        if (mb.enabled) Wake(mb); else Disable(mb);
    }

    internal static void ActiveChanged(GameObject go, bool now)
    {
        foreach (var c in go.comps.ToArray())
            if (c is MonoBehaviour mb && !mb.destroyed)
            {
                if (now) Wake(mb);
                else { Disable(mb); StopCoroutines(mb); }
            }
        foreach (var ch in go.tr.children.ToArray())
            if (ch.gameObject.self && !ch.destroyed) ActiveChanged(ch.gameObject, now);
    }

    internal static void Reparented(GameObject go, bool wasActive)
    {
        var p = go.tr.m_Parent;
        bool asset = p != null && p.gameObject.asset;
        if (asset != go.asset)
            foreach (var g in Subtree(go))
            {
                g.asset = asset;
                if (asset) { objects.Remove(g); g.comps.ForEach(c => { if (c is MonoBehaviour mb) behaviours.Remove(mb); }); }
                else { objects.Add(g); g.comps.ForEach(c => { if (c is MonoBehaviour mb) behaviours.Add(mb); }); }
            }
        if (!go.asset && wasActive != go.activeInHierarchy) ActiveChanged(go, !wasActive);
    }

    internal static List<GameObject> Subtree(GameObject root)
    {
        var r = new List<GameObject>();
        void Walk(GameObject g) { r.Add(g); foreach (var c in g.tr.children) Walk(c.gameObject); }
        Walk(root);
        return r;
    }

    public static void HoldAwake() => hold++;
    public static void ReleaseAwake()
    {
        if (hold == 0 || --hold > 0) return;
        var q = wakeQueue.ToArray();
        wakeQueue.Clear();
        foreach (var mb in q) { mb.wakeQueued = false; Wake(mb); }
    }

    internal static void QueueDestroy(Object obj, float t)
    {
        if (Object.Alive(obj)) destroyQueue.Add((obj, Time.time + t));
    }

    internal static void DestroyNow(Object obj)
    {
        if (!Object.Alive(obj)) return;
        if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
        if (obj is GameObject go)
        {
            var all = Subtree(go);
            var active = all.ConvertAll(g => !g.asset && g.activeInHierarchy);
            go.tr.m_Parent?.children.Remove(go.tr);
            for (int i = 0; i < all.Count; i++)
                if (active[i]) foreach (var c in all[i].comps.ToArray()) if (c is MonoBehaviour mb) Disable(mb);
            foreach (var g in all)
                foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
            foreach (var g in all)
            {
                foreach (var c in g.comps) Forget(c);
                g.destroyed = true;
                objects.Remove(g);
            }
        }
        else if (obj is Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (!mb.gameObject.asset && mb.gameObject.activeInHierarchy) Disable(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.gameObject.comps.Remove(c);
            Forget(c);
        }
        else obj.destroyed = true;
    }

    static void Forget(Component c)
    {
        c.destroyed = true;
        if (c is MonoBehaviour mb) { behaviours.Remove(mb); StopCoroutines(mb); }
    }

    // ---------- messages ----------
    static MethodInfo[] Candidates(Type type, string name)
    {
        if (methodCache.TryGetValue((type, name), out var ms)) return ms;
        var list = new List<MethodInfo>();
        for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && !m.IsGenericMethodDefinition && !m.IsAbstract) list.Add(m);
        return methodCache[(type, name)] = list.ToArray();
    }

    static MethodInfo Find(Type type, string name, object[] args)
    {
        foreach (var m in Candidates(type, name))
        {
            var ps = m.GetParameters();
            if (ps.Length == 0) return m;
            if (ps.Length != args.Length) continue;
            bool ok = true;
            for (int i = 0; i < ps.Length && ok; i++)
                ok = args[i] == null ? !ps[i].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[i].ParameterType) != null : ps[i].ParameterType.IsInstanceOfType(args[i]);
            if (ok) return m;
        }
        return null;
    }

    internal static bool Call(object target, string method, params object[] args)
    {
        var m = Find(target.GetType(), method, args);
        if (m == null) return false;
        object r;
        try { r = m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return true; }
        if (r is IEnumerator it && target is MonoBehaviour mb) mb.StartCoroutine(it);
        return true;
    }

    /// <summary>Calls a method by name on every MonoBehaviour of every active scene object (enabled or not).</summary>
    public static void SendToAll(string method, params object[] args)
    {
        foreach (var mb in behaviours.ToArray())
            if (!mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, method, args ?? new object[0]);
    }

    internal static bool CallAll(GameObject go, string method, params object[] args)
    {
        bool found = false;
        foreach (var c in go.comps.ToArray())
            if (c is MonoBehaviour mb && !mb.destroyed) found |= Call(mb, method, args);
        return found;
    }

    internal static void Message(GameObject go, bool broadcast, string method, object value, SendMessageOptions options)
    {
        var args = value == null ? new object[0] : new[] { value };
        bool found = false;
        foreach (var g in broadcast ? Subtree(go) : new List<GameObject> { go })
            if (g.activeInHierarchy) found |= CallAll(g, method, args);
        if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {method} has no receiver!");
    }

    // ---------- coroutines ----------
    internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
    {
        if (routine == null) return null;
        if (!mb.gameObject.activeInHierarchy)
        {
            Debug.LogError($"Coroutine couldn't be started because the the game object '{mb.name}' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = mb };
        c.stack.Push(routine);
        coroutines.Add(c);
        Advance(c);
        return c;
    }

    internal static void StopCoroutines(MonoBehaviour mb) { foreach (var c in coroutines) if (c.owner == mb) c.done = true; }

    static void Advance(Coroutine c)
    {
        while (!c.done)
        {
            if (c.stack.Count == 0) { c.done = true; return; }
            var e = c.stack.Peek();
            bool more;
            try { more = e.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
            if (c.done) return;
            if (!more) { c.stack.Pop(); continue; }
            switch (e.Current)
            {
                case IEnumerator sub: c.stack.Push(sub); continue;
                case Coroutine o: if (o.done) continue; c.kind = 3; c.other = o; return;
                case WaitForSeconds w: c.kind = 1; c.until = Time.time + w.seconds; c.frame = Frame + 1; return;
                case WaitForEndOfFrame _: c.kind = 2; c.frame = endOfFrame ? Frame + 1 : Frame; return;
                default: c.kind = 0; c.frame = Frame + 1; return;
            }
        }
    }

    static void RunCoroutines(bool eof)
    {
        foreach (var c in coroutines.ToArray())
        {
            if (c.done) continue;
            if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
            bool ready = eof ? c.kind == 2 && c.frame <= Frame
                : c.kind == 0 ? c.frame <= Frame
                : c.kind == 1 ? c.frame <= Frame && Time.time >= c.until - 1e-5f
                : c.kind == 3 && c.other.done;
            if (ready) Advance(c);
        }
        coroutines.RemoveAll(c => c.done);
    }

    // ---------- scenes, prefabs, resources ----------
    public static void RegisterScene(string name, Action build) => scenes[name] = build;

    internal static void RequestScene(string name)
    {
        if (name != null && scenes.ContainsKey(name)) pendingScene = name;
        else Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
    }

    static void LoadNow(string name)
    {
        pendingScene = null;
        foreach (var go in objects.ToArray())
            if (go.tr.m_Parent == null && !go.dontDestroy) DestroyNow(go);
        ActiveScene = name;
        HoldAwake();
        try { scenes[name](); }
        catch (Exception e) { Debug.LogException(e); }
        finally { ReleaseAwake(); }
        SceneLoaded?.Invoke(name);
    }

    public static GameObject NewPrefab(string name)
    {
        var go = new GameObject(name, true, typeof(Transform));
        prefabs.Add(go);
        return go;
    }

    public static void RegisterResource(string path, Object asset) => resources[path] = asset;
    internal static Object LoadResource(string path) => path != null && resources.TryGetValue(path, out var o) && Object.Alive(o) ? o : null;

    public static GameObject[] AllSceneObjects() => objects.ToArray();

    internal static void Quit()
    {
        SendToAll("OnApplicationQuit");
        QuitRequested = true;
    }

    // ---------- Instantiate: deep clone with reference remapping ----------
    internal static Object Instantiate(Object original, Vector3? pos, Quaternion? rot)
    {
        if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
        var srcGo = original as GameObject ?? (original as Component)?.gameObject;
        if (srcGo == null)
        {
            var copy = original.Copy();
            copy.name = original.name + "(Clone)";
            return copy;
        }
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var made = new List<GameObject>();
        GameObject Build(GameObject s, Transform p)
        {
            var d = new GameObject(s.name, false, s.tr.GetType()) { tag = s.tag, layer = s.layer, self = s.self };
            made.Add(d);
            map[s] = d;
            map[s.tr] = d.tr;
            if (p != null) { d.tr.m_Parent = p; p.children.Add(d.tr); }
            for (int i = 1; i < s.comps.Count; i++)
            {
                var c = (Component)Activator.CreateInstance(s.comps[i].GetType(), true);
                d.Attach(c);
                map[s.comps[i]] = c;
            }
            foreach (var ch in s.tr.children) Build(ch.gameObject, d.tr);
            return d;
        }
        var root = Build(srcGo, null);
        foreach (var kv in new List<KeyValuePair<object, object>>(map))
            if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
        root.name = srcGo.name + "(Clone)";
        if (pos.HasValue) { root.tr.position = pos.Value; root.tr.rotation = rot.Value; }
        foreach (var g in made)
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour mb) Wake(mb);
        return original is GameObject ? root : (Object)map[original];
    }

    static void CopyFields(object src, object dst, Dictionary<object, object> map)
    {
        for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
        {
            bool stub = t.Assembly == typeof(Object).Assembly;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                if (!stub && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
                f.SetValue(dst, CloneValue(f.GetValue(src), map));
            }
        }
    }

    static bool Serializable(Type t) =>
        t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly
        || (t.IsArray && t.GetArrayRank() == 1 && Serializable(t.GetElementType()))
        || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]))
        || (!t.IsGenericType && Marked(t));

    static bool Marked(Type t)
    {
        for (; t != null && t.Assembly != typeof(object).Assembly; t = t.BaseType)
            if (t.IsDefined(typeof(SerializableAttribute), false)) return true;
        return false;
    }

    // Unity objects are remapped into the clone, arrays and List<> copied, [Serializable] classes deep-copied, the rest shared.
    static object CloneValue(object v, Dictionary<object, object> map)
    {
        // A null field stays null in the clone. Unity's serializer turns a null field of a
        // [Serializable] class type into a new default instance.
        if (v == null) return null;
        if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
        var t = v.GetType();
        if (t.IsValueType || v is string || v is Delegate) return v;
        // Two fields sharing one instance keep sharing one copy here. Without SerializeReference,
        // Unity's serializer gives each field its own copy.
        if (map.TryGetValue(v, out var done)) return done;
        if (v is Array a)
        {
            var b = Array.CreateInstance(t.GetElementType(), a.Length);
            map[v] = b;
            for (int i = 0; i < a.Length; i++) b.SetValue(CloneValue(a.GetValue(i), map), i);
            return b;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            var l = (IList)Activator.CreateInstance(t);
            map[v] = l;
            foreach (var e in (IList)v) l.Add(CloneValue(e, map));
            return l;
        }
        if (!Marked(t)) return v;
        var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        map[v] = copy;
        CopyFields(v, copy, map);
        return copy;
    }
}

public static class Time
{
    static float dt, t, fixedT;
    internal static bool inFixed;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float deltaTime => inFixed ? fixedDeltaTime : dt;
    public static float time => inFixed ? fixedT : t;
    public static int frameCount => Engine.Frame;
    internal static void Advance(float d) { dt = d; t += d; }
    internal static void BeginFixed() { fixedT += fixedDeltaTime; inFixed = true; }
    internal static void Reset() { dt = t = fixedT = 0; inFixed = false; fixedDeltaTime = 0.02f; }
}

public static class Input
{
    static HashSet<string> pending = new HashSet<string>(), down = new HashSet<string>();
    /// <summary>Host side: the key is down during the next frame.</summary>
    public static void PressKey(string key) => pending.Add(Norm(key));
    internal static void NextFrame() { down = pending; pending = new HashSet<string>(); }
    internal static void Reset() { pending.Clear(); down.Clear(); }
    static string Norm(string k) => k.Trim().ToLowerInvariant();
    // KeyCode.T -> "t", Alpha1 -> "1", UpArrow -> "up", Space -> "space" (Unity's key names)
    static string Name(KeyCode k) { var s = k.ToString(); return Norm(s.StartsWith("Alpha") ? s.Substring(5) : s.EndsWith("Arrow") ? s.Substring(0, s.Length - 5) : s); }
    /// <summary>
    /// An unknown key name gives false here. Unity throws an ArgumentException for it.
    /// </summary>
    public static bool GetKeyDown(string name) => down.Contains(Norm(name));
    public static bool GetKeyDown(KeyCode key) => GetKeyDown(Name(key));
}

public static class GUI
{
    internal static bool inGUI;
    static readonly List<string> clicks = new List<string>();
    /// <summary>Host side: the next GUI.Button drawn with this label during OnGUI returns true once.</summary>
    public static void QueueClick(string label) => clicks.Add(label);
    internal static void Reset() => clicks.Clear();
    /// <summary>
    /// The position is ignored and clicks match by label only. So if two buttons with the same
    /// label are drawn in one OnGUI, queued clicks go to them in draw order.
    /// </summary>
    public static bool Button(Rect position, string text) => inGUI && clicks.Remove(text);
}

public static class PlayerPrefs
{
    sealed class Store { public Dictionary<string, int> ints = new(); public Dictionary<string, float> floats = new(); public Dictionary<string, string> strings = new(); }
    static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
    static Store store;
    static string path, loadedFrom;

    public static string FilePath { get => path ?? Path.Combine(Engine.DataDir, "playerprefs.json"); set => path = value; }
    internal static void Reset() => store = null;

    static Store S
    {
        get
        {
            var p = FilePath;
            if (store != null && loadedFrom == p) return store;
            loadedFrom = p;
            try { store = File.Exists(p) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(p), json) : new Store(); }
            catch (Exception) { store = new Store(); }
            return store;
        }
    }

    public static void Save()
    {
        var s = S;
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
        File.WriteAllText(FilePath, JsonSerializer.Serialize(s, json));
    }
    static void Drop(string key) { var s = S; s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key); }
    /// <summary>
    /// Every Set writes the whole file at once. Unity keeps changes in memory until Save is called
    /// or the application quits normally.
    /// </summary>
    public static void SetInt(string key, int value) { Drop(key); S.ints[key] = value; Save(); }
    public static void SetFloat(string key, float value) { Drop(key); S.floats[key] = value; Save(); }
    public static void SetString(string key, string value) { Drop(key); S.strings[key] = value ?? ""; Save(); }
    public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
    public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
}

public static class SystemInfo
{
    /// <summary>
    /// The value is a random GUID kept in a file under DataDir, so it changes if that file is
    /// removed. Unity derives it from the device.
    /// </summary>
    public static string deviceUniqueIdentifier
    {
        get
        {
            var p = Path.Combine(Engine.DataDir, "device-id");
            if (File.Exists(p)) { var s = File.ReadAllText(p).Trim(); if (s.Length > 0) return s; }
            var id = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Engine.DataDir);
            File.WriteAllText(p, id);
            return id;
        }
    }
}

public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, Unknown = 42 }

public static class Application
{
    public static void Quit() => Engine.Quit();
}

public static class Resources
{
    public static Object Load(string path) => Engine.LoadResource(path);
    public static T Load<T>(string path) where T : Object => Engine.LoadResource(path) as T;
}

public enum KeyCode
{
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow
}
