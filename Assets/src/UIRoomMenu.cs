/*
 * Runs the in-call menu: it wires each menu button found in UIMenuControl.mBtnDic to a
 * RoomUserManager action and listens on EventCenter to keep button states in step with the room's
 * mode. mIsAR (AR or screen mode) and mIsDeawInScreen (drawing on a frozen screen) together decide
 * which tool buttons are usable. A frozen-screen capture is tagged with mShotsID, uploaded when
 * the matching Shots_Finish event arrives, then shared as a chat image. Awake looks up components
 * and the screenshot panels, Start wires the menu buttons, and OnEnable/OnDisable add and remove
 * the listeners; in the macOS editor, button wiring and listeners are skipped. Leaving the room,
 * role-based screens after exit, and a two-phase layout rotation for landscape are also handled
 * here.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.QrCode;

public class UIRoomMenu : UIBase
{
    /// <summary>
    /// When true, Show starts the Agora engine, joins the channel and marks the user as in the
    /// room. When false, a non-expert gets a join-success event dispatched locally instead, and
    /// mInRoom stays false.
    /// </summary>
    public static bool UseAgora = true;
    public const string NAME = "UIRoomMenu";
    /// <summary>
    /// Hangup, AllUserIsLeave and OnApplicationQuit only leave when this is true. It is set in Show
    /// and cleared after a successful exit.
    /// </summary>
    protected bool mInRoom = false;
    GameObject mShotsBtn;
    Button mColorBtn;
    Button mCurToolBtn, mBrushBtn;
    Text mTipsTxt;
    float mStartTipsY;
    protected Transform mShotsTips, mShotsConfirm;
    protected Transform mRemoteIcon;
    protected UIMenuControl mMenuControl;
    protected RoomUserManager mRoomMan;
    RoomTipsUI mTipsUI;
    List<Button> mOnlyARBtnList = new List<Button>();
    /// <summary>
    /// Filled in child order by AddSignColorBtnEvent. Clicking a color here clears the choice mark
    /// on the point-color button with the same index, and the reverse holds for
    /// mPointColoerBtnList.
    /// </summary>
    protected List<MenuBtnInfo> mSignColorBtnList = new List<MenuBtnInfo>();
    protected List<MenuBtnInfo> mPointColoerBtnList = new List<MenuBtnInfo>();

    /// <summary>
    /// Holds Revoke, Brush, Arrow and Clear. These are enabled in AR mode, or while drawing on a
    /// frozen screen, and dimmed otherwise.
    /// </summary>
    List<MenuBtnInfo> mNoArDisBtn = new List<MenuBtnInfo>();
    /// <summary>
    /// Holds the AR and Screen mode buttons. They are dimmed while drawing on a frozen screen so
    /// the mode can't change mid-drawing.
    /// </summary>
    List<MenuBtnInfo> mScreenDisBtn = new List<MenuBtnInfo>();
    /// <summary>
    /// Comes from element 0 of the Sign_SwitchDrawMode payload. The FrozenScreen button asks for
    /// the opposite of this value.
    /// </summary>
    protected bool mIsDeawInScreen;
    protected bool mIsAR = false;
    /// <summary>
    /// Stays -1 until FinishFrozenScreen requests a capture. GetShotsInfo ignores any Shots_Finish
    /// event whose ShotsID differs.
    /// </summary>
    int mShotsID = -1;
    /// <summary>
    /// Blocks a second exit request while one is pending. It is reset only when the exit fails, so
    /// the user can retry.
    /// </summary>
    bool isLeaveing;
    /// <summary>
    /// Set by the after-rotation phase of ScreenReversal. Once set, every later Screen_Reversal
    /// event is ignored.
    /// </summary>
    bool isHorizontal;

    /// <summary>
    /// Maps an option's name, with a "Temp" suffix for the temporary tool, to the label
    /// ShowChoiceIcon writes under the menu entry.
    /// </summary>
    protected Dictionary<string, string> btnIntroDic = new Dictionary<string, string>()
    {
        { "AR", "空间标注"},
        {"Screen","激光笔" },
        {"Color","颜色" },
        {"Brush","圆圈" },
        { "BrushTemp", "画笔"},
        {"Arrow","箭头" }
    };

    void Awake()
    {
        // The screen stays on for the whole call.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        mMenuControl = transform.GetComponentInChildren<UIMenuControl>();
        // Every button handler and the frozen-screen controls call into mRoomMan.
        mRoomMan = transform.GetComponentInChildren<RoomUserManager>();
        // Must run after the lookups above and before any screenshot button is clicked, because it
        // hooks the Cancel and Finish buttons.
        InitData();
    }

    void Start()
    {
        // In the macOS editor, the handlers are never attached and mNoArDisBtn stays empty.
        if (Application.platform == RuntimePlatform.OSXEditor) return;
        AddMenuBtnEvent();
        // mIsAR starts false, so the AR-only tools begin dimmed until an AR mode event arrives.
        foreach (MenuBtnInfo info in mNoArDisBtn)
        {
            SwitchBtn(info.btn, mIsAR);
        }
    }
    
    private void OnDestroy()
    {
    }

    void OnEnable()
    {
        if (Application.platform == RuntimePlatform.OSXEditor) return;
        // Both AR events share one handler, whose payload is the mBtnDic key of the chosen mode
        // button.
        EventCenter.AddEventListener("Sign_SwitchARMode", GetSwitchARModeMess);
        EventCenter.AddEventListener("Sign_SwitchARUI", GetSwitchARModeMess);
        EventCenter.AddEventListener("Sign_SwitchDrawMode", GetSwitchDrawModeMess);
        EventCenter.AddEventListener("Sign_SetToolMode", GetToolModeMess);
        EventCenter.AddEventListener("Agora_AllUserIsLeave", AllUserIsLeave);
        EventCenter.AddEventListener("Screen_Reversal", ScreenReversal);
        EventCenter.AddEventListener("Shots_Finish", GetShotsInfo);
    }

    void OnDisable()
    {
        if (Application.platform == RuntimePlatform.OSXEditor) return;
        // Uses the same editor guard as OnEnable, so only listeners that were added get removed.
        EventCenter.RemoveEventListener("Agora_AllUserIsLeave", AllUserIsLeave);
        EventCenter.RemoveEventListener("Sign_SwitchARMode", GetSwitchARModeMess);
        EventCenter.RemoveEventListener("Sign_SwitchARUI", GetSwitchARModeMess);
        EventCenter.RemoveEventListener("Sign_SwitchDrawMode", GetSwitchDrawModeMess);
        EventCenter.RemoveEventListener("Sign_SetToolMode", GetToolModeMess);
        EventCenter.RemoveEventListener("Screen_Reversal", ScreenReversal);
        EventCenter.RemoveEventListener("Shots_Finish", GetShotsInfo);
    }

    void InitData()
    {
        mIsAR = false;
        // Each panel is reached by path. If a panel or its CancelBtn/FinishBtn child is missing,
        // the chained GetComponent call throws a NullReferenceException.
        mShotsTips = transform.FindInChildren("Screenshots/Tips");
        mShotsConfirm = transform.FindInChildren("Screenshots/Confirm");
        // Cancel in either panel ends frozen-screen mode without taking a capture.
        mShotsTips.Find("CancelBtn").GetComponent<Button>().onClick.AddListener(CancelFrozenScreen);
        mShotsConfirm.Find("CancelBtn").GetComponent<Button>().onClick.AddListener(CancelFrozenScreen);
        mShotsConfirm.Find("FinishBtn").GetComponent<Button>().onClick.AddListener(FinishFrozenScreen);

    }

    /// <summary>
    /// 显示远端的图片或文字状态 用于关闭远端图片或文字
    /// </summary>
    /// <param name="state">1：图片 2：文字</param>
    public void ShowRemoteStateIcon(int state = 0)
    {
        // Does nothing in vertical remote view. State 0 sends close code 2 and shows the toggle's
        // "on" sprite; any other state sends 1. For example, ShowRemoteStateIcon(1) sends 1 and
        // calls ChangeSprite(false).
        if (Global.Ins.RemoteViewType == ViewType.Vertical) return;
        Global.Ins.RemoteSrc.SendCloseRemoteFile(state == 0 ? 2 : 1);
        mRemoteIcon.GetComponent<BtnLikeToggle>().ChangeSprite(state == 0);
        mRemoteIcon.gameObject.SetActive(true);
        // Grows from the zero scale set in InitRemoteIcon.
        mRemoteIcon.DOScale(Vector3.one, 0.3f);
    }

    /// <summary>
    /// This class never assigns mRemoteIcon, so it must be set before this call. If it is null, or
    /// has no BtnLikeToggle, the method logs and returns without wiring the click.
    /// </summary>
    protected void InitRemoteIcon()
    {
        if (mRemoteIcon == null)
        {
            Debug.Log("mRemoteIcon==Null");
            return;
        }
        if (mRemoteIcon.gameObject.GetComponent<BtnLikeToggle>() == null)
        {
            Debug.Log("BtnLikeToggle==Null");
            return;
        }
        var btnTog = mRemoteIcon.GetComponent<BtnLikeToggle>();
        // Starts invisible at zero scale, so ShowRemoteStateIcon's scale tween is what reveals it.
        mRemoteIcon.localScale = Vector3.zero;
        mRemoteIcon.GetComponent<Button>().onClick.AddListener(() =>
        {
            // IsOn means text is shown. The close code sent after confirmation (2 for text, 1
            // otherwise) matches the mapping in ShowRemoteStateIcon.
            string strTips = btnTog.IsOn ? "是否关闭远端当前显示文字" : "是否关闭远端当前显示图片";
            Global.Ins.FileTranMSrc.ShowTips(strTips, "关闭",null, () =>
            {
                mRemoteIcon.DOScale(Vector3.zero, 0.3f);
                Global.Ins.RemoteSrc.SendCloseRemoteFile(btnTog.IsOn ? 2 : 1);
            });
        });

    }

    /// <summary>
    /// Visits every entry in the static mBtnDic, so UIMenuControl must have filled it before Start.
    /// Keys that have no case are left unwired. Each lambda captures its own iteration's _btn,
    /// because a foreach variable is fresh on each pass.
    /// </summary>
    void AddMenuBtnEvent()
    {
        foreach (var item in UIMenuControl.mBtnDic)
        {
            var _btnInfo = item.Value;
            var _btn = _btnInfo.btn;
            switch (item.Key)
            {
                case "AR": //空间标注
                    mScreenDisBtn.Add(item.Value);
                    // AR and Screen both start unchosen; GetSwitchARModeMess marks the active one
                    // later.
                    item.Value.SetChoice = false;
                    _btn.onClick.AddListener(() =>
                    {
                        mRoomMan.SwitchARMode(true);
                    });
                    break;
                case "Screen": //激光笔
                    mScreenDisBtn.Add(item.Value);
                    item.Value.SetChoice = false;
                    _btn.onClick.AddListener(() =>
                    {
                        mRoomMan.SwitchARMode(false);
                    });
                    break;
                case "FrozenScreen": //画线
                    _btn.onClick.AddListener(() =>
                    {
                        // Dims the button until GetSwitchDrawModeMess re-enables it, so a second
                        // click can't fire before the room manager confirms the new draw state.
                        SwitchBtn(_btn, false);
                        mRoomMan.FrozenScreen(!mIsDeawInScreen);
                    });
                    break;
                case "Revoke": //撤销
                    mNoArDisBtn.Add(item.Value);
                    _btn.onClick.AddListener(() =>
                    {
                        mRoomMan.Revoke(false);
                    });
                    break;
                case "Brush": //画笔
                    mNoArDisBtn.Add(item.Value);
                    _btn.onClick.AddListener(() =>
                    {
                        mRoomMan.SwitchToolMode(ToolMode.BRUSH);
                    });
                    break;
                case "Arrow": //箭头
                    mNoArDisBtn.Add(item.Value);
                    _btn.onClick.AddListener(() =>
                    {
                        mRoomMan.SwitchToolMode(ToolMode.SIGN);
                    });
                    break;
                case "Color": //颜色
                    // The color options sit under this button's Mask/Group. The point colors below
                    // are found under a "Group" that is a sibling of the button itself.
                    AddSignColorBtnEvent(_btn.transform.Find("Mask/Group"), (id) =>
                    { 
                        mRoomMan.SwitchToolsColor(id);
                    });
                    break;
                case "PointColor": //点颜色
                    AddPointColorBtnEvent(_btn.transform.parent.Find("Group"), (id) =>
                    {
                        mRoomMan.SwitchToolsColor(id);
                    });
                    break;
                case "Size": //画线大小
                    AddSizeBtnEvent(_btn.transform.Find("Mask/Group"), (id) =>
                    {
                        mRoomMan.SwitchToolsSize(id);
                    });
                    break;
                case "Clear": //清除
                    mNoArDisBtn.Add(item.Value);
                    _btn.onClick.AddListener(() =>
                    {
                        mRoomMan.Revoke(true);
                    });
                    break;
                case "Voice": //开启关闭声音
                    // Uses the toggle callback instead of onClick. ison true stops the local audio
                    // stream, because the streams are set to !ison.
                    _btn.transform.GetComponent<BtnLikeToggle>().OnValueChange = ((ison) =>
                    {
                        AgoraManager.GetInstance().SetLocalAudioStreams(!ison);
                    });
                    break;
                case "Flashlight":
                    _btn.onClick.AddListener(() =>
                    {
                        Alert.Show("手电筒");
                    });
                    break;
                case "File"://文件
                    _btn.onClick.AddListener(() => 
                    {
                        // A landscape screen gets the PC-style file view, and a portrait screen
                        // gets the mobile one.
                        if (Screen.width > Screen.height)
                        {
                            UIManager.Show("UIFileViewPc_white", UIFileViewType.ZhiShiKu);
                        }
                        else
                        {
                            UIManager.Show("UIFileView", UIFileViewType.ZhiShiKu);
                        }
                    });
                    break;
                case "UserList"://用户列表
                    _btn.onClick.AddListener(() => 
                    {
                        if (DataManager.isExpert)
                        {
                            UIManager.Show("UISearchExperInRoom");
                        }
                        else
                        {
                            UIManager.Show("UISearchExperInRoom");
                        }
                    });
                    break;
                case "Hangup": //挂断电话
                    _btn.onClick.AddListener(() => 
                    {
                        // Ignored unless Show has joined the room.
                        if (!mInRoom) return;
                        LeaveRoom();
                    });
                    break;
                case "TRData":
                    _btn.onClick.AddListener(() => 
                    {
                        UIManager.Show("UITRData");
                    });
                    break;
                default:
                    break;
            }
        }
    }


    #region 添加按钮事件
    /// <summary>
    /// Each child's name is used as its key in mBtnDic. The id is copied into sizeID because a
    /// for-loop variable is shared by all closures, so without the copy every button would report
    /// childCount.
    /// </summary>
    protected void AddSizeBtnEvent(Transform _Group, Action<int> act)
    {
        for (int i = 0; i < _Group.childCount; i++)
        {
            var _btnInfo = UIMenuControl.mBtnDic[_Group.GetChild(i).name];
            int sizeID = i;
            _btnInfo.btn.onClick.AddListener(() => {
                act(sizeID);
            });
        }
    }
    /// <summary>
    /// Ids follow child order from the top. Selecting a color also clears the choice mark on the
    /// point-color button with the same id, so only one list shows a selection for that id.
    /// </summary>
    protected void AddSignColorBtnEvent(Transform _Group, Action<int> act)
    {
        for (int i = 0; i < _Group.childCount; i++)
        {
            var _btnInfo = UIMenuControl.mBtnDic[_Group.GetChild(i).name];
            mSignColorBtnList.Add(_btnInfo);
            int colorId = i;
            _btnInfo.btn.onClick.AddListener(() => {
                act(colorId);
                if (mPointColoerBtnList.Count > colorId)
                    mPointColoerBtnList[colorId].SetChoiceUI(false);
            });
        }
    }
    /// <summary>
    /// Walks children from last to first, so ids run in reverse. For example, children A, B, C get
    /// C=0, B=1, A=2, and mPointColoerBtnList is stored in that same order, so a list index equals
    /// its id.
    /// </summary>
    protected void AddPointColorBtnEvent(Transform _Group, Action<int> act) {
        int index = 0;
        for (int i = _Group.childCount - 1; i >= 0; i--)
        {
            var _btnInfo = UIMenuControl.mBtnDic[_Group.GetChild(i).name];
            mPointColoerBtnList.Add(_btnInfo);
            int colorId = index++;
            _btnInfo.btn.onClick.AddListener(() => {
                act(colorId);
                if(mSignColorBtnList.Count>colorId)
                    mSignColorBtnList[colorId].SetChoiceUI(false);
            });
        }
    }


    void CancelFrozenScreen()
    {
        mRoomMan.FrozenScreen(false);
    }

    /// <summary>
    /// 提交截图 展示截图
    /// </summary>
    void FinishFrozenScreen()
    {
        // Leaves frozen mode first, then asks for one capture. In the macOS editor, the capture is
        // limited to RemoteViewForPC.mViewRect. The returned id is kept so GetShotsInfo can
        // recognise its own result.
        mRoomMan.FrozenScreen(false);

        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            mShotsID = ScreenTextureManager.StartShotsOnce(false, RemoteViewForPC.mViewRect);
        }
        else
        {
            mShotsID = ScreenTextureManager.StartShotsOnce();
        }

    }
    /// <summary>
    /// The payload is expected to be a ShotsInfo. The matching texture is JPG-encoded and uploaded;
    /// on success a share-image message is built and sent through SendFileAction. Any failure shows
    /// a confirm dialog whose retry repeats the failed step.
    /// </summary>
    protected void GetShotsInfo(object ob)
    {
        ShotsInfo info = ob as ShotsInfo;

        if (mShotsID == info.ShotsID)
        {
            byte[] bytes = info.ShotsTex.EncodeToJPG();
            StartCoroutine(ServerManager.UpoadFile(bytes, "FrozenScreen.jpg", (result, fileData) =>
            {
                if (result == true)
                {
                    var returnData = fileData as UploadFileRequestInfo;
                    ChatContent content = new ChatContent();
                    content.F_FileId = returnData.materialName;
                    // Builds the public URL from HttpDN plus the returned path with backslashes
                    // turned to slashes. For example, a path of a\b.jpg becomes HttpDN +
                    // "a/b.jpg".
                    content.F_TextContent = ServerManager.HttpDN + returnData.materialPath.Replace('\\', '/');
                    content.F_TextSummary = "静态标注截图";
                    content.F_ActionType = ConversationActionType.ShareImage;
                    // Declared as null first so callBack can call it on retry, even though it is
                    // assigned only after callBack is built.
                    Action sendEvent = null;
                    Action<bool, object> callBack = (res, data) =>
                    {
                        
                        if (res == true)
                        {
                            Alert.Show(content.F_TextSummary + "\n发送成功");
                            var returData = data as ChatContent;
                            // After the server accepts the message, the returned record's F_Id is
                            // pushed to the other side over the Agora stream.
                            AgoraStreamMsg.GetInstance().SendImage(returData.F_Id);
                        }
                        else
                        {
                            string strTips = "发送失败";
                            // The server's reply text is appended to the tip only when it is
                            // non-empty.
                            if (data == null || string.IsNullOrEmpty(data.ToString()))
                            {
                                strTips = content.F_TextSummary + "发送失败";
                            }
                            else
                            {
                                strTips = content.F_TextSummary + "发送失败" + "\n" + data.ToString();
                            }
                            Confirm.Show(strTips, (obj) =>
                            {
                                if (sendEvent != null) sendEvent();
                            }, btnConfirmText: "重试", btnCancelText: "取消");
                        }
                    };
                    sendEvent = () =>
                    {
                        ServerManager.SendFileAction(content, callBack);
                    };
                    // sendEvent is always assigned at this point, so the first send always happens
                    // here.
                    if (sendEvent != null) sendEvent();
                }
                else
                {
                    string strTips = "截图上传失败无法发送";
                    if (fileData == null || string.IsNullOrEmpty(fileData.ToString()))
                    {
                        strTips = "截图上传失败无法发送";
                    }
                    else
                    {
                        strTips = "截图上传失败无法发送" + "\n" + fileData.ToString();
                    }
                    Confirm.Show(strTips, (obj) =>
                    {
                        // Retrying re-runs the whole method with the same payload, so the image is
                        // encoded and uploaded again. This only proceeds while mShotsID still
                        // matches.
                        GetShotsInfo(ob);
                    }, btnConfirmText: "重试", btnCancelText: "取消");
                }
            }));
        }

    }

    protected void OnVoiceBtnOnClick() {
        
    }
    #endregion

    /// <summary>
    /// 通过图标亮灰 显示图标是否可以使用
    /// </summary>
    /// <param name="_btn"></param>
    /// <param name="_active"></param>
    protected void SwitchBtn(Button _btn, bool _active)
    {
        _btn.enabled = _active;
        var _images = _btn.transform.GetComponentsInChildren<Image>();
        foreach (var item in _images)
        {
            if (item.transform != _btn.transform)
            {
                item.color = new Color(item.color.r, item.color.g, item.color.b, _active ? 1 : 0.25f);
            }
        }
    }
    /// <summary>
    /// 设置当前工具的状态 是否需要临时启动工具
    /// </summary>
    /// <param name="_btn">按钮原始数据Xform</param>
    /// <param name="useTemp">是否需要临时启动工具</param>
    protected void ShowChoiceIcon(Transform _btn, bool useTemp = false)
    {
        // _btn is one option inside a group, and _btn.parent.parent is the menu entry that shows
        // the current choice. Its Btn/Image takes the sprite of the option's "Black" (or
        // "BlackTemp") child, and Btn/Text takes the btnIntroDic label. For example, Arrow with
        // useTemp false copies Arrow/Black's sprite and the label under key "Arrow".
        string ColorStr = useTemp ? "BlackTemp" : "Black";
        string keyStr = useTemp ? _btn.name + "Temp" : _btn.name;
        // Nothing changes unless both the option's sprite child and the entry's Btn/Image exist.
        // The label is only set when its key and Btn/Text are both present.
        if (_btn.Find(ColorStr) && _btn.parent.parent.Find("Btn/Image") != null)
        {
            _btn.parent.parent.Find("Btn/Image").GetComponent<Image>().sprite = _btn.Find(ColorStr).GetComponent<Image>().sprite;
            if (btnIntroDic.ContainsKey(keyStr) && _btn.parent.parent.Find("Btn/Text") != null)
            {
                _btn.parent.parent.Find("Btn/Text").GetComponent<Text>().text = btnIntroDic[keyStr];
            }
        }
    }

    void SwitchCurToolByArMode(bool isAr)
    {
        // AR mode shows the SignTools group and hides the PointColor group; screen mode does the
        // reverse. Each group is the button's parent object.
        if (isAr)
        {
            UIMenuControl.mBtnDic["SignTools"].btn.transform.parent.gameObject.SetActive(true);
            UIMenuControl.mBtnDic["PointColor"].btn.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            UIMenuControl.mBtnDic["SignTools"].btn.transform.parent.gameObject.SetActive(false);
            UIMenuControl.mBtnDic["PointColor"].btn.transform.parent.gameObject.SetActive(true);
        }
    }

    private void AllUserIsLeave(object obj)
    {
        if (!mInRoom) return;
        LeaveRoom();
    }

    /// <summary>
    /// Shows a tip that stays until the reply arrives, then requests exit for the current room id.
    /// On success it clears the user's call state, returns to portrait and opens the role's main
    /// screen. On failure it clears isLeaveing and offers a retry alert.
    /// </summary>
    void LeaveRoom()
    {
        if (isLeaveing) return;
        isLeaveing = true;
        Tips.Show("退出通话中...", -1);
        Debug.Log("退出通话中");
        ServerManager.ExitRoom((res, data) =>
        {
            Tips.Hide();

            if (res == true)
            {
                // Cleared before the UI switch so later Hangup, AllUserIsLeave or quit events do
                // nothing.
                mInRoom = false;
                DataManager.CurUserMark = UserMark.Free;
                DataManager.ClearOrderDTO();
                UIManager.HideAll();
                Screen.orientation = ScreenOrientation.Portrait;
                if (DataManager.isExpert)
                {
                    UIManager.Show("UIMainExpert");
                    // An evaluation screen is opened only when the exit reply's text is "0".
                    if (data.ToString() == "0")
                        UIManager.Show("UIExpertEvaluate", DataManager.EvaluationInfo);
                }
                else
                {
                    UIManager.Show("UIUserMenu");
                    if (data.ToString() == "0")
                        UIManager.Show("UIEvaluationNew");
                }
            }
            else
            {
                // Allows LeaveRoom to run again from the alert's retry or from another trigger.
                isLeaveing = false;
                Alert.Show("退出房间异常，请重试", () =>
                {
                    if (!mInRoom) return;
                    LeaveRoom();
                });
                if (!string.IsNullOrEmpty(data.ToString()))
                    Alert.Show("退出房间异常，请重试" + "\n" + data.ToString(), () =>
                    {
                        if (!mInRoom) return;
                        LeaveRoom();
                    });
                Debug.LogError("退出房间异常" + "\n" + data.ToString());
            }
        }, DataManager.userInfo.F_RoomId);
    }

    /// <summary>
    /// Copies the waiting party's name, account and avatar into EvaluationInfo with the room id.
    /// Show calls it so the evaluation screens shown after exit have this data.
    /// </summary>
    void SeaveEvalInfo() {
        DataManager.EvaluationInfo.RoomID = DataManager.userInfo.F_RoomId;
        UserInfo info = new UserInfo();
        info.F_UserName = DataManager.userInfo.F_WaitName;
        info.F_UniqueCode = DataManager.userInfo.F_WaitAccount;
        info.F_UserHeaderUrl = DataManager.userInfo.F_WaitHeaderUrl;
        DataManager.EvaluationInfo.Personal = info;
    }
    /// <summary>
    /// Order: a non-expert stops polling for helpable users, the evaluation data is saved, and a
    /// non-expert's camera view and culling mask are set up. Then the call is joined, a non-expert
    /// starts screen rendering, and the waiting overlay opens.
    /// </summary>
    public override void Show(object obj = null)
    {
        base.Show(obj);
        if (!DataManager.isExpert)
        {
            MsgPolling.GetInstance().Stop_GetUserLIst_CanHelpOthers();
        }
        SeaveEvalInfo();
        if (!DataManager.isExpert)
        {
            ARCommon.ShowCamView();
            StartCoroutine(mRoomMan.SetCamCullingMask(true));
        }
        if (UseAgora)
        {
            AgoraManager.GetInstance().InitEngine();
            // The video mode comes from the room manager, so mRoomMan must already be found by
            // Awake.
            AgoraManager.GetInstance().join(DataManager.userInfo.F_RoomId, mRoomMan.mVideoMode);
            mInRoom = true;
        }
        else
        {
            if (!DataManager.isExpert) 
                EventCenter.DispatchEvent("Agora_OnJoinChannelSuccess","1122");
        }

        if (!DataManager.isExpert) ScreenTextureManager.StartRender();
        
        UIManager.Show("UIWaitOthersInRoom", null);

    }

    /// <summary>
    /// Undoes Show: polling resumes for non-experts, the call is left, AR and the camera view end,
    /// and rendering stops. The menu object is then destroyed, so a later Show needs a new
    /// instance.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        if (!DataManager.isExpert)
        {
            MsgPolling.GetInstance().Start_GetUserLIst_CanHelpOthers();
        }
        AgoraManager.GetInstance().leave();
        ARCommon.EndAR();
        ARCommon.HideCamView();
        if (!DataManager.isExpert) ScreenTextureManager.StopRender();
        Destroy(gameObject);
    }

    /// <summary>
    /// The payload is a SignDrawInfo. Brush and sign are AR tools, so their group is shown, the
    /// option marked and the header icon updated. Point mode shows the point-color group. Other
    /// modes change nothing.
    /// </summary>
    void GetToolModeMess(object data)
    {
        switch ((data as SignDrawInfo).ToolMode)
        {
            case ToolMode.BRUSH:
                SwitchCurToolByArMode(true);
                UIMenuControl.mBtnDic["Brush"].SetChoiceUI(true);
                ShowChoiceIcon(UIMenuControl.mBtnDic["Brush"].btn.transform);
                break;
            case ToolMode.SIGN:
                SwitchCurToolByArMode(true);
                UIMenuControl.mBtnDic["Arrow"].SetChoiceUI(true);
                ShowChoiceIcon(UIMenuControl.mBtnDic["Arrow"].btn.transform);
                break;
            case ToolMode.POINT:
                SwitchCurToolByArMode(false);
                break;
        }
    }
    /// <summary>
    /// The payload is the mBtnDic key of the chosen mode, and only "AR" counts as AR. The AR-only
    /// tools are enabled exactly when AR is on.
    /// </summary>
    void GetSwitchARModeMess(object data)
    {
        
        var sdata = data as string;
        UIMenuControl.mBtnDic[sdata].SetChoiceUI(true);
        ShowChoiceIcon(UIMenuControl.mBtnDic[sdata].btn.transform);
        mIsAR = sdata == "AR";
        SwitchCurToolByArMode(mIsAR);
        foreach (MenuBtnInfo info in mNoArDisBtn)
        {
            SwitchBtn(info.btn, mIsAR);
        }
    }
    /// <summary>
    /// The payload is a bool array: [0] is whether drawing on a frozen screen, and [1] picks the
    /// Confirm panel over the Tips panel. For example, {true, false} shows Tips, enables the
    /// AR-only tools and dims the mode buttons.
    /// </summary>
    void GetSwitchDrawModeMess(object data)
    {
        bool[] booldata = data as bool[];
        mIsDeawInScreen = booldata[0];
        // Re-enables the FrozenScreen button that was dimmed when it was clicked.
        SwitchBtn(UIMenuControl.mBtnDic["FrozenScreen"].btn, true);
        UIMenuControl.mBtnDic["FrozenScreen"].ChangeImg(!mIsDeawInScreen);
        UIMenuControl.mBtnDic["Brush"].ChangeImg(!mIsDeawInScreen);
        // Both panels are hidden first, so at most one of them is visible after this call.
        mShotsTips.gameObject.SetActive(false);
        mShotsConfirm.gameObject.SetActive(false);
        if (mIsDeawInScreen)
        {
            if (booldata[1])
            {
                mShotsConfirm.gameObject.SetActive(true);
            }
            else
            {
                mShotsTips.gameObject.SetActive(true);
            }
        }

        if (mIsDeawInScreen)
        {
            foreach (MenuBtnInfo item in mNoArDisBtn)
            {
                SwitchBtn(item.btn, true);
            }
            foreach (MenuBtnInfo info in mScreenDisBtn)
            {
                SwitchBtn(info.btn, !mIsDeawInScreen);
            }
        }
        else
        {
            // When drawing stops, the mode buttons come back and the AR-only tools again follow
            // mIsAR.
            foreach (MenuBtnInfo info in mScreenDisBtn)
            {
                SwitchBtn(info.btn, !mIsDeawInScreen);
            }
            foreach (MenuBtnInfo info in mNoArDisBtn)
            {
                SwitchBtn(info.btn, mIsAR);
            }
        }
    }
    /// <summary>
    /// Sets each AR-only tool enabled exactly when drawing on a frozen screen, whatever the value
    /// of ar.
    /// </summary>
    protected void SwitchBtnStateForeachTT(bool ar)
    {
        if (ar)
        {
            foreach (MenuBtnInfo info in mNoArDisBtn)
            {
                SwitchBtn(info.btn, mIsDeawInScreen);
            }
        }
        else
        {
            foreach (MenuBtnInfo info in mNoArDisBtn)
            {
                SwitchBtn(info.btn, mIsDeawInScreen);
            }
        }
    }

    /// <summary>
    /// 将颜色选择和尺寸选择的按钮方向翻转回去，根据按钮名称将当前按钮改为圆角
    /// </summary>
    /// <param name="root"></param>
    void FlashbackChildren(Transform root)
    {
        List<Transform> list = new List<Transform>();
        for (int i = root.childCount - 1; i >= 0; i--)
        {
            var child = root.GetChild(i);
            child.SetParent(null);
            list.Add(child);
            if (child.name == "TBule")
            {
                ChangeItemImg(child);
            }
        }
        for (int i = 0; i < list.Count; i++)
        {
            list[i].SetParent(root);
            list[i].transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Switches the toggle to its "off" sprite and makes the image sliced with a filled center. A
    /// pixels-per-unit multiplier of 20 sets how its corners scale.
    /// </summary>
    void ChangeItemImg(Transform tran)
    {
        Debug.Log("改按钮背景为圆角:" + tran.name);
        if (tran.name == "Size4")
        {
            Debug.Log("改按钮背景为圆角:" + tran.name);
        }
        tran.GetComponent<BtnLikeToggle>().ChangeSprite(false);
        Image image = tran.GetComponent<Image>();
        image.type = Image.Type.Sliced;
        image.fillCenter = true;
        image.pixelsPerUnitMultiplier = 20;
    }

    void AdjustCanVasForHor(CanvasScaler canSca, float whRatio, float match = 0.5f)
    {
        // The reference width is 1080 and the height follows the ratio. For example, a 1080x2340
        // screen gives 2.1667, so the reference is 1080x2340; match 0.5 weighs width and height
        // equally.
        canSca.referenceResolution = new Vector2(1080, 1080 * whRatio);
        canSca.matchWidthOrHeight = match;
    }

    /// <summary>
    /// Runs in two phases. A "Ready" payload re-lays the menu groups before rotation; any other
    /// payload rotates and places the menu box afterwards. The "Ready" phase can repeat until the
    /// second phase sets isHorizontal.
    /// </summary>
    void ScreenReversal(object obj)
    {
        if (isHorizontal) return;
        bool isBef = (obj as string) == "Ready" ? true : false;
        RectTransform box = mMenuControl.GetComponent<RectTransform>();
        if (isBef)
        {
            Debug.Log("屏幕翻转：翻转前调整");
            float whRatio = (float)Screen.height / Screen.width;
            AdjustCanVasForHor(GetComponent<CanvasScaler>(), whRatio);
            for (int i = 0; i < box.childCount; i++)
            {
                Transform child = box.GetChild(i);
                if (child.name == "ARMode" ||
                    child.name == "SignTools" ||
                    child.name == "More"||
                    child.name=="PointColor")
                {
                    var signGroup = child.Find("Group").GetComponent<GridLayoutGroup>();
                    Transform TBlue = signGroup.transform;
                    // Turns the gap between the cell's height and width into horizontal spacing,
                    // with half of it as top padding. For example, a 100x160 cell gives spacing 60
                    // and padding 30.
                    signGroup.spacing = new Vector2(signGroup.cellSize.y - signGroup.cellSize.x, 0);
                    signGroup.padding.top = (int)(signGroup.cellSize.y - signGroup.cellSize.x) / 2;
                    signGroup.startAxis = GridLayoutGroup.Axis.Vertical;
                    ChangeItemImg(TBlue.GetChild(0));
                    if (child.name == "More")
                        signGroup.startCorner = GridLayoutGroup.Corner.LowerRight;
                    else
                    {
                        signGroup.startCorner = GridLayoutGroup.Corner.LowerLeft;
                        // Every group except More is reversed in sibling order and starts from the
                        // lower-left corner; More starts from the lower right.
                        FlashbackChildren(TBlue);
                    }
                    signGroup.startCorner = child.name == "More" ?
                        GridLayoutGroup.Corner.LowerRight :
                        GridLayoutGroup.Corner.LowerLeft;
                    for (int j = 0; j < TBlue.childCount; j++)
                    {
                        Transform childInTBlue = TBlue.GetChild(j);
                        // Each item turns +90 degrees, which cancels the -90 degree turn applied
                        // to the whole box in the second phase.
                        childInTBlue.localEulerAngles = new Vector3(0, 0, 90);
                        if (childInTBlue.name == "Size" || childInTBlue.name == "Color")
                        {
                            var tempSignGroup = childInTBlue.GetComponentInChildren<GridLayoutGroup>();
                            var childArray = tempSignGroup.transform;
                            // The last option in the Size and Color sub-grids gets the rounded
                            // background, and Size's shadow is hidden.
                            ChangeItemImg(childArray.GetChild(childArray.childCount - 1));
                            if (childInTBlue.name == "Size")
                            {
                                childInTBlue.transform.Find("Shadow").gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
            //按钮文字翻转
            UIMenuControl.mBtnDic["ARMode"].btn.transform.localEulerAngles = new Vector3(0, 0, 90);
            UIMenuControl.mBtnDic["SignTools"].btn.transform.localEulerAngles = new Vector3(0, 0, 90);
            UIMenuControl.mBtnDic["PointColor"].btn.transform.localEulerAngles = new Vector3(0, 0, 90);

            UIMenuControl.mBtnDic["FrozenScreen"].btn.transform.localEulerAngles = new Vector3(0, 0, 90);
            UIMenuControl.mBtnDic["Revoke"].btn.transform.localEulerAngles = new Vector3(0, 0, 90);
            UIMenuControl.mBtnDic["More"].btn.transform.localEulerAngles = new Vector3(0, 0, 90);
            // Centered anchors make the localPosition set in the second phase relative to the
            // parent's center.
            box.anchorMin = new Vector2(0.5f, 0.5f);
            box.anchorMax = new Vector2(0.5f, 0.5f);
        }
        else
        {
            isHorizontal = true;
            Debug.Log("屏幕翻转：翻转后调整");
                // unit scales screen pixels to the 1080 reference. For example, on a 2340x1080
                // screen unit is 1 and x is -2340/2 + 86 = -1084, which puts the box near the left
                // edge.
                float unit = Mathf.Min(Screen.width, Screen.height) / 1080f;
                box.eulerAngles = new Vector3(0, 0, -90);
                box.localPosition = new Vector3(-Mathf.Max(Screen.width, Screen.height) / 2 / unit + 86, 0, 0);
        }
    }

    /// <summary>
    /// On quit while in a room, the exit request goes through the same guarded LeaveRoom.
    /// </summary>
    protected void OnApplicationQuit()
    {
        if (!mInRoom) return;
        LeaveRoom();
    }
}
