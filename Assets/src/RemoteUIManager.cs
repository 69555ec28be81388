/*
 * Builds and drives the remote-session toolbar. Start walks the "UIGroup" hierarchy and registers
 * each collapsible menu or button as a BtnInfo in the shared Global.Ins.mBtnDic, then wires click
 * handlers for drawing tools, colors, sizes, voice, files and AR/screen mode. Every click handler
 * scans mBtnDic to close whatever menu is open, which keeps one menu open at a time. mBtnNameDic,
 * mOnlyARBtnList and mColorBtnList are filled during setup and later drive SwitchARModeBtn and
 * SwitchCurToolByArMode to dim or reveal buttons. The same component also shows tips, the
 * remote-file icon and a room user list that it rebuilds from a server query while the list is
 * visible.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 具体操控UI的脚本写在这里
/// </summary>
public class RemoteUIManager : MonoBehaviour
{
    /// <summary>
    /// Public and set outside this class; Start activates its grandparent, and the file button
    /// opens it when mUserType is 1.
    /// </summary>
    public SYFileViewManager mFileView;
    /// <summary>
    /// The "Btn" of the "FrozenScreen" mode view, captured in InitBtnEvent; SetShotsBtnActive reads
    /// its BtnLikeToggle.
    /// </summary>
    GameObject mShotsBtn;
    /// <summary>
    /// The "Color" tool button; SwitchCurToolByArMode copies its icon onto the mode button when
    /// leaving AR.
    /// </summary>
    Button mColorBtn;
    /// <summary>
    /// Last picked drawing tool, Brush or Arrow. It starts as Brush and is re-highlighted when
    /// switching into AR.
    /// </summary>
    Button mCurToolBtn;
    Button mBrushBtn;
    Text mTipsTxt;
    /// <summary>
    /// Reference y for the tips bubble, measured once in Start; AdjustTipsSize keeps this edge
    /// fixed while the bubble's height changes.
    /// </summary>
    float mStartTipsY;
    EnterpriseFileManager mEpFileMan;
    public virtual EnterpriseFileManager EpFileMan { get { return mEpFileMan; } }
    protected Transform mRemoteIcon;
    /// <summary>
    /// Size, Brush, Arrow and Model buttons; SwitchARModeBtn dims them when AR is off.
    /// </summary>
    List<Button> mOnlyARBtnList = new List<Button>();
    /// <summary>
    /// Keyed by "ARMode" and by the name of each button in the ARMode group, such as "AR" and
    /// "Screen". Dictionary.Add throws if two of these share a name.
    /// </summary>
    Dictionary<string, BtnInfo> mBtnNameDic = new Dictionary<string, BtnInfo>();
    /// <summary>
    /// Buttons under SignTools/Group in reversed child order, so the last child is index 0.
    /// InitBtnOfColor indexes it by color id, and SwitchCurToolByArMode splits it at index 4.
    /// </summary>
    List<Button> mColorBtnList = new List<Button>();
    /// <summary>
    /// Label text shown under a mode button for the chosen item; keys ending in "Temp" are used
    /// when ShowChoiceIcon picks the BlackTemp icon.
    /// </summary>
    Dictionary<string, string> btnIntroDic = new Dictionary<string, string>
    {
        { "AR","空间标注"},{ "Screen","激光笔"},{ "Color", "颜色" },
        { "Brush", "圆圈" },{ "BrushTemp", "画笔" },{ "Arrow", "箭头" } 
    };
    /// <summary>
    /// The order matters: the color list is read by InitBtnEvent, mBrushBtn and mCurToolBtn are set
    /// by InitBtnEvent before SwitchBrushIcon and SwitchCurToolByArMode use them, and mRemoteIcon
    /// is found before InitRemoteIcon.
    /// </summary>
    void Start()
    {
        // Must come before InitBtnEvent, because InitBtnOfColor indexes mColorBtnList by position
        // and fails if the list is still empty.
        InitUnArColorBtn();
        InitBtnEvent();
        // Needs mBrushBtn, which only InitBtnEvent assigns.
        SwitchBrushIcon(false);
        mTipsTxt = transform.Find("TipsRoot/Tips/Text").GetComponent<Text>();

        //打开聊天界面
        mTipsTxt.transform.parent.transform.GetComponent<Button>().onClick.AddListener(()=> Global.Ins.ChatUIMan.ShowChatList());

        RectTransform tipsBg = mTipsTxt.transform.parent.GetComponent<RectTransform>();
        // Pivot y plus half the height. For example, y = -100 with height 160 gives 60.
        mStartTipsY = tipsBg.localPosition.y + tipsBg.sizeDelta.y / 2;
        mRemoteIcon = transform.Find("RemoteIcon");
        InitRemoteIcon();

        InitRoomInfo();
        // Starts in non-AR layout: the first four color buttons are shown and the Color icon is
        // copied onto the tools mode button.
        SwitchCurToolByArMode(false);

        //文件管理移到最后再进行初始化以防止初始化顺序影响UI
        mFileView.transform.parent.parent.gameObject.SetActive(true);

    }
    /// <summary>
    /// Does nothing in the vertical view. State 0 sends close code 2 and ChangeSprite(true); any
    /// other state sends code 1 and ChangeSprite(false).
    /// </summary>
    public void ShowRemoteStateIcon(int state = 0)
    {
        if (Global.Ins.RemoteViewType == ViewType.Vertical)
        {
            return;
        }
        Global.Ins.RemoteSrc.SendCloseRemoteFile(state == 0 ? 2 : 1);

        mRemoteIcon.GetComponent<BtnLikeToggle>().ChangeSprite(state == 0);
        mRemoteIcon.gameObject.SetActive(true);
        // Scales back up from the zero scale InitRemoteIcon sets, so the icon pops in over 0.3
        // seconds.
        mRemoteIcon.DOScale(Vector3.one, 0.3f);

    }
    /// <summary>
    /// Hides the icon by shrinking it to zero scale rather than deactivating it, and wires its
    /// click to a confirmation prompt.
    /// </summary>
    protected void InitRemoteIcon()
    {
        if (mRemoteIcon == null)
        {
            Debug.Log("mRemoteIcon==Null");
        }
        else if (mRemoteIcon.gameObject.GetComponent<BtnLikeToggle>() == null)
        {
            Debug.Log("BtnLikeToggle==Null");
        }
        // Captured by the closures below; IsOn is read at click time, so it picks both the prompt
        // text and the close code (2 when on, 1 when off).
        BtnLikeToggle btnTog = mRemoteIcon.GetComponent<BtnLikeToggle>();
        mRemoteIcon.localScale = Vector3.zero;
        mRemoteIcon.GetComponent<Button>().onClick.AddListener(() =>
        {
            string mStr = btnTog.IsOn ? "是否关闭远端当前显示文字" : "是否关闭远端当前显示图片";
            // Shrinking the icon and sending the close code only happen in the confirm callback,
            // so cancelling the prompt leaves both untouched.
            Global.Ins.FileTranMSrc.ShowTips(mStr, "关闭", null, () =>
            {
                mRemoteIcon.DOScale(Vector3.zero, 0.3f);
                Global.Ins.RemoteSrc.SendCloseRemoteFile(btnTog.IsOn ? 2 : 1);
            });
        });
    }
    Transform UserList;
    GameObject UserListItem1;
    GameObject UserListItem2;
    /// <summary>
    /// Hides the room panel and both row templates, wires the back button, and starts a repeating
    /// refresh every 5 seconds after an initial 5-second delay.
    /// </summary>
    void InitRoomInfo()
    {
        UserList = transform.Find("RoomInfo");
        UserList.gameObject.SetActive(false);
        UserListItem1 = UserList.transform.Find("UserList/Group/Item1").gameObject;
        UserListItem2 = UserList.transform.Find("UserList/Group/Item2").gameObject;
        UserListItem1.SetActive(false); UserListItem2.SetActive(false);
        UserList.Find("UpUI/BackBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Slides the panel to x = 1.5 screen widths, off the right edge (1620 on a 1080-wide
            // screen), and deactivates it only when the tween completes. OpenRoomInfoUI slides it
            // back to 0.5 widths.
            UserList.DOMoveX(Screen.width * 1.5f, 0.1f).OnComplete(() =>
            {
                UserList.gameObject.SetActive(false);
            });
            // The refresh is requested at once, not after the slide-out finishes.
            UpDateRoomUserList();
        });
        // The method is invoked by its name string, so renaming InvokeUpDateRoomUserList silently
        // stops the polling.
        InvokeRepeating("InvokeUpDateRoomUserList", 5, 5f);
    }
    public virtual void ShowRoomInfo()
    {
    }
    /// <summary>
    /// Does nothing on iPhone; elsewhere it activates the panel and slides it to the screen's
    /// horizontal center.
    /// </summary>
    void OpenRoomInfoUI()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return;
        UserList.gameObject.SetActive(true);
        UserList.DOMoveX(Screen.width * 0.5f, 0.3f);
    }

    /// <summary>
    /// An empty account is ignored. Otherwise it sends a join request with 1 as the second argument
    /// and shows the message from the returned result.
    /// </summary>
    private void AskExpert(string eid)
    {
        if (eid == "")
            return;
        var req = ServerMessManager.Ins.AskJoinRoom(eid, 1);
        Global.Ins.FileTranMSrc.ShowTips(req.message);
    }

    void InvokeUpDateRoomUserList()
    {
        // The poll only refreshes while the panel is actually visible in the hierarchy.
        if (!UserList.gameObject.activeInHierarchy) { return; }
        UpDateRoomUserList();
    }
    /// <summary>
    /// Defers the rebuild by 2 seconds; each call schedules its own rebuild, so several calls
    /// within that window cause several rebuilds.
    /// </summary>
    public virtual void UpDateRoomUserList()
    {
        Invoke("DoUpDateRoomUserList",2);
    }
    /// <summary>
    /// Rebuilds the list inside a coroutine callback: it clears old rows, adds in-room users from
    /// the first pass, then adds experts from a second pass for users whose mUserType is not 0.
    /// </summary>
    void DoUpDateRoomUserList()
    {
        StartCoroutine(ServerMessManager.Ins.CallWait((rInfo) => {
            var info = rInfo;
            // Keeps the first two children, which this loop treats as the two templates, and
            // destroys the rest. Unity defers Destroy to the end of the frame, so childCount does
            // not shrink during this loop.
            for (int i = 2; i < UserListItem1.transform.parent.childCount; i++)
            {
                Destroy(UserListItem1.transform.parent.GetChild(i).gameObject);
            }
            // First pass: only users in the current channel whose F_UsingMark is 4 get an Item1
            // row.
            foreach (var item in info.otherProList)
            {
                if (item.F_RoomId != TestHome.app.mChannelName)
                    continue;
                if (item.F_UsingMark != 4)
                    continue;
                var isMe = item.F_UserAccount == UserLoad.mUserAccount;
                var newItem = Instantiate(UserListItem1);
                newItem.transform.SetParent(UserListItem1.transform.parent);
                newItem.transform.localScale = Vector3.one;
                newItem.transform.localEulerAngles = Vector3.zero;
                newItem.gameObject.SetActive(true);
                newItem.transform.Find("Name").GetComponent<Text>().text = item.F_UserName;
                // Leave, voice and camera controls appear only when the local mUserType is not 0.
                newItem.transform.Find("LeaveBtn").gameObject.SetActive(Global.Ins.mUserType != 0);
                newItem.transform.Find("Voice").gameObject.SetActive(Global.Ins.mUserType != 0);
                newItem.transform.Find("CamState").gameObject.SetActive(Global.Ins.mUserType != 0);
                // Your own row's leave button ends your own session; other rows send a leave-room
                // message carrying that user's parsed F_AgoraId.
                if (isMe)
                {
                    newItem.transform.Find("LeaveBtn").GetComponent<Button>().onClick.AddListener(() => {
                        Global.Ins.AgoraMan.onLeaveButtonClicked();
                    });
                }
                else
                {
                    newItem.transform.Find("LeaveBtn").GetComponent<Button>().onClick.AddListener(() => {
                        Global.Ins.RemoteSrc.SendLeaveRoomMess(uint.Parse(item.F_AgoraId));
                    });
                }

                var mVOiceBlt = newItem.transform.Find("Voice").GetComponent<BtnLikeToggle>();
                // Reads IsOn when clicked and passes it as the mute flag for that user's remote
                // audio.
                mVOiceBlt.OnClickEvent = () => {
                    TestHome.app.mRtcEngine.MuteRemoteAudioStream(uint.Parse(item.F_AgoraId), mVOiceBlt.IsOn);
                };
                // Only rows with a non-empty F_AgoraId register a display name for that id.
                if (!string.IsNullOrEmpty(item.F_AgoraId))
                {
                    Global.Ins.AddUserName(uint.Parse(item.F_AgoraId), item.F_UserName);
                }
            }
            // Users with mUserType 0 see only the in-room list.
            if (Global.Ins.mUserType == 0)
                return;
            // Second pass: skips anyone already listed above (same channel and mark 4) and adds an
            // Item2 row for each user whose role is "001".
            foreach (var item in info.otherProList)
            {
                if (item.F_RoomId == TestHome.app.mChannelName)
                {
                    if (item.F_UsingMark == 4)
                        continue;
                }

                if (item.F_UserRole == "001")
                {
                    var newItem = Instantiate(UserListItem2);
                    newItem.transform.SetParent(UserListItem1.transform.parent);
                    newItem.transform.localScale = Vector3.one;
                    newItem.transform.localEulerAngles = Vector3.zero;
                    newItem.gameObject.SetActive(true);
                    newItem.transform.Find("Name").GetComponent<Text>().text = item.F_UserName;
                    newItem.transform.Find("Account").GetComponent<Text>().text = item.F_UserAccount;
                    var askBtn = newItem.transform.Find("AskBtn").GetComponent<Button>();
                    // Clears any listeners on the copied button before wiring this row's handler.
                    askBtn.onClick.RemoveAllListeners();
                    askBtn.onClick.AddListener(() => {
                        AskExpert(item.F_UserAccount);
                        // After asking, it schedules a refresh so the new status shows about 2
                        // seconds later.
                        UpDateRoomUserList();
                    });
                    askBtn.gameObject.SetActive(false);
                    // Status dot by F_UsingMark: 0 is red, 1 is green and the only state that
                    // shows the ask button, 2 to 5 are blue, and any other value keeps the
                    // template color.
                    switch (item.F_UsingMark)
                    {
                        case 0:
                            newItem.transform.Find("State/Color").GetComponent<Image>().color = Color.red;
                            break;
                        case 1:
                            newItem.transform.Find("State/Color").GetComponent<Image>().color = Color.green;
                            askBtn.gameObject.SetActive(true);
                            break;
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                            newItem.transform.Find("State/Color").GetComponent<Image>().color = Color.blue;
                            break;
                        default:
                            break;
                    }
                }
            }
        }));
    }
    public virtual void RemoveUserOfRoom(uint account)
    {
       
    }
    /// <summary>
    /// Iterates from the last child to the first, so with seven children, child 6 becomes
    /// mColorBtnList[0].
    /// </summary>
    void InitUnArColorBtn() {
        Transform group = transform.Find("UIGroup/SignTools/Group");
        for (int i = group.childCount-1; i >=0 ; i--) {        
            Button btn = group.GetChild(i).GetComponent<Button>();
            mColorBtnList.Add(btn);
        }
      
      
    }
    /// <summary>
    /// Registers each UIGroup child that has a "Btn" button. Those with a GridLayoutGroup "Group"
    /// become slide-out menus; the rest only close menus or run a special action. Named groups then
    /// get their sub-buttons wired.
    /// </summary>
    void InitBtnEvent() {
        Transform UIGroup = transform.Find("UIGroup");//模式按钮
        var UIGroupRect = UIGroup.GetComponent<RectTransform>();
        for (int i = 0; i < UIGroup.childCount; i++) {
            Transform modeView = UIGroup.GetChild(i);
            if (modeView.Find("Btn") != null && modeView.Find("Btn").GetComponent<Button>() != null)
            {
                Button modeBtn = modeView.Find("Btn").GetComponent<Button>();
                if (modeView.Find("Group") != null && modeView.Find("Group").GetComponent<GridLayoutGroup>())
                {
                    Transform group = modeView.Find("Group");
                    GridLayoutGroup groupLayout = group.GetComponent<GridLayoutGroup>();
                    BtnInfo info = new BtnInfo();
                    info.name = modeView.name;
                    info.moveTran = group.transform;
                    info.btn = modeBtn;
                    // Open position: half a cell to the left and one cell above half of UIGroup's
                    // height. With 100x100 cells and UIGroup height 200, this gives (-50, 200).
                    info.openPos = new Vector3(-groupLayout.cellSize.x * 0.5f, groupLayout.cellSize.y + UIGroupRect.sizeDelta.y / 2, 0);
                    // Closed position drops one cell height per child. With three children, the
                    // example above closes at (-50, -100), and the group starts there.
                    info.closePos = new Vector3(info.openPos.x, info.openPos.y - groupLayout.cellSize.y * group.childCount, 0);
                    group.localPosition = info.closePos;
                    // Keyed by the group GameObject; a duplicate key makes Add throw and aborts
                    // the rest of setup.
                    Global.Ins.mBtnDic.Add(group.gameObject, info);
                    // Toggles this menu, then closes every other open entry in mBtnDic, so at most
                    // one menu stays open.
                    modeBtn.onClick.AddListener(() => {
                        info.SwitchUI();
                        foreach (var tempInfo in Global.Ins.mBtnDic)
                        {
                            if (tempInfo.Value.isOpen && tempInfo.Key != group.gameObject)
                            {
                                tempInfo.Value.CloseUI();
                            }
                        }
                    });
                }
                else if (modeView.Find("Btn") != null && modeView.Find("Btn").GetComponent<Button>())
                {
                    //处理组外的按钮显示
                    modeBtn.onClick.AddListener(() => {
                        foreach (var info in Global.Ins.mBtnDic)
                        {
                            if (info.Value.isOpen)
                            {
                                info.Value.CloseUI();
                            }
                        }
                    });
                    //处理特殊的按钮功能
                    if (modeView.name == "FrozenScreen")
                    {
                        mShotsBtn = modeBtn.gameObject;
                        modeBtn.onClick.AddListener(() => {
                            if (Global.Ins.IsRemoteSign)
                            {
                                Global.Ins.FileTranMSrc.ShowTips("正在进行空间标注，请稍后再尝试静态标注");
                                return;
                            }
                            if (Global.Ins.IsContolSign)
                            {
                                return;
                            }
                            SetShotsBtnActive(false);
                            Global.Ins.ShortMSrc.ShotsBtnOnClick();
                        });
                    }
                    else if (modeView.name == "Revoke")
                    {
                        // Sends the revoke command to the remote side, then revokes locally with
                        // argument 1.
                        modeBtn.onClick.AddListener(() => {
                            Global.Ins.RemoteSrc.SendBtnMessage((int)ButtonCmdState.REVOKE);
                            Global.Ins.DrawTouSrc.Revoke(1);
                        });
                    }
                }
            }
        }
        // Copies the keys first, because the Init calls below add entries to mBtnDic, and changing
        // a Dictionary while enumerating it throws InvalidOperationException.
        List<GameObject> keyList = new List<GameObject>(Global.Ins.mBtnDic.Keys);
        for (int i = 0; i < keyList.Count; i++)
        {
            //特殊的按钮排除出去
            switch (Global.Ins.mBtnDic[keyList[i]].name)
            {
                case "ARMode":
                    mBtnNameDic.Add("ARMode", Global.Ins.mBtnDic[keyList[i]]);
                    InitBtnOfARMode(keyList[i].transform);
                    break;
                case "SignTools":
                    InitBtnOfTools(keyList[i].transform);
                    break;
                case "More":
                    InitBtnOfTools(keyList[i].transform, false);
                    break;
                default:
                    break;
            }
        }
        // Needs mBtnNameDic["AR"] and ["Screen"] and mOnlyARBtnList, which the switch above fills,
        // so it must run after the loop.
        SwitchARModeBtn(Global.Ins.mPlayingAR);
        mEpFileMan = transform.Find("FolderRoot").GetComponent<EnterpriseFileManager>();
    }
    /// <summary>
    /// Registers each button of the ARMode menu under its own GameObject and name; "AR" and
    /// "Screen" switch the drawing mode, and every button closes open menus.
    /// </summary>
    void InitBtnOfARMode(Transform Group)
    {
        for (int i = 0; i < Group.childCount; i++)
        {
            Transform btnObj = Group.GetChild(i);
            if (btnObj.GetComponent<Button>() != null)
            {
                Button btn = btnObj.GetComponent<Button>();
                BtnInfo info = new BtnInfo();
                info.btn = btn;
                info.GroupID = -1;
                Global.Ins.mBtnDic.Add(btn.gameObject, info);
                mBtnNameDic.Add(btnObj.name, info);
                switch (btnObj.name)
                {
                    case "AR":
                        btn.onClick.AddListener(() =>
                        {
                            // The highlight, choice state and stream message happen only in the
                            // SwitchAR callback. The message format is "T=<AR_STATE>;D=<ARState>".
                            Global.Ins.RemoArConSrc.SwitchAR(true, 0, () =>
                            {
                                ShowChoiceIcon(btn.transform);
                                Global.Ins.mBtnDic[btn.gameObject].SetChoiceUI();
                                string mess = "T=" + (int)SendCmdState.AR_STATE + ";D=" + (int)ARState.ANNOTATION;
                                TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, mess);
                            });
                        });
                        break;
                    case "Screen":
                        // Logged once during setup, not on each click.
                        MyLog.Log("点击屏幕模式");
                        btn.onClick.AddListener(() =>
                        {
                            Global.Ins.RemoArConSrc.SwitchAR(false, 1, () =>
                            {
                                ShowChoiceIcon(btn.transform);
                                Global.Ins.mBtnDic[btn.gameObject].SetChoiceUI();
                                string mess = "T=" + (int)SendCmdState.AR_STATE + ";D=" + (int)ARState.HOVER;
                                TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, mess);
                            });
                        });
                        break;
                }
                // Added after the mode-specific listener, so SwitchAR is called before menus
                // close; listeners run in the order they were added.
                btn.onClick.AddListener(() =>
                {
                    foreach (var tempInfo in Global.Ins.mBtnDic)
                    {
                        if (tempInfo.Value.isOpen)
                        {
                            tempInfo.Value.CloseUI();
                        }
                    }
                });
            }
        }
    }
    /// <summary>
    /// toRight is true for SignTools and false for More; it sets the closed side of submenus and
    /// whether plain buttons are registered in mBtnDic.
    /// </summary>
    void InitBtnOfTools(Transform Group, bool toRight = true)
    {
        for (int i = 0; i < Group.childCount; i++)
        {
            Transform toolObj = Group.GetChild(i);
            if (toolObj.GetComponent<Button>() != null)
            {
                Button btn = toolObj.GetComponent<Button>();
                Transform group = null;
                // A tool with a "Mask/Group" grid gets a sliding submenu; group stays null
                // otherwise.
                if (toolObj.Find("Mask/Group") != null &&
                    toolObj.GetComponent<Button>() != null &&
                    toolObj.Find("Mask/Group").GetComponent<GridLayoutGroup>())
                {
                    group = toolObj.Find("Mask/Group");
                    GridLayoutGroup groupLayout = group.GetComponent<GridLayoutGroup>();
                    BtnInfo info = new BtnInfo();
                    info.name = toolObj.name;
                    info.moveTran = group.transform;
                    info.btn = btn;
                    // menuType 2 lets the handler below close only other tool submenus, leaving
                    // the main mode menus alone.
                    info.menuType = 2;
                    // Submenus slide sideways behind the mask. With 80-pixel cells, open is (-40,
                    // 160) and closed is (-120, 160) for SignTools or (80, 160) for More.
                    info.openPos = new Vector3(-0.5f * groupLayout.cellSize.x, 2 * groupLayout.cellSize.y, 0);
                    info.closePos = new Vector3((toRight ? -1.5f : 1) * groupLayout.cellSize.x, 2 * groupLayout.cellSize.y, 0);
                    group.transform.localPosition = info.closePos;
                    Global.Ins.mBtnDic.Add(group.gameObject, info);
                    btn.onClick.AddListener(() =>
                    {
                        info.SwitchUI();
                        //处理开关按钮互斥
                        foreach (var tempInfo in Global.Ins.mBtnDic)
                        {
                            if (tempInfo.Value.isOpen && tempInfo.Value.menuType == 2 && tempInfo.Key != group.gameObject)
                            {
                                tempInfo.Value.CloseUI();
                            }
                        }
                    });
                }
                else
                {
                    // Only SignTools' plain buttons are registered in mBtnDic; plain buttons under
                    // More are not.
                    if (toRight)
                    {
                        BtnInfo info = new BtnInfo();
                        info.btn = btn;
                        info.GroupID = 2;
                        Global.Ins.mBtnDic.Add(btn.gameObject, info);
                    }
                    btn.onClick.AddListener(() =>
                        {
                            //处理取消视图显示
                            foreach (var info in Global.Ins.mBtnDic)
                            {
                                if (info.Value.isOpen)
                                {
                                    info.Value.CloseUI();
                                }
                            }
                        });
                }
                // group is passed to the Color and Size setup, so those tools need a Mask/Group
                // submenu or the calls get null.
                switch (toolObj.name)
                {
                    case "Color":
                        InitToolsColorList(group);
                        mColorBtn = btn;
                        btn.onClick.AddListener(() =>
                        {
                            Debug.Log("颜色");
                        });
                        break;
                    case "Size":
                        mOnlyARBtnList.Add(btn);
                        InitBtnOfSize(group);
                        btn.onClick.AddListener(() =>
                        {
                            Debug.Log("粗细");
                        });
                        break;
                    case "Brush":
                        mOnlyARBtnList.Add(btn);
                        mBrushBtn = btn;
                        // Brush is the initial current tool until Arrow is clicked.
                        mCurToolBtn = btn;
                        btn.onClick.AddListener(() =>
                        {
                            mCurToolBtn = btn;
                            // While a screenshot is in progress, the Brush highlight uses the
                            // BlackTemp icon and its "BrushTemp" label.
                            ShowChoiceIcon(btn.transform, Global.Ins.IsShotsing);
                            Global.Ins.RemoteSrc.SendBtnMessage((int)ButtonCmdState.DRAW);
                            Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.BRUSH);
                        });
                        break;
                    case "Arrow":
                        mOnlyARBtnList.Add(btn);
                        btn.onClick.AddListener(() =>
                        {
                            mCurToolBtn = btn;
                            ShowChoiceIcon(btn.transform);
                            Global.Ins.RemoteSrc.SendBtnMessage((int)ButtonCmdState.ARROW);
                            Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.SIGN);
                        });
                        break;
                    case "Clear":
                        btn.onClick.AddListener(ClearAllSign);
                        break;
                    case "Voice":
                        btn.onClick.AddListener(() =>
                        {
                            OnVoiceBtnOnClick();
                        });
                        break;
                    case "Flashlight":
                        btn.onClick.AddListener(() =>
                        {
                            Debug.Log("手电筒");
                        });
                        break;
                    case "File":
                        InitBtnOfEpFile(btn);
                        btn.onClick.AddListener(() =>
                        {
                            Debug.Log("文件");
                        });
                        // The file button is hidden entirely for users whose mUserType is 0.
                        if (Global.Ins.mUserType == 0)
                        {
                            btn.gameObject.SetActive(false);
                        }
                        break;
                    case "UserList":
                        btn.onClick.AddListener(() =>
                        {
                            // Passing true finds the retrieval manager even while it is inactive.
                            transform.GetComponentInChildren<ExpertRetrieveManager>(true).SetViewActive(true);
                        });
                        break;
                    case "Hangup":
                        btn.onClick.AddListener(() =>
                        {
                            TestHome.Ins.onLeaveButtonClicked();
                        });
                        break;
                    case "TRData":
                        btn.onClick.AddListener(() =>
                        {
                            Global.Ins.TRDataMan.SetViewActive(true);
                        });
                        break;
                    default:
                        break;
                }
            }
        }
    }
    /// <summary>
    /// 初始话颜色菜单
    /// </summary>
    /// <param name="_colorGroup"></param>
    void InitToolsColorList(Transform _colorGroup)
    {
        List<Color> colorList = new List<Color>();
        for (int i = 0; i < _colorGroup.childCount; i++)
        {
            Image img = null;
            if (_colorGroup.GetChild(i).Find("Color"))
            {
                img = _colorGroup.GetChild(i).Find("Color").GetComponent<Image>();
            }
            if (img == null)
            {
                img = _colorGroup.GetChild(i).gameObject.AddComponent<Image>();
            }
            colorList.Add(img.color);
            Debug.Log("添加颜色：" + img.color);
        }
        //为DrawRemote设定可调取的颜色
        Global.Ins.DrawTouSrc.SetColorList(colorList);
        Global.Ins.DrawMessSrc.SetColorList(colorList);
        InitBtnOfColor(_colorGroup);
    }
    /// <summary>
    /// Wires each color swatch and the matching mColorBtnList entry to set the current color id,
    /// send it to the remote side and close menus.
    /// </summary>
    void InitBtnOfColor(Transform _Group)
    {
        for (int i = 0; i < _Group.childCount; i++)
        {
            Button btn = _Group.GetChild(i).GetComponent<Button>();
            // Copied into a per-iteration local so each closure keeps its own id instead of the
            // loop's final i.
            int colorId = i;
            BtnInfo info = new BtnInfo();
            info.btn = btn;
            info.GroupID = 4;
            Global.Ins.mBtnDic.Add(btn.gameObject, info);
            btn.onClick.AddListener(() => {
                Global.Ins.DrawTouSrc.m_CurrentColorId = colorId;
                // Colors are sent as id + 1 (positive) and sizes as negative numbers, so the sign
                // tells them apart and zero is never sent. Color id 0 sends 1.
                Global.Ins.RemoteSrc.SendDataMessage(colorId + 1);
                foreach (var tempinfo in Global.Ins.mBtnDic)
                {
                    if (tempinfo.Value.isOpen)
                    {
                        tempinfo.Value.CloseUI();
                    }
                }
            });

            // The reversed list means the last SignTools child picks color 0. mColorBtnList must
            // have at least as many buttons as this group has children.
            mColorBtnList[i].onClick.AddListener(() => {
                Global.Ins.DrawTouSrc.m_CurrentColorId = colorId;
                Global.Ins.RemoteSrc.SendDataMessage(colorId + 1);
                foreach (var tempinfo in Global.Ins.mBtnDic)
                {
                    if (tempinfo.Value.isOpen)
                    {
                        tempinfo.Value.CloseUI();
                    }
                }
            });
        }
    }
    /// <summary>
    /// Sizes are 1-based: the third child sets m_cxSize to 3 and sends -3.
    /// </summary>
    void InitBtnOfSize(Transform _Group)
    {
        for (int i = 0; i < _Group.childCount; i++)
        {
            Button btn = _Group.GetChild(i).GetComponent<Button>();
            int SizeId = i + 1;
            BtnInfo info = new BtnInfo();
            info.btn = btn;
            info.GroupID = 3;
            Global.Ins.mBtnDic.Add(btn.gameObject, info);
            btn.onClick.AddListener(() =>
            {
                Global.Ins.DrawTouSrc.m_cxSize = SizeId;
                Global.Ins.RemoteSrc.SendDataMessage(-SizeId);
                foreach (var tempInfo in Global.Ins.mBtnDic)
                {
                    if (tempInfo.Value.isOpen)
                    {
                        tempInfo.Value.CloseUI();
                    }
                }
            });
        }
    }
    /// <summary>
    /// Wires Local to the local file view, Server to the received-file panel and Model to the model
    /// panel; every button also closes open menus.
    /// </summary>
    void InitBtnOfFile(Transform _Group)
    {
        for (int i = 0; i < _Group.childCount; i++)
        {
            Button btn = _Group.GetChild(i).GetComponent<Button>();
            switch (btn.name)
            {
                case "Local":
                    btn.onClick.AddListener(() =>
                    {
                        mFileView.SetFileViewActive(true);
                    });
                    break;
                case "Server":
                    btn.onClick.AddListener(() =>
                    {
                        Global.Ins.FileTranMSrc.OpenRecFile();
                    });
                    break;
                case "Model":
                    Debug.Log("模型");
                    mOnlyARBtnList.Add(btn);
                    // Model works only for mUserType 1; otherwise it is dimmed and its Button
                    // disabled.
                    if (TestHome.app.mUserType == 1)
                    {
                        btn.onClick.AddListener(() =>
                        {
                            // A model cannot be placed while drawing in screen mode.
                            if (Global.Ins.DrawTouSrc.mDrawInScreen)
                                return;
                            Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.MODEL);
                            Global.Ins.FileTranMSrc.OpenModPanle();
                        });
                    }
                    else
                    {
                        SwitchBtn(btn, false);
                    }
                    break;
            }
            btn.onClick.AddListener(() =>
            {
                foreach (var info in Global.Ins.mBtnDic)
                {
                    if (info.Value.isOpen)
                    {
                        info.Value.CloseUI();
                    }
                }
            });
        }
    }
    /// <summary>
    /// mUserType 1 opens the local file view; any other user type opens the user file list.
    /// </summary>
    void InitBtnOfEpFile(Button btn) {
        if (TestHome.app.mUserType == 1)
        {
            btn.onClick.AddListener(() =>
            {
                mFileView.SetFileViewActive(true);
            });
        }
        else {
            btn.onClick.AddListener(() =>
            {
                Global.Ins.UserTexFileMan.SwitchFileList(true);
            });
        }
    }
    protected void OnVoiceBtnOnClick()
    {
        // Toggles the shared flag and mutes the local microphone when the flag ends up false.
        Global.Ins.mVoiceIsPlay = !Global.Ins.mVoiceIsPlay;
        if (Global.Ins.mVoiceIsPlay)
        {
            TestHome.app.mRtcEngine.MuteLocalAudioStream(false);
        }
        else
        {
            TestHome.app.mRtcEngine.MuteLocalAudioStream(true);
        }
    }

    /// <summary>
    /// 切换按钮的显示隐藏
    /// </summary>
    /// <param name="_btn"></param>
    /// <param name="_active"></param>
    protected void SwitchBtn(Button _btn, bool _active)
    {
        // Disabling the Button component blocks clicks. Active child images fade to alpha 0.25 or
        // return to 1, and the button's own background image is left unchanged.
        _btn.enabled = _active;
        foreach (Image img in _btn.transform.GetComponentsInChildren<Image>())
        {
            if (img.transform != _btn.transform)
            {
                img.color = new Color(img.color.r, img.color.g, img.color.b, _active ? 1 : 0.25f);
            }
        }
    }
    /// <summary>
    /// 切换AR/Screen按钮和"形状图形+圆圈"禁止使用
    /// </summary>
    public virtual void SwitchARModeBtn(bool _active)
    {
        //根据用户身份和目前绘图使用方式来跟随UI的切换进行切换 
        if (TestHome.app.mUserType == 1 != Global.Ins.DrawTouSrc.mDrawInScreen)
        {
            string mStr = _active ? "AR" : "Screen";
            ShowChoiceIcon(mBtnNameDic[mStr].btn.transform);
            mBtnNameDic[mStr].SetChoiceUI();
        }
        for (int i = 0; i < mOnlyARBtnList.Count; i++)
        {
            //模型可以在展台
            if (mOnlyARBtnList[i].name == "Model" && TestHome.app.mUserType == 0)
            {

            }
            else
            {
                SwitchBtn(mOnlyARBtnList[i], _active);
                if (mOnlyARBtnList[i].name == "Model" && TestHome.app.mUserType == 1)
                {
                    SwitchBtn(mOnlyARBtnList[i], true);
                }
            }
        }
        SwitchCurToolByArMode(_active);
    }

    /// <summary>
    /// Returns ChangeSprite's result, so callers can decide whether to animate the button.
    /// </summary>
    public virtual bool SetShotsBtnActive(bool _active)
    {
        MyLog.Log("停用静态标注按钮" + _active);
        bool needShake = mShotsBtn.GetComponent<BtnLikeToggle>().ChangeSprite(_active);
        SwitchBtn(mShotsBtn.GetComponent<Button>(), _active);
        MyLog.Log("停用静态标注按钮完成");
        return needShake;
    }
    public void SetBtnActveByName(string _name, bool _active)
    {
        // Unknown names are ignored instead of throwing.
        if (!mBtnNameDic.ContainsKey(_name))
        {
            return;
        }
        SwitchBtn(mBtnNameDic[_name].btn, _active);
    }
    public void SetBtnActveByNameTest(bool _active)
    {
        // "ARMode" is the mode button itself, registered in InitBtnEvent.
        SwitchBtn(mBtnNameDic["ARMode"].btn, _active);//关系空间标注按钮的交互
    }
    /// <summary>
    /// Swaps the Brush icon between its normal and temporary variants by scaling "Black" and
    /// "BlackTemp" to 0 or 1. The mode button's icon updates only if "Black" is active, which
    /// scaling does not change.
    /// </summary>
    public virtual void SwitchBrushIcon(bool _shots)
    {
        mBrushBtn.GetComponent<BtnLikeToggle>().ChangeSprite(_shots);
        if (mBrushBtn.transform.Find("Black").gameObject.activeInHierarchy)
        {
            ShowChoiceIcon(mBrushBtn.transform, _shots);
        }
        mBrushBtn.transform.Find("Black").localScale = Vector3.one * (_shots ? 0 : 1);
        mBrushBtn.transform.Find("BlackTemp").localScale = Vector3.one * (_shots ? 1 : 0);
    }
    void AutoTakeBack()
    {
    }

    /// <summary>
    /// 切换选中和非选中的显示
    /// </summary>
    /// <param name="_btn"></param>
    /// <param name="useTemp"></param>
    void ShowChoiceIcon(Transform _btn, bool useTemp = false)
    {
        string tStr = useTemp ? "BlackTemp" : "Black";
        string btnName = useTemp ? _btn.name + "Temp" : _btn.name;
        if (_btn.Find(tStr))
        {
            if (_btn.parent.parent.Find("Btn/Image") != null)
            {
                _btn.parent.parent.Find("Btn/Image").GetComponent<Image>().sprite = _btn.Find(tStr).GetComponent<Image>().sprite;
                if (btnIntroDic.ContainsKey(btnName) && _btn.parent.parent.Find("Btn/Text") != null)
                {
                    _btn.parent.parent.Find("Btn/Text").GetComponent<Text>().text = btnIntroDic[btnName];
                }
            }
        }
    }
    /// <summary>
    /// Asks for confirmation first; only on confirm does it send CLEAN, revoke all remote marks
    /// with 0 and revoke local ones.
    /// </summary>
    protected void ClearAllSign()
    {
        string mContent = UserLoad.mLanguage.GetLangText("是否清除屏幕中的所有标注");
        Global.Ins.FileTranMSrc.ShowTips(mContent,
            UserLoad.mLanguage.GetLangText("确定"),
            null,
            () =>
            {
                Global.Ins.RemoteSrc.SendBtnMessage((int)ButtonCmdState.CLEAN);
                Global.Ins.RevokeRemoteAll(0);
                Global.Ins.DrawTouSrc.Revoke();
            });
    }
    public virtual void ShowTips(string str)
    {
        mTipsTxt.text = str;
    }
    public virtual void ShowTalkForMess(string tId)
    {
        string tStr = ServerMessManager.Ins.GetTalkMess(tId);
        // A null lookup result shows nothing and adds no chat item.
        if (tStr != null)
        {
            ShowTips(tStr);
            Global.Ins.ChatUIMan.AddChatItem(tStr, "远端用户");
        }
    }

    /// <summary>
    /// Highlights the current tool in AR, or the Color tool otherwise. It shows mColorBtnList 0 to
    /// 3 outside AR and the rest in AR; with seven buttons, indices 4 to 6 appear only in AR.
    /// </summary>
    public void SwitchCurToolByArMode(bool isAr) {
        if (isAr)
            ShowChoiceIcon(mCurToolBtn.transform);
        else
            ShowChoiceIcon(mColorBtn.transform);
        for (var i = 0; i <= mColorBtnList.Count - 1; i++)
        {
            if (i < 4)
            {
                mColorBtnList[i].gameObject.SetActive(!isAr);
            }
            else
            {
                mColorBtnList[i].gameObject.SetActive(isAr);
            }
        }
    }
    /// <summary>
    /// Sizes the tips bubble to its text, with height clamped to 160 to 300. Preferred height 420
    /// becomes 300, and the bubble moves to y = mStartTipsY - 150 so its reference edge stays put.
    /// </summary>
    public void AdjustTipsSize() {
        RectTransform tipsTextRect = mTipsTxt.GetComponent<RectTransform>();
        Vector2 curSize = tipsTextRect.rect.size;
        tipsTextRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, curSize.x);
        float tTipsTxtH = mTipsTxt.preferredHeight;
        //限制区域尺寸
        tTipsTxtH = Mathf.Max(160, tTipsTxtH);
        tTipsTxtH = Mathf.Min(300, tTipsTxtH);
        tipsTextRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, tTipsTxtH);
        RectTransform rectParent = mTipsTxt.transform.parent.GetComponent<RectTransform>();
        rectParent.sizeDelta = new Vector2(tipsTextRect.sizeDelta.x, tTipsTxtH);
        rectParent.localPosition = new Vector3(rectParent.localPosition.x, -tTipsTxtH/2 + mStartTipsY);
    }
    /// <summary>
    /// One-way flag; nothing here resets it, so the horizontal switch runs only once.
    /// </summary>
    bool isHorizontal;
    /// <summary>
    /// Reworks the ARMode, SignTools and More grids for a rotated layout. Items are turned 90
    /// degrees, and the spacing and padding use the cell's height minus its width to make up for
    /// it.
    /// </summary>
    public void SwitchToHorizontal()
    {
        if (isHorizontal)
        {
            return;
        }
        isHorizontal = true;
        Transform UIGroup = transform.Find("UIGroup");//模式按钮
        for (int i = 0; i < UIGroup.childCount; i++)
        {
            Transform modeView = UIGroup.GetChild(i);
            if (modeView.name == "ARMode" || modeView.name == "SignTools" || modeView.name == "More")
            {
                GridLayoutGroup gl = modeView.Find("Group").GetComponent<GridLayoutGroup>();
                Transform group = gl.transform;
                gl.spacing = new Vector2(gl.cellSize.y - gl.cellSize.x, 0);
                // The int cast applies to the difference before the integer division, so a
                // difference of 41 gives padding 20.
                gl.padding.top = (int)(gl.cellSize.y - gl.cellSize.x) / 2;
                gl.startAxis = GridLayoutGroup.Axis.Vertical;
                ChangeItemImg(group.GetChild(0));
                if (modeView.name == "More")
                {
                    gl.startCorner = GridLayoutGroup.Corner.LowerRight;
                }
                else
                {
                    gl.startCorner = GridLayoutGroup.Corner.LowerLeft;
                    // Reverses ARMode and SignTools so that their order reads correctly once the
                    // items are rotated.
                    FlashbackChildren(group);
                }
                gl.startCorner = modeView.name == "More" ? GridLayoutGroup.Corner.LowerRight : GridLayoutGroup.Corner.LowerLeft;

                for (int j = 0; j < group.childCount; j++)
                {
                    Transform obj = group.GetChild(j);
                    obj.localEulerAngles = new Vector3(0, 0, 90);

                    if (obj.name == "Size" || obj.name == "Color")
                    {
                        GridLayoutGroup objGl = obj.GetComponentInChildren<GridLayoutGroup>();
                        // Restyles the last item of each Size or Color submenu.
                        ChangeItemImg(objGl.transform.GetChild(objGl.transform.childCount - 1));
                        if (obj.name == "Size")
                        {
                            obj.Find("Shadow").gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
        // Moves the remote icon 200 units up in world space.
        mRemoteIcon.Translate(0, 200, 0, Space.World);
        transform.GetComponentInChildren<ExpertRetrieveManager>(true).SetUIHorizontal();
    }
    /// <summary>
    /// Detaches children from last to first, then reattaches them in that order, which reverses
    /// them; A, B, C becomes C, B, A. Scale is reset after reattaching, and a child named "TBule"
    /// is restyled on the way.
    /// </summary>
    void FlashbackChildren(Transform root)
    {
        List<Transform> ChildList = new List<Transform>();
        //倒序处理子物体
        for (int i = root.childCount - 1; i >= 0; i--)
        {
            Transform tran = root.GetChild(i);
            tran.SetParent(null);
            ChildList.Add(tran);
            if (tran.name == "TBule")
            {
                ChangeItemImg(tran);
            }
        }
        for (int i = 0; i < ChildList.Count; i++)
        {
            ChildList[i].SetParent(root);
            ChildList[i].transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// 修改按钮horizontal为pixel模式
    /// </summary>
    /// <param name="tran"></param>
    void ChangeItemImg(Transform tran)
    {
        Debug.Log("改按钮背景为圆角:" + tran.name);
        if(tran.name == "Size4")
            Debug.Log("改按钮背景为圆角:" + tran.name);
        // Needs both a BtnLikeToggle and an Image on tran. The image becomes sliced with a 20x
        // pixels-per-unit multiplier.
        tran.GetComponent<BtnLikeToggle>().ChangeSprite(false);
        Image img = tran.GetComponent<Image>();
        img.type = Image.Type.Sliced;
        img.fillCenter = true;
        img.pixelsPerUnitMultiplier = 20;
    }
}
