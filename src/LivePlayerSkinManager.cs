/*
 * On the owning client, looks up the selected skin and broadcasts its texture and mesh names as a
 * buffered RPC, so players who join later also receive it. Each client loads both and applies them
 * to ModelRoot/Model.
 */
using UnityEngine;

public class LivePlayerSkinManager : Photon.PunBehaviour
{
    // Use this for initialization
    void Start () {
		if (photonView.isMine)
        {
            string skinNo = ServiceDataManager.playerData.currSkinNo;

            SkinData data = ServiceDataManager.FindSkinDataByNO(skinNo);
            photonView.RPC("SetPlayerSkinShow", PhotonTargets.AllBuffered, data.SkinTexture, data.SkinBone);
        }
	}

    #region  RPC皮肤服装设置
    [PunRPC]
    void SetPlayerSkinShow(string textureName, string meshName)
    {
        Texture2D texture = PlayerSkinManager.LoadTexutre(textureName);
        Mesh mesh = PlayerSkinManager.LoadMesh(meshName);

        PlayerSkinManager.SetPlayerSkin(transform.Find("ModelRoot/Model").GetComponent<SkinnedMeshRenderer>(), texture, mesh);

    }


    #endregion
}
