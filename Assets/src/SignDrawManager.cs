/*
 * Creates and removes drawn marks. SignControl routes each touch by draw mode. In Screen mode,
 * marks sit one world unit in front of the current camera under a root parented to it: lines for
 * POINT and BRUSH, other prefabs otherwise. In scene mode, marks are placed in the world at an AR
 * or physics hit, and POINT only moves one shared pointer. The two modes keep separate roots and
 * number counters, picked by mDrawMode, and Revoke undoes the newest marks under the active root;
 * Start loads the prefabs and builds the roots that every drawing call uses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum ToolMode
{
    POINT,
    NONE,
    SIGN,
    LINE,
    CIRCULAR,
    BRUSH,

}
/// <summary>
/// Payload of the "Sign_SetToolMode" event.
/// </summary>
public class SignDrawInfo
{
    public DrawMode DrawMode;
    public ToolMode ToolMode;
}
public class SignDrawManager : MonoBehaviour
{
    public List<Color> mColorList = new List<Color>();
    public int mSignSize = 2;
    public int mColorId;
    public ToolMode mToolMode = ToolMode.NONE;
    public DrawMode mDrawMode;

    const string ScreenLayer = "ScreenShots";
    GameObject mLineObj;
    GameObject mSignObj;
    GameObject mCircobj;
    PointUIControl mPointUI;
    private Transform mScreenRoot;
    /// <summary>
    /// New marks and Revoke both work on this root, so changing mDrawMode also changes which marks
    /// they touch.
    /// </summary>
    private Transform SignRoot
    {
        get
        {
            if (mDrawMode == DrawMode.Screen)
            {
                return mScreenRoot;
            }
            else
            {
                return mSceneRoot;
            }
        }
    }
    Transform mSceneRoot;
    private int mNumSceneID = 1;
    private int mNumScreenID = 1;
    /// <summary>
    /// Next number for a numbered sign, kept per draw mode; it runs 1..99 and wraps (see
    /// GetObjByToolType).
    /// </summary>
    private int NumID
    {
        set
        {
            if (mDrawMode == DrawMode.Screen)
            {
                mNumScreenID = value;
            }
            else
            {
                mNumSceneID = value;
            }
        }
        get
        {
            if (mDrawMode == DrawMode.Screen)
            {
                return mNumScreenID;
            }
            else
            {
                return mNumSceneID;
            }
        }
    }

    GameObject mDrawObj;
    private Camera mCurrCam
    {
        get
        {
            return ARCommon.CurrCam;
        }
    }


    void Start()
    {
        InitData();
        EventCenter.AddEventListener("Sign_UpdataScreenRoot", UpdataScreenRoot);
    }
    /// <summary>
    /// The roots and the pointer UI are separate scene objects, not children of this one, so they
    /// are destroyed explicitly.
    /// </summary>
    private void OnDestroy()
    {
        EventCenter.RemoveEventListener("Sign_UpdataScreenRoot", UpdataScreenRoot);
        Destroy(mSceneRoot.gameObject);
        Destroy(mScreenRoot.gameObject);
        Destroy(mPointUI.gameObject);
    }

    void InitData()
    {
        mLineObj = Resources.Load("Line") as GameObject;
        mSignObj = Resources.Load("SignNum") as GameObject;
        mCircobj = Resources.Load("cricle") as GameObject;
        mPointUI = (Instantiate(Resources.Load("PointUI") as GameObject)).GetComponent<PointUIControl>();
        mPointUI.gameObject.SetActive(false);

        // Both roots share one name; the screen root hangs under the camera so its marks stay
        // fixed on screen, while the scene root stays in world space.
        mSceneRoot = new GameObject("SignRoot").transform;
        mScreenRoot = new GameObject("SignRoot").transform;
        mScreenRoot.SetParent(mCurrCam.transform);
    }
    /// <summary>
    /// Re-parents the screen root under the current camera; it also runs on the
    /// "Sign_UpdataScreenRoot" event.
    /// </summary>
    public void UpdataScreenRoot(object obj = null)
    {
        mScreenRoot.SetParent(mCurrCam.transform);
    }

    public void SignControl(TOUCHTYPE _type, Vector3 _pos)
    {
        switch (mDrawMode)
        {
            case DrawMode.Screen:
                ScreenSignControl(_type, _pos);
                break;
            case DrawMode.scene:
                SceneSignControl(_type, _pos);
                break;
        }

    }
    private void ScreenSignControl(TOUCHTYPE _type, Vector3 _pos)
    {
        if (mToolMode == ToolMode.POINT || mToolMode == ToolMode.BRUSH)
        {
            ShowLineUI(_type, _pos);
        }
        else
        {
            ShowSignUI(_type, _pos);
        }
    }

    private void SceneSignControl(TOUCHTYPE _type, Vector3 _pos)
    {
        if (mToolMode == ToolMode.POINT)
        {
            if (_type == TOUCHTYPE.TOUCHDOWN || _type == TOUCHTYPE.ONTOUCH)
            {
                ShowPoint(_pos);
            }
        }
        else
        {
            PutSignToScene(_type, _pos);
        }
    }

    private void ShowSignUI(TOUCHTYPE _type, Vector3 _pos)
    {
        // A mark is created only on TOUCHDOWN; later events just move it, so it follows the
        // pointer until release.
        if (_type == TOUCHTYPE.TOUCHDOWN)
        {
            mDrawObj = GetObjByToolType();
            mDrawObj.transform.SetParent(SignRoot);
            SetObjLayer(mDrawObj, ScreenLayer);
        }

        mDrawObj.transform.position = GetCurrScreenWorldPos(_pos);
    }
    public float mLinePointDisMin = 0.002f;
    public float mLinePointCountMax = 130;
    LineRenderer mLineRen;
    private void ShowLineUI(TOUCHTYPE _type, Vector3 _pos)
    {
        Vector3 screenPos = GetCurrScreenWorldPos(_pos);
        if (_type == TOUCHTYPE.TOUCHDOWN)
        {
            // In Screen mode with POINT or BRUSH, the only way here, GetObjByToolType also sets
            // mLineRen. The first point is seeded here, so the distance test below sees 0 and adds
            // nothing more for the down event.
            GetObjByToolType().transform.SetParent(SignRoot);
            mLineRen.positionCount = 1;
            mLineRen.SetPosition(0, screenPos);
            SetObjLayer(mLineRen.gameObject, ScreenLayer);
        }

        // Once the line has more than mLinePointCountMax points further moves are ignored, and
        // points within mLinePointDisMin of the previous one are skipped.
        if (mLineRen.positionCount > mLinePointCountMax)
        {
            return;
        }

        if (Vector3.Distance(mLineRen.GetPosition(mLineRen.positionCount - 1), screenPos) > mLinePointDisMin)
        {
            mLineRen.positionCount++;
            mLineRen.SetPosition(mLineRen.positionCount - 1, screenPos);
        }
    }

    private void ShowPoint(Vector3 _touchPos)
    {
        // Scene-mode POINT reuses one PointUI object, moving and recolouring it instead of
        // creating marks.
        mPointUI.SetPostion(GetCurrScreenWorldPos(_touchPos));
        mPointUI.SetColor(mColorList[mColorId]);
    }


    private void PutSignToScene(TOUCHTYPE _type, Vector3 _pos)
    {
        if (_type == TOUCHTYPE.TOUCHDOWN)
        {
            mDrawObj = GetObjByToolType();
            mDrawObj.transform.SetParent(SignRoot);
        }
        var tran = ARHitPoint.Ins.GetHitTran(_pos);
        m_onTouchRay = mCurrCam.ScreenPointToRay(_pos);
        bool isHit = Physics.Raycast(m_onTouchRay, out m_onTouchHitInfo);
        // An AR hit at exactly Vector3.zero counts as no AR hit. The AR position wins over the
        // physics hit and the mark turns to face the camera; a physics hit on a collider tagged
        // "plane" overrides both, placing the mark at the hit point with its forward axis along
        // the surface normal.
        if (isHit || tran.position != Vector3.zero)
        {
            mDrawObj.transform.position = tran.position != Vector3.zero ? tran.position : m_onTouchHitInfo.point;
            mDrawObj.transform.LookAt(mCurrCam.transform);
            if (isHit && m_onTouchHitInfo.collider.tag== "plane")
            {
                mDrawObj.transform.position = m_onTouchHitInfo.point;
                Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, m_onTouchHitInfo.normal);
                mDrawObj.transform.eulerAngles = rotation.eulerAngles;
            }
        }
    }
    public Vector3 GetCurrScreenWorldPos(Vector3 _pos)
    {
        // Depth 1 puts the point one world unit in front of the camera.
        return mCurrCam.ScreenToWorldPoint(new Vector3(_pos.x, _pos.y, 1));
    }

    public void Revoke(int _count = 1)
    {
        // A count of zero or less removes everything and restarts numbering at 1.
        if (_count <= 0)
        {
            _count = int.MaxValue;
            NumID = 1;
        }
        int childCount = SignRoot.transform.childCount;
        int step = 0;
        // Children are visited from the newest backwards. Destroy takes effect at the end of the
        // frame, so childCount and the indices stay valid during the loop. Example: count 2 with
        // children A, B, C destroys C, then B.
        for (int i = 1; i <= childCount && step < _count; i++)
        {
            if (childCount - i >= 0)
            {
                GameObject r_obj = SignRoot.transform.GetChild(childCount - i).gameObject;
                if (r_obj.GetComponent<SignMapping>() != null)
                {
                    // A SignMapping child absorbs undo steps until its own Revoke returns false.
                    // Each absorbed step counts toward the requested count.
                    for (int j = step; j < _count; j++)
                    {
                        if (!r_obj.GetComponent<SignMapping>().Revoke())
                        {
                            break;
                        }
                        step++;
                    }
                }
                else
                {
                    // Removing a numbered sign steps the counter back, so the next sign reuses its
                    // number.
                    if (r_obj.name == "SignNum(Clone)" && NumID > 1)
                    {
                        NumID--;
                    }
                    Destroy(r_obj);
                    step++;
                }
            }
        }
    }
    private void SetObjLayer(GameObject obj, string layer)
    {
        obj.gameObject.layer = LayerMask.NameToLayer(layer);
        // The result holds obj itself and its active descendants, so the whole hierarchy moves to
        // the layer.
        Transform[] tranList = obj.transform.GetComponentsInChildren<Transform>();
        foreach (var item in tranList)
        {
            item.gameObject.layer = LayerMask.NameToLayer(layer);
        }
    }

    private GameObject GetObjByToolType()
    {
        GameObject obj = null;
        // BRUSH draws as POINT does (a line on a frozen screen, a circle in the scene). In any other
        // mode than these and SIGN obj stays null and the code below throws.
        switch (mToolMode)
        {
            case ToolMode.POINT:
            case ToolMode.BRUSH:
                if (mDrawMode == DrawMode.Screen)
                {
                    obj = Instantiate(mLineObj);
                    LineRenderer t_lineRen = obj.GetComponent<LineRenderer>();
                    t_lineRen.material.color = mColorList[mColorId];
                    // Line width grows with size: size 2 gives 0.01*2 = 0.02.
                    t_lineRen.widthMultiplier = 0.01f * mSignSize;
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localEulerAngles = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    mLineRen = t_lineRen;
                    return obj;
                }
                else
                {
                    obj = Instantiate(mCircobj);
                    // Scene circles scale by size/1.5; size 3 doubles the prefab's scale.
                    obj.transform.localScale *= mSignSize / 1.5f;
                }
                break;
            case ToolMode.SIGN:
                obj = Instantiate(mSignObj);
                break;
        }

        // Child meshes named "dituo" get the chosen colour darkened to 60%, "red" and "green" get
        // fixed colours, and all others take the chosen colour.
        MeshRenderer[] mesh = obj.GetComponentsInChildren<MeshRenderer>();
        foreach (var item in mesh)
        {
            if (item.name == "dituo")
            {
                item.material.color = mColorList[mColorId] * 0.6f;
            }
            else if (item.name == "red")
            {
                item.material.color = Color.red;
            }
            else if (item.name == "green")
            {
                item.material.color = Color.green;
            }
            else
            {
                item.material.color = mColorList[mColorId];
            }
        }

        Text[] texts = obj.GetComponentsInChildren<Text>();
        foreach (var item in texts)
        {
            item.color = mColorList[mColorId];
            item.text = NumID.ToString();
            // Each text child takes the current number and advances it, wrapping 99 back to 1: (99
            // % 99) + 1 = 1.
            NumID = (NumID % 99) + 1;
        }
        return obj;
    }

    Ray m_onTouchRay;
    RaycastHit m_onTouchHitInfo;
}
