/*
 * Asks for camera permission, opens the first webcam at screen resolution and, once real frames
 * arrive, puts the feed on an optional plane and an optional RawImage. The plane keeps its x scale
 * and gets a z scale matching the camera's aspect, and the sizes are logged. OnDisable stops the
 * camera and OnEnable reopens it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;

public class CameraController : MonoBehaviour
{
    WebCamTexture tex;
    public MeshRenderer mPlane;
    public RawImage mRaw;
    float mViewRatio = 0.6f;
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
            if (mPlane != null)
            {
                mPlane.material.mainTexture = tex;
                var oldLocScale = mPlane.transform.localScale;
                // z = height*x/width, e.g. a 1280x720 feed with x 1 gives z 0.5625.
                mPlane.transform.localScale = new Vector3(oldLocScale.x, oldLocScale.y, tex.height * oldLocScale.x / tex.width);

                string sl = "设备图像：width=" + tex.width + ";height=" + tex.height;
                sl = sl + "\n画布宽：" + Screen.width + "；画布高" + Screen.height;
                sl = sl + "\n面板尺寸：" + mPlane.transform.localScale;

                Debug.Log(sl);
            }
            // Both targets are optional; either one can be left unassigned.
            if (mRaw)
                mRaw.texture = tex;
        }
    }
}
