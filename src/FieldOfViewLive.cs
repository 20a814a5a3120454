/*
 * Builds a fan mesh of what the object can see each frame. Rays are cast across the angle from
 * InitProp, and each is shortened where it hits the Obstacle layer.
 */
using UnityEngine;

/// <summary>
/// 视野扇形：每帧按视野半径和角度发射射线，遇到障碍物（Obstacle 层）截断，生成扇形网格。
/// </summary>
public class FieldOfViewLive : MonoBehaviour
{
    public MeshFilter viewMeshFilter;

    private float viewRadius;
    private float viewAngle;
    private Mesh viewMesh;

    // 每隔几度一条射线
    private const float degreesPerRay = 2f;

    /// <summary>
    /// 设置视野半径和角度（度）。
    /// </summary>
    public void InitProp(float radius, float angle)
    {
        viewRadius = radius;
        viewAngle = angle;
    }

    void LateUpdate()
    {
        if (viewMeshFilter == null)
        {
            return;
        }
        if (viewMesh == null)
        {
            viewMesh = new Mesh();
            viewMesh.name = "View Mesh";
            viewMeshFilter.mesh = viewMesh;
        }

        // 网格画在 viewMeshFilter 物体的本地坐标里，射线也从它的位置发出
        Transform view = viewMeshFilter.transform;
        int obstacleMask = LayerMask.GetMask("Obstacle");
        // With a 90 degree angle this gives 46 rays; the floor of 2 keeps one triangle and a
        // nonzero divisor below.
        int rayCount = Mathf.Max(2, Mathf.RoundToInt(viewAngle / degreesPerRay) + 1);
        Vector3[] vertices = new Vector3[rayCount + 1];
        // One triangle between each pair of neighbouring rays, all sharing the centre vertex 0.
        int[] triangles = new int[(rayCount - 1) * 3];
        vertices[0] = Vector3.zero;

        for (int i = 0; i < rayCount; i++)
        {
            // Spreads rays evenly from -angle/2 to +angle/2 inclusive: for 90 degrees, i=0 gives
            // -45 and the last ray gives 45.
            float angle = -viewAngle / 2 + viewAngle * i / (rayCount - 1);
            Vector3 dir = Quaternion.AngleAxis(angle, Vector3.up) * transform.forward;
            Vector3 end = view.position + dir * viewRadius;
            RaycastHit hit;
            if (Physics.Raycast(view.position, dir, out hit, viewRadius, obstacleMask))
            {
                end = hit.point;
            }
            // Converted to local space because the mesh is drawn relative to the view transform.
            vertices[i + 1] = view.InverseTransformPoint(end);

            if (i > 0)
            {
                triangles[(i - 1) * 3] = 0;
                triangles[(i - 1) * 3 + 1] = i;
                triangles[(i - 1) * 3 + 2] = i + 1;
            }
        }

        // Cleared first so the new triangles are never checked against the previous vertex array.
        viewMesh.Clear();
        viewMesh.vertices = vertices;
        viewMesh.triangles = triangles;
        viewMesh.RecalculateNormals();
    }
}
