/*
 * Fills one row of a ranking list with six text values. SetItemValue looks up the Text children by
 * name on every call before assigning them, so it works even before Start has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankItemView : MonoBehaviour
{
    public com.fennerel.Messages.MessageManager messageManager;
    Text rankText,nameText,bestCountText,killCountText,playCountText,bestProportionText;
	// Use this for initialization
	void Start () {
		
	}

    /// <summary>
    /// Child names must match exactly; a missing child makes Find return null and GetComponent
    /// throw.
    /// </summary>
    void Init()
    {
        rankText = transform.Find("RankText").GetComponent<Text>();
        nameText = transform.Find("NameText").GetComponent<Text>();
        bestCountText = transform.Find("BestCountText").GetComponent<Text>();
        killCountText = transform.Find("KillCountText").GetComponent<Text>();
        playCountText = transform.Find("PlayCount").GetComponent<Text>();
        bestProportionText = transform.Find("BestProportion").GetComponent<Text>();
    }

    /// <summary>
    /// The proportion gets a percent sign appended without formatting, so "12.5" shows as "12.5%".
    /// </summary>
    public void SetItemValue(string rank,string name,string bestCount,string killCount,string playCount,string bestProportion)
    {
        Init();
        rankText.text = rank;
        nameText.text = name;
        bestCountText.text = bestCount;
        killCountText.text = killCount;
        playCountText.text = playCount;
        bestProportionText.text = bestProportion+"%";
    }
}
