// Stand-in for UnityEngine.UI: graphics and selectable controls; value controls fire their events only on real changes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class Graphic : UIBehaviour
{
    public Color color = Color.white;
    public RectTransform rectTransform => transform as RectTransform;
}

public class Text : Graphic
{
    public string text = "";
}

public class Image : Graphic
{
    float fill = 1;
    public Sprite sprite;
    public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
}

[RequireComponent(typeof(RectTransform))]
public class Selectable : UIBehaviour, IPointerDownHandler
{
    public bool interactable = true;
    // Also false when a CanvasGroup above forbids interaction.
    public bool IsInteractable()
    {
        for (var t = transform; t != null; t = t.parent)
            if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.enabled && !g.interactable) return false;
        return interactable;
    }
    // A press stops here instead of bubbling up, as in Unity (selection isn't modelled).
    public virtual void OnPointerDown(PointerEventData eventData) { }
}

public class Button : Selectable, IPointerClickHandler
{
    public class ButtonClickedEvent : UnityEvent { }
    public ButtonClickedEvent onClick = new ButtonClickedEvent();
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke();
    }
}

public class Toggle : Selectable, IPointerClickHandler
{
    public class ToggleEvent : UnityEvent<bool> { }
    bool on;
    public ToggleEvent onValueChanged = new ToggleEvent();
    public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
    }
}

public class Dropdown : Selectable
{
    [Serializable]
    public class OptionData
    {
        public string text;
        public Sprite image;
        public OptionData() { }
        public OptionData(string text) { this.text = text; }
    }
    public class DropdownEvent : UnityEvent<int> { }
    int val;
    public List<OptionData> options = new List<OptionData>();
    public Text captionText;
    public DropdownEvent onValueChanged = new DropdownEvent();
    // As in Unity: ignored while there are no options, clamped to them; a change fires onValueChanged.
    public int value
    {
        get => val;
        set
        {
            if (value == val || options.Count == 0) return;
            val = Mathf.Clamp(value, 0, options.Count - 1);
            RefreshShownValue();
            onValueChanged.Invoke(val);
        }
    }
    public void RefreshShownValue() { if (captionText != null) captionText.text = val < options.Count ? options[val].text : ""; }
}

public class InputField : Selectable
{
    public class OnChangeEvent : UnityEvent<string> { }
    public class SubmitEvent : UnityEvent<string> { }
    string txt = "";
    public Text textComponent;
    public OnChangeEvent onValueChanged = new OnChangeEvent();
    /// <summary>
    /// onEndEdit is never invoked here because no editing is modelled; in Unity it fires when the
    /// user finishes editing the field.
    /// </summary>
    public SubmitEvent onEndEdit = new SubmitEvent();
    public string text
    {
        get => txt;
        set
        {
            value ??= "";
            if (value == txt) return;
            txt = value;
            if (textComponent != null) textComponent.text = value;
            onValueChanged.Invoke(value);
        }
    }
}

public class Slider : Selectable
{
    public class SliderEvent : UnityEvent<float> { }
    float val;
    public float minValue, maxValue = 1;
    public SliderEvent onValueChanged = new SliderEvent();
    /// <summary>
    /// There is no wholeNumbers option, so values are never rounded as Unity can do, and changing
    /// minValue or maxValue does not re-clamp the current value.
    /// </summary>
    public float value
    {
        get => val;
        set
        {
            float v = Mathf.Clamp(value, minValue, maxValue);
            if (v == val) return;
            val = v;
            onValueChanged.Invoke(v);
        }
    }
}
