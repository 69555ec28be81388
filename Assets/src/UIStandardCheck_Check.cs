/*
 * Runs a step-by-step inspection with the device camera and uploads the result. Show takes the
 * step list, builds one StandardCheckStep_UI per step in _listData and starts or resumes the
 * camera. Each StandardCheckStep_UI is also a row of _listImg, so the selected row's index
 * addresses _listData. Selecting a row raises "UIStandardCheck_Check_SelectItem", which ItemChange
 * handles to show that step's text, reference image and status. Taking a photo or changing the
 * status raises "UIStandardCheck_Check_RefreshItem" so the selected row redraws itself and selects
 * again. Upload needs a photo for every step, then posts the JPEGs as a form with the check data
 * as escaped JSON in the query.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Android;
using System;

public class UIStandardCheck_Check : UIBase
{
    public const string NAME = "UIStandardCheck_Check";
    private Button _btnClose;
    private Button _btnBack;

    private Text _textStepName;
    private Text _textStepDesc;
    private Image _imgStep;

    private UIList _listImg;
    private  Transform _transPanelToggle;
    private Toggle _toggleNormal;
    private InputField _inputDesc;
    private Button _btnPre;
    private Button _btnNext;

    private Button _btnPhoto;
    private Button _btnUpload;

    private RawImage _rawImgCamera;

    /// <summary>
    /// Kept in the same order as the rows of _listImg, so IndexSelected can be used as an index
    /// here.
    /// </summary>
    private List<StandardCheckStep_UI> _listData = new List<StandardCheckStep_UI>();
    /// <summary>
    /// Set by UIStandardCheck_Search before this window opens; ClkBtnUpload reads it as a
    /// StandardCheck, and DeviceID as the checked device number.
    /// </summary>
    public static object StandardCheck;
    public static string DeviceID;

    WebCamTexture _webCamTexture;
    private AspectRatioFitter _fit;

    /// <summary>
    /// URL of the step reference image being loaded, kept so the load can be stopped when another
    /// step is chosen.
    /// </summary>
    string _imgUrl = "";

    private string UploadStandardCheckInfoAPI = "/UploadStandardCheckInfo";

    /// <summary>
    /// Becomes true only once the camera is delivering frames; ClkBtnPhoto does nothing before
    /// that.
    /// </summary>
    bool _isCamOk = false;

    private void Awake()
    {


        _btnClose = TransformEx.FindInChildren(transform, "BtnClose").GetComponent<Button>();
        _btnBack = TransformEx.FindInChildren(transform, "BtnBack").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _btnBack.onClick.AddListener(ClkBtnBack);


        var panelStepInfo= TransformEx.FindInChildren(transform, "PanelStepInfo");
        _textStepName=TransformEx.FindInChildren(panelStepInfo, "TextStepName").GetComponent<Text>();
        _textStepDesc=TransformEx.FindInChildren(panelStepInfo, "TextStepDesc").GetComponent<Text>();
        _imgStep=TransformEx.FindInChildren(panelStepInfo, "ImgStep").GetComponent<Image>();
        
        _listImg=TransformEx.FindInChildren(transform, "ListImg").gameObject.AddComponent<UIList>();

        _transPanelToggle=TransformEx.FindInChildren(transform, "PanelToggle");
        
        _toggleNormal = TransformEx.FindInChildren(_transPanelToggle,"ToggleNormal").GetComponent<Toggle>();


        _inputDesc=TransformEx.FindInChildren(transform, "InputDesc").GetComponent<InputField>();
        _btnPhoto=TransformEx.FindInChildren(transform, "BtnPhoto").GetComponent<Button>();
        _btnPre=TransformEx.FindInChildren(transform, "BtnPre").GetComponent<Button>();
        _btnNext=TransformEx.FindInChildren(transform, "BtnNext").GetComponent<Button>();


        _toggleNormal.onValueChanged.AddListener(ToggleNormalChange);
        _btnPhoto.onClick.AddListener(ClkBtnPhoto);
        _btnPre.onClick.AddListener(ClkBtnPre);
        _btnNext.onClick.AddListener(ClkBtnNext);

        
        _rawImgCamera=TransformEx.FindInChildren(transform,"RawImgCamera").GetComponent<RawImage>();
        
        _inputDesc.onValueChanged.AddListener(InputValueChanged);
        
        _btnUpload=TransformEx.FindInChildren(transform, "BtnUpload").GetComponent<Button>();

        _btnUpload.onClick.AddListener(ClkBtnUpload);
       

    }

 
    private void ClkBtnUpload()
    {

        // Upload is refused while any step has no photo.
        foreach (var item in _listData)
        { 
            if (item.tex == null)
            {

                Alert.Show("点检未完成！");
                return;

            }
        }

            StandardCheck stand = StandardCheck as StandardCheck;
            string jsonstring = "";
             UploadStandardCheckEntity up = new UploadStandardCheckEntity();
             up.checkStandardId=stand.F_Id;
             up.checkCode=stand.F_CheckCode;
             up.checkName=stand.F_CheckName;
             up.checkDeviceNo= DeviceID;
             // Local time in the current culture's default format.
             up.checkTime=DateTime.Now.ToString();
             up.checkSerialNo=stand.F_CheckSerialNo;
             up.userUniqueCode= DataManager.userInfo.F_UniqueCode;


            List<string> fileName = new List<string>();
            List<byte[]> dataList = new List<byte[]>();
           
              
            int i=0;
            foreach (var item in _listData)
            {

                byte[] bytes = item.tex.EncodeToJPG();
                
                // File names follow the list position, step1.jpg, step2.jpg and so on, not the
                // step numbers from the server.
                fileName.Add("step"+(i+1)+".jpg");
                dataList.Add(bytes);

                i++;


            }


            up.stepStatus="";
            up.stepExceptionReasons="";

            // The separator is empty before the first step, so three steps give three entries
            // joined by two pipes, the layout that StandardCheckLogListItem.InitStepInfo splits. A
            // description is sent even for a step marked normal, if text was typed before
            // switching.
            string split = "";

            foreach (var item in _listData)
            {
                
                up.stepStatus =up.stepStatus +split+ (item.isNormal == true ? "正常" : "异常");

                up.stepExceptionReasons =up.stepExceptionReasons+split+item.desc;
                split="|";
                    
            }

            jsonstring=JsonUtility.ToJson(up);

            // The JSON is escaped to go in the query string; the images go in the form body.
            jsonstring="?checkJson="+UnityWebRequest.EscapeURL(jsonstring);

            Tips.Show("上传点检数据...");

            StartCoroutine(UploadStandardCheckInfo(fileName,dataList,jsonstring));
        
    }

    /// <summary>
    /// Runs as a coroutine started by ClkBtnUpload. fileName and dataList must have the same
    /// length, since they are paired by index.
    /// </summary>
    public  IEnumerator UploadStandardCheckInfo(List<string> fileName , List<byte[]> dataList,string jsonParam)
    {
        // The "&uid=" joint works because jsonParam already begins with "?".
        var url=ServerManager.HttpDomName+UploadStandardCheckInfoAPI+jsonParam+"&uid="+DataManager.userInfo.F_UniqueCode;
        
       
        WWWForm form = new WWWForm();
        for (int i = 0; i < fileName.Count; i++)
        {
            // Every image uses the same field name, "image", and they are added in step order.
            form.AddBinaryData("image", dataList[i],fileName[i]);
        }

        using (UnityWebRequest uwr = UnityWebRequest.Post(url,form))
        {
           
            uwr.SetRequestHeader("authToken",ServerManager.DefaultToken);
            uwr.SendWebRequest();
        
            // Yields each frame until the request ends, logging upload progress.
            while (!uwr.isDone) //没有加载完成时
            {
                Debug.Log(uwr.uploadProgress); //打印log
                yield return 1;
            }
        
            if (uwr.isDone) //是否加载完成
            {
                Debug.Log("上传结束");
            }
        
            // On success the alert's callback closes the window and yield break skips the failure
            // alert. On failure the window stays open with all photos kept, so upload can be tried
            // again.
            if (uwr.isNetworkError || uwr.isHttpError)     
            {
                Debug.Log("上传失败");
                Debug.Log(uwr.error);
        
            }
            else
            {
        
                Debug.Log("上传成功");
                Debug.Log(uwr.downloadHandler.text);

                Tips.Hide();
                var handleAction = new Action(() =>
                {

                    Hide();
                });
                Alert.Show("上传成功",handleAction);
                yield break;
            }
            Tips.Hide();
            Alert.Show("上传失败！");

        }
        
    }

    /// <summary>
    /// The typed text goes to the selected step, whatever its status.
    /// </summary>
    private void InputValueChanged(string str)
    {
        
        int index =_listImg.IndexSelected();
        _listData[index].desc=_inputDesc.text;
    }

    /// <summary>
    /// Handler for the select event raised by the row items. The header shows the server step
    /// number over the total count, for example "Step 2/5".
    /// </summary>
    private void ItemChange(object obj)
    {
        StandardCheckStep_UI info=obj as StandardCheckStep_UI;
        _textStepName.text = "Step " + info.index + "/" + _listData.Count;
        _textStepDesc.text = info.F_StepText;
        _imgStep.gameObject.SetActive(false);
        
        // Stops the previous step's reference image load, so a late callback cannot show the wrong
        // picture.
        if (!string.IsNullOrEmpty(_imgUrl))
        {
            ResLoadManager.StopLoadRes(_imgUrl, LoadStepImgOK);
        }
        _imgUrl = ServerManager.HttpDN+info.F_StepImagePath.Replace('\\', '/');
        ResLoadManager.LoadRes(_imgUrl, LoadStepImgOK,ResType.Texture);

        // Status controls appear only after the step has a photo. SetIsOnWithoutNotify keeps
        // ToggleNormalChange from running while a step is merely being shown, because it would
        // raise the refresh event again.
        if (info.tex != null)
        {
            _transPanelToggle.gameObject.SetActive(true);

            _inputDesc.text=info.desc;
            _inputDesc.gameObject.SetActive(!info.isNormal);


            if (info.isNormal)
            {
                _toggleNormal.SetIsOnWithoutNotify(true);
            }
            else
            {
                _toggleNormal.SetIsOnWithoutNotify(false);
            }
        }
        else
        {
            _transPanelToggle.gameObject.SetActive(false);
        }
     
    }

    /// <summary>
    /// On failure the reference image stays hidden, as ItemChange left it.
    /// </summary>
    private void LoadStepImgOK(bool succ, object obj)
    {

        if (succ)
        {
            _imgStep.gameObject.SetActive(true);
            _imgStep.sprite = obj as Sprite;
            ImgUtils.AutoSizeByParent(_imgStep);

        }

    }

    /// <summary>
    /// Listens only while the window is active.
    /// </summary>
    private void OnEnable()
    {
        EventCenter.AddEventListener("UIStandardCheck_Check_SelectItem", ItemChange);    
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("UIStandardCheck_Check_SelectItem", ItemChange);    
    }
    /// <summary>
    /// Copies a GPU-side texture, such as the camera feed, into a readable Texture2D. Blit draws it
    /// into a temporary render texture, and ReadPixels then reads from whichever render texture is
    /// active. For that reason the active one is switched first and then put back before the
    /// temporary one is released.
    /// </summary>
    Texture2D TextureToTexture2D(Texture texture)
    {
        Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
        RenderTexture currentRT = RenderTexture.active;
        RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 32);
        Graphics.Blit(texture, renderTexture);
        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        texture2D.Apply();
        RenderTexture.active = currentRT;
        RenderTexture.ReleaseTemporary(renderTexture);
        return texture2D;
    }


    /// <summary>
    /// Returns a copy turned a quarter turn at half resolution by reading every second pixel in
    /// both axes. For 1280x720 input the result is 360x640, and source pixel (i, j) goes to (j/2,
    /// (1278 - i)/2), so (0, 0) lands at (0, 639).
    /// </summary>
    private  Texture2D TextureRotete(Texture2D Tex)
    {
        Texture2D NewTex = new Texture2D(Tex.height/2, Tex.width/2);
        for (int i=0; i<Tex.width-2; i=i+2)
        {
            for (int j=0; j<Tex.height-2; j=j+2)
            {
                Color C = Tex.GetPixel(i,j);
                NewTex.SetPixel(j/2, (Tex.width-2-i)/2, C);
            }
        }
        NewTex.Apply();
        return NewTex;
    }
   private  void ClkBtnPhoto()
    {
        // Does nothing until OpenCamera or Show has set _isCamOk.
        if (!_isCamOk)
        {
            Debug.LogError("adasfasdf");
            return;
        }

        Texture2D tex =TextureToTexture2D(_rawImgCamera.texture);
        Texture2D _tex = TextureRotete(tex);
        // Only the rotated copy is kept; the full-size intermediate is destroyed at once.
        Destroy(tex);
        
        int index =_listImg.IndexSelected();
        
        // A retaken photo replaces the old texture, which is destroyed to free it.
        if (_listData[index].tex != null)
        {
            Destroy(_listData[index].tex);
        }
        _listData[index].tex=_tex;


        // Only the selected row responds; it redraws and raises the select event, which updates
        // the status panel through ItemChange.
        EventCenter.DispatchEvent("UIStandardCheck_Check_RefreshItem");


    }

    private void ClkBtnPre()
    {
        // Stops at the first step; there is no wrap-around.
        int index =_listImg.IndexSelected();
        if (index <= 0)
        {
            return;
        }
        _listImg.SelectItemByIndex(index - 1);
    }
    private void ClkBtnNext()
    {

        int index =_listImg.IndexSelected();
        // Stops at the last step.
        if (index >= _listData.Count-1)
        {
            return;
        }
        _listImg.SelectItemByIndex(index+1);
    }
    private void ToggleNormalChange(bool value)
    {
        Debug.LogError("normal changed"+value.ToString());
        int index =_listImg.IndexSelected();
        // Only an abnormal step shows the description field.
        _listData[index].isNormal=value;
        _inputDesc.gameObject.SetActive(!value);
        EventCenter.DispatchEvent("UIStandardCheck_Check_RefreshItem");

    }

    IEnumerator OpenCamera() //开启摄像头
    {
        // On Android the camera permission is requested if missing, and the coroutine then waits
        // one frame at a time until it is granted.
        if (!Permission.HasUserAuthorizedPermission(UnityEngine.Android.Permission.Camera))
        {
            Permission.RequestUserPermission(UnityEngine.Android.Permission.Camera);
            while (!Permission.HasUserAuthorizedPermission(Permission.Camera))
            {
                yield return 0;
            }
        }
        else
        {
            yield return 0;
        }
        // 获取第一个摄像头的名字
        string deviceName = WebCamTexture.devices[0].name;

        // 实例化WebCamTexture
        _webCamTexture = new WebCamTexture(deviceName);
        // These sizes are only a request to the device; the real size is read from the texture
        // later.
        _webCamTexture.requestedHeight = Screen.height;
        _webCamTexture.requestedWidth = Screen.width;

       

        // 开始捕获
        _webCamTexture.Play();

        // 将捕获到的画面显示在RawImage控件上

        yield return new WaitUntil(() => _webCamTexture.width > 64);
        // Reached after the texture reports a width above 64, so the feed is shown and photos are
        // allowed only once real frames arrive.
        _rawImgCamera.texture = _webCamTexture;
         _isCamOk=true;
    }


    public override void Show(object obj = null)
    {
        base.Show(obj);

        // An existing camera texture is resumed; only the first opening creates one through
        // OpenCamera.
        _isCamOk=false;

        if (_webCamTexture != null)
        {
            _isCamOk=true;
            _webCamTexture.Play();
        }
        else
        {
            StartCoroutine(OpenCamera());
        }


        _imgUrl = "";

        // Every step starts with no photo, normal status and an empty description, and its
        // displayed number is the server's F_StepNum.
        List<StandardCheckStep> list = obj as List<StandardCheckStep>;

        _listData.Clear();

        foreach (var item in list)
        {

            StandardCheckStep_UI _item=new StandardCheckStep_UI();
            _item.isNormal=true;
            _item.desc="";
          
            _item.F_StepText=item.F_StepText;
            _item.F_StepImagePath=item.F_StepImagePath;
            _item.index=item.F_StepNum;
            _item.tex=null;
            _listData.Add(_item);

        }

        _listImg.SetData<UIStandardCheck_Check_ImgItem>(_listData);
        // Selecting the first row makes it raise the select event, which fills the step panel
        // through ItemChange.
        _listImg.SelectItemByIndex(0);
    }
    private void ClkBtnBack()
    {
        Hide();
    }
    /// <summary>
    /// Stops the camera but keeps the texture, so the next Show only resumes it.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        if (_webCamTexture != null)
        {
            _webCamTexture.Stop();
        }

    }

    /// <summary>
    /// Close also hides the search window and the standard-check window; back only hides this one.
    /// </summary>
    private void ClkBtnClose()
    {

        Hide();
        UIManager.Hide("UIStandardCheck");
        UIManager.Hide("UIStandardCheck_Search");
    }
}
