/*
 * Loads textures and meshes from the Resources folders PlayerModel/Texture and PlayerModel/Mesh
 * and puts them on a SkinnedMeshRenderer.
 */
using UnityEngine;

public class PlayerSkinManager
{

    /// <summary>
    /// 改变模型的贴图和网格
    /// </summary>
    /// <param name="renderer">改变模型的渲染组件</param>
    /// <param name="texture">要改变的贴图</param>
    /// <param name="mesh">要改变的模型</param>
    public static void SetPlayerSkin(SkinnedMeshRenderer renderer, Texture2D texture, Mesh mesh)
    {

        // Reading material gives this renderer its own material copy, so the texture change does
        // not reach other renderers sharing the original.
        renderer.material.SetTexture("_MainTex", texture);
        renderer.sharedMesh = mesh;
    }
    /// <summary>
    /// 贴图的加载
    /// </summary>
    public static Texture2D LoadTexutre(string textureName)
    {
        return Resources.Load("PlayerModel/Texture/" + textureName) as Texture2D;
    }
    /// <summary>
    /// 模型的加载
    /// </summary>
    public static Mesh LoadMesh(string meshName)
    {
        GameObject go = Resources.Load("PlayerModel/Mesh/" + meshName) as GameObject;

        // The prefab must exist and hold a SkinnedMeshRenderer on itself or on a child; the first
        // one found supplies the mesh.
        return go.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh;
    }
}
