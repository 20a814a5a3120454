// Stand-in for UnityEngine (rendering, audio, animation): value-holding renderers, materials, meshes, cameras, Canvas, audio log, Animator driven by host state rules.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Shader : Object
{
    internal static readonly Dictionary<string, Shader> cache = new Dictionary<string, Shader>();
    public static Shader Find(string name)
    {
        // Any name yields a shader, created on first request, whereas Unity's Shader.Find returns
        // null for a shader it cannot find.
        if (!cache.TryGetValue(name, out var s) || !Alive(s)) cache[name] = s = new Shader { name = name };
        return s;
    }
}

public class Texture : Object { public int width, height; }

public class Texture2D : Texture
{
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
}

public class Sprite : Object
{
    public Texture2D texture;
    public Rect rect;
    public Vector2 pivot;
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
}

public class Material : Object
{
    [NonSerialized] Dictionary<string, Color> colors = new Dictionary<string, Color>();
    [NonSerialized] Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
    public Shader shader { get; set; }
    public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
    public Material(Material source)
    {
        name = source.name;
        shader = source.shader;
        colors = new Dictionary<string, Color>(source.colors);
        textures = new Dictionary<string, Texture>(source.textures);
    }
    internal override Object Copy() => new Material(this);
    public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    public void SetColor(string name, Color value) => colors[name] = value;
    public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
    public void SetTexture(string name, Texture value) => textures[name] = value;
    public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
}

public class Mesh : Object
{
    public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
    public int[] triangles = new int[0];
    public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; triangles = new int[0]; }
    public void RecalculateNormals()
    {
        Vector3[] v = vertices, n = new Vector3[v.Length];
        int[] t = triangles;
        for (int i = 0; i + 2 < t.Length; i += 3)
        {
            var f = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]);
            n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
        }
        for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
        normals = n;
    }
}

public class MeshFilter : Component
{
    public Mesh sharedMesh;
    public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
}

public class Renderer : Component
{
    Material[] mats = new Material[0];
    [NonSerialized] bool[] own;
    public bool enabled = true;
    public Material sharedMaterial
    {
        get => mats.Length > 0 ? mats[0] : null;
        set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; own = null; }
    }
    public Material[] sharedMaterials { get => (Material[])mats.Clone(); set { mats = (Material[])value.Clone(); own = null; } }
    // Reading material(s) gives this renderer its own copies, as in Unity.
    public Material material { get => Instance(0); set => sharedMaterial = value; }
    public Material[] materials
    {
        get { for (int i = 0; i < mats.Length; i++) Instance(i); return (Material[])mats.Clone(); }
        set => sharedMaterials = value;
    }
    Material Instance(int i)
    {
        if (mats.Length == 0) mats = new Material[1];
        if (own == null || own.Length != mats.Length) own = new bool[mats.Length];
        if (!own[i])
        {
            var src = mats[i] ?? new Material(Shader.Find("Standard")) { name = "Default-Material" };
            mats[i] = new Material(src) { name = src.name + " (Instance)" };
            own[i] = true;
        }
        return mats[i];
    }
}

public class MeshRenderer : Renderer { }
public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }
public class TrailRenderer : Renderer { public float time = 5; }
public class LineRenderer : Renderer
{
    Vector3[] points = { Vector3.zero, Vector3.forward };
    public int positionCount { get => points.Length; set => Array.Resize(ref points, Math.Max(0, value)); }
    public void SetPosition(int index, Vector3 position) => points[index] = position;
}

public class Camera : Behaviour
{
    /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
    public static Camera main
    {
        get
        {
            foreach (var go in Engine.objects)
                if (go.CompareTag("MainCamera") && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
            return null;
        }
    }
}

public class AudioClip : Object
{
    public AudioClip(string name, float length) { this.name = name; this.length = length; }
    public float length { get; }
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip(name, frequency > 0 ? (float)lengthSamples / frequency : 0);
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    /// <summary>
    /// Nothing is played: when the source is active and enabled, the call only appends the object
    /// name, a colon and the clip name to Engine.AudioLog.
    /// </summary>
    public void PlayOneShot(AudioClip c) { if (c != null && isActiveAndEnabled) Engine.AudioLog.Add(gameObject.name + ":" + c.name); }
}

public class AudioListener : Behaviour { }

public class ParticleSystem : Component
{
    public void Play() { } // nothing is drawn headless
}

public struct AnimatorStateInfo
{
    internal string full;
    /// <summary>Matches "Name" or "Layer.Name" of the current state.</summary>
    public bool IsName(string name)
    {
        if (string.IsNullOrEmpty(full) || name == null) return false;
        string shortName = full.Substring(full.LastIndexOf('.') + 1);
        if (!name.Contains(".")) return name == shortName;
        return full.Contains(".") ? name == full : name.EndsWith("." + shortName);
    }
}

public class Animator : Behaviour
{
    internal static readonly List<Animator> pending = new List<Animator>();
    [NonSerialized] Dictionary<string, object> values;
    [NonSerialized] HashSet<string> fired;
    List<(int layer, string state, Func<Animator, bool> when)> rules = new List<(int, string, Func<Animator, bool>)>();
    Dictionary<string, object> V => values ??= new Dictionary<string, object>();

    /// <summary>Host side: the current state of `layer` is the first rule whose condition holds when asked.</summary>
    public void AddStateRule(int layer, string stateName, Func<Animator, bool> when) => rules.Add((layer, stateName, when));
    /// <summary>
    /// The state comes from the host's rules, first match wins, instead of from an animator
    /// controller; with no match the info is default and IsName gives false.
    /// </summary>
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
    {
        foreach (var r in rules)
            if (r.layer == layerIndex && r.when(this)) return new AnimatorStateInfo { full = r.state };
        return default;
    }

    T Get<T>(string name) => V.TryGetValue(name, out var v) && v is T t ? t : default;
    public void SetBool(string name, bool value) => V[name] = value;
    public bool GetBool(string name) => Get<bool>(name);
    public void SetFloat(string name, float value) => V[name] = value;
    public float GetFloat(string name) => Get<float>(name);
    public void SetInteger(string name, int value) => V[name] = value;
    public int GetInteger(string name) => Get<int>(name);
    /// <summary>Reads as GetBool(name) == true until the end of the frame.</summary>
    public void SetTrigger(string name)
    {
        V[name] = true;
        (fired ??= new HashSet<string>()).Add(name);
        pending.Add(this);
    }
    internal static void EndFrame()
    {
        foreach (var a in pending)
            if (a.fired != null) { foreach (var n in a.fired) a.V[n] = false; a.fired.Clear(); }
        pending.Clear();
    }
}

[RequireComponent(typeof(RectTransform))]
public sealed class Canvas : Behaviour { }

public sealed class CanvasGroup : Behaviour
{
    public float alpha = 1;
    public bool interactable = true, blocksRaycasts = true;
}

public static class RectTransformUtility
{
    /// <summary>The screen point on the plane z of the rect (screen-space overlay).</summary>
    public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
    {
        // The camera is ignored and the result is always true, whereas Unity projects through a
        // given camera and can return false.
        worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect != null ? rect.position.z : 0);
        return true;
    }
}
