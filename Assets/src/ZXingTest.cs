/*
 * Runs a QR scanner from the camera. Start fits a background plane to the view and wires up the
 * buttons, OnEnable opens or resumes the webcam, and a loop polls a scanner until it finds a code.
 * The code goes to a server from a Task, and the reply fills a result panel. Logout hides the
 * parent object, which stops the camera and the coroutines.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;
/// <summary>
/// 二维码逻辑
/// </summary>
public class ZxingTest : MonoBehaviour
{
    private BarcodeReader barcodeReader = new BarcodeReader();
    public Action LogoutAct;
    /// <summary>
    /// Created once in OpenCamera and reused; later enables only call Play on it.
    /// </summary>
    private WebCamTexture tex;
    [SerializeField]
    RawImage mRaw;
    [SerializeField]
    RectTransform mRectTran;
    [SerializeField]
    RawImage mTestImg;
    Texture2D mTexture;
    Rect mRect;
    public MeshRenderer mPlane;

    private Camera mCam;
    [SerializeField]
    private UnityEngine.UI.Text mResult;
    private Transform mResultRoot;
    [SerializeField]
    private Button mLogoutBtn;

    public QRcodeScanning _QRCodeScanning;
    // Start is called before the first frame update
    void Start()
    {
        SetPlaneTranToFullScreen(mPlane.gameObject, 100.0F);
        mRectTran.gameObject.SetActive(false);
        mPlane.gameObject.SetActive(false);
        InitBtn();


    }

    private void OnEnable()
    {
        // The first enable opens the camera, and OpenCamera starts the scan itself. Later enables
        // resume the existing texture and restart the scan loop that OnDisable stopped.
        if (tex == null)
            StartCoroutine(OpenCamera());
        else
        {
            tex.Play();
            StartCoroutine(StartScan());
        }
    }

    private void OnDisable()
    {
        if (tex != null)
            tex.Stop();
        mResultRoot.gameObject.SetActive(false);
        StopAllCoroutines();
    }

    /// <summary>
    /// 打开相机
    /// </summary>
    /// <returns></returns>
    IEnumerator OpenCamera()
    {
        if (Permission.HasUserAuthorizedPermission(Permission.Camera) == false)
        {
            Permission.RequestUserPermission(Permission.Camera);
            // Polls once per frame and goes on only after the permission is granted. The else
            // branch also waits one frame.
            while (Permission.HasUserAuthorizedPermission(Permission.Camera) == false)
            {
                yield return 0;
            }
        }
        else
        {
            yield return 0;
        }
        // Uses the first listed device and asks for frames the size of the screen.
        string deviceName = WebCamTexture.devices[0].name;
        tex = new WebCamTexture(deviceName);
        tex.requestedHeight = Screen.height;
        tex.requestedWidth = Screen.width;
        tex.Play();
        // The plane and the scan frame are shown only once the texture reports a width above 64.
        yield return new WaitUntil(() => (tex.width > 64));
        mPlane.gameObject.SetActive(true);
        mRectTran.gameObject.SetActive(true);
        mPlane.material.mainTexture = tex;
        StartCoroutine(StartScan());
    }

    /// <summary>
    /// 开始扫描
    /// </summary>
    /// <returns></returns>
    IEnumerator StartScan()
    {
        bool bScan = false;
        while (!bScan)
        {
            yield return new WaitForSeconds(0.75f);
            // A new GetQRCode coroutine starts every 0.75 s without waiting for the previous one.
            // The first non-null result ends the loop.
            StartCoroutine(_QRCodeScanning.GetQRCode((result) =>
            {
                if (result != null)
                {
                    bScan = true;
                    ShowResult(result);
                }
            }));
        }
    }


    /// <summary>
    /// 设置背景铺满整个屏幕
    /// </summary>
    /// <param name="_go"></param>
    private void SetPlaneTranToFullScreen(GameObject _go,float _z)
    {       
        // Needs a Camera on this object. The plane becomes the camera's child, turned a quarter
        // turn about z.
        mCam = GetComponent<Camera>();
        _go.transform.parent = mCam.transform;
        _go.transform.localEulerAngles = new Vector3(0, 0, -90);
        Vector3 savedEuler = mCam.transform.eulerAngles;
        // The camera's rotation is zeroed during the measurement so the corner differences lie
        // along x and y. It is restored afterwards.
        mCam.transform.eulerAngles = Vector3.zero;
        //计算在Z距离下，求出屏幕宽高
        Vector3 v0 = mCam.ScreenToWorldPoint(new Vector3(0, 0, _z));
        Vector3 v2 = mCam.ScreenToWorldPoint(new Vector3(Screen.width, 0, _z));
        Vector3 v1 = mCam.ScreenToWorldPoint(new Vector3(0, Screen.height, _z));

        float screenWidth = Mathf.Abs(v2.x - v0.x);
        float screenHeight = Mathf.Abs(v1.y - v0.y);
        // Width and height are swapped because of the -90° turn. For example, a 60 × 107 view
        // gives a scale of (107, 60, 1), which after the turn spans 60 wide and 107 tall if the
        // mesh is one unit square.
        _go.transform.localScale = new Vector3(screenHeight, screenWidth, 1);//对应在Z距离下的屏幕宽高
        _go.transform.localPosition = new Vector3(0, 0, _z);
        mCam.transform.eulerAngles = savedEuler;
    }

    /// <summary>
    /// 按钮逻辑
    /// </summary>
    private void InitBtn()
    {
        // The result panel is the sibling named Result of the logout button. Its Close button and
        // the logout button both call Logout.
        mResultRoot = mLogoutBtn.transform.parent.Find("Result");
        mResultRoot.gameObject.SetActive(false);
        mResult.text = "";
        mLogoutBtn.onClick.AddListener(Logout);
        mResultRoot.transform.Find("UpUIRoot/Close").GetComponent<Button>().onClick.AddListener(Logout);
        mResultRoot.transform.Find("ResultRoot/Again").GetComponent<Button>().onClick.AddListener(() => {
            mResultRoot.gameObject.SetActive(false);
            mResult.text = "";
            StartCoroutine(StartScan());
        });

    }

    /// <summary>
    /// 显示扫描结果
    /// </summary>
    /// <param name="result"></param>
    private void ShowResult(string result)
    {       
        // Stops the scan loop and any pending GetQRCode coroutines so that no second result
        // arrives.
        StopAllCoroutines();
        Debug.Log("二维码扫描结果：" + result);     
        new Task(() =>
        {
            SYServerManager.Ins.GetScanResult(result, (rInfo) =>
            {
                // A message containing "失败" shows Result2 with that message. Otherwise, if data is
                // present, Result1 is shown and the fields are appended, which relies on mResult
                // having been cleared before.
                if (rInfo.message.Contains("失败"))
                {
                    mResultRoot.gameObject.SetActive(true);
                    mResultRoot.Find("ResultRoot/Result1").gameObject.SetActive(false);
                    mResultRoot.Find("ResultRoot/Result2").gameObject.SetActive(true);
                    mResult.text = rInfo.message;                    
                }
                else if (rInfo.data != null)
                {
                    mResultRoot.gameObject.SetActive(true);
                    mResultRoot.Find("ResultRoot/Result1").gameObject.SetActive(true);
                    mResultRoot.Find("ResultRoot/Result2").gameObject.SetActive(false);
                    mResult.text += "productType:" + rInfo.data.productType + "\n";
                    mResult.text += "materialName:" + rInfo.data.materialName + "\n";
                    mResult.text += "factory:" + rInfo.data.factory + "\n";
                    mResult.text += "materialCode:" + rInfo.data.materialCode + "\n";
                    mResult.text += "time:" + rInfo.data.time + "\n";
                    mResult.text += "productflowcode:" + rInfo.data.productflowcode + "\n";
                    mResult.text += "message:" + rInfo.data.message+ "\n";
                    mResult.text += "updatetime:" + rInfo.data.updatetime + "\n";
                }               
            });
        }).Start();
    }

    /// <summary>
    /// 登出
    /// </summary>
    private void Logout()
    {        
        if (LogoutAct != null)
            LogoutAct();
        mResult.text = "";
        // Deactivating the parent also disables this object, so OnDisable stops the camera and the
        // coroutines.
        transform.parent.gameObject.SetActive(false);
    }
}
