/*
 * Runs the waiting room for remote assistance, where a user looks for an expert and an expert
 * waits for user calls, and both sides are switched into a call. After Start, UpdateUserList is
 * polled every 2 seconds. Users in remote-visit mode re-send PreemptOrder, other users fetch the
 * expert list, and experts fetch the waiting-user list. Some server replies are parsed into a
 * UserInfo and passed to CheckUserState. It reads F_UsingMark against the local UserState to open
 * or close the call panel or to join a room through TestHome. Order fields, ExpertBill and
 * MainUserInfo, which is held by SYLoadManager, are shared state read when each request is built.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using DG.Tweening;
using ZXing;
using UnityEngine.SceneManagement;

public class SYPubRoomManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Ins returns the most recently awakened instance and is null until one has
    /// awakened.
    /// </summary>
    static SYPubRoomManager syPRMan;
    public static SYPubRoomManager Ins { get { return syPRMan; } }

    private List<UserInfo> UserList = new List<UserInfo>();
    private List<AreasDTO> mAreasList = new List<AreasDTO>();
    private List<ProductDTO> mProductList = new List<ProductDTO>();
    /// <summary>
    /// Keyed by the first part of an underscore-joined product-type entry, for example "p1" in
    /// "p1_t1", as GetExpertAreasStr splits it.
    /// </summary>
    private Dictionary<string, List<ProductTypeDTO>> mProductTypeDic = new Dictionary<string, List<ProductTypeDTO>>();
    /// <summary>
    /// OrderID, OrderType and VisitInfo are copied into every PreemptOrder and CallExpert request.
    /// SwitchToVisit and InitOrderUI set them.
    /// </summary>
    private string OrderID = "";
    private string OrderType = "";
    private string VisitInfo = "";
    /// <summary>
    /// Call states guard CheckUserState so that a mark repeated by polling acts only once. A user
    /// moves from userWait to callExpert and back. An expert moves from expertWait to expertCalled
    /// or expertInvite and back.
    /// </summary>
    enum UserState
    {
        none,
        userWait,
        expertWait,
        expertCalled,
        expertInvite,

        visitWait,
        callExpert,
    }

    private UserState CurrState;
    /// <summary>
    /// Reads and writes go straight to SYLoadManager, so when CheckUserState assigns a new value it
    /// replaces the instance shared there.
    /// </summary>
    UserInfo MainUserInfo
    {
        get
        {
            return SYLoadManager.Ins.MainUserInfo;
        }
        set
        {
            SYLoadManager.Ins.MainUserInfo = value;
        }
    }
    private bool IsRemoteVisit;
    /// <summary>
    /// Three filter slots: area ids, product ids and product-type ids. InitOrderUI replaces the
    /// whole array. Until then every element is null.
    /// </summary>
    private string[] ExpertBill = new string[3];
    /// <summary>
    /// Paging always asks for page 1 and widens pageSize instead. ExpertCurrSize starts at 10 and
    /// grows by ExpertPageSize, so a scroll to the end asks for 15 rows on the next poll.
    /// </summary>
    int ExpertPageSize = 5;
    public int ExpertCurrSize = 10;
    int ExpertPageNo = 1;

    /// <summary>
    /// Unique codes to names for the users seen on the previous poll. CheckOrderUserList uses it to
    /// detect newcomers.
    /// </summary>
    Dictionary<string, string> mCurrOrderUserDic = new Dictionary<string, string>();
    public bool NeedUpdateUserList = true;
    /// <summary>
    /// True when the last expert list filled the requested page size, meaning more experts may
    /// exist.
    /// </summary>
    bool ExpertSizeFull = false;

    string mNoUserTips = "- 暂无用户发起巡诊 -";
    string mNoExpertTips = "- 暂未搜索到匹配的的专家 -";

    TestHome mAgoraManager;

    [SerializeField] AudioClip mCuetone;

    /// <summary>
    /// The instance is assigned before AdaptationUI starts, so other scripts can reach Ins during
    /// their own Start.
    /// </summary>
    void Awake()
    {
        syPRMan = this;
        OnAwake();
    }

    void OnAwake()
    {
        StartCoroutine(AdaptationUI());
    }

    public void SwitchToVisit(string que,string id,string type)
    {
        StartCoroutine(SwitchToVisitIE(que,id,type));
    }

    /// <summary>
    /// Lays out User1UIRoot full screen with the question and no Agree button, then claims the
    /// order with callFlag 1. After 60 seconds, or sooner if Quit is pressed, it loads the hall in
    /// remote mode and releases the order with callFlag 0. IsRemoteVisit is set synchronously,
    /// before the first yield.
    /// </summary>
    IEnumerator SwitchToVisitIE(string que, string id, string type)
    {
        IsRemoteVisit = true;
        OrderID = id;
        OrderType = type;
        VisitInfo = que;
        var ui = transform.Find("User1UIRoot");
        ui.gameObject.SetActive(true);
        RectTransform rt = ui.GetComponent<RectTransform>();
        rt.anchorMin = new Vector2(0, 0);
        rt.anchorMax = new Vector2(1, 1);
        rt.offsetMin = new Vector2(0, 0);
        rt.offsetMax = new Vector2(0, 0);
        var Qui = ui.Find("Question");
        Qui.gameObject.SetActive(true);
        Qui.Find("Text").GetComponent<Text>().text = que;
        ui.Find("Agree").gameObject.SetActive(false);
        var qBtn = ui.Find("Quit").GetComponent<Button>();
        // Keeps the button's current height and sets its world x to half the screen width.
        qBtn.transform.position = new Vector3(Screen.width / 2f,qBtn.transform.position.y,0f);
        qBtn.onClick.AddListener(() => {
            SYLoadManager.Ins.LoadScene(MyScene.HallScene, () => {
                GameObject.FindObjectOfType<SYHallUIManager>().SwitchRemoteType(true);
            });
            PreemptOrder(false);
        });
        PreemptOrder();
        yield return new WaitForSeconds(60);
        SYLoadManager.Ins.LoadScene(MyScene.HallScene, () => {
            GameObject.FindObjectOfType<SYHallUIManager>().SwitchRemoteType(true);
        });
        PreemptOrder(false);
    }

    /// <summary>
    /// Sends the claim (call true) or the release (call false). A release ignores the reply. A
    /// failed claim with a message has its data tried as a UserInfo. If that parses, CheckUserState
    /// handles it. Otherwise the message is shown and the user returns to the hall with a release.
    /// A failure without a message does the same with a generic tip. A successful reply does
    /// nothing here.
    /// </summary>
    private void PreemptOrder(bool call = true)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uniqueCode", MainUserInfo.F_UniqueCode);
        dic.Add("orderId", OrderID);
        dic.Add("orderType", OrderType);
        dic.Add("questionInfo", VisitInfo);
        dic.Add("callFlag", call ? "1" : "0");
        // Marks the request as the "002" assist type, where CallExpert sends "001".
        dic.Add("assistType", "002");
        ServerMessManager.Ins.PreemptOrder(dic, (res) => {
            if (!call)
                return;
            if (res.state != "success" )
            {
                if (res.message != null && res.message != "")
                {
                    bool isJOSN = false;
                    // If data is not valid JSON, FromJson throws into the empty catch. isJOSN then
                    // stays false and the fallback path runs. An exception inside CheckUserState
                    // also leads there.
                    try
                    {
                        var info = JsonUtility.FromJson<UserInfo>(res.data);
                        CheckUserState(info);
                        isJOSN = true;
                    }
                    catch (System.Exception)
                    {
                    }
                    if (!isJOSN)
                    {
                        UIManagerOld.Ins.ShowTips(res.message, 3f);
                        SYLoadManager.Ins.LoadScene(MyScene.HallScene, () => {
                            GameObject.FindObjectOfType<SYHallUIManager>().SwitchRemoteType(true);
                        });
                        PreemptOrder(false);
                        return;
                    }

                }
                else
                {
                    UIManagerOld.Ins.ShowTips("远程巡诊发起失败，请重试", 3f);
                    SYLoadManager.Ins.LoadScene(MyScene.HallScene, () => {
                        GameObject.FindObjectOfType<SYHallUIManager>().SwitchRemoteType(true);
                    });
                    PreemptOrder(false);
                }

            }
        });
    }

    // Use this for initialization
    void Start()
    {
        // Stamps the heartbeat time before the watchdog in Update starts, so the timeout is
        // measured from the moment this scene starts.
        ServerMessManager.isHeartBeat = true;
        ServerMessManager.heartBeatTime = Time.realtimeSinceStartup;
        // Polls by method name: the first call comes after 1 second, then every 2 seconds until
        // CancelInvoke in OnDestroy.
        InvokeRepeating("UpdateUserList", 1, 2);
        InitUI();
        InitExpertListSrollEvent();
        mAgoraManager = FindObjectOfType<TestHome>();
        InitCallInfo();
    }

    /// <summary>
    /// Stops the watchdog while the app is backgrounded. On resume it restamps the time, so the
    /// paused span is not counted as silence.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            ServerMessManager.isHeartBeat = true;
            ServerMessManager.heartBeatTime = Time.realtimeSinceStartup;
        }
        else
        {
            ServerMessManager.isHeartBeat = false;
        }
    }

    /// <summary>
    /// Time gathered since the last watchdog check, so the timeout is tested once per
    /// HeartBeatCheckTime rather than every frame.
    /// </summary>
    float tmpHeartBeatTime = 0;
    private void Update()
    {
        if (ServerMessManager.isHeartBeat)
        {
            if (tmpHeartBeatTime < ServerMessManager.HeartBeatCheckTime)
            {
                tmpHeartBeatTime += Time.deltaTime;
                return;
            }
            tmpHeartBeatTime = 0;
            // The gap since the last heartbeat stamp is compared in real time, independent of
            // timeScale.
            if ((Time.realtimeSinceStartup - ServerMessManager.heartBeatTime) >= ServerMessManager.HeartBeatTimeout)
            {
                UIManagerOld.Ins.ShowTips("已与服务器断开连接！", 3f);
                // Turning the flag off stops the warning from repeating. The 3-second delay leaves
                // the tip visible before ClkBtnQuitBtn leaves the scene.
                ServerMessManager.isHeartBeat = false;
                Invoke("ClkBtnQuitBtn", 3f);
            }
        }
    }

    private void OnDestroy()
    {
        // Cancels both the polling loop and a pending timeout quit, so neither fires after this
        // object is gone.
        CancelInvoke();
        ServerMessManager.isHeartBeat = false;
    }

    /// <summary>
    /// Shows the Count and Time widgets of the current layout, phone or PC, and hides the other
    /// set. It then sends two bar-data requests for today's date only. The first fills the Count
    /// text and the second fills the Time text. It uses DataManager.userInfo, not MainUserInfo.
    /// </summary>
    void InitCallInfo()
    {
        var cObj = transform.Find("User2UIRoot/Black/UserInfo/Count").gameObject;
        var tObj = transform.Find("User2UIRoot/Black/UserInfo/Time").gameObject;

        var cObj1 = transform.Find("User2UIRoot/PcBlack/UserInfo/Count").gameObject;
        var tObj1 = transform.Find("User2UIRoot/PcBlack/UserInfo/Time").gameObject;

        string pt = "Black/";
        if (SYLoadManager.Ins.RunPaltform == Platform.PC)
        {
            pt = "PcBlack/";
            cObj.SetActive(false);
            tObj.SetActive(false);
            cObj1.SetActive(true);
            tObj1.SetActive(true);
        }
        else
        {
            cObj.SetActive(true);
            tObj.SetActive(true);
            cObj1.SetActive(false);
            tObj1.SetActive(false);
        }


        string strNum = "";
        string strTime = "";
        // The last list entry's Value wins. A null reply leaves the text as an empty string.
        ServerMessManager.Ins.GetExpertBarData(DataManager.userInfo.F_UniqueCode, DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"), "1", "1", (info)=> {
            //有咨询记录
            if (info != null)
            {
                var data = info.data;
                for (var i = 0; i < data.list.Count; i++)
                {
                    KeyValueClass kvc = data.list[i];
                    strNum = kvc.Value;
                    Debug.Log(i + "==>" + kvc.Key + "   " + kvc.Value);
                }
            }
            Debug.Log("次数" + strNum + "时间：" + strTime);
            transform.Find("User2UIRoot/" + pt + "UserInfo/Count/Text").GetComponent<Text>().text = strNum;
        }); 
        ServerMessManager.Ins.GetExpertBarData(DataManager.userInfo.F_UniqueCode, DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"), "2", "1", (info) => {
            if (info != null)
            {
                var data = info.data;
                for (var i = 0; i < data.list.Count; i++)
                {
                    KeyValueClass kvc = data.list[i];
                    strTime = kvc.Value;
                    Debug.Log(i + "==>" + kvc.Key + "   " + kvc.Value);
                }
            }
            Debug.Log("次数" + strNum + "时间：" + strTime);
            transform.Find("User2UIRoot/" + pt + "UserInfo/Time/Text").GetComponent<Text>().text = strTime;
        });//时长
    }

    //事件监听
    void ClkBtnQuitBtn()
    {
        if (( SYLoadManager.Ins.RunPaltform == Platform.PHONE && SYLoadManager.Ins.Role == SYLoadManager.RoleType.User ) || SYLoadManager.Ins.IsDoubleRole)
        {
            SYLoadManager.Ins.LoadScene(MyScene.MenuScene,()=> {
                Destroy(mAgoraManager.gameObject);
            });
        }
        else
        {
            SYLoadManager.Ins.LoadScene(MyScene.LoginScene, () => {
                SYLoadManager.Ins.Logout();
                SYLoadManager.Ins.RefSYTokenFinish = false;
            });
        }
    }

    void InitUI()
    {
        //关闭状态列表
        transform.Find("User2UIRoot/Black/UserListRoot/OrderState/Return").GetComponent<Button>().onClick.AddListener(()=> {
            SYLoadManager.Ins.LoadScene(MyScene.HallScene, () =>
            {
                GameObject.FindObjectOfType<SYHallUIManager>().SwitchRemoteType(false);
            });
        });

        string pathRoot = "User2UIRoot/Black/";
        if (SYLoadManager.Ins.RunPaltform == Platform.PC)
        {
            pathRoot = "User2UIRoot/PcBlack/";
        }
        else 
        {
            transform.Find(pathRoot + "QuitBtn").GetComponent<Button>().onClick.AddListener(ClkBtnQuitBtn);
        }

        InitBtnList(pathRoot);   
        InitUserInfo(pathRoot);
        transform.Find(pathRoot + "UserInfo/Name").GetComponent<Text>().text = MainUserInfo.F_UserName;
        transform.Find(pathRoot + "UserInfo/Account").GetComponent<Text>().text = MainUserInfo.F_NickName;
        // This sets the starting call state before the first poll, 1 second later. visitWait
        // applies only if SwitchToVisit ran before Start.
        if (SYLoadManager.Ins.Role == SYLoadManager.RoleType.Expert)  CurrState = UserState.expertWait;
        else CurrState = IsRemoteVisit ? UserState.visitWait : UserState.userWait;
    }

    /// <summary>
    /// Applies to experts only. It swaps the single QuitBtn for the BtnList row and wires each
    /// child by its GameObject name. Names with no case are left unwired.
    /// </summary>
    void InitBtnList(string pathRoot)
    {
        if (SYLoadManager.Ins.Role != SYLoadManager.RoleType.Expert)
        {
            return;
        }
        else
        {
            transform.Find(pathRoot+"QuitBtn").gameObject.SetActive(false);
            var pTran = transform.Find(pathRoot+"BtnList");
            pTran.gameObject.SetActive(true);
            for (int i = 0; i < pTran.childCount; i++)
            {
                var btn = pTran.GetChild(i).GetComponent<Button>();
                switch (btn.name)
                {
                    case "QuitBtn":
                        btn.onClick.AddListener(() => {
                            SYLoadManager.Ins.LoadScene(MyScene.LoginScene, () => {
                                SYLoadManager.Ins.Logout();
                                SYLoadManager.Ins.RefSYTokenFinish = false;
                            });
                        });
                        break;
                    case "SwitchRole":
                        // SwitchRole is hidden for single-role accounts and otherwise returns to
                        // the menu, as ClkBtnQuitBtn does.
                        if (!SYLoadManager.Ins.IsDoubleRole)
                        {
                            btn.gameObject.SetActive(false);
                            break;
                        }
                        else
                        {
                            btn.onClick.AddListener(() => {
                                SYLoadManager.Ins.LoadScene(MyScene.MenuScene, () => {
                                    Destroy(mAgoraManager.gameObject);
                                }
                                );
                            });
                            break;
                        }
                    case "RemoteList":
                        btn.onClick.AddListener(() => { Debug.Log("打开协助单记录"); AssistanceUIManager.Ins.SetViewActive(true); });
                        break;
                    case "ExpertInfo":
                        btn.onClick.AddListener(() => { Debug.Log("打开专家画像"); });
                        break;
                    default:break;
                }
            }

        }
    }

    /// <summary>
    /// Only the PC layout shows the user's own head icon.
    /// </summary>
    void InitUserInfo(string pathRoot)
    {
        if (SYLoadManager.Ins.RunPaltform == Platform.PC)
        {
            var uinfo = transform.Find(pathRoot + "UserInfo");
            ServerMessManager.Ins.AddHeadIcon(MainUserInfo.F_UniqueCode, MainUserInfo.F_UserHeaderUrl, uinfo.Find("Icon/Image").GetComponent<Image>());
        }
    }

    /// <summary>
    /// Called on every poll. It fills four online/busy/offline counters from GetExpertUserStatus.
    /// The phone and PC layouts keep the counters under different parents. Failed replies leave the
    /// old numbers.
    /// </summary>
    public void InitUserStatus(string pathRoot)
    {
        Transform stateRoot;
        if (SYLoadManager.Ins.RunPaltform == Platform.PC)
        {
            stateRoot = transform.Find(pathRoot + "UserInfo/UserState/Group");
        }
        else
        {
            stateRoot = transform.Find(pathRoot + "UserListRoot/UserState/Group");
        }
        Debug.Log("获取用户状态");
        ServerMessManager.Ins.GetExpertUserStatus((res) => {
            if (res.state == "success")
            {
                stateRoot.Find("state1/Text").GetComponent<Text>().text = res.data.onlineExpertCount.ToString(); //专家在线人数
                stateRoot.Find("state2/Text").GetComponent<Text>().text = res.data.busyExpertCount.ToString();//专家忙碌人数
                stateRoot.Find("state3/Text").GetComponent<Text>().text = res.data.outlineExpertCount.ToString();//专家离线人数
                stateRoot.Find("state4/Text").GetComponent<Text>().text = res.data.onlineUserCount.ToString();//用户在线人数
            }
        });

    }

    /// <summary>
    /// Only the phone expert list scroll view is watched. The PC layout has no paging hook.
    /// </summary>
    void InitExpertListSrollEvent()
    {
        transform.Find("User2UIRoot/Black/UserListRoot/Mask").GetComponent<ScrollRect>().onValueChanged.AddListener(OnExpListSrollValueChange);
    }

    /// <summary>
    /// Widens the next request by ExpertPageSize when the mouse button is released on a change
    /// where the list sits at or past its bottom (y &lt;= 0). The last reply must also have been
    /// full. Example: 10 full rows, then a drag to the end, so 15 rows are requested on the next
    /// poll.
    /// </summary>
    void OnExpListSrollValueChange(Vector2 value)
    {
        if (Input.GetMouseButtonUp(0))
        {
            Debug.Log("OnExpListSrollValueChange:" + value);
            if (value.y <= 0 && ExpertSizeFull)
            {
                ExpertCurrSize += ExpertPageSize;
            }
        }
    }

    /// <summary>
    /// Type 1 shows the no-users text and any other type shows the no-experts text. The label is
    /// shown only when _active is true.
    /// </summary>
    void SetNoBodyTipsActive(int type, bool _active)
    {
        Text obj;
        if (SYLoadManager.Ins.RunPaltform == Platform.PHONE)
        {
            obj = transform.Find("User2UIRoot/Black/UserListRoot/Mask/NoBady").GetComponent<Text>();
        }
        else
        {
            obj = transform.Find("User2UIRoot/PcBlack/User1/Mask/NoBady").GetComponent<Text>();
        }
        obj.text = type == 1 ? mNoUserTips : mNoExpertTips;
        obj.gameObject.SetActive(_active);
    }

    /// <summary>
    /// The single poll entry. It dispatches by role, then always refreshes the status counters for
    /// the current layout.
    /// </summary>
    void UpdateUserList()
    {
        if (!NeedUpdateUserList)
            return;
        switch (SYLoadManager.Ins.Role)
        {
            case SYLoadManager.RoleType.User:
                if (IsRemoteVisit)
                {
                    PreemptOrder();
                }
                else
                {
                    GetExpertList();
                }
                break;
            case SYLoadManager.RoleType.Expert:
                GetUserList();
                break;
        }

        if (SYLoadManager.Ins.RunPaltform == Platform.PC)
        {
            InitUserStatus("User2UIRoot/PcBlack/");

        }
        else
        {
            InitUserStatus("User2UIRoot/Black/");
        }
    }

    /// <summary>
    /// Stores the caller's lists by reference. GetExpertAreasStr resolves expert ids to names
    /// against them.
    /// </summary>
    public void InitExpertAreasInfo(List<AreasDTO> areas,List<ProductDTO> prod,Dictionary<string,List<ProductTypeDTO>> type)
    {
        mAreasList = areas;
        mProductList = prod;
        mProductTypeDic = type;
    }

    /// <summary>
    /// Builds "areas/products/types", with '|' between names inside a group. Names follow the order
    /// of the master lists, not the expert's own order. Example: areas "a1|a2", product "p1" and
    /// type "p1_t1" give "A1|A2/P1/T1". With no area match the area group becomes a fixed
    /// placeholder. Product or type groups with no match are omitted, including their "/".
    /// </summary>
    string GetExpertAreasStr(UserInfo info)
    {
        string[] areas = info.F_UserExpertiseAreas.Split('|');
        string[] prod = info.F_UserExpertiseProducts.Split('|');
        string[] type = info.F_UserExpertiseProductTypes.Split('|');
        string res = "";
        string pointStr = "";
        foreach (var item in mAreasList)
        {
            foreach (var item2 in areas)
            {
                if (item.areasId == item2)
                {
                    res += pointStr + item.areasName;
                    pointStr = "|";
                }
            }

        }
        if (res == "") res = "无";
        pointStr = "/";
        foreach (var item in mProductList)
        {
            foreach (var item2 in prod)
            {
                if (item.productId == item2)
                {
                    res += pointStr + item.productName;
                    pointStr = "|";
                }
            }
        }
        pointStr = "/";
        foreach (var item2 in type)
        {
            // Entries must look like productId_typeId. Entries without an underscore, or with a
            // product id missing from the dictionary, are skipped.
            var ids = item2.Split('_');
            if (ids.Length < 2)
            {
                continue;
            }
            if (!mProductTypeDic.ContainsKey(ids[0]))
            {
                continue;
            }
            foreach (var item in mProductTypeDic[ids[0]])
            {
                if (item.productTypeId == ids[1])
                {
                    res += pointStr + item.productTypeName;
                    pointStr = "|";
                }
            }

        }
        return res;
    }

    /// <summary>
    /// Redraws the expert list from scratch on each poll and updates the paging flags. Example: 20
    /// rows are requested and 13 arrive, so the list is not full and ExpertCurrSize shrinks to 13.
    /// The next reply of 13 then counts as full. If 8 arrive, the size stays 20, because lists of
    /// 10 or fewer never shrink it.
    /// </summary>
    void UpdateExpertListUI(List<UserInfo> _list)
    {
        GroupSize groupSize = transform.Find("User2UIRoot/Black/UserListRoot/Mask/User1List").GetComponent<GroupSize>();
        groupSize.HideAllChild();
        if (_list.Count < ExpertCurrSize)
        {
            ExpertSizeFull = false;
        }
        else
        {
            ExpertSizeFull = true;
        }
        if (!ExpertSizeFull && _list.Count > 10)
        {
            ExpertCurrSize = _list.Count;
        }
        SetNoBodyTipsActive(2, _list.Count < 1);
        foreach (var item in _list)
        {
            var obj = groupSize.AddChildByOrder();
            obj.SetActive(true);
            var strloc = GetExpertAreasStr(item);
            obj.transform.Find("Name").GetComponent<Text>().text = item.F_UserName;
            obj.transform.Find("Account").GetComponent<Text>().text = strloc;
            // F_UserStar is on a 0 to 5 scale, so 4 stars fill 0.8 of the image.
            obj.transform.Find("StarRoot").GetComponent<Image>().fillAmount = (item.F_UserStar)/5f;
            SetUserHeadIco(obj.transform.Find("Icon"), item.F_UniqueCode, item.F_UserHeaderUrl);
            var btnClk = obj.GetComponent<Button>();
            if (btnClk == null) btnClk = obj.AddComponent<Button>();
            var btn = obj.transform.Find("CallBtn").GetComponent<Button>();
            // Listeners are cleared before adding, so a button keeps exactly one even if
            // AddChildByOrder returns an object configured on an earlier refresh.
            btnClk.onClick.RemoveAllListeners();
            btnClk.onClick.AddListener(() =>
            {
                // Clicking the row opens the expert detail view. Its call action replays this
                // row's CallBtn click.
                FindObjectOfType<ExpertInfoUI>().InitExpertInfo(item, strloc, ()=> btn.onClick.Invoke());
            });
            #region 呼叫列表
            if (btn.gameObject.GetComponent<EventTrigger>() == null)
            {
                btn.gameObject.AddComponent<EventTrigger>();
            }
            btn.onClick.RemoveAllListeners();
            // Starts an outgoing call with callFlag 1 and shows the waiting panel without Agree. A
            // failed reply closes the panel with the server message. Quitting sends callFlag 0 and
            // returns to userWait. A refusal arrives later through CheckUserState mark "1".
            btn.onClick.AddListener(() => {
                CurrState = UserState.callExpert;
                CallExpert(item.F_UniqueCode, true,(rse,mess)=> {
                    if (!rse)
                    {
                        CloseCallUI();
                        UIManagerOld.Ins.ShowTips(mess, 3f);
                    }
                });
                ShowCallWaitUI(false, item.F_UserName, () => { CallExpert(item.F_UniqueCode, false); CurrState = UserState.userWait; },null, obj.transform.Find("Icon/Image").GetComponent<Image>().sprite);
            });
            #endregion
            btn.gameObject.SetActive(false);
            // int.Parse throws if F_UsingMark is not numeric. Only mark 1 exposes the call button.
            // Marks of 0 or below get one colour and higher marks another.
            var mark = int.Parse(item.F_UsingMark);
            Color col ;
            if (mark <= 0)
            {
                col = new Color(1, 0.2f, 0.2f, 1);
            }
            else if (mark == 1)
            {
                btn.gameObject.SetActive(true);
                col = new Color(0.2f, 1f, 0.8f, 1f);
            }
            else
            {
                col = new Color(0.2f, 0.2f, 1f, 1f);
            }
            obj.transform.Find("LoadState/Color").GetComponent<Image>().color = col;
        }
    }

    /// <summary>
    /// Uses a cached sprite when one exists for this id. Otherwise it shows the Icon's own sprite
    /// as a placeholder and asks AddHeadIcon to load the url into the Image.
    /// </summary>
    void SetUserHeadIco(Transform icon,string id, string url)
    {
        if (!ServerMessManager.Ins.HeadIconList.ContainsKey(id))
        {
            var headImg = icon.Find("Image").GetComponent<Image>();
            headImg.sprite = icon.GetComponent<Image>().sprite;
            ServerMessManager.Ins.AddHeadIcon(id, url, headImg);
            headImg.sprite = icon.GetComponent<Image>().sprite;
        }
        else
        {
            icon.Find("Image").GetComponent<Image>().sprite = ServerMessManager.Ins.HeadIconList[id];
        }
    }

    /// <summary>
    /// Plays the cue tone once if any user in this poll was absent from the previous one, then
    /// stores this poll's set. Duplicate codes count once. Example: previous {A, B}, now {B, C}, so
    /// C is new and the tone plays. Now {B} plays nothing.
    /// </summary>
    void CheckOrderUserList(List<UserInfo> _list)
    {
        bool PlayCuetone = false;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        foreach (var item in _list)
        {
            if (!dic.ContainsKey(item.F_UniqueCode))
            {
                dic.Add(item.F_UniqueCode, item.F_UserName);
                if (!mCurrOrderUserDic.ContainsKey(item.F_UniqueCode))
                {
                    PlayCuetone = true;
                }
            }
        }
        mCurrOrderUserDic = dic;
        if (PlayCuetone)
            PlayAudio();
    }

    /// <summary>
    /// Redraws the waiting-user list for experts in the phone or PC container. Each row's button
    /// accepts that user's call directly.
    /// </summary>
    void UpdateOrderUserList(List<UserInfo> _list)
    {

        GroupSize groupSize = transform.Find("User2UIRoot/Black/UserListRoot/Mask/User2List").GetComponent<GroupSize>();
        if (SYLoadManager.Ins.RunPaltform == Platform.PC) 
        {
            groupSize = transform.Find("User2UIRoot/PcBlack/User1/Mask/User1List").GetComponent<GroupSize>(); 
        }
        groupSize.HideAllChild();
        SetNoBodyTipsActive(1, _list.Count < 1);
        foreach (var item in _list)
        {
            var obj = groupSize.AddChildByOrder();
            obj.SetActive(true);
            obj.transform.Find("Name").GetComponent<Text>().text = item.F_UserName;
            obj.transform.Find("Describe/Text").GetComponent<Text>().text = item.F_QuestionInfo;
            SetUserHeadIco(obj.transform.Find("Icon"), item.F_UniqueCode, item.F_UserHeaderUrl);
            var btn = obj.transform.Find("CallBtn").GetComponent<Button>();
            #region 响应列表
            if (btn.gameObject.GetComponent<EventTrigger>() == null)
            {
                btn.gameObject.AddComponent<EventTrigger>();
            }
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => {
                UIManagerOld.Ins.ShowTips("通话接通中...", 3f);
                AgreeUserCall(item.F_UniqueCode);
            });
            #endregion
        }
        CheckOrderUserList(_list);
    }

    void GetExpertList()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        // Product-type ids are sent prefixed with the product ids. Example: bill {"a1", "p1",
        // "t1"} sends "p1_t1", and bill {"", "", ""} sends "".
        string flag = ExpertBill[1] == "" ? "" : "_";
        dic.Add("companyName", MainUserInfo.F_UserCompany);
        dic.Add("teamId", "");
        dic.Add("userUniqueCode", MainUserInfo.F_UniqueCode);
        dic.Add("expertAreaIds", ExpertBill[0] ?? "");
        dic.Add("expertProductIds", ExpertBill[1] ?? "");
        dic.Add("expertProductTypeIds", ExpertBill[1] + flag + ExpertBill[2]);
        dic.Add("pageSize", ExpertCurrSize.ToString());
        dic.Add("pageNo", ExpertPageNo.ToString());
        ServerMessManager.Ins.UserWaiting(dic, (info) => {
            Debug.Log("专家列表：" + info.data);
            // Failures and empty data are dropped silently, so the previous list stays on screen
            // until a later poll succeeds.
            if (info.state != "success" || string.IsNullOrEmpty(info.data)) return;
            // The reply is the caller's own UserInfo. Its otherRoleList carries the counterpart
            // rows, and its mark feeds CheckUserState.
            var uInfo = JsonUtility.FromJson<UserInfo>(info.data);
            UpdateExpertListUI(uInfo.otherRoleList);
            CheckUserState(uInfo);
        });
    }

    void GetUserList()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("companyName", MainUserInfo.F_UserCompany);
        dic.Add("teamId", "");
        dic.Add("expertUniqueCode", MainUserInfo.F_UniqueCode);
        ServerMessManager.Ins.ExpertWaiting(dic, (info) => {
            if (info.state == "success" && !string.IsNullOrEmpty(info.data))
            {
                var uInfo = JsonUtility.FromJson<UserInfo>(info.data);
                UpdateOrderUserList(uInfo.otherRoleList);
                CheckUserState(uInfo);
            }
        });
    }

    /// <summary>
    /// Sets the order context and filter bill used by later calls and expert queries. It shows id,
    /// type and intro in the phone order panel.
    /// </summary>
    public void InitOrderUI(string id,string type,string intro, string[] bill)
    {
        OrderID = id;
        OrderType = type;
        ExpertBill = bill;
        var root = transform.Find("User2UIRoot/Black/UserListRoot/OrderState");
        root.Find("ID/Text").GetComponent<Text>().text = id;
        root.Find("Type/Text").GetComponent<Text>().text = type;
        root.Find("Text").GetComponent<Text>().text = intro;
    }

    /// <summary>
    /// callFlag 1 starts a call to the given expert and 0 cancels it. The optional callback
    /// receives whether the state was "success" and the server message.
    /// </summary>
    public void CallExpert(string code,bool call = true , Action<bool,string> callBack = null)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("userUniqueCode", MainUserInfo.F_UniqueCode);
        dic.Add("expertUniqueCode", code);
        dic.Add("roleType", MainUserInfo.F_UserRole);
        dic.Add("orderId", OrderID);
        dic.Add("orderType", OrderType);
        dic.Add("questionInfo", VisitInfo);
        dic.Add("callFlag", call ? "1" : "0");
        dic.Add("assistType", "001");
        ServerMessManager.Ins.UserAndExpertCall(dic, (res) => { 
            bool succ = res.state == "success";
            callBack?.Invoke(succ, res.message );
        });
    }

    /// <summary>
    /// Shows the call panel for the current layout, sliding it to x = 0 over 0.3 seconds. For
    /// incoming calls (from true) it shows Agree and shifts Quit left by 260. For outgoing calls it
    /// hides Agree and centres Quit. Quit runs quitEvent, then CloseCallUI. Every caller here
    /// passes quitEvent, and incoming callers pass agreeEvent. It returns the icon Image so callers
    /// can load the caller's head.
    /// </summary>
    UnityEngine.UI.Image ShowCallWaitUI(bool from ,string name, Action quitEvent = null,Action agreeEvent = null,Sprite spr = null)
    {
        var ui = transform.Find("User1UIRoot");
        if (SYLoadManager.Ins.RunPaltform == Platform.PC) ui = transform.Find("User1UIPCRoot");
        ui.Find("Text").GetComponent<Text>().text = name;
        ui.gameObject.SetActive(true);
        ui.DOLocalMoveX(0, 0.3f);
        if (spr != null)
        {
            ui.Find("Icon/Image").GetComponent<Image>().sprite = spr;
        }
        if (!from)
        {
            ui.Find("Quit").DOLocalMoveX(0, 0);
            ui.Find("Agree").gameObject.SetActive(false);
        }
        else
        {
            ui.Find("Quit").DOLocalMoveX(-260, 0);
            ui.Find("Agree").gameObject.SetActive(true);
            ui.Find("Text").GetComponent<Text>().text = name;
            ui.Find("Agree").GetComponentInChildren<Button>().onClick.RemoveAllListeners();
            ui.Find("Agree").GetComponentInChildren<Button>().onClick.AddListener(()=> { UIManagerOld.Ins.ShowTips("通话接通中...", 3f); agreeEvent.Invoke(); });
        }
        ui.Find("Quit").GetComponentInChildren<Button>().onClick.RemoveAllListeners();
        ui.Find("Quit").GetComponentInChildren<Button>().onClick.AddListener(quitEvent.Invoke);
        ui.Find("Quit").GetComponentInChildren<Button>().onClick.AddListener(CloseCallUI);
        return ui.Find("Icon/Image").GetComponent<Image>();
    }

    /// <summary>
    /// Closes the call panel and shows the message when a call request fails. A successful request
    /// leaves the panel open.
    /// </summary>
    void OnCallExpertResult(bool res, string mess)
    {
        if (!res)
        {
            CloseCallUI();
            UIManagerOld.Ins.ShowTips(mess, 3f);
        }
    }

    /// <summary>
    /// Slides the panel off to x = 1080. When the tween ends it deactivates the panel and restores
    /// the placeholder icon. An inactive panel is left untouched, so extra calls do nothing.
    /// </summary>
    void CloseCallUI()
    {
        var ui = transform.Find("User1UIRoot");
        if (SYLoadManager.Ins.RunPaltform == Platform.PC) ui = transform.Find("User1UIPCRoot");
        if (ui.gameObject.activeInHierarchy)
        {
            ui.DOLocalMoveX(1080, 0.3f).OnComplete(() => { ui.gameObject.SetActive(false);
                ui.Find("Icon/Image").GetComponent<Image>().sprite = ui.Find("Icon").GetComponent<Image>().sprite;
            });
        }
    }

    /// <summary>
    /// Replaces the shared MainUserInfo, then reacts to F_UsingMark. Mark 1 ends a pending outgoing
    /// call (refused) or a ringing incoming call (hung up). Mark 3 rings an expert in expertWait.
    /// Mark 5 shows an invitation to an expert in expertWait. Marks 4 and 7 join the room. Other
    /// marks, including 2, do nothing. State checks keep repeated polls from reopening the panel.
    /// </summary>
    void CheckUserState(UserInfo uInfo, string uCode = "")
    {
        MainUserInfo = uInfo;
        switch (uInfo.F_UsingMark)
        {
            case "1":
                if (CurrState == UserState.callExpert)
                {
                    CurrState = UserState.userWait;
                    CloseCallUI();
                    UIManagerOld.Ins.ShowTips("对方已拒绝",3f);
                }
                else if (CurrState == UserState.expertCalled)
                {
                    CurrState = UserState.expertWait;
                    CloseCallUI();
                    UIManagerOld.Ins.ShowTips("对方已挂断", 3f);
                }
                break;
            case "2":
                break;
            case "3":
                if (CurrState == UserState.expertWait)
                {
                    CurrState = UserState.expertCalled;
                    var hImg = ShowCallWaitUI(true, uInfo.F_AskerName, () => { HangUpUserCall(); CurrState = UserState.expertWait; }, () => { AgreeUserCall(uInfo.F_AskerAccount); }, null);
                    // The caller's head icon is cached under the asker account and drawn into the
                    // panel's icon Image.
                    ServerMessManager.Ins.AddHeadIcon(MainUserInfo.F_AskerAccount, MainUserInfo.F_AskerHeaderUrl, hImg);
                }
                break;
            case "4":
                JoinRoom();
                break;
            case "5":
                if (CurrState == UserState.expertWait)
                {
                    CurrState = UserState.expertInvite;
                    var hImg = ShowCallWaitUI(true, uInfo.F_AskerName, () => { HangUpUserCall(); CurrState = UserState.expertWait; }, AgreeInvite, null);
                    ServerMessManager.Ins.AddHeadIcon(MainUserInfo.F_AskerAccount, MainUserInfo.F_AskerHeaderUrl, hImg);
                }
                break;
            case "7":
                JoinRoom();
                break;
            default: break;
        }
    }

    /// <summary>
    /// Accepts the invitation for the room id from the latest state. A failed reply returns to
    /// expertWait with the server message. No room is joined here. Joining happens only through
    /// JoinRoom.
    /// </summary>
    void AgreeInvite()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("expertUniqueCode", MainUserInfo.F_UniqueCode);
        dic.Add("roomId", MainUserInfo.F_RoomId);
        ServerMessManager.Ins.ExpertAcceptInviteNew(dic, (res) => {
            if (res.state != "success")
            {
                CurrState = UserState.expertWait;
                UIManagerOld.Ins.ShowTips(res.message,3f);
            }
        });
    }

    /// <summary>
    /// Asks the server to create a conversation room between the given user and this expert. A
    /// failure message is shown when the server sends one.
    /// </summary>
    void AgreeUserCall(string code)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("userUniqueCode", code);
        dic.Add("expertUniqueCode", MainUserInfo.F_UniqueCode);
        dic.Add("roleType",MainUserInfo.F_UserRole);
        ServerMessManager.Ins.CreateConversationRoom(dic, (res) => {
            Debug.Log("创建房间返回" + res.message);
            if (res.state != "success" && res.message != null)
                UIManagerOld.Ins.ShowTips(res.message, 3f);
        });
    }

    /// <summary>
    /// Declines the pending call with an empty room id. The reply is only logged.
    /// </summary>
    void HangUpUserCall()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("ansUniqueCode", MainUserInfo.F_UniqueCode);
        dic.Add("roomId", "");
        ServerMessManager.Ins.ExpertRefuseInvite(dic,(res) => {
            Debug.Log("挂断用户返回" + res.message);
        });
    }

    /// <summary>
    /// Joins the room id from the latest state. A null or empty id is skipped.
    /// </summary>
    void JoinRoom()
    {
        if (MainUserInfo.F_RoomId != null && MainUserInfo.F_RoomId != "")
        {
            mAgoraManager.JoinMeetRoom(MainUserInfo.F_RoomId, UserLoad.UserType);
        }
    }

    public void JoinRoom(string roomid)
    {
        // The whole canvas is made transparent before the id is checked, so an empty id still
        // hides the UI.
        GetComponent<CanvasGroup>().alpha = 0f;
        if (roomid != null && roomid != "")
        {
            mAgoraManager.JoinMeetRoom(roomid, UserLoad.UserType);
        }
    }

    void PlayAudio()
    {
        // Needs an AudioSource on this GameObject, and mCuetone must be assigned in the inspector.
        GetComponent<AudioSource>().PlayOneShot(mCuetone);
    }

    /// <summary>
    /// Sets the reference resolution to 1080x1920 on phone or 3000x1920 on PC. It shows the phone
    /// panel and picks the expert-only or user-only parts by role. The PC panel is toggled one
    /// frame later.
    /// </summary>
    IEnumerator AdaptationUI()
    {
        bool phone = SYLoadManager.Ins.RunPaltform == Platform.PHONE;
        bool expert = SYLoadManager.Ins.Role == SYLoadManager.RoleType.Expert;
        transform.GetComponent<CanvasScaler>().referenceResolution = new Vector2(phone ? 1080 : 3000, 1920);
        transform.Find("User2UIRoot/Black").gameObject.SetActive(phone);
        transform.Find("User2UIRoot/Black/UserListRoot/Mask/User1List").gameObject.SetActive(!expert);
        transform.Find("User2UIRoot/Black/UserListRoot/OrderState").gameObject.SetActive(!expert);
        transform.Find("User2UIRoot/Black/UserListRoot/UserState").gameObject.SetActive(expert);
        transform.Find("User2UIRoot/Black/UserListRoot/Mask/User2List").gameObject.SetActive(expert);
        yield return null;
        transform.Find("User2UIRoot/PcBlack").gameObject.SetActive(!phone);
    }
}
