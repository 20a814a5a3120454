/*
 * Singleton toast: ShowErrorMessage shows text and starts a countdown, and Update hides the box
 * when it runs out.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 提示框：挂在常驻的 ErrorMessageUI 上，子物体 MessageBox 显示几秒后隐藏；新消息替换文字并重新计时。
/// </summary>
public class LiveErrorMessageUI : MonoBehaviour
{
    static LiveErrorMessageUI instance;

    GameObject messageBox;

    Text messageText;

    float showTime;

    public static LiveErrorMessageUI GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<LiveErrorMessageUI>();
        }
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    public void ShowErrorMessage(string msg, float seconds = 2f)
    {
        // Child references are found lazily on first use.
        if (messageBox == null)
        {
            messageBox = transform.Find("MessageBox").gameObject;
            messageText = transform.Find("MessageBox/Text").GetComponent<Text>();
        }
        messageText.text = msg;
        messageBox.SetActive(true);
        // A zero or negative duration leaves the box shown until a later message sets a positive
        // time.
        showTime = seconds;
    }

    void Update()
    {
        if (showTime > 0)
        {
            showTime -= Time.deltaTime;
            // Hides once on crossing zero; afterwards showTime stays non-positive and Update does
            // nothing.
            if (showTime <= 0)
            {
                messageBox.SetActive(false);
            }
        }
    }
}
