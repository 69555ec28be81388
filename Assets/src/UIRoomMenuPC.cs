/*
 * Drives the in-call menu on PC. It wires the chat box, the leave and voice controls, and the
 * shared function buttons from UIMenuControl.mBtnDic to room actions on the inherited mRoomMan.
 * Start must run InitData before AddMenuBtnEvent, which sorts buttons into two lists that mode
 * events later switch as groups. Mode changes arrive through EventCenter events subscribed in
 * OnEnable; they update the inherited mIsAR and mIsDeawInScreen flags and switch those lists
 * again. Leaving goes through one guarded LeaveRoom, whether it is started by a button, the
 * all-users-left event or a retry alert.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///  电脑房间通话菜单
/// </summary>
public class UIRoomMenuPC : UIRoomMenu
{
    public const string NAME = "UIRoomMenuPC";
    private ChatUIManager mChatUI;

    private InputField mChatIpt;
    private Button mChatSendBtn;

    private Button mLeaveRoomBtn;
    private BtnLikeToggle mVoiceTog;

    /// <summary>
    /// Set while an exit request is pending, so a second trigger does not send another request. It
    /// is cleared only when the exit fails.
    /// </summary>
    private bool isLeaveing;

    //无AR显示的按钮
    private List<MenuBtnInfo> mNoArDisBtn = new List<MenuBtnInfo>();
    //屏幕画画下显示的按钮
    private List<MenuBtnInfo> mScreenDisBtn = new List<MenuBtnInfo>();

    // Start is called before the first frame update
    private void Start()
    {
        // InitData resets mIsAR to false and must run first. The loop below reads mIsAR and walks
        // mNoArDisBtn, which AddMenuBtnEvent fills.
        InitData();
        AddMenuBtnEvent();
        foreach (var item in mNoArDisBtn)
        {
            SwitchBtn(item.btn, mIsAR);
        }
    }
    private void OnEnable()
    {
        // Each listener added here is removed in OnDisable, so enabling the panel again does not
        // register a handler twice. Both AR events go to the same handler.
        EventCenter.AddEventListener("Agora_AllUserIsLeave", AllUserIsLeave);
        EventCenter.AddEventListener("Sign_SwitchARMode", GetSwitchARModeMess);
        EventCenter.AddEventListener("Sign_SwitchARUI", GetSwitchARModeMess);
        EventCenter.AddEventListener("Sign_SwitchDrawMode", GetSwitchDrawModeMess);
        EventCenter.AddEventListener("Sign_SetToolMode", GetToolModeMess);
        EventCenter.AddEventListener("Shots_Finish", GetShotsInfo);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("Agora_AllUserIsLeave", AllUserIsLeave);
        EventCenter.RemoveEventListener("Sign_SwitchARMode", GetSwitchARModeMess);
        EventCenter.RemoveEventListener("Sign_SwitchARUI", GetSwitchARModeMess);
        EventCenter.RemoveEventListener("Sign_SwitchDrawMode", GetSwitchDrawModeMess);
        EventCenter.RemoveEventListener("Sign_SetToolMode", GetToolModeMess);
        EventCenter.RemoveEventListener("Shots_Finish", GetShotsInfo);
    }

    private void InitData()
    {
        mIsAR = false;
        mChatUI = transform.GetComponentInChildren<ChatUIManager>();
        mChatIpt = TransformEx.FindInChildren(transform, "SendMessRoot/Mess").GetComponent<InputField>();
        mChatSendBtn = TransformEx.FindInChildren(transform, "SendMessRoot/Send").GetComponent<Button>();
        mLeaveRoomBtn = TransformEx.FindInChildren(transform, "UserInfo/FunPanel/LeaveBtn").GetComponent<Button>();
        mVoiceTog = TransformEx.FindInChildren(transform, "UserInfo/FunPanel/Voice").GetComponent<BtnLikeToggle>();

        // Shows the room id from the logged-in user data. LeaveRoom sends this same F_RoomId to
        // the server.
        TransformEx.FindInChildren(transform, "RoomInfo/RoomId/Text").GetComponent<Text>().text = DataManager.userInfo.F_RoomId;

        mChatSendBtn.onClick.AddListener(SendTalkEvent);
        mLeaveRoomBtn.onClick.AddListener(LeaveRoom);
        // BtnLikeToggle takes a single callback by assignment rather than through a listener list.
        // SwitchLocalVoice reads its bool as "muted".
        mVoiceTog.OnValueChange = SwitchLocalVoice;
    }

    /// <summary>
    /// 功能按钮事件
    /// </summary>
    private void AddMenuBtnEvent()
    {
        // Keys without a case here get no handler. AR, Screen and FullScreen join mScreenDisBtn;
        // Revoke, Brush, Arrow, Size and Clear join mNoArDisBtn. No button goes into both lists.
        foreach (var item in UIMenuControl.mBtnDic)
        {
            Button btn = item.Value.btn;
            switch (item.Key)
            {
                case "AR":
                    mScreenDisBtn.Add(item.Value);
                    // AR and Screen share one GroupID, and Brush and Arrow share another. Only the
                    // AR/Screen pair has SetChoice cleared.
                    item.Value.SetChoice = false;
                    item.Value.GroupID = 51;
                    btn.onClick.AddListener(() => { mRoomMan.SwitchARMode(true, false); });
                    break;
                case "Screen":
                    mScreenDisBtn.Add(item.Value);
                    item.Value.SetChoice = false;
                    item.Value.GroupID = 51;
                    btn.onClick.AddListener(() => { mRoomMan.SwitchARMode(false, false); });
                    break;
                case "FrozenScreen":
                    // Passes the opposite of the current draw-in-screen flag.
                    // GetSwitchDrawModeMess keeps that flag current from the Sign_SwitchDrawMode
                    // event.
                    btn.onClick.AddListener(() => { mRoomMan.FrozenScreen(!mIsDeawInScreen); });
                    break;
                case "Revoke":
                    mNoArDisBtn.Add(item.Value);
                    btn.onClick.AddListener(() => { mRoomMan.Revoke(false); });
                    break;
                case "Brush":
                    mNoArDisBtn.Add(item.Value);
                    item.Value.GroupID = 151;
                    btn.onClick.AddListener(() => { mRoomMan.SwitchToolMode(ToolMode.BRUSH); });
                    break;
                case "Arrow":
                    mNoArDisBtn.Add(item.Value);
                    item.Value.GroupID = 151;
                    btn.onClick.AddListener(() => { mRoomMan.SwitchToolMode(ToolMode.SIGN); });
                    break;
                case "Color":
                    // Color looks for its option group under the button's own Mask/Group, while
                    // PointColor looks under a Group beside the button on its parent. Both forward
                    // the chosen id to SwitchToolsColor.
                    AddSignColorBtnEvent(btn.transform.Find("Mask/Group"), (id) => { mRoomMan.SwitchToolsColor(id); });
                    break;
                case "PointColor":
                    AddPointColorBtnEvent(btn.transform.parent.Find("Group"), (id) => { mRoomMan.SwitchToolsColor(id); });
                    break;
                case "Size":
                    mNoArDisBtn.Add(item.Value);
                    AddSizeBtnEvent(btn.transform.Find("Mask/Group"), (id) => { mRoomMan.SwitchToolsSize(id); });
                    break;
                case "Clear":
                    mNoArDisBtn.Add(item.Value);
                    btn.onClick.AddListener(() => { mRoomMan.Revoke(true); });
                    break;
                case "Voice":   //声音
                    btn.onClick.AddListener(() => { Alert.Show("开关声音"); });
                    break;
                case "Flashlight":  //手电筒
                    btn.onClick.AddListener(() => { Alert.Show("手电筒"); });
                    break;
                case "File":    //知识库
                    btn.onClick.AddListener(() => { UIManager.Show("UIFileViewPc", UIFileViewType.ZhiShiKu); });
                    break;
                case "UserList":    //用户列表
                    btn.onClick.AddListener(() => { Alert.Show("用户列表"); });
                    break;
                case "Hangup":  //挂断电话
                    btn.onClick.AddListener(() =>
                    {
                        if (!mInRoom)
                            return;
                        LeaveRoom();
                    });
                    break;
                case "TRData":  //技术参数
                    btn.onClick.AddListener(() => { UIManager.Show("UITRDataPc"); });
                    break;
                case "CallInfo":    //通话信息
                    btn.onClick.AddListener(() => { UIManager.Show("UIRoomCallInfo"); });
                    break;
                case "FullScreen":  //全屏
                    mScreenDisBtn.Add(item.Value);
                    btn.onClick.AddListener(() => { EventCenter.DispatchEvent("Screen_ToFull"); });
                    break;
            }
        }
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);
    }


    // Update is called once per frame
    private void Update()
    {
        //输入框快捷事件
        if (Input.GetKeyDown(KeyCode.Return) && null != mChatSendBtn && mChatSendBtn.gameObject.activeInHierarchy)
        {
            // Return sends the chat message only while the send button is active in the hierarchy,
            // so the key does nothing when that row is hidden.
            SendTalkEvent();
        }
    }

    private void SwitchLocalVoice(bool mute)
    {
        // The toggle value means muted: true turns the local audio stream off, and false turns it
        // on.
        AgoraManager.GetInstance().SetLocalAudioStreams(!mute);
    }

    /// <summary>
    /// 讲话发言
    /// </summary>
    private void SendTalkEvent()
    {
        if (mChatIpt.text == "") return;
        //向服务器发消息
        ServerManager.SendTextAction(DataManager.userInfo.F_UserName + ":" + mChatIpt.text, (res, info) =>
        {
            // On success, info is cast to ChatContent. Only its F_Id is sent to remote users over
            // the Agora stream, while the whole object is dispatched locally to build the chat
            // entry. The box is cleared only on success, so a failed message stays ready to
            // resend.
            if (res)
            {
                ChatContent tempChat = info as ChatContent;
                //向远端发消息
                AgoraStreamMsg.GetInstance().SendTalkMess(tempChat.F_Id);
                //本地生成讲话信息
                EventCenter.DispatchEvent("Chat_SendMess", tempChat);
                mChatIpt.text = "";
            }
            else
            {
                Alert.Show("发送失败：\n" + info);
            }
        });
        // Refocuses the input right after the request is issued, whatever its outcome.
        mChatIpt.ActivateInputField();
    }

    private void AllUserIsLeave(object obj)
    {
        if (!mInRoom)
            return;
        LeaveRoom();
    }

    /// <summary>
    /// 退出房间
    /// </summary>
    private void LeaveRoom()
    {
        if (isLeaveing)
        {
            return;
        }
        isLeaveing = true;
        Tips.Show("退出通话中...");
        Debug.Log("退出通话中");
        ServerManager.ExitRoom((res, data) =>
        {
            Tips.Hide();
            if (res)
            {
                // On success the user is marked free, order data is cleared and every panel is
                // hidden before the next menu opens. isLeaveing is not reset on this path.
                DataManager.CurUserMark = UserMark.Free;
                DataManager.ClearOrderDTO();
                UIManager.HideAll();
                if (DataManager.isExpert)
                {
                    UIManager.Show("UIMainExpertPc");
                    // Experts also see the evaluation panel, fed with DataManager.EvaluationInfo,
                    // only when the returned data's string form is "0".
                    if (data.ToString() == "0")
                    {
                        UIManager.Show("UIExpertEvaluatePc", DataManager.EvaluationInfo);
                    }
                }
                else
                {
                    UIManager.Show("UIUserMenu");
                }
            }
            else
            {
                // Cleared on failure so that the alert's retry, or a later trigger, can pass the
                // guard. The retry is skipped if the room has already been left.
                isLeaveing = false;
                Alert.Show("退出房间异常，请重试\n" + data, () =>
                {
                    if (!mInRoom)
                        return;
                    LeaveRoom();
                });
            }
        }, DataManager.userInfo.F_RoomId);
    }

    /// <summary>
    /// 获取是否打开AR
    /// </summary>
    /// <param name="data"></param>
    private void GetSwitchARModeMess(object data)
    {
        // data must be a key of mBtnDic such as "AR" or "Screen"; any other value makes the
        // indexer throw KeyNotFoundException. mIsAR is true only for "AR": for example, "Screen"
        // sets it false, and every drawing-tool button is switched with false.
        string mode = data as string;
        UIMenuControl.mBtnDic[mode].SetChoiceUI(true);
        ShowChoiceIcon(UIMenuControl.mBtnDic[mode].btn.transform, false);
        mIsAR = mode == "AR";
        foreach (var item in mNoArDisBtn)
        {
            SwitchBtn(item.btn, mIsAR);
        }
    }

    private void GetSwitchDrawModeMess(object data)
    {
        // state[0] is the draw-in-screen flag. In that mode, state[1] picks the confirm control
        // over the tips. Both shot controls are hidden first, so at most one of them ends up
        // visible.
        bool[] state = data as bool[];
        mIsDeawInScreen = state[0];
        UIMenuControl.mBtnDic["FrozenScreen"].ChangeImg(!mIsDeawInScreen);
        UIMenuControl.mBtnDic["Brush"].ChangeImg(!mIsDeawInScreen);
        UIMenuControl.mBtnDic["Brush"].btn.transform.Find("Text").GetComponent<Text>().text = mIsDeawInScreen ? "画笔" : "圆圈";
        mShotsTips.gameObject.SetActive(false);
        mShotsConfirm.gameObject.SetActive(false);
        if (mIsDeawInScreen)
        {
            if (state[1])
            {
                mShotsConfirm.gameObject.SetActive(true);
            }
            else
            {
                mShotsTips.gameObject.SetActive(true);
            }
        }

        // In screen-draw mode the drawing tools are switched with true and the
        // AR/Screen/FullScreen buttons with false. Outside it, the screen buttons get true and the
        // tools follow mIsAR again. The lists hold different buttons, so the order of the loops
        // does not change the result.
        if (mIsDeawInScreen)
        {
            foreach (var item in mNoArDisBtn)
            {
                SwitchBtn(item.btn, true);
            }

            foreach (var item in mScreenDisBtn)
            {
                SwitchBtn(item.btn, !mIsDeawInScreen);
            }
        }
        else
        {
            foreach (var item in mScreenDisBtn)
            {
                SwitchBtn(item.btn, !mIsDeawInScreen);
            }

            foreach (var item in mNoArDisBtn)
            {
                SwitchBtn(item.btn, mIsAR);
            }
        }
    }

    private void GetToolModeMess(object data)
    {
        // data must be a SignDrawInfo. Modes other than BRUSH and SIGN leave the buttons as they
        // are; Brush matches BRUSH and Arrow matches SIGN, as in the clicks set up by
        // AddMenuBtnEvent.
        switch ((data as SignDrawInfo).ToolMode)
        {
            case ToolMode.BRUSH:
                UIMenuControl.mBtnDic["Brush"].SetChoiceUI(true);
                ShowChoiceIcon(UIMenuControl.mBtnDic["Brush"].btn.transform, false);
                break;
            case ToolMode.SIGN:
                UIMenuControl.mBtnDic["Arrow"].SetChoiceUI(true);
                ShowChoiceIcon(UIMenuControl.mBtnDic["Arrow"].btn.transform, false);
                break;
        }
    }
}
