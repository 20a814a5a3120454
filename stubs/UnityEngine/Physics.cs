// Stand-in for UnityEngine (physics): axis-aligned colliders, raycasts, overlaps, triggers, CharacterController.Move and a simple Rigidbody integration.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask m) => m.value;
    public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    public static int NameToLayer(string layerName) => Array.IndexOf(Engine.LayerNames, layerName);
    public static int GetMask(params string[] layerNames)
    {
        int m = 0;
        foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
        return m;
    }
}

public struct RaycastHit
{
    public Vector3 point, normal;
    public float distance;
    public Collider collider;
    public Transform transform => collider?.transform;
}

public class Collision
{
    public Collider collider;
    public GameObject gameObject => collider?.gameObject;
    public Transform transform => collider?.transform;
}

public class ControllerColliderHit
{
    public CharacterController controller;
    public Collider collider;
    public Vector3 point, normal;
    public GameObject gameObject => collider?.gameObject;
    public Transform transform => collider?.transform;
}

public class Collider : Component
{
    public bool enabled = true, isTrigger;
    public Bounds bounds => GetBounds();
    public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    internal virtual Bounds GetBounds() => new Bounds(transform.position, Vector3.zero);
    internal virtual bool Sphere(out Vector3 c, out float r) { c = default; r = 0; return false; }
    internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    /// <summary>
    /// Rotation is ignored: the box stays axis-aligned, with its size scaled by the absolute lossy
    /// scale, whereas Unity's BoxCollider turns with its transform.
    /// </summary>
    internal Bounds Box(Vector3 center, Vector3 size) => new Bounds(transform.TransformPoint(center), Abs(Vector3.Scale(size, transform.lossyScale)));
}

public class BoxCollider : Collider
{
    public Vector3 center = Vector3.zero, size = Vector3.one;
    internal override Bounds GetBounds() => Box(center, size);
}

public class SphereCollider : Collider
{
    public Vector3 center = Vector3.zero;
    public float radius = 0.5f;
    internal override bool Sphere(out Vector3 c, out float r)
    {
        var s = Abs(transform.lossyScale);
        c = transform.TransformPoint(center);
        r = radius * Math.Max(s.x, Math.Max(s.y, s.z));
        return true;
    }
    internal override Bounds GetBounds() { Sphere(out var c, out var r); return new Bounds(c, Vector3.one * (2 * r)); }
}

public class CharacterController : Collider
{
    public Vector3 center = Vector3.zero;
    public float radius = 0.5f, height = 2;
    public bool isGrounded { get; private set; }
    /// <summary>
    /// The controller is treated as an axis-aligned box 2 * radius wide and max(height, 2 * radius)
    /// tall, whereas Unity's CharacterController is a capsule.
    /// </summary>
    internal override Bounds GetBounds() => Box(center, new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius));

    /// <summary>Moves against the non-trigger colliders outside this object's hierarchy; sends OnControllerColliderHit.</summary>
    public CollisionFlags Move(Vector3 motion)
    {
        // Movement runs one axis at a time and stops flat at the first obstacle, with no slope
        // limit, step offset or skin width, unlike Unity's capsule sweep.
        if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
        var obstacles = Physics.Live().FindAll(c => !c.isTrigger && !c.transform.IsChildOf(transform));
        var hits = new List<(Collider c, int axis, float sign)>();
        var b = bounds;
        transform.position += Physics.Sweep(ref b, motion, obstacles, hits);
        var flags = CollisionFlags.None;
        foreach (var h in hits) flags |= h.axis != 1 ? CollisionFlags.Sides : h.sign > 0 ? CollisionFlags.Above : CollisionFlags.Below;
        if ((flags & CollisionFlags.Below) == 0 && motion.y <= 0)
        {
            // Standing within the skin on top of a collider counts as grounded.
            var ground = obstacles.Find(o => Physics.Perp(b, o.bounds, 1) && b.min.y - o.bounds.max.y is float g && g >= -1e-3f && g <= 0.02f);
            if (ground != null) { flags |= CollisionFlags.Below; hits.Add((ground, 1, -1)); }
        }
        isGrounded = (flags & CollisionFlags.Below) != 0;
        var seen = new HashSet<Collider>();
        foreach (var h in hits)
            if (seen.Add(h.c))
            {
                var n = Vector3.zero;
                n[h.axis] = -h.sign;
                Engine.CallAll(gameObject, "OnControllerColliderHit", new ControllerColliderHit { controller = this, collider = h.c, normal = n, point = h.c.bounds.ClosestPoint(b.center) });
            }
        return flags;
    }
}

/// <summary>
/// Holds only velocity, isKinematic and useGravity, with no mass, drag, rotation or forces, unlike
/// Unity's Rigidbody.
/// </summary>
public class Rigidbody : Component
{
    public Vector3 velocity;
    public bool isKinematic, useGravity = true;
    [NonSerialized] internal HashSet<Collider> contacts = new HashSet<Collider>();
}

public static class Physics
{
    public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;
    public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    public static bool queriesHitTriggers = true;
    static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

    internal static void Reset()
    {
        gravity = new Vector3(0, -9.81f, 0);
        queriesHitTriggers = true;
        touching.Clear();
    }

    internal static List<Collider> Live(int layerMask = AllLayers)
    {
        var r = new List<Collider>();
        foreach (var go in Engine.objects)
            if ((layerMask & (1 << go.layer)) != 0 && go.activeInHierarchy)
                foreach (var c in go.comps) if (c is Collider col && col.enabled) r.Add(col);
        return r;
    }

    static bool HitsTriggers(QueryTriggerInteraction q) => q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

    /// <summary>Nearest hit; colliders that contain the origin are not hit, as in Unity.</summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
    {
        hitInfo = default;
        if (direction.sqrMagnitude < 1e-12f) return false;
        var d = direction.normalized;
        bool trig = HitsTriggers(queryTriggerInteraction), found = false;
        float best = maxDistance;
        foreach (var c in Live(layerMask))
        {
            if (c.isTrigger && !trig) continue;
            if (RayHit(c, origin, d, out float t, out Vector3 n) && t <= best)
            {
                best = t;
                found = true;
                hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
            }
        }
        return found;
    }

    static bool RayHit(Collider c, Vector3 o, Vector3 d, out float t, out Vector3 n)
    {
        t = 0;
        n = Vector3.zero;
        if (c.Sphere(out var center, out var r))
        {
            var oc = o - center;
            float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - r * r, disc = b * b - cc;
            if (cc <= 0 || disc < 0) return false;
            t = -b - (float)Math.Sqrt(disc);
            if (t < 0) return false;
            n = (o + d * t - center).normalized;
            return true;
        }
        var bb = c.bounds;
        if (bb.Contains(o)) return false;
        Vector3 mn = bb.min, mx = bb.max;
        float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
        for (int i = 0; i < 3; i++)
        {
            if (Math.Abs(d[i]) < 1e-9f)
            {
                if (o[i] < mn[i] || o[i] > mx[i]) return false;
                continue;
            }
            float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
            if (t1 > t2) (t1, t2) = (t2, t1);
            if (t1 > tmin) { tmin = t1; n = Vector3.zero; n[i] = d[i] > 0 ? -1 : 1; }
            tmax = Math.Min(tmax, t2);
            if (tmin > tmax) return false;
        }
        if (tmin < 0) return false;
        t = tmin;
        return true;
    }

    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
    {
        bool trig = HitsTriggers(queryTriggerInteraction);
        return Live(layerMask).FindAll(c => (trig || !c.isTrigger)
            && (c.Sphere(out var cc, out var r) ? Vector3.Distance(cc, position) <= r + radius : (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)).ToArray();
    }

    static bool Overlaps(Collider a, Collider b)
    {
        bool sa = a.Sphere(out var ca, out var ra), sb = b.Sphere(out var cb, out var rb);
        if (sa && sb) return Vector3.Distance(ca, cb) <= ra + rb;
        if (sa) return (b.bounds.ClosestPoint(ca) - ca).sqrMagnitude <= ra * ra;
        if (sb) return (a.bounds.ClosestPoint(cb) - cb).sqrMagnitude <= rb * rb;
        return a.bounds.Intersects(b.bounds);
    }

    // Overlap on the two axes other than `axis`, by more than a hair.
    internal static bool Perp(Bounds a, Bounds b, int axis)
    {
        const float eps = 1e-4f;
        for (int k = 0; k < 3; k++)
            if (k != axis && !(a.min[k] < b.max[k] - eps && a.max[k] > b.min[k] + eps)) return false;
        return true;
    }

    /// <summary>Moves box `b` by `motion` axis by axis (y first), stopping at the first obstacle on each axis.</summary>
    internal static Vector3 Sweep(ref Bounds b, Vector3 motion, List<Collider> obstacles, List<(Collider, int, float)> hits)
    {
        const float eps = 1e-3f;
        var delta = Vector3.zero;
        foreach (int axis in new[] { 1, 0, 2 })
        {
            float m = motion[axis], allowed = m;
            if (m == 0) continue;
            Collider blocker = null;
            foreach (var o in obstacles)
            {
                var ob = o.bounds;
                if (!Perp(b, ob, axis)) continue;
                float gap = m > 0 ? ob.min[axis] - b.max[axis] : ob.max[axis] - b.min[axis];
                if (m > 0 ? gap < -eps || gap > allowed : gap > eps || gap < allowed) continue;
                allowed = m > 0 ? Math.Max(gap, 0) : Math.Min(gap, 0);
                blocker = o;
            }
            var c = b.center;
            c[axis] += allowed;
            b.center = c;
            delta[axis] = allowed;
            if (blocker != null) hits.Add((blocker, axis, Math.Sign(m)));
        }
        return delta;
    }

    internal static void Simulate(float dt)
    {
        var live = Live();
        // Rigidbodies: gravity, motion that stops on non-trigger colliders, OnCollisionEnter on new contacts.
        foreach (var go in Engine.objects.ToArray())
        {
            var rb = go.activeInHierarchy ? go.GetComponent<Rigidbody>() : null;
            if (rb == null || rb.isKinematic) continue;
            if (rb.useGravity) rb.velocity += gravity * dt;
            var own = live.FindAll(c => !c.isTrigger && c.attachedRigidbody == rb);
            if (own.Count == 0) { rb.transform.position += rb.velocity * dt; continue; }
            var obstacles = live.FindAll(c => !c.isTrigger && c.attachedRigidbody != rb);
            var b = own[0].bounds;
            foreach (var c in own) b.Encapsulate(c.bounds);
            var hits = new List<(Collider c, int axis, float sign)>();
            var v = rb.velocity;
            rb.transform.position += Sweep(ref b, v * dt, obstacles, hits);
            foreach (var h in hits)
            {
                // Landing on something below zeroes the whole velocity, sideways motion included,
                // whereas in Unity friction and bounciness decide what is kept.
                if (h.axis == 1 && h.sign < 0) v = Vector3.zero;
                else v[h.axis] = 0;
            }
            rb.velocity = v;
            var near = b;
            near.Expand(0.02f);
            var now = new HashSet<Collider>(obstacles.FindAll(o => near.Intersects(o.bounds)));
            foreach (var o in now)
                if (!rb.contacts.Contains(o))
                {
                    // Only OnCollisionEnter is sent, never OnCollisionStay or OnCollisionExit,
                    // which Unity also sends, and the Collision carries just the other collider.
                    Engine.CallAll(rb.gameObject, "OnCollisionEnter", new Collision { collider = o });
                    Engine.CallAll(o.gameObject, "OnCollisionEnter", new Collision { collider = own[0] });
                }
            rb.contacts = now;
        }

        // Triggers: a trigger overlapping a collider, where one of the two has a Rigidbody or a CharacterController.
        live = Live();
        var body = new Dictionary<Collider, object>();
        var box = new Dictionary<Collider, Bounds>();
        foreach (var c in live) { body[c] = (object)c.attachedRigidbody ?? c.gameObject.GetComponent<CharacterController>(); box[c] = c.bounds; }
        var pairs = new HashSet<(Collider, Collider)>();
        foreach (var x in live)
        {
            if (body[x] == null) continue;
            foreach (var y in live)
            {
                if (x == y || !(x.isTrigger || y.isTrigger) || body[y] == body[x] || x.gameObject == y.gameObject || !box[x].Intersects(box[y])) continue;
                if (Overlaps(x, y)) pairs.Add(x.id < y.id ? (x, y) : (y, x));
            }
        }
        foreach (var p in pairs) Pair(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
        foreach (var p in touching)
            if (!pairs.Contains(p) && Live(p.Item1) && Live(p.Item2)) Pair(p, "OnTriggerExit");
        touching = pairs;
    }

    static bool Live(Collider c) => Object.Alive(c) && c.enabled && c.gameObject.activeInHierarchy;

    static void Pair((Collider a, Collider b) p, string message)
    {
        Send(p.a, message, p.b);
        Send(p.b, message, p.a);
    }

    // Physics messages reach disabled behaviours too, and the Rigidbody's object when it is another one.
    static void Send(Collider self, string message, Collider other)
    {
        if (!Live(self) || !Object.Alive(other)) return;
        Engine.CallAll(self.gameObject, message, other);
        var rb = self.attachedRigidbody;
        if (rb != null && rb.gameObject != self.gameObject) Engine.CallAll(rb.gameObject, message, other);
    }
}
