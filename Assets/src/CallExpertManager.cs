/*
 * Places and tracks a call to an expert. Callers set the public order and expert fields, then
 * SetViewActive(true) sends a call request and shows the expert's name and icon.
 * SetViewActive(false) sends a cancel request and slides the panel out. While the component exists
 * the shared heartbeat flag stays on, and every two seconds an active panel polls the call state.
 * A state of "1" closes the panel with a tip, and a state of "4" with a room id loads a scene and
 * joins that room.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CallExpertManager : MonoBehaviour
{
    public string orderId = "";
    public string orderTYpe = "";
    public string expertId = "";
    public string assistOrderId = "";
    public string expertName = "";
    public string expertHeadico = "";
    private Transform mRoot;
    /// <summary>
    /// Looks up the Root child on first use and caches it.
    /// </summary>
    Transform Root
    {
        get {
            if (mRoot == null)
            {
                mRoot = transform.transform.Find("Root");
            }
            return mRoot;
        }
    }
    void Start()
    {
        // The heartbeat flag is turned on here and off in OnDestroy, with its timer restarted now.
        ServerMessManager.isHeartBeat = true;
        ServerMessManager.heartBeatTime = Time.realtimeSinceStartup;
        InvokeRepeating("UpdataCallState", 2.0f, 2.0f);
    }
    void OnDestroy()
    {
        ServerMessManager.isHeartBeat = false;
    }
    public void SetViewActive(bool _active)
    {
        var x = _active ? Screen.width / 2 : Screen.width * 1.5f;
        if (_active)
        {
            gameObject.SetActive(true);
            // On a failed request the panel closes again and the server's message is shown for
            // three seconds.
            CallExpert(true, (res, mess) =>
            {
                if (!res)
                {
                    SetViewActive(false);
                    UIManagerOld.Ins.ShowTips(mess, 3.0f);
                }
            });
            InitCallUI();
        }
        else
        {
            CallExpert(false);
        }
        // The object is deactivated only after the slide-out completes, so the closing move stays
        // visible.
        Root.DOMoveX(x, 0.3f).OnComplete(() => {
            if (!_active)
            {
                gameObject.SetActive(false);
            }
        });
    }
    /// <summary>
    /// Name and icon URL are cleared after use; a later open without new values keeps the previous
    /// text and falls back to the default sprite.
    /// </summary>
    public void InitCallUI()
    {
        if (expertName != "")
        {
            Root.Find("Text").GetComponent<Text>().text = "正在呼叫" + expertName + "请稍等...";
            expertName = "";
        }
        var Icon = Root.Find("Icon").GetComponent<Image>();
        var userIcon = Root.Find("Icon/Image").GetComponent<Image>();
        if (expertId != "" && expertHeadico != "")
        {
            ServerMessManager.Ins.AddHeadIcon(expertId, expertHeadico, userIcon);
            expertHeadico = "";
        }
        else
        {
            userIcon.sprite = Icon.sprite;
        }
    }
    //呼叫专家
    public void CallExpert(bool call = true, Action<bool,string> callBack = null)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("userUniqueCode", SYLoadManager.Ins.MainUserInfo.F_UniqueCode);
        dic.Add("expertUniqueCode", expertId);
        dic.Add("roleType", SYLoadManager.Ins.MainUserInfo.F_UserRole);
        dic.Add("orderId", orderId);
        dic.Add("orderType", orderTYpe);
        dic.Add("assistOrderId", assistOrderId);
        dic.Add("callFlag", call ? "1" : "0");
        dic.Add("assistType", "003");

        ServerMessManager.Ins.UserAndExpertCall(dic, (res) => {
            var result = res.state == "success";
            callBack?.Invoke(result,res.message);
        });
    }
    //查询通话状态
    void UpdataCallState()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("companyName", SYLoadManager.Ins.MainUserInfo.F_UserCompany);
        dic.Add("teamId", "");
        dic.Add("userUniqueCode", SYLoadManager.Ins.MainUserInfo.F_UniqueCode);
        dic.Add("expertAreaIds", "");
        dic.Add("expertProductIds", "");
        dic.Add("expertProductTypeIds", "");
        dic.Add("pageSize", "1");
        dic.Add("pageNo", "1");

        ServerMessManager.Ins.UserWaiting(dic, (info) => {
            if (info.state != "success" || string.IsNullOrEmpty(info.data)) return;
            UserInfo us = JsonUtility.FromJson<UserInfo>(info.data);
            switch (us.F_UsingMark)
            {
                case "1":
                    SetViewActive(false);
                    UIManagerOld.Ins.ShowTips("对方已挂断", 3.0f);
                    break;
                case "3":
                    break;
                case "4":
                    if (us.F_RoomId != null && us.F_RoomId != "")
                    {
                        JoinRoom(us.F_RoomId);
                    }
                    break;
            }
        });
    }
    //加入房间
    void JoinRoom(string room)
    {
        // The room is joined only in the callback, after the scene has loaded.
        SYLoadManager.Ins.LoadScene(MyScene.UserListScene, () => {
            SYPubRoomManager.Ins.JoinRoom(room);
        });
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
