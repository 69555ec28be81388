/*
 * Turns the attached camera's view into flat ground-plane directions and a tilt measure. Start
 * builds a marker 3 units ahead of the camera, with two children offset one unit along its local
 * right and forward axes. Every Update levels the marker's rotation to yaw only, so the offsets
 * between markers are the camera's right and forward directions with pitch and roll removed. Awake
 * publishes the instance through Instance, and the direction getters can be used only after Start
 * has created the markers.
 */
using UnityEngine;

public class GetCamHorDir : MonoBehaviour
{
    private GameObject mVecRoot;
    private GameObject mVecX;
    private GameObject mVecZ;
    /// 静态
    public static GetCamHorDir Instance { get { return mGetDir; } }
    /// <summary>
    /// Set in Awake; it stays null until this component has woken and points to the last instance
    /// that woke if several exist.
    /// </summary>
    static GetCamHorDir mGetDir;

    void Awake()
    {
        mGetDir = this;
    }

    void Start()
    {
        CreateVecObj();
    }

    /// <summary>
    /// 创建用于获取水平方向的对象
    /// </summary>
    void CreateVecObj()
    {
        MyLog.Log("GetCamHorDir初始化");
        //创建位置记录对象，放在camera前方
        mVecRoot = new GameObject("VecRoot");
        mVecRoot.transform.parent = transform;
        mVecRoot.transform.localPosition = new Vector3(0, 0, 3);
        //创建x方向对象，放在物体右侧
        mVecX = new GameObject("VecX");
        mVecZ = new GameObject("VecZ");
        mVecX.transform.parent = mVecRoot.transform;
        mVecZ.transform.parent = mVecRoot.transform;
        // These one-unit local offsets become the right and forward vectors once the root's
        // rotation is levelled.
        mVecX.transform.localPosition = new Vector3(1, 0, 0);
        mVecZ.transform.localPosition = new Vector3(0, 0, 1);
        MyLog.Log("GetCamHorDir初始化完成");
    }
	
	void Update ()
    {
        // Changing only the rotation leaves the local position at (0,0,3), so the root follows the
        // camera while dropping pitch and roll.
        mVecRoot.transform.eulerAngles = new Vector3(0,mVecRoot.transform.eulerAngles.y,0);
	}

    /// <summary>
    /// 获取相机右侧水平方向
    /// </summary>
    public Vector3 GetDirX()
    {
        MyLog.Log("GetDirX方法调用");
        // Because the root keeps only yaw, the result has no vertical component, whatever the
        // camera's pitch.
        return mVecX.transform.position - mVecRoot.transform.position;
    }

    /// <summary>
    /// 获取相机前方水平方向
    /// </summary>
    public Vector3 GetDirZ()
    {
        return mVecZ.transform.position - mVecRoot.transform.position;
    }


    /// <summary>
    /// 获取相机与记录对象的高度差
    /// </summary>
    public float GetRotaX()
    {
        // The root sits 3 units along the camera's forward axis, so this is about 3·sin(pitch)
        // when the chain has unit scale: at 30° of pitch it returns about 1.5. The absolute value
        // makes looking up and looking down give the same result.
        return Mathf.Abs(transform.position.y - mVecRoot.transform.position.y);
    }
}
