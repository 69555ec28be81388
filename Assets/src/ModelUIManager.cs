/*
 * Drives the floating ModelUI under a model: it faces the main camera while keeping its starting
 * roll, places and scales its canvas between the model and the camera, tints the Control button
 * and wires buttons by name. ModelControl calls InitUITrans right after creating it, before Start,
 * which supplies the BoxCollider GetUIPos needs. Control, Close and PutAgain work through the
 * shared Global.Ins touch tool and FileTranMSrc.mPutModel, which marks the controlled model.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ModelUIManager : MonoBehaviour
{
    /// <summary>
    /// 开始时的 旋转角度
    /// </summary>
    private Vector3 mUIStartRota = Vector3.zero;

    private Canvas mCanv;

    private BoxCollider mParentBoxCol;
    private GameObject mModelObj;

    private Vector3 mCanvScale = Vector3.zero;

    /// <summary>
    /// Touch tool that was active before Control selected MODEL; Control and Close switch back to
    /// it.
    /// </summary>
    private int mLastCurrToolId;

    private Image   mConBtnImg;

    // Use this for initialization
    void Start()
    {
        mCanv = transform.GetComponentInChildren<Canvas>();

        mCanvScale = mCanv.transform.localScale;

        mModelObj = transform.parent.gameObject;

        InitBtnEvent();
    }
    /// <summary>
    /// Canvas 的位置由Model的中心位置+模型尺寸的比值
    /// </summary>
    public  void  InitUITrans(Vector3 lpos)
    {
        this.transform.localPosition = lpos;
        if (this.transform.parent != null)
        {
            // Sets the negated parent angles as local rotation; the resulting world rotation is
            // kept so Update can hold its z angle.
            this.transform.localEulerAngles = -this.transform.parent.eulerAngles;
            mUIStartRota = this.transform.eulerAngles;
            mParentBoxCol = this.transform.parent.GetComponent<BoxCollider>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        this.transform.LookAt(Camera.main.transform);
        this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, mUIStartRota.z);

         SetUIDisByCam();

        SetConBtnImgState();
    }

    void  SetConBtnImgState()
    {
        // Highlighted only while the touch tool is MODEL and this model is the marked one; this
        // runs every frame, so marking another model greys this button.
        if (Global.Ins.DrawTouSrc.m_currentTool== CDrawLineForTouch.CURRENTTOOL.MODEL)
        {
            if (Global.Ins.FileTranMSrc.mPutModel == mModelObj)
            {
                mConBtnImg.color = new Color(0, 0.8f, 1, 1);
            }
            else
            {
                mConBtnImg.color = new Color(0.5f, 0.5f, 0.5f, 1); 
            } 
        }
        else
        { 
            mConBtnImg.color = new Color(0.5f, 0.5f, 0.5f, 1);
        }

    }

    void InitBtnEvent()
    {
        Button[] mBtns = mCanv.GetComponentsInChildren<Button>();
        foreach (Button item in mBtns)
        {
            // Buttons are matched by GameObject name; other names get no listener.
            switch (item.name)
            {
                case "Control":

                    mConBtnImg = item.GetComponent<Image>();
                    item.onClick.AddListener(() =>
                    { 
                        MyLog.Log("控制");
                        // A second press on the controlled model hands control back to the saved
                        // tool; otherwise this model is marked, the current tool saved and MODEL
                        // selected.
                        if (Global.Ins.DrawTouSrc.m_currentTool== CDrawLineForTouch.CURRENTTOOL.MODEL)
                        {
                            if (Global.Ins.FileTranMSrc.mPutModel == mModelObj)
                            {
                                Global.Ins.DrawTouSrc.SetCurrentTool(mLastCurrToolId);
                                return;
                            }
                        }
                        Global.Ins.FileTranMSrc.mPutModel = mModelObj;
                              mLastCurrToolId = (int)Global.Ins.DrawTouSrc.m_currentTool;
                            Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.MODEL);
                    

                    });
                    break;
                case "Close":
                    item.onClick.AddListener(() =>
                    {
                        MyLog.Log("删除");
                        
                            if (Global.Ins.DrawTouSrc.m_currentTool == CDrawLineForTouch.CURRENTTOOL.MODEL)
                            {
                                Global.Ins.DrawTouSrc.SetCurrentTool(mLastCurrToolId);
                            }

                        // Destroying the parent model also removes this UI, its child.
                        Destroy(mModelObj);
                    });
                    break;
                case "PutAgain":
                    item.onClick.AddListener(() =>
                    {
                        MyLog.Log("重新放置");
                        Global.Ins.FileTranMSrc.mPutModel = mModelObj;
                        Global.Ins.FileTranMSrc.PutAgain();
                    });
                    break;
                case "Play":
                    item.onClick.AddListener(() =>
                    {
                        MyLog.Log("播放动画");

                        // DOTween turns the model half a turn around y in one second; the target x
                        // and z angles are 0, so any tilt is removed.
                        mModelObj.transform.DORotate(new Vector3(0, mModelObj.transform.eulerAngles.y + 180, 0), 1);
                    });
                    break;
                default:
                    break;
            }
        }
    }

    //  通过设置Canvas 位置 和 大小来显示UI

    void  SetUIDisByCam()
    {
        if (this.transform.parent != null)
        {
          Vector3 mpos=  GetUIPos();
            // A zero result means the camera is too close, and the canvas stays where it was.
            if (mpos!=Vector3.zero)
            {
                mCanv.transform.position = mpos;
            }
        }
    }

    Vector3 GetUIPos()
    {
        Vector3 modelpos = transform.parent.transform.position - new Vector3(0,transform.parent.localScale.y * mParentBoxCol.size.y * 0.5f,0);
            float distance = Vector3.Distance(Camera.main.transform.position, modelpos);
            Vector3 camDir = Camera.main.transform.position - modelpos;

            // movelength is the collider's horizontal diagonal times the parent's y scale plus
            // 0.01; since camDir has length distance, the canvas moves half of it toward the
            // camera. A 1 x 1 x 1 collider at scale 0.25 gives 0.364, so at distance 2 proportion
            // is 0.091 and the move is 0.18.
            float movelength = Mathf.Sqrt(mParentBoxCol.size.x * mParentBoxCol.size.x + mParentBoxCol.size.z * mParentBoxCol.size.z) * this.transform.parent.localScale.y + 0.01f;
            float proportion = movelength * 0.5f / distance;
            if (distance < movelength)
            {
                return Vector3.zero;
            }
            if (mCanvScale != Vector3.zero)
            {
                // Scale grows with distance: at distance 2 the start scale is multiplied by about
                // 9.1. Skipped until Start has recorded the start scale.
                mCanv.transform.localScale = mCanvScale * (1 - proportion) * distance * 5;
            }

        return modelpos + camDir * proportion;
    }

}
