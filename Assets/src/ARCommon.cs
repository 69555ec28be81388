/*
 * Chooses which of three AR rig children (AR, HW, NoAR) or a fallback camera child (CAM) is
 * active, using a support level detected at startup, and exposes the camera of whichever one is
 * live. Awake caches the four children in static fields, so the static methods work only after one
 * instance has awoken. Start, and each support-list update from ARSupManager, run the Check
 * coroutine, which sets the static AR_SUPPORT. StartAR, EndAR, ShowCamView and HideCamView toggle
 * the children and then refresh the cached camera, which GetActiveCam picks in the order AR, HW,
 * NoAR, then CAM.
 */
using UnityEngine;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;

public enum AR_SUPPORT
{
    NO,
    AR,
    HW
}

public class ARCommon : MonoBehaviour
{
    ARSupManager ARSupMan;

    /// <summary>
    /// Shared by every instance and static caller; it stays NO until Check sees a Ready state.
    /// </summary>
    public static AR_SUPPORT AR_SUPPORT = AR_SUPPORT.NO;


    private static GameObject _goAR;
    private static GameObject _goHW;
    private static GameObject _goNoAR;
    private static GameObject _goCam;

    private static Camera _currCam;
    /// <summary>
    /// Resolved lazily only while the cache is null; afterwards it changes only when one of the
    /// toggle methods below reassigns it, so activating a child from other code leaves it pointing
    /// at the old camera.
    /// </summary>
    public static Camera CurrCam
    {
        get
        {
            if (_currCam == null)
            {
                _currCam = GetActiveCam();
            }
            return _currCam;
        }
    }
    private void Awake()
    {
        _goAR = TransformEx.FindInChildren(transform, "AR").gameObject;
        _goHW = TransformEx.FindInChildren(transform, "HW").gameObject;
        _goNoAR = TransformEx.FindInChildren(transform, "NoAR").gameObject;
        _goCam = TransformEx.FindInChildren(transform, "CAM").gameObject;
        ARSupMan = new ARSupManager();
        // The callback starts the coroutine on this MonoBehaviour, so it needs this component's
        // object to be active when the update arrives.
        ARSupMan.OnSupportListUpdate = () =>
          {
              StartCoroutine(Check());
          };
    }
    void Start()
    {
        StartCoroutine(Check());
    }
    System.Collections.IEnumerator Check()
    {
        // Unknow returns without touching AR_SUPPORT, so a later support-list update can still
        // decide it; Unsupported and NeedsInstall both map to NO, Ready maps to AR.
        switch (ARSupMan.CheckARSupState())
        {
            case ARSupportState.Unknow:
                yield break;
            case ARSupportState.Unsupported:
                AR_SUPPORT = AR_SUPPORT.NO;
                Debug.Log("AR_SUPPORT:不支持1");
                yield break;
            case ARSupportState.NeedsInstall:
                AR_SUPPORT = AR_SUPPORT.NO;
                Debug.Log("AR_SUPPORT:不支持2");
                yield break;
            case ARSupportState.Ready:
                AR_SUPPORT = AR_SUPPORT.AR;
                Debug.Log("AR_SUPPORT:支持1");
                yield break;
        }
        _goAR.SetActive(true);
        yield return ARSession.CheckAvailability();
        if (ARSession.state == ARSessionState.Unsupported)
        {
            _goAR.SetActive(false);
            yield break;
        }
        else if (ARSession.state == ARSessionState.NeedsInstall)
        {
            yield return ARSession.Install();
            AR_SUPPORT = AR_SUPPORT.AR;
            Debug.Log("AR_SUPPORT:支持2");
        }
        else if (ARSession.state >= ARSessionState.Ready)
        {
            AR_SUPPORT = AR_SUPPORT.AR;
            Debug.Log("AR_SUPPORT:支持3");
        }
        else
        {
            Debug.Log("AR_SUPPORT:不支持3");
        }
        _goAR.SetActive(false);
    }
    /// <summary>
    /// activeInHierarchy needs the parents to be active as well. The CAM fallback searches inactive
    /// children too and then activates CAM, and the chosen camera is tagged MainCamera so
    /// Camera.main can find it.
    /// </summary>
    private static Camera GetActiveCam()
    {
        Camera cam;
        if (_goAR.activeInHierarchy)
        {
            cam = _goAR.transform.GetComponentInChildren<Camera>();
        }
        else if (_goHW.activeInHierarchy)
        {
            cam = _goHW.transform.GetComponentInChildren<Camera>();
        }
        else if (_goNoAR.activeInHierarchy)
        {
            cam = _goNoAR.transform.GetComponentInChildren<Camera>();
        }
        else
        {
            cam = _goCam.transform.GetComponentInChildren<Camera>(true);
            _goCam.SetActive(true);
        }
        cam.tag = "MainCamera";
        return cam;
    }
    /// <summary>
    /// 开始追踪
    /// </summary>
    public static void StartSlam()
    {
        StartAR();
        switch (AR_SUPPORT)
        {
            case AR_SUPPORT.AR:
                break;
            case AR_SUPPORT.HW:
                break;
            case AR_SUPPORT.NO:
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// 展示摄像头
    /// </summary>
    public static void ShowCamView()
    {
        // Enables NoAR whatever AR_SUPPORT says and hides CAM; HideCamView below does the reverse
        // and leaves only CAM on.
        _goNoAR.SetActive(true);
        _goHW.SetActive(false);
        _goAR.SetActive(false);
        _goCam.SetActive(false);
        _currCam = GetActiveCam();
    }
    /// <summary>
    /// 隐藏摄像头
    /// </summary>
    public static void HideCamView()
    {
        _goNoAR.SetActive(false);
        _goHW.SetActive(false);
        _goAR.SetActive(false);
        _goCam.SetActive(true);
        _currCam = GetActiveCam();
    }
    /// <summary>
    /// 开启AR
    /// </summary>
    public static void StartAR()
    {
        // Enables exactly the one rig that matches AR_SUPPORT and disables the other two; CAM is
        // left as it is, but GetActiveCam prefers any active rig over it.
        switch (AR_SUPPORT)
        {
            case AR_SUPPORT.AR:
                _goAR.SetActive(true);
                _goHW.SetActive(false);
                _goNoAR.SetActive(false);
                break;
            case AR_SUPPORT.HW:
                _goHW.SetActive(true);
                _goAR.SetActive(false);
                _goNoAR.SetActive(false);
                break;
            case AR_SUPPORT.NO:
                _goNoAR.SetActive(true);
                _goHW.SetActive(false);
                _goAR.SetActive(false);
                break;
            default:
                break;
        }
        _currCam = GetActiveCam();
    }
    /// <summary>
    /// 关闭AR
    /// </summary>
    public static void EndAR()
    {
        // Disables only the rig for the current support level. GetActiveCam then falls through:
        // with AR_SUPPORT = AR and HW and NoAR already off, the result is the CAM camera, and CAM
        // gets activated.
        switch (AR_SUPPORT)
        {
            case AR_SUPPORT.AR:
                _goAR.SetActive(false);
                break;
            case AR_SUPPORT.HW:
                _goHW.SetActive(false);
                break;
            case AR_SUPPORT.NO:
                _goNoAR.SetActive(false);
                break;
            default:
                break;
        }
        _currCam = GetActiveCam();
    }
}
