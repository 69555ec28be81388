/*
 * Asks for camera permission, opens the first webcam device at screen resolution and, once real
 * frames arrive, shows the frame size in mText, textures the plane and stretches the plane's x
 * scale to the camera's aspect. OnDisable stops the camera and OnEnable reopens it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;

public class CamViewTest : MonoBehaviour
{
    WebCamTexture tex;
    public RawImage WebCam;
    public Text mText;
    float mViewRatio = 0.6f;
    public MeshRenderer mPlane;
    int mPlaneScaleFH;
    // Start is called before the first frame update
    void Start()
    {
        new List<string>()
        {
            Permission.Camera
        }
        .ForEach(s => {
            Permission.RequestUserPermission(s);
            MyLog.Log("add RequestUserPermission: " + s);
        });
        StartCoroutine(OpenCamera());

    }
    private void OnEnable()
    {
        if (tex != null)
        {
            // OnEnable runs before Start, so tex is null on the first enable and only later
            // re-enables reopen the camera here.
            StartCoroutine(OpenCamera());
        }
    }
    private void OnDisable()
    {
        if (tex != null)
        {
            tex.Stop();
        }
    }
    IEnumerator OpenCamera()
    {
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            // Always takes the first device in the list.
            string selectCamName = WebCamTexture.devices[0].name;
            tex = new WebCamTexture(selectCamName);
            tex.requestedHeight = Screen.height;
            tex.requestedWidth = Screen.width;
            tex.Play();
            // Waits until the texture reports a width above 64, i.e. until real frames have set
            // its size.
            yield return new WaitUntil(() => tex.width > 64);
            mText.text = "设备图像2:" + tex.width + "," + tex.height;
            mPlane.material.mainTexture = tex;
            var oldLocScale = mPlane.transform.localScale;
            // x = width*z/height, e.g. a 1280x720 feed with z 1 gives x about 1.78.
            mPlane.transform.localScale = new Vector3(tex.width * oldLocScale.z / tex.height, oldLocScale.y, oldLocScale.z);
        }
    }
}
