/*
 * Singleton confirm dialog. ShowConfirm stores the callbacks and shows the box. Either button
 * hides it and runs the stored callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 确认框：挂在常驻的 ConfirmBoxUI 上，子物体 Box 里有 Text、YesBtn、NoBtn；点按钮先关闭再执行对应的动作。
/// </summary>
public class LiveConfirmBoxUI : MonoBehaviour
{
    static LiveConfirmBoxUI instance;

    GameObject box;

    Text messageText;

    UnityAction yesAction, noAction;

    public static LiveConfirmBoxUI Instance
    {
        get
        {
            // Lazy lookup covers callers that run before this object's Awake.
            if (instance == null)
            {
                instance = FindObjectOfType<LiveConfirmBoxUI>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        Init();
    }

    void Init()
    {
        // Awake and ShowConfirm both call Init; this guard keeps button listeners from being added
        // twice.
        if (box != null)
        {
            return;
        }
        box = transform.Find("Box").gameObject;
        messageText = transform.Find("Box/Text").GetComponent<Text>();
        // The lambda reads the field at click time, so it uses the callbacks from the latest
        // ShowConfirm.
        transform.Find("Box/YesBtn").GetComponent<Button>().onClick.AddListener(() => Close(yesAction));
        transform.Find("Box/NoBtn").GetComponent<Button>().onClick.AddListener(() => Close(noAction));
    }

    public void ShowConfirm(string msg, UnityAction yes, UnityAction no = null)
    {
        Init();
        messageText.text = msg;
        yesAction = yes;
        noAction = no;
        box.SetActive(true);
    }

    void Close(UnityAction action)
    {
        box.SetActive(false);
        // Cleared before invoking, so a callback that opens another confirm keeps its new
        // callbacks.
        yesAction = noAction = null;
        if (action != null)
        {
            action();
        }
    }
}
