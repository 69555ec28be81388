/*
 * Tracks the other participants of an Agora video channel and routes their stream messages to
 * per-user annotation controllers. EventCenter events drive it: a remote join starts a two-second
 * role poll for that uid, and the role message creates an AgoraUserInfo in mUserDic and a
 * SignControlManager child in mSignConDic, both keyed by uid. Later touch, line, tool, parameter
 * and data messages are looked up by sender uid in those two dictionaries, and some are applied
 * only when the sender targets this device. Local UI calls act on the controller stored under
 * mUid, which exists only after onJoinChannelSuccess, and send matching messages. Freezing the
 * screen and switching AR run as message exchanges between the Recipient and Sender sides, whose
 * mode comes from DataManager.isExpert.
 */
using agora_gaming_rtc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// InitData looks for a RemoteSmallView from transform.parent, so this component expects one in its
/// parent's hierarchy; per-user annotation objects are created as children of this object.
/// </summary>
public class RoomUserManager : MonoBehaviour
{
    //------------------------------------------------------------
    // 成员
    //------------------------------------------------------------
    /// <summary> 本机声网ID</summary>
    private uint mUid;
    /// <summary> 房间ID</summary>
    private string mRoomId;
    /// <summary> 其他用户数量</summary>
    private int mOtherUserCount;
    /// <summary> 远端视频渲染</summary>
    private VideoSurface mRemoteVideoSurface;
    /// <summary> 标注颜色列表</summary>
    public List<Color> ColorList;
    /// <summary> 远端小窗口</summary>
    private RemoteSmallView mSmallView;
    /// <summary> 当前远端视窗的用户ID</summary>
    public uint mCurrRemoteViewUid;
    /// <summary> 所有房间的用户统计字典</summary>
    private Dictionary<uint, AgoraUserInfo> mUserDic = new Dictionary<uint, AgoraUserInfo>();
    /// <summary> 标注控制集合</summary>
    private Dictionary<uint, SignControlManager> mSignConDic = new Dictionary<uint, SignControlManager>();
    /// <summary> 远端视频管理器</summary>
    public AgoraRemoteVideoManager mRemoteVideoMan = new AgoraRemoteVideoManager();
    /// <summary>用户类型消息字典 key是uid， value是是否已经确定用户类型</summary>
    private Dictionary<uint, bool> mUserRoleMessDic = new Dictionary<uint, bool>();
    /// <summary> 用户ID容器</summary>
    public static Dictionary<uint, string> UserNameDic = new Dictionary<uint, string>();
    /// <summary>用户信息</summary>
    private UserInfo mUserInfo { get { return DataManager.userInfo; } }
    /// <summary> 视频模式 </summary>
    public VideoMode mVideoMode { get { return DataManager.isExpert == true ? VideoMode.Recipient : VideoMode.Sender; } }
    /// <summary> 界面方向</summary>
    public static ViewType viewType = ViewType.Vertical;

    //------------------------------------------------------------
    // 用户算法相关
    //------------------------------------------------------------
    /// <summary> 添加用户名称</summary>
    private void AddUserName(uint uid, string name)
    {
        // Inserts or overwrites, so the latest name for a uid wins; the dictionary is static, so
        // every instance shares it.
        if (!UserNameDic.ContainsKey(uid))
        {
            UserNameDic.Add(uid, name);    
        }
        else
        {
            UserNameDic[uid] = name;
        }
    }
    /// <summary>
    /// False marks a uid's role as still pending, which keeps WaitForUserType polling, and true
    /// stops that loop; an existing entry is overwritten.
    /// </summary>
    private void AddUserRoleMess(uint uid, bool isGet)
    {
        if (!mUserRoleMessDic.ContainsKey(uid))
        {
            mUserRoleMessDic.Add(uid, isGet);
        }
        else
        {
            mUserRoleMessDic[uid] = isGet;
        }
    }
    /// <summary>
    /// Removing the entry ends a running WaitForUserType loop for that uid on its next two-second
    /// tick; a missing uid is ignored.
    /// </summary>
    private void DeleteUserRoleMess(uint uid)
    {
        if (mUserRoleMessDic.ContainsKey(uid))
        {
            mUserRoleMessDic.Remove(uid);
        }
    }

    //------------------------------------------------------------
    // Unity生命周期
    //------------------------------------------------------------
    /// <summary> Awake </summary>
    private void Awake()
    {
        // Every registration here has a matching removal in OnDestroy, so adding a handler means
        // adding it in both places.
        mRemoteVideoMan.AddEventListenter();
        EventCenter.AddEventListener("Agora_OnJoinChannelSuccess", onJoinChannelSuccess);
        EventCenter.AddEventListener("Agora_OnUserJoin", OnUserJoin);
        EventCenter.AddEventListener("Agora_OnUserLeave", OnUserLeave);
        EventCenter.AddEventListener("Agora_OnRemoteVideoChange", OnRemoteVideoStateChanged);
        EventCenter.AddEventListener("AgoraMess_13", SetRemoteUserVideoMode);
        EventCenter.AddEventListener("AgoraMess_3", SignControlForMess);
        EventCenter.AddEventListener("AgoraMess_30", SetUserScreenInfo);
        EventCenter.AddEventListener("AgoraMess_6", FrozenScreenCommand);
        EventCenter.AddEventListener("AgoraMess_8", FrozenScreenRequest);
        EventCenter.AddEventListener("AgoraMess_20", GetRemoteLineMess);
        EventCenter.AddEventListener("AgoraMess_1", GetRemoteBtnMess);
        EventCenter.AddEventListener("AgoraMess_2", GetRemoteParamMess);
        EventCenter.AddEventListener("AgoraMess_9", GetSwitchARMess);
        EventCenter.AddEventListener("AgoraMess_50", GetTRData);
        EventCenter.AddEventListener("AgoraMess_40", GetLeaveMess);
        EventCenter.AddEventListener("AgoraMess_31", GetRequestUserTypeMess);

        // Runs once per Awake, so the static name table is reset each time this component is
        // created, not on each enable.
        InitData(); 
    }

    private void OnDestroy()
    {
        mRemoteVideoMan.RemoveEventListenter();
        EventCenter.RemoveEventListener("Agora_OnJoinChannelSuccess", onJoinChannelSuccess);
        EventCenter.RemoveEventListener("Agora_OnUserJoin", OnUserJoin);
        EventCenter.RemoveEventListener("Agora_OnUserLeave", OnUserLeave);
        EventCenter.RemoveEventListener("Agora_OnRemoteVideoChange", OnRemoteVideoStateChanged);
        EventCenter.RemoveEventListener("AgoraMess_13", SetRemoteUserVideoMode);
        EventCenter.RemoveEventListener("AgoraMess_3", SignControlForMess);
        EventCenter.RemoveEventListener("AgoraMess_30", SetUserScreenInfo);
        EventCenter.RemoveEventListener("AgoraMess_6", FrozenScreenCommand);
        EventCenter.RemoveEventListener("AgoraMess_8", FrozenScreenRequest);
        EventCenter.RemoveEventListener("AgoraMess_20", GetRemoteLineMess);
        EventCenter.RemoveEventListener("AgoraMess_1", GetRemoteBtnMess);
        EventCenter.RemoveEventListener("AgoraMess_2", GetRemoteParamMess);
        EventCenter.RemoveEventListener("AgoraMess_9", GetSwitchARMess);
        EventCenter.RemoveEventListener("AgoraMess_50", GetTRData);
        EventCenter.RemoveEventListener("AgoraMess_40", GetLeaveMess);
        EventCenter.RemoveEventListener("AgoraMess_31", GetRequestUserTypeMess);
    }

    private void OnEnable()
    {
        // Read on every enable, so re-enabling the object picks up the room of the current user
        // info.
        mRoomId = DataManager.userInfo.F_RoomId;
    }

    /// <summary> OnDisable </summary>
    private void OnDisable()
    {
        // Resets the per-session state so the next enable starts empty; the static layout flag
        // goes back to vertical.
        viewType = ViewType.Vertical;
        mRemoteVideoSurface = null;
        mOtherUserCount = 0;
        mUserDic.Clear();
        mSignConDic.Clear();
        // Closes the static shots view in case a freeze was still active.
        mRemoteVideoMan.CloseShotsView();
        // Clearing mSignConDic does not remove the annotation GameObjects, so the child
        // controllers are found and destroyed here.
        SignControlManager[] signs = GetComponentsInChildren<SignControlManager>();
        foreach (SignControlManager sign in signs)
        {
            Destroy(sign.gameObject);
        }
        // Remote video is opened through OnRemoteVideoStateChanged only in Recipient mode, so only
        // that mode closes it here.
        if (mVideoMode == VideoMode.Recipient)
        {
            mRemoteVideoMan.CloseRemoteVideo();
        }
    }

    //------------------------------------------------------------
    // 生命周期辅助方法
    //------------------------------------------------------------
    /// <summary> 初始化数据</summary>
    private void InitData()
    {
        // Searches the parent's hierarchy, so the small view can sit beside this object rather
        // than under it.
        mSmallView = transform.parent.GetComponentInChildren<RemoteSmallView>();
        UserNameDic.Clear();
        // Uid 0 holds the local name before the channel assigns a real uid; onJoinChannelSuccess
        // later adds the same name under that uid.
        AddUserName(0, DataManager.userInfo.F_UserName);   // 0 是自己的id
    }
    /// <summary> 等待角色消息</summary>
    private IEnumerator WaitForUserType(uint uid)
    {
        // Count numbers the polling rounds and appears in the matching tip, e.g. the third round
        // shows (3) about six seconds after the join.
        int count = 0;
        while (true)
        {
            yield return new WaitForSeconds(2);
            count++;
            // The entry disappears only through DeleteUserRoleMess when the user leaves, which
            // ends polling with the log below.
            if (!mUserRoleMessDic.ContainsKey(uid))
            {
                break;
            }
            // SetRemoteUserVideoMode sets this to true once the role message arrives.
            if (mUserRoleMessDic[uid] == true)
            {
                Debug.Log($"收到用户身份消息：{uid}");
                yield break;
            }
            // Each round without a role asks that uid again; the local GetRequestUserTypeMess
            // answers such a request only when its U equals its own uid.
            AgoraStreamMsg.GetInstance().SendGetUserType(uid);
            if (mVideoMode == VideoMode.Recipient)
            {
                // The matching tip shows only on a Recipient that has no remote view yet;
                // AddRemoteView sets mCurrRemoteViewUid.
                if (mCurrRemoteViewUid == 0)
                {
                    EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.ChannelState, $"匹配中({count}):\n{uid}", true));
                }
            } 
        }
        Debug.Log($"用户（{uid}）已被移除，停止接收身份信息");
    }
    //------------------------------------------------------------
    // 用户管理方法
    //------------------------------------------------------------
    /// <summary> 添加用户 </summary>
    private void AddUser(uint _uid)
    {
        // A duplicate is logged and ignored, keeping the existing AgoraUserInfo and its send
        // targets.
        if (!mUserDic.ContainsKey(_uid))
        {
            mUserDic.Add(_uid, new AgoraUserInfo(_uid));
        }
        else
        {
            Debug.LogError($"已存在相同用户{_uid}");
        }
    }
    /// <summary> 移除用户 </summary>
    private void DeleteUser(uint _uid)
    {
        // An unknown uid is only logged, so a leave for a user whose role never arrived passes
        // through here harmlessly.
        if (mUserDic.ContainsKey(_uid))
        {
            mUserDic.Remove(_uid);
        }
        else
        {
            Debug.LogError($"未找到用户{_uid}");
        }
    }

    //------------------------------------------------------------
    // 加入房间方法
    //------------------------------------------------------------
    /// （本机）加入视频通道成功
    private void onJoinChannelSuccess(object obj)
    {
        // The payload must be the uid as a string; obj as string yields null for any other type
        // and uint.Parse then throws.
        uint uid = uint.Parse(obj as string);
        mUid = uid;
        // Set before any message is sent below and before the role setup.
        AgoraStreamMsg.GetInstance().mUid = mUid;   // 设置消息UID
        SendJoinChannelMess();
        switch (mVideoMode)
        {
            // A Recipient's own controller sends annotation messages but does not draw on touch; a
            // Sender's draws locally and does not send, until AdjustUserSignControlMode changes
            // the flags during a freeze.
            case VideoMode.Recipient:   // 如果是接收者
                AddSignControlSrc(uid, false, true, false);     // 给自己添加标注控制器
                EventCenter.DispatchEvent("Agora_NeedShowOwnView", null);
                // The Recipient turns its local video stream off, while the Sender branch turns it
                // on.
                AgoraManager.GetInstance().SetLocalVideoStreams(false);
                EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.ChannelState, "正在匹配视频源", true));
                EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.VideoSource, $"匹配中", true));
                break;
            case VideoMode.Sender:  // 如果是采集者
                AddSignControlSrc(uid, true, false, true);      // 给自己添加标注控制器
                AgoraManager.GetInstance().SetLocalVideoStreams(true);
                EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.VideoSource, $"本机采集中({mUid})", true));
                break;
        }
        // 上传声网ID
        ServerManager.UpdateAgoraId(uid.ToString(), (res, data) =>
        {
            if (!res)
            {
                Debug.LogError($"上传声网ID异常:{data}");
            }
        });
        // Stores the name under the real uid too, beside the entry 0 from InitData.
        AddUserName(mUid, DataManager.userInfo.F_UserName); // 添加跟自己相关的用户名
    }
    private void SendJoinChannelMess()
    {
        // Posts a system chat line announcing the join; only after the server accepts it are the
        // returned message id sent over the stream and the locally built content dispatched to the
        // chat UI.
        ChatContent cont = new ChatContent();
        cont.F_ActionType = "012";
        cont.F_TextContent = "系统提示:" + DataManager.userInfo.F_UserName + " 加入通话";
        ServerManager.SendTextAction(cont.F_TextContent, (res, info) =>
        {
            if (res)
            {
                ChatContent content = info as ChatContent;
                AgoraStreamMsg.GetInstance().SendTalkMess(content.F_Id);
                EventCenter.DispatchEvent("Chat_SendMess", cont);
            }
        });
    }
    /// <summary> （远程）加入视频通道成功</summary>
    private void OnUserJoin(object obj)
    {
        // The local role and screen info are sent again on every arrival, so a peer that joins
        // later also receives them.
        mOtherUserCount++;
        Debug.Log($"@@(RoomUserManager)onUserJoined");
        AgoraStreamMsg.GetInstance().SendUserType(mVideoMode == VideoMode.Sender); // 发送身份信息
        AgoraStreamMsg.GetInstance().SendScreenInfo();  // 发送屏幕信息
        // The uid is marked pending before polling starts; the first check in WaitForUserType
        // happens two seconds later.
        AddUserRoleMess(uint.Parse(obj.ToString()), false);
        StartCoroutine(WaitForUserType(uint.Parse(obj.ToString())));
    }
    /// <summary> （远程）离开视频通道成功</summary>
    private void OnUserLeave(object obj)
    {
        // The counter is decremented before CheckNeedLeave, which clamps it and announces that
        // everyone left when it reaches zero.
        mOtherUserCount--;
        uint uid = uint.Parse(obj as string);
        DeleteUser(uid);
        // Removes the leaving user's controller GameObject and dictionary entry; the role entry is
        // removed last, which stops that uid's polling coroutine.
        DeleteSignControlSrc(uid);
        CheckNeedLeave();
        DeleteUserRoleMess(uint.Parse(obj as string));
    }

    /// <summary>检查需要离开房间</summary>
    private void CheckNeedLeave()
    {
        // Using <= 0 also covers a leave that arrives without a counted join, and the reset keeps
        // the counter from staying negative.
        if (mOtherUserCount <= 0)
        {
            mOtherUserCount = 0;
            EventCenter.DispatchEvent("Agora_AllUserIsLeave", null);
        }
    }

    //------------------------------------------------------------
    // 标注控制相关方法
    //------------------------------------------------------------
    /// <summary> 切换工具大小 </summary>
    public void SwitchToolsSize(int id)
    {
        // Sizes are one-based on the controller and sent as negative numbers so the receiver can
        // tell them from colors: id 2 becomes size 3 locally and -3 in the message, and
        // GetRemoteParamMess turns -3 back into size 3.
        if (mSignConDic.ContainsKey(mUid))
        {
            // The local change applies if the controller draws or sends; the message goes out only
            // when it is in sending mode.
            if (mSignConDic[mUid].IsSendMess || mSignConDic[mUid].IsTouchDraw)
            {
                mSignConDic[mUid].SwitchToolsSize(id + 1);
            }
            if (mSignConDic[mUid].IsSendMess)
            {
                AgoraStreamMsg.GetInstance().SendDataMessage(-(id + 1));
            }
        }
        else
        {
            Debug.Log($"未找到标注控制脚本{mUid}");
        }
    }
    /// <summary> 切换工具颜色</summary>
    public void SwitchToolsColor(int id)
    {
        // Colors travel as non-negative values on the same message as sizes; id 0 is sent as 0 and
        // read as a color by GetRemoteParamMess.
        if (mSignConDic.ContainsKey(mUid))
        {
            if (mSignConDic[mUid].IsSendMess || mSignConDic[mUid].IsTouchDraw)
            {
                mSignConDic[mUid].SwitchToolsColor(id);
            }
            if (mSignConDic[mUid].IsSendMess)
            {
                AgoraStreamMsg.GetInstance().SendDataMessage(id);
            }
        }
        else
        {
            Debug.Log($"未找到标注控制脚本{mUid}");
        }
    }
    /// <summary> 切换工具模式</summary>
    public void SwitchToolMode(ToolMode mode)
    {
        // The mode's integer is sent as a button message, and GetRemoteBtnMess treats values below
        // 10 as tool modes.
        if (mSignConDic.ContainsKey(mUid))
        {
            if (mSignConDic[mUid].IsSendMess || mSignConDic[mUid].IsTouchDraw)
            {
                mSignConDic[mUid].SwitchToolMode(mode);
            }
            if (mSignConDic[mUid].IsSendMess)
            {
                AgoraStreamMsg.GetInstance().SendBtnMessage((int)mode);
            }
        }
        else
        {
            Debug.Log($"未找到标注控制脚本{mUid}");
        }
    }
    /// <summary>冻结屏幕</summary>
    public void FrozenScreen(bool isScreen)
    {
        // Starts the freeze exchange rather than freezing directly: a Recipient sends a command
        // and a Sender a request, both with 1 for on and 2 for off; the switch itself happens in
        // DoFrozenScreen when the peers answer.
        if (isScreen == true)
        {
            switch (mVideoMode)
            {
                case VideoMode.Recipient:
                    AgoraStreamMsg.GetInstance().SendShotsCommand(1);
                    break;
                case VideoMode.Sender:
                    AgoraStreamMsg.GetInstance().SendShotsRequest(1);
                    break;
            }
        }
        else
        {
            switch (mVideoMode)
            {
                case VideoMode.Recipient:
                    AgoraStreamMsg.GetInstance().SendShotsCommand(2);
                    break;
                case VideoMode.Sender:
                    AgoraStreamMsg.GetInstance().SendShotsRequest(2);
                    break;
            }
        }
    }

    /// <summary> 执行冻结屏幕</summary>
    private void DoFrozenScreen(bool isScreen)
    {
        // Controller flags are set first, then the draw-mode event carries the freeze state and
        // whether this device is the Recipient.
        AdjustUserSignControlMode(isScreen);
        switch (mVideoMode)
        {
            case VideoMode.Recipient:
                // The second array element is true here and false in the Sender branch.
                EventCenter.DispatchEvent("Sign_SwitchDrawMode", new bool[2] { isScreen, mVideoMode == VideoMode.Recipient });
                break;
            case VideoMode.Sender:
                if (isScreen == true)
                {
                    // Freezing stops the live screen texture and shows the static shots view; in
                    // AR mode CloseARCam then runs a couple of frames later.
                    ScreenTextureManager.StopRender();    // 停止渲染
                    mRemoteVideoMan.ShowShotsView();    // 显示静态视窗
                    // 如果当前在AR模式
                    if (mSignConDic[mUid].GetARMode() && ARCommon.AR_SUPPORT != AR_SUPPORT.NO)
                    {
                        StartCoroutine(CloseARCam());   // 关闭AR摄像机
                    }
                }
                else
                {
                    // 如果当前在AR模式
                    if (mSignConDic[mUid].GetARMode() && ARCommon.AR_SUPPORT != AR_SUPPORT.NO)
                    {
                        // On unfreeze AR is restarted before rendering resumes and the static view
                        // closes, the reverse of the freeze order.
                        ARCommon.StartAR(); // 打开AR
                    }
                    ScreenTextureManager.StartRender();    // 开始渲染
                    mRemoteVideoMan.CloseShotsView();    // 关闭静态视窗
                }
                EventCenter.DispatchEvent("Sign_SwitchDrawMode", new bool[2] { isScreen, mVideoMode == VideoMode.Recipient });
                // Frozen: after three frames the main camera renders only the ScreenShots layer;
                // unfrozen: all layers again.
                StartCoroutine(SetCamCullingMask(!isScreen));
                break;
        }
    }
    /// <summary>关闭AR摄像机</summary>
    private IEnumerator CloseARCam()
    {
        // Runs two frames after DoFrozenScreen started it, then shows the camera view, resets the
        // shots view and asks for the screen root to be updated.
        yield return null;
        yield return null;
        ARCommon.ShowCamView();     // 显示相机
        mRemoteVideoMan.ResetShotsView(); // 显示静态视窗
        EventCenter.DispatchEvent("Sign_UpdataScreenRoot", null);
    }
    /// <summary> 更新用户标注控制</summary>
    private void AdjustUserSignControlMode(bool isScreen)
    {
        // Resulting flags as touch, recipient, send: Recipient frozen true, true, true; Recipient
        // live false, false, true; Sender frozen true, true, true; Sender live true, true, false.
        // So while frozen both sides draw and send, and outside a freeze only the Recipient sends
        // and only the Sender draws.
        if (!mSignConDic.ContainsKey(mUid))
        {
            Debug.LogError($"未找到用户{mUid}标注控制脚本");
            return;
        }
        SignControlManager sign = mSignConDic[mUid];
        if (mVideoMode == VideoMode.Recipient)
        {
            if (isScreen == true)   // 本窗口独立
            {
                sign.IsTouchDraw = true;
                sign.IsRecipient = true;
                sign.IsSendMess = true;
            }
            else
            {
                sign.IsTouchDraw = false;
                sign.IsRecipient = false;
                sign.IsSendMess = true;
            }
        }
        else if (mVideoMode == VideoMode.Sender)
        {
            if (isScreen == true)   // 冻结视窗
            {
                sign.IsTouchDraw = true;
                sign.IsRecipient = true;
                sign.IsSendMess = true;
            }
            else
            {
                sign.IsTouchDraw = true;
                sign.IsRecipient = true;
                sign.IsSendMess = false;
            }
        }
    }

    /// <summary>
    /// 在AR与空间中切换
    /// </summary>
    /// <param name="isAR">是否是AR模式</param>
    public void SwitchARMode(bool isAR, bool fromRomote = false)
    {
        // A Recipient only asks for the change, and the Sender decides in GetSwitchARMess; a
        // Sender applies it itself and sends the result.
        switch (mVideoMode)
        {
            case VideoMode.Recipient: 
                AgoraStreamMsg.GetInstance().SendChangeARMode(isAR, true);
                break;
            case VideoMode.Sender:
                // An AR request on a device without AR support alerts and returns for a local
                // call; with fromRomote set it falls through to the break, so nothing is sent or
                // switched.
                if (isAR && (ARCommon.AR_SUPPORT == AR_SUPPORT.NO))
                {
                    if (!fromRomote)
                    {
                        Alert.Show("当前设备不支持AR模式", null);
                        return;
                    }
                }
                else
                {
                    string ar = isAR == true ? "AR" : "Screen";
                    AgoraStreamMsg.GetInstance().SendChangeARMode(isAR, true);
                    EventCenter.DispatchEvent("Sign_SwitchARMode", ar);
                    if (!isAR)
                    {
                        // Leaving AR restores the full culling mask three frames later.
                        StartCoroutine(SetCamCullingMask(true));
                    }
                }
                break;
        }
    }
    /// <summary> 撤销操作</summary>
    public void Revoke(bool all)
    {
        // Message and local action use different codes: all sends CLEAN and calls Revoke(0),
        // otherwise REVOKE and Revoke(1); GetRemoteBtnMess maps them back the same way.
        if (mSignConDic.ContainsKey(mUid))
        {
            if (mSignConDic[mUid].IsSendMess)
            {
                int id = all ? (int)ButtonCmdState.CLEAN : (int)ButtonCmdState.REVOKE;
                AgoraStreamMsg.GetInstance().SendBtnMessage(id);
            }
            if (mSignConDic[mUid].IsTouchDraw)
            {
                int id = all == true ? 0 : 1;
                mSignConDic[mUid].Revoke(id);
            }
        }
        else
        {
            Debug.Log($"未找到标注控制脚本{mUid}");
        }
    }

    //------------------------------------------------------------
    // 视频视窗相关方法
    //------------------------------------------------------------
    /// <summary>创建远端小窗口</summary>
    private void CreateRemoteSmallView(uint uid)
    {
        // Only records the uid on the small view; SetRemoteUserVideoMode calls it on a Sender for
        // the first Recipient that targets it.
        mSmallView.mRemoteId = uid; // 进入小屏幕
        Debug.Log($"视频权限:视频目标（{uid}）");
    }

    //------------------------------------------------------------
    // 用户标记控制方法
    //------------------------------------------------------------
    /// <summary>增加标注发送方法</summary>
    private void AddSignControlSrc(uint uid, bool isReci, bool isSend, bool isTouch)
    {
        // The child is named by the uid's decimal text because DeleteSignControlSrc finds it by
        // that name; a repeated uid replaces the dictionary entry with the new component.
        GameObject src = new GameObject(uid.ToString());
        src.transform.SetParent(transform);
        SignControlManager sign = src.AddComponent<SignControlManager>();
        sign.IsRecipient = isReci;
        sign.IsSendMess = isSend;
        sign.IsTouchDraw = isTouch;
        sign.Uid = uid;
        // All controllers share this component's color list.
        sign.ColorList = ColorList;
        if (mSignConDic.ContainsKey(uid))
        {
            mSignConDic[uid] = sign;
        }
        else
        {
            mSignConDic.Add(uid, sign);
        }
    }

    /// <summary>检查移除标注控制</summary>
    private void DeleteSignControlSrc(uint uid)
    {
        // The dictionary entry is removed only when the named child exists, and Destroy takes
        // effect at the end of the frame.
        Transform src = transform.Find(uid.ToString());
        if (src != null)
        {
            Destroy(src.gameObject);
            if (mSignConDic.ContainsKey(uid))
            {
                mSignConDic.Remove(uid);
            }
        }
    }

    //------------------------------------------------------------
    // 视频视窗方法
    //------------------------------------------------------------
    /// <summary> 添加远程视窗</summary>
    public void AddRemoteView(uint uid)
    {
        // On phones the video surface is created and bound here; on other platforms only the uid
        // is stored and the view is left to whoever handles Agora_AddRemoteView, which receives
        // this component.
        if (DataManager.runPlatform == Platform.PHONE)
        {
            mRemoteVideoSurface = mRemoteVideoMan.ShowRemoteVideo<VideoSurface>(null);
            mCurrRemoteViewUid = uid;
            mRemoteVideoSurface.SetForUser(mCurrRemoteViewUid);     // 这里UID不重要
            EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.ChannelState, "已建立视频连接", true));
            EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.VideoSource, $"已连接({mCurrRemoteViewUid})", true));
            // The callback gets a rotation flag; the orientation coroutine starts inside a try, so
            // a failure there still lets the tips below switch to the normal state.
            mRemoteVideoSurface.AdjustVideoView((_rota) => {
                try
                {
                    Debug.Log($"屏幕翻转：收到屏幕消息");
                    StartCoroutine(CheckPhoneScreenState(_rota));
                }
                catch
                {
                    Debug.Log("AdjustVideoView:catch");
                }
                EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.ChannelState, "视频连接正常", false));
                EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.VideoSource, $"正常({mCurrRemoteViewUid})", true));
            });
        }
        else
        {
            mCurrRemoteViewUid = uid;
            Debug.Log($"添加远端视窗:发送消息({mCurrRemoteViewUid})");
            EventCenter.DispatchEvent("Agora_AddRemoteView", this);
        }
    }

    /// <summary>检查手机屏幕状态</summary>
    private IEnumerator CheckPhoneScreenState(bool rote)
    {
        // Only a true flag rotates: the view type goes horizontal, Ready is announced, the device
        // is forced to landscape left, and the coroutine waits until width exceeds height before
        // announcing Finish and reinitialising the screen texture.
        if (!rote)
            yield break;
        Debug.Log($"屏幕翻转：需要翻转屏幕");
        viewType = ViewType.Horizontal;
        EventCenter.DispatchEvent("Screen_Reversal", "Ready");
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        yield return new WaitUntil(() => Screen.width > Screen.height);
        EventCenter.DispatchEvent("Screen_Reversal", "Finish");
        ScreenTextureManager.Init();
    }

    //------------------------------------------------------------
    // 视频控制方法
    //------------------------------------------------------------
    /// 视频发送端准备完成
    private void OnRemoteVideoStateChanged(object obj)
    {
        // Only decoding events on a Recipient matter; the first one creates the view through
        // AddRemoteView, and later ones rebind the existing surface to the uid whose video is now
        // decoding.
        RemoteVideoState state = obj as RemoteVideoState;
        if (state.VideoState == agora_gaming_rtc.REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_DECODING && mVideoMode == VideoMode.Recipient)
        {
            if (mRemoteVideoSurface == null)
            {
                Debug.Log($"AdjustVideoView:mUserSurface未赋值");
                AddRemoteView(state.Uid);
                return;
            }
            mRemoteVideoSurface.SetForUser(state.Uid);
        }
    }

    //------------------------------------------------------------
    // 服务器消息收发方法
    //------------------------------------------------------------
    /// <summary>设置接受方用户使用视频的模式</summary>
    private void SetRemoteUserVideoMode(object obj)
    {
        Debug.Log("@@(SetRemoteUserVideoMode)1");
        // The role is marked as received before the duplicate check, so even a repeated role
        // message stops that uid's polling, while a uid already in mUserDic keeps its first role.
        MesData mData = obj as MesData;
        AddUserRoleMess(mData.userId, true);
        if (mUserDic.ContainsKey(mData.userId))
        {
            Debug.Log("@@(SetRemoteUserVideoMode)-2");
            return;   // 舍弃
        }
        AddUser(mData.userId);      // 添加用户
        Debug.Log("@@(SetRemoteUserVideoMode)2");
        // A new peer's controller only renders incoming annotations: recipient flag set, no
        // sending, no touch drawing.
        AddSignControlSrc(mData.userId, true, false, false);    // 添加新用户标注控制脚本
        Debug.Log("@@(SetRemoteUserVideoMode)3");
        VideoMode mode = VideoMode.Recipient;
        AgoraUserInfo user = mUserDic[mData.userId];
        // D of 0 records the peer as a Sender and D of 1 as a Recipient; any other value leaves
        // the default Recipient.
        switch (mData.D)
        {
            case 0:  // 接收者
                Debug.Log("@@(SetRemoteUserVideoMode)4");
                mode = VideoMode.Sender;
                if (mVideoMode == VideoMode.Recipient)
                {
                    Debug.Log("@@(SetRemoteUserVideoMode)5");
                    // A Recipient asks for the peer's video only when adding itself makes the
                    // peer's target count exactly one, so the stream is requested once.
                    user.AddTarget(mUid, true);    // 将目标设置为自己
                    Debug.Log("@@(SetRemoteUserVideoMode)6");
                    if (user.sendTargets.Count == 1)
                    {
                        Debug.Log("@@(SetRemoteUserVideoMode)7");
                        AgoraManager.GetInstance().SetRemoteVideoStreams(true, mData.userId);    // 接收远端画面
                        Debug.Log("@@(SetRemoteUserVideoMode)8");
                        EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.ChannelState, "正在建立视频连接", true));
                        EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.VideoSource, $"连接中({mUid})", true));
                    }
                }
                break;
            case 1:  // 采集者
                mode = VideoMode.Recipient;
                if (mVideoMode == VideoMode.Sender)
                {
                    // The mirror case: a Sender that becomes the target of a Recipient records
                    // that Recipient's uid on the small view.
                    user.AddTarget(mUid, true);
                    if (user.sendTargets.Count == 1)
                    {
                        CreateRemoteSmallView(mData.userId); // 创建远端小窗口
                    }
                }
                break;
        }
        mUserDic[mData.userId].videoMode = mode;  // 设置对方的模式
    }
    /// <summary>获取请求用户类型消息</summary>
    private void GetRequestUserTypeMess(object obj)
    {
        MesData mData = obj as MesData;
        // Requests addressed to another uid are ignored; a match sends the same role and screen
        // info as OnUserJoin.
        if (mData.U == mUid)
        {
            AgoraStreamMsg.GetInstance().SendUserType(mVideoMode == VideoMode.Sender); // 发送身份信息
            AgoraStreamMsg.GetInstance().SendScreenInfo();  // 发送屏幕信息
        }
    }

    /// <summary>获取远端标注al方法</summary>
    private void SignControlForMess(object obj)
    {
        MesData mData = obj as MesData;
        TOUCHTYPE type = TOUCHTYPE.NONE;
        // P values 1, 2 and 3 map to touch down, move and up; any other value passes NONE to the
        // controller.
        switch (mData.P)
        {
            case 1: type = TOUCHTYPE.TOUCHDOWN; break;
            case 2: type = TOUCHTYPE.ONTOUCH; break;
            case 3: type = TOUCHTYPE.TOUCHUP; break;
        }
        Vector3 pos = new Vector3(mData.X, mData.Y, 0);
        if (!mUserDic.ContainsKey(mData.userId))
        {
            Debug.LogError($"未找到用户{mData.userId}");
            return;
        }
        if (!mSignConDic.ContainsKey(mData.userId))
        {
            Debug.LogError($"未找到用户标记脚本{mData.userId}");
            return;
        }
        // Touches from a peer are replayed only if that peer targets this device or its controller
        // is in free draw mode.
        if ((mUserDic[mData.userId].sendTargets.ContainsKey(mUid) && mSignConDic.ContainsKey(mData.userId))
            || mSignConDic[mData.userId].GetDrawMode() == DrawMode.free)  // 远端的目标是本机
        {
            mSignConDic[mData.userId].ControlForMess(type, pos);  // 交给用户控制类处理
        }
    }

    /// <summary> 设置用户屏幕信息</summary>
    private void SetUserScreenInfo(object obj)
    {
        MesData mData = obj as MesData;
        if (mSignConDic.ContainsKey(mData.userId))
        {
            // X and Y are truncated to ints for the peer's screen size; a message from a uid
            // without a controller is dropped.
            mSignConDic[mData.userId].mUViewInfo = new ScreenInfo((int)mData.X, (int)mData.Y);
        }
    }
    /// <summary>静态窗口请求服务</summary>
    private void FrozenScreenRequest(object obj)
    {
        // Only a Recipient acts on requests. Example: a Sender's FrozenScreen(true) sends request
        // 1, which becomes command 1 here; the Sender's FrozenScreenCommand freezes and sends
        // request 3, which lands in case 3 below and freezes this side too.
        if (mVideoMode != VideoMode.Recipient)
            return;
        MesData mData = obj as MesData;
        switch (mData.D)
        {
            case 0: // 被拒绝
                // B gives the refusal reason; values other than 1 and 2 show nothing.
                if (mData.B == 1)
                    Alert.Show("AR模式切换中无法使用静态标注", null);
                if (mData.B == 2)
                    Alert.Show("空间标注中无法使用静态标注", null);
                break;
            case 1: // 远端开启静态窗口
            case 2: // 近端关闭静态窗口
                // The code passes through unchanged, so request 1 becomes command 1 and request 2
                // becomes command 2.
                AgoraStreamMsg.GetInstance().SendShotsCommand(mData.D);
                break;
            case 3: // 本机进行离散式静态
                DoFrozenScreen(true);
                break;
            case 4: // 本机关闭离散式静态
                DoFrozenScreen(false);
                break;
        }
    }
    /// <summary>静态视窗指令</summary>
    private void FrozenScreenCommand(object obj)
    {
        // Only a Sender acts on commands, and only when its own draw mode fits: opening needs
        // scene mode and closing needs free mode, otherwise nothing is sent back.
        if (mVideoMode != VideoMode.Sender)
            return;
        MesData mData = obj as MesData;
        switch (mData.D)
        {
            case 1:  // 开启静态窗口
                if (mSignConDic[mUid].GetDrawMode() == DrawMode.scene)   
                {
                    DoFrozenScreen(true);
                    // Request 3 tells the Recipient to freeze as well; request 4 below unfreezes
                    // it.
                    AgoraStreamMsg.GetInstance().SendShotsRequest(3);
                }
                break;
            case 2:  // 关闭静态窗口
                if (mSignConDic[mUid].GetDrawMode() == DrawMode.free)
                {
                    DoFrozenScreen(false);
                    AgoraStreamMsg.GetInstance().SendShotsRequest(4);
                }
                break;
        }
    }
    /// <summary>获取远端标注直线方法</summary>
    private void GetRemoteLineMess(object obj)
    {
        MesData mData = obj as MesData;
        if (!mUserDic.ContainsKey(mData.userId))
        {
            Debug.LogError($"未找到用户{mData.userId}");
            return;
        }
        if (!mSignConDic.ContainsKey(mData.userId))
        {
            Debug.LogError($"未找到用户标记脚本{mData.userId}");
            return;
        }
        // Uses the same gate as touch messages: the peer must target this device or be in free
        // draw mode before its line data F is drawn.
        if ((mUserDic[mData.userId].sendTargets.ContainsKey(mUid) && mSignConDic.ContainsKey(mData.userId))
            || mSignConDic[mData.userId].GetDrawMode() == DrawMode.free)  // 远端的目标是本机
        {
            mSignConDic[mData.userId].DrawALineFormMess(mData.F);  // 交给用户控制类处理
        }
    }

    /// <summary>获取远端画图模式方法</summary>
    private void GetRemoteBtnMess(object obj)
    {
        MesData mData = obj as MesData;
        if (!mUserDic.ContainsKey(mData.userId))
        {
            Debug.LogError($"未找到用户{mData.userId}");
            return;
        }
        if (!mSignConDic.ContainsKey(mData.userId))
        {
            Debug.LogError($"未找到用户标记脚本{mData.userId}");
            return;
        }
        SignControlManager sign = mSignConDic[mData.userId];
        // Values below 10 are tool modes; from 10 up only REVOKE and CLEAN are recognised, mapped
        // to Revoke(1) and Revoke(0) as in the local Revoke.
        if (mData.B < 10)
        {
            sign.SwitchToolMode((ToolMode)(mData.B));
        }
        else
        {
            if (mData.B == (int)ButtonCmdState.REVOKE)  // 撤销本人
            {
                sign.Revoke(1);
            }
            else if (mData.B == (int)ButtonCmdState.CLEAN) // 撤销全部
            {
                sign.Revoke(0);
            }
        }
    }
    /// <summary>获取远端画图参数方法</summary>
    private void GetRemoteParamMess(object obj)
    {
        MesData mData = obj as MesData;
        if (!mUserDic.ContainsKey(mData.userId))
        {
            Debug.LogError($"未找到用户{mData.userId}");
            return;
        }
        if (!mSignConDic.ContainsKey(mData.userId))
        {
            Debug.LogError($"未找到用户标记脚本{mData.userId}");
            return;
        }
        SignControlManager sign = mSignConDic[mData.userId];
        // The sign carries the kind: a non-negative D is a color index and a negative D a size, so
        // -3 selects size 3.
        if (mData.D >= 0)
        {
            sign.SwitchToolsColor(mData.D);
        }
        else
        {
            sign.SwitchToolsSize(-mData.D);
        }
    }
    /// <summary>收到在AR与空间中切换方法</summary>
    private void GetSwitchARMess(object obj)
    {
        MesData mData = obj as MesData;
        // Only D of 1 means AR; a Recipient treats D of 3 as the peer lacking AR support, and all
        // other values mean screen mode.
        bool isAR = mData.D == 1 ? true : false;
        switch (mVideoMode)
        {
            case VideoMode.Recipient:
                if (mData.D == 3)
                {
                    Alert.Show("对方设备不支持AR模式", null);
                    break;
                }
                string ar = isAR == true ? "AR" : "Screen";
                EventCenter.DispatchEvent("Sign_SwitchARUI", ar);
                break;
            case VideoMode.Sender:
                // A Sender without AR support answers an AR request with SendChangeARMode(false,
                // false) instead of switching.
                if (isAR && ARCommon.AR_SUPPORT == AR_SUPPORT.NO)
                {
                    AgoraStreamMsg.GetInstance().SendChangeARMode(false, false);
                    break;
                }
                // Otherwise it switches itself and confirms with the second flag true.
                string ar1 = isAR == true ? "AR" : "Screen";
                EventCenter.DispatchEvent("Sign_SwitchARMode", ar1);
                AgoraStreamMsg.GetInstance().SendChangeARMode(isAR, true);
                break;
        }
    }
    /// <summary>收到实时工况方法</summary>
    private void GetTRData(object obj)
    {
        MesData mData = obj as MesData;
        if (!mUserDic.ContainsKey(mData.userId))
        {
            Debug.LogError($"未找到用户{mData.userId}");
            return;
        }
        if (!mSignConDic.ContainsKey(mData.userId))
        {
            Debug.LogError($"未找到用户标记脚本{mData.userId}");
            return;
        }
        // Shared data is offered only when the peer targets this device; the view button opens
        // UITRData with the payload F, and cancel has no callback.
        if (mUserDic[mData.userId].sendTargets.ContainsKey(mUid) && mSignConDic.ContainsKey(mData.userId))  // 远端的目标是本机
        {
            Confirm.Show("收到实时工况共享，是否要查看", (data) =>
            {
                UIManager.Show("UITRData", mData.F);
            }, null , null, "查看", "取消");
        }
    }


    /// <summary> 收到离开消息 </summary>
    private void GetLeaveMess(object obj)
    {
        MesData mData = obj as MesData;
        // A leave message addressed to this uid is handled like every peer having left.
        if (mData.U == mUid)
        {
            EventCenter.DispatchEvent("Agora_AllUserIsLeave", null);
        }
    }
    /// <summary>设置摄像机的渲染类型</summary>
    public IEnumerator SetCamCullingMask(bool all)
    {
        // Waits three frames, then sets the mask to -1, which enables every layer, or to just the
        // bit of the ScreenShots layer.
        yield return null;
        yield return null;
        yield return null;
        if (all)
        {
            Camera.main.cullingMask = -1;
        }
        else
        {
            Camera.main.cullingMask = 1 << LayerMask.NameToLayer("ScreenShots");
        }
    }
}
