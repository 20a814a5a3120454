/*
 * Turns Unity pointer events on a UI object into plain callbacks that each receive the object
 * itself, and adds a long press on top of them. OnPointerDown records the start time and arms the
 * press. Update fires onLongClick once the press has lasted past the threshold, and OnPointerUp or
 * OnPointerExit disarm it. A click that arrives after a long press has fired is swallowed, so the
 * two callbacks never both run for one press.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {
    public delegate void VoidDelegate(GameObject go);

    [Tooltip("How long must pointer be down on this object to trigger a long press")]
    float durationThreshold = 0.5f;

    private bool isPointerDown = false;
    private bool longPressTriggered = false;
    private float timePressStarted;

    public VoidDelegate onClick;
    public VoidDelegate onLongClick;

    public VoidDelegate onDown;
    public VoidDelegate onEnter;
    public VoidDelegate onExit;
    public VoidDelegate onUp;
    public VoidDelegate onSelect;
    public VoidDelegate onUpdateSelect;

    public VoidDelegate onValueChanged;

    /// <summary>
    /// Reuses an existing listener on the object before adding one, so repeated calls share the
    /// same delegates.
    /// </summary>
    static public EventTriggerListener Get(GameObject go) {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null) listener = go.AddComponent<EventTriggerListener>();
        return listener;
    }

    void Update() {
        if (isPointerDown && !longPressTriggered) {
            // The comparison is strictly greater than: with a press at 2.0 s and a threshold of
            // 0.5, a frame at 2.5 s does not fire but one at 2.51 s does.
            if (Time.time - timePressStarted > durationThreshold) {
                // Setting the flag first keeps later frames of the same press from firing again.
                longPressTriggered = true;
                if (onLongClick != null) onLongClick(gameObject);
            }
        }
    }

    public void OnValueChanged(PointerEventData eventData) {
        if (onValueChanged != null) onValueChanged(gameObject);
    }

    public void OnPointerClick(PointerEventData eventData) {
        // Only the next OnPointerDown clears longPressTriggered, so it is still set when the click
        // that ends a long press arrives.
        if (onClick != null && !longPressTriggered) onClick(gameObject);
    }

    public void OnPointerDown(PointerEventData eventData) {
        timePressStarted = Time.time;
        isPointerDown = true;
        longPressTriggered = false;

        if (onDown != null) onDown(gameObject);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (onEnter != null) onEnter(gameObject);
    }

    public void OnPointerExit(PointerEventData eventData) {
        // Leaving the object stops the long-press countdown, even if the pointer is still held.
        isPointerDown = false;
        if (onExit != null) onExit(gameObject);
    }

    public void OnPointerUp(PointerEventData eventData) {
        isPointerDown = false;
        if (onUp != null) onUp(gameObject);
    }

    public void OnSelect(BaseEventData eventData) {
        if (onSelect != null) onSelect(gameObject);
    }

    public void OnUpdateSelected(BaseEventData eventData) {
        if (onUpdateSelect != null) onUpdateSelect(gameObject);
    }


}
