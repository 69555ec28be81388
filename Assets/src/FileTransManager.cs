/*
 * Exchanges images, PDFs and 3D models with other participants and lets the local user place a
 * received model in the AR scene. Outgoing files are picked from the gallery, confirmed in the
 * shared Tips popup, uploaded synchronously and then announced with a "T=10" stream message.
 * Model, image and PDF sends from the choice buttons or ShowModelTipsById go out as "T=11".
 * Incoming messages are parsed by mRemoteSrc in OnStreamMessage and sent by T to the image list,
 * the freeze-screen shot view, the model downloader, the chat list or the video UI. A finished
 * model download parks the model under mModelARRoot. Update then runs a plane raycast until the
 * user places the model, and touch input rotates or moves the placed model. InitData must run
 * first, from Start, because every other method uses the UI objects it finds.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using TriLib;
using DG.Tweening;

public class FileTransManager : MonoBehaviour
{
    public Text mText;
    private string path;

    int mFileNum = 1;
    /// <summary>
    /// Built in the field initializer, so ServerMessManager.Ins and its HttpDN must exist when this
    /// component is created. Received images are fetched from here plus a date folder and the file
    /// name.
    /// </summary>
    string mImageUrl = ServerMessManager.Ins.HttpDN + "/Files/TrainWareFile/";
    /// <summary>
    /// The upload endpoint carries the user account in its query string, read once when the
    /// component is created.
    /// </summary>
    FileUpLoadClient.ServerFileHelper mSf = new FileUpLoadClient.ServerFileHelper(ServerMessManager.Ins.HttpDN + @"/MaterialManage/MaterialItemsData/UploadTempFile?userAccount=" + UserLoad.mUserAccount);

    [HideInInspector]
    public RemoteControlManager mRemoteSrc;

    GameObject mTipsUI;//发送文件提示ui
    GameObject mBlackUI;//发送文件提示ui
    GameObject mImage;//提示ui
    [HideInInspector]
    public List<FileTransManager.ImageInfo> mImageList = new List<FileTransManager.ImageInfo>();
    int mCurImageId = 0;


    Vector3 mStartTipsTextPos = Vector3.zero;
    //模型部分
    string mModelUrlPath { get => ServerMessManager.Ins.HttpDN!=null? ServerMessManager.Ins.HttpDN : ""; }
    /// <summary>
    /// While true, Update raycasts each frame to find a surface for the pending model; set by the
    /// receive prompt and PutAgain, cleared by PutModelOnTouch.
    /// </summary>
    bool mNeedCheckPlane = false;
    GameObject mModelLoadRoot;
    GameObject mModelChoiceGroup;
    //AR场景下的内容
    GameObject mModelARRoot;//ar环境下的模型
    public GameObject mPutModel;
    ModelControl mPutModelSrc;
    GameObject mPutModelUI;
    GameObject mPutModelBtn;
    bool mCanControlModel = false;

    MyAssetDownloader mModelLoader;//下载模型的载体

    /// <summary>
    /// Finds the child UI objects by name, hides them and wires their buttons. A renamed child
    /// makes Find return null and throws here.
    /// </summary>
    void InitData()
    {
        mTipsUI = transform.Find("Tips").gameObject;
        mBlackUI = transform.Find("Black").gameObject;
        mImage = transform.Find("Image").gameObject;
        mStartTipsTextPos = mTipsUI.transform.Find("Text").localPosition;
        mTipsUI.SetActive(false);
        mBlackUI.SetActive(false);
        mImage.SetActive(false);
        mImage.transform.Find("Close").GetComponent<Button>().onClick.AddListener(() => {
            mImage.SetActive(false);
        });
        mImage.transform.Find("Last").GetComponent<Button>().onClick.AddListener(() => {
            // Last and Next only move inside 0..mImageList.Count-1, so an empty list or the list
            // ends leave the current image as it is.
            if(mCurImageId > 0)
            {
                mCurImageId--;
                SetImageById(mCurImageId);
            }
        });
        mImage.transform.Find("Next").GetComponent<Button>().onClick.AddListener(() => {
            if (mCurImageId < mImageList.Count-1)
            {
                mCurImageId++;
                SetImageById(mCurImageId);
            }
        });
        transform.Find("ShowImage").GetComponent<Button>().onClick.AddListener(() => {
            OpenRecFile();
        });
        mModelLoader = GameObject.Find("ModelDownloader").GetComponent<MyAssetDownloader>();
        mModelLoader.OnLoadFinish = OnModelLoadFinish;
        mModelLoadRoot = transform.Find("ModelLoad").gameObject;
        mModelARRoot = GameObject.Find("ModelRoot");//ar环境
        mPutModelUI = transform.Find("PutModel").gameObject;
        mPutModelBtn= transform.Find("PutBtn").gameObject;
        mPutModelBtn.SetActive(false);
        mPutModelUI.SetActive(false);
        mPutModelBtn.GetComponent<Button>().onClick.AddListener(PutModelOnTouch);
        // Normal users get no model-sending UI. The early return also leaves mModelChoiceGroup
        // null for them, so OpenModPanle must not be reached in that case.
        if (TestHome.app != null)
        {
            if (TestHome.app.mUserType == (int)UserType.Normal)
            {
                mModelLoadRoot.SetActive(false);
                return;
            }
        }

        mModelChoiceGroup = mModelLoadRoot.transform.Find("ModelGroup").gameObject;
        mModelChoiceGroup.SetActive(false);
        mModelLoadRoot.transform.Find("ModelBtn").GetComponent<Button>().onClick.AddListener(()=>
        {
            OpenModPanle();
        });
        GameObject btnroot= mModelChoiceGroup.transform.Find("Group").gameObject;
        for(int i=0;i< btnroot.transform.childCount; i++)
        {
            // A copy of the loop variable is needed because a C# for-loop variable is shared by
            // all closures. The ids are 1-based, so child 0 sends id 1.
            int id = i + 1;
            btnroot.transform.GetChild(i).GetComponent<Button>().onClick.AddListener(()=> {
                ShowModelTipsById(id);
            });
        }

    }
    /// <summary>
    /// Shows the shared popup scaling in from zero over 0.6 s. With a null button name it becomes a
    /// two-second notice with no buttons. Otherwise both buttons run their optional callback and
    /// then close the popup.
    /// </summary>
    public void ShowTips(string _text,string _btnName=null, UnityEngine.Events.UnityAction _Onclick1=null, UnityEngine.Events.UnityAction _Onclick2 = null)
    {
        mTipsUI.SetActive(true);
        mTipsUI.transform.localScale = Vector3.zero;
        mTipsUI.transform.DOScale(Vector3.one, 0.6f);
        mBlackUI.SetActive(true);
        mTipsUI.transform.Find("Text").GetComponent<Text>().text = _text;
        //发送文件
        mTipsUI.transform.Find("Send/Text").GetComponent<Text>().text = _btnName;
        Button btn1 = mTipsUI.transform.Find("Close").GetComponent<Button>();
        Button btn2 = mTipsUI.transform.Find("Send").GetComponent<Button>();
        if (_btnName == null)
        {
            btn1.gameObject.SetActive(false);
            btn2.gameObject.SetActive(false);
            // In a notice the text is centred in place of the buttons; ResetTipsUI puts it back at
            // the position saved in InitData.
            mTipsUI.transform.Find("Text").transform.localPosition = Vector3.zero;
            Invoke("ResetTipsUI",2f);
            return;
        }
        // The popup buttons are reused by every prompt, so old listeners are cleared to stop
        // earlier actions firing again.
        btn1.onClick.RemoveAllListeners();
        btn2.onClick.RemoveAllListeners();
        btn1.onClick.AddListener(() => {
            if(_Onclick1!=null)
                _Onclick1();
            mTipsUI.SetActive(false);
            mBlackUI.SetActive(false);
        });
        btn2.onClick.AddListener(() => {
            if(_Onclick2 != null)
            _Onclick2();
            mTipsUI.SetActive(false);
            mBlackUI.SetActive(false);
        });
    }
    private void ResetTipsUI()
    {
        GameObject btn1 = mTipsUI.transform.Find("Close").gameObject;
        GameObject btn2 = mTipsUI.transform.Find("Send").gameObject;
        mTipsUI.transform.Find("Text").transform.localPosition = mStartTipsTextPos;
        mTipsUI.SetActive(false);
        mBlackUI.SetActive(false);
        btn1.SetActive(true);
        btn2.SetActive(true);
    }
    /// <summary>
    /// Confirms and then sends a T=11 message. Choice buttons pass only an id, giving "T=11;F=0"
    /// plus the id (id 3 gives "F=03"). A path and type give "T=11;F=path;S=type". Type 002 picks
    /// the image text and 005 the PDF text; any other value keeps the model text.
    /// </summary>
    public void ShowModelTipsById(int _id,string path="",string type="")
    {
        string s = "即将要发送模型";
        if (type=="002")
        {
            s = "即将要发送图片";
        }
        else if (type == "005")
        {
            s = "即将要发送PDF文件";
        }
        ShowTips(UserLoad.mLanguage.GetLangText(s), UserLoad.mLanguage.GetLangText("发送"), () =>
        {
            mTipsUI.SetActive(false);
            mBlackUI.SetActive(false);
        }, () =>
        {
            mTipsUI.SetActive(false);
            mBlackUI.SetActive(false);
            mModelChoiceGroup.SetActive(false);
            string msg = "T=11;F=0" + _id;
            if (path != "")
            {
                msg = "T=11;F=" + path + ";S=" + type;
            }
            //单位1发送文件后，自己和本组其他成员会显示某一状态
            if (type == "002" || type == "005")
            {
                // Type 002 and 005 sends also show the file-send state icon; model sends do not.
                Global.Ins.RemoteUIMan.ShowRemoteStateIcon((int)RemoteStateUIType.FileSendState);
            }

            TestHome.app.SendStreamMessage(mRemoteSrc.mDSID, msg);
            MyLog.Log("发送消息:" + msg);
            // Set only after the send button is pressed.
            mCanControlModel = true;
        });
    }
    //show tips
   void ShowModelRecTips()
    {
        MyLog.Log("收到新的模型，是否要查看展示");
        ShowTips(UserLoad.mLanguage.GetLangText("收到新的模型，是否要查看展示"), UserLoad.mLanguage.GetLangText("查看"), () =>
        {
            mTipsUI.SetActive(false);
            mBlackUI.SetActive(false);
        }, () =>
        {
            mTipsUI.SetActive(false);
            mBlackUI.SetActive(false);
            mPutModelUI.SetActive(true);
            mNeedCheckPlane = true;
        });
    }

    /// <summary>
    /// No range check here; the callers keep _id inside mImageList.
    /// </summary>
    void SetImageById(int _id)
    {
        mImage.GetComponent<Image>().sprite = mImageList[_id].spr;
        mImage.GetComponent<RectTransform>().sizeDelta = mImageList[_id].vec2;
    }
    /// <summary>
    /// Builds the date folder name as the year followed by a zero-padded month and day, so month 3,
    /// day 7 ends in "0307". It uses the receiver's local clock.
    /// </summary>
    string GetDateStr()
    {
        string monthPad = "";
        string dayPad = "";
        int y = System.DateTime.Now.Year;
        int month = System.DateTime.Now.Month;
        int day = System.DateTime.Now.Day;
        if (month < 10)
        {
            monthPad = "0";
        }
        if (day < 10)
        {
            dayPad = "0";
        }
        return y + monthPad + month + dayPad + day;
    }
    void Start()
    {
        InitData();
        // Makes sure the ImageCache folder exists under persistentDataPath before anything writes
        // to it.
        path = Application.persistentDataPath + "/ImageCache/";
        if (!System.IO.Directory.Exists(Application.persistentDataPath + "/ImageCache/"))
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/ImageCache/");
        }
    }

    void CheckPlatform()
    {
    }

    /// <summary>
    /// Both checks run every frame; each returns at once when plane search or the model tool is not
    /// active.
    /// </summary>
    private void Update()
    {
        CheckPlane();
        TouchControl();
    }
    #region ui
    public void OpenModPanle()
    {
        mModelChoiceGroup.SetActive(!mModelChoiceGroup.activeInHierarchy);
    }

    public void OpenRecFile()
    {
        mImage.SetActive(!mImage.activeInHierarchy);
        // The viewer is re-centred each time it is toggled, so a moved viewer reopens in the
        // middle.
        mImage.transform.localPosition = Vector3.zero;
    }

    #endregion
    #region 发送文件/图片
    public void TakeFile()
    {
        StartCoroutine(TakePhoto());
    }
    //开启弹窗，弹窗通过按钮执行上传文件
    public void BeforeUpload(string path)
    {
        mTipsUI.SetActive(true);
        mTipsUI.transform.localScale = Vector3.zero;
        mTipsUI.transform.DOScale(Vector3.one, 0.6f);
        mBlackUI.SetActive(true);
        mTipsUI.transform.Find("Text").GetComponent<Text>().text = UserLoad.mLanguage.GetLangText("文件") + ":" + path;
        //发送文件
        mTipsUI.transform.Find("Send/Text").GetComponent<Text>().text = UserLoad.mLanguage.GetLangText("发送");
        Button btn1 = mTipsUI.transform.Find("Close").GetComponent<Button>();
        Button btn2 = mTipsUI.transform.Find("Send").GetComponent<Button>();
        btn1.onClick.RemoveAllListeners();
        btn2.onClick.RemoveAllListeners();
        btn1.onClick.AddListener(() => {

            mTipsUI.SetActive(false);
            mBlackUI.SetActive(false);
        });
        btn2.onClick.AddListener(() => {

            mTipsUI.SetActive(false);
            mBlackUI.SetActive(false);
            UploadFile(path);
        });
        MyLog.Log("弹窗初始化完成");
    }
    //普通文件，图片
    public void UploadFile(string path, bool isShots = false)
    {

        string _result = "";
        string[] str = path.Split('.');
        string type = str[str.Length - 1];
        string _fileName = mFileNum + "." + type;
        mFileNum++;
        MyLog.Log("上传文件：" + _fileName);
        // The helper fills _result by reference before returning, so the JSON can be parsed
        // straight away on the same frame.
        mSf.UploadFiles(ref _result, path, _fileName);
        UploadResult uploadResult = JsonUtility.FromJson<UploadResult>(_result);
        mText.text = uploadResult.message;
        MyLog.Log("发送结果:" + uploadResult.message + ",isShots:" + isShots.ToString() + ",ShotsId:" + Global.Ins.ShortMSrc.mShotsId);
        if (uploadResult.state == "success")
        {
            SendFileMessage(_fileName, isShots);
        }
        Invoke("hideText", 2f);

    }

    //视频上传（通过WWW）的方法
    public void UploadMediaFileByWWW(string path, string code, string type1 = "视频项目1", string type2 = "类型A")
    {
        // Runs the coroutine on this component, so it stops if this object is disabled or
        // destroyed.
        StartCoroutine(ServerMessManager.Ins.UploadMediaFileByUWR(path, code, type1, type2));
    }






    public void hideText()
    {
        mText.text = "";
    }
    //show tips

    void ShowImageTips()
    {
        ShowTips(UserLoad.mLanguage.GetLangText("收到新的图片"), UserLoad.mLanguage.GetLangText("查看"), () =>
        {
            mTipsUI.SetActive(false);
            mBlackUI.SetActive(false);
        }, () =>
        {
            mTipsUI.SetActive(false);
            mBlackUI.SetActive(false);
            Global.Ins.UserTexFileMan.ShowTheNewImg();
        });
    }

    //获取图片
    IEnumerator TakePhoto(int maxSize = 512)
    {
        string pathstr = null;
        NativeGallery.Permission permission = NativeGallery.GetImageFromGallery((path) =>
        {
            pathstr = path;
            Debug.Log("Image path: " + path);

            if (path != null)
            {
                MyLog.Log("文件路径" + path);
                BeforeUpload(path);
            }
        }, "选择图片", "image/png", maxSize);
        yield return new WaitUntil(() => pathstr != null);
        MyLog.Log("Permission result: " + permission);
    }

    void TakeImage()
    {


    }

    //自定义方法加载网络图片，头像
    private IEnumerator DownloadImage(Image _ima, string _Url)
    {
        print("用WWW加载网络图片");
        WWW www = new WWW(_Url);
        yield return www;
        if (www != null && string.IsNullOrEmpty(www.error))
        {
            Texture2D _tex2d = www.texture;
            AddLoadImage(_tex2d, _ima);
        }
        print("end用WWW加载网络图片");
    }
    /// <summary>
    /// Copies the texture through PNG into a fresh sprite and fits it to the screen on the tighter
    /// axis. A 1000x500 image on 1920x1080 has ratio 2 ≥ 1.78, so f = 1.92 and the fitted size is
    /// 1920x960. The preview gets half (960x480) and the list entry 0.7 (1344x672).
    /// </summary>
    void AddLoadImage(Texture2D _tex, Image _ima)
    {
        float x = _tex.width;
        float y = _tex.height;
        Texture2D texture2D = new Texture2D(_tex.width, _tex.height, TextureFormat.ARGB32, false);
        texture2D.LoadImage(_tex.EncodeToPNG());
        Sprite spr = Sprite.Create(texture2D, new Rect(0, 0, x, y), new Vector2(0.5f, 0.5f));
        float f = 1;
        //图片比率取小的那个
        if (x / y >= (float)Screen.width / (float)Screen.height)
        {
            f = Screen.width / x;
        }
        else
        {
            f = Screen.height / y;
        }
        // The target image is only replaced while the viewer is closed, so an open viewer keeps
        // showing what the user is looking at.
        if (!mImage.activeInHierarchy)
        {
            _ima.sprite = spr;
            _ima.color = Color.white;
            _ima.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(x * f, y * f) * 0.5f;
        }

        mImageList.Add(new FileTransManager.ImageInfo(spr, new Vector2(x * f, y * f) * 0.7f));
        ShowImageTips();
    }

    /// <summary>
    /// Waits until CamView.SetCamTex has produced mCamTex. It then copies every pixel of mCamTex
    /// whose alpha is not zero onto mTexTemp, laying the overlay on the frame. The result is sized
    /// like AddLoadImage and added to the list. callBack runs after the image tips have been shown.
    /// </summary>
    public IEnumerator AddShotsImage(Action callBack)
    {
        CamView.SetCamTex();
        yield return new WaitUntil(() => CamView.mCamTex != null);
        float x = CamView.mTexTemp.width;
        float y = CamView.mTexTemp.height;
        Texture2D texture2D = new Texture2D(CamView.Texture.width, CamView.Texture.height, TextureFormat.ARGB32, false);
        for (int i = 0; i < x; i++)
        {
            for (int j = 0; j < y; j++)
            {
                if (CamView.mCamTex.GetPixel(i, j).a != 0)
                {
                    CamView.mTexTemp.SetPixel(i, j, CamView.mCamTex.GetPixel(i, j));
                }
            }
        }
        CamView.mTexTemp.Apply();
        // LoadImage resizes texture2D to the PNG's own size, so its starting size does not matter.
        texture2D.LoadImage(CamView.mTexTemp.EncodeToPNG());
        Sprite spr = Sprite.Create(texture2D, new Rect(0, 0, x, y), new Vector2(0.5f, 0.5f));
        float f = 1;
        //图片比率取小的那个
        if (x / y >= (float)Screen.width / (float)Screen.height)
        {
            f = Screen.width / x;
        }
        else
        {
            f = Screen.height / y;
        }
        if (!mImage.activeInHierarchy)
        {
            Image _im = mImage.GetComponent<Image>();
            _im.sprite = spr;
            _im.color = Color.white;
            _im.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(x * f, y * f) * 0.5f;
        }
        mImageList.Add(new FileTransManager.ImageInfo(spr, new Vector2(x * f, y * f) * 0.7f));
        ShowImageTips();
        callBack();
    }

    //加载本地图片
    private IEnumerator LoadLocalImage(Image _ima, string _Url)
    {
        WWW www = new WWW(_Url);
        yield return www;
        if (www != null && string.IsNullOrEmpty(www.error))
        {
            Texture2D _tex2d = www.texture;


        }
    }


    //加载网络图片
    public void SetAsyncImage(Image _ima, string _Url, Texture2D tex = null)
    {
        if (_ima == null)
        {
            _ima = mImage.GetComponent<Image>();
        }
        if (tex != null)
        {
            AddLoadImage(tex, _ima);
            return;
        }
        StartCoroutine(DownloadImage(_ima, _Url));
    }


    //发送文件消息
    private void SendFileMessage(string _fileName, bool isShots = false)
    {
        // D carries the freeze-screen shot id for shots and 0 otherwise; the receiver uses D == 0
        // to file the image as an ordinary one.
        string str = "T=10;F=" + _fileName;
        if (isShots)
        {
            str += ";D=" + Global.Ins.ShortMSrc.mShotsId;
        }
        else
        {
            str += ";D=0";
        }
        int _result = TestHome.app.SendStreamMessage(mRemoteSrc.mDSID, str);
        MyLog.Log(_result + "发送图片：" + _fileName + ",isShots:" + isShots.ToString() + ",ShotsId:" + Global.Ins.ShortMSrc.mShotsId);
    }
    //收到文件消息

    public void OnStreamMessage(uint _userId, int streamId, string data, int length)
    {
        RemoteControlManager.MesData md = mRemoteSrc.GetMesData(data);
        if (md.T >= (int)CommandCode.UpLoadFile)
        {
            MyLog.ClearLog("接收到消息：" + data);
        }
        switch (md.T)
        {
            case (int)CommandCode.UpLoadFile://"10":
                MyLog.Log("接收到图片：" + md.F);

                Image m_im = mImage.GetComponent<Image>();
                string url = mImageUrl + GetDateStr() + "/" + md.F;

                if (md.D == 0)//如果是普通文件
                {
                    MyLog.Log("下载到图片列表");
                    SetAsyncImage(m_im, url);

                }
                else//如果是冻屏截图
                {
                    MyLog.Log("下载到冻屏图片");
                    StartCoroutine(Global.Ins.ShortMSrc.ShowShotsFS(url, md.D));
                }

                break;
            case (int)CommandCode.DownLoadFile://"11":
                // Operators never act on T=11, so they do not load received models or files.
                if (Global.Ins.mUserType == (int)UserType.Operator)
                    return;
                string loadPath = "";
                string fileUrl = "";
                //通过文件编码哈希表寻找是否含有该编码，如果没有，则直接从服务器下载模式
                if (FindObjectOfType<SYFileViewManager>().FileDic.ContainsKey(md.F))
                {
                    loadPath = FindObjectOfType<SYFileViewManager>().FileDic[md.F].Url;
                    fileUrl = loadPath;
                }
                else
                {
                    loadPath = ServerMessManager.Ins.GetFileInfo(md.F).Replace('\\','/');
                    fileUrl = mModelUrlPath + loadPath;
                }
                if (md.S == "001" || md.S == "003")
                {
                    mModelLoader.OnLoad(fileUrl, false);
                    MyLog.Log("下载模型：" + fileUrl);
                }
                else if (md.S == "002" || md.S == "004")
                {
                    MyLog.Log("下载到图片列表");
                    // Falls back to this default label when the sender's user id has no entry in
                    // mUserNameDic.
                    string nickname = "远端用户";//默认的标记
                    if (Global.Ins.mUserNameDic.ContainsKey(_userId))
                    {
                        nickname = Global.Ins.mUserNameDic[_userId];
                    }
                    Global.Ins.ChatUIMan.AddImgItem(fileUrl, nickname, true);
                }
                else if (md.S == "005")
                {
                    string nickname = "远端用户";//默认的标记
                    if (Global.Ins.mUserNameDic.ContainsKey(_userId))
                    {
                        nickname = Global.Ins.mUserNameDic[_userId];
                    }
                    Global.Ins.ChatUIMan.AddPdfItem(fileUrl, nickname, true);
                }
                break;

            //修改视频播放UI适配类型
            case 15:
                //说明不是Ar模式  没有视频的情况
                if (null == GameObject.Find("PlaneRawImage"))
                {
                    break;
                }
                MyLog.Log($"切换视频UI尺寸 type={md.D}");
                GameObject.Find("PlaneRawImage").GetComponent<AdaptationVideoUI>().SwitchUISize(md.D);

                break;
            default:
                break;
        }
    }




    #endregion

    #region 模型载入
    /// <summary>
    /// Takes the loaded model from the downloader and parks it at the origin of mModelARRoot. It
    /// adds a ModelControl and starts SwitchModelMate(true), then hides the model until a plane is
    /// found and asks the user whether to view it.
    /// </summary>
    void OnModelLoadFinish()
    {
        MyLog.Log("模型下载完成");
        mPutModel = mModelLoader.LoadModel;
        mPutModel.transform.parent = mModelARRoot.transform;
        mPutModel.transform.localPosition = Vector3.zero;
        mPutModelSrc = mPutModel.AddComponent<ModelControl>();
        StartCoroutine(mPutModelSrc.SwitchModelMate(true));
        mPutModel.SetActive(false);
        ShowModelRecTips();
    }

    #endregion
    #region AR放置模型

    /// <summary>
    /// Casts a ray through the screen centre. If it hits a collider tagged "plane", the AR root
    /// moves to the hit point, the model and put button appear, and the model is scaled by
    /// distance. Any other hit, or a miss, hides the model and shows the placement hint again.
    /// </summary>
    void CheckPlane()
    {
        if (!mNeedCheckPlane)
            return;
        Ray ray = Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2, Screen.height / 2));
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.collider.tag == "plane")
            {
                mModelARRoot.transform.position = hit.point;
                mPutModelBtn.SetActive(true);
                mPutModelUI.SetActive(false);
                mPutModel.SetActive(true);

                SetCubeSizeByDis(0.5f, 3f, 0.2f, 1f);
                return;
            }
        }
        mPutModelBtn.SetActive(false);
        mPutModelUI.SetActive(true);
        mPutModel.SetActive(false);
    }
    /// <summary>
    /// Clamps the camera distance to [minDis, maxDis] and maps it linearly to a scale. With 0.5–3
    /// and 0.2–1, a distance of 1.75 gives f = 0.5 and s = 0.6, times mStartScale. At or past
    /// either limit the condition fails, so the model keeps its last scale.
    /// </summary>
    void SetCubeSizeByDis(float minDis,float maxDis,float minScale,float maxScale)
    {
       float dis= Vector3.Distance(mPutModel.transform.position, Camera.main.transform.position);
        if (dis >= maxDis)
        {
            dis = maxDis;
        }
        if (dis <= minDis)
        {
            dis = minDis;
        }
        if (dis < maxDis && dis > minDis)
        {
            float f = (dis - minDis) / (maxDis - minDis);
            float s = minScale + f * (maxScale - minScale);
            mPutModel.transform.localScale = Vector3.one * mPutModelSrc.mStartScale * s;
            mPutModelSrc.SetModelHeight();
        }
    }
    /// <summary>
    /// Ends plane search and unparents the model so it stays in world space when the AR root moves.
    /// It then starts SwitchModelMate(false), hands the model and DrawTouSrc.LineRoot to
    /// SignMapping.GetScr, and turns on the model's UI.
    /// </summary>
    void PutModelOnTouch()
    {
        mNeedCheckPlane = false;
        mPutModelBtn.SetActive(false);
        mPutModelUI.SetActive(false);
        StartCoroutine(mPutModelSrc.SwitchModelMate(false));
        mPutModelSrc.mIsInScreen = true;
        mPutModel.transform.parent = null;
        SignMapping.GetScr(mPutModel, Global.Ins.DrawTouSrc.LineRoot);
        mPutModelSrc. SetModelUIActive(true);
    }

    /// <summary>
    /// Undoes placement: the model goes back under the AR root with its UI off and
    /// SwitchModelMate(true), and plane search restarts.
    /// </summary>
    public void PutAgain()
    {
        mPutModel.transform.parent = mModelARRoot.transform;
        mPutModel.transform.localPosition = Vector3.zero;
        mPutModelSrc = mPutModel.GetComponent<ModelControl>();
        mPutModelSrc.SetModelUIActive(false);
        StartCoroutine(mPutModelSrc.SwitchModelMate(true));
        mNeedCheckPlane = true;
        mPutModelSrc.mIsInScreen = false;
    }

    #endregion
    float mlastTouchTime = 0f;
    /// <summary>
    /// Zero means no drag is in progress. It is set on the first touched frame and cleared on
    /// release, so each gesture measures from its own start.
    /// </summary>
    Vector3 mLastDTouCenter = Vector3.zero;


    /// <summary>
    /// Works only with the MODEL draw tool and never for operators. Two fingers rotate about Y and
    /// one finger or the mouse moves the model in world space. Changes are applied at most every
    /// 0.1 s.
    /// </summary>
    void TouchControl()
    {
        if (Global.Ins.DrawTouSrc.m_currentTool != CDrawLineForTouch.CURRENTTOOL.MODEL)
        {
            return;
        }
        if (TestHome.app.mUserType == (int)UserType.Operator)
        {
            return;
        }
        //双指旋转
        if (Input.GetMouseButton(0) && Input.touchCount == 2)
        {
            // The gesture is tracked by the midpoint of the two touches, so only their shared
            // sideways motion turns the model.
            Vector3 t = (Input.touches[0].position + Input.touches[1].position) / 2f;
            if (mLastDTouCenter == Vector3.zero)
            {
                mLastDTouCenter = t;
                mlastTouchTime = Time.time;
            }
            // Rotation is applied at most every 0.1 s, and the delta is measured from the centre
            // where it was last applied. A 50 px move to the left turns the model 10° about Y.
            if (Time.time - mlastTouchTime > 0.1f)
            {
                float k = (mLastDTouCenter.x - t.x) / 5f;
                mPutModel.transform.Rotate(0, k, 0);
                mlastTouchTime = Time.time;
                mLastDTouCenter = t;
            }


        }
        //单指控制在xz平面平移
        else if (Input.GetMouseButton(0) && Input.touchCount <= 1)
        {
            Vector3 t = Input.mousePosition;
            MyLog.Log("发送间隔：" + (Time.time - mlastTouchTime));
            if (mLastDTouCenter == Vector3.zero)
            {
                mLastDTouCenter = t;
                mlastTouchTime = Time.time;
            }
            if (Time.time - mlastTouchTime > 0.1f)
            {
                Vector2 temp = t - mLastDTouCenter;
                // Screen movement maps to world movement along the camera's horizontal axes at
                // 1/1000 unit per pixel. A 100 px drag to the right moves the model 0.1 units
                // along GetDirX.
                Vector3 moveValue = GetCamHorDir.Instance.GetDirX() * temp.x / 1000f + GetCamHorDir.Instance.GetDirZ() * temp.y / 1000f;
               mPutModel.transform.Translate(moveValue, Space.World);
                mlastTouchTime = Time.time;
                mLastDTouCenter = t;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            MyLog.ClearLog("touchCount==" + Input.touchCount);
        }
        if (Input.GetMouseButtonUp(0))
        {
            mLastDTouCenter = Vector3.zero;
            MyLog.Log("抬起");
        }

    }
    /// <summary>
    /// A sprite paired with the display size it is shown at in the viewer, the 0.7 screen-fitted
    /// size worked out when it was added.
    /// </summary>
    public class ImageInfo
    {
        public Sprite spr;
        public Vector2 vec2;
        public ImageInfo(Sprite _s, Vector2 _v)
        {
            spr = _s;
            vec2 = _v;
        }
    }


    /// <summary>
    /// JsonUtility fills public fields by name, so these names must match the keys in the upload
    /// response; missing keys keep the empty defaults.
    /// </summary>
    class UploadResult
    {
        public string state = "";
        public string message = "";
        public string data = "";
        public string attachment = "";
    }
}
