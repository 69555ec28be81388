/*
 * Runs three repeating server polls on one component: a heartbeat and two user-list loops. Each
 * loop is a coroutine started by name and guarded by a static flag, so a second start is refused
 * with an alert and Stop_* must run before a restart, while StopAllTimers clears every flag and
 * coroutine at once. Each loop keeps at most one request in flight by gating on a local flag that
 * its callback sets again. The list loops copy the caller and waiter fields of each reply into
 * DataManager.userInfo, turn the change in F_UsingMark into UI changes and broadcast the lists
 * through EventCenter. The heartbeat loop tracks when the last successful reply came and, once
 * that is older than the timeout, stops all loops and shows a reconnect screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary> 
/// 悬浮 + 轮询消息 
/// </summary>
public class MsgPolling : MonoBehaviour {

    /// <summary>
    /// Set by Awake and returned by GetInstance; if several components wake, the last one is
    /// returned.
    /// </summary>
    static MsgPolling _instance;

    /// <summary>
    /// Static, so the running state is shared by every MsgPolling; each flag is true from its
    /// Start_* call until its Stop_* call or StopAllTimers.
    /// </summary>
    static bool isDoing_Start_GetUserLIst_CanHelpOthers = false;
    static bool isDoing_Start_GetUserList_PublishHelpMsg = false;
    static bool isDoing_Start_HeartBeat = false;

    /// <summary>
    /// Realtime of the last successful heartbeat reply, or of the latest focus or pause change;
    /// HeartBeat compares it against Config.Time_HeartBeat_Timeout.
    /// </summary>
    float _lastHearBeatTime;

    void Awake()
    {
        _instance = this;
    }

    //  停止心跳、轮询
    public void StopAllTimers()
    {
        isDoing_Start_GetUserLIst_CanHelpOthers = false;
        isDoing_Start_GetUserList_PublishHelpMsg = false;
        isDoing_Start_HeartBeat = false;
        // StopAllCoroutines ends every coroutine on this component, which is why all three flags
        // are cleared together with it.
        StopAllCoroutines();
    }

    public static MsgPolling GetInstance()
    {
        return _instance;
    }

    #region ---------------心跳消息--------------

    public void Start_GetUserLIst_CanHelpOthers()
    {
        // A second start while the loop runs is refused, since a second coroutine would poll in
        // parallel; a restart needs Stop_GetUserLIst_CanHelpOthers first.
        if (isDoing_Start_GetUserLIst_CanHelpOthers)
        {
            Alert.Show("未知错误CanHelpOthers");
            return;
        }
        isDoing_Start_GetUserLIst_CanHelpOthers = true;
        // Started by its name string because Unity's StopCoroutine(string) only stops coroutines
        // that were started by name.
        StartCoroutine("GetUserList_CanHelpOthers");
    }

    public void Stop_GetUserLIst_CanHelpOthers()
    {
        isDoing_Start_GetUserLIst_CanHelpOthers = false;
        StopCoroutine("GetUserList_CanHelpOthers");
    }

    public void Start_GetUserList_PublishHelpMsg()
    {
        if (isDoing_Start_GetUserList_PublishHelpMsg)
        {
            Alert.Show("未知错误PublishHelpMsg");
            return;
        }
        isDoing_Start_GetUserList_PublishHelpMsg = true;
        StartCoroutine("GetUserList_PublishHelpMsg");
    }
    public void Stop_GetUserList_PublishHelpMsg()
    {
        isDoing_Start_GetUserList_PublishHelpMsg = false;
        StopCoroutine("GetUserList_PublishHelpMsg");
    }
    public void Start_HeartBeat()
    {
        if (isDoing_Start_HeartBeat)
        {
            Alert.Show("未知错误HeartBeat");
            return;
        }
        isDoing_Start_HeartBeat = true;
        StartCoroutine("HeartBeat");
    }

    public void Stop_HeartBeat()
    {
        isDoing_Start_HeartBeat = false;
        StopCoroutine("HeartBeat");
    }

    //专家心跳请求出错
    public void callback_alert_heartbeatErr()
    {
        // Only loops whose flag is set are restarted, so a loop stopped on purpose stays stopped.
        Tips.Show("与服务器重连中...");
        if (isDoing_Start_GetUserLIst_CanHelpOthers)
        {
            Stop_GetUserLIst_CanHelpOthers();
            // StartCoroutine adds a new loop without stopping the old one, so the running loop
            // is stopped before this restart or two copies would poll.
            Start_GetUserLIst_CanHelpOthers();
        }
        if (isDoing_Start_GetUserList_PublishHelpMsg)
        {
            Stop_GetUserList_PublishHelpMsg();
            Start_GetUserList_PublishHelpMsg();
        }
        if (isDoing_Start_HeartBeat)
        {
            Stop_HeartBeat();
            Start_HeartBeat();
        }
    }

    //心跳
    IEnumerator HeartBeat()
    {
        // True while no request is in flight; the callback sets it back, so a slow reply delays
        // the next request instead of piling up calls.
        bool isHttpRetrun = true;
        _lastHearBeatTime = Time.realtimeSinceStartup;
        while (true)
        {
            // Only successful replies move _lastHearBeatTime, so failed replies count toward the
            // timeout: a last success at 100 s with a timeout of 30 s ends the loop at the first
            // check after 130 s.
            if (Time.realtimeSinceStartup - _lastHearBeatTime > Config.Time_HeartBeat_Timeout)
            {
                // Stops this loop and both list loops, but the static flags stay set, so later
                // Start_* calls are refused until Stop_* or StopAllTimers clears them.
                StopAllCoroutines();
                Tips.Hide();
                // Wider-than-tall screens get the PC layout of the reconnect screen.
                if (Screen.width > Screen.height)
                    UIManager.Show("UIReconnectServerPc");
                else
                    UIManager.Show("UIReconnectServer");
                break;
            }

            // A new delegate is built on each pass, but every one captures the same local
            // isHttpRetrun, so the one held by the pending call reopens the gate.
            Action<bool, System.Object> cb = delegate (bool succ, System.Object obj)
            {

                if (succ)
                {
                    _lastHearBeatTime = Time.realtimeSinceStartup;
                    Tips.Hide();
                }
                isHttpRetrun = true;
            };
            if (isHttpRetrun)
            {
                Debug.LogWarning("心跳消息  " + Time.realtimeSinceStartup);
                ServerManager.HeartBeat(cb);
                isHttpRetrun = false;
            }

            // The loop wakes every Config.Time_HeartBeat seconds; while a request is still pending
            // a pass only checks the timeout.
            yield return new WaitForSeconds(Config.Time_HeartBeat);
        }
    }

    //回访专家列表
    IEnumerator GetUserList_CanHelpOthers()
    {
        bool isHttpRetrun = true;
        while (true)
        {
            Action<bool, System.Object> cb = delegate (bool succ, System.Object obj)
            {
                isHttpRetrun = true;
                if (succ)
                {
                    // Only the call-state fields are copied into the shared DataManager.userInfo;
                    // the user list reaches listeners through the event below.
                    UserInfo u = obj as UserInfo;

                    DataManager.userInfo.F_UsingMark = u.F_UsingMark;
                    DataManager.userInfo.F_RoomId = u.F_RoomId;
                    DataManager.userInfo.F_WaitAccount = u.F_WaitAccount;
                    DataManager.userInfo.F_WaitHeaderUrl = u.F_WaitHeaderUrl;
                    DataManager.userInfo.F_WaitName = u.F_WaitName;
                    DataManager.userInfo.F_AskerAccount = u.F_AskerAccount;
                    DataManager.userInfo.F_AskerName = u.F_AskerName;
                    DataManager.userInfo.F_AskerHeaderUrl = u.F_AskerHeaderUrl;
                    DataManager.userInfo.F_AskerCompany = u.F_AskerCompany;
                    DataManager.userInfo.F_AskerDepartment = u.F_AskerDepartment;

                    // Runs after the copy because it reads the new F_UsingMark from
                    // DataManager.userInfo.
                    ProcessUserMark();

                    EventCenter.DispatchEvent("Refresh_UserList_CanHelpOthers", u.otherRoleList);

                }
                else
                {
                    Debug.LogError("00--> " + obj);
                }

            };
            if (isHttpRetrun)
            {
                Debug.LogWarning("专家列表消息  " + Time.realtimeSinceStartup);
                // The count of 50 and the DataManager search filters are read at each request, so
                // a filter change takes effect on the next poll.
                ServerManager.GetUserList_CanHelpOthers_New(cb, 50, DataManager.Search_Division, DataManager.Search_Org, DataManager.Search_Area, DataManager.Search_Name, DataManager.Search_onlineFlag);
                isHttpRetrun = false;
            }
            yield return new WaitForSeconds(Config.Time_Get_ExpertList_HeartBeat);
        }
    }

    //处理服务端返回的标记
    void ProcessUserMark()
    {
        // Marks shift by one on each reply, so when the mark is unchanged LastUserMark equals
        // CurUserMark; transitions are found by comparing the two.
        DataManager.LastUserMark = DataManager.CurUserMark;
        DataManager.CurUserMark = DataManager.userInfo.F_UsingMark;

        switch (DataManager.CurUserMark)
        {
            // Handled on every reply that carries "4" or "7", not only on change, so all panels
            // are hidden and the room menu is shown again on each poll while the mark stays.
            case "4":
            case "7"://回访专家向被回访者发起回访
                Tips.Hide();
                UIManager.HideAll();

                if (DataManager.runPlatform == Platform.PHONE)
                    UIManager.Show("UIRoomMenu");
                else
                    UIManager.Show("UIRoomMenuPC");
                break;
            // Acts only on the reply where the mark moves from "1" to "3" or "5"; the isShow
            // checks keep an open answer panel from being shown twice.
            case "3":
            case "5":
                {
                    if (DataManager.LastUserMark == "1")
                    {
                        if (Screen.width > Screen.height)
                        {
                            if (!UIManager.isShow("UIAnswerPc"))
                                UIManager.Show("UIAnswerPc");
                        }
                        else
                        {
                            if (!UIManager.isShow("UIAnswer"))
                                UIManager.Show("UIAnswer");
                        }
                    }

                }
                break;
            // The text sent depends on the previous mark: "5" then "1" sends the
            // invitation-cancelled text, "3" or "2" then "1" sends the hung-up text, and any other
            // earlier mark sends nothing.
            case "1"://呼叫中状态下被叫对方取消呼叫
                if (DataManager.LastUserMark == "3")
                {
                    EventCenter.DispatchEvent("Msg_Other_Cancle_Call", "对方已挂断");
                }
                else if (DataManager.LastUserMark == "5")
                {
                    EventCenter.DispatchEvent("Msg_Other_Cancle_Call", "对方已取消邀请");
                }
                else if (DataManager.LastUserMark == "2")
                {
                    EventCenter.DispatchEvent("Msg_Other_Cancle_Call", "对方已挂断");
                }
                break;
            default:
                break;
        }
    }

    //请求服务端专家列表
    IEnumerator GetUserList_PublishHelpMsg()
    {
        bool isHttpRetrun = true;
        while (true)
        {
            Action<bool, System.Object> cb = delegate (bool succ, System.Object obj)
            {
                isHttpRetrun = true;
                if (succ)
                {
                    UserInfo u = obj as UserInfo;
                    DataManager.userInfo.F_UsingMark = u.F_UsingMark;
                    DataManager.userInfo.F_RoomId = u.F_RoomId;
                    DataManager.userInfo.F_WaitAccount = u.F_WaitAccount;
                    DataManager.userInfo.F_WaitHeaderUrl = u.F_WaitHeaderUrl;
                    DataManager.userInfo.F_WaitName = u.F_WaitName;
                    DataManager.userInfo.F_AskerAccount = u.F_AskerAccount;
                    DataManager.userInfo.F_AskerName = u.F_AskerName;
                    DataManager.userInfo.F_AskerHeaderUrl = u.F_AskerHeaderUrl;
                    DataManager.userInfo.F_AskerCompany = u.F_AskerCompany;
                    DataManager.userInfo.F_AskerDepartment = u.F_AskerDepartment;

                    ProcessExpertMark();

                    EventCenter.DispatchEvent("Refresh_UserList_PublishHelpMsg", u.otherRoleList);
                    // Besides the list, the reply's user counts and its search user list go out on
                    // events of their own.
                    EventCenter.DispatchEvent("Refresh_Common_Data", u.userCountData);
                    EventCenter.DispatchEvent("Refresh_UserList_Txl", u.searchUserList);
                }
                else
                {
                    Debug.LogError("00--> " + obj);
                }

            };
            if (isHttpRetrun)
            {
                // Cleared before the call, so a callback that runs at once still leaves the gate
                // open for the next pass.
                isHttpRetrun = false;
                Debug.LogWarning("巡诊列表消息   " + Time.realtimeSinceStartup);
                ServerManager.GetUserList_PublishHelpMsg(cb, DataManager.Search_roleType, DataManager.Search_Division, DataManager.Search_Org, DataManager.Search_Area, DataManager.Search_Name, DataManager.Search_onlineFlag, DataManager.Search_queryFlag, 50);
            }

            yield return new WaitForSeconds(Config.Time_Get_PreemptUserList_HeartBeat);
        }
    }

    //处理服务端返回的标记
    void ProcessExpertMark()
    {
        // Same transitions as ProcessUserMark on the same DataManager marks, so with both list
        // loops running, a reply from either loop moves LastUserMark.
        DataManager.LastUserMark = DataManager.CurUserMark;
        DataManager.CurUserMark = DataManager.userInfo.F_UsingMark;

        switch (DataManager.CurUserMark)
        {
            case "4":
            case "7"://回访专家向被回访者发起回访
                Tips.Hide();
                UIManager.HideAll();

                if (DataManager.runPlatform == Platform.PHONE)
                    UIManager.Show("UIRoomMenu");
                else
                    UIManager.Show("UIRoomMenuPC");
                break;
            case "3":
            case "5":
                {
                    if (DataManager.LastUserMark == "1")
                    {
                        if (Screen.width > Screen.height)
                        {
                            if (!UIManager.isShow("UIAnswerPc"))
                                UIManager.Show("UIAnswerPc");
                        }
                        else
                        {
                            if (!UIManager.isShow("UIAnswer"))
                                UIManager.Show("UIAnswer");
                        }
                    }

                }
                break;
            case "1"://呼叫中状态下被叫对方取消呼叫
                if (DataManager.LastUserMark == "3")
                {
                    EventCenter.DispatchEvent("Msg_Other_Cancle_Call", "对方已挂断");
                }
                else if (DataManager.LastUserMark == "5")
                {
                    EventCenter.DispatchEvent("Msg_Other_Cancle_Call", "对方已取消邀请");
                }
                else if (DataManager.LastUserMark == "2")
                {
                    EventCenter.DispatchEvent("Msg_Other_Cancle_Call", "对方已挂断");
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Resetting the timestamp on a focus or pause change measures the heartbeat timeout from that
    /// moment, so time around such a change is not counted as missed replies.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        _lastHearBeatTime = Time.realtimeSinceStartup;
    }

    void OnApplicationPause(bool pause)
    {
        _lastHearBeatTime = Time.realtimeSinceStartup;
    }

    #endregion

}
