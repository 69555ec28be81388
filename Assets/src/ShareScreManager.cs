/*
 * Switches a call between a normal camera view and an AR camera view, sets up the video window for
 * the local user type, and tells the peer about mode changes. Start picks the video UI by
 * TestHome.app.mUserType, moves camera-attached objects under the main camera, and builds the
 * local video plane. SwitchAR checks shared flags on Global.Ins, waits for CheckAvailability, and
 * then asks for confirmation or calls DoSwitchAR. DoSwitchAR flips Global.Ins.mPlayingAR, swaps
 * cameras, and sends the new state through SendSwitchAR. One second later SwitchLocalVideo allows
 * switching again.
 */
using agora_gaming_rtc;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;

public class ShareScreManager : MonoBehaviour
{
    public GameObject mCam;
    public GameObject mARCam;
    /// <summary>
    /// 本地摄像机旁的视屏显示
    /// </summary>
    public GameObject mVideo;
    /// <summary>
    /// N频页面UI
    /// </summary>
    public GameObject mPlane;
    public GameObject mCamSubobject;

    [SerializeField] private ARSession m_Session;

    /// <summary>
    /// SwitchAR indexes this array with its type argument, and ShowSwitchARTipsDaly and
    /// ShowSwitchTipsDaly show entries 0 and 4 as follow-up tips; every entry goes through
    /// GetLangText before display.
    /// </summary>
    string[] mSwitchTips = { "已切换至空间标注模式", "切换为激光笔模式将丢失当前的所有3D标注，是否切换？", "对方请求切换为空间标注模式，是否同意切换？", "对方请求切换为激光笔模式，当前所有3D标注将丢失，是否同意切换？", "已切换至激光笔模式" };

    /// <summary>
    /// This is the plane built by CeartPlane. It is hidden while AR is on and shown again by
    /// SwitchLocalVideo when AR is off.
    /// </summary>
    GameObject mLocalVideo;
    /// <summary>
    /// OnUserMuteVideo sets this. The toggle listener for user type 0 reads it to decide whether to
    /// update the window when unmuting.
    /// </summary>
    bool mUserVideoPlay = false;

    /// <summary>
    /// This holds the mode DoSwitchAR last applied. RemoveCamSub and SwitchLocalVideo read it.
    /// </summary>
    private bool mEnableAR;
    private bool mFlashTorch;

    /// <summary>
    /// DoSwitchAR clears this and SwitchLocalVideo sets it again one second later, so any
    /// DoSwitchAR call in that window returns without doing anything.
    /// </summary>
    private bool mCanSwitchAR = true;

    /// <summary>
    /// This is a one-shot callback: DoSwitchArCallBack runs it and then clears it when a switch is
    /// refused or AR is unavailable.
    /// </summary>
    public System.Action SwitchArCallBack;
    public List<GameObject> mCamSubList = new List<GameObject>();

    void Awake()
    {
        
    }

    // Use this for initialization
    void Start()
    {

        // User type 0 shows the mPlane window and listens for remote mute events. Other types use
        // mVideo, which is hidden again on the standalone platform.
        if(TestHome.app != null && TestHome.app.mUserType==0)//0主机注视点参照本地视屏窗口位置，1模块注视点与画布中视窗口位置一致
        {
            
            this.mARCam.SetActive(false);
            mCam.SetActive(true);
            mVideo.SetActive(false);
            mPlane.SetActive(true);

            // InitVideoEvent fires its toggle with true, so the window starts in the muted state.
            InitVideoEvent(mPlane);

            TestHome.app.mRtcEngine.OnUserMuteVideo = OnUserMuteVideo;
        }
        else
        {
            mARCam.SetActive(false);
            mCam.SetActive(true);
            mPlane.SetActive(false);
            mVideo.SetActive(true);

            
            if (UserLoad.Ins.RunPaltform == Platform.STANDALONE)
            {
                mVideo.SetActive(false);
            }

            InitVideoEvent(mVideo);
        }

        // InitCamSubObj clears mCamSubList, so it has to run before CeartPlane appends the video
        // plane. In the reverse order the plane would be dropped from the list.
        InitCamSubObj();

        CeartPlane();

        if (TestHome.app!=null && TestHome.app.mUserType == 0)
        {
            // RemoveCamSub puts every listed object, the new video plane included, back under the
            // main camera before the plane is shown.
            RemoveCamSub();
            mLocalVideo.SetActive(true);
        }
    }
    /// <summary>
    /// 创建视频载体
    /// </summary>
    private void CeartPlane()
    {
        //创建视屏画布
        GameObject localVideoHandler = GameObject.CreatePrimitive(PrimitiveType.Plane);
        Global.Ins.SetPlaneTranToFullScreen(localVideoHandler, 100);//默认平面铺满屏幕
        CameraController cameraController = localVideoHandler.AddComponent<CameraController>();
        cameraController.mPlane = localVideoHandler.GetComponent<MeshRenderer>();
        cameraController.mPlane.material = Resources.Load<Material>("Material/VideoPlane");

        //修正镜像
        Vector3 scale = localVideoHandler.transform.localScale;
        localVideoHandler.transform.localRotation = Quaternion.Euler(0, -90, 90);
        // The x scale takes the negated z scale, so a scale of (2, 1, 1.5) becomes (-1.5, 1,
        // -1.5).
        localVideoHandler.transform.localScale = new Vector3(-scale.z, scale.y, -scale.z);

        mCamSubList.Add(localVideoHandler); //将视频载体添加至列表
        localVideoHandler.name = "LocalVideo";

        mLocalVideo = localVideoHandler;
        mLocalVideo.SetActive(false);
    }
    /// <summary>
    /// 初始化摄像机附属对象
    /// </summary>
    private void InitCamSubObj()
    {
        mCamSubList.Clear();
        // mCamSubobject is moved onto the main camera's pose first. SetParent then keeps each
        // child's world pose, so each child keeps the same offset from the camera.
        mCamSubobject.transform.position = Camera.main.transform.position;
        mCamSubobject.transform.rotation = Camera.main.transform.rotation;
        // The loop counts down because each reparented child leaves mCamSubobject and childCount
        // shrinks. Counting up would skip children.
        for (int j = mCamSubobject.transform.childCount - 1; j >= 0; j--)
        {
            GameObject temp = mCamSubobject.transform.GetChild(j).gameObject;
            mCamSubList.Add(temp);
            temp.transform.SetParent(Camera.main.transform);
        }
    }
    /// <summary>
    /// 切换至AR模式
    /// </summary>
    /// <param name="_isAR">是否切换为AR模式</param>
    /// <param name="_callBack">AR切换成功后执行的回调（有些会抓取截图，不能直接呼出AR情景，需要在回调里进行）</param>
    public void SwitchAR(bool _isAR,int type, Action _callBack = null)
    {
        MyLog.Log("即将切换标注模式");
        
        if (Global.Ins.IsStopSwitchAR)//强制禁止标注模式切换
        {
            Global.Ins.FileTranMSrc.ShowTips("对方正在发起静态标注，请稍后尝试标注模式切换");
            return;
        }

        // Asking for the mode that is already active does nothing.
        if (Global.Ins.mPlayingAR == _isAR)
        {
            MyLog.Log("无需切换");
            return;
        }

        // User type 1 only sends a request and shows a waiting tip. The peer does the actual
        // switch and reports back.
        if (TestHome.app.mUserType == 1)
        {
            SendSwitchAR(_isAR);
            return;
        }

        Debug.Log("AR模式：" + _isAR+"标注状态："+Global.Ins.IsContolSign+";"+Global.Ins.IsRemoteSign);

        if (!_isAR)
        {
            // Leaving AR is blocked while either the local or the remote sign flag is set.
            if((Global.Ins.IsContolSign || Global.Ins.IsRemoteSign) )
            {
                Global.Ins.FileTranMSrc.ShowTips("正在进行空间标注，无法切换激光笔模式");
                return;
            }
        }

        // CheckAvailability runs this callback at once when leaving AR. When entering AR, it runs
        // only after a successful support check.
        StartCoroutine(CheckAvailability(_isAR, () => {
            string mSwitchTip = UserLoad.mLanguage.GetLangText(mSwitchTips[type]);
            //已切换至AR模式；已经切换至激光笔模式
            if (type == 0)//AR模式直接切
            {
                DoSwitchAR(_callBack);
                Global.Ins.FileTranMSrc.ShowTips(mSwitchTip);
            }
            else//激光笔一定要询问
            {
                Global.Ins.FileTranMSrc.ShowTips(mSwitchTip, UserLoad.mLanguage.GetLangText("确定"), () => {
                    //拒绝切换
                    if (Global.Ins.DrawTouSrc.mDrawInScreen)
                    {
                        Global.Ins.ShortMSrc.mShotsView.gameObject.SetActive(false);
                        TestHome.app.SwtichLocalVideo(false);
                    }
                    // On refusal, the pending switch flag is cleared and the one-shot callback
                    // fires.
                    Global.Ins.IsSwitchARMode = false;
                    DoSwitchArCallBack();
                }, () => {
                    //同意切换
                    DoSwitchAR(_callBack);
                    
                    // An even type, for example 2, shows tip 0 afterwards, and an odd type (1 or
                    // 3) shows tip 4. Invoke looks up the method by name string, so renaming those
                    // methods breaks this call.
                    if (type % 2 == 0)
                    {
                        Invoke("ShowSwitchARTipsDaly", 0.1f);
                        
                    }
                    else
                    {
                        Invoke("ShowSwitchTipsDaly", 0.1f);
                    }

                });
            }
        }));

        
    }
    /// <summary>
    /// 重复提示
    /// </summary>
    void ShowSwitchTipsDaly()
    {
        Global.Ins.FileTranMSrc.ShowTips(UserLoad.mLanguage.GetLangText(mSwitchTips[4]));
    }
    void ShowSwitchARTipsDaly()
    {
        Global.Ins.FileTranMSrc.ShowTips(UserLoad.mLanguage.GetLangText(mSwitchTips[0]));
    }
    /// <summary>
    /// 执行模式切换
    /// </summary>
    public void DoSwitchAR(Action _callBack = null)
    {
        if(!mCanSwitchAR)
        {
            return;
        }

        Global.Ins.IsSwitchARMode = true;
        mCanSwitchAR = false;
        // Local drawings and all remote marks are revoked before the camera changes.
        Global.Ins.DrawTouSrc.Revoke();

        Global.Ins.RevokeRemoteAll(0);

        //总是截屏
        StartCoroutine(Global.Ins.ShortMSrc.SwitchShotsViewForArMode());


        // The mode is flipped from the global flag rather than taken from a parameter. SwitchAR
        // has already checked that the flag differs from the requested mode.
        mEnableAR = !Global.Ins.mPlayingAR;
        Global.Ins.mPlayingAR = mEnableAR;
        Global.Ins.RemoteUIMan.SwitchARModeBtn(mEnableAR);

        if (mLocalVideo == null)
        {
            CeartPlane();
        }

        if (mEnableAR)
        {
            mLocalVideo.SetActive(false);
        }
        mARCam.SetActive(mEnableAR);
        mCam.SetActive(!mEnableAR);
        // CamView.SetTargetTexForCam is told the new mode right after the camera swap.
        CamView.SetTargetTexForCam(mEnableAR);

        RemoveCamSub();
        // This is delayed by one second, and mCanSwitchAR stays false until it runs.
        Invoke("SwitchLocalVideo", 1f);

        
        
        // The resulting mode is sent so the peer's view matches, including when the switch answers
        // a peer request.
        SendSwitchAR(mEnableAR);

        if (_callBack != null)
        {
            _callBack();
        }
    }
    /// <summary>
    /// 发生模式切换消息
    /// </summary>
    private void SendSwitchAR(bool _isAR)
    {
        MyLog.Log("发送模式切换信息");
        int mode = _isAR ? 1 : 2;
        // The message is "T=" followed by the integer value of AR_STATE, then ";D=" with 1 or 2.
        string str = "T=" + (int)SendCmdState.AR_STATE + ";D=" + mode;//1AR，2激光
        TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID,str);

        if (TestHome.app.mUserType == 1)
        {
            MyLog.Log("模式切换请求已发出，请等待对方响应");
            Global.Ins.FileTranMSrc.ShowTips(UserLoad.mLanguage.GetLangText("模式切换请求已发出，请等待对方响应"));
        }
    }
    /// <summary>
    /// 将摄像机的附属UI设置回摄像机
    /// </summary>
    private void RemoveCamSub()
    {
        // Both world and local values are read before SetParent, which keeps the world pose and
        // changes the local values. In AR mode the old world values are written as local values,
        // and otherwise the old local values are written as world values.
        foreach (var temp in mCamSubList)
        {
            Vector3 pos = temp.transform.position;
            Vector3 pLocal = temp.transform.localPosition;
            Vector3 rot = temp.transform.eulerAngles;
            Vector3 rLocal = temp.transform.localEulerAngles;

            temp.transform.SetParent(Camera.main.transform);

            if (mEnableAR)
            {
                temp.transform.localPosition = pos;
                temp.transform.localEulerAngles = rot;
            }
            else
            {
                temp.transform.position = pLocal;
                temp.transform.eulerAngles = rLocal;
            }

        }
    }
    /// <summary>
    /// 切换本地视屏窗口
    /// </summary>
    void SwitchLocalVideo()
    {
        // This re-enables DoSwitchAR and clears the marks again once the mode change has settled.
        mCanSwitchAR = true;
        Global.Ins.DrawTouSrc.Revoke();
        Global.Ins.RevokeRemoteAll(0);


        if (mEnableAR)
        {
            mLocalVideo.SetActive(false);
        }
        else
        {
            mLocalVideo.SetActive(true);
        }
    }
    void ResetCanSwitchAR()
    {
        mCanSwitchAR = true;
    }

    void InitVideoEvent(GameObject _ui)
    {
        // _ui must have a Toggle among its children, a RawImage on itself, and a direct child
        // named "Image".
        Toggle tog = _ui.GetComponentInChildren<Toggle>();
        tog.onValueChanged.AddListener((bool _ison) => {
            Debug.Log("isOn:" + _ison);
            if (TestHome.app.mUserType == 0)
            {
                // User type 0 controls reception of all remote streams. The window changes when
                // muting, or when unmuting while remote video is playing.
                TestHome.app.mRtcEngine.MuteAllRemoteVideoStreams(_ison);//设置不接收视频
                if (mUserVideoPlay | _ison)
                {
                    _ui.GetComponent<RawImage>().enabled = !_ison;
                    _ui.transform.Find("Image").gameObject.SetActive(_ison);

                }
            }
            else
            {
                _ui.GetComponent<RawImage>().enabled = !_ison;
                _ui.transform.Find("Image").gameObject.SetActive(_ison);
                // Other user types stop or restart sending their own camera video.
                TestHome.app.mRtcEngine.MuteLocalVideoStream(_ison);
                TestHome.app.mRtcEngine.EnableLocalVideo(!_ison);
            }

        });

        // Firing the listener once here applies the muted state whatever isOn the toggle was
        // created with.
        tog.onValueChanged.Invoke(true);
    }
    void OnUserMuteVideo(uint uid, bool stop)
    {
        mUserVideoPlay = !stop;

        // When video stops, the window always shows the placeholder. When it resumes, the RawImage
        // returns only if the toggle is off, meaning reception has not been muted locally.
        if (stop || (!stop && !mPlane.GetComponentInChildren<Toggle>().isOn))
        {
            mPlane.GetComponent<RawImage>().enabled = !stop;
            mPlane.transform.Find("Image").gameObject.SetActive(stop);
        }

        // The placeholder icon is gray while the remote video is stopped.
        mPlane.transform.Find("Image").GetComponent<Image>().color = stop ? Color.gray : Color.white;

    }

    public void SwitchFlashlight()
    {
        mFlashTorch = !mFlashTorch;

    }
    static void creatDS()
    {

    }

    void Update()
    {

    }
    /// <summary>
    /// 检查是否能进行AR模式(是否支持AR  、是否安装AR组件，并在需要时进行安装)
    /// </summary>
    IEnumerator CheckAvailability(bool isAR, Action act)
    {
        if (!isAR)
        {
            act();
            yield break;
        }

        // Unsupported and NeedsInstall only show a tip, so act never runs and IsSwitchARMode is
        // left unchanged.
        switch ( ARSupManager.Instance.CheckARSupState())
        {
            case ARSupportState.Unsupported:
                Global.Ins.FileTranMSrc.ShowTips("当前设备不支持AR模式");
                break;
            case ARSupportState.NeedsInstall:
                Global.Ins.FileTranMSrc.ShowTips("未检测到ARCore插件，无法使用AR模式");
                break;
            case ARSupportState.Ready:
                Global.Ins.IsSwitchARMode = true;
                act();
                break;
            case ARSupportState.Unknow:
            default:

                Global.Ins.IsSwitchARMode = true;
                //获取摄像头图像
                Texture2D tex = new Texture2D(CamView.Texture.width, CamView.Texture.height, TextureFormat.RGBA32, false);
                // The camera frame is copied by encoding it to PNG and loading that into a new
                // texture. LoadImage resizes the texture to the image's size.
                tex.LoadImage(CamView.Texture.EncodeToPNG());
                Global.Ins.ShortMSrc.mShotsView.texture = tex;

                //做截屏剧中显示处理（为了交互好，在开始检测的时候就提供“伪ARCore环境”）
                yield return null;

                // The frozen frame stays on screen while the AR camera runs the check, so the view
                // does not go blank.
                TestHome.app.SwtichLocalVideo(true);
                Global.Ins.ShortMSrc.mShotsView.gameObject.SetActive(true);
                mARCam.SetActive(true);
                mCam.SetActive(false);
                yield return null;

                //开始检测ARCore是否可用
                yield return StartCoroutine(ARSession.CheckAvailability());

                // The normal camera is restored before the result is read. act then calls
                // DoSwitchAR, which sets the cameras again.
                mARCam.SetActive(false);
                mCam.SetActive(true);
                yield return null;

                //判断检测结果
                if (ARSession.state == ARSessionState.NeedsInstall)
                {
                    //未支持，有可能是没安装ARCore，需要进行安装
                    if (Global.Ins.DrawTouSrc.mDrawInScreen) { Global.Ins.ShortMSrc.mShotsView.gameObject.SetActive(false); }
                    TestHome.app.SwtichLocalVideo(false);
                    Global.Ins.IsSwitchARMode = false;
                    DoSwitchArCallBack();
                    Global.Ins.FileTranMSrc.ShowTips("未检测到ARCore插件，无法使用AR模式");//未检测到ARCore，无法使用AR模式
                    yield break;
                }
                else if (ARSession.state >= ARSessionState.Ready)
                {
                    //支持的情况下，该ARSession可以为不同状态
                    act();
                    yield break;
                }
                else
                {
                    //其他情况
                    if (Global.Ins.DrawTouSrc.mDrawInScreen) { Global.Ins.ShortMSrc.mShotsView.gameObject.SetActive(false); }
                    TestHome.app.SwtichLocalVideo(false);
                    Global.Ins.IsSwitchARMode = false;
                    DoSwitchArCallBack();
                    Global.Ins.FileTranMSrc.ShowTips("此设备不支持AR模式");
                }
                break;
        }
        
    }
    /// <summary>
    /// The callback runs at most once per assignment because it is cleared after it is invoked.
    /// </summary>
    public void DoSwitchArCallBack()
    {
        if (SwitchArCallBack!=null)
        {
            SwitchArCallBack();
            SwitchArCallBack = null;
        }
    }
}
