/*
 * Drives the waiting-room screen: it polls the server's user list, shows users of the other role
 * as rows with a call button, and reacts to this user's own status mark by showing, answering or
 * dropping a call panel and joining a meeting room. Awake sets up the call panel and the user
 * panel (PC or phone layout) and starts a two-second list poll. Start loads today's count and time
 * figures and starts a one-second check for a queued JoinRoomEvent. Each non-empty list refresh
 * passes this user's own entry, when present, to CheckUsingMask and ends in CheckCallState, so
 * call state carries between poll rounds in mCallId, mAskId, mUserInfo and mIsWaitJoinRoom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class PubRoomManager : MonoBehaviour
{
    /// <summary>
    /// Call panel root; on PC InitUserUI replaces it with User1UIPCRoot, so every call-panel lookup
    /// must go through this field.
    /// </summary>
    GameObject mUser1URoot;
    GameObject mUser2URoot;
    /// <summary>
    /// Row templates detached from their lists in InitUser2UI; UpdateUserList clones them when a
    /// list needs more rows.
    /// </summary>
    GameObject mUserItem1;
    GameObject mUserItem2;
    GameObject mUser1List;
    GameObject mUser2List;
    Text mCallWaitCount;
    TestHome mAgoraManager;
    GameObject mTips;

    /// <summary>
    /// Seconds left before the tip popup shrinks; Update only acts while this is above zero, so 0
    /// means no close is pending.
    /// </summary>
    float mCloseTipsTime = 0;

    /// <summary>
    /// Queued join action; while it is non-null the list polls are skipped, and CheckJoinRoomEvent
    /// runs it once and then clears it.
    /// </summary>
    public System.Action JoinRoomEvent=null;
    public bool mUserListOnShow = true;//等待用户列表
    /// <summary>
    /// mAskId is set together with mCallId in FindCallEvent for an incoming request; mCallId alone
    /// non-empty marks an outgoing call. Both go back to empty when a call ends or fails.
    /// </summary>
    public string mAskId = "";
    public string mCallId = "";
    public string mCallname = "呼叫中";

    /// <summary>
    /// Set when this user's mark shows a call in progress (2, 3 or 5); a later mark of 4 joins the
    /// room only while this is true, and a mark of 1 while it is true shows a hang-up tip.
    /// </summary>
    bool mIsWaitJoinRoom = false;

    /// <summary>
    /// This user's own latest entry from the list poll, replaced on every CheckUsingMask call.
    /// </summary>
    ServerMessManager.ExpertRoleInfo mUserInfo = new ServerMessManager.ExpertRoleInfo();
    /// <summary>
    /// Last seen F_UsingMark, used only to detect when the mark changes.
    /// </summary>
    byte mUserMask = 0;

    /// <summary>
    /// Account-to-name cache filled from list polls; the first name seen for an account is kept.
    /// </summary>
    Dictionary<string, string> mUsernameDic = new Dictionary<string, string>();

    private void Awake()
    {
        // Must run before InitUserUI, because InitUser2UI hands this component's Logout to
        // UserLoad.
        mAgoraManager = GameObject.Find("GameController").GetComponent<TestHome>();
        AdaptationUI();
        InitUserUI();
    }

    void Start()
    {
        InitCallInfo();
        StartCheckJREvent();
    }

    void StartCheckJREvent()
    {
        // Checks once a second; CheckJoinRoomEvent itself limits firing to clock seconds divisible
        // by five.
        InvokeRepeating("CheckJoinRoomEvent", 1f, 1f);
    }

    void InitCallInfo()
    {
        GameObject obj_black_num=transform.Find("User2UIRoot/Black/UserInfo/Count").gameObject;
        GameObject obj_black_time=transform.Find("User2UIRoot/Black/UserInfo/Time").gameObject;
        GameObject obj_pcblack_num=transform.Find("User2UIRoot/PcBlack/UserInfo/Count").gameObject;
        GameObject obj_pcblack_time=transform.Find("User2UIRoot/PcBlack/UserInfo/Time").gameObject;
        // Panel under User2UIRoot whose Count and Time labels receive the fetched figures.
        string path = "Black/";
        if (SYLoadManager.Ins.RunPaltform == Platform.PC)
        {
            path = "PcBlack/";
            obj_black_num.SetActive(false);
            obj_black_time.SetActive(false);
            obj_pcblack_num.SetActive(true);
            obj_pcblack_time.SetActive(true);
        }
        else
        {
            obj_black_num.SetActive(true);
            obj_black_time.SetActive(true);
            obj_pcblack_num.SetActive(false);
            obj_pcblack_time.SetActive(false);
        }
        string strNum = "";
        string strTime = "";
        // First request, with first argument "1" and today's date as both range ends; the Value of
        // the last list entry becomes the count text, and an empty list sets it to an empty
        // string.
        ServerManager.GetExpertBarData((bool isOk,object info) =>
        {
            if(isOk){
                BarData barData=info as BarData;
                for (int i = 0; i < barData.list.Count; i++)
                {
                    KeyValueClass dic = barData.list[i];
                    strNum =dic.Value;
                    Debug.Log(i + "==>" + dic.Key + "   " + dic.Value);
                }
                Debug.Log("次数"+ strNum + "时间："+ strTime);
                transform.Find("User2UIRoot/"+path+"UserInfo/Count/Text").GetComponent<Text>().text = strNum;
            }
        }, "1", "1", DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"));
        // Second request, with first argument "2" and the same dates; the last entry's Value fills
        // the time label.
        ServerManager.GetExpertBarData((bool isOk, object info) =>
        {
            if(isOk){
                BarData barData=info as BarData;
                for (int i = 0; i < barData.list.Count; i++)
                {
                    KeyValueClass dic = barData.list[i];
                    strTime = dic.Value;
                    Debug.Log(i + "==>" + dic.Key + "   " + dic.Value);
                }
                Debug.Log("次数"+ strNum + "时间："+ strTime);
                transform.Find("User2UIRoot/"+path+"UserInfo/Time/Text").GetComponent<Text>().text = strTime;
            }
        }, "2", "1", DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"));
    }

    void InitUserUI()
    {
        mUser1URoot = transform.Find("User1UIRoot").gameObject;
        // On PC the phone call panel is hidden and the PC panel takes its place in mUser1URoot.
        if (UserLoad.Ins.RunPaltform == Platform.PC)
        {
            mUser1URoot.SetActive(false);
            mUser1URoot = transform.Find("User1UIPCRoot").gameObject;
        }
        mUser2URoot = transform.Find("User2UIRoot").gameObject;
        mTips = transform.Find("Tips").gameObject;

        // The call panel is wired, then hidden until ShowCallUI reveals it.
        InitUser1UI();
        mUser1URoot.SetActive(false);
        InitUser2UI();

        // One poll right away, then one every two seconds.
        SendLiveMessNoCheck();
        InvokeRepeating("SendLiveMess", 2f, 2f);
    }
    
    void InitUser1UI()
    {
        // The live check and the hang-up run without waiting for each other. With mark 5 the
        // hang-up goes through RefuseAskEvent, which leaves mUserInfo's room; any other mark goes
        // through StopCallEvent, which cancels mCallId.
        mUser1URoot.transform.Find("Quit").GetComponent<Button>().onClick.AddListener(() =>
        {
            UserLoad.Ins.SendLiveMess((bool live) =>
            {
                if (!live)
                {
                    CloseCallUI();
                }
            });
            if (mUserInfo.F_UsingMark == 5)
            {
                RefuseAskEvent();
            }
            else
            {
                StopCallEvent();
            }
        });
        // Agree acts only after the live check reports true; mark 5 accepts through the room id,
        // and any other mark creates a conversation with mCallId.
        mUser1URoot.transform.Find("Agree").GetComponent<Button>().onClick.AddListener(() =>
        {
            UserLoad.Ins.SendLiveMess((bool live) =>
            {
                if (!live)
                {
                    CloseCallUI();
                }
                else
                {
                    if(mUserInfo.F_UsingMark == 5)
                    {
                        AgreeAskEvent();
                    }
                    else
                    {
                        AgreeCallEvent();
                    }
                }
            });
        });
    }

    void InitUser2UI()
    {
        Transform cWRoot = mUser2URoot.transform.Find("Black");

        //InitUserList
        Transform userListRoot = mUser2URoot.transform.Find("UserListRoot");
        mUser1List = userListRoot.Find("Mask/User1List").gameObject;
        mUser2List = userListRoot.Find("Mask/User2List").gameObject;
        mUserItem1 = mUser1List.transform.Find("Item").gameObject;
        // Templates are unparented so that each list's childCount counts only real rows, which
        // UpdateUserList depends on.
        mUserItem1.transform.SetParent(null);
        mUserItem1.SetActive(false);
        mUserItem2 = mUser2List.transform.Find("Item").gameObject;
        mUserItem2.transform.SetParent(null);
        mUserItem2.SetActive(false);

        Transform userInfo = mUser2URoot.transform.Find("UserInfo");
        Transform quit = mUser2URoot.transform.Find("QuitBtn");
        UserLoad.Ins.mLogoutEvent = mAgoraManager.Logout;
        // PC layout: the lists, templates, user info and quit button are rebound to their PcBlack
        // copies, and the phone copies are hidden.
        if (UserLoad.Ins.RunPaltform == Platform.PC)
        {
            userListRoot.gameObject.SetActive(false);

            mUser1List= mUser2URoot.transform.Find("PcBlack/User1/Mask/User1List").gameObject;
            mUser2List = mUser2URoot.transform.Find("PcBlack/User2/Mask/User2List").gameObject;
            mUserItem1 = mUser2URoot.transform.Find("PcBlack/User1/Mask/User1List/Item").gameObject;
            mUserItem1.transform.SetParent(null);
            mUserItem1.SetActive(false);
            mUserItem2 = mUser2URoot.transform.Find("PcBlack/User2/Mask/User2List/Item").gameObject;
            mUserItem2.transform.SetParent(null);
            mUserItem2.SetActive(false);

            userInfo.gameObject.SetActive(false);
            quit.gameObject.SetActive(false);
            userInfo = mUser2URoot.transform.Find("PcBlack/UserInfo");
            quit = mUser2URoot.transform.Find("PcBlack/QuitBtn");
        }
        quit.GetComponent<Button>().onClick.AddListener(() =>
        {
            mAgoraManager.Logout();
        });

        // Fills whichever user info panel was chosen above.
        userInfo.Find("Name").GetComponent<Text>().text = UserLoad.UserName;
        userInfo.Find("Account").GetComponent<Text>().text = UserLoad.mUserAccount;
    }

    void Update()
    {
        // Countdown started by ShowTips; on reaching zero the popup shrinks once.
        if (mCloseTipsTime > 0)
        {
            mCloseTipsTime -= Time.deltaTime;
            if (mCloseTipsTime <= 0)
            {
                CloseTips();
            }
        }
    }

    /// <summary>
    /// Cancels the outgoing call with CallUser(mCallId, 0) and refreshes the list, then clears both
    /// ids; CallUser reads mCallId before it is cleared.
    /// </summary>
    void StopCallEvent()
    {
        mIsWaitJoinRoom = false;
        CloseCallUI();
        ServerMessManager.Ins.CallUser(mCallId,0);
        UpdateUserList(mUserListOnShow);
        mCallId = "";
        mAskId = "";
    }

    /// <summary>
    /// Creates a conversation with mCallId. On success the ids are kept, and the room is joined
    /// later when a poll reports mark 4. On failure the panel closes, both ids are cleared, and the
    /// server message or a default text is shown.
    /// </summary>
    void AgreeCallEvent()
    {
        ServerMessManager.RequestInfo info= ServerMessManager.Ins.CreateConversation(mCallId);
        if (info != null&& info.state=="success")
        {
            ShowTips("呼叫接通中");
        }
        else
        {
            CloseCallUI();
            mCallId = "";
            mAskId = "";
            if (info!=null&&info.message!=null)
            {
                ShowTips(info.message);
            }
            else
            {
                ShowTips("接听失败");
            }
        }
    }

    /// <summary>
    /// Declines by leaving the room in mUserInfo.F_RoomId, then resets state the same way
    /// StopCallEvent does.
    /// </summary>
    void RefuseAskEvent()
    {
        mIsWaitJoinRoom = false;
        CloseCallUI();
        ServerMessManager.Ins.LeaveRoom(mUserInfo.F_RoomId);
        UpdateUserList(mUserListOnShow);
        mCallId = "";
        mAskId = "";
    }

    /// <summary>
    /// Accepts using the room id from the latest own entry; the result is handled as in
    /// AgreeCallEvent.
    /// </summary>
    void AgreeAskEvent()
    {
        ServerMessManager.RequestInfo info = ServerMessManager.Ins.ExpertAcceptInvite(mUserInfo.F_RoomId);
        if (info != null && info.state == "success")
        {
            ShowTips("呼叫接通中");
        }
        else
        {
            CloseCallUI();
            mCallId = "";
            mAskId = "";
            if (info != null&&info.message!=null)
            {
                ShowTips(info.message);
            }
            else
            {
                ShowTips("接听失败");
            }
        }
    }

    /// <summary>
    /// Acts only when Tips has a Text child. The popup grows from zero to full size over 0.3 s, act
    /// runs when that growth ends, and Update shrinks the popup three seconds after the call.
    /// </summary>
    public void ShowTips(string _str,Action act=null)
    {
        if (mTips.transform.Find("Text"))
        {
            mTips.transform.Find("Text").GetComponent<Text>().text = _str;
            mTips.transform.localScale = Vector3.zero;
            if (act != null)
            {
                mTips.transform.DOScale(Vector3.one, 0.3f).OnComplete(act.Invoke);
            }
            else
            {
                mTips.transform.DOScale(Vector3.one, 0.3f);
            }
            mTips.SetActive(true);
            mCloseTipsTime = 3f;
        }
    }

    /// <summary>
    /// State 0 is an outgoing call: Quit is centred and Agree hidden. Any other state is an
    /// incoming request: Quit moves to x -260 next to a visible Agree, and the label switches to
    /// the asker's cached name.
    /// </summary>
    void ShowCallUI(int state=0)
    {
        mUser1URoot.transform.Find("Text").GetComponent<Text>().text = mCallname;
        mUser1URoot.SetActive(true);
        // Slides the panel in to x 0 over 0.3 s; CloseCallUI slides it back out to x 1080.
        mUser1URoot.transform.DOLocalMoveX(0f, 0.3f);
        if (state == 0)
        {
            mUser1URoot.transform.Find("Quit").DOLocalMoveX(0f,0f);
            mUser1URoot.transform.Find("Agree").gameObject.SetActive(false);
        }
        else
        {
            mUser1URoot.transform.Find("Quit").DOLocalMoveX(-260f,0f);
            mUser1URoot.transform.Find("Agree").gameObject.SetActive(true);
            // Keeps the call name if the asker's name was never cached by a list poll.
            string askerName;
            if (mUsernameDic.TryGetValue(mUserInfo.F_AskerAccount, out askerName))
            {
                mUser1URoot.transform.Find("Text").GetComponent<Text>().text = askerName;
            }
        }
    }

    void CloseCallUI()
    {
        // Panels that are already hidden are skipped, so repeated closes do not restart the slide.
        if (mUser1URoot.activeInHierarchy)
        {
            // The panel is deactivated only after the slide ends, so activeInHierarchy stays true
            // during the animation.
            mUser1URoot.transform.DOLocalMoveX(1080f, 0.3f).OnComplete(()=> {
                mUser1URoot.SetActive(false);
            });
        }
    }
    
    void CloseTips()
    {
        mTips.transform.DOScale(Vector3.zero, 0.3f);
    }

    void JoinMeetRoomEvent()
    {
        if (UserLoad.Ins.mRoomID == "leave")
        {
            mAgoraManager.Logout();
        }
        else
        {
            if (UserLoad.Ins.mRoomID != "")
            {
                mAgoraManager.JoinMeetRoom(UserLoad.Ins.mRoomID, UserLoad.UserType);
                UserLoad.Ins.mRoomID = "leave";
            }
            else
            {
                SendLiveMessNoCheck();
                InvokeRepeating("SendLiveMess", 1f,1f);
            }
        }
    }

    /// <summary>
    /// Keeps the first name for an account and ignores later ones.
    /// </summary>
    void AddUserName(string acc,string name)
    {
        if (!mUsernameDic.ContainsKey(acc))
        {
            mUsernameDic.Add(acc, name);
        }
    }

    /// <summary>
    /// Fetches the list through the CallWait coroutine and syncs mUser1List's rows with it. A null
    /// or empty result leaves the rows untouched and skips CheckCallState.
    /// </summary>
    public void UpdateUserList(bool isUserListOnShow)
    {
        isUserListOnShow = UserLoad.UserType == 1;
        StartCoroutine(ServerMessManager.Ins.CallWait((ServerMessManager.UserListInfo rInfo) =>
        {
            ServerMessManager.UserListInfo infos = rInfo;
            if(infos==null||infos.otherProList==null||infos.otherProList.Count==0)
            {
                return;
            }
            var dataList = isUserListOnShow ? infos.otherProList : infos.otherProList;
            GameObject waitUser = mUser1List;
            // Runs until all data is placed and every row past the last used one is hidden.
            int listLen = Mathf.Max(dataList.Count, waitUser.transform.childCount);
            GameObject itemUser = mUserItem1;
            Debug.Log("循环次数:"+ listLen);
            // i walks the data and j walks the rows; j is decremented whenever an entry gets no
            // row, so the next shown user reuses that row. Example: data [self, A, B] with one
            // row. Self goes to CheckUsingMask, A fills row 0, B gets a new clone as row 1, and
            // the loop ends at i 3, j 2. The loop condition re-reads childCount, so clones extend
            // the loop.
            for (int i = 0, j = 0; i < dataList.Count || j < waitUser.transform.childCount; i++, j++)
            {
                if (i >= dataList.Count)
                {
                    waitUser.transform.GetChild(j).gameObject.SetActive(false);
                    continue;
                }
                // This user's own entry drives the call state and is never shown as a row.
                if (dataList[i].F_UserAccount == UserLoad.mUserAccount)
                {
                    CheckUsingMask(dataList[i]);
                    j--;
                    continue;
                }
                Transform item;
                if (j >= waitUser.transform.childCount)
                {
                    item = Instantiate(itemUser).transform;
                    item.SetParent(waitUser.transform);
                }
                else
                {
                    if (j < dataList.Count)
                    {
                        item = waitUser.transform.GetChild(j).transform;
                    }
                    else
                    {
                        waitUser.transform.GetChild(j).gameObject.SetActive(false);
                        continue;
                    }
                }
                // Only users whose role differs from this user's role get a row; users with the
                // same role are only cached for their names.
                if (dataList[i].F_UserRole != ServerMessManager.Ins.mUserInfo.F_UserRole)
                {
                    SetItemByUserInfo(item, dataList[i]);
                    item.localScale = Vector3.one;
                    item.gameObject.SetActive(true);
                }
                else
                {
                    AddUserName(dataList[i].F_UserAccount, dataList[i].F_UserName);
                    j--;
                }
            }
            // Runs after every non-empty refresh, so a call target stored in mCallId is dialled on
            // the next poll.
            CheckCallState();
        }));
    }

    /// <summary>
    /// Places an outgoing call when mCallId is set and mAskId is empty. If the latest own entry
    /// already waits on that account, nothing is sent. Otherwise CallUser(mCallId, 1) runs: success
    /// shows the outgoing panel, and failure shows the server message or a default tip and clears
    /// both ids.
    /// </summary>
    public bool CheckCallState()
    {
        if (mCallId != ""&&mAskId=="")
        {
            if (mCallId==mUserInfo.F_WaitUserAccount)
            {
                return false;
            }
            Debug.Log("呼叫" + mCallId);
            ServerMessManager.RequestInfo info=ServerMessManager.Ins.CallUser(mCallId, 1);
            if(info!=null && info.state== "success")
            {//呼叫成功
                ShowCallUI();
                return false;
            }
            else
            {
                if(info!=null&&info.message!=null&&info.message!="")
                {
                    ShowTips(info.message);
                }
                else
                {
                    ShowTips("呼叫失败"); 
                }
                mCallId = "";
                mAskId = "";
            }
        }
        return false;
    }

    /// <summary>
    /// Applies this user's own list entry, and sends one UserLoad live message whenever the mark
    /// changes. Mark 1 ends any call. Mark 2 records the waited-on account. Marks 3 and 5 show the
    /// incoming panel while either id is empty. Mark 4 joins F_RoomId only if a call was in
    /// progress, then clears the ids.
    /// </summary>
    void CheckUsingMask(ServerMessManager.ExpertRoleInfo info)
    {
        mUserInfo = info;
        if (mUserMask != info.F_UsingMark)
        {
            UserLoad.Ins.SendLiveMess(null);
            mUserMask = info.F_UsingMark;
        }
        switch (info.F_UsingMark)
        {
            default:
                break;
            case 1:
                if (mIsWaitJoinRoom)
                {
                    ShowTips("对方已挂断");
                }
                mIsWaitJoinRoom = false;
                if (mCallId != "")
                {
                    mCallId = "";
                    mAskId = "";
                    CloseCallUI();
                }
                break;
            case 2:
                mIsWaitJoinRoom = true;
                // Only the first mark-2 poll sets mCallId, after which CheckCallState finds it
                // equal to F_WaitUserAccount and sends no second call.
                if (mCallId=="")
                {
                    mCallId = info.F_WaitUserAccount;
                }
                break;
            case 3:
            case 5:
                mIsWaitJoinRoom = true;
                // Repeats on each poll until FindCallEvent has set both ids, after which the panel
                // is not shown again.
                if (mAskId == "" || mCallId == "")
                {
                    FindCallEvent(info.F_AskerAccount);
                }
                break;
            case 4:
                if (info.F_RoomId!=null && mIsWaitJoinRoom)
                {
                    mAgoraManager.JoinMeetRoom(info.F_RoomId, UserLoad.UserType);
                    mAskId = "";
                    mCallId = "";
                }
                break;
        }
    }

    /// <summary>
    /// Sets both ids to the asker, so CheckCallState skips this case and Quit and Agree act on that
    /// account; the cached name becomes the label when one is known.
    /// </summary>
    void FindCallEvent(string acc)
    {
        mCallId=mAskId = acc;
        if (mUsernameDic.ContainsKey(acc))
        {
            mCallname = mUsernameDic[acc];
        }
        ShowCallUI(1);
    }

    void CallAgreeEvent(ServerMessManager.RequestInfo info)
    {
        if (info!=null)
        {
            if (info.state == "success")
            {
                UpdateUserList(mUserListOnShow);
                return;
            }
            if (info.message!="")
            {
                ShowTips(info.message);
                return;
            }
        }
        ShowTips("接听失败"); 
    }

    /// <summary>
    /// Fills one row: name, account, and a call button only when the user's mark is 1, wired to
    /// this manager. The status dot is red for marks of 0 or below, green-cyan for 1, and blue
    /// above 1.
    /// </summary>
    void SetItemByUserInfo(Transform item, ServerMessManager.ExpertRoleInfo info)
    {
        Debug.Log("刷新用户信息:"+info.F_UserName);
        AddUserName(info.F_UserAccount, info.F_UserName);
        Text name = item.Find("Name").GetComponent<Text>();
        Image ol_color = item.Find("LoadState/Color").GetComponent<Image>();
        CallUserEvent callBtn = item.Find("CallBtn").GetComponent<CallUserEvent>();
        item.Find("Account").GetComponent<Text>().text = info.F_UserAccount;
        if (info.F_UsingMark==1)
        {
            callBtn.gameObject.SetActive(true);
            callBtn.UserId = info.F_UserAccount;
            callBtn.UserName = info.F_UserName;
            callBtn.mPRMan=this;
        }
        else
        {
            callBtn.gameObject.SetActive(false);
        }
        name.text = info.F_UserName;
        int I_OnLine = info.F_UsingMark;
        if (I_OnLine<=0)
        {
            ol_color.color = new Color(1, 0.2f, 0.2f, 1);
        }
        else if (I_OnLine == 1)
        {
            ol_color.color = new Color(0.2f, 1, 0.8f, 1);
        }
        else
        {
            ol_color.color = new Color(0.2f, 0.2f, 1, 1);
        }
    }

    /// <summary>
    /// InvokeRepeating target; it only refreshes the user list, and it pauses while a join is
    /// queued.
    /// </summary>
    void SendLiveMess()
    {
        if (JoinRoomEvent != null)
        {
            return;
        }
        UpdateUserList(mUserListOnShow);
    }

    /// <summary>
    /// Same as SendLiveMess, but on PC it issues a second refresh with the flag inverted.
    /// </summary>
    void SendLiveMessNoCheck()
    {
        if (JoinRoomEvent != null)
        {
            return;
        }
        UpdateUserList(mUserListOnShow);
        if (UserLoad.Ins.RunPaltform == Platform.PC)
        {
            UpdateUserList(!mUserListOnShow);
        }
    }

    void CheckJoinRoomEvent()
    {
        // With one-second ticks, a queued JoinRoomEvent fires only when the clock second is 0, 5,
        // 10 and so on, so it waits up to about five seconds; the event is cleared after one run.
        int i = DateTime.Now.Second % 5;
        if (JoinRoomEvent != null && i == 0)
        {
            JoinRoomEvent();
            JoinRoomEvent = null;
        }
    }

    /// <summary>
    /// Joins a room named after this user's own account and sets mRoomID to "leave".
    /// </summary>
    public void JoinTestRoom()
    {
        mAgoraManager.JoinMeetRoom(UserLoad.mUserAccount, UserLoad.UserType);
        UserLoad.Ins.mRoomID = "leave";
    }

    /// <summary>
    /// Phone keeps the scene defaults; other platforms get a 3000x1920 reference resolution and the
    /// PcBlack panel instead of Black.
    /// </summary>
    void AdaptationUI()
    {
        if (UserLoad.Ins.RunPaltform == Platform.PHONE)
        {
            return;
        }
        GetComponent<CanvasScaler>().referenceResolution = new Vector2(3000, 1920);
        var pPanel= transform.Find("User2UIRoot/PcBlack");
        var mPanel= transform.Find("User2UIRoot/Black");
        pPanel.gameObject.SetActive(true);
        mPanel.gameObject.SetActive(false);
    }

    class RoomeInfo {
        public string F_RoomId = "";
        public List<ServerMessManager.UserInfo> F_ProList;
        public List<ServerMessManager.UserInfo> F_UserList;
    }
}
