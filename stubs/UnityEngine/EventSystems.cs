// Stand-in for UnityEngine.EventSystems: pointer event data, handler interfaces, the current EventSystem, and the host-side Pointer that dispatches like Unity's input module.
using System;

namespace UnityEngine.EventSystems;

public interface IEventSystemHandler { }
public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

public class UIBehaviour : MonoBehaviour
{
    public virtual bool IsActive() => isActiveAndEnabled;
}

public class BaseEventData
{
    /// <summary>
    /// The event system passed in is ignored in this stub, unlike Unity, whose BaseEventData keeps
    /// it for members such as selectedObject.
    /// </summary>
    public BaseEventData(EventSystem eventSystem) { }
}

public class PointerEventData : BaseEventData
{
    public enum InputButton { Left = 0, Right = 1, Middle = 2 }
    public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    public int pointerId = -1;
    public Vector2 position;
    public GameObject pointerEnter, pointerPress, pointerDrag;
    public Camera pressEventCamera;
    public InputButton button;
    public bool dragging, eligibleForClick;
}

public class EventSystem : UIBehaviour
{
    public static EventSystem current { get; set; }
    void OnEnable() { if (current == null) current = this; }
    /// <summary>
    /// Disabling the current system leaves no current system in this stub, unlike Unity, where
    /// current falls back to another enabled EventSystem if one remains.
    /// </summary>
    void OnDisable() { if (current == this) current = null; }
}

/// <summary>
/// Host-side pointer (not a Unity API). Events go to the handlers of the object or, as Unity bubbles,
/// its nearest ancestor that has one; behaviours must be active and enabled. The screen position used is the
/// object's world x/y (a screen-space overlay canvas).
/// </summary>
public static class Pointer
{
    static PointerEventData pressed;
    internal static void Clear() => pressed = null;

    static bool Run<T>(GameObject go, Action<T> f) where T : class, IEventSystemHandler
    {
        bool any = false;
        foreach (var c in go.comps.ToArray())
        {
            if (!(c is T h) || c is Behaviour b && !b.isActiveAndEnabled) continue;
            any = true;
            try { f(h); } catch (Exception e) { Debug.LogException(e); }
        }
        return any;
    }

    static GameObject Handler<T>(GameObject go) where T : class, IEventSystemHandler
    {
        for (var t = go?.transform; t != null; t = t.parent)
            foreach (var c in t.gameObject.comps)
                if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
        return null;
    }

    static GameObject Bubble<T>(GameObject go, Action<T> f) where T : class, IEventSystemHandler
    {
        var h = Handler<T>(go);
        if (h != null) Run(h, f);
        return h;
    }

    static Vector2 Pos(GameObject go) => go.transform.position;
    static bool Usable(GameObject go) => Object.Alive(go) && go.activeInHierarchy;

    public static bool Down(GameObject go)
    {
        if (!Usable(go)) return false;
        var ev = new PointerEventData(EventSystem.current) { position = Pos(go), pointerEnter = go, eligibleForClick = true };
        pressed = ev;
        var h = Bubble<IPointerDownHandler>(go, x => x.OnPointerDown(ev));
        ev.pointerPress = h ?? Handler<IPointerClickHandler>(go);
        return h != null;
    }

    /// <summary>Pointer up; clicks when the click handler under the pointer is the one that was pressed.</summary>
    public static bool Up(GameObject go)
    {
        var ev = pressed ?? new PointerEventData(EventSystem.current) { pointerPress = go };
        pressed = null;
        if (Usable(go)) ev.position = Pos(go);
        bool any = Usable(ev.pointerPress) && Run<IPointerUpHandler>(ev.pointerPress, x => x.OnPointerUp(ev));
        var click = Usable(go) ? Handler<IPointerClickHandler>(go) : null;
        if (click != null && click == ev.pointerPress && ev.eligibleForClick)
            any |= Run<IPointerClickHandler>(click, x => x.OnPointerClick(ev));
        return any;
    }

    public static bool Click(GameObject go) => Usable(go) && (Down(go) | Up(go));

    /// <summary>Down on from, begin drag, drag, exit from / enter to, up, drop on to (pointerDrag = from), end drag.</summary>
    public static bool Drag(GameObject from, GameObject to)
    {
        if (!Usable(from)) return false;
        Down(from);
        var ev = pressed;
        ev.pointerDrag = Handler<IDragHandler>(from) ?? Handler<IBeginDragHandler>(from);
        if (ev.pointerDrag != null)
        {
            ev.dragging = true;
            ev.eligibleForClick = false;
            Run<IBeginDragHandler>(ev.pointerDrag, x => x.OnBeginDrag(ev));
            ev.position = Pos(to);
            Run<IDragHandler>(ev.pointerDrag, x => x.OnDrag(ev));
        }
        // The target may only show up once the drag has begun (a drop area).
        if (!Usable(to)) { Up(from); if (ev.pointerDrag != null) Run<IEndDragHandler>(ev.pointerDrag, x => x.OnEndDrag(ev)); return false; }
        var common = from.transform;
        while (common != null && !to.transform.IsChildOf(common)) common = common.parent;
        for (var t = from.transform; t != common; t = t.parent) Run<IPointerExitHandler>(t.gameObject, x => x.OnPointerExit(ev));
        ev.pointerEnter = to;
        for (var t = to.transform; t != common; t = t.parent) Run<IPointerEnterHandler>(t.gameObject, x => x.OnPointerEnter(ev));
        Up(to);
        bool dropped = false;
        if (ev.pointerDrag != null && Object.Alive(ev.pointerDrag))
        {
            dropped = Bubble<IDropHandler>(to, x => x.OnDrop(ev)) != null;
            Run<IEndDragHandler>(ev.pointerDrag, x => x.OnEndDrag(ev));
        }
        return dropped;
    }
}
