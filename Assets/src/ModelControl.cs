/*
 * Prepares a loaded model for placement and control. Awake fits a BoxCollider to the combined
 * renderer bounds, scales the model so its largest extent becomes 1, lifts it by half its scaled
 * height, attaches a hidden ModelUI child, caches each renderer's material and registers with
 * RemoteControlManager. SwitchModelMate swaps every renderer to a shared alpha material with
 * colliders off and the touch tool on MODEL, then restores the cached materials and previous tool.
 * TouchControl turns the model by two-finger drags; OnStreamMessage rotates or moves it from
 * remote messages while the message tool is MODEL.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModelControl : MonoBehaviour
{
    /// <summary>
    /// Filled in GetComponentsInChildren order; SwitchModelMate restores by the same index, so the
    /// renderer set must not change between caching and restoring.
    /// </summary>
    private List<Material> mModelMate = new List<Material>();

    [SerializeField]
    public float mModelH;
    [SerializeField]
    public float mStartScale = 1;

    private Material mAlphaMate;

    private BoxCollider mColliser;

    enum RenderingMode                  // 透明度图的状态  不透明  渐变   透明度渐变 透明度
    {
        Opaque,
        Cutout,
        Fade,
        Transparent,
    }

    private bool mModelMateIsAlpha;

    /// <summary>
    /// Vector3.zero marks that no two-finger drag is in progress.
    /// </summary>
    Vector3 mLastDTouCenter = Vector3.zero;

    public bool mIsInScreen;
    float mlastTouchTime;


    int   mDSID;

    private void Awake()
    {

        // Runs first because it sets mColliser and creates mCanUI, which SetModelHeight,
        // SwitchModelMate and SetModelUIActive use.
        AddCollderForModel(this.gameObject);

        GetModelMate(this.gameObject);          //得到原来模型的材质图
        SetAlphaMate();

        RemoteControlManager.Instance.mModelConSrc = this;

        mDSID = TestHome.app.CreatDataStream();
    }

    void Update()
    {
    }

    void SetMate()
    {
        // Replaces the material of every child renderer with the one loaded from Resources and
        // keeps it in mMate.
        mMate = Resources.Load<Material>("Material/gezi");
        Renderer[] mrenders = GetComponentsInChildren<Renderer>();

        foreach (Renderer ren in mrenders)
        {
            ren.material = mMate;
        }


    }

    public   void SetModelHeight()
    {
        // Collider size is in local units, so it is scaled by localScale.y: a 4-unit-high collider
        // at scale 0.25 gives height 1 and local y 0.5.
        float modelHeight = mColliser.size.y * this.transform.localScale.y;

        float halfHeight = modelHeight / 2;

        this.transform.localPosition = new Vector3(this.transform.localPosition.x, halfHeight, this.transform.localPosition.z);
    }

    void SetAlphaMate()
    {
        mAlphaMate = Resources.Load<Material>("ModelAlpha");
    }

    void GetModelMate(GameObject target)
    {
        mModelMate.Clear();
        Renderer[] mrenders = target.gameObject.GetComponentsInChildren<Renderer>();
        if (mrenders.Length != 0)
        {
            foreach (Renderer ren in mrenders)
            {
                // Renderer.material returns this renderer's own instance, so the cache holds the
                // look in use at the time of the call.
                mModelMate.Add(ren.material);           //  将模型材质保存一份
            }
        }
    }

    /// <summary>
    /// 将模型开启渐变
    /// </summary>
    /// <param name="Alpha"></param>
    /// <returns></returns>
    public IEnumerator SwitchModelMate(bool Alpha)
    {
        mModelMateIsAlpha = Alpha;
        if (Alpha)
        {
            // Saves the current touch tool so the restoring branch can switch back to it; the
            // steps after the yield run one frame later.
            mLastCurrToolId = (int)Global.Ins.DrawTouSrc.m_currentTool;
            Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.MODEL);

            GetModelMate(this.gameObject);      //再次获取模型的材质图

            yield return null;
        }
        else
        {
            // Restores the saved tool only if MODEL is still active, so a tool chosen meanwhile is
            // kept.
            if (Global.Ins.DrawTouSrc.m_currentTool == CDrawLineForTouch.CURRENTTOOL.MODEL)
            {
                Global.Ins.DrawTouSrc.SetCurrentTool(mLastCurrToolId);
            }
        }

        Collider[] mColliders = this.gameObject.gameObject.GetComponentsInChildren<Collider>();
        if (mColliders.Length != 0)
        {
            for (int i = 0; i < mColliders.Length; i++)
            {
                // Every child collider, the root BoxCollider included, is disabled while Alpha is
                // true and enabled otherwise.
                mColliders[i].enabled = Alpha ? false : true;
            }
        }

        Renderer[] mrenders = this.gameObject.gameObject.GetComponentsInChildren<Renderer>();
        if (mrenders.Length != 0)
        {
            for (int i = 0; i < mrenders.Length; i++)
            {
                if (Alpha)
                {
                    mrenders[i].material = mAlphaMate;              //将模型的材质图改为渐变色材质图
                    mColliser.enabled = false;
                }
                else
                {
                    mrenders[i].material = mModelMate[i];           //  将模型恢复原先的材质图
                    mColliser.enabled = true;
                    // Scales the UI by the inverse of the model's x scale, cancelling it: model
                    // scale 0.25 gives the UI local scale 4.
                    mCanUI.SetActive(true);
                    mCanUI.transform.localScale = Vector3.one * (1f / mCanUI.transform.parent.localScale.x);
                }
            }
        }

    }

    void AddCollderForModel(GameObject _obj,bool  _adjustCenter=false)
    {
        // GetBounds starts its box at the pivot, so the collider covers the pivot as well as the
        // meshes.
        Bounds bound = GetBounds(_obj);

        Vector3 center = GetCenter(_obj);

        Debug.Log("模型中心位置：" + center);

        Debug.Log("模型尺寸：" + bound.size[0] + "," + bound.size[1] + "," + bound.size[2]);

        BoxCollider boxCollier = _obj.AddComponent<BoxCollider>();

        boxCollier.size = bound.size;
        // Only with _adjustCenter is the computed centre copied into the collider; Awake does not
        // pass it.
        if(_adjustCenter)
        {
            boxCollier.center = center;
        }
        
        mColliser = boxCollier;

        //缩放模型
        float maxXZsize = bound.size[0];
        // maxXZsize ends as the largest of the x, y and z extents: a 2 x 4 x 1 model gives 4, so
        // the scale and mStartScale become 0.25.
        for (int i = 0; i < 3; i++)
        {
            if (bound.size[i] > maxXZsize)
            {
                maxXZsize = bound.size[i];
            }
        }

        _obj.transform.localScale = Vector3.one * (1 / maxXZsize);

        SetModelHeight();

        mStartScale = 1 / maxXZsize;

        // The UI becomes a child, is placed by InitUITrans before its own Start runs, and stays
        // hidden until SwitchModelMate restores or SetModelUIActive shows it.
        mCanUI = Instantiate(Resources.Load("ModelUI/ModelUI") as GameObject);
        mCanUI.transform.SetParent(this.transform);
        mCanUI.GetComponent<ModelUIManager>().InitUITrans(center);
        mCanUI.SetActive(false);

        this.transform.tag = "Model";
    }

    /// <summary>
    /// 根据 子对象Renderer 获取出 中心
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    Vector3 GetCenter(GameObject target)
    { 
        Renderer[] mrenders = target.gameObject.GetComponentsInChildren<Renderer>();

        // The box starts with zero size at the pivot, so the pivot is always inside it: pivot y 0
        // with meshes spanning y 2 to 4 gives centre y 2, not 3. Without renderers the pivot is
        // returned.
        Vector3 center = target.transform.position;
        if (mrenders.Length != 0)
        {
            Bounds bounds = new Bounds(center, Vector3.zero);
            foreach (Renderer ren in mrenders)
            {
                bounds.Encapsulate(ren.bounds);
            }
            center = bounds.center; 
        }
        return center;
    }

    /// <summary>  
    /// 获取模型的 宽度长度高度
    /// </summary>
    /// <returns></returns>
    Bounds GetBounds(GameObject target, bool include_children = true)
    {
        Renderer[] mrenders = target.gameObject.GetComponentsInChildren<Renderer>();
        Vector3 centerTransform = target.transform.position;
        Bounds bounds = new Bounds(centerTransform, Vector3.zero);
        // With include_children false only the first renderer found is measured; with none, the
        // zero-size box at the pivot is returned.
        if (include_children)
        {   // search children as well
            if (mrenders.Length != 0)
            {
                foreach (Renderer ren in mrenders)
                { 
                    bounds.Encapsulate(ren.bounds);
                }
            }
        }
        else
        {
            Renderer render = target.GetComponentInChildren<Renderer>();
            if (render)
            { 
                bounds = render.bounds;
            }
        }

        return bounds;
    }

    private void SetMaterialRenderingMode(Material material, RenderingMode renderingMode)
    {
        // Sets blend factors, depth writing, keywords and render queue as Unity's Standard shader
        // expects for each mode; -1 uses the shader's own queue and 2450 is the alpha-test queue.
        switch (renderingMode)
        {
            case RenderingMode.Opaque:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                material.SetInt("_ZWrite", 1);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = -1;
                break;
            case RenderingMode.Cutout:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                material.SetInt("_ZWrite", 1);
                material.EnableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = 2450;
                break;
            case RenderingMode.Fade:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.EnableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                break;
            // Unlike Fade, this uses premultiplied blending (One, OneMinusSrcAlpha), so highlights
            // are not faded with the alpha.
            case RenderingMode.Transparent:
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                break;
        }
    }


    void TouchControl()
    {
        // Touch turning works only while the model is faded and when mUserType is not 1.
        if (!mModelMateIsAlpha || TestHome.app.mUserType == 1)
        {
            return;
        }
        if (Input.GetMouseButton(0) && Input.touchCount == 2)
        {

            Vector3 center = (Vector3)((Input.touches[0].position + Input.touches[1].position) / 2);

            if (mLastDTouCenter == Vector3.zero)
            {
                mLastDTouCenter = center;
                mlastTouchTime = Time.time;
            }
            // Turns around the local y axis by a fifth of the midpoint's x movement in pixels each
            // frame: moving from x 300 to 250 turns 10 degrees.
            transform.Rotate(0, (mLastDTouCenter.x - center.x) / 5, 0);

            mLastDTouCenter = center;
        }
        if (Input.GetMouseButtonUp(0))
        {
            // Releasing resets the sentinel so the next drag starts without a jump.
            mLastDTouCenter = Vector3.zero;
        }
    }

    GameObject mCanUI;


    Material mMate;

    /// <summary>
    /// 打开 关闭模型UI
    /// </summary>
    /// <param name="_active"></param>
    public void SetModelUIActive(bool _active)
    {
        mCanUI.SetActive(_active);
    }

    int mLastCurrToolId;


    public  void   OnStreamMessage(uint _userId, int streamId, string data, int length)
    {
        // Parsing and logging happen before the tool check, so ignored messages are logged too.
        RemoteControlManager.MesData mesData = RemoteControlManager.Instance.GetMesData(data);
        MyLog.Log("收到数据："+data);
        if (Global.Ins.DrawMessSrc.m_currentTool!= CDrawLineForMessage.CURRENTTOOL.MODEL)
        { 
            return;
        }
        switch (mesData.T)
        {
            // Type 4: Y is a turn in degrees around the local y axis.
            case 4:

                MyLog.Log("旋转模型："+mesData.Y);
                this.transform.Rotate(0, mesData.Y,0);

                break;
            case 5:
                MyLog.Log("移动模型：" + mesData.X+","+mesData.Y);
                // Type 5: X and Y are thousandths of a unit along the camera's horizontal x and z
                // directions, so X 500 and Y -250 move 0.5 and -0.25; Translate works in local
                // space. Other types are ignored.
                Vector3 translte= GetCamHorDir.Instance.GetDirX() * mesData.X / 1000+ GetCamHorDir.Instance.GetDirZ()*mesData.Y/1000;
                this.transform.Translate(translte);
                break;
            default:
                break;
        }

    }

}
