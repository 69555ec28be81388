/*
 * Waiting screen shown while the user is alone in a room. While it is enabled, a heartbeat loop
 * calls ServerManager.HeartBeat with at most one request pending, once every
 * Config.Time_Get_ExpertList_HeartBeat seconds. It ends the call with Agora_AllUserIsLeave after
 * more than 20 passes, or when a reply shows the user is no longer in a room. An event named
 * "Agora_OnUserJoin" hides the screen, and disabling it stops the loop and removes that listener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIWaitOthersInRoom : UIBase
{
    public const string NAME = "UIWaitOthersInRoom";
    private float _lastHearBeatTime;
    private int waitCount;
    void Start()
    {
    }

    private void OnEnable()
    {
        waitCount = 0;
        StartCoroutine(HeartBeat());
        EventCenter.AddEventListener("Agora_OnUserJoin", OnWaitFinsh);
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        EventCenter.RemoveEventListener("Agora_OnUserJoin", OnWaitFinsh);
    }

    IEnumerator HeartBeat()
    {
        // True when no heartbeat request is pending. It starts true, so the first pass sends one.
        bool isHttpRetrun = true;
        _lastHearBeatTime = Time.realtimeSinceStartup;
        while (true)
        {
            waitCount++;
            // Counts loop passes, not replies, so the call ends on the 21st pass after 20 waits,
            // e.g. about 60 seconds with a 3-second interval.
            if (waitCount > 20)
            {
                Debug.Log("WaitOthers：等待超时，通话结束");
                EventCenter.DispatchEvent(ConstMsg.Agora_AllUserIsLeave);
                StopAllCoroutines();
                yield break;
            }

            System.Action<bool, object> onHttpRetruen = (succ, obj) =>
            {
                if (succ)
                {
                    _lastHearBeatTime = Time.realtimeSinceStartup;
                    CheckUseingMask(obj as UserInfo);
                }
                isHttpRetrun = true;
            };
            // Skips sending while a reply is still pending, so slow replies don't pile up
            // requests.
            if (isHttpRetrun)
            {
                Debug.LogWarning("心跳消息  " + Time.realtimeSinceStartup);
                ServerManager.HeartBeat(onHttpRetruen);
                isHttpRetrun = false;
            }

            yield return new WaitForSeconds(Config.Time_Get_ExpertList_HeartBeat);
            continue;
        }
    }

    /// <summary>
    /// 检查正在使用的状态，不为4或7则表示房间已解散
    /// </summary>
    private void CheckUseingMask(UserInfo _info)
    {
        if (_info.F_UsingMark != UserMark.InRoom && _info.F_UsingMark != UserMark.InRoom_QiangDan)
        {
            Debug.Log("WaitOthers：房间已解散");
            EventCenter.DispatchEvent(ConstMsg.Agora_AllUserIsLeave);
            // Also ends the HeartBeat loop, which runs as a coroutine on this component.
            StopAllCoroutines();
        }
    }

    /// <summary>
    /// 当房间内有新成员加入则关闭等待界面
    /// </summary>
    void OnWaitFinsh(object obj = null)
    {
        Hide();
    }
    
    void OnApplicationFocus(bool focus)
    {
        _lastHearBeatTime = Time.realtimeSinceStartup;
    }

    void OnApplicationPause(bool pause)
    {
        _lastHearBeatTime = Time.realtimeSinceStartup;
    }

}
