// Stand-in for the mini-map plug-in (bl_MiniMap): holds the target the game gives it.
using UnityEngine;

public class bl_MiniMap : MonoBehaviour
{
    public GameObject m_Target;
}
