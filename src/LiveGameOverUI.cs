/*
 * Game-over panel: OpenOverView writes the title, nickname, ranking, kill count and gold into
 * child Text labels and activates the object, and CloseOverView deactivates it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LiveGameOverUI : MonoBehaviour
{

    private Text _playerName;//本地玩家的昵称（名次中间取值）
    private Text _title;// 标题（标题中间取值）
    private Text _ranking;//本地玩家的排名（心情顺差中间取值）
    private Text _killCount;//击杀数量（接待分数中间取值）
    private Text _gold;//奖励金额

    /// <summary>
    /// Guards Init so that the child lookups run only once; nothing resets it.
    /// </summary>
    private Boolean isInit;
   //初始化GameOver界面数据
    private void Init()
    {
        if (!isInit)
        {
            isInit = true;
            // Each named child must exist and hold a Text component; otherwise Find returns null
            // and GetComponent throws.
            _playerName = transform.Find("PlayerName").GetComponent<Text>();
            _title = transform.Find("Title").GetComponent<Text>();
            _ranking = transform.Find("Ranking").GetComponent<Text>();
            _killCount = transform.Find("KillCount").GetComponent<Text>();
            _gold = transform.Find("Gold").GetComponent<Text>();
        }
    }

    void Start()
    {

    }

    public void OpenOverView(string titleValue,String playerName, int rankingValue, int killCountValue,int goldValue)
    {
        // Init is called here rather than in Start, so the labels are found even on a panel that
        // has never been active.
        Init();
        _playerName.text = playerName;
        _title.text =titleValue;
        // For example, a rankingValue of 3 shows "排名：3".
        _ranking.text = "排名："+ rankingValue.ToString();
        _killCount.text = "淘汰："+ killCountValue.ToString();
        _gold.text = "奖励     ："+goldValue.ToString();
        gameObject.SetActive(true);
    }
    public void CloseOverView()
    {
        gameObject.SetActive(false);
    }
}
