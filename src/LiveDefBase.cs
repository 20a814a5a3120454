/*
 * Holds an armour piece's inspector data and caches its PhotonView id in the first Update that
 * finds the cached value still zero.
 */
using UnityEngine;

public class LiveDefBase : Photon.MonoBehaviour
{
    public int photonViewId;

    public string defId;
    public string defName;
    public string defRemark;
    public EquipmentType equipmentType;

    public string iconPath;

    public float defValue;

    public float defChance;

    // Update is called once per frame
    private void Update()
    {
        if (photonViewId == 0)
            photonViewId = photonView.viewID;
    }
}
