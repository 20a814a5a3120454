/*
 * Pressing T logs whether transform p lies inside the polygon formed by the p_array transforms,
 * using an even-odd ray test on the x and z coordinates.
 */
using UnityEngine;

public class TestPolygon : MonoBehaviour
{

    public Transform p;
    public Transform[] p_array;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("t"))
        {
            Test();
        }
    }

    void Test()
    {
        // Height is dropped: the test works on the ground plane, with world z used as the 2D y.
        Vector2 vec = new Vector2(p.position.x, p.position.z);
        Vector2[] p_arraym = new Vector2[p_array.Length];
        for (int i = 0; i < p_arraym.Length; i++)
        {
            p_arraym[i] = new Vector2(p_array[i].position.x, p_array[i].position.z);
        }
        Debug.Log(IsPointInPolygon(vec, p_arraym));
    }
    /**
     * 射线交点奇偶规则(​射线与多边形任一边界相交的次数为奇数时)
     * 
     * */
    public bool IsPointInPolygon(Vector2 point, Vector2[] polygon)
    {
        int nCount = polygon.Length;
        int iCount = 0;
        bool iFlag = false;
        float pointX = point.x;
        float pointY = point.y;
        float nPointX1, nPointY1, nPointX2, nPointY2;
        Vector2 vector;
        // Starting from the last vertex pairs it with the first, which closes the polygon.
        vector = polygon[nCount - 1];
        nPointX2 = vector.x;
        nPointY2 = vector.y;
        while (iCount < nCount)
        {
            nPointX1 = nPointX2;
            nPointY1 = nPointY2;
            vector = polygon[iCount++];
            nPointX2 = vector.x;
            nPointY2 = vector.y;
            // The flag flips when an edge straddles the point's y and its crossing lies to the
            // right of the point. For the square (0,0),(2,0),(2,2),(0,2) and the point (3,1), the
            // crossings at x = 2 and x = 0 both lie left of 3, so the result is false.
            iFlag ^= ((nPointY2 > pointY) != (nPointY1 > pointY)) && (pointX - nPointX2) < (pointY - nPointY2) * (nPointX1 - nPointX2) / (nPointY1 - nPointY2);
        }
        return iFlag;
    }
}
