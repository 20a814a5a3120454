// Stand-in for Easy Touch Controls (ETCJoystick, ETCAxis, ETCButton): on-screen controls registered by GameObject name.
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ETCAxis
{
    public string axisName;
    public Transform directTransform;
    public float speed;
    public float gravity; // fall speed (along Physics.gravity) of a moved directTransform's CharacterController
    public float deadValue;
    [NonSerialized] internal float raw;

    public float axisValue
    {
        get { return Mathf.Abs(raw) < deadValue ? 0 : raw; }
    }
}

// A stick whose axisX and axisY both have a directTransform moves it; one with only axisX.directTransform aims it.
public class ETCJoystick : MonoBehaviour
{
    public ETCAxis axisX = new ETCAxis { axisName = "Horizontal" };
    public ETCAxis axisY = new ETCAxis { axisName = "Vertical" };
    public Transform cameraLookAt;
    public Vector3 followOffset;
    public float tmSpeed = 7;
    public bool visible = true;
    public UnityEvent onTouchStart = new UnityEvent();
    public UnityEvent onTouchUp = new UnityEvent();
    [NonSerialized] internal bool touched;

    void OnEnable()
    {
        ETCInput.Register(this, true);
    }

    void OnDestroy()
    {
        ETCInput.Register(this, false);
    }

    internal bool Turn()
    {
        float x = axisX.axisValue, y = axisY.axisValue;
        if (!touched || x == 0 && y == 0)
        {
            return false;
        }
        var t = axisX.directTransform;
        t.rotation = Quaternion.Lerp(t.rotation, Quaternion.LookRotation(new Vector3(x, 0, y)), Mathf.Clamp01(tmSpeed * Time.deltaTime));
        return true;
    }

    internal void Move(bool aimed)
    {
        var t = axisX.directTransform;
        float dt = Time.deltaTime;
        var move = touched ? new Vector3(axisX.axisValue * axisX.speed, 0, axisY.axisValue * axisY.speed) * dt : Vector3.zero;
        if (!aimed && (move.x != 0 || move.z != 0))
        {
            t.rotation = Quaternion.LookRotation(move);
        }
        var cc = t.GetComponent<CharacterController>();
        if (cc)
        {
            cc.Move(move + Physics.gravity.normalized * axisX.gravity * dt);
        }
        else
        {
            t.position = t.position + move;
        }
    }

    internal void Follow()
    {
        var cam = Camera.main;
        if (cameraLookAt && cam)
        {
            cam.transform.position = cameraLookAt.position + followOffset;
            cam.transform.LookAt(cameraLookAt.position);
        }
    }
}

public class ETCButton : MonoBehaviour
{
    public bool visible = true;
    [NonSerialized] internal bool held, down, up;
    [NonSerialized] internal int pending; // queued edges; they alternate, starting with !held

    void OnEnable()
    {
        ETCInput.Register(this, true);
    }

    void OnDestroy()
    {
        ETCInput.Register(this, false);
    }

    internal bool Queue(bool press)
    {
        if ((pending % 2 == 1 ? !held : held) == press)
        {
            return false;
        }
        pending++;
        return true;
    }

    internal void Next()
    {
        down = up = false;
        if (pending > 0)
        {
            pending--;
            held = !held;
            down = held;
            up = !held;
        }
    }
}
