/*
 * Runs the in-match HUD: it shows eliminated and remaining counts each frame, refreshes a kill
 * feed about every four seconds, scrolls a tip line, and sets the attack-joystick buttons from a
 * saved preference. Leaving goes through the Photon room: LeaveRoom or FastJoinRandomRoom sets
 * fastJoin, and OnLeftRoom uses that flag to pick the launcher scene to load. PlayerScore sorts
 * players by score, highest first, for the ranked score texts.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LiveSceneUI : MonoBehaviour
{
    public Text[] scoreArray;
    public Text scoreOwner;
    public Text kill_LiveText;
    public Text killText;
    public Text tipMessageText;
    public List<PlayerScore> valueList;

    public GameObject OverUI;

    public GameObject joystickAttackOpenBtn;
    public GameObject joystickAttackCloseBtn;

    private List<string> messageList;

    private float flashKillMessageTime;

    private bool fastJoin;

	void Start ()
	{
        valueList = new List<PlayerScore>();
        messageList = new List<string>();
        // DOTween moves the tip text to local x -400 over 15 seconds, then restarts from its start
        // position endlessly.
        tipMessageText.transform.DOLocalMoveX(-400, 15).SetLoops(-1, LoopType.Restart);
        // A missing key reads as 0, so the open button shows by default.
        if(PlayerPrefs.GetInt("JoystickAttack") == 1)
        {
            joystickAttackOpenBtn.SetActive(false);
            joystickAttackCloseBtn.SetActive(true);
        }
        else
        {
            joystickAttackOpenBtn.SetActive(true);
            joystickAttackCloseBtn.SetActive(false);
        }
	}


    private void Update()
    {
        kill_LiveText.text = " 淘汰：" + LiveGameManager.Instance.playerKillCount + " -- 正常：" + LiveGameManager.Instance.playerLiveCount;
        // The timer starts at 0, so the first feed refresh comes one frame later, then every 4
        // seconds.
        if (flashKillMessageTime < 0)
        {
            ShowKillMessage();
            flashKillMessageTime = 4;
        }
        else
        {
            flashKillMessageTime -= Time.deltaTime;
        }
    }

    /// <summary>
    /// 测试
    /// </summary>
    private void Test()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            if (messageList.Count >= 4)
            {
                messageList.RemoveAt(0);
            }
            messageList.Add(Random.value + "hhhhhh");
            for (int i = 0; i < messageList.Count; i++)
            {
                Debug.Log(messageList[i]);
            }
        }
    }

    private void ShowKillMessage()
    {
        killText.text = string.Empty;
        // Shows every queued message, then drops the oldest, so a message third in the queue stays
        // visible for three refreshes, about 12 seconds.
        for (int i = 0; i < LiveGameManager.Instance.killPlayerMessage.Count; i++)
        {
            killText.text += LiveGameManager.Instance.killPlayerMessage[i] + "\n";
        }
        if (LiveGameManager.Instance.killPlayerMessage.Count > 0)
        {
            LiveGameManager.Instance.killPlayerMessage.RemoveAt(0);
        }
    }

    public virtual void OnLeftRoom()
    {
        Debug.Log("离开房间" + fastJoin);
        // Nothing loads while disconnected; fastJoin picks the fast launcher scene over the normal
        // one.
        if (fastJoin && PhotonNetwork.connected)
        {
            SceneManager.LoadScene("LauncherFast");
        }
        else if (!fastJoin && PhotonNetwork.connected)
        {
            SceneManager.LoadScene("Launcher");
        }
    }

    public void LeaveRoomButton()
    {
        LiveConfirmBoxUI.Instance.ShowConfirm("是否退出当前房间？", LeaveRoom);
    }

    public void LeaveRoom()
    {
        Debug.Log("离开当前房间");
        // Resets score and team before leaving so they do not carry into the next room.
        PhotonNetwork.player.SetScore(0);
        PhotonNetwork.player.SetTeam(PunTeams.Team.none);
        fastJoin = false;
        LiveGameManager.Instance.Leave();
        // When in a room, the scene change happens later in OnLeftRoom; otherwise the launcher
        // loads at once.
        if (PhotonNetwork.connected && PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
        else
        {
            SceneManager.LoadScene("Launcher");
        }


        
    }

    public void FastJoinRandomRoom()
    {
        Debug.Log("离开当前房间");
        PhotonNetwork.player.SetScore(0);
        PhotonNetwork.player.SetTeam(PunTeams.Team.none);
        // Makes OnLeftRoom load the fast launcher scene after the room is left.
        fastJoin = true;
        PhotonNetwork.LeaveRoom();
    }

    private void Sort()
    {
        valueList.Clear();
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            valueList.Add(new PlayerScore(PhotonNetwork.playerList[i].NickName, PhotonNetwork.playerList[i].GetScore()));
        }
        // Ordered by PlayerScore.CompareTo, highest score first; scores 5 and 9 give "1. B 9" then
        // "2. A 5".
        valueList.Sort();
        for (int i = 0; i < scoreArray.Length; i++)
        {


            // Text slots beyond the player count are hidden.
            if (valueList.Count > i)
            {
                scoreArray[i].gameObject.SetActive(true);
                scoreArray[i].text = (i + 1) + ". " + valueList[i].name + " " + valueList[i].score;
            }
            else
            {
                scoreArray[i].gameObject.SetActive(false);
            }
        }
    }
}

public class PlayerScore : System.IComparable<PlayerScore>
{
    public string name;
    public int score;
    public PlayerScore(string name, int score)
    {
        this.name = name;
        this.score = score;
    }

    /// <summary>
    /// Returns -1 when this score is higher, giving descending order; equal scores compare as 0, so
    /// their relative order after List.Sort is not fixed.
    /// </summary>
    public int CompareTo(PlayerScore p)
    {
        if (this.score == p.score)
        {
            return 0;
        }
        else if (this.score > p.score)
        {
            return -1;
        }
        else
        {
            return 1;
        }
    }
}
