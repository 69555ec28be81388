/*
 * Drives the PC-side remote-assistance screen: it wires the toolbar, chat box, room and expert
 * lists, user stats panel and camera/voice controls to the shared managers reached through
 * Global.Ins, ServerMessManager and TestHome. Start builds everything in a fixed order, because
 * InitBtnEvent fills the button dictionaries that SwitchARModeBtn, SwitchBrushIcon and the click
 * handlers read later. A toolbar click first closes every other open panel registered in
 * Global.Ins.mBtnDic, then AddBtnEvent dispatches on the button's GameObject name. The dispatch
 * switches local drawing state and sends a matching command to the other side. Room and expert
 * lists are rebuilt from server data into GroupManager rows, each with its own leave, ask or mute
 * handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using ICSharpCode.SharpZipLib.Core;
using UnityEngine;
using UnityEngine.UI;
using ZXing;


public class RemoteUIManagerPC : RemoteUIManager
{
    #region 变量
    /// <summary>
    /// Buttons that SwitchARModeBtn enables or disables together; filled by InitBtnDicOfARMode as
    /// buttons are set up.
    /// </summary>
    List<Button> mOnlyARBtnList = new List<Button>();
    /// <summary>
    /// Toolbar buttons keyed by GameObject name; if two buttons share a name, only the first one
    /// registered is kept.
    /// </summary>
    Dictionary<string, BtnInfo> mBtnNameDic = new Dictionary<string, BtnInfo>();
    /// <summary>
    /// Maps a color or size button name to a 1-based number; AddBtnEvent turns it into a color
    /// index or a brush size.
    /// </summary>
    Dictionary<string, int> mBtnIdDic = new Dictionary<string, int>();
    /// <summary>
    /// Set at the end of InitBtnEvent from the button named "FrozenScreen"; used by
    /// SetShotsBtnActive.
    /// </summary>
    GameObject mShotsBtn;
    /// <summary>
    /// Set from the button named "Brush"; SwitchBrushIcon swaps its sprite and child icons.
    /// </summary>
    Button mBrushBtn;
    Text mTipsTxt;
    public Toggle mCamSwitch;
    public Toggle mTogTarget;
    EnterpriseFileManager mEpFileMan;
    Button chatSendBtn;
    /// <summary>
    /// The Canvas on this object; SetCanvasSortOrder raises it while a Size or Color submenu is
    /// open.
    /// </summary>
    Canvas mCanvas;

    public override EnterpriseFileManager EpFileMan { get { return mEpFileMan; } }
    #endregion
    void Start()
    {

        // The Canvas must be cached before any button click can reach SetCanvasSortOrder.
        mCanvas = GetComponent<Canvas>();

        transform.Find("UserInfo/SetUP").gameObject.SetActive(false);
        mTipsTxt = transform.Find("Tips/Text").GetComponent<Text>();
        mTipsTxt.transform.parent.transform.GetComponent<Button>().onClick.AddListener(() =>
        {
            Global.Ins.ChatUIMan.ShowChatList();
        });
        // The steps from here must stay in order: InitBtnEvent fills mBtnNameDic, mOnlyARBtnList
        // and mBrushBtn. SwitchARModeBtn and SwitchBrushIcon index into these, and would fail if
        // called earlier.
        AddBtnIdDic();
        InitBtnEvent();
        InitSendTalkEvnt();
        // On non-phone platforms this coroutine resizes and shifts the side panels over the next
        // frame and also registers the camera switch events.
        StartCoroutine(AdaptationUI());
        SwitchARModeBtn(false);
        SwitchBrushIcon(false);
        InitUserInfoUI();
        mEpFileMan = transform.Find("FolderRoot").GetComponent<EnterpriseFileManager>();
        InitCallInfo();

        mRemoteIcon = transform.Find("RemoteIcon");
        InitRemoteIcon();

        InitRoomInfo();

        mFileView.transform.parent.parent.gameObject.SetActive(true);
    }
    #region 数据统计界面
    /// <summary>
    /// Builds a yyyyMMdd-style string by hand-padding month and day with a leading "0". Month 3 and
    /// day 7 give "03" and "07" after the year.
    /// </summary>
    string GetDateStr()
    {
        string month = "";
        string day = "";
        int year = DateTime.Now.Year;
        int month0 = DateTime.Now.Month;
        int day0 = DateTime.Now.Day;
        if (month0 < 10)
        {
            month = "0";
        }
        if (day0 < 10)
        {
            day = "0";
        }
        return year + month + month0 + day + day0;
    }
    /// <summary>
    /// Sends two stats requests for today's date range, type "1" and type "2". Each callback writes
    /// the value of the last entry in the returned list into the Count or Time label. If a reply is
    /// null, its label is set to an empty string.
    /// </summary>
    void InitCallInfo()
    {




        string strNum = "";
        string strTime = "";
        ServerMessManager.Ins.GetExpertBarData(DataManager.userInfo.F_UniqueCode, DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"), "1", "1", (info) =>
        {

            if (info != null)
            {
                BarData datas = info.data;
                for (int i = 0; i < datas.list.Count; i++)
                {
                    var item = datas.list[i];
                    strNum = item.Value;

                    Debug.Log(i + "==>" + item.Key + "   " + item.Value);

                }
            }

            // strNum and strTime are shared by both callbacks, so whichever reply arrives second
            // logs both values.
            Debug.Log("次数" + strNum + "时间：" + strTime);
            transform.Find("UserInfo/Count/Text").GetComponent<Text>().text = strNum;



        });
        ServerMessManager.Ins.GetExpertBarData(DataManager.userInfo.F_UniqueCode, DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"), "2", "1", (info) =>
        {

            if (info != null)
            {
                BarData datas = info.data;
                for (int i = 0; i < datas.list.Count; i++)
                {
                    var item = datas.list[i];
                    strTime = item.Value;
                    Debug.Log(i + "==>" + item.Key + "   " + item.Value);

                }
            }

            Debug.Log("次数" + strNum + "时间：" + strTime);
            transform.Find("UserInfo/Time/Text").GetComponent<Text>().text = strTime;


        });







    }
    #endregion

    #region 专家界面
    /// <summary>
    /// Plain holder for an account name, a room count and a call time.
    /// </summary>
    class CallInfo
    {
        public string F_UserAccount = "";
        public int F_InRoomNum = 0;
        public int F_CallTime = 0;
    }

    /// <summary>
    /// Hides the expert panel and snaps it, with a zero-length tween, one panel height below its
    /// start position. The Close button slides it back there over 0.3 s and deactivates it only
    /// when the tween completes.
    /// </summary>
    private void InitRoomInfo()
    {


        Transform RoomInfo = transform.Find("RoomInfo");
        Transform ExpertInfo = transform.Find("ExpertInfo");

        ExpertInfo.gameObject.SetActive(false);

        Vector2 mExpertInfoSize = ExpertInfo.GetComponent<RectTransform>().rect.size;
        float eiStartPosY = ExpertInfo.localPosition.y;

        // With a 400-unit tall panel starting at y = 100, the hidden position is y = -300.
        float eiUIEndPosY = eiStartPosY - mExpertInfoSize.y;
        ExpertInfo.DOLocalMoveY(eiUIEndPosY, 0f);
        RoomInfo.Find("AskBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            transform.GetComponentInChildren<ExpertRetrieveManager>(true).SetViewActive(true);
        });
        ExpertInfo.Find("Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            ExpertInfo.DOLocalMoveY(eiUIEndPosY, 0.3f).OnComplete(() =>
            {
                ExpertInfo.gameObject.SetActive(false);
            });

        });
    }
    /// <summary>
    /// Puts the channel name and the local uid on two lines of the room info field.
    /// </summary>
    public override void ShowRoomInfo()
    {
        transform.Find("RoomInfo/RoomInfo").GetComponent<InputField>().text = "cname:" + TestHome.app.mChannelName + "\nuid:" + TestHome.app.mUserSurface.GetUid();
    }
    /// <summary>
    /// Rebuilds the expert list from a CallWait reply. Entries whose F_UserRole isn't "001", and
    /// the signed-in user's own account, are skipped. Rows are numbered from 0 in the order that
    /// remains.
    /// </summary>
    void UpDateExpertInfo(GroupManager group)
    {
        StartCoroutine(ServerMessManager.Ins.CallWait((rInfo) =>
                {
                    var info = rInfo;
                    group.HideAllChild();
                    int id = 0;

                    foreach (var item in info.otherProList)
                    {

                        if (item.F_UserRole != "001")//不是专家
                        {
                            continue;
                        }
                        if (item.F_UserAccount == UserLoad.mUserAccount)
                        {
                            continue;
                        }
                        var child = group.AddItemById(id++).transform;
                        child.gameObject.SetActive(true);
                        child.Find("Name").GetComponent<Text>().text = item.F_UserName;
                        child.Find("Account").GetComponent<Text>().text = item.F_UserAccount;
                        var btn = child.Find("AskBtn").GetComponent<Button>();
                        // Listeners are cleared before adding, so refilling a row on a later
                        // refresh does not stack ask handlers.
                        btn.onClick.RemoveAllListeners();
                        btn.onClick.AddListener(() =>
                        {
                            AskExpert(item.F_UserAccount);
                            UpDateExpertInfo(group);
                        });

                        // The ask button starts hidden and is shown only for F_UsingMark 1. Marks
                        // 0 and 2–5 set the state color, and any other value leaves the color as
                        // it was.
                        btn.gameObject.SetActive(false);
                        switch (item.F_UsingMark)
                        {
                            case 0:
                                //空闲
                                child.transform.Find("State/Color").GetComponent<Image>().color = Color.red;
                                break;
                            case 1:
                                //  1：征用中        
                                child.transform.Find("State/Color").GetComponent<Image>().color = Color.green;
                                btn.gameObject.SetActive(true);
                                break;
                            case 2:
                                //2：索引中
                            case 3:
                                //3：正在会议中         
                            case 4:
                                //4：    与老师会议中 
                            case 5:
                                //5：    与专家会议中 
                                child.transform.Find("State/Color").GetComponent<Image>().color = Color.blue;
                                break;

                            default:
                                break;

                        }
                    }
                }));
    }


    /// <summary>
    /// Refreshes the room list after a 2 s delay. Invoke looks the method up by its string name, so
    /// renaming DoUpDateRoomUserList stops the refresh without a compile error.
    /// </summary>
    public override void UpDateRoomUserList()
    {
        Invoke("DoUpDateRoomUserList", 2f);
    }
    /// <summary>
    /// Users are placed first from row 0. Experts follow, starting at the user count: 3 users fill
    /// rows 0–2 and the first expert goes in row 3.
    /// </summary>
    void DoUpDateRoomUserList()
    {
        var RoomInfo = transform.Find("RoomInfo");
        var ExpertInfo = transform.Find("ExpertInfo");
        GroupManager _groupU = RoomInfo.GetComponentInChildren<GroupManager>();
        GroupManager _groupE = ExpertInfo.GetComponentInChildren<GroupManager>();
        var _infoMess = ServerMessManager.Ins.GetRoomInfoById(TestHome.app.mChannelName);
        _groupU.HideAllChild();
        AddUserUIOfRoom(_groupU, _infoMess.F_UserList);
        AddUserUIOfRoom(_groupU, _infoMess.F_ExpertList, _infoMess.F_UserList.Count);
    }
    /// <summary>
    /// A cached head icon is applied at once. Otherwise the image shows the frame's own sprite as a
    /// placeholder and is registered with ServerMessManager, which loads the picture for it.
    /// </summary>
    void SetUserHeadIco(Transform icon, string id, string url)
    {
        if (!ServerMessManager.Ins.HeadIconList.ContainsKey(id))
        {
            Image iconImage = icon.Find("Image").GetComponent<Image>();
            iconImage.sprite = icon.GetComponent<Image>().sprite;//预防图片未加载出来处理
            ServerMessManager.Ins.AddHeadIcon(id, url, iconImage);//添加到自动加载图片处
            iconImage.sprite = icon.GetComponent<Image>().sprite;//预防图片未加载出来处理
        }
        else
        {
            icon.Find("Image").GetComponent<Image>().sprite = ServerMessManager.Ins.HeadIconList[id];
        }
    }
    /// <summary>
    /// Fills rows startId, startId+1, and so on, one per list entry. The Account label shows
    /// F_AgoraId, which RemoveUserOfRoom later matches against.
    /// </summary>
    void AddUserUIOfRoom(GroupManager group, List<ServerMessManager.ExpertRoleInfo> list, int startId = 0)
    {
        int id = startId;
        foreach (var item in list)
        {
            var child = group.AddItemById(id++).transform;
            child.gameObject.SetActive(true);
            child.transform.Find("Name").GetComponent<Text>().text = item.F_UserName;
            child.transform.Find("Account").GetComponent<Text>().text = item.F_AgoraId;
            SetUserHeadIco(child.transform.Find("Icon"), item.F_UniqueCode, item.F_UserHeaderUrl);
            // Clearing first keeps a refilled row from holding the previous person's leave
            // handler.
            child.transform.Find("LeaveBtn").GetComponent<Button>().onClick.RemoveAllListeners();
            // Leave on the user's own row leaves the channel locally; on anyone else's row it
            // sends that person a leave request using their parsed Agora id.
            if (item.F_UserAccount == UserLoad.mUserAccount)
            {
                child.transform.Find("LeaveBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                    Global.Ins.AgoraMan.onLeaveButtonClicked();

                });
            }
            else
            {
                child.transform.Find("LeaveBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                    Global.Ins.RemoteSrc.SendLeaveRoomMess(uint.Parse(item.F_AgoraId));
                });
            }
            var mVOiceBlt = child.transform.Find("Voice").GetComponent<BtnLikeToggle>();
            // A missing (null or empty) F_AgoraId leaves the id at 0 here, as in the check below.
            uint agoraId = string.IsNullOrEmpty(item.F_AgoraId) ? 0 : uint.Parse(item.F_AgoraId);

            // The mute state follows the toggle's IsOn at click time, for the id captured when the
            // row was built.
            mVOiceBlt.OnClickEvent = () =>
            {
                TestHome.app.mRtcEngine.MuteRemoteAudioStream(agoraId, mVOiceBlt.IsOn);
            };

            if (!string.IsNullOrEmpty(item.F_AgoraId))
                Global.Ins.AddUserName(uint.Parse(item.F_AgoraId), item.F_UserName);
        }


    }

    /// <summary>
    /// Finds the first room row whose Account text equals the uid and destroys it. Nothing happens
    /// if no row matches.
    /// </summary>
    public override void RemoveUserOfRoom(uint uid)
    {
        GroupManager _groupU = transform.Find("RoomInfo").GetComponentInChildren<GroupManager>();
        for (int i = 0; i < _groupU.transform.childCount; i++)
        {
            var item = _groupU.transform.GetChild(i);
            if (item.Find("Account").GetComponent<Text>().text == uid.ToString())
            {
                Destroy(item.gameObject);
                return;
            }
        }
    }
    /// <summary>
    /// An empty expert id is ignored. Otherwise a join request is sent and the server's reply
    /// message is shown as a tip.
    /// </summary>
    void AskExpert(string eid)
    {
        if (eid == "")
        {
            return;
        }
        var reqMess = ServerMessManager.Ins.AskJoinRoom(eid,1);
        Global.Ins.FileTranMSrc.ShowTips(reqMess.message);
    }

    #endregion

    void AddBtnIdDic()
    {
        // Colors and sizes share the numbers 1–4. AddBtnEvent uses the button name to decide which
        // meaning applies.
        mBtnIdDic = new Dictionary<string, int>(){

      {"Red", 1 },

      {"Green", 2 },

      {"Yellow", 3 },

      {"Bule", 4 },

      {"Size1", 1 },

      {"Size2", 2 },

      {"Size3", 3 },

      {"Size4", 4 }

  };
    }

    /// <summary>
    /// Fills the name and account labels, hooks Logout to leaving the channel, and registers the
    /// main user's head image for loading.
    /// </summary>
    void InitUserInfoUI()
    {

        // 修改用户信息界面

        Transform UserInfo = transform.Find("UserInfo");

        UserInfo.Find("Name").GetComponent<Text>().text = UserLoad.UserName;
        UserInfo.Find("Account").GetComponent<Text>().text = UserLoad.mUserNiceName;
        UserInfo.Find("Logout").GetComponent<Button>().onClick.AddListener(() =>
      {
          Global.Ins.AgoraMan.onLeaveButtonClicked();
      });

        Image Icon = UserInfo.Find("VideoView/Image/Image/Image").GetComponent<Image>();
        ServerMessManager.Ins.AddHeadIcon(SYLoadManager.Ins.MainUserInfo.F_UniqueCode, SYLoadManager.Ins.MainUserInfo.F_AskerHeaderUrl, Icon);//添加到自动加载图片处
    }

    void InitSendTalkEvnt()
    {




        // The send button listener captures this input field, so both the button and the Enter key
        // in Update read the same field.
        var ipf = transform.Find("ToolsRoot/SendMessRoot/Mess").GetComponent<InputField>();

        chatSendBtn = transform.Find("ToolsRoot/SendMessRoot/Send").GetComponent<Button>();
        chatSendBtn.onClick.AddListener(() =>{ in_chatSendBtn_onClick(ipf); });
    }
    /// <summary>
    /// Empty input is ignored. The message goes out as "UserName:text". A null id from SendTalkMess
    /// means the send failed: the text is kept for a retry and a failure tip is shown. On success
    /// the field is cleared, the id is relayed, and the message is added to the chat list and tips.
    /// </summary>
    void in_chatSendBtn_onClick(InputField ipf) {
		if (ipf.text != "")
		{
			string inputMess = UserLoad.UserName + ":" + ipf.text;
			string guidm = ServerMessManager.Ins.SendTalkMess(inputMess);
			if (guidm != null)
			{
				ipf.text = "";
				Global.Ins.RemoteSrc.SendTalkMess(guidm);
				Global.Ins.ChatUIMan.AddChatItem(inputMess, "远端用户");
				ShowRemoteStateIcon(1);
				ShowTips(inputMess);
			}
			else
			{
				Global.Ins.FileTranMSrc.ShowTips("信息发送失败，请重试");
			}
		}
	}
    //按钮监听
    void InitBtnEvent()
    {


        // Each toolbar child without a usable Button is skipped. A child with a "Mask/Group"
        // becomes a sliding submenu whose own children are registered as buttons too.
        Transform _btnRoot = transform.Find("ToolsRoot/Group");
        for (int i = 0; i < _btnRoot.childCount; i++)
        {
            Transform child = _btnRoot.GetChild(i);



            var info = InitBtnInfo(child);
            if (info == null)
            {
                continue;
            }
            Transform moveTran = child;

            if (child.Find("Mask/Group") != null)//带有子按钮类
            {
                moveTran = child.Find("Mask/Group");

                var _layout = moveTran.GetComponent<GridLayoutGroup>();
                info.moveTran = moveTran.transform;
                info.openPos = moveTran.localPosition;
                // The submenu's closed position is lowered by one cell height per child. A cell
                // height of 80 with 4 children moves it 320 units down, and it starts closed.
                info.closePos = moveTran.localPosition + new Vector3(0, -_layout.cellSize.y * moveTran.childCount, 0);
                moveTran.localPosition = info.closePos;


                // This listener is added after the one from InitBtnInfo, so other open panels
                // close before this submenu toggles.
                info.btn.onClick.AddListener(() =>
                {
                    info.SwitchUI();

                });
                if (!Global.Ins.mBtnDic.ContainsKey(moveTran.gameObject))
                {
                    Global.Ins.mBtnDic.Add(moveTran.gameObject, info);
                }


                for (int i1 = 0; i1 < moveTran.childCount; i1++)
                {
                    Transform child1 = moveTran.GetChild(i1);
                    BtnInfo info1 = InitBtnInfo(child1);

                    if (info1 != null && !Global.Ins.mBtnDic.ContainsKey(child1.gameObject))
                    {
                        Global.Ins.mBtnDic.Add(child1.gameObject, info1);
                    }


                }
                // The "Color" submenu also supplies the palette that both drawing scripts use.
                if (child.name == "Color")
                {
                    InitToolsColorList(moveTran);
                }
            }
            else if (!Global.Ins.mBtnDic.ContainsKey(moveTran.gameObject))
            {
                Global.Ins.mBtnDic.Add(child.gameObject, info);
            }




        }
        // These lookups need toolbar buttons named "FrozenScreen" and "Brush"; if either is
        // missing, the dictionary indexer throws.
        mShotsBtn = mBtnNameDic["FrozenScreen"].btn.gameObject;
        mBrushBtn = mBtnNameDic["Brush"].btn;

    }

    /// <summary>
    /// Uses the Button on the child itself, or else the one on a "Btn" child, and returns null when
    /// neither exists. Each button found gets a click listener that closes every other open
    /// registered panel and then runs AddBtnEvent with the child's name.
    /// </summary>
    private BtnInfo InitBtnInfo(Transform child)
    {
        Button btn;
        //按钮类型初始化
        if (child.GetComponent<Button>() != null)
        {
            btn = child.GetComponent<Button>();
        }
        else if (child.Find("Btn") != null && child.Find("Btn").GetComponent<Button>() != null)
        {
            btn = child.Find("Btn").GetComponent<Button>();
        }
        else
        {
            return null;
        }




        BtnInfo info = new BtnInfo();
        info.name = child.name;
        info.btn = btn;



        if (!mBtnNameDic.ContainsKey(child.name))
        {
            mBtnNameDic.Add(child.name, info);
        }

        info.btn.onClick.AddListener(() =>
        {
            foreach (var item in Global.Ins.mBtnDic)
            {
                if (item.Value.isOpen && item.Value.btn != info.btn)//关闭其他ui
                {
                    item.Value.CloseUI();
                }
            }
            AddBtnEvent(child.name, info.btn);
        });
        // Group ids are assigned by name only. Names not listed in InitBtnChoiceInfo keep whatever
        // GroupID BtnInfo starts with.
        InitBtnChoiceInfo(child.name, info);
        InitBtnDicOfARMode(child.name, info);

        return info;
    }
    //按钮监听初始化
    void InitBtnChoiceInfo(string name, BtnInfo info)
    {


        switch (name)
        {

            case "AR":
            case "Screen":
                info.GroupID = -1;
                break;
            case "Brush":
            case "Arrow":
                info.GroupID = 2;//GroupId分组
                break;
            case "Red":
            case "Green":
            case "Yellow":
            case "Bule":
                info.GroupID = 3;//GroupId分组
                break;
            case "Size1":
            case "Size2":
            case "Size3":
            case "Size4":
                info.GroupID = 4;//GroupId分组
                break;
            case "Local":
            case "Server":
            case "Model":
                info.GroupID = 5;//GroupId分组
                break;
        }
    }
    /// <summary>
    /// Only buttons with these exact names join the AR-only list that SwitchARModeBtn toggles.
    /// </summary>
    void InitBtnDicOfARMode(string name, BtnInfo info)
    {
        if (name == "Arrow" || name == "Brush" || name == "Model" || name == "Size")
        {
            mOnlyARBtnList.Add(info.btn);

        }
    }

    /// <summary>
    /// The break cases fall through to SetCanvasSortOrder at the end. The early returns under Model
    /// and FrozenScreen skip it, leaving the sort order unchanged.
    /// </summary>
    void AddBtnEvent(string name, Button btn)
    {
        Debug.Log("点击按钮:" + name);
        switch (name)
        {
            case "Screen":
                Global.Ins.RemoArConSrc.SwitchAR(false, 1, () =>
                {
                    Global.Ins.mBtnDic[btn.gameObject].SetChoiceUI();
                    // The message has the form "T=<command>;D=<state>" and is sent over the data
                    // stream once the switch callback runs.
                    string str = "T=" + (int)SendCmdState.AR_STATE + ";D=" + (int)ARState.HOVER;
                    TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, str);
                });
                break;
            case "AR":
                Global.Ins.RemoArConSrc.SwitchAR(true, 0, () =>
                {
                    Global.Ins.mBtnDic[btn.gameObject].SetChoiceUI();
                    string str = "T=" + (int)SendCmdState.AR_STATE + ";D=" + (int)ARState.ANNOTATION;
                    TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, str);
                });
                break;
            case "Arrow":
                Global.Ins.RemoteSrc.SendBtnMessage((int)ButtonCmdState.ARROW);
                Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.SIGN);
                break;
            case "Brush":
                Global.Ins.RemoteSrc.SendBtnMessage((int)ButtonCmdState.DRAW);
                Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.BRUSH);
                break;
            case "Red":
            case "Green":
            case "Yellow":
            case "Bule":
                // For "Green", id 2 selects color index 1 locally, and 2 is sent.
                var id = mBtnIdDic[name];
                Global.Ins.DrawTouSrc.m_CurrentColorId = id - 1;
                Global.Ins.RemoteSrc.SendDataMessage(id);
                break;
            case "Size1":
            case "Size2":
            case "Size3":
            case "Size4":
                // For "Size3", the local brush size becomes 3 and -3 is sent, so colors go out
                // positive and sizes negative through the same call.
                var id1 = mBtnIdDic[name];
                Global.Ins.DrawTouSrc.m_cxSize = id1;
                Global.Ins.RemoteSrc.SendDataMessage(-id1);
                break;
            case "Flashlight"://手电筒
                Debug.Log("手电筒");
                break;
            case "File"://资料库
                Debug.Log("资料库");
                // With user type 1 the file browser opens; any other type opens the received-file
                // view instead.
                if (TestHome.app.mUserType == 1)//远端使用者，打开资料库界面
                {
                    mFileView.SetFileViewActive(true);//下载展示界面
                }
                else
                {
                    Global.Ins.FileTranMSrc.OpenRecFile();//本地使用者查看远端文件界面
                }

                break;
            case "Local":
                Global.Ins.FileTranMSrc.TakeFile();
                break;
            case "Server":
                Global.Ins.FileTranMSrc.OpenRecFile();
                break;
            case "Model":
                if (TestHome.app.mUserType != 1)//远端使用者才能添加模型
                {
                    break;
                }
                if (Global.Ins.DrawTouSrc.mDrawInScreen)
                {
                    return;
                }
                Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.MODEL);
                Global.Ins.FileTranMSrc.OpenModPanle();//打开添加模型界面

                break;
            case "Revoke":
                Global.Ins.RemoteSrc.SendBtnMessage((int)ButtonCmdState.REVOKE);
                Global.Ins.DrawTouSrc.Revoke(1);
                break;
            case "Clear":

                ClearAllSign();
                break;
            case "FrozenScreen":
                // Static capture is refused while IsRemoteSign is set, and ignored while
                // IsContolSign is set. Otherwise the shot button is switched off before the
                // capture starts.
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
                break;
            case "RecordBtn":
                // The flag is flipped first, so a click while recording stops the recording and
                // the next click starts a new one.
                Global.Ins.IsStartRecording = !Global.Ins.IsStartRecording;
                if (Global.Ins.IsStartRecording)
                {
                    NatCorder.Examples.MyReplayCam.Ins.StartRecording();
                }
                else
                {
                    NatCorder.Examples.MyReplayCam.Ins.StopRecording();
                }
                break;
            case "TRData":
                Global.Ins.TRDataMan.SetViewActive(true);
                break;
        }
        SetCanvasSortOrder(name);
    }
    string mLastBtnName = "";
    /// <summary>
    /// Clicking Size or Color raises the canvas to order 1. Clicking the same one again drops it to
    /// 0, and any other button also resets it to 0. Because mLastBtnName is always updated, Color
    /// then Size keeps it at 1, while Color twice toggles it back to 0.
    /// </summary>
    private void SetCanvasSortOrder(string name)
    {
        if (name == "Size" || name == "Color")
        {
            if (name != mLastBtnName)
            {
                mCanvas.sortingOrder = 1;
            }
            else
            {
                mCanvas.sortingOrder = 0;
            }

        }
        else
        {
            mCanvas.sortingOrder = 0;
        }
        mLastBtnName = name;
    }

    /// <summary>
    /// 初始化颜色列表
    /// </summary>
    void InitToolsColorList(Transform _colorGroup)
    {
        // Colors are collected in child order and given to both the touch and the message drawing
        // scripts, so a color index means the same color in both.
        List<Color> _colorList = new List<Color>();
        for (int i = 0; i < _colorGroup.childCount; i++)
        {
            var _color = _colorGroup.GetChild(i).Find("Color").GetComponent<Image>() ?? _colorGroup.GetChild(i).gameObject.AddComponent<Image>();
            _colorList.Add(_color.color);
            Debug.Log("添加颜色：" + _color.color);
        }
        Global.Ins.DrawTouSrc.SetColorList(_colorList);
        Global.Ins.DrawMessSrc.SetColorList(_colorList);
    }
    /// <summary>
    /// 回车键发送聊天内容
    /// </summary>
    void Update()
    {
        // Enter sends only while the send button is active in the hierarchy, by invoking the same
        // onClick listener that a mouse click uses.
        if (Input.GetKeyDown(KeyCode.Return) && chatSendBtn != null && chatSendBtn.gameObject.activeInHierarchy)
        {
            chatSendBtn.onClick.Invoke();
        }
    }
    /// <summary>
    /// 切换AR模式后的改变
    /// </summary>
    /// <param name="_active"></param>
    public override void SwitchARModeBtn(bool _active)
    {
        // AR-only buttons follow the mode. Afterwards the AR or Screen button is shown as the
        // chosen one.
        for (int i = 0; i < mOnlyARBtnList.Count; i++)
        {
            SwitchBtn(mOnlyARBtnList[i], _active);
        }
        var type = _active ? "AR" : "Screen";
        mBtnNameDic[type].SetChoiceUI();
    }
    /// <summary>
    /// 副屏看到的后更新静屏按钮图片，返回是否更改
    /// </summary>
    /// <returns></returns>
    public override bool SetShotsBtnActive(bool _active)
    {
        // The return value is whatever ChangeSprite reports, and the button's state is switched to
        // match.
        var b = mShotsBtn.GetComponent<BtnLikeToggle>().ChangeSprite(_active);
        SwitchBtn(mShotsBtn.GetComponent<Button>(), _active);
        return b;
    }
    public void SetBtnActveByName(string _name, bool _active)
    {

    }
    /// <summary>
    /// 收到静态标注后副屏改变手绘图标，标记是否正在静态标记
    /// </summary>
    /// <param name=""></param>
    public override void SwitchBrushIcon(bool _shots)
    {
        mBrushBtn.GetComponent<BtnLikeToggle>().ChangeSprite(_shots);
        // Exactly one of the "Black" and "BlackTemp" children is visible: "BlackTemp" while a
        // static mark is active, "Black" otherwise.
        mBrushBtn.transform.Find("Black").localScale = Vector3.one * (_shots ? 0 : 1);
        mBrushBtn.transform.Find("BlackTemp").localScale = Vector3.one * (_shots ? 1 : 0);
    }
    /// <summary>
    /// 仅PC显示提示
    /// </summary>
    /// <param name=""></param>
    public override void ShowTips(string str)
    {
        Debug.Log("PC:" + str);
        mTipsTxt.text = str;
    }
    /// <summary>
    /// 显示聊天记录
    /// </summary>
    public override void ShowTalkForMess(string tId)
    {
        // A null lookup result shows nothing. Otherwise the text goes to the tips line and the
        // chat list.
        var str = ServerMessManager.Ins.GetTalkMess(tId);
        if (str != null)
        {
            ShowTips(str);
            Global.Ins.ChatUIMan.AddChatItem(str, "远端用户");
        }
    }
    IEnumerator AdaptationUI()
    {

        // Phone builds skip all of this, including camera switch registration.
        if (UserLoad.Ins.RunPaltform != Platform.PHONE)
        {
            Debug.Log("初始化PC适配UI");
            // The horizontal offset is read before the scaler changes, as the distance from the
            // screen center to the view's x position.
            float movex = Global.Ins.ConViewSize.transform.position.x - Screen.width / 2f;

            Debug.Log("movexmovexmovex==" + movex);

            Global.Ins.ShortMSrc.transform.parent.GetComponent<CanvasScaler>().referenceResolution = new Vector2(3000, 1920);
            Global.Ins.FileTranMSrc.transform.parent.GetComponent<CanvasScaler>().referenceResolution = new Vector2(3000, 1920);

            yield return null;
            // The panels move one frame after their reference resolution is changed, not in the
            // same frame.
            Global.Ins.ShortMSrc.transform.Translate(movex, 30, 0);
            Global.Ins.FileTranMSrc.transform.Translate(movex, 0, 0);
            InitCamSwitchEvent();
            
            Debug.Log("初始化PC适配UI 完成");
            yield return null;
            
            Debug.Log("移动PC UI 面板");
        }


    }

    /// <summary>
    /// The switch's sibling buttons provide Leave and Voice; Voice forwards to OnVoiceBtnOnClick.
    /// </summary>
    private void InitCamSwitchEvent()
    {
        // UI初始化
        mCamSwitch.transform.parent.Find("LeaveBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            TestHome.Ins.onLeaveButtonClicked();
        });

        Debug.Log("注册视频开关事件");
        var localVideo = transform.Find("UserInfo/VideoView/RawImage").GetComponent<RawImage>();

        //视频开关
        mCamSwitch.onValueChanged.AddListener((_ison) =>
        {
            Debug.Log("触发开关：" + _ison);
            localVideo.gameObject.SetActive(!_ison);
            TestHome.app.mRtcEngine.MuteLocalVideoStream(_ison);
            TestHome.app.mRtcEngine.EnableLocalVideo(!_ison);
        });
        mCamSwitch.transform.parent.Find("Voice").GetComponent<Button>().onClick.AddListener(() =>
        {
            OnVoiceBtnOnClick();
        });
    }
}
