/*
 * Places textured plane primitives as children of the current AR camera so that remote video or a
 * screenshot covers the full screen or a UI rect. ShowRemoteVideo finds or creates a plane named
 * "RemoteVideo", sizes it, and returns a component of type T on it. ShowShotsView requests one
 * screenshot and keeps its request id. The "Shots_Finish" handler, registered through
 * AddEventListenter, draws the result on a "ShotsView" plane only when that id matches. Planes are
 * looked up by name under ARCommon.CurrCam, so planes left under a previous camera are not found
 * after it changes.
 */
using System;
using UnityEngine;

public class AgoraRemoteVideoManager
{
    /// <summary>
    /// Read through on every access, so it follows whatever camera ARCommon currently reports.
    /// </summary>
    Camera mCurrCam => ARCommon.CurrCam;
    Transform mShotsView;

    /// <summary>
    /// 添加事件监听
    /// </summary>
    public void AddEventListenter()
    {
        // Removal builds a new delegate for the same instance and method; such delegates compare
        // equal, so a removal that matches by delegate equality finds the one added here.
        EventCenter.AddEventListener("Shots_Finish", (Action<object>)GetShotsInfo);
    }
    /// <summary>
    /// 删除事件监听
    /// </summary>
    public void RemoveEventListenter()
    {
        EventCenter.RemoveEventListener("Shots_Finish", (Action<object>)GetShotsInfo);
    }
    /// <summary>
    /// An existing plane is reused. It is resized on every call at depth 90, behind the screenshot
    /// plane at depth 80. An existing T is returned, or one is added if there is none.
    /// </summary>
    public T ShowRemoteVideo<T>(RectTransform rect = null) where T : MonoBehaviour
    {
        Transform target = mCurrCam.transform.Find("RemoteVideo");
        if (target == null)
        {
            target = GameObject.CreatePrimitive(PrimitiveType.Plane).transform;
            target.name = "RemoteVideo";
            Material mt = Resources.Load<Material>("Material/VideoPlane");
            target.GetComponent<MeshRenderer>().material = mt;
            target.SetParent(mCurrCam.transform);
        }
        if (rect != null)
        {
            Debug.Log("添加远端视窗:指定区域");
            SetObjSizeByRect(target.gameObject, 90, rect);
        }
        else
        {
            Debug.Log("添加远端视窗:全屏");
            SetObjSizeToFullScreen(target.gameObject, 90);
        }
        target.gameObject.SetActive(true);
        T TextureVideo = target.GetComponent<T>();
        if (TextureVideo == null)
        {
            TextureVideo = target.gameObject.AddComponent<T>();
        }
        return TextureVideo;
    }

    /// <summary>
    /// 关闭远端内容
    /// </summary>
    public void CloseRemoteVideo()
    {
        Transform target = mCurrCam.transform.Find("RemoteVideo");
        if (target == null)
        {
            return;
        }
        // Destroy takes effect at the end of the frame, so a Find in the same frame can still
        // return this plane.
        UnityEngine.Object.Destroy(target.gameObject);
    }

    /// <summary>
    /// 截屏请求ID
    /// </summary>
    int mShotsID = -1;

    /// <summary>
    /// 展示截屏画面
    /// </summary>
    public void ShowShotsView()
    {
        // Keeps the id of only the latest request; a result for any earlier id is ignored by
        // GetShotsInfo.
        mShotsID = ScreenTextureManager.StartShotsOnce(true);
    }

    public void CloseShotsView()
    {
        if (mShotsView != null)
        {
            UnityEngine.Object.Destroy(mShotsView.gameObject);
        }
    }

    //设置透视状态平面大小与Canvas一致
    private void SetObjSizeToFullScreen(GameObject _go, float _z)
    {
        // Parents the plane to the camera with zero local rotation, then projects three screen
        // corners to world space at depth _z and uses their distances as width and height. For
        // example, with a 60° vertical field of view at _z = 90, the height is 2 × 90 × tan 30° ≈
        // 103.9. The plane is then centred on the camera axis at that depth.
        _go.transform.parent = mCurrCam.transform;
        _go.transform.localEulerAngles = new Vector3(0, 0, 0);
        Vector3 currentEuler = mCurrCam.transform.eulerAngles;
        Vector3 bottomLeft = ARCommon.CurrCam.ScreenToWorldPoint(new Vector3(0, 0, _z));
        Vector3 bottomRight = ARCommon.CurrCam.ScreenToWorldPoint(new Vector3(Screen.width, 0, _z));
        Vector3 topLeft = mCurrCam.ScreenToWorldPoint(new Vector3(0, Screen.height, _z));
        float sizeX = Mathf.Abs(Vector3.Distance(bottomRight, bottomLeft));
        float sizeY = Mathf.Abs(Vector3.Distance(topLeft, bottomLeft));
        _go.transform.localScale = new Vector3(sizeX, sizeY, 1);
        _go.transform.localPosition = new Vector3(0, 0, _z);
        mCurrCam.transform.eulerAngles = currentEuler;
    }

    public void SetObjSizeByRect(GameObject obj, int _z, RectTransform rect)
    {
        // The camera's rotation is zeroed while measuring so that plain x and y differences of the
        // projected points give the width and height. It is restored at the end.
        obj.transform.parent = mCurrCam.transform;
        obj.transform.localEulerAngles = new Vector3(0, 0, 180);
        Vector3 currentEuler = mCurrCam.transform.eulerAngles;
        mCurrCam.transform.eulerAngles = Vector3.zero;
        // rect.position is treated as a screen-pixel centre, and the corners are offset by half of
        // rect.rect.size.
        Vector3 centerPosition = mCurrCam.ScreenToWorldPoint(new Vector3(rect.position.x, rect.position.y, _z));
        Vector2 size = rect.rect.size;
        Vector3 topRight = mCurrCam.ScreenToWorldPoint(new Vector3(rect.position.x + size.x / 2, rect.position.y + size.y / 2, _z));
        Vector3 topLeft = mCurrCam.ScreenToWorldPoint(new Vector3(rect.position.x - size.x / 2, rect.position.y + size.y / 2, _z));
        Vector3 bottomRight = mCurrCam.ScreenToWorldPoint(new Vector3(rect.position.x + size.x / 2, rect.position.y - size.y / 2, _z));
        float sizeX = Mathf.Abs(topLeft.x - topRight.x);
        float sizeY = Mathf.Abs(bottomRight.y - topRight.y);

        // A 300×500 rect is taller than wide, so n = 1; a 500×300 rect gives n = -1, which mirrors
        // the x scale.
        int n = rect.rect.size.x < rect.rect.size.y ? 1 : -1;
        obj.transform.localScale = new Vector3(n * sizeX, sizeY, 1);
        obj.transform.position = centerPosition;
        mCurrCam.transform.eulerAngles = currentEuler;
    }
    /// <summary>
    /// The layer is set only when the plane is created. The plane sits at depth 80, nearer the
    /// camera than the remote video at 90. Reading .material gives this renderer its own material
    /// instance, so the shared VideoPlane asset keeps its texture.
    /// </summary>
    void ShowShotsView(Texture2D tex)
    {
        mShotsView = mCurrCam.transform.Find("ShotsView");
        if (mShotsView == null)
        {
            mShotsView = GameObject.CreatePrimitive(PrimitiveType.Plane).transform;
            mShotsView.name = "ShotsView";
            Material mt = Resources.Load<Material>("Material/VideoPlane");
            mShotsView.GetComponent<MeshRenderer>().material = mt;
            mShotsView.SetParent(mCurrCam.transform);
            mShotsView.gameObject.layer = LayerMask.NameToLayer("ScreenShots");
        }
        mShotsView.gameObject.SetActive(true);
        SetObjSizeToFullScreen(mShotsView.gameObject, 80);
        mShotsView.transform.GetComponent<MeshRenderer>().material.mainTexture = tex;
    }

    /// <summary>
    /// Refits the existing screenshot plane to the current screen and camera; does nothing if no
    /// screenshot plane has been shown.
    /// </summary>
    public void ResetShotsView()
    {
        if (mShotsView == null)
        {
            return;
        }
        mShotsView.gameObject.SetActive(true);
        SetObjSizeToFullScreen(mShotsView.gameObject, 80);
    }

    /// <summary>
    /// Shows the texture only for the request id stored by ShowShotsView.
    /// </summary>
    private void GetShotsInfo(object data)
    {
        ShotsInfo info = data as ShotsInfo;
        if (mShotsID == info.ShotsID)
        {
            ShowShotsView(info.ShotsTex);
        }
    }
}
