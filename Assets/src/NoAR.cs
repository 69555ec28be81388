/*
 * Shows the device camera feed on a quad in front of this camera. Enabling the object starts
 * OpenCamera, which waits for camera permission, opens the first webcam at screen resolution and
 * waits until real frames arrive. It then parents the render object to this camera, sizes it to
 * fill the view at depth 100, widens it to the feed's aspect ratio and assigns the texture.
 * Disabling stops the coroutine and the camera.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Android;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.XR.ARFoundation;
using UnityEngine.Rendering;

public class NoAR : MonoBehaviour
{
    Camera m_camera;
    private WebCamTexture _webCamTexture;
    public RawImage img;
    public MeshRenderer render;
    public AspectRatioFitter fit;
    void Awake()
    {
        // The RawImage is hidden at startup; the feed is drawn through the render quad instead.
        img.gameObject.SetActive(false);
    }
    IEnumerator OpenCamera()
    {
        Debug.Log("使用摄像机：OpenCamera");
        if (!Permission.HasUserAuthorizedPermission(Permission.Camera))
        {
            Permission.RequestUserPermission(Permission.Camera);
            // Polls once per frame until permission is granted; if it is refused, the coroutine
            // keeps waiting until the object is disabled.
            while (!Permission.HasUserAuthorizedPermission(Permission.Camera))
            {
                yield return 0;
            }
        }
        else
        {
            yield return 0;
        }
        Debug.Log("使用摄像机：先获取设备");
        var devicesName = WebCamTexture.devices[0].name;
        Debug.Log("使用摄像机：然后获取图像");
        _webCamTexture = new WebCamTexture(devicesName);
        _webCamTexture.requestedHeight = Screen.height;
        _webCamTexture.requestedWidth = Screen.width;
        Debug.Log("使用摄像机：开始实施获取");
        _webCamTexture.Play();
        // The width reports a small placeholder until the first frame arrives, so waiting past 64
        // ensures the real resolution is used for the ratio below.
        yield return new WaitUntil(() => _webCamTexture.width>64);
        SetObjSizeToFullScreen(render.gameObject, 100);
        render.gameObject.SetActive(true);
        var scaleX = render.transform.localScale;
        float hRatio=(float)_webCamTexture.width/ _webCamTexture.height;
        Debug.Log("NoAR:whRatio="+hRatio);
        // Keeps the height scale and multiplies it by width over height. For example, a 1280x720
        // feed gives about 1.78, so the x scale becomes 1.78 times y.
        render.transform.localScale = new Vector3(scaleX.y *hRatio, scaleX.y , scaleX.z);
        Debug.Log("使用摄像机：画面贴图赋值");
        render.material.mainTexture = _webCamTexture;
    }
    /// <summary>
    /// On first enable, OnEnable runs before Start, but the coroutine yields at least one frame
    /// before it uses m_camera.
    /// </summary>
    void Start()
    {
        m_camera = GetComponent<Camera>();
    }
    void OnEnable()
    {
        StartCoroutine(OpenCamera());
    }
    void OnDisable()
    {
        StopAllCoroutines();
        if (_webCamTexture != null)
        {
            _webCamTexture.Stop();
        }
    }
    private void AdjustmentRawimage()
    {
        if (_webCamTexture == null)
        {
            return;
        }
        float radio = (float)_webCamTexture.width / _webCamTexture.height;
        fit.aspectRatio = radio;
        //判断垂直镜像
        float yScale = _webCamTexture.videoVerticallyMirrored ? -1f : 1f;
        img.rectTransform.localScale = new Vector3(1f, yScale, 1f);
        //根据视频旋转角度调整方向
        int orient = -_webCamTexture.videoRotationAngle - 90;
        img.rectTransform.localEulerAngles = new Vector3(0, 0, orient);
    }
    /// <summary>
    /// Parents the object to the camera and turns it -90 degrees about z. It then measures the
    /// screen's width and height in world units at depth _z by projecting the corners (0,0),
    /// (Screen.width,0) and (0,Screen.height).
    /// </summary>
    private void SetObjSizeToFullScreen(GameObject _go, float _z)
    {
        _go.transform.parent = m_camera.transform;
        _go.transform.localEulerAngles = new Vector3(0, 0, -90);
        var thirdPersonTransform = m_camera.transform.eulerAngles;
        var bottomLeftWorldPos = m_camera.ScreenToWorldPoint(new Vector3(0, 0, _z));
        var topLeftWorldPos = m_camera.ScreenToWorldPoint(new Vector3(Screen.width, 0, _z));
        var topRightWorldPos = m_camera.ScreenToWorldPoint(new Vector3(0, Screen.height, _z));

        var tmpU = Mathf.Abs(Vector3.Distance(topLeftWorldPos, bottomLeftWorldPos));//宽
        var tmpV = Mathf.Abs(Vector3.Distance(topRightWorldPos, bottomLeftWorldPos));//高

        // Because the object is rotated a quarter turn, the screen height goes into the x scale
        // and the width into the y scale.
        _go.transform.localScale = new Vector3(tmpV, tmpU, 1);
        _go.transform.localPosition = new Vector3(_go.transform.localPosition.x, _go.transform.localPosition.y, _z);
    }
}
