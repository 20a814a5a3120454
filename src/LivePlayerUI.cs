/*
 * Overhead label that follows a LivePlayerManager. Each frame it mirrors the target's name and
 * health, and hides its children when the target is inactive. It destroys itself once the target
 * is gone.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 头顶UI：显示目标玩家的昵称和血量，目标消失时销毁自己。
/// </summary>
public class LivePlayerUI : MonoBehaviour
{
    private LivePlayerManager target;
    private Text playerNameText;
    private Slider playerHealthSlider;

    void Awake()
    {
        // 放进场景的 Canvas，LivePlayerManager 随后把它排到最前（最先绘制）
        transform.SetParent(GameObject.Find("Canvas").transform, false);
        playerNameText = transform.Find("PlayerName").GetComponent<Text>();
        playerHealthSlider = transform.Find("Health").GetComponent<Slider>();
    }

    /// <summary>
    /// LivePlayerManager.Start 通过 SendMessage 设置目标。
    /// </summary>
    public void SetTarget(LivePlayerManager _target)
    {
        target = _target;
        Refresh();
    }

    void Update()
    {
        // 目标被销毁时一并移除；回收进对象池（断线）时隐藏，重连后同一对象再启用时重新显示
        if (target == null)
        {
            // Return so the destroyed target isn't read below.
            Destroy(gameObject);
            return;
        }
        bool shown = target.gameObject.activeInHierarchy;
        // Only children are toggled, so this object stays active and Update keeps running to show
        // them again.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(shown);
        }
        if (shown)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        playerNameText.text = target.photonView.owner.NickName;
        // Health is shown as its ratio to the LIVE_HEALTH_CHANGE parameter.
        playerHealthSlider.value = target.Health / ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"];
    }
}
