/*
 * Holds the scene-wide service locator and session state for the remote signing client. Awake
 * stores the singleton, looks up the manager components by hierarchy path and picks either the
 * phone or the PC canvas set, then hides the other canvas. The class also keeps per-user tables:
 * names, user types, remote-control pairings and one message-drawing component per remote uid. The
 * RemoteUID property selects which drawing component DrawMessSrc returns. On phones,
 * AdjustAutoRotaUI moves the interface into landscape once through the DoAutoRotaUI coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TriLib;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class Global : MonoBehaviour
{
    #region 静态对象
    private static Global mGlobal;
    #endregion
    #region 公共变量
    public static int ShareWidth
    {
        get
        {
            return 720;
        }
    }
    public static int ShareHeight
    {
        get
        {
            // The height keeps the screen's aspect at a fixed width of 720: on a 1080×1920 screen,
            // 1920·720/1080 gives 1280.
            return (int)(Screen.height * ShareWidth / (float)Screen.width);
        }
    }
    /// <summary>
    /// 静态对象
    /// </summary>
    public static Global Ins
    {
        get { return mGlobal; }
    }
    /// <summary>
    /// 是否在进行屏内签署
    /// </summary>
    public bool IsShotsing
    {
        // The comparison runs left to right: it compares whether the user is an Operator with
        // mDrawInScreen, so it is true when both are true or both are false.
        get { return TestHome.app.mUserType == (int)UserType.Operator == Ins.DrawTouSrc.mDrawInScreen; }
    }
    /// <summary>
    /// 画面视角，竖版或横版
    /// </summary> 
    public ViewType RemoteViewType = ViewType.Vertical;
    /// <summary>
    /// 对方视频尺寸
    /// </summary>
    public Dictionary<uint, Vector2> RemoteVideoSizeDic = new Dictionary<uint, Vector2>();

    /// <summary>
    /// 根据对方AR端上传的用户类型实时增删控制按钮
    /// </summary>
    public bool IsContolSign;
    /// <summary>
    /// 根据服务器传送的用户类型实时增删监看按钮
    /// </summary>
    public bool IsRemoteSign;
    /// <summary>
    /// true自动切换AR，false手动切换AR
    /// </summary>
    public bool IsSwitchARMode;
    /// <summary>
    /// 正在播放AR动画
    /// </summary>
    [HideInInspector]
    public bool mPlayingAR;

    /// <summary>
    /// 开关声音
    /// </summary>
    [HideInInspector]
    public bool mVoiceIsPlay = true;

    /// <summary>
    /// 会议模式
    /// </summary>
    [HideInInspector]
    public bool mMpMeeting;

    /// <summary>
    /// 自己Id
    /// </summary>
    [HideInInspector]
    public uint mUserId;
    /// <summary>
    /// 字典储存所有用户ID 留作大会议时的点击用户头像操作时使用
    /// </summary>
    public Dictionary<uint,string> mUserNameDic = new Dictionary<uint, string>();
    /// <summary>
    /// 字典储存所有用户类型 留作大会议时的点击用户头像操作时使用
    /// </summary>
    public Dictionary<uint, int> mAllUserDic = new Dictionary<uint, int>();
    /// <summary>
    /// 根据uid记录远程操作某人
    /// </summary>
    public Dictionary<uint, uint> mRemoteMatchDic = new Dictionary<uint, uint>();

    /// <summary>
    /// 截图对象
    /// </summary>
    [HideInInspector]
    public Camera mShotsCam;

    /// <summary>
    /// Maps each remote uid to its own message-drawing component. The first entry is the scene
    /// instance found in Awake, and later entries are clones of it.
    /// </summary>
    private Dictionary<uint, CDrawLineForMessage> mDrawMessSrcDic = new Dictionary<uint, CDrawLineForMessage>();
    /// <summary>
    /// 存储按钮对应关系
    /// </summary>
    public Dictionary<GameObject, BtnInfo> mBtnDic = new Dictionary<GameObject, BtnInfo>();
    /// <summary>
    /// 存储回放日志
    /// </summary>
    public List<string> VideoLogList = new List<string>();

    /// <summary>
    /// Inserts or overwrites, so a repeated uid keeps only the latest name.
    /// </summary>
    public void AddUserName(uint uid, string name)
    {
        if (!mUserNameDic.ContainsKey(uid))
        {
            mUserNameDic.Add(uid, name);
        }
        else
        {
            mUserNameDic[uid] = name;
        }
    }
    /// <summary>
    /// 添加用户类型到字典中 以便作比对
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="type"></param>
    public void AddUserDic(uint uid,int type)
    {
        // A known uid only has its type updated. The extra setup in the else branch runs just once
        // per uid.
        if (mAllUserDic.ContainsKey(uid))
        {
            mAllUserDic[uid] = type;
            MyLog.ClearLog("修改用户类型");
        }
        else
        {
            // A drawing component is registered for every new uid, whatever its type.
            AddDrawMessSrc(uid);
            mAllUserDic.Add(uid, type);
            if (mUserType == (int)UserType.Operator && type == (int)UserType.Normal)
            {
                MyLog.Log("添加用户视窗");
                UserViewMan.AddUserInfo(uid);
            }
            MyLog.ClearLog("添加用户类型");
        }
        // Runs on every call, not only for new users, so a Normal user reported again can still
        // claim the main view when it is free.
        if (mUserType == (int)UserType.Operator && type == (int)UserType.Normal)
        {
            if (UserViewMan.mMainUserInfo == null) TestHome.app.AddRemoteView(uid);
            // A main-view Uid of 0 marks an unused slot. The first Normal user to arrive is bound
            // to the video surface, shown, and has its audio unmuted.
            if (UserViewMan.mMainUserInfo.Uid == 0)
            {
                UserViewMan.mMainUserInfo.Uid = uid;
                UserViewMan.mMainUserInfo.VideoSf.SetForUser(uid);
                UserViewMan.mMainUserInfo.ViewObj.SetActive(true);
                TestHome.app.mRtcEngine.MuteRemoteAudioStream(UserViewMan.mMainUserInfo.Uid, false);
            }
        }
    }

    /// <summary>
    /// Upsert keyed by the first id: a later pairing for the same id replaces the earlier one.
    /// </summary>
    public void AddRemoteMatch(uint id1, uint id2)
    {
        if (!mRemoteMatchDic.ContainsKey(id1))
        {
            mRemoteMatchDic.Add(id1, id2);
        }
        else
        {
            mRemoteMatchDic[id1] = id2;
        }
    }

    /// <summary>
    /// Removing an id that is absent does nothing.
    /// </summary>
    public void DeleteRemoteMatch(uint id)
    {
        if (mRemoteMatchDic.ContainsKey(id))
        {
            mRemoteMatchDic.Remove(id);
        }
    }
    /// <summary>
    /// 分享相机挂载脚本对象
    /// </summary>
    public ShareScreManager RemoArConSrc
    {
        get { return mRemoArConSrc; }
    }
    /// <summary>
    /// 远程控制对象挂载脚本
    /// </summary>
    public RemoteControlManager RemoteSrc
    {
        get { return mRemoteSrc; }
    }
    /// <summary>
    /// 绘画按钮对象
    /// </summary>
    public DrawToolsManager DrawToolUI
    {
        get { return mDrawToolUI; }
    }
    /// <summary>
    /// 远程工具管理器
    /// </summary>
    public RemoteToolsManager RemoteTMSrc
    {
        get { return mRemoteTMSrc; }
    }
    /// <summary>
    /// 触屏绘画脚本
    /// </summary>
    public CDrawLineForTouch DrawTouSrc
    {
        get { return mDrawTouSrc; }
    }
    /// <summary>
    /// 使用RemoteUID需要先在DrawMessSrc创建一个同样uid的字典值
    /// </summary>
    public uint RemoteUID
    {
        get { return mRemoteUID; }
        set
        {
            mRemoteUID = value;
            // Making sure an entry exists means DrawMessSrc returns a component dedicated to this
            // uid, not the shared template.
            if(!mDrawMessSrcDic.ContainsKey(mRemoteUID))AddDrawMessSrc(mRemoteUID);
        }
    }

    /// <summary>
    /// Duplicate uids are ignored. The first uid ever registered takes the scene component itself,
    /// and later uids get a clone placed under the same parent. Instantiate copies the template
    /// object as it is at that moment, including any state it has already drawn.
    /// </summary>
    void AddDrawMessSrc(uint uid)
    {
        if (mDrawMessSrcDic.ContainsKey(uid)) return;
        if(mDrawMessSrcDic.Count == 0)
        {
            mDrawMessSrcDic.Add(uid, mDrawMessSrc);
        }
        else
        {
            GameObject go = Instantiate(mDrawMessSrc.gameObject);
            go.transform.SetParent(mDrawMessSrc.transform.parent);
            mDrawMessSrcDic.Add(uid, go.GetComponent<CDrawLineForMessage>());
        }
    }

    public void DeleteDrawMessSrc(uint uid)
    {
    }
    /// <summary>
    /// 使用 DrawMessSrc.ReadData 需要赋值 RemoteUID
    /// </summary>
    public CDrawLineForMessage DrawMessSrc
    {
        // Falls back to the template component when RemoteUID has no entry.
        get 
        {
            if (mDrawMessSrcDic.ContainsKey(RemoteUID))
                return mDrawMessSrcDic[RemoteUID];
            else
                return mDrawMessSrc;
        }
    }
    /// <summary>
    /// 模型加载脚本
    /// </summary>
    public MyAssetDownloader ModelLoader
    {
        get { return mModelLoader; }
    }
    /// <summary>
    /// 文件传输管理器，传输模型和图片
    /// </summary>
    public FileTransManager FileTranMSrc
    {
        get { return mFileTranMSrc; }
    }
    /// <summary>
    /// 截图管理器
    /// </summary>
    public ScreenshotsManager ShortMSrc
    {
        get { return mShortMSrc; }
    }
    /// <summary>
    /// RemoteUI管理器
    /// </summary>
    public RemoteUIManager RemoteUIMan
    {
        get { return mRemoteUIMan; }
    }
    /// <summary>
    /// 视窗管理器
    /// </summary>
    public UserViewManager UserViewMan
    {
        get { return mUserViewMan; }
    }

    public ControlObjViewByUISize ConViewSize
    {
        get { return mConViewSize; }
    }
    /// <summary>
    /// 用户图片文件管理器
    /// </summary>
    public UeerTexFileManager UserTexFileMan
    {
        get { return mUserTexFileMan; }
    }
    /// <summary>
    /// 引擎管理器
    /// </summary>
    public TestHome AgoraMan
    {
        get { return mAgoraMan; }
    }
    /// <summary>
    /// 上传界面
    /// </summary>
    public UploadUIManager UpLoadUIMan
    {
        get { return mUpLoadUIMan; }
    }
    /// <summary>
    /// 聊天界面管理器，用做开关页面和红点的提示
    /// </summary>
    public ChatUIManager ChatUIMan
    {
        get { return mChatUIMan; }
    }
    /// <summary>
    /// 是否停止切换AR端相机视角，2秒后自动恢复
    /// </summary>
    public bool IsStopSwitchAR
    {
        get { return mIsStopSwitchAR; }
        // Each set schedules a reset to false after 2 s, and these timers add up. Setting true at
        // 0 s and again at 1.5 s still clears the flag at 2 s.
        set 
        { 
            mIsStopSwitchAR = value;
            Invoke("ResetIsStopSwitchAR", 2f);
        }
    }

    void ResetIsStopSwitchAR()
    {
        mIsStopSwitchAR = false;
    }

    /// <summary>
    /// 判断是否开始录制视频
    /// </summary>
    [HideInInspector]
    public bool IsStartRecording;
    /// <summary>
    /// 用户类型，是屏内签署端还是ar端
    /// </summary>
    public int mUserType
    {
        // Reads the user type from TestHome.app, so it depends on that singleton existing.
        get { return TestHome.app.mUserType; }
    }

    public TRDataManager TRDataMan
    {
        get { return mTRDataMan; }
    }

    private ShareScreManager mRemoArConSrc;//挂载分享相机脚本对象
    private RemoteControlManager mRemoteSrc;//挂载到RemoteControlManager对象上的脚本
    private DrawToolsManager mDrawToolUI;//挂载到DrawToolButton对象上的脚本
    private RemoteToolsManager mRemoteTMSrc;//工具管理器
    private CDrawLineForTouch mDrawTouSrc;//触屏绘画脚本
    private uint mRemoteUID;//对方uid
    private CDrawLineForMessage mDrawMessSrc;//消息绘画脚本
    private MyAssetDownloader mModelLoader;//模型加载脚本
    private FileTransManager mFileTranMSrc;//文件传输管理器，传输模型和图片
    private ScreenshotsManager mShortMSrc;//截图管理器
    private RemoteUIManager mRemoteUIMan;//RemoteUI管理器
    private UserViewManager mUserViewMan;//视窗管理器
    private ControlObjViewByUISize mConViewSize;//主视窗尺寸控制
    private UeerTexFileManager mUserTexFileMan;//用户图片文件管理器
    public TestHome mAgoraMan;//引擎管理器
    private UploadUIManager mUpLoadUIMan;//上传视频管理器
    private ChatUIManager mChatUIMan;
    private TRDataManager mTRDataMan;
    private bool mIsStopSwitchAR;//是否停止切换AR端相机视角
    private bool isHorizontal;

    /// <summary>
    /// The singleton and every cached manager are assigned here, so other scripts must not read Ins
    /// or these properties before this Awake has run.
    /// </summary>
    private void Awake()
    {
        mGlobal = this;
        mRemoArConSrc = AdjustGetObjSrc<ShareScreManager>("RemoteControlManager");
        mRemoteSrc = AdjustGetObjSrc<RemoteControlManager>("RemoteControlManager");
        mDrawTouSrc = AdjustGetObjSrc<CDrawLineForTouch>("DrawLineManager");
        mDrawMessSrc = AdjustGetObjSrc<CDrawLineForMessage>("DrawLineManager/RemoteUser");
        mModelLoader = AdjustGetObjSrc<MyAssetDownloader>("ModelDownloader");
        mFileTranMSrc = AdjustGetObjSrc<FileTransManager>("FileTransManager/FileTransManager");
        mShortMSrc = AdjustGetObjSrc<ScreenshotsManager>("Screenshots/Screenshots");
        mAgoraMan = AdjustGetObjSrc<TestHome>("GameController");
        mUserTexFileMan = AdjustGetObjSrc<UeerTexFileManager>("Canvas/UserTexFileManager");
        mTRDataMan = AdjustGetObjSrc<TRDataManager>("TRDataManager");

        // GameObject.Find only returns active objects, so both canvases are still active while
        // their components are looked up. The canvas that is not used is switched off afterwards.
        InitRemoteUI();
        Debug.Log("Global初始化完成");
    }

    void InitRemoteUI()
    {
        // The connection-view size controller and the upload UI are looked up only on PC, so on
        // phones those properties return null.
        if(UserLoad.Ins.RunPaltform == Platform.PHONE)
        {
            mRemoteUIMan = AdjustGetObjSrc<RemoteUIManager>("DrawSignTools/Canvas");
            mUserViewMan = AdjustGetObjSrc<UserViewManager>("DrawSignTools/Canvas/M-pMeeting");
            mChatUIMan = AdjustGetObjSrc<ChatUIManager>("DrawSignTools/Canvas/ChatRoot");
            GameObject.Find("DrawSignTools/CanvasForPC").SetActive(false);
        }
        else
        {
            mConViewSize = AdjustGetObjSrc<ControlObjViewByUISize>("DrawSignTools/CanvasForPC/Black/Mask/MainView");
            mRemoteUIMan = AdjustGetObjSrc<RemoteUIManagerPC>("DrawSignTools/CanvasForPC");
            mUserViewMan = AdjustGetObjSrc<UserViewManager>("DrawSignTools/CanvasForPC/M-pMeeting");
            mUpLoadUIMan = AdjustGetObjSrc<UploadUIManager>("DrawSignTools/CanvasForPC/UpLoadUI");
            mChatUIMan = AdjustGetObjSrc<ChatUIManager>("DrawSignTools/CanvasForPC/Chat/ChatRoot");
            // After this line GameObject.Find can no longer reach the phone canvas. DoAutoRotaUI
            // reaches the PC canvas through transform.Find, which also finds inactive children.
            GameObject.Find("DrawSignTools/Canvas").SetActive(false);
        }
    }

    private void Start() 
    {
        Debug.Log("用户ID:" + mUserId);
    }

    /// <summary>
    /// 自动查找目标对象下的组件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="_name">根据节点树的目录查找名字</param>
    /// <returns></returns>
    public T AdjustGetObjSrc<T>(string _name) where T : MonoBehaviour
    {
        // Runs Find up to three times. If the object exists but lacks the component, both the
        // component error and the object error are logged and null is returned.
        if(null != GameObject.Find(_name))
        {
            if(null != GameObject.Find(_name).GetComponent<T>())
            {
                return GameObject.Find(_name).GetComponent<T>();
            }
            else
            {
                Debug.LogError("未找到" + _name + "的对应组件");
            }   
        }
        Debug.LogError("未找到对象" + _name);
        return null;
    }
    /// <summary>
    /// 将平面对象变换为镜头范围的平面对象
    /// </summary>
    /// <param name="_go"></param>
    /// <param name="_z"></param>
    public void SetPlaneTranToFullScreen(GameObject _go, float _z)
    {
        // Parents the plane to the camera and tilts it -90° about X so the plane faces the lens.
        _go.transform.parent = CamView.Cam.transform;
        _go.transform.localEulerAngles = new Vector3(-90, 0, 0);
        // Three screen corners projected to depth _z give the visible width (pos1 to pos2) and
        // height (pos1 to pos3) in world units at that distance.
        Vector3 pos1 = CamView.Cam.ScreenToWorldPoint(new Vector3(0, 0, _z));
        Vector3 pos2 = CamView.Cam.ScreenToWorldPoint(new Vector3(Screen.width, 0, _z));
        Vector3 pos3 = CamView.Cam.ScreenToWorldPoint(new Vector3(0, Screen.height, _z));
        // Dividing by the 10-unit size of Unity's built-in plane mesh turns the size into a scale:
        // an 8×4.5 view becomes a scale of 0.8 by 0.45.
        float xDis = Mathf.Abs(Vector3.Distance(pos2, pos1)) / 10; //因为是plane对象 size是10
        float zDix = Mathf.Abs(Vector3.Distance(pos3, pos1)) / 10;

        // Negative X and Z scales mirror the plane on both axes. Y stays 1 because the plane is
        // flat.
        _go.transform.localScale = new Vector3(-xDis, 1, -zDix);
        _go.transform.localPosition = new Vector3(_go.transform.localPosition.x,
            _go.transform.localPosition.y, _z);
    }

    /// <summary>
    /// The delay is in seconds, and the reset itself runs through DoResetUVideo.
    /// </summary>
    public void ResetUserVideo(float daly)
    {
        Invoke("DoResetUVideo", daly);
    }

    void DoResetUVideo()
    {
        // Does nothing if the engine manager is gone by the time the delayed call fires.
        if (TestHome.app != null) TestHome.app.ResetUserVideo();
    }

    /// <summary>
    /// 调整UI自动的旋转
    /// </summary>
    public void AdjustAutoRotaUI(bool rota)
    {
        // Only the recorded view type changes on every platform. On PC the main-view controller
        // handles the layout itself.
        RemoteViewType = rota ? ViewType.Horizontal : ViewType.Vertical;

        if (UserLoad.Ins.RunPaltform == Platform.PC)
        {
            mConViewSize.ViewCurType = rota ? ViewType.Horizontal : ViewType.Vertical;
        }
        else
        {

            // Passing true includes inactive children, so hidden elements tagged AutoRotaUI are
            // rotated as well and stay consistent when they are shown later.
            RectTransform[] rectTs = RemoteUIMan.transform.GetComponentsInChildren<RectTransform>(true);
            foreach (RectTransform item in rectTs)
            {
                if (item.tag == "AutoRotaUI")
                {
                    item.transform.localEulerAngles = new Vector3(0, 0, rota ? 90 : 0);
                }
            }

            if (rota)
            {
                // isHorizontal is never cleared, so the landscape coroutine runs at most once.
                // Later calls with false only unrotate the tagged elements.
                if (isHorizontal) return;
                isHorizontal = true;
                StartCoroutine(DoAutoRotaUI());
            }
        }
    }

    /// <summary>
    /// 调整横版UI规则
    /// </summary>
    void AdjustCanVasForHor(CanvasScaler canSca ,float match = 0.5f)
    {
        // Keeps a reference width of 1080 with the current screen aspect: a 1080×2340 screen gives
        // a reference of 1080×2340. The match value weights width against height, and 0.5 is an
        // even blend.
        float v = Screen.height / (float)Screen.width;
        canSca.referenceResolution = new Vector2(1080, 1080 * v);
        canSca.matchWidthOrHeight = match;
    }

    IEnumerator DoAutoRotaUI()
    {
        // Panels are hidden and canvas scalers are set before the orientation changes, so these
        // reference sizes are computed from the portrait aspect.
        UserTexFileMan.gameObject.SetActive(false);
        RemoteUIMan.EpFileMan.gameObject.SetActive(false);
        RemoteUIMan.transform.Find("Mask").gameObject.SetActive(false);
        AdjustCanVasForHor(RemoteUIMan.GetComponent<CanvasScaler>());
        AdjustCanVasForHor(RemoArConSrc.mVideo.transform.parent.GetComponent<CanvasScaler>());//超清
        AdjustCanVasForHor(FileTranMSrc.transform.parent.GetComponent<CanvasScaler>());
        AdjustCanVasForHor(ShortMSrc.transform.parent.GetComponent<CanvasScaler>());
        AdjustCanVasForHor(RemoteUIMan.mFileView.transform.parent.parent.GetComponent<CanvasScaler>(), 0.3f);//文件浏览器
        AdjustCanVasForHor(TRDataMan.GetComponent<CanvasScaler>());//数据

        RemoteUIMan.SwitchToHorizontal();
        RectTransform uiGroup = RemoteUIMan.transform.Find("UIGroup").GetComponent<RectTransform>();
        uiGroup.anchorMin = new Vector2(0.5f , 0.5f);
        uiGroup.anchorMax = new Vector2(0.5f , 0.5f);

        // The orientation change is not applied at once. The coroutine waits a frame and then
        // until the width exceeds the height before it measures the screen.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        yield return null;
        yield return new WaitUntil(() => { return Screen.width > Screen.height; });

        // s converts pixels into 1080-based canvas units. On a 2340×1080 landscape screen s is 1,
        // so the group sits at -2340/2 + 86 = -1084, close to the left edge after its -90° turn.
        float s = Mathf.Min(Screen.width, Screen.height) / 1080f;
        RemoArConSrc.mVideo.transform.Translate(200, 250, 0, Space.World);
        ChatUIMan.transform.Translate(0, Screen.height, 0);
        ShortMSrc.transform.Translate(0, -150, 0);
        uiGroup.eulerAngles = new Vector3(0, 0, -90);
        uiGroup.localPosition 
            = new Vector3(-Mathf.Max(Screen.width, Screen.height) / 2f / s + 86f, 0, 0);

        // Each GroupSize is given the phone file view's size as its starting size and the PC
        // canvas's file item as its template, then cleared. This lets the file list be rebuilt in
        // the landscape layout.
        RectTransform rt = RemoteUIMan.mFileView.GetComponent<RectTransform>();
        GroupSize[] gss = rt.GetComponentsInChildren<GroupSize>();
        foreach (GroupSize item in gss)
        {
            item.mGroupStartSize = rt.rect.size;
            item.mItem = RemoteUIMan.transform.parent.
                        Find("CanvasForPC").GetComponent<RemoteUIManagerPC>().mFileView.transform.Find("FileView/FileRoot/Item").gameObject;
            item.DeleteAllChild();
        }
        RemoteUIMan.mFileView.mFileMan.InitUI();
        RemoteUIMan.mFileView.SetFileViewActive(false, 0);
        TRDataMan.AdjustForHorizontal();
        // The camera view is restarted last, after every canvas and panel has taken its landscape
        // size.
        FindObjectOfType<CamView>().OnStart();
    }
    /// <summary>
    /// 一键撤销对方某个步骤
    /// </summary>
    public void RevokeRemoteAll(int num)
    {
        // Covers every registered remote user, including the template entry when it has been
        // registered.
        foreach (KeyValuePair<uint, CDrawLineForMessage> item in mDrawMessSrcDic)
        {
            item.Value.Revoke(num);
        }
    }
    /// <summary>
    /// 一键控制所有远端用户签署物可视性
    /// </summary>
    public void SetAllUserSignVisible(bool _visible)
    {
        // Applies to each per-user drawing component in the dictionary.
        foreach (KeyValuePair<uint, CDrawLineForMessage> item in mDrawMessSrcDic)
        {
            item.Value.SetSignVisible(_visible);
        }
    }
    #endregion
}
