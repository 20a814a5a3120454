/*
 * Owns one player's inventory: consumable stacks, up to two weapons, a body armour slot and a head
 * armour slot, plus the timed use of one consumable. Pickups arrive as an AddPropsControl RPC on
 * the owner. That RPC updates the lists and LivePropsUI and, for equipment, network-instantiates
 * the held prefab and sends a buffered SetWeaponParent so every client attaches it to the mount
 * found by InitWeaponHand. StartUse begins a timed use that UseControl advances each frame until
 * UsePropsResults applies the effect and takes one from the stack. Drops spawn pickups through the
 * master client.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 道具管理类
/// </summary>
public class LivePropsManager : Photon.PunBehaviour
{
    public Transform leftHandPosi;
    public Transform rightHandPosi;
    public Transform bodyPosi;
    public Transform headPosi;
    private LivePlayerManager _LivePlayerManager;
    /// <summary>
    /// isUsing, useTime and usingPropId together describe the single prop currently being used.
    /// StartUse sets all three and EndUse clears isUsing.
    /// </summary>
    private bool isUsing;
    private float useTime;
    private string usingPropId;
    /// <summary>
    /// These lists are created only in Start on the owning client, so on other clients they stay
    /// null.
    /// </summary>
    private List<PlayerProp> playerPropList;
    private List<LiveWeaponBase> liveGunList;
    /// <summary>
    /// Number of distinct stacks in playerPropList. It rises when PropCountControl creates a stack
    /// and falls when one reaches zero, and CheckPickUp compares it against six.
    /// </summary>
    private int consumptionCount;
    private int weaponCount;
    public LiveDefBase headDef;
    public LiveDefBase bodyDef;
    private static Dictionary<string, int> eb;

    // Use this for initialization
    void Start()
    {
        // Only the owner builds the lists and registers with LivePropsUI. Mounts are looked up on
        // every client because SetWeaponParent runs everywhere.
        if (photonView.isMine)
        {
            // 初始化参数
            LivePropsUI.Instance.lpm = this;
            playerPropList = new List<PlayerProp>();
            liveGunList = new List<LiveWeaponBase>();
            _LivePlayerManager = GetComponent<LivePlayerManager>();
        }

        // 初始化武器装配点
        InitWeaponHand();
    }

    /// <summary>
    /// 设置自动锁定
    /// </summary>
    public void SetAutoAttack(bool value)
    {
        _LivePlayerManager.SetAutoAttack(value);
    }

    /// <summary>
    /// 初始化装备挂点
    /// </summary>
    void InitWeaponHand()
    {
        // Each LiveWeaponHand child names one mount. If two children share a value, the later one
        // in GetComponentsInChildren order wins.
        LiveWeaponHand[] _hands = transform.GetComponentsInChildren<LiveWeaponHand>();
        for (int i = 0; i < _hands.Length; i++)
        {
            switch (_hands[i].hand)
            {
                case LeftOrRight.LeftHand:
                    leftHandPosi = _hands[i].transform;
                    break;
                case LeftOrRight.RightHand:
                    rightHandPosi = _hands[i].transform;
                    break;
                case LeftOrRight.Head:
                    headPosi = _hands[i].transform;
                    break;
                case LeftOrRight.Body:
                    bodyPosi = _hands[i].transform;
                    break;
                default:
                    break;
            }
        }
    }

    void Update()
    {
        UseControl();
        if (photonView.isMine)
        {
            BuffControl();
        }
    }

    /// <summary>
    /// 设置断线重连
    /// </summary>
    public void OnDisConn()
    {
        // Saves the held weapon id and the whole inventory to LiveStaticValue. ReconnWeapon later
        // compares against that saved weapon id to reselect it.
        LiveStaticValue.SetPlayerCurrentWeapon(_LivePlayerManager.GetCurrWeapon().weaponId);
        LiveStaticValue.SetPlayerProps(playerPropList, liveGunList, bodyDef, headDef);
    }

    [PunRPC]
    private void AddPropsControl(string propid, int count)
    {
        //获取道具信息
        PropProperties pp = LivePropValue.GetInstance().GetPropperties(propid);
        // Runs on the picking player's own client. A consumable merges into its stack and the UI
        // shows the new total. A weapon already carried is levelled up instead of duplicated.
        // Armour sets the slot reference.
        switch (pp.PropType)
        {
            case PropType.consumption:
                PropCountControl(pp, count);
                LivePropsUI.Instance.AddProp(pp.PropId, pp.PropIconPath, pp.PropName, FindPlayerProp(pp.PropId).count);
                break;
            case PropType.remoteWeapon://远程武器
                //如果这个武器在背包里
                if (CheckLevelUpWeapon(propid))
                {
                    //进行武器升级
                    LiveWeaponBase lwb = GetWeapon(propid);
                    lwb.weaponLevel++;
                    // The level is clamped to 1..3, so a fourth pickup of the same weapon leaves
                    // it at 3.
                    lwb.weaponLevel = Mathf.Clamp(lwb.weaponLevel, 1, 3);
                    _LivePlayerManager.SetPlayerView();
                }
                else
                {
                    //否则添加武器
                    GameObject obj = PhotonNetwork.Instantiate(pp.ShowItemPath, transform.position, Quaternion.identity, 0);
                    LiveWeaponBase lwb = obj.GetComponent<LiveWeaponBase>();
                    // Buffered so clients that join later also attach the weapon to the right
                    // mount.
                    photonView.RPC("SetWeaponParent", PhotonTargets.AllBuffered, lwb.photonView.viewID, lwb.equipmentType);
                    lwb.photonView.RPC("SetWeaponActiveRPC", PhotonTargets.All, false);
                    AddWeaponControl(lwb);

                }
                break;
            case PropType.defBody:
                // Replaces the bodyDef reference. LivePickupItem refuses body armour while this
                // slot is filled, so in normal pickups the slot is empty here.
                GameObject objDefBody = PhotonNetwork.Instantiate(pp.ShowItemPath, transform.position, Quaternion.identity, 0);
                bodyDef = objDefBody.GetComponent<LiveDefBase>();
                photonView.RPC("SetWeaponParent", PhotonTargets.AllBuffered, bodyDef.photonView.viewID, bodyDef.equipmentType);
                LivePropsUI.Instance.AddDefBody(bodyDef.defId, bodyDef.iconPath, bodyDef.defName);

                break;
            case PropType.defHead:
                GameObject objDefHead = PhotonNetwork.Instantiate(pp.ShowItemPath, transform.position, Quaternion.identity, 0);
                headDef = objDefHead.GetComponent<LiveDefBase>();
                photonView.RPC("SetWeaponParent", PhotonTargets.AllBuffered, headDef.photonView.viewID, headDef.equipmentType);
                LivePropsUI.Instance.AddDefHead(headDef.defId, headDef.iconPath, headDef.defName);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 重新添加道具
    /// </summary>
    [PunRPC]
    public void ReAddPropsControl(List<ReConnProp> propList)
    {
        // Each saved entry carries its PhotonView id from before the disconnect. Equipment is
        // reattached by coroutines that wait for those views to appear on this client.
        foreach (var item in propList)
        {
            PropProperties pp = LivePropValue.GetInstance().GetPropperties(item.propId);
            switch (pp.PropType)
            {
                case PropType.consumption:
                    PropCountControl(pp, item.count);
                    LivePropsUI.Instance.AddProp(pp.PropId, pp.PropIconPath, pp.PropName, FindPlayerProp(pp.PropId).count);
                    break;
                case PropType.remoteWeapon:
                    StartCoroutine(ReconnWeapon(item));
                    break;
                case PropType.defBody:
                    StartCoroutine(ReconnDefBody(item));
                    break;
                case PropType.defHead:
                    StartCoroutine(ReconnDefHead(item));
                    break;
                default:
                    break;
            }
        }
    }

    IEnumerator ReconnWeapon(ReConnProp item)
    {
        LiveWeaponBase weaponBase = null;
        PhotonView view = null;
        // Polls once per frame until the saved view id resolves; while it does not, the coroutine
        // keeps waiting.
        while (view == null)
        {
            view = PhotonView.Find(item.photonViewid);
            yield return new WaitForEndOfFrame();
        }
        weaponBase = view.GetComponent<LiveWeaponBase>();
        // For weapons, ReConnProp's count holds the level and otherValue holds the remaining
        // bullets.
        weaponBase.weaponLevel = item.count;
        weaponBase.bullteCountCurr = item.otherValue;
        photonView.RPC("SetWeaponParent", PhotonTargets.AllBuffered, weaponBase.photonView.viewID, weaponBase.equipmentType);
        weaponBase.photonView.RPC("SetWeaponActiveRPC", PhotonTargets.All, false);
        AddWeaponControl(weaponBase);
        // Reselects the weapon that was held when OnDisConn saved the state.
        if (weaponBase.weaponId == LiveStaticValue.GetPlayerCurrentWeapon())
        {
            _LivePlayerManager.SetCurrWeapon(weaponBase);
        }
    }
    IEnumerator ReconnDefBody(ReConnProp item)
    {
        PhotonView view = null;
        while (view == null)
        {
            view = PhotonView.Find(item.photonViewid);
            yield return new WaitForEndOfFrame();
        }
        bodyDef = view.GetComponent<LiveDefBase>();
        photonView.RPC("SetWeaponParent", PhotonTargets.AllBuffered, bodyDef.photonView.viewID, bodyDef.equipmentType);
        LivePropsUI.Instance.AddDefBody(bodyDef.defId, bodyDef.iconPath, bodyDef.defName);
    }
    IEnumerator ReconnDefHead(ReConnProp item)
    {
        PhotonView view = null;
        while (view == null)
        {
            view = PhotonView.Find(item.photonViewid);
            yield return new WaitForEndOfFrame();
        }
        headDef = view.GetComponent<LiveDefBase>();
        photonView.RPC("SetWeaponParent", PhotonTargets.AllBuffered, headDef.photonView.viewID, headDef.equipmentType);
        LivePropsUI.Instance.AddDefHead(headDef.defId, headDef.iconPath, headDef.defName);
    }

    /// <summary>
    /// 添加武器操作
    /// </summary>
    void AddWeaponControl(LiveWeaponBase liveWeaponBase)
    {
        liveGunList.Add(liveWeaponBase);
        // The UI slot is keyed by weaponId, matching how GetWeapon looks weapons up.
        LivePropsUI.Instance.AddWeapon(liveWeaponBase.weaponId, liveWeaponBase.iconPath, liveWeaponBase.weaponName);
    }
    /// <summary>
    /// 升级武器操作
    /// </summary>
    [PunRPC]
    void UpLevelWeaponControl(LiveWeaponBase liveWeaponBase)
    {
        LiveWeaponBase lwb = GetWeapon(liveWeaponBase.weaponId);
        // Adds the other weapon's level, so level 2 plus level 2 gives 4, clamped to 3.
        lwb.weaponLevel += liveWeaponBase.weaponLevel;
        lwb.weaponLevel = Mathf.Clamp(lwb.weaponLevel, 1, 3);
        _LivePlayerManager.SetPlayerView();
    }

    /// <summary>
    /// 设置装备父物体
    /// </summary>
    [PunRPC]
    public void SetWeaponParent(int viewId, EquipmentType equipmentType)
    {
        PhotonView weaponView = PhotonView.Find(viewId);
        // Returns without doing anything when the view does not exist on this client.
        if (weaponView == null)
        {
            return;
        }
        Transform weapon = PhotonView.Find(viewId).transform;

        switch (equipmentType)
        {
            case EquipmentType.Sword:
                // Swords and throwables go to the right hand, guns to the left hand, and armour to
                // the body or head mount. The object is then snapped to the mount's origin with
                // zero local rotation.
                weapon.parent = rightHandPosi;
                break;
            case EquipmentType.Gun:
                weapon.parent = leftHandPosi;
                break;
            case EquipmentType.Throwing:
                weapon.parent = rightHandPosi;
                break;
            case EquipmentType.DefBody:
                weapon.parent = bodyPosi;
                break;
            case EquipmentType.DefHead:
                weapon.parent = headPosi;
                break;
            default:
                break;
        }
        weapon.localPosition = Vector3.zero;
        weapon.transform.localEulerAngles = Vector3.zero;
    }


    /// <summary>
    /// 开始使用
    /// </summary>
    public bool StartUse(string usingPropId)
    {
        bool isStart = false;
        if (!isUsing)
        {
            // A prop can only start if a stack for it exists. A presence test is enough because
            // stacks that reach zero are removed.
            bool geted = CheckPorpIsExists(usingPropId);
            if (!geted)
            {
                var prop = GetPropDetail(usingPropId);
                LiveErrorMessageUI.GetInstance().ShowErrorMessage(prop.PropName + " 数量不足！请先寻找 " + prop.PropName);
                return isStart;
            }
            //装弹时检查有没有远程武器在手上
            if (usingPropId == "0003")
            {
                // Reloading (0003) is refused here while a sword is held. Other non-gun weapons
                // pass this check, and ReloadBullte later returns false for them.
                if (_LivePlayerManager.GetCurrWeapon().equipmentType == EquipmentType.Sword)
                {
                    LiveErrorMessageUI.GetInstance().ShowErrorMessage("近战武器可不能上子弹哦！");
                    return isStart;
                }
            }
            isStart = true;
            this.usingPropId = usingPropId;
            isUsing = true;
            // Progress restarts from zero. A second StartUse while isUsing is true returns false
            // and leaves the current use untouched.
            useTime = 0;
            LivePropsUI.Instance.UseSliderActive(true);
        }

        return isStart;
    }


    /// <summary>
    /// 吃buff状态显示
    /// </summary>
    void BuffControl()
    {
        // Timer values are divided by 10 for the sliders, so a value of 5 shows as 0.5.
        LivePropsUI.Instance.ShowLightBuff(_LivePlayerManager.GetLineTime() / 10f);
        LivePropsUI.Instance.ShowDefSlider(_LivePlayerManager.GetDefTime() / 10f);
    }

    /// <summary>
    /// 使用控制
    /// </summary>
    void UseControl()
    {
        if (isUsing)
            {
                PropProperties pp = LivePropValue.GetInstance().GetPropperties(usingPropId);

                // Progress is elapsed time over PropUseTime; for example, 0.5 s into a 2 s use
                // gives 0.25. Props usable on the move just accumulate time. Others need an idle
                // animator on every frame, and the first frame without one cancels the use with a
                // message.
                if (pp.PropCanMoveUse)//如果可以移动使用
                {
                    useTime += Time.deltaTime;
                    float value = useTime / pp.PropUseTime;
                    if (value >= 1)
                    {
                        // EndUse runs before UsePropsResults, so isUsing is already false when the
                        // effect is applied and the stack shrinks. The slider is then fed a value
                        // of at least 1.
                        EndUse();
                        UsePropsResults(usingPropId);
                    }
                    LivePropsUI.Instance.ShowUseSlider(value);
                }
                else
                {
                    if (CanUseProp())
                    {
                        useTime += Time.deltaTime;
                        float value = useTime / pp.PropUseTime;
                        if (value >= 1)
                        {
                            EndUse();
                            UsePropsResults(usingPropId);
                        }
                        LivePropsUI.Instance.ShowUseSlider(value);
                    }
                    else
                    {
                        LiveErrorMessageUI.GetInstance().ShowErrorMessage("本道具需要保持站立状态使用。");
                        EndUse();
                    }
                }
            }
    }

    /// <summary>
    /// 结束使用
    /// </summary>
    public void EndUse()
    {
        isUsing = false;
        LivePropsUI.Instance.UseSliderActive(false);
    }

    /// <summary>
    /// 使用道具时操作
    /// </summary>
    public void UsePropsResults(string propId)
    {
        // Applies the effect, then removes one from the stack and refreshes the UI. The early
        // returns (failed reload, throwable already in hand) skip both, so nothing is spent.
        PropProperties pp = LivePropValue.GetInstance().GetPropperties(propId);
        switch (propId)
        {
            case "0001":
                _LivePlayerManager.EatHealth(1);
                break;
            case "0002":
                _LivePlayerManager.EatStrength(1);
                break;
            case "0003":
                bool Reload = _LivePlayerManager.GetCurrWeapon().ReloadBullte();
                if (!Reload)
                {
                    LiveErrorMessageUI.GetInstance().ShowErrorMessage("上弹失败");
                    return;
                }
                break;
            case "0004":
                _LivePlayerManager.SetLineTime(25);
                break;
            case "0005":
                _LivePlayerManager.SetDefTime(15, 0.5f);
                break;
            case "0009":
                PhotonNetwork.Instantiate(pp.ShowItemPath, transform.position, transform.rotation, 0);
                break;
            case "0006":
                GameObject objDummy = PhotonNetwork.Instantiate(pp.ShowItemPath, transform.position, transform.rotation, 0);
                objDummy.GetComponent<LiveDummy>().SetBodySkin();
                break;
            case "0007":
                // A throwable is instantiated, made to follow the right hand and the player,
                // parented on every client and made the current weapon. If a throwable is already
                // held, nothing is created or spent.
                if (_LivePlayerManager.GetCurrWeapon().equipmentType != EquipmentType.Throwing)
                {
                    GameObject objGrenade = PhotonNetwork.Instantiate(pp.ShowItemPath, transform.position, Quaternion.identity, 0);
                    LiveWeaponThrows liveWeaponThrows = objGrenade.GetComponent<LiveWeaponThrows>();
                    LiveWeaponBase liveWeaponBase = objGrenade.GetComponent<LiveWeaponBase>();
                    liveWeaponThrows.SetFollow(rightHandPosi, transform);
                    
                    photonView.RPC("SetWeaponParent", PhotonTargets.AllBuffered, liveWeaponBase.photonView.viewID, liveWeaponBase.equipmentType);
                    _LivePlayerManager.SetCurrWeapon(liveWeaponBase);
                }
                else
                {
                    LiveErrorMessageUI.GetInstance().ShowErrorMessage("当前手里正拿着投掷武器。");
                    return;
                }
                break;
            case "0008":
                if (_LivePlayerManager.GetCurrWeapon().equipmentType != EquipmentType.Throwing)
                {
                    GameObject objSmokeGrenade = PhotonNetwork.Instantiate(pp.ShowItemPath, transform.position, Quaternion.identity, 0);
                    LiveWeaponThrows liveWeaponThrows = objSmokeGrenade.GetComponent<LiveWeaponThrows>();
                    LiveWeaponBase liveWeaponBase = objSmokeGrenade.GetComponent<LiveWeaponBase>();
                    liveWeaponThrows.SetFollow(rightHandPosi, transform);
                    
                    photonView.RPC("SetWeaponParent", PhotonTargets.AllBuffered, liveWeaponBase.photonView.viewID, liveWeaponBase.equipmentType);
                    _LivePlayerManager.SetCurrWeapon(liveWeaponBase);
                }
                else
                {
                    LiveErrorMessageUI.GetInstance().ShowErrorMessage("当前手里正拿着投掷武器。");
                    return;
                }
                break;
            default:
                break;
        }

        PropCountControl(pp, -1);
        //查找当前数量
        int count = 0;
        // The stack may have been removed on reaching zero, so in that case the UI is given 0.
        PlayerProp playerProp = FindPlayerProp(pp.PropId);
        if (playerProp != null)
        {
            count = playerProp.count;
        }

        LivePropsUI.Instance.SubtractProp(pp.PropId, pp.PropIconPath, pp.PropName, count);
    }

    /// <summary>
    /// 丢弃道具
    /// </summary>
    [PunRPC]
    public void DropProps(string dropName, Vector3 posi)
    {
        // Runs on the master client and creates a room-owned scene object, rotated 90 degrees
        // about Z.
        PhotonNetwork.InstantiateSceneObject(dropName, new Vector3(posi.x, posi.y, posi.z), Quaternion.Euler(new Vector3(0, 0, 90)), 0, null);
    }

    /// <summary>
    /// 丢弃道具操作
    /// </summary>
    public void DropPropsControl(string propId)
    {
        if (isUsing)
        {
            LiveErrorMessageUI.GetInstance().ShowErrorMessage("使用物品时不能丢弃物品");
            return;
        }

        PropProperties pp = LivePropValue.GetInstance().GetPropperties(propId);
        // The drop point is 1.5 to 3 units in front of the player.
        photonView.RPC("DropProps", PhotonTargets.MasterClient, pp.PickUpPath, transform.position + transform.forward * Random.Range(1.5f, 3));

        PropCountControl(pp, -1);
        //查找当前数量
        int allCount = 0;
        PlayerProp playerProp = FindPlayerProp(pp.PropId);
        if (playerProp != null)
        {
            allCount = playerProp.count;
        }

        LivePropsUI.Instance.SubtractProp(pp.PropId, pp.PropIconPath, pp.PropName, allCount);
    }

    /// <summary>
    /// 使用武器操作
    /// </summary>
    public void UseWeaponControl(string weaponId)
    {
        LiveWeaponBase liveWeaponBase = GetWeapon(weaponId);
        _LivePlayerManager.SetCurrWeapon(liveWeaponBase);
        LivePropsUI.Instance.ShowChooseWeaponImage(_LivePlayerManager.GetCurrWeapon().iconPath);
    }

    /// <summary>
    /// 丢弃指定武器
    /// </summary>
    public void DropWeaponControl(string weaponId)
    {
        PropProperties pp = LivePropValue.GetInstance().GetPropperties(weaponId);
        switch (pp.PropType)
        {
            case PropType.consumption:
                break;
            case PropType.remoteWeapon:
                LiveWeaponBase lwb = GetWeapon(weaponId);
                // A weapon drops one pickup per level, so a level 3 weapon drops three. This
                // matches each extra pickup having raised the level by one.
                for (int i = 0; i < lwb.weaponLevel; i++)
                {
                    photonView.RPC("DropProps", PhotonTargets.MasterClient, pp.PickUpPath, transform.position + transform.forward * Random.Range(1.5f, 3));
                }
                // DropWeapon is broadcast and the player lets go of the weapon before its list
                // entry goes and the object is network-destroyed. The UI then shows whichever
                // weapon DropCurrWeapon left current.
                lwb.photonView.RPC("DropWeapon", PhotonTargets.AllBuffered, transform.position, transform.forward, lwb.weaponLevel, lwb.bullteCountCurr);
                _LivePlayerManager.DropCurrWeapon(lwb);
                liveGunList.Remove(lwb);
                PhotonNetwork.Destroy(lwb.gameObject);
                LivePropsUI.Instance.SubtractWeapon(weaponId, "Sprite/kong", string.Empty);
                LivePropsUI.Instance.ShowChooseWeaponImage(_LivePlayerManager.GetCurrWeapon().iconPath);
                break;
            case PropType.meleeWeapon:
                break;
            case PropType.defBody:
                photonView.RPC("DropProps", PhotonTargets.MasterClient, pp.PickUpPath, transform.position + transform.forward * Random.Range(1.5f, 3));
                PhotonNetwork.Destroy(bodyDef.gameObject);
                LivePropsUI.Instance.SubtractefBody(weaponId, "Sprite/kong", string.Empty);
                // Clearing the slot lets LivePickupItem accept new body armour.
                bodyDef = null;
                break;
            case PropType.defHead:
                photonView.RPC("DropProps", PhotonTargets.MasterClient, pp.PickUpPath, transform.position + transform.forward * Random.Range(1.5f, 3));
                PhotonNetwork.Destroy(headDef.gameObject);
                LivePropsUI.Instance.SubtractefHead(weaponId, "Sprite/kong", string.Empty);
                headDef = null;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 丢弃所有道具
    /// </summary>
    public void DropAllPropControl()
    {
        if (isUsing)
        {
            // Ending the use matters: DropPropsControl refuses to drop while isUsing is true,
            // which would keep the loops below from emptying the stacks.
            EndUse();
            Debug.Log("停止使用");
        }
        // Each DropWeaponControl call removes the first entry, so the loop ends when the list is
        // empty. Armour goes through the same method using its defId.
        while (liveGunList.Count > 0)
        {
            DropWeaponControl(liveGunList[0].weaponId);
        }
        if (bodyDef != null) DropWeaponControl(bodyDef.defId);
        if (headDef != null) DropWeaponControl(headDef.defId);
        while (playerPropList.Count > 0)
        {
            // Drops one item per call. When the last one goes, the stack is removed and the outer
            // loop moves to the next stack.
            for (int i = playerPropList[0].count; i > 0; i--)
            {
                DropPropsControl(playerPropList[0].propId);
            }
        }
    }

    LiveWeaponBase GetWeapon(string weaponId)
    {
        return liveGunList.Find(check => weaponId == check.weaponId);
    }
    public bool CheckPickUp(string propId)
    {
        bool isCan = false;
        bool isGeted = CheckPorpIsExists(propId);
        // A new kind is accepted only while fewer than six stacks exist. With six stacks, a kind
        // already held is still accepted but a seventh kind is not.
        if (consumptionCount < 6 || isGeted)
        {
            isCan = true;
        }

        return isCan;
    }

    public bool CheckPorpIsExists(string propId)
    {
        return playerPropList.Exists(pp => pp.propId == propId);
    }

    public bool CheckPickUpWeapon(string weaponId)
    {
        bool isCan = false;
        // At most two weapons. With two, a pickup is accepted only if it matches one already
        // carried, which then becomes a level-up.
        if (liveGunList.Count < 2 || GetWeapon(weaponId) != null)
        {
            isCan = true;
        }

        return isCan;
    }
    public bool CheckLevelUpWeapon(string weaponId)
    {
        bool isCan = false;
        if (GetWeapon(weaponId) != null)
        {
            isCan = true;
        }

        return isCan;
    }

    PlayerProp FindPlayerProp(string propId)
    {
        return playerPropList.Find(check => propId == check.propId);
    }

    LiveWeaponBase FindLiveWeaponBase(string weaponId)
    {
        return liveGunList.Find(check => weaponId == check.weaponId);
    }

    private void PropCountControl(PropProperties pp, int count)
    {
        PlayerProp prop = FindPlayerProp(pp.PropId);
        // Adds the delta to an existing stack and removes the stack when it reaches exactly zero.
        // An id with no stack starts a new one with the delta as its count.
        if (prop != null)
        {
            prop.count += count;
            if (prop.count == 0)
            {
                consumptionCount--;
                playerPropList.Remove(prop);
            }
        }
        else
        {
            prop = new PlayerProp(pp.PropId, count);
            playerPropList.Add(prop);
            consumptionCount++;
        }
    }

    internal PropProperties GetPropDetail(string propId)
    {
        return LivePropValue.GetInstance().GetPropperties(propId);
    }

    internal LiveWeaponBase GetWeaponDetail(string weaponId)
    {
        return FindLiveWeaponBase(weaponId);
    }

    public int GetBullteCount()
    {
        int count = 0;
        if (_LivePlayerManager.GetCurrWeapon() != null)
        {
            count = _LivePlayerManager.GetCurrWeapon().bullteCountCurr;
        }
        return count;
    }

    public string GetBullteCount(string weaponId)
    {
        string count = "0/0";
        LiveWeaponBase liveWeaponBase = GetWeapon(weaponId);
        if (liveWeaponBase != null)
        {
            // Formatted as current/max, for example "12/30", or "0/0" when the weapon is not
            // carried.
            count = liveWeaponBase.bullteCountCurr + "/" + liveWeaponBase.bullteCountMax;
        }
        return count;
    }

    public int GetBullteCountMax()
    {
        int count = 0;
        if (_LivePlayerManager.GetCurrWeapon() != null)
        {
            count = _LivePlayerManager.GetCurrWeapon().bullteCountMax;
        }
        return count;
    }

    public bool CanUseProp()
    {
        // Props that cannot be used on the move depend on this idle check every frame in
        // UseControl.
        return _LivePlayerManager.GetAnimatorIsIdle();
    }
}
