/*
 * A click logger that persists across scene loads. It logs each raycast hit from a left click.
 * After NextScene sets the static flag, any instance enabled later destroys itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestLoadScene : MonoBehaviour
{
    private int mTouchCount = 0;
    public static bool mLeaveScene = false;

    private static TestLoadScene mTLS;
    public static TestLoadScene Instance
    {
        get
        {
            return mTLS;
        }
    }
    private void Awake()
    {
        // The last Awake wins, so Instance returns whichever object ran Awake most recently.
        mTLS = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        Object.DontDestroyOnLoad(gameObject);
    }

    private void OnEnable()
    {
        if (mLeaveScene)
        {
            // The flag is static, so every instance enabled after the switch removes itself.
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        OnObjTouch();
    }

    private void OnObjTouch()
    {
        if (Input.GetMouseButtonDown(0)) //鼠标左键响应
        {
            Ray touchRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitObject = new RaycastHit();
            if (Physics.Raycast(touchRay, out hitObject)) //射线撞击到的物体
            {
                // The counter goes up on every hit, whether the hit is this object or another
                // collider. A click that hits nothing logs nothing.
                if (hitObject.collider.gameObject == gameObject)
                {
                    Debug.Log("点击ID:"+(++mTouchCount));
                }
                else
                {
                    Debug.Log("点击"+ hitObject.collider.name + "ID:"+ (++mTouchCount));
                }
            }
        }
    }

    /// <summary>
    /// 场景跳转
    /// </summary>
    public void NextScene()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("02", LoadSceneMode.Single);
        mLeaveScene = true;
    }
}
