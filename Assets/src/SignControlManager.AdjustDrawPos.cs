using UnityEngine;

public partial class SignControlManager
{
    /// <summary>
    /// The way back of AdjustTouchPosForPC: a point already placed in this screen's frame by
    /// mYViewInfo.RealX/RealY is taken back to its ratio of the frame and put at that ratio of the
    /// remote view on the PC. Phones draw full screen and keep the point.
    /// </summary>
    Vector3 AdjustDrawPosForPC(Vector3 pos)
    {
        if (DataManager.runPlatform == Platform.PHONE)
        {
            return pos;
        }
        RectTransform _ViewRect = RemoteViewForPC.mViewRect;
        Vector2 viewAdd = Screen.width * _ViewRect.rect.size / (1920f);
        Vector3 start = _ViewRect.position - new Vector3(viewAdd.x / 2, viewAdd.y / 2, 0);
        return new Vector3(start.x + mYViewInfo.RatioX((int)pos.x) * viewAdd.x,
            start.y + mYViewInfo.RatioY((int)pos.y) * viewAdd.y, pos.z);
    }
}
