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
        // 目标被销毁或回收进对象池（离开房间、断线）时一并移除
        if (target == null || !target.gameObject.activeInHierarchy)
        {
            Destroy(gameObject);
            return;
        }
        Refresh();
    }

    private void Refresh()
    {
        playerNameText.text = target.photonView.owner.NickName;
        playerHealthSlider.value = target.Health / ServiceDataManager.parameterDic["LIVE_HEALTH_CHANGE"];
    }
}
