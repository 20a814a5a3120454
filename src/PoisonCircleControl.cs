/*
 * Runs the shrinking outer circle of a round over Photon. Only the master client, or a client with
 * IsDebug set, advances the timers. After the opening countdown, each stage waits and then
 * ChangeMax interpolates the outer circle toward the inner circle's radius and position. When a
 * stage ends, the next inner radius is taken from circleR and a new inner centre is picked at
 * random inside the p_array polygon. All of this lives in the Serialize fields and timers, which
 * OnPhotonSerializeView writes on one side and reads on the others. On every client, Update copies
 * them onto the two circle objects, and notices go out through the SetPoisonMessage RPC.
 */
using System;
using System.Linq;
using UnityEngine;

public class PoisonCircleControl : Photon.PunBehaviour, IPunObservable
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static PoisonCircleControl Instance;//实例化

    public HeGizmosCircle maxCircle;//毒圈
    public HeGizmosCircle minCircle;//安全区
    public float moveTime=0;
    public UnityEngine.UI.Slider waitTimeSlider;
    public float waitTimeMax=1;
    public float waitTime=1;
    /// <summary>
    /// oldPosi and oldCircleR are the start point of the current shrink; they are reset each time a
    /// stage finishes.
    /// </summary>
    private Vector3 oldPosi;
    private float oldCircleR;
    /// <summary>
    /// speedvalues[index] turns moveTime into the interpolation t, and a stage ends once t passes
    /// 1. For example, a value of 0.05 finishes after 20 units of moveTime. It is indexed like
    /// circleR, so it needs at least as many entries.
    /// </summary>
    public float[] speedvalues;//每次增量的速度特性
    /// <summary>
    /// circleR holds the inner radius for each stage, selected by index.
    /// </summary>
    public int[] circleR;
    public int index;

    public bool isChanging;//是否正在缩小

    public bool IsDebug=false;//是否为调试状态

    public Transform[] p_array;//多边形顶点数组
    public Transform testCheck;//测试是否在多边形内

    private float beginShowTime=35;//开局时35s展示白圈
    private bool beginShow=true;//保证只说一次

    /// <summary>
    /// 序列化参数
    /// </summary>
    private float SerializeMaxValue;
    private float SerializeMinValue;
    private Vector3 SerializeMaxPosi;
    private Vector3 SerializeMinPosi;
    private bool SerializeIsShow;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The starting radius is fixed at 450 here, whatever the inspector holds.
        maxCircle.radius = 450f;
        oldCircleR = maxCircle.radius;
        SerializeMaxValue = 450f;
        SerializeMaxPosi = oldPosi = maxCircle.transform.position;
        waitTime = waitTimeMax;
        SerializeMinValue = circleR[index];

        // Only the master picks the first inner centre; other clients receive SerializeMinPosi
        // through the stream. With circleR[0] = 150, the value passed is 280, so each axis offset
        // stays within ±196.
        if (PhotonNetwork.isMasterClient || IsDebug) //若自己为主机
        {
            //随机坐标，保证内部圈在外部圈内而且不会超出多边形边界
            GetRandomMinPosi(maxCircle.radius - SerializeMinValue - 20f);
        }
    }

    /// <summary>
    /// 通知消息（所有人都可以接收），超出范围的人会播放通知音效
    /// </summary>
    /// <param name="msg"></param>
    [PunRPC]
    public void SetPoisonMessage(string msg)
    {
        LiveErrorMessageUI.GetInstance().ShowErrorMessage(msg, 5);
    }

    /// <summary>
    /// 更新毒圈相关信息
    /// </summary>
    void Update()
    {
        if (PhotonNetwork.isMasterClient || IsDebug) //如果是主客户端，则进行计算毒圈进程
        {
            //开局白圈展示
            if (beginShowTime > 0)
            {
                // This countdown uses LiveGameManager's server delta time, not Time.deltaTime.
                beginShowTime -= LiveGameManager.Instance.GetServerDeltaTime();
            }
            else
            {
                // beginShow is serialized, so a client that later becomes master will not send the
                // opening notice again.
                if (beginShow)
                {
                    beginShow = false;
                    photonView.RPC("SetPoisonMessage", PhotonTargets.All, new object[] { "白圈已刷新，红圈还有" + waitTime + "秒开始扩散。" });
                }
                // SerializeIsShow is serialized so that non-master clients also activate both
                // circles in the check below.
                if (!SerializeIsShow)
                {
                    SerializeIsShow = true;
                }

                //等待一段时间
                if (waitTime > 0)
                {
                    waitTime -= LiveGameManager.Instance.GetServerDeltaTime();
                    isChanging = false;
                }
                else
                {
                    // isChanging is false for the whole wait, so the start notice is sent once per
                    // stage, on the first frame after the wait runs out.
                    if (!isChanging)
                    {//告知大家开始缩小
                        photonView.RPC("SetPoisonMessage", PhotonTargets.All, new object[] { "红圈开始扩散，请尽快进入白圈内。" });
                    }
                    ChangeMax();//缩小
                    isChanging = true;
                }
            }
        }

        if(SerializeIsShow && !maxCircle.gameObject.activeInHierarchy)
        {
            maxCircle.gameObject.SetActive(true);
            minCircle.gameObject.SetActive(true);
        }


        if (isChanging && !PhotonNetwork.isMasterClient)
        {//若在主客户端，则不用平滑
            // Non-master clients ease toward the received values at a rate of deltaTime × 4, which
            // hides gaps between stream updates.
            maxCircle.radius = Mathf.Lerp(maxCircle.radius, SerializeMaxValue, Time.deltaTime * 4);
            maxCircle.transform.position = Vector3.Lerp(maxCircle.transform.position, SerializeMaxPosi, Time.deltaTime * 4);
        }
        else if (isChanging && PhotonNetwork.isMasterClient)
        {
            // The master applies its own computed values directly.
            maxCircle.radius = SerializeMaxValue;
            maxCircle.transform.position = SerializeMaxPosi;
        }
        else if (!isChanging)
        {
            // Between shrinks, every client snaps to the serialized values.
            maxCircle.radius = SerializeMaxValue;
            maxCircle.transform.position = SerializeMaxPosi;
        }
        //更新倒计时进度条
        if (waitTimeSlider)
        {
            // This mirrors the per-stage wait set in ChangeMax. For example, with waitTimeMax 60
            // and index 2, stageWaitTime = 60 - 27.6 = 32.4, and the bar fills as waitTime counts
            // down from 32.4.
            float stageWaitTime = (waitTimeMax-(index * waitTimeMax * 0.23f));
            waitTimeSlider.value = (stageWaitTime - waitTime) / stageWaitTime;
        }
        //更新白圈圈信息
        minCircle.radius = SerializeMinValue;
        // The inner circle always snaps, with no smoothing.
        minCircle.transform.position = SerializeMinPosi;

        //小于200则显示
        if (SerializeMaxValue < 200f)
        {
            // The outer circle becomes visible once its radius drops below 200, even before
            // SerializeIsShow is set.
            if (!maxCircle.gameObject.activeInHierarchy)
            {
                maxCircle.gameObject.SetActive(true);
            }
        }

        //Debug测试代码
        if (Input.GetKeyDown("t"))
        {
            // Runs on every client when T is pressed, so testCheck and p_array must be assigned;
            // it logs only when testCheck is inside the polygon.
            Vector2 vec = new Vector2(testCheck.transform.position.x, testCheck.transform.position.z);
            Vector2[] p_arraym = new Vector2[p_array.Length];
            for (int i = 0; i < p_arraym.Length; i++)
            {
                p_arraym[i] = new Vector2(p_array[i].position.x, p_array[i].position.z);
            }
            if (IsPointInPolygon(vec, p_arraym))
            {
                Debug.Log("重置数据");
            }
        }
    }

    void ChangeMax()
    {
        //缩圈
        moveTime += Time.deltaTime;
        // t keeps growing past 1, but Lerp clamps it, so the outer circle settles exactly on the
        // inner one.
        float t = moveTime * speedvalues[index];
        SerializeMaxValue = Mathf.Lerp(oldCircleR, minCircle.radius, t);
        SerializeMaxPosi = Vector3.Lerp(oldPosi, minCircle.transform.position, t);

        // On the last stage the index no longer advances; ChangeMax keeps running and the circle
        // stays on the final inner circle.
        if (t > 1 && index <(circleR.Length-1))
        {
            moveTime = 0;
            // Each stage's wait is 23% of waitTimeMax shorter than the one before. With
            // waitTimeMax 60, moving to index 1 gives 60 − 13.8 = 46.2.
            waitTime = waitTimeMax-((index+1) * waitTimeMax * 0.23f);
            // The circle's current position and radius become the start point of the next shrink.
            oldPosi = maxCircle.transform.position;
            oldCircleR = maxCircle.radius;
            Debug.Log("缩圈完毕");
            index++;
            SerializeMinValue = circleR[index];
            // The new centre is limited by the outer radius minus the new inner radius, so the
            // inner circle fits inside the current outer circle.
            GetRandomMinPosi(maxCircle.radius - SerializeMinValue);
            photonView.RPC("SetPoisonMessage", PhotonTargets.All, new object[] {"红圈还有" + waitTime + "秒开始扩散。" });
        }
    }
    /// <summary>
    /// 随机内部白圈坐标
    /// </summary>
    /// <param name="value"></param>
    void GetRandomMinPosi(float value)
    {
        /**
         * 随机生成点，判断点是否在多边形内
         * 
         * */
        float x = value * Mathf.Cos(UnityEngine.Random.Range(0f, 500f)) * 0.7f;
        float z = value * Mathf.Sin(UnityEngine.Random.Range(0f, 500f)) * 0.7f;

        SerializeMinPosi = new Vector3(x + maxCircle.transform.position.x, 1, z + maxCircle.transform.position.z);
        // This rerolls recursively while the point lies outside the p_array polygon, the play
        // area's boundary.
        Check(value);
    }

    /// <summary>
    /// 检查坐标数据
    /// </summary>
    /// <param name="value"></param>
    void Check(float value)
    {
        // The 2D polygon is rebuilt from the vertices' x and z on every call, so moved vertex
        // transforms are taken into account.
        Vector2 vec = new Vector2(SerializeMinPosi.x, SerializeMinPosi.z);
        Vector2[] p_arraym = new Vector2[p_array.Length];
        for (int i = 0; i < p_arraym.Length; i++)
        {
            p_arraym[i] = new Vector2(p_array[i].position.x, p_array[i].position.z);
        }
        if (!IsPointInPolygon(vec, p_arraym))
        {
            GetRandomMinPosi(value);
            Debug.Log("重置数据");
        }
    }
    
    #region 序列化

    /// <summary>
    /// The SendNext and ReceiveNext sequences must match in order and type for all 13 values. A
    /// field added on one side must be added on the other. Because timers and flags are sent too, a
    /// client that becomes master continues from the same state.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(SerializeMaxValue);
            stream.SendNext(SerializeMinValue);
            stream.SendNext(SerializeMaxPosi);
            stream.SendNext(SerializeMinPosi);
            stream.SendNext(index);
            stream.SendNext(isChanging);
            stream.SendNext(waitTime);
            stream.SendNext(moveTime);
            stream.SendNext(beginShowTime);
            stream.SendNext(beginShow);
            stream.SendNext(SerializeIsShow);
            stream.SendNext(oldCircleR);
            stream.SendNext(oldPosi);
        }
        else
        {
            SerializeMaxValue = (float)stream.ReceiveNext();
            SerializeMinValue = (float)stream.ReceiveNext();
            SerializeMaxPosi = (Vector3)stream.ReceiveNext();
            SerializeMinPosi = (Vector3)stream.ReceiveNext();
            index = (int)stream.ReceiveNext();
            isChanging = (bool)stream.ReceiveNext();
            waitTime = (float)stream.ReceiveNext();
            moveTime = (float)stream.ReceiveNext();
            beginShowTime = (float)stream.ReceiveNext();
            beginShow = (bool)stream.ReceiveNext();
            SerializeIsShow = (bool)stream.ReceiveNext();
            oldCircleR = (float)stream.ReceiveNext();
            oldPosi = (Vector3)stream.ReceiveNext();
        }
    }
    #endregion

    //射线交点奇偶规则，入参点p和多边形的顶点数组: 射线交点为奇，则点p在多边形内
    public bool IsPointInPolygon(Vector2 point, Vector2[] polygon)
    {
        // Even-odd ray test toward +x. Each edge is visited once, starting with the closing edge
        // from the last vertex to the first. An edge toggles the flag when it straddles the
        // point's y and crosses to the right of the point. For the square (0,0),(2,0),(2,2),(0,2)
        // and the point (1,1), only the edge at x = 2 toggles, so the result is true. The straddle
        // test skips horizontal edges before the division. The array must not be empty.
        int nCount = polygon.Length; int iCount = 0; bool iFlag = false;
        float pointX = point.x;
        float pointY = point.y;
        float nPointX1, nPointY1, nPointX2, nPointY2;
        Vector2 vector;
        vector = polygon[nCount - 1];
        nPointX2 = vector.x; nPointY2 = vector.y;
        while (iCount < nCount)
        {
            nPointX1 = nPointX2;
            nPointY1 = nPointY2;
            vector = polygon[iCount++];
            nPointX2 = vector.x;
            nPointY2 = vector.y;
            iFlag ^= ((nPointY2 > pointY) != (nPointY1 > pointY)) && (pointX - nPointX2) < (pointY - nPointY2) * (nPointX1 - nPointX2) / (nPointY1 - nPointY2);
        }
        return iFlag;
    }
}
