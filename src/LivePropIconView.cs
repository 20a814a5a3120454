/*
 * Drives one inventory slot in the HUD: it shows an item's icon, name and count, reports selection
 * of package slots to LivePropsUI, and lets the player drag the icon toward a drop area. A slot
 * counts as free when propId is empty, and LivePropsUI searches for free or matching slots by that
 * value before writing propId and calling ShowValue. Child lookups run lazily in Init, so
 * ShowValue works even if it runs before this object's Start. Dragging makes a temporary image per
 * pointer under the nearest parent Canvas, moves it each drag event and destroys it on release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;

public class LivePropIconView : MonoBehaviour ,IBeginDragHandler,IDragHandler,IEndDragHandler
{
    /// <summary>
    /// Empty string marks a free slot; ShowValue resets it to empty when the count reaches 0.
    /// </summary>
    public string propId;//物品的Id
    /// <summary>
    /// True for slots inside the package panel; only these forward toggle changes to the detail
    /// view, and remote weapons here get no count text.
    /// </summary>
    public bool isPackge;
    public bool isWeapon;//是否是武器
    public PropType propType;

    private Image icon;//图标图片
    private Text countText;//数量文本
    private Text nameText;//名字文本

    private Toggle toggle;

    private bool isInit;//是否初始化过

    /// <summary>
    /// Keyed by pointerId so each touch or mouse pointer owns its own ghost icon; entries are set
    /// to null on release rather than removed.
    /// </summary>
    private Dictionary<int, GameObject> m_DraggingIcons = new Dictionary<int, GameObject>();

    /// <summary>
    /// Canvas rectangle per pointer, used as the plane for converting screen positions during the
    /// drag.
    /// </summary>
    private Dictionary<int, RectTransform> m_DraggingPlanes = new Dictionary<int, RectTransform>();

    //初始值还原
    private void Init()
    {
        // Guarded so the lookups and the listener registration run once, even though both Start
        // and every ShowValue call come here.
        if (!isInit)
        {
            isInit = true;
            icon = transform.Find("Icon").GetComponent<Image>();
            nameText = transform.Find("Name").GetComponent<Text>();
            toggle = GetComponent<Toggle>();
            if (isPackge)
            {
                toggle.onValueChanged.AddListener(OnChange);
            }
            // Slots start non-interactable; ShowValue enables the toggle only once the slot holds
            // an item.
            if (toggle)
            {
                toggle.interactable = false;
            }
            // Only tool slots and bar weapon slots carry a Count child, so countText stays null
            // elsewhere and later code checks the type or null first.
            if(propType == PropType.tool)
            {
                countText = transform.FindChild("Count").GetComponent<Text>();
            }
            if(propType == PropType.remoteWeapon  &&  !isPackge)
            {
                countText = transform.FindChild("Count").GetComponent<Text>();
            }
        }
    }

    //显示子弹数
    public void ShowBullte(LivePropsManager lpm)
    {
        // The bullet text is a string supplied by LivePropsManager; LivePropsUI.Update calls this
        // each frame for the two weapon bar slots.
        if(propType == PropType.remoteWeapon &&  !isPackge && propId != string.Empty)
        {
            countText.text = lpm.GetBullteCount(propId);
        }
    }

    //选中开关改变事件

    private void OnChange(bool isOn)
    {
        // Only a toggle turning on opens a detail view; turning off, including when ShowValue
        // clears a slot, does nothing here.
        if (isOn)
        {
            if(propType == PropType.remoteWeapon)
            {
                // The detail methods also record the selected id, which the package Drop and Use
                // buttons later act on.
                LivePropsUI.Instance.GetWeaponDetail(propId);
            }
            else if(propType == PropType.tool)
            {
                LivePropsUI.Instance.GetPropDetail(propId);
            }
            if(propType == PropType.defBody)
            {
                LivePropsUI.Instance.GetDefBodyDetail(propId);
            }
            if(propType ==  PropType.defHead)
            {
                LivePropsUI.Instance.GetDefHeadDetail(propId);
            }
        }
    }

    //开始,初始化
    private void Start()
    {
        Init();
    }

    //显示不带物品名物
    public void ShowValue(string iconPath,int countValue)
    {
        Init();
        LiveLoadSpriteToIcon.SetImage(icon, iconPath);
        // A positive count is written only if this slot has count text; a negative count just sets
        // the icon.
        if(countValue > 0 && countText)
        {
            countText.text = countValue.ToString();
        }
        else if(countValue == 0)
        {
            // Count 0 empties the slot: placeholder sprite, blank name and an empty propId, so the
            // slot can be found again as free.
            LiveLoadSpriteToIcon.SetImage(icon, "Sprite/kong");
            propId = string.Empty;
            nameText.text = string.Empty;
            if (countText)
            {
                countText.text = countValue.ToString();
            }
        }
    }

    //显示方法
    public void ShowValue(string iconPath, string propName, int countValue) {
        Init();
        LiveLoadSpriteToIcon.SetImage(icon, iconPath);
        // For a tool added with count 3 this shows the name and "3" and makes the toggle
        // clickable.
        if (countValue > 0)
        {
            nameText.text = propName;
            if(propType == PropType.tool)
            {
                countText.text = countValue.ToString();
            }
            if (toggle)
            {
                toggle.interactable = true;
            }
        }
        else if(countValue == 0)
        {
            
            LiveLoadSpriteToIcon.SetImage(icon, "Sprite/kong");
            propId = string.Empty;
            nameText.text = string.Empty;
            if(propType == PropType.tool)
            {
                countText.text = countValue.ToString();
            }
            if (toggle)
            {
                toggle.interactable = false;
                // Turning the toggle off drops any selection of the now-empty slot.
                toggle.isOn = false;
            }
        }
    }

    //获取图标图片
    public Image GetIcon()
    {
        return icon;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Empty slots cannot be dragged; the same check in OnDrag and OnEndDrag means those do
        // nothing for them either.
        if(propId == string.Empty)
        {
            return;
        }
        LivePropsUI.Instance.ShowDropArea();
        var canvas = FindInParents<Canvas>(gameObject);
        m_DraggingIcons[eventData.pointerId] = new GameObject("icon");

        // Placed last under the canvas so the ghost draws above the rest of the UI.
        m_DraggingIcons[eventData.pointerId].transform.SetParent(canvas.transform, false);
        m_DraggingIcons[eventData.pointerId].transform.SetAsLastSibling();

        var image = m_DraggingIcons[eventData.pointerId].AddComponent<Image>();
        var canvasGroup = m_DraggingIcons[eventData.pointerId].AddComponent<CanvasGroup>();
        // The ghost must not block raycasts, or it would sit under the pointer and hide whatever
        // is beneath it.
        canvasGroup.blocksRaycasts = false;

        image.sprite = icon.sprite;
        // Matches the ghost's size to the sprite's pixel size rather than the slot's size.
        image.SetNativeSize();


        m_DraggingPlanes[eventData.pointerId] = canvas.transform as RectTransform;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(propId == string.Empty)
        {
            return;
        }
       
            if (m_DraggingIcons[eventData.pointerId] != null)
            {
                SetDraggedPosition(eventData);
            }
    }

    private void SetDraggedPosition(PointerEventData eventData)
    {
        var rt = m_DraggingIcons[eventData.pointerId].GetComponent<RectTransform>();
        Vector3 globalMousePos;
        // Uses the press camera to map the screen point onto the canvas plane; if the conversion
        // fails the ghost keeps its last position.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlanes[eventData.pointerId], eventData.position, eventData.pressEventCamera, out globalMousePos))
        {
            rt.position = globalMousePos;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
       
            if(propId == string.Empty)
            {
                return;
            }
            LivePropsUI.Instance.HideDropArea();
            if (m_DraggingIcons[eventData.pointerId] != null)
            {
           
                Destroy(m_DraggingIcons[eventData.pointerId]);
            }
            // Nulls the entry instead of removing the key, so later lookups for this pointer still
            // find a key.
            m_DraggingIcons[eventData.pointerId] = null;
    }

    //每次释放都是抬起
    public void OnEndDrop(PointerEventData eventData)
    {
        // Same cleanup as OnEndDrag but without the empty-slot check.
        LivePropsUI.Instance.HideDropArea();
        if (m_DraggingIcons[eventData.pointerId] != null)
        {
          
            Destroy(m_DraggingIcons[eventData.pointerId]);
        }
        m_DraggingIcons[eventData.pointerId] = null;
    }


    /// <summary>
    /// Returns T from go itself or its nearest ancestor, walking up until a match or the root; null
    /// go or no match gives null.
    /// </summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        var comp = go.GetComponent<T>();

        if (comp != null)
            return comp;
        Transform t = go.transform.parent;
        while (t != null && comp == null)
        {
            comp = t.gameObject.GetComponent<T>();
            t = t.parent;
        }
        return comp;
    }
}
