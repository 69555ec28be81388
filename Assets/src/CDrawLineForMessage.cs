/*
 * Turns screen touches into on-screen and world-space annotations: freehand lines, placed marker
 * prefabs and circles. These are parented under one of two roots picked by the user type and the
 * drawing mode. An outside caller sets m_touchType and the tool, colour and size fields, then
 * calls ControlByTools once per touch phase, which sends the work to TouchDown, OnTouch and
 * TouchUp for lines or places and drags a single object for signs and circles. Positions come from
 * an AR hit test, a physics raycast, or a fixed depth in front of a camera. Freshly placed marks
 * are shown half transparent and get their materials back when the touch ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CDrawLineForMessage : MonoBehaviour
{
    /// <summary>
    /// Chooses where new marks are parented. In free mode (main-user flag differs from
    /// mDrawInScreen) it is the scene-level m_lineRoot. Otherwise it is m_shotsRoot, which Start
    /// finds under the main camera, so marks placed there move with the camera.
    /// </summary>
    public GameObject LineRoot
    {
        get
        {
            // C# evaluates == and != left to right, so this reads (mUserType == Main) !=
            // mDrawInScreen and is true when exactly one side holds; the same test, or its ==
            // form, picks free or static handling throughout the class.
            if (TestHome.app.mUserType == (int)USER.Main !=
                Global.Ins.DrawTouSrc.mDrawInScreen)
                return m_lineRoot;
            else
                return m_shotsRoot;
        }
    }

    /// <summary>
    /// Prefab templates loaded from Resources in Start; these are cloned, never placed directly.
    /// </summary>
    GameObject m_lineObj;
    GameObject m_signObj;
    GameObject m_circobj;

    /// <summary>
    /// Touch-point indicator, created once in Start and moved rather than recreated for each touch.
    /// </summary>
    GameObject m_pointObj;
    /// <summary>
    /// Seconds left before the indicator hides; -1 means no countdown is running, so it stays
    /// visible.
    /// </summary>
    float m_pointEnbTime = -1;

    /// <summary>
    /// Number, rotate and rorw marker prefabs, loaded in InitSignListObj; the matching 1-based ids
    /// below index them at id - 1.
    /// </summary>
    List<GameObject> m_numSign = new List<GameObject>();
    List<GameObject> m_roteSign = new List<GameObject>();
    List<GameObject> m_rorwSign = new List<GameObject>();
    /// <summary>
    /// Object created by the current touch (line, sign or circle); later phases of the same touch
    /// move or finish it, and it is cleared to null on touch-up for signs and circles.
    /// </summary>
    GameObject m_currentDrawObj;
    /// <summary>
    /// Line renderers in creation order; drawing code always writes to the last entry, so a line
    /// must be created before any point is written.
    /// </summary>
    List<LineRenderer> m_lineList = new List<LineRenderer>();
    SPLineTest m_currentSPLine;

    /// <summary>
    /// Screen position of the last touch accepted as a line point, used for the 20-pixel spacing
    /// check in OnTouch.
    /// </summary>
    Vector3 m_lastTouchPos = Vector3.zero;
    /// <summary>
    /// Screen position where a sign or circle was placed; a drag must move more than 5 pixels from
    /// it before the object follows.
    /// </summary>
    Vector3 m_signStartPos = Vector3.zero;
    [HideInInspector]
    public List<Color> m_colorList = new List<Color>();
    //工具栏枚举
    public enum CURRENTTOOL
    { BRUSH, SIGN, NUMBER, RORW, ROTATE, MODEL, NONE }
    //画板相关枚举
    enum DRAWSTATE { H_PLANE, V_PLANE, NONE }
    /// <summary>
    /// Set by the caller before each ControlByTools call to say which phase of the touch is being
    /// handled.
    /// </summary>
    public enum TOUCHTYPE { TOUCHDOWN, ONTOUCH, TOUCHUP ,NONE};
    [HideInInspector]
    public int m_cxSize = 2;
    [HideInInspector]
    public int m_CurrentColorId;
    DRAWSTATE m_touchState = DRAWSTATE.NONE;
    [HideInInspector]
    public CURRENTTOOL m_currentTool = CURRENTTOOL.NONE;
    [HideInInspector]
    public TOUCHTYPE m_touchType = TOUCHTYPE.NONE;

    GameObject m_lineRoot;
    GameObject m_shotsRoot;

    bool m_isOnTouch;

    /// <summary>
    /// Number of points written to the current line, which is also the index of the next point to
    /// write.
    /// </summary>
    int m_newLinePointNum;
    /// <summary>
    /// Next number to write on a sign's text, cycling 1 to 99; m_numSignIDTemp holds it while
    /// ReSaveSignNum has it reset for shots.
    /// </summary>
    public int m_numSignID = 1; //标记用ID
    public int m_numSignIDTemp = 1; //标记用ID
    int m_rorwSignID = 1;
    int m_rotateSignID = 1;
    float m_planeY;
    Ray m_onTouchRay;
    RaycastHit m_onTouchHitInfo;
    /// <summary>
    /// For each mark currently shown translucent, the materials it had before, in the order
    /// GetComponentsInChildren returned its renderers.
    /// </summary>
    Dictionary<GameObject, List<Material>> mSignMateriaslDic = new Dictionary<GameObject, List<Material>>();
    Material mAlphaMate;
    /// <summary>
    /// Makes a new mark half transparent. It records each renderer's material, swaps in the shared
    /// alpha material tinted with the current colour at alpha 0.5, and sets every Text to alpha
    /// 0.5. An object already in the dictionary is skipped, so the first recorded materials are
    /// never overwritten.
    /// </summary>
    void AddSignMaterias(GameObject obj)
    {
        if (obj == null)
            return;
        if (!mSignMateriaslDic.ContainsKey(obj))
        {
            List<Material> mates = new List<Material>();
            Renderer[] renders = obj.GetComponentsInChildren<Renderer>();
            Color temC = m_colorList[m_CurrentColorId];
            foreach (var item in renders)
            {
                mates.Add(item.material);
            }
            for (int i = 0; i < renders.Length; i++)
            {
                renders[i].material = mAlphaMate;
                renders[i].material.color = new Color(temC.r, temC.g, temC.b, 0.5f);
            }
            var texts = obj.GetComponentsInChildren<Text>();
            foreach (var text in texts)
            {

                text.color = new Color(text.color.r, text.color.g, text.color.b, 0.5f);
            }
            mSignMateriaslDic.Add(obj, mates);
        }
    }
    /// <summary>
    /// Puts back the materials recorded by AddSignMaterias, sets text alpha back to 1 and forgets
    /// the object; objects not in the dictionary are ignored.
    /// </summary>
    void DeleteDignMaterials(GameObject obj)
    {
        if (obj == null)
            return;
        if (mSignMateriaslDic.ContainsKey(obj))
        {
            Renderer[] renders = obj.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renders.Length; i++)
            {
                // Restores by position, so the object must still have the same renderers in the
                // same order as when it was recorded.
                renders[i].material = mSignMateriaslDic[obj][i];
            }
            var texts = obj.GetComponentsInChildren<Text>();
            foreach (var text in texts)
            {

                text.color = new Color(text.color.r, text.color.g, text.color.b, 1);
            }
            mSignMateriaslDic.Remove(obj);
        }
    }
    /// <summary>
    /// Restores every translucent mark. Keys are copied first because DeleteDignMaterials removes
    /// entries, and changing a Dictionary while enumerating it throws.
    /// </summary>
    void ResetAllMetarias()
    {
        List<GameObject> temp = new List<GameObject>();
        foreach (var item in mSignMateriaslDic)
        {
            temp.Add(item.Key);
        }
        for (int i = 0; i < temp.Count; i++)
        {

            DeleteDignMaterials(temp[i]);
        }
    }
    /// <summary>
    /// Loads templates and sets up both roots and the colour list; every tool path depends on
    /// these, so nothing may call ControlByTools before Start has run.
    /// </summary>
    void Start()
    {
        //加载标记点实例
        m_lineObj = Resources.Load("Line") as GameObject;
        m_signObj = Resources.Load("SignNum") as GameObject;
        m_circobj = Resources.Load("cricle") as GameObject;
        m_pointObj = Instantiate(Resources.Load("PointUI") as GameObject);
        m_pointObj.SetActive(false);
        m_lineRoot = new GameObject("LineRoot1");
        // Needs a child named ShotsSignRoot1 under the main camera; if it is missing, Find returns
        // null and .gameObject throws here.
        m_shotsRoot = Camera.main.transform.Find("ShotsSignRoot1").gameObject;
        mAlphaMate = Resources.Load<Material>("SignlAlpha");
        InitColorList();
        InitSignListObj();
    }

    /// <summary>
    /// Loads Num/1..9, Rotate/1..6 and Rorw/1..2; these counts match the id ranges accepted by
    /// SetSonBtnId.
    /// </summary>
    void InitSignListObj()
    {
        for (int i = 1; i <= 9; i++)
        {
            GameObject sign = Resources.Load("Num/" + i) as GameObject;
            m_numSign.Add(sign);
        }
        for (int i = 1; i <= 6; i++)
        {
            GameObject sign = Resources.Load("Rotate/" + i) as GameObject;
            m_roteSign.Add(sign);
        }
        for (int i = 1; i <= 2; i++)
        {
            GameObject sign = Resources.Load("Rorw/" + i) as GameObject;
            m_rorwSign.Add(sign);
        }
    }

    /// <summary>
    /// Hides or shows only m_lineRoot by scaling it to zero rather than deactivating it, so its
    /// children keep their state; m_shotsRoot is not affected.
    /// </summary>
    public void SetSignVisible(bool _visible)
    {
        m_lineRoot.transform.localScale = _visible ? Vector3.one : Vector3.zero;
    }

    /// <summary>
    /// Picks which prefab the current tool will use; ids outside 1..9, 1..6 or 1..2 for the number,
    /// rotate and rorw tools are ignored and the previous id is kept.
    /// </summary>
    public void SetSonBtnId(int _id)
    {
        switch (m_currentTool)
        {
            case CURRENTTOOL.NUMBER:
                if (_id > 0 && _id <= 9)
                    m_numSignID = _id;
                break;
            case CURRENTTOOL.ROTATE:
                if (_id > 0 && _id <= 6)
                    m_rotateSignID = _id;
                break;
            case CURRENTTOOL.RORW:
                if (_id > 0 && _id <= 2)
                    m_rorwSignID = _id;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Applies colour index, brush size and tool in one call; the colour index is not range-checked
    /// here and is later used to index m_colorList.
    /// </summary>
    public void SetToolsInfo(int color, int size, int tool)
    {
        m_CurrentColorId = color;
        SetCXSize(size);
        SetCurrentTool(tool);
    }

    public void SetCurrentTool(int _tool)
    {
        MyLog.Log("切换工具为：" + m_currentTool);
        m_currentTool = (CURRENTTOOL)_tool;
    }
    public void SetCXSize(int _size)
    {
        m_cxSize = _size;
    }
    /// <summary>
    /// Replaces the palette and also clears the tracked line list, so later point writes only see
    /// lines created after this call.
    /// </summary>
    public void SetColorList(List<Color> _colorList)
    {
        m_lineList.Clear();
        m_colorList = _colorList;
    }

    /// <summary>
    /// Builds the palette from the Image colour on the first child of each child of
    /// ColorRoot/Color, appending to any colours already present; if ColorRoot is absent the list
    /// is left unchanged.
    /// </summary>
    public void InitColorList()
    {
        m_lineList.Clear();
        if (null != GameObject.Find("ColorRoot"))
        {
            GameObject temp = GameObject.Find("ColorRoot").transform.Find("Color").gameObject;
            for (int i = 0; i < temp.transform.childCount; i++)
            {
                m_colorList.Add(temp.transform.GetChild(i).GetChild(0).GetComponent<Image>().color);
            }
        }
    }


    /// <summary>
    /// Creates the marker for the current tool, tints it and numbers its text. It is called only
    /// from the SIGN branch of ControlByTools, so m_currentTool is SIGN when it runs and the SIGN
    /// case supplies the object.
    /// </summary>
    GameObject GetObjByToolType()
    {
        GameObject obj = null;
        MyLog.Log("Touch:创建标签0");
        switch (m_currentTool)
        {
            case CURRENTTOOL.SIGN:
                obj = Instantiate(m_signObj);
                // In static mode the sign is fixed to its placement, so its LookAtCamera
                // components are removed and it stops turning toward the camera.
                if (TestHome.app.mUserType == (int)USER.Main ==
                Global.Ins.DrawTouSrc.mDrawInScreen)
                {
                    LookAtCamera[] lookScr = obj.transform.GetComponentsInChildren<LookAtCamera>();
                    foreach (var item in lookScr)
                    {
                        Destroy(item);
                    }
                }
                    
                break;
            case CURRENTTOOL.NUMBER:
                obj = Instantiate(m_numSign[m_numSignID - 1]);
                // Advances the number id with wrap-around: 3 becomes 4, and 9 becomes 9 % 9 + 1 =
                // 1.
                m_numSignID = m_numSignID % 9 + 1;
                break;
            case CURRENTTOOL.RORW:
                obj = Instantiate(m_rorwSign[m_rorwSignID - 1]);
                break;
            case CURRENTTOOL.ROTATE:
                obj = Instantiate(m_roteSign[m_rotateSignID - 1]);
                break;
            default:
                break;
        }
        // Renderers named dituo get the palette colour times 0.6, which darkens every channel and
        // the alpha too: (1, 0.5, 0, 1) becomes (0.6, 0.3, 0, 0.6). Renderers named red and green
        // keep fixed colours, and every other renderer gets the plain palette colour.
        MeshRenderer[] mrs = obj.GetComponentsInChildren<MeshRenderer>();
        foreach (var item in mrs)
        {
            if (item.name == "dituo")
            {
                item.material.color = m_colorList[m_CurrentColorId] * 0.6f;
                continue;
            }
            if (item.name == "red")
            {
                item.material.color = Color.red;
                continue;
            }
            if (item.name == "green")
            {
                item.material.color = Color.green;
                continue;
            }
            item.material.color = m_colorList[m_CurrentColorId];
        }
        // Each Text gets the current number and then bumps it, wrapping after 99: with id 7 the
        // text shows 7 and the id becomes 8, and 99 becomes 1.
        Text[] num = obj.GetComponentsInChildren<Text>();
        foreach (var item in num)
        {
            item.color = m_colorList[m_CurrentColorId];
            item.text = m_numSignID.ToString();
            m_numSignID = m_numSignID % 99 + 1;
        }
        MyLog.Log("Touch:创建标签完成0");
        // While a shot is being taken the mark is left opaque and is not recorded for later
        // restoring.
        if (!Global.Ins.IsShotsing)
        {
            AddSignMaterias(obj);
        }
        return obj;
    }

    /// <summary>
    /// Counts down the hide timer started on touch-up and hides the indicator when it reaches zero;
    /// while the timer is -1 nothing happens.
    /// </summary>
    void SetpointObjActive()
    {
        if (m_pointObj.activeInHierarchy && m_pointEnbTime > 0)
        {
            m_pointEnbTime -= Time.deltaTime;
            if (m_pointEnbTime <= 0)
            {
                m_pointEnbTime = -1;
                m_pointObj.SetActive(false);
            }
        }
    }
    void Update()
    {
      
        SetpointObjActive();
    }

    /// <summary>
    /// Draws the touch indicator at depth 1 in front of the main camera. Touch-down shows and tints
    /// it and cancels any pending hide, a move only repositions it, and touch-up starts a
    /// one-second hide that Update carries out.
    /// </summary>
    void ShowPointUI(Vector3 _touchPos)
    {
        if (m_touchType == TOUCHTYPE.TOUCHDOWN)
        {
            m_pointObj.SetActive(true);
            m_pointObj.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(_touchPos.x, _touchPos.y, 1f));
            Color temC = m_colorList[m_CurrentColorId];
            foreach (var item in m_pointObj.GetComponentsInChildren<SpriteRenderer>())
            {
                item.color = new Color(temC.r, temC.g, temC.b, 0.3f);
            }
            // GetComponentsInChildren also returns the root's own SpriteRenderer, so every sprite
            // first gets alpha 0.3 and then the root is overwritten with 0.5.
            m_pointObj.GetComponent<SpriteRenderer>().color = new Color(temC.r, temC.g, temC.b, 0.5f);
            m_pointEnbTime = -1;
        }
        else if (m_touchType == TOUCHTYPE.ONTOUCH)
        {
            m_pointObj.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(_touchPos.x, _touchPos.y, 1f));
        }
        else if (m_touchType == TOUCHTYPE.TOUCHUP)
        {
            // Starts the one-second delay before the indicator hides.
            m_pointEnbTime = 1f;
        }
    }
    /// <summary>
    /// Main entry for each touch phase. It uses m_currentTool, m_touchType and the mode test to
    /// choose between freehand lines, circles and signs.
    /// </summary>
    public void ControlByTools(Vector3 _touchPos )
    {
        // Outside AR play in free mode nothing is drawn: the main user's touches are dropped and
        // other users only see the indicator move.
        if (!Global.Ins.mPlayingAR && TestHome.app.mUserType == (int)USER.Main != Global.Ins.DrawTouSrc.mDrawInScreen)
        {
            if (TestHome.app.mUserType == (int)USER.Main)
                return;
            ShowPointUI(_touchPos);
            return;
        }
        switch (m_currentTool)
        {
            case CURRENTTOOL.BRUSH:
                // In static mode the brush draws a freehand line; in free mode it places a circle
                // on touch-down and drags it while the touch moves.
                if (TestHome.app.mUserType == (int)USER.Main ==
                    Global.Ins.DrawTouSrc.mDrawInScreen)
                {
                    if (m_touchType == TOUCHTYPE.TOUCHDOWN)
                        TouchDown(_touchPos);
                    else if (m_touchType == TOUCHTYPE.ONTOUCH)
                        OnTouch(_touchPos);
                    else if (m_touchType == TOUCHTYPE.TOUCHUP)
                    {
                        TouchUp();
                        ResetAllMetarias();
                    }
                }
                else
                {
                    // IsRemoteSign stays true from touch-down to touch-up, marking that a remote
                    // placement is in progress.
                    if (m_touchType == TOUCHTYPE.TOUCHDOWN)
                    {
                        Global.Ins.IsRemoteSign = true;
                        m_signStartPos = _touchPos;
                        CreatACircle(_touchPos);
                    }
                    else if (m_touchType == TOUCHTYPE.ONTOUCH)
                    {
                        // The circle only follows once the touch has moved more than 5 pixels from
                        // where it was placed.
                        if (null != m_currentDrawObj && Vector3.Distance(m_signStartPos, _touchPos) > 5f)
                        {
                            // Moving the start point to (-10, -10, -10) keeps any later on-screen
                            // touch (x, y >= 0) at least 14 units away, so after the first drag
                            // past the threshold every move is followed.
                            m_signStartPos = (-10f) * Vector3.one;
                            m_onTouchRay = Camera.main.ScreenPointToRay(_touchPos);
                            var _hitPos = ARHitTesting.Ins.GetHitTran(_touchPos);
                            //确定位置
                            bool _hasPoint = Physics.Raycast(m_onTouchRay, out m_onTouchHitInfo);
                            // Vector3.zero stands for no AR hit. A non-zero AR hit position wins
                            // over the physics hit point, and with neither the object stays where
                            // it is.
                            if (_hasPoint || _hitPos.position != Vector3.zero)
                            {
                                m_currentDrawObj.transform.position =
                                    _hitPos.position != Vector3.zero ? _hitPos.position : m_onTouchHitInfo.point;
                                m_currentDrawObj.transform.LookAt(Camera.main.transform);

                                //检测到平面时
                                if (_hasPoint && (m_onTouchHitInfo.collider.tag == "plane" || m_onTouchHitInfo.collider.tag == "Model"))
                                {
                                    // On a plane or Model surface the object's forward axis is
                                    // turned to the surface normal, and on a Model the exact
                                    // physics hit point replaces the AR position.
                                    m_currentDrawObj.transform.eulerAngles = Quaternion.FromToRotation(Vector3.forward, m_onTouchHitInfo.normal).eulerAngles;
                                    if (m_onTouchHitInfo.collider.tag == "Model")
                                    {
                                        m_currentDrawObj.transform.position = m_onTouchHitInfo.point;
                                    }
                                }
                            }
                        }
                    }
                    else if (m_touchType == TOUCHTYPE.TOUCHUP)
                    {
                        
                        // Ends the circle drag: the object is let go and every translucent mark
                        // gets its materials back.
                        Global.Ins.IsRemoteSign = false;
                        m_isOnTouch = false;
                        m_currentDrawObj = null;
                        ResetAllMetarias();
                    }
                }
                break;
            case CURRENTTOOL.SIGN:
                //标记工具
                if (m_touchType == TOUCHTYPE.TOUCHDOWN)
                {
                    MyLog.Log("mess：射线检测");
					Global.Ins.IsRemoteSign = true;
					Debug.Log("远程空间标注");
                    // The previous object is dropped first, so if neither hit test finds a point
                    // in free mode no sign is created and the later phases have nothing to move.
                    m_currentDrawObj = null;
                    m_onTouchRay = Camera.main.ScreenPointToRay(_touchPos);
                    //确定位置
                    bool _hasPoint = Physics.Raycast(m_onTouchRay, out m_onTouchHitInfo);
                    var _hitPos = ARHitTesting.Ins.GetHitTran(_touchPos);
                    if (_hasPoint || _hitPos.position != Vector3.zero)
                    {
                        //主播端自由模式
                        if (TestHome.app.mUserType == (int)USER.Main !=
                            Global.Ins.DrawTouSrc.mDrawInScreen)
                        {
                            // Free mode puts the sign on the hit point with the AR hit's rotation
                            // turned -90 degrees about its local X, and points it along the
                            // surface normal when a plane or Model is hit.
                            MyLog.Log("自由模式");
                            GameObject drawSignObj = GetObjByToolType();
                            drawSignObj.transform.position =
                                _hitPos.position != Vector3.zero ? _hitPos.position : m_onTouchHitInfo.point;
                            drawSignObj.transform.parent = LineRoot.transform;

                            //按插入平面设置角度
                            {
                                    drawSignObj.transform.rotation = _hitPos.rotation;
                                    drawSignObj.transform.Rotate(-90, 0, 0, Space.Self);
                            }

                            m_currentDrawObj = drawSignObj;
                            if (_hasPoint)
                            {
                                if (m_onTouchHitInfo.collider.tag == "plane" || m_onTouchHitInfo.collider.tag == "Model")
                                {
                                    drawSignObj.transform.eulerAngles = Quaternion.FromToRotation(Vector3.forward, m_onTouchHitInfo.normal).eulerAngles;

                                    if (m_onTouchHitInfo.collider.tag == "Model")
                                    {
                                        // A sign placed on a Model is also registered with that
                                        // model's SignMapping under the current root.
                                        SignMapping mapping = SignMapping.GetScr(m_onTouchHitInfo.collider.gameObject, LineRoot);
                                        mapping.AddSign(drawSignObj);
                                    }
                                    m_signStartPos = _touchPos;
                                    MyLog.Log("自由模式：放置完成");
                                }
                            }
                        }
                    }
                    //浏览端
                    if (TestHome.app.mUserType == (int)USER.Main ==
                        Global.Ins.DrawTouSrc.mDrawInScreen)
                    {
                        // Static mode places the sign at depth 1 in front of CamView.Cam, turned
                        // to face the viewer, and keeps it hidden until touch-up.
                        MyLog.Log("静态模式");
                        GameObject drawSignObj = GetObjByToolType();
                        drawSignObj.transform.position =
                            CamView.Cam.ScreenToWorldPoint(new Vector3(_touchPos.x, _touchPos.y, 1f));
                        drawSignObj.transform.parent = LineRoot.transform;
                        if (m_currentTool == CURRENTTOOL.SIGN)
                        {
                            drawSignObj.transform.rotation = Camera.main.transform.rotation;
                            drawSignObj.transform.Rotate(0, 180, 0, Space.Self);
                            drawSignObj.transform.GetChild(0).localEulerAngles = new Vector3(-90, 0, 0);
                        }
                        // The sign and its renderers and canvases are moved to the Model layer.
                        // The LookAtCamera components are given a fixed rotation and then
                        // disabled, so the sign keeps one orientation.
                        int modelLayer = LayerMask.NameToLayer("Model");
                        drawSignObj.layer = modelLayer;
                        foreach (var item in drawSignObj.transform.GetComponentsInChildren<Renderer>())
                        {
                            item.gameObject.layer = modelLayer;
                        }
                        foreach (var item in drawSignObj.transform.GetComponentsInChildren<Canvas>())
                        {
                            item.gameObject.layer = modelLayer;
                        }
                        foreach (var item in drawSignObj.transform.GetComponentsInChildren<LookAtCamera>())
                        {
                            item.transform.rotation = Camera.main.transform.rotation;
                            item.transform.Rotate(0, 180, 0, Space.Self);
                            item.enabled = false;
                        }
                        // Kept inactive while the finger is down; the touch-up branch activates
                        // it.
                        drawSignObj.SetActive(false);
                        m_currentDrawObj = drawSignObj;
                        m_signStartPos = _touchPos;
                        MyLog.Log("静态模式：放置完成");
                    }

                }
                else if (m_touchType == TOUCHTYPE.ONTOUCH)
                {
                    // Dragging uses the same 5-pixel threshold and the same far-away reset of
                    // m_signStartPos as the circle drag.
                    if (null != m_currentDrawObj && Vector3.Distance(m_signStartPos, _touchPos) > 5f)
                    {
                        m_onTouchRay = Camera.main.ScreenPointToRay(_touchPos);
                        m_signStartPos = (-10f) * Vector3.one;
                        //确定位置
                        bool _hasPoint = Physics.Raycast(m_onTouchRay, out m_onTouchHitInfo);
                        var _hitPos = ARHitTesting.Ins.GetHitTran(_touchPos);
                        if (_hasPoint || _hitPos.position != Vector3.zero)
                        {
                            //主播端自由模式
                            if (TestHome.app.mUserType == (int)USER.Main !=
                                Global.Ins.DrawTouSrc.mDrawInScreen)
                            {
                                // Free mode repeats the placement of touch-down on every move: AR
                                // or physics position, AR rotation turned -90 degrees about local
                                // X, and normal alignment on plane or Model hits.
                                m_currentDrawObj.transform.position =
                                    _hitPos.position != Vector3.zero ? _hitPos.position : m_onTouchHitInfo.point;
                                m_currentDrawObj.transform.rotation = _hitPos.rotation;
                                m_currentDrawObj.transform.Rotate(-90, 0, 0, Space.Self);
                                if (_hasPoint)
                                {
                                    if (m_onTouchHitInfo.collider.tag == "plane" || m_onTouchHitInfo.collider.tag == "Model")
                                        m_currentDrawObj.transform.eulerAngles = Quaternion.FromToRotation(Vector3.forward, m_onTouchHitInfo.normal).eulerAngles;
                                }
                            }
                        }
                        //浏览端
                        if (TestHome.app.mUserType == (int)USER.Main ==
                            Global.Ins.DrawTouSrc.mDrawInScreen)
                        {
                            // Static mode follows the finger at depth 1 in front of CamView.Cam
                            // and reapplies the facing, the layer and the frozen LookAtCamera
                            // rotation.
                            m_currentDrawObj.transform.position =
                            CamView.Cam.ScreenToWorldPoint(new Vector3(_touchPos.x, _touchPos.y, 1f));
                            m_currentDrawObj.transform.parent = LineRoot.transform;
                            if (m_currentTool == CURRENTTOOL.SIGN)
                            {
                                m_currentDrawObj.transform.rotation = Camera.main.transform.rotation;
                                m_currentDrawObj.transform.Rotate(0, 180, 0, Space.Self);
                                m_currentDrawObj.transform.GetChild(0).localEulerAngles = new Vector3(-90, 0, 0);
                            }
                            int modelLayer = LayerMask.NameToLayer("Model");
                            m_currentDrawObj.layer = modelLayer;
                            foreach (var item in m_currentDrawObj.transform.GetComponentsInChildren<Renderer>())
                            {
                                item.gameObject.layer = modelLayer;
                            }
                            foreach (var item in m_currentDrawObj.transform.GetComponentsInChildren<LookAtCamera>())
                            {
                                item.transform.rotation = Camera.main.transform.rotation;
                                item.transform.Rotate(0, 180, 0, Space.Self);
                                item.enabled = false;
                            }
                        }
                    }
                }
                else if (m_touchType == TOUCHTYPE.TOUCHUP)
                {
                    Global.Ins.IsRemoteSign = false;
                    Debug.Log("远程空间标注完成");
                    // Shows the sign hidden since a static-mode touch-down and ends the placement;
                    // marks go back to their own materials.
                    if (null != m_currentDrawObj)
                        m_currentDrawObj.SetActive(true);
                    m_currentDrawObj = null;
                    m_isOnTouch = false;
                    ResetAllMetarias();
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Starts a freehand line. CreatALine must run first because CheckTouchState writes the first
    /// point into the last LineRenderer in m_lineList and may register m_currentDrawObj with a
    /// model. The SPLineTest component added afterwards is what OnTouch later asks to update the
    /// line's collider.
    /// </summary>
    void TouchDown(Vector3 _touchPos)
    {
        m_isOnTouch = true;
        m_newLinePointNum = 0;
        CreatALine();
        CheckTouchState(_touchPos);//检查状态
        m_lastTouchPos = _touchPos;

        //添加划线的脚本组件
        m_currentSPLine = m_currentDrawObj.AddComponent<SPLineTest>();
    }

    /// <summary>
    /// Adds one point per accepted move. A point needs a non-zero next position (zero means the hit
    /// test found nothing), more than 0.002 units from the line's last point, and more than 20
    /// screen pixels from the last accepted touch.
    /// </summary>
    void OnTouch(Vector3 _touchPos)
    {
        if (!m_isOnTouch)
            return;
        //检查坐标与状态
        Vector3 _nextPos = GetNextLinePoint(_touchPos);
        if (_nextPos != Vector3.zero && Vector3.Distance(
                m_lineList[m_lineList.Count - 1].GetPosition(m_newLinePointNum - 1), _nextPos) > 0.002f && Vector3.Distance(m_lastTouchPos, _touchPos) > 20f)
        {
            //浏览端
            if (!Global.Ins.DrawTouSrc.mDrawInScreen && UserLoad.UserType == 0)
            {
                // In this case the world point is stored in LineRoot's local space so the line
                // stays attached to the root.
                _nextPos = LineRoot.transform.InverseTransformPoint(_nextPos);
            }

            // Grows the renderer by one slot and writes the point at index m_newLinePointNum, then
            // advances it: after the first point it is 1, so the next move writes index 1 with
            // positionCount 2.
            m_lineList[m_lineList.Count - 1].positionCount =
                    m_newLinePointNum + 1;
           
            m_lineList[m_lineList.Count - 1].SetPosition(m_newLinePointNum++, _nextPos);

            // Refreshes the line's collider size after every added point.
            m_currentSPLine.Lineph();//设置线段的碰撞大小
            m_lastTouchPos = _touchPos;
        }
    }

    /// <summary>
    /// Ends a freehand line. A line with one point or fewer is destroyed when its renderer holds
    /// one position or fewer; otherwise it is parented under the current root.
    /// </summary>
    void TouchUp()
    {
        m_isOnTouch = false;
        if (m_newLinePointNum <= 1)
        {
            if (m_currentDrawObj != null && m_currentDrawObj.GetComponent<LineRenderer>() != null && m_currentDrawObj.GetComponent<LineRenderer>().positionCount <= 1)
            {
                Destroy(m_currentDrawObj);
            }
            MyLog.Log("线条点数过少");
            return;
        }
        m_currentDrawObj.transform.parent = LineRoot.transform;
        MyLog.Log("完成画线在" + LineRoot.name);
    }
    /// <summary>
    /// 撤销
    /// </summary>
    /// <param name="_count">撤销个数</param>
    public void Revoke(int _count = 1)
    {
        // A count of zero or less means undo everything: the count becomes the root's child count,
        // numbering restarts at 1 and the indicator hides.
        if (_count <= 0)
        {
            _count = LineRoot.transform.childCount;
            m_numSignID = 1;
            m_pointObj.SetActive(false);
        }
        int childCount = LineRoot.transform.childCount;
        // Removes children from the last one backwards. Children are destroyed at the end of the
        // frame, so the indexes stay valid inside the loop; asking for more than the child count
        // only removes what exists. For example, 5 children and a count of 2 removes children 4
        // and 3.
        for (int i = 1; i <= _count; i++)
        {
            //撤销数不能超过层侍数
            if (childCount - i >= 0)
            {
                // Instantiate names clones with the (Clone) suffix, so this matches signs cloned
                // from the SignNum prefab and steps the number back, never below 1.
                if (LineRoot.transform.GetChild(childCount - i).gameObject.name == "SignNum(Clone)"
                    && m_numSignID > 1)
                {
                    m_numSignID--;
                }

                Destroy(LineRoot.transform.GetChild(childCount - i).gameObject);
            }
        }
    }

    /// <summary>
    /// Before a shot the current number is saved and numbering restarts at 1; after the shot the
    /// saved number comes back.
    /// </summary>
    public void ReSaveSignNum(bool _onShots)
    {
        if (_onShots)
        {
            m_numSignIDTemp = m_numSignID;
            m_numSignID = 1;
        }
        else
        {
            m_numSignID = m_numSignIDTemp;
        }
    }

    /// <summary>
    /// Rebuilds a line from screen points: each one is taken to depth 1 in front of CamView.Cam and
    /// stored in the line's parent space. The list must have at least one point, because _points[0]
    /// is read before any is added.
    /// </summary>
    public void DrawALine(List<Vector2> _points)
    {
        CreatALine();
        MyLog.Log("线条点数：" + _points.Count);

        MyLog.Log("起始点：" + _points[0].ToString());
        LineRenderer _temp = m_lineList[m_lineList.Count - 1];

        foreach (var _point in _points)
        {
            _temp.positionCount++;
            Vector3 newPos = CamView.Cam.ScreenToWorldPoint(
                new Vector3(_point.x, _point.y, 1f));
            newPos = _temp.transform.parent.InverseTransformPoint(newPos);
            _temp.SetPosition(_temp.positionCount - 1, newPos);
        }
        MyLog.Log("绘制完成");
    }


    /// <summary>
    /// Clones the line prefab, tints it, sizes it (0.01 x brush size, so size 2 gives 0.02) and
    /// parents it under the current root. The new line becomes both m_currentDrawObj and the last
    /// entry of m_lineList.
    /// </summary>
    void CreatALine()
    {
        //画线生成的线条实例
        
        GameObject _temp = Instantiate(m_lineObj);
        m_currentDrawObj = _temp;
        LineRenderer _lineRenderer = _temp.GetComponent<LineRenderer>();

        m_lineList.Add(_lineRenderer);
        _lineRenderer.material.color = m_colorList[m_CurrentColorId];
        _lineRenderer.widthMultiplier = 0.01f * m_cxSize;
        m_currentDrawObj.transform.parent = LineRoot.transform;

        //浏览端线条层级不同且无次级父对象
        if (TestHome.app.mUserType == (int)USER.Main ==
            Global.Ins.DrawTouSrc.mDrawInScreen)
        {
            // In static mode the line uses local positions, and its transform is reset under the
            // root, so its points are measured from the root's own origin, rotation and scale.
            _lineRenderer.useWorldSpace = false;
            m_currentDrawObj.transform.localPosition = Vector3.zero;
            m_currentDrawObj.transform.localEulerAngles = Vector3.zero;
            m_currentDrawObj.transform.localScale = Vector3.one;
            m_currentDrawObj.layer = LayerMask.NameToLayer("Model");
        }
        MyLog.Log("创建线条到" + LineRoot.name);
    }



    /// <summary>
    /// Places a circle marker. The default is depth 0.5 in front of CamView.Cam facing the main
    /// camera. A hit replaces the position, a plane or Model hit turns the circle to the surface
    /// normal, and a Model hit also registers it with that model's SignMapping.
    /// </summary>
    void CreatACircle(Vector3 _touchPos)
    {
        Vector3 _scrPos =
            CamView.Cam.ScreenToWorldPoint(new Vector3(_touchPos.x, _touchPos.y, 0.5f));
        // Vector3.one marks that no surface rotation was found; the check further down uses it to
        // fall back to facing the camera.
        Vector3 _scrEulerAngles = Vector3.one;
        m_onTouchRay = Camera.main.ScreenPointToRay(_touchPos);
        SignMapping mapping = null;
        GameObject _temp = Instantiate(m_circobj);
        //确定位置
        bool _hasPoint = Physics.Raycast(m_onTouchRay, out m_onTouchHitInfo);

        var _hitPos = ARHitTesting.Ins.GetHitTran(_touchPos);
        if (_hasPoint || _hitPos.position != Vector3.zero)
        {
            _scrPos =
                _hitPos.position != Vector3.zero ? _hitPos.position : m_onTouchHitInfo.point;
            if (_hasPoint)
            {
                
                //检测到平面时
                if (m_onTouchHitInfo.collider.tag == "plane" || m_onTouchHitInfo.collider.tag == "Model")
                {
                    Debug.Log("检测到平面。。。。");
                    _scrEulerAngles =
                        Quaternion.FromToRotation(Vector3.forward, m_onTouchHitInfo.normal).eulerAngles;
                    if (m_onTouchHitInfo.collider.tag == "Model")
                    {
                        _scrPos = m_onTouchHitInfo.point;
                        mapping = SignMapping.GetScr(m_onTouchHitInfo.collider.gameObject, LineRoot);
                    }
                }
            }
        }
        _temp.transform.position = _scrPos;
        _temp.transform.parent = LineRoot.transform;
        // The int brush size is divided by a float, so it scales by a fraction: size 3 doubles the
        // prefab's scale, and size 1 gives about 0.67.
        _temp.transform.localScale *= m_cxSize / 1.5f;
        m_currentDrawObj = _temp;
        MeshRenderer[] mrs = _temp.GetComponentsInChildren<MeshRenderer>();
        foreach (var item in mrs)
        {
            item.material.color = m_colorList[m_CurrentColorId];
        }
        if (_scrEulerAngles == Vector3.one)
        {
            _temp.transform.LookAt(Camera.main.transform);
        }
        else
        {
            _temp.transform.eulerAngles = _scrEulerAngles;
        }
        if (mapping != null)
        {
            mapping.AddSign(_temp);
        }
        // As with signs, a circle is made translucent while being placed unless a shot is in
        // progress.
        if (!Global.Ins.IsShotsing)
        {
            AddSignMaterias(_temp);
        }
    }
    //检查触点状态
    void CheckTouchState(Vector3 _touchPos)
    {
        // Writes the first point of a new line and decides how later points are found. Only a
        // plane or Model hit with mDrawInScreen set switches to surface drawing (H_PLANE); every
        // other case draws in the air at a fixed depth.
        m_onTouchRay = Camera.main.ScreenPointToRay(_touchPos);
        // With mDrawInScreen off, the ray only tests the ScreenPlane layer, up to 10000 units.
        int _airPLaneLayerValue = 1 << LayerMask.NameToLayer("ScreenPlane");
        SignMapping mapping = null;
        //确定位置
        bool _hasPoint = Global.Ins.DrawTouSrc.mDrawInScreen ?
            Physics.Raycast(m_onTouchRay, out m_onTouchHitInfo) :
            Physics.Raycast(m_onTouchRay, out m_onTouchHitInfo, 10000, _airPLaneLayerValue);
        if (_hasPoint)
        {
            //检测到平面时
            if (m_onTouchHitInfo.collider.tag == "plane" || m_onTouchHitInfo.collider.tag == "Model")
            {
                //浏览端且是画板端时
                if (Global.Ins.DrawTouSrc.mDrawInScreen)
                {
                    m_touchState = DRAWSTATE.H_PLANE;
                    m_planeY = m_onTouchHitInfo.collider.transform.position.y;
                    m_lineList[m_lineList.Count - 1].positionCount =
                        m_newLinePointNum + 1;
                    m_lineList[m_lineList.Count - 1].SetPosition(0,
                           m_onTouchHitInfo.point + m_onTouchHitInfo.normal * 0.02f);
                    m_newLinePointNum = 1;
                    if (m_onTouchHitInfo.collider.tag == "Model")
                    {
                        mapping = SignMapping.GetScr(m_onTouchHitInfo.collider.gameObject, LineRoot);
                        if (mapping != null)
                        {
                            mapping.AddSign(m_currentDrawObj);
                        }
                    }
                    return;
                }
            }
        }
        // In-air case: the first point is placed 0.5 units in front of CamView.Cam and, without
        // mDrawInScreen, stored in LineRoot's local space. m_newLinePointNum goes from 0 to 1, so
        // the next point goes to index 1.
        m_touchState = DRAWSTATE.NONE;
        //其他情况
        Vector3 _nextPos = GetNextLinePoint(_touchPos);
        m_lineList[m_lineList.Count - 1].positionCount =
          m_newLinePointNum + 1;
        if (!Global.Ins.DrawTouSrc.mDrawInScreen)
        {
            _nextPos = LineRoot.transform.InverseTransformPoint(_nextPos);
        }
        m_lineList[m_lineList.Count - 1].SetPosition(0, _nextPos);
        m_newLinePointNum = 1;
    }
    //获取下一划线点位置
    Vector3 GetNextLinePoint(Vector3 _touchPos)
    {
        // Returns the world position for the next line point in the current draw state, or
        // Vector3.zero when there is none; OnTouch skips any point equal to zero.
        switch (m_touchState)
        {
            case DRAWSTATE.H_PLANE:
                m_onTouchRay = Camera.main.ScreenPointToRay(_touchPos);
                int _airPLaneLayerValue = 1 << LayerMask.NameToLayer("ScreenPlane");
                //确定位置
                bool _hasPoint = Global.Ins.DrawTouSrc.mDrawInScreen ?
                    Physics.Raycast(m_onTouchRay, out m_onTouchHitInfo) :
                    Physics.Raycast(m_onTouchRay, out m_onTouchHitInfo, 10000, _airPLaneLayerValue);
                if (_hasPoint)
                {
                    if (m_onTouchHitInfo.collider.tag == "plane" || m_onTouchHitInfo.collider.tag == "Model")

                    {
                        if (Global.Ins.DrawTouSrc.mDrawInScreen)
                        {

                            // Surface drawing keeps each point 0.02 units above the hit along its
                            // normal, the same as the first point.
                            return m_onTouchHitInfo.point + m_onTouchHitInfo.normal * 0.02f;
                        }
                    }
                }
                break;
            case DRAWSTATE.V_PLANE:
                break;
            default:
                // In-air drawing uses a fixed depth of 0.5 in front of CamView.Cam, so this case
                // always yields a point.
                return CamView.Cam.ScreenToWorldPoint(
                    new Vector3(_touchPos.x, _touchPos.y, 0.5f));

        }
        // Reached for V_PLANE, and for H_PLANE when the ray misses or hits something that is not a
        // plane or Model.
        return Vector3.zero;

    }

    /// <summary>
    /// 设置工具参数
    /// </summary>
    /// <param name="tId"></param>
    /// <param name="sizeId"></param>
    /// <param name="colorId"></param>
    public void SetToolsState(int tId, int sizeId, int colorId)
    {
        //设置工具类型
        m_currentTool = (CURRENTTOOL)tId;

        //画笔粗细
        this.m_cxSize = sizeId;

        //画笔颜色
        this.m_CurrentColorId = colorId;
    }
}
