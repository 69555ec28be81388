/*
 * Runs the freeze-frame ("冻屏") annotation mode shared by the two ends of a video session, and is
 * driven by short "key=value;..." stream messages. Start picks one of two setups from
 * TestHome.app.mUserType: type 0 builds the frozen-view RawImage and the AR-mode tips, while any
 * other type, or a null app, wires the shots, finish and cancel buttons in InitData. Requests
 * travel as "T=8;D=n" through SendShotsReq, and start and stop commands travel as "T=6;D=n"
 * through SendStartShots and SendStopShots. OnStreamMessage parses each message with GetMesData
 * and dispatches it to DoShotsEvent, StopShotsEvent, DoShotsBtnEVent or the cancel button. The
 * flag Global.Ins.DrawTouSrc.mDrawInScreen is the shared state: true means the screen is live and
 * false means it is frozen, and most entry points test it first.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Android;
using System;

public class ScreenshotsManager : MonoBehaviour
{
    /// <summary>
    /// 冻屏按钮
    /// </summary>
    GameObject mShotsBtn;
    /// <summary>
    /// 完成按钮
    /// </summary>
    GameObject mFinishBtn;
    /// <summary>
    /// 取消按钮
    /// </summary>
    GameObject mCancelBtn;
    /// <summary>
    /// 图片
    /// </summary>
    GameObject mImage;
    /// <summary>
    /// 提示
    /// </summary>
    GameObject mTips;
    /// <summary>
    /// ARMode取消
    /// </summary>
    GameObject mCancelBtn1;
    /// <summary>
    /// Filled in InitData from the scene objects named DrawLineManager and FileTransManager, so
    /// they stay null on the type-0 path of Start.
    /// </summary>
    CDrawLineForTouch mDrawForTouSrc;
    FileTransManager mFileTransSrc;
    /// <summary>
    /// 绘图Plane
    /// </summary>
    GameObject mDrawPlane;
    /// <summary>
    /// 画面
    /// </summary>
    public RawImage mShotsView;
    /// <summary>
    /// The camera's child plane found by InitShotsObjView, which renames and hides it; the finish
    /// and cancel resets hide it again.
    /// </summary>
    public GameObject mShotsObjView;
    /// <summary>
    /// 标准尺寸
    /// </summary>
    Vector3 mShotsObjScale;
    [SerializeField]
    private MeshRenderer mShowCapturePlane;
    Animator mFlashlamp;
    /// <summary>
    /// Counter that starts at 1 and goes up by one on each freeze start (SendStartShots,
    /// DoShotsEvent) and each freeze end (finish, cancel, StopShotsEvent, DoStopShotsEvent).
    /// </summary>
    public int mShotsId = 1;

    /// <summary>
    /// Set at the end of Start under Application.persistentDataPath; Capture deletes and rewrites
    /// the file at this path.
    /// </summary>
    string mFilePath;
    /// <summary>
    /// 需要上传文件
    /// </summary>
    bool mNeedUploadFile = false;
    /// <summary>
    /// Screen-sized buffers made once in InitData: CaptureCamera renders into mRTex and copies the
    /// mRect area into mTexture.
    /// </summary>
    RenderTexture mRTex;
    Texture2D mTexture;
    Rect mRect;
    /// <summary>
    /// Snapshot texture owned by SwitchShotsViewForArMode, which destroys the previous one before
    /// making a new one, so only one copy is alive at a time.
    /// </summary>
    Texture2D mArSwitchTex;

    /// <summary>
    /// Parsed form of one stream message. A key absent from the message keeps its default here, so
    /// "T=6;D=2" yields T=6, D=2, B=1, P=1, X=0, Y=0 and F="0.jpg".
    /// </summary>
    private class MesData
    {
        /// <summary>
        /// 类型
        /// </summary>
        public int T = 1;
        /// <summary>
        /// 广播
        /// </summary>
        public int B = 1;
        /// <summary>
        /// 行为
        /// </summary>
        public int D = 1;
        /// <summary>
        /// 平台
        /// </summary>
        public int P = 1;
        /// <summary>
        /// 坐标 x
        /// </summary>
        public float X = 0;
        /// <summary>
        /// 坐标y
        /// </summary>
        public float Y = 0;
        /// <summary>
        /// 文件
        /// </summary>
        public string F = "0.jpg";
    }

    /// <summary>
    /// Local reset after a cancel, kept apart from the cancel button so StopShotsAuto can run it
    /// without sending a stop message. It is assigned only in InitData, so it is null on the type-0
    /// path.
    /// </summary>
    Action ShotCancelBtnOnClick;

    //增加权限
    private void AddPermission()
    {
        // The requests are fired one after another without waiting for the user's answer, and each
        // result is only logged, never checked.
        List<string> PermissionList = new List<string>()
        {
            Permission.ExternalStorageWrite,
            Permission.ExternalStorageRead,
            "android.permission.MOUNT_UNMOUNT_FILESYSTEMS",
        };

        PermissionList.ForEach((S) =>
        {
            Permission.RequestUserPermission(S);
            MyLog.Log("add RequestUserPermission: "+S);
        });
    }

    // Start is called before the first frame update
    void Start()
    {
        // The type-0 setup never calls InitData, so the buttons, mDrawForTouSrc and mFlashlamp
        // stay unset on that side; the other setup never looks up mTips.
        if (TestHome.app != null && TestHome.app.mUserType == 0)
        {
            CeratePlane();
            // Replaces the "plane" tag that CeratePlane gave the object. NameToLayer returns -1
            // when no layer named ScreenPlane exists.
            mDrawPlane.tag = "ScreenPlane";
            mDrawPlane.gameObject.layer = LayerMask.NameToLayer("ScreenPlane");
            InitShotsView();
            mTips = transform.Find("Tips").gameObject;
            mCancelBtn1 = mTips.transform.Find("CancelBtn").gameObject;
            InitCancelBtnOfARMode();
            InitShotsObjView();
            mShotsView.gameObject.SetActive(false);
        }
        else
        {
            InitData();
            AddPermission();
        }
        // Runs after the branch, so it is set for both setups.
        mFilePath = Application.persistentDataPath + "/CatEyes_Screenshots.png";
    }

    /// <summary>
    /// 数据初始化
    /// </summary>
    private void InitData()
    {
        MyLog.Log("数据初始化");
        CeratePlane();
        InitShotsObjView();
        // GameObject.Find needs these objects active in the scene at this moment; if one is
        // missing, Find returns null and the GetComponent call throws.
        mDrawForTouSrc = GameObject.Find("DrawLineManager").GetComponent<CDrawLineForTouch>();
        mFileTransSrc = GameObject.Find("FileTransManager").GetComponent<FileTransManager>();
        mFlashlamp = GameObject.Find("Flashlamp").GetComponent<Animator>();
        mRect = new Rect(0, 0, Screen.width, Screen.height);
        // mTexture is an RGB24 texture with mipmaps, sized to the screen; mRect covers the same
        // area, so ReadPixels fills it exactly. The render texture is created with depth 0,
        // meaning no depth buffer.
        mTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        mRTex = new RenderTexture((int)mRect.width, (int)mRect.height, 0);
        mShotsBtn = this.transform.Find("ShotsBtn").gameObject;
        mFinishBtn = this.transform.Find("FinishBtn").gameObject;
        mCancelBtn = this.transform.Find("CancelBtn").gameObject;
        mImage = this.transform.Find("Image").gameObject;
        mImage.SetActive(false);
        mFinishBtn.SetActive(false);
        mCancelBtn.SetActive(false);
        mShotsBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            ShotsBtnOnClick();
        });
        // Finish first disables its own Button, so repeated taps cannot start a second upload
        // while GetShotsUpload waits. Stop code 3 and the reset are both sent from inside the
        // callback, and DoShotsBtnEVent re-enables the Button.
        mFinishBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            //关闭冻屏
            mFinishBtn.GetComponent<Button>().enabled = false;
            StartCoroutine(GetShotsUpload(() =>
            {
                SendStopShots(3);
                Global.Ins.RevokeRemoteAll(0);
                Global.Ins.DrawTouSrc.Revoke(0);
                Global.Ins.DrawMessSrc.ReSaveSignNum(false);
                Global.Ins.DrawTouSrc.ReSaveSignNum(false);
                mShotsBtn.GetComponent<Button>().enabled = true;
                mFinishBtn.SetActive(false);
                mCancelBtn.SetActive(false);
                mNeedUploadFile = false;
                mDrawForTouSrc.mDrawInScreen = false;
                mDrawPlane.SetActive(false);
                mShotsObjView.SetActive(false);
                TestHome.app.SwtichUserVideo(false);
                TestHome.app.SetUserVideoSize(true);
                mShotsId++;
                Global.Ins.RemoteUIMan.SwitchARModeBtn(Global.Ins.mPlayingAR);
                Global.Ins.RemoteUIMan.SetShotsBtnActive(true);
                Global.Ins.RemoteUIMan.SetBtnActveByName("ARMode", true);
                Global.Ins.RemoteUIMan.SwitchBrushIcon(false);
                Global.Ins.FileTranMSrc.ShowTips(UserLoad.mLanguage.GetLangText("已将标注截屏发送给对方"));
            }));
        });
        // Undoes DoShotsBtnEVent: it revokes all marks, resets the saved sign counts, re-enables
        // the shots button, hides the plane, the object view and the buttons, and restores the
        // user video. Unlike the finish path, it shows no tip and sends nothing.
        ShotCancelBtnOnClick = () =>
        {
            Global.Ins.RevokeRemoteAll(0);
            Global.Ins.DrawTouSrc.Revoke(0);
            Global.Ins.DrawMessSrc.ReSaveSignNum(false);
            Global.Ins.DrawTouSrc.ReSaveSignNum(false);
            mShotsBtn.GetComponent<Button>().enabled = true;
            mFinishBtn.SetActive(false);
            mCancelBtn.SetActive(false);
            mNeedUploadFile = false;
            TestHome.app.SwtichUserVideo(false);
            TestHome.app.SetUserVideoSize(true);
            mDrawForTouSrc.mDrawInScreen = false;
            mDrawPlane.SetActive(false);
            mShotsObjView.SetActive(false);
            mShotsId++;
            Global.Ins.RemoteUIMan.SwitchARModeBtn(Global.Ins.mPlayingAR);
            Global.Ins.RemoteUIMan.SetShotsBtnActive(true);
            Global.Ins.RemoteUIMan.SetBtnActveByName("ARMode", true);
            Global.Ins.RemoteUIMan.SwitchBrushIcon(false);

        };
        // Cancel sends stop code 2 before the local reset; the receiving OnStreamMessage handles
        // codes 2 and 3 alike.
        mCancelBtn.GetComponent<Button>().onClick.AddListener(() =>
        {

            //关闭冻屏
            SendStopShots(2);
            ShotCancelBtnOnClick();

        });
        MyLog.Log("初始化完成");
    }

    private void InitShotsView()
    {
        mShotsView = (GameObject.Find("ShotsScreen/ShotsView")).GetComponent<RawImage>();
        // The RawImage and its first child are both sized in pixels to the screen. The child
        // starts on CamView.mRTex, and DoShotsEvent later swaps both textures.
        mShotsView.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        mShotsView.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        mShotsView.transform.localEulerAngles = Vector3.zero;
        mShotsView.transform.localScale = Vector3.one;
        mShotsView.transform.GetChild(0).GetComponent<RawImage>().texture = CamView.mRTex;
        mShotsView.gameObject.SetActive(false);
    }

    private void InitCancelBtnOfARMode()
    {
        // This cancel only asks the peer to end the freeze, using request code 3. In the shown
        // handler, a peer with Global.Ins.mUserType 1 answers by pressing its visible cancel
        // button, which sends the T=6;D=2 stop that closes this view.
        mCancelBtn1.GetComponent<Button>().onClick.AddListener(() =>
        {

            //关闭冻屏
            SendShotsReq(3);
          
        });
    }

    /// <summary>
    /// 发送冻屏请求
    /// </summary>
    public void ShotsBtnOnClick()
    {
        // Type 0 does not freeze directly. It hides the ARMode button and sends request 2, which
        // the peer answers by running this method itself. Other types send request 1, which a peer
        // whose IsStopSwitchAR is false answers with 5, 6 or 7 (see OnStreamMessage).
        if (TestHome.app.mUserType == 0)
        {
            Global.Ins.RemoteUIMan.SetBtnActveByName("ARMode", false);
            Global.Ins.RemoteUIMan.SwitchBrushIcon(true);
            SendShotsReq(2);
            return;
        }
        SendShotsReq();


    }

    /// <summary>
    /// 冻屏
    /// </summary>
    /// <param name="sendMes"></param>
    public void DoShotsBtnEVent(bool sendMes = true)
    {
        // ShotsDalyEvent runs two seconds later and switches the user video on only if the flag on
        // Global.Ins.DrawTouSrc is still true by then.
        Invoke("ShotsDalyEvent", 2);
        TestHome.app.SetUserVideoSize(false);
        // Passing false skips the T=6;D=1 start command and its mShotsId bump; the D=5 handler
        // always passes true.
        if (sendMes)
        {
            SendStartShots();
        }
        mShotsBtn.GetComponent<Button>().enabled = false;
        mDrawForTouSrc.mDrawInScreen = true;
        mDrawPlane.SetActive(true);
        mFinishBtn.SetActive(true);
        mCancelBtn.SetActive(true);
        Global.Ins.DrawMessSrc.ReSaveSignNum(true);
        Global.Ins.DrawTouSrc.ReSaveSignNum(true);
        // Re-enables the finish Button that its click handler disabled.
        mFinishBtn.GetComponent<Button>().enabled = true;
        MyLog.Log("ShotsBtnOnClick：关闭冻屏按钮");
        Global.Ins.RemoteUIMan.SwitchARModeBtn(true);
        Global.Ins.RemoteUIMan.SetBtnActveByName("ARMode", false);
        Global.Ins.RemoteUIMan.SwitchBrushIcon(true);
       
        Global.Ins.FileTranMSrc.ShowTips(UserLoad.mLanguage.GetLangText("已切换至静态标注模式"));

    }

    private void CeratePlane()
    {
        // Builds an invisible plane one unit in front of CamView.Cam. The -90 degree X rotation
        // turns the primitive's upper face toward the camera, and the disabled renderer hides the
        // plane while the MeshCollider that CreatePrimitive adds stays in place. The plane is
        // inactive until a freeze turns it on.
        mDrawPlane = GameObject.CreatePrimitive(PrimitiveType.Plane);
        mDrawPlane.transform.parent = CamView.Cam.transform;
        mDrawPlane.transform.localPosition = new Vector3(0, 0, 1f);
        mDrawPlane.transform.localEulerAngles = new Vector3(-90, 0, 0);
        mDrawPlane.GetComponent<MeshRenderer>().enabled = false;
        mDrawPlane.tag = "plane";
        mDrawPlane.name = "ShotsDrawPlane";
        mDrawPlane.SetActive(false);
        Global.Ins.RemoArConSrc.mCamSubList.Add(mDrawPlane);

    }

    private void InitShotsObjView()
    {
        GameObject obj;
        // Looks for a direct child named Plane first and falls back to CamSubobject/Plane. Because
        // the object is renamed below, a later lookup by the name Plane would no longer find it.
        if (null == Camera.main.transform.Find("Plane"))
            obj = Camera.main.transform.Find("CamSubobject/Plane").gameObject;
        else
            obj = Camera.main.transform.Find("Plane").gameObject;
        if (UserLoad.Ins.RunPaltform == Platform.PC)
            Global.Ins.ConViewSize.SetObjSizeByUI(obj, 90, ViewType.Vertical);
        else
            Global.Ins.SetPlaneTranToFullScreen(obj, 90);
        MyLog.Log("ShotsObjViewPos=" + obj.transform.localPosition);
        obj.GetComponent<MeshRenderer>().material = Resources.Load<Material>("Material/VideoPlane");
        mShotsObjView = obj;
        // The scale is read after sizing, so mShotsObjScale holds the fitted size.
        mShotsObjScale = mShotsObjView.transform.localScale;
        mShotsObjView.name = "ShotsObjView";
        mShotsObjView.SetActive(false);

    }

    public void Capture()
    {
        mFinishBtn.SetActive(false);
        mCancelBtn.SetActive(false);
        MyLog.Log("开始截屏:" + mFilePath);
        // CaptureScreenshot writes the file only after the frame finishes rendering, so the file
        // may not exist yet when the following log line runs.
        if (File.Exists(mFilePath))  //如果文件存在则删除
        {
            MyLog.Log("文件已存在");
            File.Delete(mFilePath);
        }
        ScreenCapture.CaptureScreenshot(mFilePath, 0);  //截图传入截图存储路径
        MyLog.Log("截屏完成path:" + mFilePath);
        mNeedUploadFile = true;
    }

    IEnumerator Screenshots()
    {
        // Waits for the end of the frame so CaptureCamera reads a fully rendered frame.
        yield return new WaitForEndOfFrame();
        CaptureCamera();
        mImage.GetComponent<RawImage>().texture = mTexture;
        mImage.SetActive(true);
        mDrawForTouSrc.mDrawInScreen = false;
        mDrawPlane.SetActive(false);
        mFinishBtn.SetActive(false);
    }

    private void CaptureScreen()
    {
        // Reads from whatever render target is active at call time, so it needs to run after
        // WaitForEndOfFrame to get the finished screen.
        mTexture.ReadPixels(mRect, 0, 0);
        mTexture.Apply();
    }
    private void CaptureCamera()
    {
        // Order matters: the camera must render into mRTex, and that texture must be
        // RenderTexture.active before ReadPixels, which copies from the active target. The last
        // two lines return the camera and the active target to the screen.
        Camera.main.targetTexture = mRTex;
        Camera.main.Render();
        RenderTexture.active = Camera.main.targetTexture;
        mTexture.ReadPixels(mRect, 0, 0);
        mTexture.Apply();
        Camera.main.targetTexture = null;
        RenderTexture.active = null;
    }

    IEnumerator CutImage(string name)
    {
        //待用
        mFinishBtn.SetActive(false);
        mCancelBtn.SetActive(false);
        MyLog.Log("开始截屏");
        // A new texture is made on each call and not kept; its PNG bytes go to a separate upload
        // coroutine.
        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        MyLog.Log("创建Tex2D");
        yield return new WaitForEndOfFrame();
        MyLog.Log("等待结束帧");
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, true);
        MyLog.Log("读取屏幕像素信息");
        tex.Apply();
        MyLog.Log("应用到Tex2D");
        // Yielding an object that is not a yield instruction just waits one frame.
        yield return tex;
        MyLog.Log("等待Apply");
        byte[] bytes = tex.EncodeToPNG();
        MyLog.Log("图片转换成字节");
        StartCoroutine(ServerMessManager.Ins.UploadTempFile("Img" + DateTime.Now + ".png", bytes));
        MyLog.Log("截屏完成");

    }

    /// <summary>
    /// 保存图片到本地
    /// </summary>
    /// <param name="_tex">要保存的图片</param>
    /// <param name="_filePath">保存地址</param>
    /// <param name="_callBcak">保存完成后回调</param>
    /// <returns></returns>
    IEnumerator SaveImageToLoacl(Texture2D _tex, string _filePath, Action _callBcak = null)
    {
        Debug.Log("保存本地图片:" + _filePath);
        if (File.Exists(_filePath))  //如果文件存在则删除
        {
            MyLog.Log("文件已存在");
            File.Delete(_filePath);
        }
        yield return null;
        // The image is passed through CompressImage.CompressTex with 512 and 0 before PNG
        // encoding. WriteAllBytes has finished writing when it returns, so the WaitUntil below
        // passes on its first check once the write succeeded.
        byte[] bytes = CompressImage.CompressTex(_tex, 512, 0).EncodeToPNG();
        File.WriteAllBytes(_filePath, bytes);
        yield return new WaitUntil(() => File.Exists(_filePath));
        Debug.Log("保存完成");
        if (null != _callBcak)
            _callBcak();

    }

    /// <summary>
    /// 获取冻屏图片并上传
    /// </summary>
    IEnumerator GetShotsUpload(Action callBack)
    {
        // Sets CamView.mNeedReadTex and waits until it reads false again before taking
        // CamView.mTexture.
        CamView.mNeedReadTex = true;
        yield return new WaitUntil(()=>!CamView.mNeedReadTex);
        Texture2D temp= TextureRotete(CamView.mTexture);
        byte[] bytes = temp.EncodeToJPG();
        // On PC, TextureRotete returns the camera texture itself, which must not be destroyed;
        // only the half-size copy made on other platforms is freed after encoding.
        if (temp != CamView.mTexture) Destroy(temp);
        Debug.Log("图片字节长度："+ bytes.Length);
        // The upload runs as its own coroutine and is not awaited, so callBack runs right after
        // the upload starts, not after it ends.
        StartCoroutine(ServerMessManager.Ins.UploadTempFile("Img" + DateTime.Now + ".jpg", bytes, true));
        Global.Ins.RemoteUIMan.ShowRemoteStateIcon(0);
        callBack();
    }
    private Texture2D TextureRotete(Texture2D Tex)
    {
        if (UserLoad.Ins.RunPaltform == Platform.PC) return Tex;
        // Halves the texture without rotating it: output pixel (i/2, j/2) takes the source pixel
        // at even (i, j). For 1280x720 the result is 640x360, filled from columns 0 to 1278 and
        // rows 0 to 718. An odd width such as 1281 still gives 640 columns, since i stops at 1278.
        Texture2D temp = new Texture2D(Tex.width / 2, Tex.height / 2);
        for (int i = 0; i < Tex.width - 1; i += 2)
        {
            for (int j = 0; j < Tex.height - 1; j += 2)
            {
                Color temp1 = Tex.GetPixel(i, j);
                temp.SetPixel(i / 2, j / 2, temp1);
            }
        }

        temp.Apply();
        return temp;
    }

    /// <summary>
    /// 隐藏界面
    /// </summary>
    private void HideUI()
    {
        // Each canvas is hidden only if it has the component, but GameObject.Find itself must find
        // DrawSignTools/Canvas. The flash animation is then triggered, and ShowUI restores both
        // canvases two seconds later.
        if (null != this.transform.parent.GetComponent<Canvas>())
            this.transform.parent.GetComponent<Canvas>().enabled = false;
        if (null != GameObject.Find("DrawSignTools/Canvas").GetComponent<Canvas>())
            GameObject.Find("DrawSignTools/Canvas").GetComponent<Canvas>().enabled = false;
        mFlashlamp.SetTrigger("Play");
        Invoke("ShowUI", 2);


    }
    /// <summary>
    /// 显示界面
    /// </summary>
    private void ShowUI()
    {
        if (null != this.transform.parent.GetComponent<Canvas>())
            this.transform.parent.GetComponent<Canvas>().enabled = true;
        if (null != GameObject.Find("DrawSignTools/Canvas").GetComponent<Canvas>())
            GameObject.Find("DrawSignTools/Canvas").GetComponent<Canvas>().enabled = true;
    }

    public IEnumerator ShowShotsFS(string _url, int id)
    {
        yield break;
    }
    public void Update()
    {
    }

    private void SendShotsReq(int type = 1)
    {
        Debug.Log("发送冻屏请求");
        // Request codes seen in this class: 1 asks to freeze, 2 is sent by type 0 to ask the peer
        // to start, 3 asks the peer to end the freeze, and 5, 6 and 7 answer request 1.
        TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, "T=8;D=" + type);
    }
    private void SendStartShots()
    {
        MyLog.Log("发送冻屏指令");
        mShotsId++;
        // The return value of SendStreamMessage is only logged.
        int r = TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, "T=6;D=1");
        MyLog.Log("发送冻屏指令完成：" + r);
    }
    private void SendStopShots(int code)
    {
        MyLog.Log("结束冻屏指令");
        // Cancel passes code 2 and finish passes code 3; the receiver treats them the same.
        TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, "T=6;D=" + code);

    }

    /// <summary>
    /// 接收流数据
    /// </summary>
    public void OnStreamMessage(uint _userId, int streamId, string data, int length)
    {
        MesData mes = GetMesData(data);
        if (mes.T == 6)
        {
            // If an AR-mode switch is running, the freeze is deferred: DoShotsEvent is stored as
            // SwitchArCallBack and mDrawInScreen is cleared meanwhile.
            if (mes.D == 1)
            {
                if (Global.Ins.IsSwitchARMode)
                {
                    Global.Ins.DrawTouSrc.mDrawInScreen = false;
                    Global.Ins.RemoArConSrc.SwitchArCallBack = DoShotsEvent;
                    return;
                }
                DoShotsEvent();
                return;
            }
            // Only D values 2 and 3 end a freeze; any other D under T=6 is ignored.
            if (mes.D != 2 && mes.D != 3) return;
            MyLog.Log("收到结束冻屏指令");
            // A stop that arrives while a deferred freeze is still pending only drops that
            // callback and restores mDrawInScreen, so the freeze never happens.
            if (Global.Ins.IsSwitchARMode && Global.Ins.RemoArConSrc.SwitchArCallBack != null)
            {
                Global.Ins.DrawTouSrc.mDrawInScreen = true;
                Global.Ins.RemoArConSrc.SwitchArCallBack = null;
                return;
            }
            // If the tips panel is still showing, request 3 is also sent to the peer before the
            // local stop.
            if (mTips.activeInHierarchy)
                SendShotsReq(3);
            StopShotsEvent();
            Global.Ins.RemoteUIMan.SwitchARModeBtn(Global.Ins.mPlayingAR);
            Global.Ins.RemoteUIMan.SetShotsBtnActive(true);
            Global.Ins.RemoteUIMan.SetBtnActveByName("ARMode", true);
            Global.Ins.RemoteUIMan.SwitchBrushIcon(false);
            MyLog.Log("结束冻屏完成");
            return;
        }
        // Any type other than 6 or 8 is ignored.
        if (mes.T != 8) return;
        // Under T=8, a side whose Global.Ins.mUserType is 1 acts on requests and answers, while
        // any other side only answers request 1.
        if (Global.Ins.mUserType == 1)
        {
            if (mes.D == 1) return;
            if (mes.D == 2)
            {
                MyLog.Log("收到冻屏请求");
                ShotsBtnOnClick();
                MyLog.Log("OnStreamMessage：关闭冻屏按钮");
                Global.Ins.RemoteUIMan.SetShotsBtnActive(false);
            }
            else if (mes.D < 5)
            {
                MyLog.Log("收到结束冻屏请求");
                // Reached for D values 3 and 4 and any value below 1. The cancel is pressed only
                // when its button is visible, which DoShotsBtnEVent arranges.
                if (mCancelBtn.activeInHierarchy)
                    mCancelBtn.GetComponent<Button>().onClick.Invoke();
            }
            else if (mes.D == 5)
            {
                DoShotsBtnEVent(true);
                Global.Ins.RemoteUIMan.SetShotsBtnActive(false);
            }
            else if (mes.D == 6)
            {
                Global.Ins.RemoteUIMan.SetShotsBtnActive(true);
                Global.Ins.FileTranMSrc.ShowTips("对方正在切换标注模式，请稍后再尝试静态标注");
            }
            else if (mes.D == 7)
            {
                // The return value of SetShotsBtnActive decides whether the tip is shown.
                if (!Global.Ins.RemoteUIMan.SetShotsBtnActive(true))
                    Global.Ins.FileTranMSrc.ShowTips("正在进行空间标注，请稍后再尝试静态标注");
            }
        }
        else if (mes.D == 1 && !Global.Ins.IsStopSwitchAR)
        {
            // The answer to request 1 is 5 by default and 6 while an AR switch is running; 7
            // overrides both if either sign flag is set. For example, switching AR with
            // IsRemoteSign true gives 7. IsStopSwitchAR is then set, and later requests get no
            // answer while it stays true.
            int type = Global.Ins.IsSwitchARMode ? 6 : 5;
            type = Global.Ins.IsContolSign || Global.Ins.IsRemoteSign ? 7 : type;
            SendShotsReq(type);
            Global.Ins.IsStopSwitchAR = true;
        }
    }

    /// <summary>
    /// 解析流数据
    /// </summary>
    /// <param name="_data"></param>
    /// <returns></returns>
    private MesData GetMesData(string _data)
    {
        // Splits on ';' and then on '='. Keys match in either case, and unknown or empty segments,
        // such as the one after a trailing ';', are skipped. A known key with no '=' makes d2[1]
        // throw, and an empty or non-numeric value makes Parse throw.
        MesData data = new MesData();
        string[] d = _data.Split(';');
        foreach (string d1 in d)
        {
            string[] d2 = d1.Split('=');
            switch (d2[0])
            {
                case "T":
                case "t":
                    data.T = int.Parse(d2[1]);
                    break;
                case "B":
                case "b":
                    data.B = int.Parse(d2[1]);
                    break;
                case "D":
                case "d":
                    data.D = int.Parse(d2[1]);
                    break;
                case "P":
                case "p":
                    data.P = int.Parse(d2[1]);
                    break;
                case "X":
                case "x":
                    data.X = float.Parse(d2[1]);
                    break;
                case "Y":
                case "y":
                    data.Y = float.Parse(d2[1]);
                    break;
                case "F":
                case "f":
                    data.F = d2[1];
                    break;
            }
        }
        return data;
    }

    /// <summary>
    /// 冻屏操作事件
    /// </summary>
    public void DoShotsEvent()
    {
        MyLog.Log("收到冻屏指令");
        // The flag is cleared just below, so a repeated start command finds it false and does
        // nothing.
        if (!Global.Ins.DrawTouSrc.mDrawInScreen) return;//非AR模式执行冻屏
        mShotsId++;
        Global.Ins.DrawTouSrc.mDrawInScreen = false;
        mShotsView.gameObject.SetActive(false);
        // The view shows CamView.TexTemp while its child shows the camera's current target
        // texture. The view stays hidden until ShowShotsView runs half a second later.
        mShotsView.texture = CamView.TexTemp;
        mShotsView.transform.GetChild(0).GetComponent<RawImage>().texture = CamView.Cam.targetTexture;
        CamView.mDrawView = false;
        Invoke("ShowShotsView", 0.5f);
        mDrawPlane.SetActive(true);
        Global.Ins.DrawMessSrc.ReSaveSignNum(true);
        Global.Ins.DrawTouSrc.ReSaveSignNum(true);

        Global.Ins.RemoteUIMan.SwitchARModeBtn(true);
        Global.Ins.RemoteUIMan.SetShotsBtnActive(false);
        Global.Ins.RemoteUIMan.SwitchBrushIcon(true);
        Global.Ins.RemoteUIMan.SetBtnActveByName("ARMode", false);
       
        Global.Ins.FileTranMSrc.ShowTips(UserLoad.mLanguage.GetLangText("已切换至静态标注模式"));
        MyLog.Log("冻屏操作完成");
    }

    /// <summary>
    /// 结束冻屏
    /// </summary>
    public void DoStopShotsEvent()
    {
        // Sets mDrawInScreen to true at once, so a pending ShowShotsView returns early; the visual
        // reset happens in the callback passed to AddShotsImage.
        MyLog.Log("收到结束冻屏指令");
        Global.Ins.DrawTouSrc.mDrawInScreen = true;
        StartCoroutine(Global.Ins.FileTranMSrc.AddShotsImage(() =>
        {
            Camera.main.nearClipPlane = 0.01f;
            Global.Ins.DrawTouSrc.Revoke(0);
            Global.Ins.DrawTouSrc.mDrawInScreen = true;
            Global.Ins.DrawTouSrc.SetSignVisible(true);
            Global.Ins.SetAllUserSignVisible(true);
            mShotsView.gameObject.SetActive(false);
            mDrawPlane.SetActive(false);
            mTips.SetActive(false);
            mShotsId++;
        }));
        MyLog.Log("结束冻屏完成");
    }


    /// <summary>
    /// 显示冻屏图片
    /// </summary>
    private void ShowShotsView()
    {
      
        // Returns if a stop made the screen live again during the half-second delay, so the frozen
        // view never appears after a stop.
        if (Global.Ins.DrawTouSrc.mDrawInScreen) return;
        mShotsView.gameObject.SetActive(true);
        // The near clip plane is raised to 0.0999 during a freeze, and the stop paths put it back
        // to 0.01.
        Camera.main.nearClipPlane = 0.0999f;
        Global.Ins.DrawTouSrc.SetSignVisible(false);
        Global.Ins.SetAllUserSignVisible(false);
        mTips.SetActive(true);
    }

    /// <summary>
    /// 停止冻屏
    /// </summary>
    private void StopShotsEvent()
    {
        // Mirrors the guard in DoShotsEvent: only a frozen screen (flag false) is stopped, so a
        // second stop command does nothing.
        if (Global.Ins.DrawTouSrc.mDrawInScreen) return;//非AR模式执行冻屏结束
        Camera.main.nearClipPlane = 0.01f;
        Global.Ins.RevokeRemoteAll(0);
        Global.Ins.DrawTouSrc.Revoke(0);
        Global.Ins.DrawMessSrc.ReSaveSignNum(false);
        Global.Ins.DrawTouSrc.ReSaveSignNum(false);
        Global.Ins.DrawTouSrc.mDrawInScreen = true;
        Global.Ins.DrawTouSrc.SetSignVisible(true);
        Global.Ins.SetAllUserSignVisible(true);
        mShotsView.gameObject.SetActive(false);
        mDrawPlane.SetActive(false);
        mTips.SetActive(false);
        CamView.mDrawView = true;
        CamView.SetCamMask = 0;//摄像机纹理风格修改
        mShotsId++;
    }
    private void ShowEdge()
    {
        List<Vector2> mP = new List<Vector2>();
        // Outlines a 9:16 rectangle as wide as the screen and centred vertically, closing the loop
        // by repeating v1. For example, 1080x2400 gives hei 1920 and an offset of (2400-1920)/2 =
        // 240, so the corners sit at y=240 and y=2160. A screen shorter than hei gives a negative
        // offset.
        float hei = 16f * Screen.width / 9f;
        Vector2 v1 = new Vector2(0, (Screen.height - hei) / 2);
        Vector2 v2 = new Vector2(Screen.width, (Screen.height - hei) / 2);
        Vector2 v3 = new Vector2(Screen.width, Screen.height - (Screen.height - hei) / 2);
        Vector2 v4 = new Vector2(0, Screen.height - (Screen.height - hei) / 2);
        mP.Add(v1);
        mP.Add(v2);
        mP.Add(v3);
        mP.Add(v4);
        mP.Add(v1);

        Global.Ins.DrawMessSrc.DrawALine(mP);
    }

    /// <summary>
    /// 延迟执行视频显示操作
    /// </summary>
    private void ShotsDalyEvent()
    {
        // Runs two seconds after DoShotsBtnEVent and switches the user video on only if the screen
        // is still live.
        if (Global.Ins.DrawTouSrc.mDrawInScreen)
        {
            TestHome.app.SwtichUserVideo(true);
        }
    }


    public void StopShotsAuto(int callCount)
    {
        // Goes on only when TestHome.app.mUserType is 1 and mDrawInScreen is false, or when the
        // type is anything else and the flag is true; every other combination returns.
        if ((TestHome.app.mUserType == 1) != Global.Ins.DrawTouSrc.mDrawInScreen)
            return;
        if (Global.Ins.mUserType == 0)
        {

            // Type 0 feeds itself a stop message with code 2, so it runs the same path as a stop
            // from the peer.
            OnStreamMessage(0,0, "T=6;D=2",0);
        }
        else
        {
            // With callCount above 1, only the local reset runs and no stop message is sent.
            // Otherwise the cancel button is clicked, which sends stop code 2 first. The ?. guards
            // the null field left when InitData never ran.
            if(callCount>1)
                ShotCancelBtnOnClick?.Invoke();
            else
                mCancelBtn.GetComponent<Button>().onClick.Invoke();

        }
    }
    /// <summary>
    /// 显示画面用于切换AR
    /// </summary>
    public IEnumerator SwitchShotsViewForArMode()
    {
        // Runs only when the frozen view is hidden. The camera texture is copied by encoding it to
        // PNG and loading it into a new RGBA32 texture, so the shown image stops changing with the
        // camera.
        if (!mShotsView.gameObject.activeInHierarchy)
        {
            if (mArSwitchTex != null) Destroy(mArSwitchTex);
            Texture2D temp = new Texture2D(CamView.Texture.width, CamView.Texture.height, TextureFormat.RGBA32, false);
            mArSwitchTex = temp;
            temp.LoadImage(CamView.Texture.EncodeToPNG());
            mShotsView.texture = temp;
            yield return null;
            TestHome.app.SwtichLocalVideo(true);
            mShotsView.gameObject.SetActive(true);
        }
        // After two seconds, the view is hidden again unless a freeze is active. Local video is
        // then switched off, the AR-switch flag is cleared, and RemoArConSrc.DoSwitchArCallBack is
        // called; OnStreamMessage stores deferred freezes in RemoArConSrc.SwitchArCallBack.
        yield return new WaitForSeconds(2);
        if (Global.Ins.DrawTouSrc.mDrawInScreen)
            mShotsView.gameObject.SetActive(false);
        TestHome.app.SwtichLocalVideo(false);
        Global.Ins.IsSwitchARMode = false;
        Global.Ins.RemoArConSrc.DoSwitchArCallBack();
    }

}
