using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 触屏绘画: draws with the local finger or mouse and sends each touch to the other side through
/// RemoteControlManager. The drawing itself is CDrawLineForMessage's, which draws the other
/// side's touches.
/// </summary>
public class CDrawLineForTouch : CDrawLineForMessage
{
    /// <summary>
    /// True while marking on the screen (a frozen frame), false while marking in the scene.
    /// </summary>
    [HideInInspector]
    public bool mDrawInScreen = true;
    [HideInInspector]
    public DrawToolsManager mDrawTMSrc;

    RemoteControlManager mRCMsrc;
    bool mIsTouching;
    Vector3 mLastSendPos;

    public void SetmRCMsrc(RemoteControlManager _src)
    {
        mRCMsrc = _src;
    }

    // LateUpdate, so the base class keeps its own Update.
    void LateUpdate()
    {
        TOUCHTYPE type = GetTouchType();
        if (type == TOUCHTYPE.NONE)
            return;
        m_touchType = type;
        Vector3 pos = Input.mousePosition;
        ControlByTools(pos);
        SendTouch(type, pos);
    }

    TOUCHTYPE GetTouchType()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A press on a UI control is not a stroke.
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
                return TOUCHTYPE.NONE;
            mIsTouching = true;
            return TOUCHTYPE.TOUCHDOWN;
        }
        if (!mIsTouching)
            return TOUCHTYPE.NONE;
        if (Input.GetMouseButtonUp(0))
        {
            mIsTouching = false;
            return TOUCHTYPE.TOUCHUP;
        }
        return Input.GetMouseButton(0) ? TOUCHTYPE.ONTOUCH : TOUCHTYPE.NONE;
    }

    /// <summary>
    /// Down and up carry the position, moves the change since the last sent point (DrawCmd.ONTOUCH),
    /// which RemoteControlManager.OnStreamMessage adds up again.
    /// </summary>
    void SendTouch(TOUCHTYPE _type, Vector3 _pos)
    {
        if (mRCMsrc == null)
            return;
        switch (_type)
        {
            case TOUCHTYPE.TOUCHDOWN:
                mRCMsrc.SendTouchMessage((int)DrawCmd.ONCLICK, _pos);
                mLastSendPos = _pos;
                break;
            case TOUCHTYPE.ONTOUCH:
                if (Vector3.Distance(_pos, mLastSendPos) > 5f)
                {
                    mRCMsrc.SendTouchMessage((int)DrawCmd.ONTOUCH, _pos - mLastSendPos);
                    mLastSendPos = _pos;
                }
                break;
            case TOUCHTYPE.TOUCHUP:
                mRCMsrc.SendTouchMessage((int)DrawCmd.ONUN, _pos);
                break;
        }
    }
}
