/*
 * Keeps touch-drawn annotations in sync between two devices. Each frame, Update classifies the
 * pointer as down, move or up, ignoring presses that start on UI. When IsTouchDraw is set it draws
 * locally through SignDrawManager, and when IsSendMess is set it encodes the touch and sends it
 * through AgoraStreamMsg. On the receiving side, ControlForMess and DrawALineFormMess decode those
 * messages, map the sender's 1080x1920 coordinates onto the local screen with two ScreenInfo
 * objects, and replay them into the same SignDrawManager. AR, draw-mode and tool switches also go
 * through this class, which clears marks and announces the tool on the event center.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public enum ViewType
{
    Horizontal,
    Vertical
}
/// <summary>
/// Describes an area whose usable part is a centred 9:16 band; StartY and EndY are the band's edges
/// and UseY its height. For 1080x2340 the band is 16*1080/9 = 1920 tall, so StartY = 210, EndY =
/// 2130 and UseY = 1920; for 1080x1920 StartY is 0.
/// </summary>
public class ScreenInfo
{
    public int Width;
    public int Height;
    public ScreenInfo(int w, int h)
    {
        Width = w;
        Height = h;
    }
    public float StartY { get { return (Height - 16f * Width / 9f) / 2; } }
    public float EndY { get { return Height - (Height - 16f * Width / 9f) / 2; } }
    public float UseY { get { return EndY - StartY; } }

    /// <summary>
    /// RatioX and RatioY map a pixel to 0..1 within the band, and RealX and RealY map back, so a
    /// point from one ScreenInfo lands at the same relative spot on another. In Vertical view x is
    /// scaled by Width and y by the band; in Horizontal the roles swap. Example, Vertical at
    /// 1080x2340: RatioY(1170) = (1170-210)/1920 = 0.5.
    /// </summary>
    public float RatioX(int x)
    {
        if (SignControlManager.ViewType == ViewType.Vertical)
        {
            return x / (float)Width;
        }
        else
        {
            return (x - StartY) / UseY;
        }
    }
    public float RatioY(int y)
    {
        if (SignControlManager.ViewType == ViewType.Vertical)
        {
            return (y - StartY) / UseY;
        }
        else
        {
            return y / (float)Width;
        }
    }
    public float RealX(float ratio)
    {
        if (SignControlManager.ViewType == ViewType.Vertical)
        {
            return ratio * Width;
        }
        else
        {
            return ratio * UseY + StartY;
        }
    }
    public float RealY(float ratio)
    {
        if (SignControlManager.ViewType == ViewType.Vertical)
        {
            return ratio * UseY + StartY;
        }
        else
        {
            return ratio * Width;
        }
    }
}
public partial class SignControlManager : MonoBehaviour
{
    /// <summary>
    /// 获得绘制选中的物体
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public GameObject GetFirstPickGameObject(Vector2 position)
    {
        EventSystem eventSystem = UnityEngine.EventSystems.EventSystem.current;
        PointerEventData eventData = new PointerEventData(eventSystem);
        eventData.position = position;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        eventSystem.RaycastAll(eventData, raycastResults);
        // Hits are taken in the order RaycastAll returns them, and the first one not tagged
        // "UIBlack" wins; with no hits or only tagged ones, this component's own GameObject is
        // returned, so the result is never null.
        foreach (var item in raycastResults)
        {
            if (item.gameObject.tag != "UIBlack")
            {
                return item.gameObject;
            };
        }
        return gameObject;
    }

    public uint Uid;
    public bool IsTouchDraw;
    public bool IsRecipient;
    public bool isSendMess;
    public bool IsSendMess
    {
        get
        {
            return isSendMess;
        }
        set
        {
            // Turning sending on from off first pushes the current colour id, the brush size (sent
            // negated) and the tool mode, so the receiver starts with the same settings; setting
            // true again while already on sends nothing.
            if (value && !isSendMess)
            {
                SendSignInfo();
            }
            isSendMess = value;
        }
    }

    private void SendSignInfo()
    {
        // Returns without sending before InitSignDrawMan has run.
        if (mSignDraw == null)
        {
            return;
        }
        AgoraStreamMsg.GetInstance().SendDataMessage(mSignDraw.mColorId);
        AgoraStreamMsg.GetInstance().SendDataMessage(-mSignDraw.mSignSize);
        AgoraStreamMsg.GetInstance().SendBtnMessage((int)mSignDraw.mToolMode);
    }

    private bool mUseingAR;

    private ScreenInfo mYViewInfo = null;
    public ScreenInfo mUViewInfo;
    /// <summary>
    /// Static, so it is shared by every ScreenInfo and every SignControlManager instance.
    /// </summary>
    public static ViewType ViewType = ViewType.Vertical;
    public List<Color> ColorList = new List<Color>();

    private SignDrawManager mSignDraw;
    void Start()
    {
        InitSignDrawMan();

        InitData();

        EventCenter.AddEventListener("Sign_SwitchARMode", GetSwitchARModeMess);
        EventCenter.AddEventListener("Sign_SwitchDrawMode", GetSwitchDrawModeMess);
    }

    private void OnDestroy()
    {
        EventCenter.RemoveEventListener("Sign_SwitchARMode", GetSwitchARModeMess);
        EventCenter.RemoveEventListener("Sign_SwitchDrawMode", GetSwitchDrawModeMess);
    }

    void InitData()
    {
        // Phones map received points onto a fixed 1080x1920 layout instead of the real screen; the
        // sender's space, mUViewInfo, is always 1080x1920.
        mYViewInfo = new ScreenInfo(Screen.width, Screen.height);
        if (DataManager.runPlatform == Platform.PHONE)
        {
            mYViewInfo = new ScreenInfo(1080, 1920);
        }

        mUViewInfo = new ScreenInfo(1080, 1920);
    }

    void InitSignDrawMan()
    {
        mSignDraw = gameObject.GetComponent<SignDrawManager>();
        if(mSignDraw == null)
        {
            mSignDraw = gameObject.AddComponent<SignDrawManager>();
        }
        // Starts in scene draw mode with the POINT tool; ColorList is shared by reference, so
        // later edits to it reach the drawer.
        mSignDraw.mDrawMode = DrawMode.scene;
        mSignDraw.mToolMode = ToolMode.POINT;
        mSignDraw.mColorList = ColorList;
    }

    private Vector3 lastMessPos = Vector3.zero;

    void Update()
    {
        // Called once per frame because it clears m_isOnTouch on release; a second call in the
        // same frame would return NONE for that release.
        var type = GetTouchType();
        if (type == TOUCHTYPE.NONE)
        {
            return;
        }
        if (IsTouchDraw)
        {
            TouchControl(type);
        }
        if (IsSendMess)
        {
            SendTouchMess(type);
        }
    }

    private  void TouchControl(TOUCHTYPE _type)
    {
        if (_type == TOUCHTYPE.NONE)
        {
            return;
        }
        mSignDraw.SignControl(_type, Input.mousePosition);
    }
    public void ControlForMess(TOUCHTYPE _type, Vector3 _pos)
    {
        // Only a recipient replays remote touches. TOUCHDOWN carries an absolute position and each
        // ONTOUCH the offset since the last sent point, so the running total in lastMessPos
        // rebuilds the absolute path; TOUCHUP is used as sent.
        if (IsRecipient)
        {
            switch (_type)
            {
                case TOUCHTYPE.TOUCHDOWN:
                    lastMessPos = _pos;
                    break;
                case TOUCHTYPE.ONTOUCH:
                    _pos += lastMessPos;
                    lastMessPos = _pos;
                    break;
                case TOUCHTYPE.TOUCHUP:
                    break;
                default:
                    break;
            }
            // The point becomes a 0..1 ratio in the sender's 1080x1920 space, then pixels in this
            // device's space, then goes through AdjustDrawPosForPC before drawing.
            Vector3 relPos = new Vector3(mYViewInfo.RealX(mUViewInfo.RatioX((int)_pos.x)), mYViewInfo.RealY(mUViewInfo.RatioY((int)_pos.y)), _pos.z);
            Debug.Log("坐标转换:原始" + _pos);
            Debug.Log("坐标转换:适配" + relPos);
            Debug.Log("坐标转换:PC:" + AdjustDrawPosForPC(relPos));

            mSignDraw.SignControl(_type, AdjustDrawPosForPC(relPos));
        }

    }

    private void SendTouchMess(TOUCHTYPE _type)
    {
        switch (mSignDraw.mDrawMode)
        {
            case DrawMode.Screen:
                SendTouchMessOfScreen(_type);
                break;
            case DrawMode.scene:
                SendTouchMessOfScene(_type);
                break;
        }

    }
    private void SendTouchMessOfScene(TOUCHTYPE _type)
    {
        // Codes 1, 2 and 3 stand for down, move and up. A move is sent only when more than 0.08 s
        // have passed and the pointer has moved over 5 units since the last sent point, and it
        // carries the difference from that point, not an absolute position.
        switch (_type)
        {
            case TOUCHTYPE.TOUCHDOWN:
                lastSendTime = Time.time;
                lastSendPos = AdjustTouchPosForPC(Input.mousePosition);
                AgoraStreamMsg.GetInstance().SendTouchMessage(1, lastSendPos);
                break;
            case TOUCHTYPE.ONTOUCH:
                if (Time.time - lastSendTime > 0.08f && Vector3.Distance(lastSendPos, AdjustTouchPosForPC(Input.mousePosition)) > 5)
                {
                    AgoraStreamMsg.GetInstance().SendTouchMessage(2, AdjustTouchPosForPC(Input.mousePosition) - lastSendPos);
                    lastSendTime = Time.time;
                    lastSendPos = AdjustTouchPosForPC(Input.mousePosition);
                }
                break;
            case TOUCHTYPE.TOUCHUP:
                AgoraStreamMsg.GetInstance().SendTouchMessage(3, AdjustTouchPosForPC(Input.mousePosition));
                break;
            default:
                break;
        }
    }
    private List<Vector2> lineList = new List<Vector2>();

    private void SendTouchMessOfScreen(TOUCHTYPE _type)
    {
        if (_type == TOUCHTYPE.NONE)
        {
            return;
        }
        // With POINT or BRUSH the stroke is collected locally and sent as one message on release;
        // other tools send only one code-1 message with the release position.
        if (mSignDraw.mToolMode == ToolMode.POINT || mSignDraw.mToolMode == ToolMode.BRUSH)//画点时的逻辑
        {
            var scenepos = mSignDraw.GetCurrScreenWorldPos(Input.mousePosition);
            if (_type == TOUCHTYPE.TOUCHDOWN)
            {
                lineList = new List<Vector2>();
                lineList.Add(AdjustTouchPosForPC(Input.mousePosition));
            }
            // A point is appended only while the list is non-empty, holds at most
            // mLinePointCountMax entries, and is farther than mLinePointDisMin from the last
            // stored point.
            if (lineList.Count > 0 && lineList.Count <= mSignDraw.mLinePointCountMax && Vector3.Distance(lineList[lineList.Count - 1], scenepos) > mSignDraw.mLinePointDisMin)
            {
                lineList.Add(AdjustTouchPosForPC(Input.mousePosition));
            }
            if (_type == TOUCHTYPE.TOUCHUP)//已经画完一条线的逻辑
            {
                SendLineListMess(lineList);
            }
        }
        else
        {
            if (_type == TOUCHTYPE.TOUCHUP)
            {
                AgoraStreamMsg.GetInstance().SendTouchMessage(1, AdjustTouchPosForPC(Input.mousePosition));
            }
        }

    }
    private Vector3 lastSendPos = Vector3.zero;
    void SendLineListMess(List<Vector2> _points)
    {
        // Strokes of one point or fewer are not sent.
        if (_points.Count <= 1)
        {
            return;
        }
        // Points are truncated to integers and encoded as "x,y" for the first and "dx,dy" offsets
        // from the previous point after that, joined by '|'. Example: (100,200), (105,210),
        // (103,215) becomes "100,200|5,10|-2,5".
        string allPointsStr = "";

        Vector2 lastjuli = Vector2.zero;
        bool isfirst = true;
        foreach (var item in _points)
        {
            Vector3 v3pos = item;
            int nowx = (int)v3pos.x;
            int nowy = (int)v3pos.y;
            if (isfirst)
            {
                isfirst = false;
                lastjuli = new Vector2(nowx, nowy);
                allPointsStr += nowx + "," + nowy;
            }
            else
            {
                allPointsStr += "|" + (nowx - (int)lastjuli.x) + "," + (nowy - (int)lastjuli.y);
                lastjuli = new Vector2(nowx, nowy);
            }
        }
        AgoraStreamMsg.GetInstance().SendLinePoints(allPointsStr);
    }
    /// <summary>
    /// Reverses SendLineListMess by summing the offsets back onto the first point:
    /// "100,200|5,10|-2,5" yields (100,200), (105,210), (103,215). A first segment that is not
    /// exactly two parts drops the message, later segments of another length are skipped, and
    /// non-numeric text makes int.Parse throw.
    /// </summary>
    public void DrawALineFormMess(string str)
    {

        List<Vector2> _points = new List<Vector2>();
        string[] strs = str.Split('|');
        Vector2 lastjuli = Vector2.zero;
        bool isfirst = true;
        foreach (var item in strs)
        {
            string[] strs1 = item.Split(',');
            if (isfirst)
            {
                isfirst = false;
                if (strs1.Length == 2)
                {
                    lastjuli = new Vector2(int.Parse(strs1[0]), int.Parse(strs1[1]));
                    _points.Add(lastjuli);
                }
                else
                {
                    return;
                }
            }

            else
            {
                if (strs1.Length == 2)
                {
                    var thispos = new Vector2(int.Parse(strs1[0]), int.Parse(strs1[1]));
                    lastjuli = new Vector2(thispos.x + (int)lastjuli.x, thispos.y + (int)lastjuli.y);
                    _points.Add(lastjuli);
                }
            }
        }
        if (_points.Count <= 1)
        {
            return;
        }

        if (_points.Count > 1)
        {
            // Received lines are replayed only when this side is the recipient and is itself in
            // POINT (or BRUSH) tool and Screen draw mode. Otherwise the line is dropped.
            if (IsRecipient && (mSignDraw.mToolMode == ToolMode.POINT || mSignDraw.mToolMode == ToolMode.BRUSH))
            {
                if (mSignDraw.mDrawMode == DrawMode.Screen)
                {
                    // Replay happens only in Screen draw mode. Each point is mapped from the
                    // sender's space as in ControlForMess; the first opens the stroke with
                    // TOUCHDOWN and the rest extend it with ONTOUCH, and no TOUCHUP follows.
                    for (int i = 0; i < _points.Count; i++)
                    {
                        Vector3 item = _points[i];
                        var v3pos = new Vector3(mYViewInfo.RealX(mUViewInfo.RatioX((int)item.x)), mYViewInfo.RealY(mUViewInfo.RatioY((int)item.y)), item.z);
                        if (i == 0)
                        {
                            mSignDraw.SignControl(TOUCHTYPE.TOUCHDOWN, AdjustDrawPosForPC(v3pos));
                        }
                        else
                        {
                            mSignDraw.SignControl(TOUCHTYPE.ONTOUCH, AdjustDrawPosForPC(v3pos));
                        }
                    }
                }
            }
        }
    }

    public DrawMode GetDrawMode()
    {
        return mSignDraw.mDrawMode;
    }
    public ToolMode GetToolMode()
    {
        return mSignDraw.mToolMode;
    }
    public bool GetARMode()
    {
        return mUseingAR;
    }

    public void SwitchToolsSize(int id)
    {
        mSignDraw.mSignSize = id;
    }
    public void SwitchToolsColor(int id)
    {
        mSignDraw.mColorId = id;
    }

    public void SwitchDrawMode(bool isScreen)
    {
        // Does nothing when the requested mode is already active.
        if (isScreen == (mSignDraw.mDrawMode == DrawMode.Screen))
        {
            return;
        }
        // Tool and marks change before mDrawMode does, so Revoke(0) empties the screen root being
        // left. Leaving Screen mode picks SIGN in AR and POINT otherwise; entering Screen mode
        // picks SIGN either way.
        if (isScreen == false)
        {
            Revoke(0);
            if (mUseingAR)
            {
                SwitchToolMode(ToolMode.SIGN);
            }
            else
            {
                SwitchToolMode(ToolMode.POINT);
            }
        }
        else
        {
            if (mUseingAR)
            {
                SwitchToolMode(ToolMode.SIGN);
            }
            else
            {
                SwitchToolMode(ToolMode.SIGN);
            }
        }
        mSignDraw.mDrawMode = isScreen ? DrawMode.Screen : DrawMode.scene;
    }
    /// <summary>
    /// ar状态切换
    /// </summary>
    public void SwitchARMode(bool isAR)
    {
        if (isAR == mUseingAR)
        {
            return;
        }
        mUseingAR = isAR;
        // Revoke(0) clears every mark under the root of the current draw mode; both branches then
        // re-parent the screen root so screen marks follow ARCommon.CurrCam after the switch.
        Revoke(0);
        if (isAR)
        {
            ARCommon.StartAR();
            SwitchToolMode(ToolMode.SIGN);
            mSignDraw.UpdataScreenRoot();
        }
        else
        {
            ARCommon.ShowCamView();
            SwitchToolMode(ToolMode.POINT);
            mSignDraw.UpdataScreenRoot();
        }
    }

    public void SwitchToolMode(ToolMode mode)
    {
        mSignDraw.mToolMode = mode;
        // Every tool change is announced with the "Sign_SetToolMode" event; only ToolMode is
        // filled in, and DrawMode keeps its default.
        SendToolModeInfo();
    }

    public void Revoke(int count)
    {
        mSignDraw.Revoke(count);
    }


    void SendToolModeInfo()
    {
        SignDrawInfo s = new SignDrawInfo();
        s.ToolMode = mSignDraw.mToolMode;
        EventCenter.DispatchEvent("Sign_SetToolMode", s);
    }

    void GetSwitchDrawModeMess(object data)
    {
        // The payload is a bool array whose first item selects Screen mode.
        bool isScreen = (data as bool[])[0];
        SwitchDrawMode(isScreen);
    }

    void GetSwitchARModeMess(object data)
    {
        // Any payload other than the string "AR" turns AR off.
        bool isAR = (data as string) == "AR";
        SwitchARMode(isAR);
    }

    bool m_isOnTouch = false;
    TOUCHTYPE GetTouchType()
    {
        // Returns NONE unless the left button is pressed, held or released this frame.
        if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0) && !Input.GetMouseButton(0))
        {
            return TOUCHTYPE.NONE;
        }
        // The pointer counts as on UI when the event system reports it over a UI object, except on
        // a phone when the front-most pick is tagged "MainView", the remote view.
        bool isOnUI = true;

        // Input.GetTouch(0) is read only when a touch exists; with a mouse on PC the mouse pointer id is used.
        if (!EventSystem.current.IsPointerOverGameObject(Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1))
        {
            isOnUI = false;
        }
        else
        {
            if (DataManager.runPlatform == Platform.PHONE)
            {
                var obj = GetFirstPickGameObject(Input.mousePosition);
                if (obj.tag == "MainView")//远程视图的处理
                {
                    isOnUI = false;
                }
            }
        }
        // Over UI, only a release ending a touch that began off UI is reported, so a stroke
        // dragged onto UI still closes. Off UI, a hold or release counts only after a TOUCHDOWN
        // this method returned.
        if (isOnUI)
        {
            if (Input.GetMouseButtonUp(0) && m_isOnTouch)
            {
                m_isOnTouch = false;
                return TOUCHTYPE.TOUCHUP;
            }
            else
            {
                return TOUCHTYPE.NONE;
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_isOnTouch = true;
                return TOUCHTYPE.TOUCHDOWN;
            }
            else if (Input.GetMouseButton(0) && m_isOnTouch)
            {
                return TOUCHTYPE.ONTOUCH;
            }
            else if (Input.GetMouseButtonUp(0) && m_isOnTouch)
            {
                m_isOnTouch = false;
                return TOUCHTYPE.TOUCHUP;
            }
        }
        return TOUCHTYPE.NONE;
    }


    private float lastSendTime = 0f;
    /// <summary>
    /// On phones positions pass through. On PC the remote view rect is scaled by Screen.width/1920,
    /// its corner (position minus half the scaled size) is subtracted when type is below 4, and the
    /// result is divided by the scale into a 1080x1920 space (1920x1080 when horizontal), truncated
    /// with z = 0. Example: Screen.width 1920 and a 540x960 rect centred at (960,540) give scale
    /// 0.5 and corner (690,60), so (960,540) maps to (540,960).
    /// </summary>
    Vector3 AdjustTouchPosForPC(Vector3 pos, int type = 0)
    {
        if (DataManager.runPlatform == Platform.PHONE)
        {
            return pos;
        }
        RectTransform _ViewRect = RemoteViewForPC.mViewRect;
        Vector2 viewAdd = Screen.width * _ViewRect.rect.size / (1920f);
        Vector2 scale = new Vector2(viewAdd.x / 1080, viewAdd.y / 1920);
        if (RemoteViewForPC.mViewType == ViewType.Horizontal)
        {
            scale = new Vector2(viewAdd.x / 1920, viewAdd.y / 1080);
        }
        Vector3 start = _ViewRect.position - new Vector3(viewAdd.x / 2, viewAdd.y / 2, 0);

        start = new Vector3((int)start.x, (int)start.y, (int)start.z);
        if (type < 4)
        {
            pos -= (start);
        }
        pos = new Vector3((int)(pos.x / scale.x), (int)(pos.y / scale.y), 0);
        return pos;
    }
}
