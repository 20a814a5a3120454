/*
 * Inventory HUD that owns all item slot views and links them to LivePropsManager: tool bar and
 * package tools (six each), weapon bar and package weapons (two each), plus one head and one body
 * armor slot. LivePropsManager-side calls to Add and Subtract methods fill or clear slots, writing
 * propId first and then calling ShowValue, and slot occupancy is read back only through each
 * view's propId. Package slot toggles call the Get*Detail methods, which store the selected id in
 * choosePropId or chooseWeaponId; the package Drop and Use buttons act on that stored id. Instance
 * is set in Awake so slot views can reach this object from their event handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LivePropsUI : MonoBehaviour
{

    /// <summary>
    /// Must be assigned before any click, button or detail call, since these all go through it;
    /// Update alone checks for null.
    /// </summary>
    public LivePropsManager lpm;
    /// <summary>
    /// Single shared instance, overwritten by whichever LivePropsUI wakes last.
    /// </summary>
    public static LivePropsUI Instance;

    //道具面板图片成员变量
    private LivePropIconView[] propArray;

    /// <summary>
    /// Package counterpart of propArray; AddProp keeps the same item in both arrays.
    /// </summary>
    private LivePropIconView[] propArrayPackege;

    //武器成员变量
    private LivePropIconView[] weaponPropArray;
    /// <summary>
    /// Package counterpart of the weapon bar; AddWeapon and SubtractWeapon update both.
    /// </summary>
    private LivePropIconView[] weaponPropArrayPackge;

    private LivePropIconView defBodyPackge;
    private LivePropIconView defHeadPackge;
    //子弹数量文本
    private Text bullteCountText;
    //滑动条
    private Slider  useSlider;
    //滑动条图片
    private GameObject useImageGameObj;
    private Image useImage;

    //透明buff
    private Image lightBuffImage;
    //防御buff
    private Image defBuffImage;
    //选中武器图片
    private Image chooseWeaponImage;

    private GameObject dropArea;

    //背包按钮
    private GameObject packgeBtn;
    private GameObject packge;

    private Text chooseItemName;
    private Text chooseItemRemark;

    /// <summary>
    /// At most one of choosePropId and chooseWeaponId is set by the detail methods; Drop and Use
    /// check the prop id first.
    /// </summary>
    private string choosePropId;
    private string chooseWeaponId;

    private GameObject dropBtn;
    private GameObject useBtn;

    private Toggle fireToggle;

    void Awake()
    {
        // Set in Awake so it exists before any slot view's Start or input handler asks for it.
        Instance = this;
    }


    // Use this for initialization
    void Start()
    {


        // Array sizes must match the number of slot paths assigned below; the Add and Subtract
        // loops run over every element.
        propArray = new LivePropIconView[6];
        propArrayPackege = new LivePropIconView[6];
        weaponPropArray = new LivePropIconView[2];
        weaponPropArrayPackge = new LivePropIconView[2];
        propArray[0] = transform.FindChild("Tool/ListTool/Food").GetComponent<LivePropIconView>();
        propArray[1] = transform.FindChild("Tool/ListTool/Medicine").GetComponent<LivePropIconView>();
        propArray[2] = transform.FindChild("Tool/ListTool/Weapons").GetComponent<LivePropIconView>();
        propArray[3] = transform.FindChild("Tool/ListTool/Weapons1").GetComponent<LivePropIconView>();
        propArray[4] = transform.FindChild("Tool/ListTool/Weapons2").GetComponent<LivePropIconView>();
        propArray[5] = transform.FindChild("Tool/ListTool/Weapons3").GetComponent<LivePropIconView>();
        // Package items (0) to (5) are tools, (6) and (7) weapons, (8) head armor and (9) body
        // armor.
        propArrayPackege[0] = transform.FindChild("Packge/PropItem (0)").GetComponent<LivePropIconView>();
        propArrayPackege[1] = transform.FindChild("Packge/PropItem (1)").GetComponent<LivePropIconView>();
        propArrayPackege[2] = transform.FindChild("Packge/PropItem (2)").GetComponent<LivePropIconView>();
        propArrayPackege[3] = transform.FindChild("Packge/PropItem (3)").GetComponent<LivePropIconView>();
        propArrayPackege[4] = transform.FindChild("Packge/PropItem (4)").GetComponent<LivePropIconView>();
        propArrayPackege[5] = transform.FindChild("Packge/PropItem (5)").GetComponent<LivePropIconView>();
        weaponPropArray[0] = transform.FindChild("Weapons/ListTool/Weapon1").GetComponent<LivePropIconView>();
        weaponPropArray[1] = transform.FindChild("Weapons/ListTool/Weapon2").GetComponent<LivePropIconView>();
        weaponPropArrayPackge[0] = transform.FindChild("Packge/PropItem (6)").GetComponent<LivePropIconView>();
        weaponPropArrayPackge[1] = transform.FindChild("Packge/PropItem (7)").GetComponent<LivePropIconView>();
        defHeadPackge = transform.FindChild("Packge/PropItem (8)").GetComponent<LivePropIconView>();
        defBodyPackge = transform.FindChild("Packge/PropItem (9)").GetComponent<LivePropIconView>();
        bullteCountText = this.transform.Find("BullteCountText").GetComponent<Text>();
        useImageGameObj = transform.Find("UseImageObj").gameObject;
        useImage = useImageGameObj.transform.Find("UseImage").GetComponent<Image>();
        lightBuffImage = transform.Find("LightBuff").GetComponent<Image>();
        defBuffImage = transform.Find("DefBuff").GetComponent<Image>();
        chooseWeaponImage = transform.Find("ChooseWeapon").GetComponent<Image>();
        fireToggle = transform.Find("Fire").GetComponent<Toggle>();
        packgeBtn = transform.Find("PackgeBtn").gameObject;
        packge = transform.Find("Packge").gameObject;
        dropArea = transform.Find("Drop").gameObject;
        chooseItemName = transform.Find("Packge/Name").GetComponent<Text>();
        chooseItemRemark = transform.Find("Packge/Remark").GetComponent<Text>();
        dropBtn = transform.Find("Packge/Drop").gameObject;
        useBtn = transform.Find("Packge/Use").gameObject;

        // Bar slots act on click directly, tools by use and weapons by selecting them; package
        // slots instead go through their toggles to the detail view.
        EventTriggerListener.Get(propArray[0].gameObject).onClick = OnPropClick;
        EventTriggerListener.Get(propArray[1].gameObject).onClick = OnPropClick;
        EventTriggerListener.Get(propArray[2].gameObject).onClick = OnPropClick;
        EventTriggerListener.Get(propArray[3].gameObject).onClick = OnPropClick;
        EventTriggerListener.Get(propArray[4].gameObject).onClick = OnPropClick;
        EventTriggerListener.Get(propArray[5].gameObject).onClick = OnPropClick;
        EventTriggerListener.Get(weaponPropArray[0].gameObject).onClick = OnWeaponClick;
        EventTriggerListener.Get(weaponPropArray[1].gameObject).onClick = OnWeaponClick;
        EventTriggerListener.Get(packgeBtn).onClick = OnPackgeBtnClick;
        EventTriggerListener.Get(dropBtn).onClick = DropBtn;
        EventTriggerListener.Get(useBtn).onClick = UseBtn;
        fireToggle.onValueChanged.AddListener(ChangeFire);
    }

    void ChangeFire(bool isOn)
    {
        lpm.SetAutoAttack(isOn);
    }

    public void ShowDropArea()
    {
        dropArea.SetActive(true);
    }

    public void HideDropArea()
    {
        dropArea.SetActive(false);
    }

    private void OnPropClick(GameObject go)
    {
        string id = go.GetComponent<LivePropIconView>().propId;
        // Clicks on empty slots are ignored.
        if (id != string.Empty)
        {
            lpm.StartUse(id);
        }
    }

    public void GetPropDetail(string id)
    {
        choosePropId = id;
        // Selecting a tool clears any weapon selection so Drop and Use target the tool.
        chooseWeaponId = string.Empty;
        if(id != string.Empty)
        {
            // An empty id clears the detail text instead of querying the manager.
            PropProperties pp = lpm.GetPropDetail(id);

            chooseItemName.text = pp.PropName;
            chooseItemRemark.text = pp.PropRemark;
        }
        else
        {
            chooseItemName.text = string.Empty;
            chooseItemRemark.text = string.Empty;
        }
    }

    private void OnWeaponClick(GameObject go)
    {
        string id = go.GetComponent<LivePropIconView>().propId;
        if (id != string.Empty)
        {
            lpm.UseWeaponControl(id);
        }
    }

    public void GetWeaponDetail(string id)
    {
        choosePropId = string.Empty;
        chooseWeaponId = id;
        if(id != string.Empty)
        {
            LiveWeaponBase lwb = lpm.GetWeaponDetail(id);

            chooseItemName.text = lwb.weaponName;
            chooseItemRemark.text = lwb.weaponRemark;
        }
        else
        {
            chooseItemName.text = string.Empty;
            chooseItemRemark.text = string.Empty;
        }
    }


    public void GetDefBodyDetail(string id)
    {
        choosePropId = string.Empty;
        // Armor ids are stored in chooseWeaponId, so the Drop and Use buttons pass them to the
        // weapon controls.
        chooseWeaponId = id;
        if(id != string.Empty)
        {
            // The text comes from the manager's current body armor, not from a lookup by id.
            chooseItemName.text = lpm.bodyDef.defName;
            chooseItemRemark.text = lpm.bodyDef.defRemark;
        }
        else
        {
            chooseItemName.text = string.Empty;
            chooseItemRemark.text = string.Empty;
        }
    }

    public void GetDefHeadDetail(string id)
    {
        choosePropId = string.Empty;
        chooseWeaponId = id;
        if (id != string.Empty)
        {
            chooseItemName.text = lpm.headDef.defName;
            chooseItemRemark.text = lpm.headDef.defRemark;
        }
        else
        {
            chooseItemName.text = string.Empty;
            chooseItemRemark.text = string.Empty;
        }
    }

    private void DropBtn(GameObject go)
    {
        Debug.Log(chooseWeaponId);
        // choosePropId is not cleared here; SubtractProp clears it once the item's count reaches
        // 0.
        if (choosePropId != null && choosePropId != string.Empty)
        {

            lpm.DropPropsControl(choosePropId);
        }
        else if (!string.IsNullOrEmpty(chooseWeaponId))
        {
            lpm.DropWeaponControl(chooseWeaponId);
            // The weapon selection is cleared right after dropping so a second press shows the
            // error message instead.
            chooseWeaponId = string.Empty;
        }
        else
        {
            LiveErrorMessageUI.GetInstance().ShowErrorMessage("请先选中物品！");
        }

    }


    /// <summary>
    /// Drops the item by id without touching the current selection, then hides the drop area that
    /// OnBeginDrag showed.
    /// </summary>
    public void DropPropByDragUI(bool isWeapon,string id)
    {
        if (!isWeapon)
        {
            lpm.DropPropsControl(id);
        }
        else
        {
            lpm.DropWeaponControl(id);
        }
        HideDropArea();
    }

    private void UseBtn(GameObject go)
    {
        // A selected tool takes precedence over a selected weapon or armor.
        if (!string.IsNullOrEmpty(choosePropId))
        {
            lpm.StartUse(choosePropId);
        }
        else if (!string.IsNullOrEmpty(chooseWeaponId))
        {
            lpm.UseWeaponControl(chooseWeaponId);
        }
        else
        {
            LiveErrorMessageUI.GetInstance().ShowErrorMessage("请先选中物品！");
        }
    }

    private void OnPackgeBtnClick(GameObject go)
    {
        // Toggles the package panel by its current active state in the hierarchy.
        if (packge.activeInHierarchy)
        {
            packge.SetActive(false);
        }
        else
        {
            packge.SetActive(true);
        }
    }

    public void AddDefHead(string propId,string propIconPath,string propName)
    {
        // Fills the head slot only if it is free; a second helmet while one is shown is ignored.
        if(defHeadPackge.propId == string.Empty)
        {
            SetLiveToolIconView(propId,propIconPath,propName,1,defHeadPackge);
        }
    }

    public void SubtractefHead(string propId, string propIconPath, string propName)
    {
        // Clears the slot only if the id matches the shown item; passing count 0 makes ShowValue
        // empty it.
        if (defHeadPackge.propId == propId)
        {
            SetLiveToolIconView(propId, propIconPath, propName, 0, defHeadPackge);
        }
    }

    public void AddDefBody(string propId,string propIconPath,string propName)
    {
        if(defBodyPackge.propId == string.Empty)
        {
            SetLiveToolIconView(propId, propIconPath, propName, 1, defBodyPackge);
        }
    }

    public void SubtractefBody(string propId, string propIconPath, string propName)
    {
        if (defBodyPackge.propId == propId)
        {
            SetLiveToolIconView(propId, propIconPath, propName, 0, defBodyPackge);
        }
    }

    public void AddWeapon(string propId, string propIconPath, string propName)
    {
        // The weapon goes into the first free bar slot and, separately, the first free package
        // slot; if a group is full the weapon is not shown there.
        for (int i = 0; i < weaponPropArray.Length; i++)
        {
            LivePropIconView lpv = weaponPropArray[i];
            if (lpv.propId == string.Empty)
            {
                SetLiveToolIconView(propId, propIconPath, propName,1, lpv);
                break;
            }
        }
        for (int i = 0; i < weaponPropArrayPackge.Length; i++)
        {
            LivePropIconView lpv = weaponPropArrayPackge[i];
            if (lpv.propId == string.Empty)
            {
                SetLiveToolIconView(propId, propIconPath, propName,1, lpv);
                break;
            }
        }
    }

    public void SubtractWeapon(string propId, string propIconPath, string propName)
    {
        // Clears the weapon selection unconditionally, even when a different weapon is removed.
        chooseWeaponId = string.Empty;
        for (int i = 0; i < weaponPropArray.Length; i++)
        {
            LivePropIconView lpv = weaponPropArray[i];
            if (lpv.propId == propId)
            {
                SetLiveToolIconView(propId, propIconPath, propName, 0, lpv);
                break;
            }
        }
        for (int i = 0; i < weaponPropArrayPackge.Length; i++)
        {
            LivePropIconView lpv = weaponPropArrayPackge[i];
            if (lpv.propId == propId)
            {
                SetLiveToolIconView(propId, propIconPath, propName, 0, lpv);
                break;
            }
        }
    }

   

    public void SubtractProp(string propId, string propIconPath, string propName, int count)
    {
        // Drops the selection only when this exact item runs out; a partial use keeps it selected.
        if(count == 0 && choosePropId == propId)
        {
            choosePropId = string.Empty;
        }
        for (int i = 0; i < propArray.Length; i++)
        {
            LivePropIconView lpv = propArray[i];
            if (lpv.propId == propId)
            {
                // count is the new total; for example count 2 shows "2", and count 0 empties the
                // slot and its propId.
                SetLiveToolIconView(propId, propIconPath, propName, count, lpv);
                break;
            }
        }
        for (int i = 0; i < propArrayPackege.Length; i++)
        {
            LivePropIconView lpv = propArrayPackege[i];
            if (lpv.propId == propId)
            {
                SetLiveToolIconView(propId, propIconPath, propName, count, lpv);
                break;
            }
        }
    }

    public void AddProp(string propId, string propIconPath, string propName, int count)
    {
        // The same item is written into both the tool bar and the package so they stay in step.
        AddPropControl(propId, propIconPath, propName, count, propArray);
        AddPropControl(propId, propIconPath, propName, count, propArrayPackege);
    }

    /// <summary>
    /// 添加物品物体
    /// </summary>
    /// <param name="propId"></param>
    /// <param name="propIconPath"></param>
    /// <param name="propName"></param>
    /// <param name="count"></param>
    /// <param name="iconViewArray"></param>
    private void AddPropControl(string propId,string propIconPath,string propName,int count, LivePropIconView[] iconViewArray)
    {
        //先判断已有物品
        for (int i = 0; i < iconViewArray.Length; i++)
        {
            LivePropIconView lpvHave = iconViewArray[i];
            // A slot already holding this id is updated in place, so count replaces the shown
            // number. With food shown as 2 in slot 0, AddProp(food, ..., 3) shows 3 in slot 0 and
            // uses no new slot.
            if (lpvHave.propId == propId)
            {
                SetLiveToolIconView(propId, propIconPath,  propName, count, lpvHave);
                return;
            }
        }
        //再判断空缺
        for (int i = 0; i < iconViewArray.Length; i++)
        {
            LivePropIconView lpvNone = iconViewArray[i];
            // Otherwise the first free slot takes the item; with no free slot the call does
            // nothing.
            if (lpvNone.propId == string.Empty)
            {
                SetLiveToolIconView(propId, propIconPath,  propName, count, lpvNone);
                return;
            }
        }

    }

    public void ShowUseSlider(float value)
    {
        // Image.fillAmount runs from 0 to 1, so value is the fraction of the bar to fill.
        useImage.fillAmount = value;
    }

    public void ShowLightBuff(float value)
    {
        lightBuffImage.fillAmount = value;
    }

    public void ShowDefSlider(float value)
    {
        defBuffImage.fillAmount = value;
    }

    public void ShowChooseWeaponImage(string iconPath)
    {
        LiveLoadSpriteToIcon.SetImage(chooseWeaponImage, iconPath);
    }

    public void UseSliderActive(bool active)
    {
        useImageGameObj.SetActive(active);
    }

    private void Update()
    {
        // Skipped until the manager is assigned; then both bar weapon slots refresh their bullet
        // text every frame.
        if(lpm != null)
        {
            weaponPropArray[0].ShowBullte(lpm);
            weaponPropArray[1].ShowBullte(lpm);
        }
    }

    /// <summary>
    /// 设置图标道具
    /// </summary>
    /// <param name="propId"></param>
    /// <param name="propIconPath"></param>
    /// <param name="propName"></param>
    /// <param name="count"></param>
    /// <param name="lpv"></param>
    private void SetLiveToolIconView(string propId,string propIconPath, string propName, int count, LivePropIconView lpv)
    {
        // propId must be written before ShowValue, which sets it back to empty when count is 0,
        // freeing the slot.
        lpv.propId = propId;
        lpv.ShowValue(propIconPath, propName, count);
    }
}
