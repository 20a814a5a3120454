// Stand-in for Easy Touch Controls (ETCInput): registry of the on-screen controls, axis/button reads, host-side touches.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ETCInput
{
    static readonly List<ETCJoystick> joysticks = new List<ETCJoystick>();
    static readonly List<ETCButton> buttons = new List<ETCButton>();

    static ETCInput()
    {
        Engine.BeforeUpdate += Tick;
        Engine.AfterLateUpdate += () =>
        {
            foreach (var j in Live(joysticks))
            {
                j.Follow();
            }
        };
        Engine.Resetting += () =>
        {
            joysticks.Clear();
            buttons.Clear();
        };
    }

    static void Register<T>(List<T> list, T c, bool add) where T : Component
    {
        list.Remove(c);
        if (add)
        {
            list.Add(c);
        }
    }

    internal static void Register(ETCJoystick j, bool add)
    {
        Register(joysticks, j, add);
    }

    internal static void Register(ETCButton b, bool add)
    {
        Register(buttons, b, add);
    }

    static T Find<T>(List<T> list, string name) where T : Behaviour
    {
        return list.FirstOrDefault(c => c != null && c.name == name);
    }

    static List<T> Live<T>(List<T> list) where T : Behaviour
    {
        return list.Where(c => c != null && c.isActiveAndEnabled).ToList();
    }

    // Each frame before Update: button edges advance, aiming sticks turn their transform, moving sticks move theirs
    // (facing the movement unless an aiming stick turned it this frame).
    static void Tick()
    {
        foreach (var b in buttons.ToList())
        {
            if (b != null)
            {
                b.Next();
            }
        }
        var live = Live(joysticks);
        var aimed = new HashSet<Transform>();
        foreach (var j in live)
        {
            if (!j.axisY.directTransform && j.axisX.directTransform && j.Turn())
            {
                aimed.Add(j.axisX.directTransform);
            }
        }
        foreach (var j in live)
        {
            if (j.axisY.directTransform && j.axisX.directTransform)
            {
                j.Move(aimed.Contains(j.axisX.directTransform));
            }
        }
    }

    public static ETCJoystick GetControlJoystick(string name)
    {
        return Find(joysticks, name);
    }

    public static float GetAxis(string axisName)
    {
        foreach (var j in Live(joysticks))
        {
            foreach (var a in new[] { j.axisX, j.axisY })
            {
                if (a.axisName == axisName && a.axisValue != 0)
                {
                    return a.axisValue;
                }
            }
        }
        return 0;
    }

    public static bool GetButtonDown(string name)
    {
        var b = Find(buttons, name);
        return b != null && b.down;
    }

    public static bool GetButtonUp(string name)
    {
        var b = Find(buttons, name);
        return b != null && b.up;
    }

    // Host side. Touch: the stick is held at (x, y) until Release; the first touch invokes onTouchStart.
    public static bool Touch(string joystick, float x, float y)
    {
        var j = GetControlJoystick(joystick);
        if (j == null || !j.visible || !j.isActiveAndEnabled)
        {
            return false;
        }
        j.axisX.raw = Mathf.Clamp(x, -1, 1);
        j.axisY.raw = Mathf.Clamp(y, -1, 1);
        if (!j.touched)
        {
            j.touched = true;
            j.onTouchStart.Invoke();
        }
        return true;
    }

    public static bool Release(string joystick)
    {
        var j = GetControlJoystick(joystick);
        if (j == null || !j.touched)
        {
            return false;
        }
        j.touched = false;
        j.axisX.raw = j.axisY.raw = 0;
        j.onTouchUp.Invoke();
        return true;
    }

    // Press/Unpress queue an edge; edges are applied one per frame, each readable during exactly that frame.
    public static bool Press(string button)
    {
        var b = Find(buttons, button);
        return b != null && b.visible && b.isActiveAndEnabled && b.Queue(true);
    }

    public static bool Unpress(string button)
    {
        var b = Find(buttons, button);
        return b != null && b.Queue(false);
    }
}
