// Stand-in for the gizmo-circle helper (HeGizmosCircle): a circle of a radius around its transform.
using UnityEngine;

public class HeGizmosCircle : MonoBehaviour
{
    public float radius;
}
