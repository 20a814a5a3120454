// Stand-in for the mini-map plug-in (bl_MiniMap): follows its target's position.
using UnityEngine;

public class bl_MiniMap : MonoBehaviour
{
    public GameObject m_Target;
    public Vector3 TargetPosition;

    void LateUpdate()
    {
        if (m_Target)
        {
            TargetPosition = m_Target.transform.position;
        }
    }
}
