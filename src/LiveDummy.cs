/*
 * Decoy created by the prop system. The owner broadcasts its own current skin as a buffered RPC,
 * so every client, including later joiners, dresses the model the same way. The instance removes
 * itself over the network 15 seconds after SetBodySkin.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 假人
/// </summary>
public class LiveDummy : Photon.MonoBehaviour
{
    public void SetBodySkin()
    {
        if (photonView.isMine)
        {
            string currSkinNo = ServiceDataManager.playerData.currSkinNo;
            SkinData skinData = ServiceDataManager.FindSkinDataByNO(currSkinNo);
            photonView.RPC(
                "SetPlayerSkinShow", 
                PhotonTargets.AllBuffered, 
                new object[] {skinData.SkinTexture, skinData.SkinBone});
        }
        StartCoroutine(DeleyDestroy());
    }

    [PunRPC]
    private void SetPlayerSkinShow(string textureName, string meshName)
    {
        Texture2D skinTexure = PlayerSkinManager.LoadTexutre(textureName);
        Mesh skinMesh = PlayerSkinManager.LoadMesh(meshName);
        // Expects a child named "Model" that carries a SkinnedMeshRenderer.
        PlayerSkinManager.SetPlayerSkin(transform.Find("Model").GetComponent<SkinnedMeshRenderer>(), skinTexure, skinMesh);
    }

    private IEnumerator DeleyDestroy()
    {
        yield return new WaitForSeconds(15);
        PhotonNetwork.Destroy(gameObject);
    }
}
