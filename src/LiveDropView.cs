/*
 * Acts as a drop target for dragged prop icons. While an icon with a sprite hovers, the container
 * image takes highlightColor. On exit or drop it returns to the colour saved in OnEnable. A valid
 * drop passes the prop to LivePropsUI and then tells the icon that its drag ended.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LiveDropView : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Image containerImage;
    public Image receivingImage;
    private Color normalColor;
    public Color highlightColor = Color.yellow;
    public void OnEnable()
    {
        if (containerImage != null)
            normalColor = containerImage.color;
    }
    public void OnDrop(PointerEventData data)
    {
        // The colour is restored first, so the highlight clears even when the drop is rejected
        // below.
        containerImage.color = normalColor;
        if (receivingImage == null)
            return;

        LivePropIconView inst = data.pointerDrag.GetComponent<LivePropIconView>();
        // Dragged objects without a LivePropIconView, or with an empty propId, are ignored:
        // nothing is forwarded and OnEndDrop is not called.
        if (inst == null || inst.propId==string.Empty)
        {
            return;
        }

        LivePropsUI.Instance.DropPropByDragUI(inst.isWeapon, inst.propId);

        inst.OnEndDrop(data); //触发拖拽道具释放的事件
    }
    public void OnPointerEnter(PointerEventData data)
    {
        if (containerImage == null)
            return;

        // A pointer that enters without a drag, or drags something with no icon sprite, leaves the
        // colour unchanged.
        Sprite dropSprite = GetDropSprite(data);
        if (dropSprite != null)
            containerImage.color = highlightColor;
    }
    public void OnPointerExit(PointerEventData data)
    {
        if (containerImage == null)
            return;

        containerImage.color = normalColor;
    }
    #region Private Functions
    private Sprite GetDropSprite(PointerEventData data)
    {
        var originalObj = data.pointerDrag;
        if (originalObj == null)
            return null;

        var dragMe = originalObj.GetComponent<LivePropIconView>();
        if (dragMe == null)
            return null;

        var srcImage = originalObj.GetComponent<LivePropIconView>().GetIcon();
        if (srcImage == null)
            return null;

        return srcImage.sprite;
    }
    #endregion
}
