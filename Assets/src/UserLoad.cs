/*
 * Runs the login screen as a singleton MonoBehaviour and keeps its static user state alive after
 * it hands off to the next scene. Awake creates the shared language manager and starts a 20-second
 * session check. OnEnable either destroys a late copy or runs Init, which wires the UI and refills
 * the last account. A login click sends the account and MD5 password to
 * ServerMessManager.CheckLoad, and CheckLoadState stores the reply in statics and PlayerPrefs
 * before loading MenuScene. SendLiveMess then keeps checking the token and fires mLogoutEvent once
 * when the server reports an error.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using agora_gaming_rtc;

public class UserLoad : MonoBehaviour
{
    public class LoadInfo
    {
        public string state = "";
        public string message = "";
        public string data = "";
    }

    [Serializable]
    public class UserInfo
    {
        public string F_UserName = "";//用户名
        public string F_UserRole = "";//用户类型
        public string F_UserAccount = "";//用户账号
        public string F_MobilePhone = "";//手机
        public string F_Email = "";//邮箱
        public string F_UserCompany = "";//用户公司
        public string F_EndCallTime = "";//结束通话时间
        public string F_RoomId = "";//房间号
        public string F_IdleTime = "";//空闲时长
        public string F_UsingMark = "";//使用标记 1为是 0否
        public string F_Id = "";
        public string F_WaitTime = "";//会议等待时间
    }

    private ARSupManager mARSupMan;
    private float mLoadTime = 0;
    private InputField mAccount, mPassword, mMeetNum, mMeetName;
    /// <summary>
    /// MD5 hex of the company name, set by CheckLoadState; mCompany holds the plain name.
    /// </summary>
    public static string CompanyId;
    public static string mCompany;
    public static string mUserNiceName;

    public Platform RunPaltform = Platform.PHONE;
    public List<string> mTeamId = new List<string>();

    private Text mARBtnText, mARBtnText1;
    private bool mAR;
    //加载按钮
    private GameObject mLoadBtn;
    public enum UserLoadState
    {
        FREE,
        ONLOAD,
        ONCALL
    }
    public static LanguageManager.Language mLangType = LanguageManager.Language.CHANESE;
    /// <summary>
    /// Set just before leaving for another scene; from then on any UserLoad that is enabled
    /// destroys its own GameObject instead of initializing.
    /// </summary>
    public static bool mLeaveScene = false;
    /// <summary>
    /// While true, CheckLoadBtn stops toggling the login button; Init resets it to false.
    /// </summary>
    private bool mFinishLoad = false;
    /// <summary>
    /// Static session stage shared with other scenes: FREE on the login screen, ONLOAD once a scene
    /// change has started.
    /// </summary>
    public static UserLoadState UsldState = UserLoadState.FREE;
    /// <summary>
    /// When false, OnLoadBtnClick skips the server check and goes straight to HalllScene, as
    /// OneKeyLoad does.
    /// </summary>
    private bool mNeedCheckUserInfo = true;
    [HideInInspector]
    public string mRoomID = "";
    public static string mFID = "";
    public static string UserName = "";
    public static int UserType = 1;
    /// <summary>
    /// Set by Init to 1 to 5 (int Random.Range excludes its upper bound) and appended to the
    /// one-key account name.
    /// </summary>
    public static uint IconId = 1;
    //临时登录地址后缀
    private string mUrlSuf = "";

    //用户账户
    public static string mUserAccount = "";

    //--------语言目录
    private Button mLangBtn;
    /// <summary>
    /// Set after a successful login and cleared when a token check reports "error";
    /// SendLiveMessByCode does nothing while it is false.
    /// </summary>
    public static bool mTokenReady = false;

    public static LanguageManager mLanguage = null;

    /// <summary>
    /// Runs at most once per assignment, because SendLiveMess clears it after calling it.
    /// </summary>
    public Action mLogoutEvent = null;
    private GameObject mTips;
    private static UserLoad mUserLoad;

    //页面对象
    private GameObject mLoadRoot;
    private GameObject mCallRoot;
    private GameObject mMeetRoot;
    private GameObject mBackBtn;
    private GameObject mAppTitle;

    public static UserLoad Ins
    {
        get
        {
            // Holds the first instance that ran Awake; later copies never replace it.
            return mUserLoad;
        }
    }

    private void Awake()
    {

        Debug.Log("版本：" + Application.version);
        RunPaltform = Platform.PHONE;
        // mLanguage is static, so only the first Awake in the process builds the dictionary, and
        // mARSupMan is assigned only then.
        if (mLanguage == null)
        {
            mLanguage = new LanguageManager();
            mLanguage.InitLangDic();
            mARSupMan = new ARSupManager();
        }
        if (mUserLoad == null)
        {
            mUserLoad = this;
            // Only the first instance starts the check, first after 20 s and then every 20 s, so
            // it does not stack across reloads.
            InvokeRepeating("SendLiveMessRepeat", 20f, 20f);
            AndroidStatusBar.statusBarState = AndroidStatusBar.States.TranslucentOverContent;

        }
    }

    public void TestCount(string name)
    {

    }

    private void OnEnable()
    {
        AdaptationUI();
        // AdaptationUI runs before this check, so the canvas is adjusted even for a copy that is
        // about to be destroyed.
        if (mLeaveScene) { Destroy(gameObject); return; }
        Init();
    }

    private IEnumerator AutoCheckLoad()
    {
        // Waits across frames for the server manager singleton to exist before using it.
        yield return new WaitUntil(() => ServerMessManager.Ins != null);
        ServerMessManager.Ins.CheckToken((ServerMessManager.RequestInfo rInfo) =>
        {
            if (rInfo == null)
            {
                mPassword.text = "";
            }
            if (rInfo?.state == "success")
            {
                // Called with no reply, so the login goes through CheckLoad again with the fields
                // as they stand.
                OnLoadBtnClick();
            }
            else
            {
                mPassword.text = "";
            }
        });

    }

    public void Init()
    {
        UnityEngine.Random.InitState(0);
        // Reseeding from the clock ticks gives IconId a different value on each start.
        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);

        mRoomID = "";
        mAR = false;

        mFinishLoad = false;
        UsldState = UserLoadState.FREE;
        mNeedCheckUserInfo = true;
        IconId = (uint)UnityEngine.Random.Range(1, 6);
        //---------------------------------------------按键获取
        mLangBtn = GameObject.Find("LangBtn").GetComponent<Button>();
        mAccount = GameObject.Find("Account").GetComponent<InputField>();
        mPassword = GameObject.Find("Password").GetComponent<InputField>();
        mLoadBtn = GameObject.Find("LoadBtn");
        mLoadBtn.GetComponent<Button>().onClick.AddListener(() => OnLoadBtnClick());
        mLangBtn.onClick.AddListener(SwitchLanguage);




        // Keeps this object, and the callbacks bound to it, alive after SceneManager.LoadScene.
        DontDestroyOnLoad(gameObject);

        mTips = GameObject.Find("Tips");
        mTips.SetActive(false);

        

        InitUIPage();
        // Runs after InitUIPage, so the input fields already exist when they are refilled.
        SetLastAccountAuto();
    }

    //自动填入上次登录的账号密码
    private void SetLastAccountAuto()
    {
        string lastAccount = PlayerPrefs.GetString("LastAccount");
        string lastPas = PlayerPrefs.GetString("LastPas");
        string token = PlayerPrefs.GetString("Token");
        if (lastAccount != null)
        {
            mAccount.text = lastAccount;
        }
        // The password is restored only when a successful login has saved a session time; without
        // one, only the account is refilled.
        string sessionTime = PlayerPrefs.GetString("SessionTime");
        if (sessionTime == null || sessionTime.Length == 0)
        {
            return;
        }
        DateTime now = DateTime.Now;
        // The value was written with DateTime.Now.ToString(), so it is read back in the same
        // culture; a stored string Parse cannot read throws here.
        DateTime lastTime = DateTime.Parse(sessionTime);
        if (now.Subtract(lastTime).TotalDays > 30d && token == null)
        {
            return;
        }
        if (lastPas != null)
        {
            mPassword.text = lastPas;
        }
    }

    private void InitUIPage()
    {
        //页面对象
       
        mAppTitle = GameObject.Find("AppTitle");

        mLoadRoot = GameObject.Find("LoadRoot");
        mCallRoot = GameObject.Find("CallRoot");
        mMeetRoot =GameObject.Find("MeetRoot");

        mBackBtn= GameObject.Find("BackBtn");
        mBackBtn.SetActive(false);
        mBackBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            SetPageState(2);
        });
        //会议界面
        mMeetNum = mMeetRoot.transform.Find("MeetNum").GetComponent<InputField>();
        mMeetName = mMeetRoot.transform.Find("UserName").GetComponent<InputField>();
        //登录界面
        mCallRoot.transform.Find("CallRemote").GetComponent<Button>().onClick.AddListener(JoinCallWaitScene);

        mCallRoot.transform.Find("JoinMeeting").GetComponent<Button>().onClick.AddListener(
              () =>SetPageState(3));
        mCallRoot.transform.Find("QuitLoad").GetComponent<Button>().onClick.AddListener(() =>SetPageState(1));
        //房间列表界面
        mMeetRoot.transform.Find("JoinRoom").GetComponent<Button>().onClick.AddListener(JoinRoomBtnEnent);

        if(RunPaltform== Platform.PC)
        {
            mCallRoot.SetActive(false); 
            mMeetRoot.SetActive(false);
        }
        // A room ID of "leave" opens the call page straight away instead of the login page.
        if(mRoomID=="leave")
        {
            mRoomID = "";
            SetPageState(2);
        }
    }
    /// <summary>
    /// 跳转页面1登录界面2加入通话界面3加入会议界面
    /// </summary>
    public void SetPageState(int type)
    {
        //登录界面
        mBackBtn.SetActive(false);
        // All three pages are parked at x = -1080, one phone reference width to the left, so the
        // chosen one slides in from off screen.
        mLoadRoot.transform.localPosition = new Vector3(-1080,mLoadRoot.transform.localPosition.y, 0);
        mCallRoot.transform.localPosition = new Vector3(-1080, mCallRoot.transform.localPosition.y, 0); ;
        mMeetRoot.transform.localPosition = new Vector3(-1080, mMeetRoot.transform.localPosition.y, 0);

        mLoadRoot.SetActive(false);
        mCallRoot.SetActive(false);
        mMeetRoot.SetActive(false);
        mAppTitle.SetActive(false);

        // Only 1 (login), 2 (call) and 3 (meeting) show a page; any other value leaves every page
        // and the title hidden.
        switch (type)
        {
            case 1:
               
                mAppTitle.SetActive(true);
                mAccount.text = "";
                mPassword.text = "";
                mLoadRoot.transform.DOLocalMoveX(0, 0.3f);
                mLoadRoot.SetActive(true);
                // Code 4 logs out on the server, but only if a token is ready.
                SendLiveMessByCode(4);

                break;
            case 2:
                
                mCallRoot.transform.DOLocalMoveX(0, 0.3f);
                mCallRoot.SetActive(true);
               
                break;
            case 3:
                mMeetNum.text = "";
                mMeetName.text = "";
                mMeetRoot.transform.DOLocalMoveX(0, 0.3f);
                mMeetRoot.SetActive(true);
                mBackBtn.SetActive(true);
                break;
        }
    }

    void Update()
    {
        CheckLoadBtn();
    }

    ///检查登录按钮是否开启
    void CheckLoadBtn()
    {
        // After a scene change has started, the button keeps whatever state it had last.
        if (mFinishLoad) return;
        if (mAccount.text != "" && mPassword.text != "")
        {
            mLoadBtn.SetActive(true);
        }
        else
        {
            mLoadBtn.SetActive(false);
        }
    }

    /***************************************************一键登录;*/
    private void OneKeyLoad()
    {
        Debug.Log("一键登录");
        // For example, with mAR off and IconId 3 this logs in as "CatEyes3".
        mAccount.text = mAR ? "AR" + IconId : "CatEyes" + IconId;
        mPassword.text = "123456";
        mNeedCheckUserInfo = false;
        OnLoadBtnClick();

    }

    /****************************************************AR开关*/
    void SwitchAR()
    {
        mAR = !mAR;
        Color ct = mAR ? new Color(0, 1, 0, 0.4f) : new Color(0.7f, 0.7f, 0.7f, 0);
        mARBtnText.color = ct;
        mARBtnText1.color = ct;
    }

    /// <summary>
    /// 登录
    /// </summary>
    /// <param name="res"></param>
    void OnLoadBtnClick(ServerMessManager.RequestInfo res = null)
    {
        // With either field empty, the click does nothing.
        if (mAccount.text != "" && mPassword.text != "")
        {
            mUserAccount = mAccount.text;
            if (!mNeedCheckUserInfo)
            {
                UserName = mAccount.text;
                // The role is guessed from the first letter of the account, because no server
                // reply is used on this path.
                UserType = GetUserType(UserName);
                mLeaveScene = true;
               
                SceneManager.LoadScene("HalllScene");
                mFinishLoad = true;
                UsldState = UserLoadState.ONLOAD;
            }
            else
            {
                if (res == null)
                {
                    // The server receives the password only as a lowercase MD5 hex string.
                    ServerMessManager.Ins.CheckLoad(mAccount.text, Md5Sum(mPassword.text), (ServerMessManager.RequestInfo rInfo) =>
                    {
                        CheckLoadState(rInfo);
                    });
                }
                else
                {
                    // A reply passed in by the caller is handled directly, with no second request.
                    CheckLoadState(res);
                }
            }

        }

    }
    /// <summary>
    /// 加入通话一等候呼叫
    /// </summary>
    private void JoinCallWaitScene()
    {
        mLeaveScene = true;
        
        SceneManager.LoadScene("MenuScene");
        mFinishLoad = true;
        UsldState = UserLoadState.ONLOAD;

    }

    void CheckLoadState(ServerMessManager.RequestInfo res)
    {
       
        // Any state other than "success" falls through to showing the server's message.
        if ("success" == res.state)
        {
            ServerMessManager.UserInfo newUser = JsonUtility.FromJson<ServerMessManager.UserInfo>((res.data).ToString());

            if (newUser != null)
            {
                mUserAccount = newUser.F_UserAccount;
                UnityEngine.Debug.Log("账号类型：" + newUser.F_UserRole);
                mCompany = newUser.F_UserCompany;
                // The company ID is the MD5 hex of the company name, so each company name always
                // maps to the same 32-character ID.
                CompanyId = Md5Sum(newUser.F_UserCompany);
                mTeamId = newUser.listTeamId;
                UnityEngine.Debug.Log("公司ID：" + CompanyId);
                UserName = newUser.F_UserName;
                if (newUser.F_UserRole == DataDef.USERROLE_EXPERT) //专家
                {
                    UserType = 1;
                    UnityEngine.Debug.Log("专家号：" + UserName);
                }
                else //员工
                {
                    UserType = 0;
                    UnityEngine.Debug.Log("员工号：" + UserName);
                    // On PC only experts may log in; an employee account is rejected here, before
                    // any credentials are saved.
                    if (RunPaltform == Platform.PC)
                    {
                        ShowTips("账号类型不匹配，请更换账号后再登录");
                        return;
                    }
                }
                //玩家账户登录信息
                PlayerPrefs.SetString("LastAccount", mUserAccount);
                PlayerPrefs.SetString("LastPas", mPassword.text);
                PlayerPrefs.SetString("SessionTime",(DateTime.Now).ToString());
                PlayerPrefs.SetString("Token", newUser.F_UserToken);
                PushManager.SetAlias(mUserAccount);
                mFID = newUser.F_Id;
                // ServerMessManager signs its requests with SYLoadManager's user.
                SYLoadManager.Ins.MainUserInfo = JsonUtility.FromJson<global::UserInfo>(res.data);

                mTokenReady = true;
                // Both roles currently go to the same waiting scene.
                if (UserType == 1)
                {
                    JoinCallWaitScene();
                }
                else
                {
                    JoinCallWaitScene();
                }

            }
            else
            {
                ShowTips("账号信息不完整，请完善后再次登录");
                // Clearing the account keeps a half-finished login out of the URLs built by
                // GetLiveUrl.
                mUserAccount = "";
            }
        }
        else
        {
            Debug.Log("登录" + res.state + "：" + res.message);
            ShowTips(res.message);
            mUserAccount = "";

        }

    }

    private string GetFID(string str)
    {
        string strF_Id = "";
        // Splits on the text F_Id":" and copies the second piece up to the next quote; for
        // {"F_Id":"ab12","x":1} it returns "ab12", and it returns "" when the marker is absent.
        string[] parts = str.Split(new string[] { "F_Id\":\"" }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length > 1)
        {
            foreach (char ch in parts[1])
            {
                if (ch == '"')
                {
                    break;
                }
                strF_Id += ch;
            }
        }
        return strF_Id;
    }

    int GetUserType(string _name)
    {
        // "a01" gives 0 (employee) and "CatEyes3" gives 1 (expert); the caller has already ensured
        // the name is not empty.
        if ('a' == _name[0] || 'A' == _name[0])
        {
            return 0;
        }
        return 1;
    }

    /// <summary>
    /// 显示弹窗:error
    /// </summary>
    /// <param name="_str"></param>
    public void ShowTips(string _str)
    {
        // Without a "Text" child the call is ignored; otherwise the popup grows from scale 0 to 1
        // over 0.3 s.
        if (mTips.transform.Find("Text"))
        {
            mTips.transform.Find("Text").GetComponent<Text>().text = _str;
            mTips.transform.localScale = Vector3.zero;
            mTips.transform.DOScale(Vector3.one, 0.3f);
            mTips.SetActive(true);
        }
    }

    //返回同值及md5加密
    static string Md5Sum(string s)
    {
        MD5 md5 = MD5.Create();//实例化一个md5对像
                               // 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
        byte[] data = (md5.ComputeHash(Encoding.Default.GetBytes(s)));
        StringBuilder strBuilder = new StringBuilder();
        for (int i = 0; i < data.Length; i++)
        {
            // 将得到的字符串使用十六进制类型格式。格式后的字符串是小写的字母，如果使用大写（X）则格式后的字符是大写字符 
            strBuilder.Append(data[i].ToString("x2"));
        }
        return strBuilder.ToString();
    }
    
    /// <summary>
    /// 远程信息处理
    /// </summary>
    public LoadInfo GetLoadInfo(string _url)
    {
        // Anything before the last "</script>" tag is dropped, and the rest is parsed as the JSON
        // reply; a reply without the tag is parsed whole.
        string[] resStr = HttpTest(_url).Split(new string[] { "</script>" }, StringSplitOptions.RemoveEmptyEntries);
        return JsonUtility.FromJson<LoadInfo>(resStr[resStr.Length - 1]);
    }

    /// <summary>
    /// 网页连接
    /// </summary>
    public string HttpTest(string _url)
    {

        Debug.Log("Time:" + Time.time + ";" + _url);
        WebClient client = new WebClient();
        // Blocks the calling thread until the server answers, and only the first line of the
        // response is returned.
        Stream sm = client.OpenRead(_url);
        StreamReader strm = new StreamReader(sm);
        string line = strm.ReadLine();
        Debug.Log("Time:" + Time.time + ";" + line);
        return line;

    }

    private void SwitchLanguage()
    {
        mLangType = (mLangType == LanguageManager.Language.CHANESE ? LanguageManager.Language.ENGLISH : LanguageManager.Language.CHANESE);
        // The InitUI on the button's parent reapplies texts in the new language; the toggle only
        // ever swaps between Chinese and English.
        mLangBtn.transform.parent.GetComponent<InitUI>().InitLanguage();
    }

      
    /// <summary>
    /// 000:登录，wifi链接电脑端,001:连接服务器，002:未知
    /// </summary>
    private string GetLiveUrl(int _code)
    {
        //登录code
        if (_code == 0)
        {
            // For code 0 the record ID is replaced by the value stored under "Ltoken", not the one
            // set at login.
            mFID = GetLoadToken();
        }
        string role = UserType == 1 ? DataDef.USERROLE_EXPERT : DataDef.USERROLE_USER;
        string _url = ServerMessManager.Ins.HttpDN + "/InterfaceManage/DataCtrl/UploadUsageInfo?useInfo=";

        // The values are joined into a single-quoted object exactly as they are; code 1, for
        // example, ends the URL with 'UseCode':'1'}.
        return _url +
                "{" + "'F_Id':'" + mFID + "'," + "'UserAccount':'" + mUserAccount + "'," + "'UserName':'" + UserName + "'," +
                "'UserRole':'" + role + "'," + "'UserCompany':'" + mCompany + "'," + "'UseCode':'" + _code + "'" + "}";
    }
    
    /// <summary>
    /// 发送回调一般持续访问存活
    /// </summary>
    public void SendLiveMess(Action<bool> callback)
    {
        // In the FREE state the caller is told true at once; the token check below runs in every
        // state.
        if (UsldState == UserLoadState.FREE)
        {
            callback?.Invoke(true);
        }
        ServerMessManager.Ins.CheckToken((ServerMessManager.RequestInfo rInfo) =>
        {
            // Only an explicit "error" state counts as a failure; a null reply is treated as alive
            // and invokes the callback with true.
            if (rInfo?.state != null && rInfo.state == "error")
            {
                Debug.Log("账号状态异常");
                mTokenReady = false;
                if (this.mLogoutEvent != null)
                {
                    this.mLogoutEvent();
                    this.mLogoutEvent = null;
                }

                // Uses the server's message when it has one, otherwise the localized "登录异常" text.
                StartCoroutine(ShowLogoutTips((rInfo.message != null && rInfo?.message != "") ? rInfo.message : mLanguage.GetLangText("登录异常")));

                callback?.Invoke(false);
                return;
            }
            callback?.Invoke(true);
        });
    }
    
    private void SendLiveMessRepeat()
    {
        SendLiveMess(null);
    }

    private IEnumerator ShowLogoutTips(string str)
    {
        // Waits for Init to have found the popup, so a logout reported before the UI exists is
        // still shown later.
        yield return  new WaitUntil(()=> mTips!=null);
        UsldState = UserLoadState.FREE;
        mPassword.text = "";
        ShowTips(str);
    }
    /// <summary>
    /// 通过指定类型发送回调
    /// </summary>
    public string SendLiveMessByCode(int _code)
    {
        // Always returns null; code 4 with a valid token is the only one that does anything.
        if (!mTokenReady) //token失效
            return null;
        //退出
        if (_code == 4)
        {
            ServerMessManager.Ins.Logout();

        }
        return null;
    }



    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            
            Debug.Log("程序进入后台时执行");
            if (UsldState != UserLoadState.ONLOAD)
            {
                Debug.Log("mLogoutEvent != null");
            }
        }
        else
        {
            Debug.Log("程序从后台进入前台时");
          
            // Returning to the foreground checks the token at once instead of waiting for the next
            // 20-second tick.
            SendLiveMess(null);
        }
    }
    private void OnApplicationQuit()
    {
    }
     //加入会场
    private void JoinRoomBtnEnent()
    {
    }

    public void SendLeaveRoomMess(string roomId)
    {
        ServerMessManager.Ins.LeaveRoom(roomId);
    }

    private void AdaptationUI()
    {
        float Sw = 3000;
        // The phone layout uses a 1080 x 1920 reference resolution and any other platform uses
        // 3000 x 1920, with the other platform's UI root hidden.
        if (RunPaltform == Platform.PHONE)
        {
            GameObject.Find("PCUI").SetActive(false);
            Sw = 1080;
        }
        else
        {
            GameObject.Find("PhoneUI").SetActive(false);
            GameObject.Find("QuitAPP").GetComponent<UICustomTextGradient>().center = 0;
            GameObject.Find("QuitAPP/Image").GetComponent<UICustomTextGradient>().center = 0;
        }
        GameObject.Find("Canvas").transform.GetComponent<CanvasScaler>().referenceResolution = new Vector2(Sw, 1920);
    }

    //保存用户Tocken
    private void SaveLoadToken(string token)
    {
        // Stored under "Ltoken", a key separate from the "Token" written by CheckLoadState.
        PlayerPrefs.SetString("Ltoken", token);
    }

    //读取用户Tocken
    private string GetLoadToken()
    {
        string mtoken = PlayerPrefs.GetString("Ltoken");
        // Logs only whether a token exists, not its value.
        Debug.Log("token:" + (string.IsNullOrEmpty(mtoken) ? "empty" : "set"));
        return mtoken;
    }
}
