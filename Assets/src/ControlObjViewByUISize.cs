using System.Collections;
using UnityEngine;

/// <summary>
/// 按UI尺寸控制视窗: keeps the PC main view at 16:9 or 9:16 inside its mask and fits 3D planes
/// (the frozen frame) to the view's place on the screen.
/// </summary>
public class ControlObjViewByUISize : MonoBehaviour
{
    [HideInInspector]
    public RectTransform mRect;
    private ViewType mViewCurType = ViewType.Vertical;

    public ViewType ViewCurType
    {
        get
        {
            return mViewCurType;
        }
        set
        {
            mViewCurType = value;
            StartCoroutine(SetViewCurType());
        }
    }

    void Awake()
    {
        mRect = GetComponent<RectTransform>();
    }

    private IEnumerator SetViewCurType()
    {
        // Layout gives the view its width a frame or more after it is enabled.
        yield return new WaitUntil(() => mRect.sizeDelta.x > 0);
        Vector2 maskSize = transform.parent.GetComponent<RectTransform>().rect.size;
        if (mViewCurType == ViewType.Horizontal)
            mRect.sizeDelta = new Vector2(maskSize.x, 9f * maskSize.x / 16);
        else
            mRect.sizeDelta = new Vector2(9f * maskSize.y / 16, maskSize.y);
    }

    /// <summary>
    /// Hangs _go (a plane, 10 units a side) under the drawing camera at depth _z and scales it to
    /// the 9:16 (Vertical) or 16:9 (Horizontal) box that fills the view, as
    /// Global.SetPlaneTranToFullScreen does for the whole screen.
    /// </summary>
    public void SetObjSizeByUI(GameObject _go, int _z, ViewType _type)
    {
        // The view's size in pixels, from the 1920-wide canvas reference (as RemoteControlManager).
        Vector2 size = Screen.width * mRect.rect.size / 1920f;
        if (_type == ViewType.Horizontal)
            size = new Vector2(size.x, 9f * size.x / 16);
        else
            size = new Vector2(9f * size.y / 16, size.y);
        Vector3 center = mRect.position;
        Camera cam = CamView.Cam;

        _go.transform.parent = cam.transform;
        _go.transform.localEulerAngles = new Vector3(-90, 0, 0);
        Vector3 pos1 = cam.ScreenToWorldPoint(new Vector3(center.x - size.x / 2, center.y - size.y / 2, _z));
        Vector3 pos2 = cam.ScreenToWorldPoint(new Vector3(center.x + size.x / 2, center.y - size.y / 2, _z));
        Vector3 pos3 = cam.ScreenToWorldPoint(new Vector3(center.x - size.x / 2, center.y + size.y / 2, _z));
        _go.transform.localScale = new Vector3(-Vector3.Distance(pos2, pos1) / 10, 1, -Vector3.Distance(pos3, pos1) / 10);
        _go.transform.position = cam.ScreenToWorldPoint(new Vector3(center.x, center.y, _z));
    }
}
