/*
 * Camera and microphone consent screen. Agree stores the video consent key, then requests the
 * Android RECORD_AUDIO and CAMERA permissions through PermissionUtil.Check. Disagree hides the
 * screen, or quits the app when Show received a non-null argument.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIVideoPermission : UIBase
{
    public const string NAME = "UIVideoPermission";

    public TextAsset ConfigPath;

    public override void Show(object obj = null)
    {
        base.Show();
        if (obj != null)
        {
            // Only a non-null argument sets this flag; nothing in this class sets it back to
            // false.
            mQuitWhenDisagree = true;
        }

    }

    void Awake()
    {
        InitUI();
        Debug.Log($"Path:{ConfigPath}");
    }

    void InitUI()
    {
        mDisagreeBtn = transform.FindInChildren("Disagree").GetComponent<Button>();
        mAgreeBtn = transform.FindInChildren("Agree").GetComponent<Button>();
        mDisagreeBtn.onClick.AddListener(OnDisagreeBtnClick);
        mAgreeBtn.onClick.AddListener(OnAgreeBtnClick);
    }

    private Button mDisagreeBtn;
    private Button mAgreeBtn;
    private bool mQuitWhenDisagree = false;

    void OnDisagreeBtnClick()
    {
        if (mQuitWhenDisagree)
        {
            Application.Quit();
            return;
        }
        Hide();
    }

    void OnAgreeBtnClick()
    {
        PrivacypolicyManager.AddVideoPermission();
        // Hide is passed as the callback rather than called here, so hiding the screen is left to
        // PermissionUtil.Check.
        GetPhonePermission(Hide);
    }

    /// <summary>
    /// 获取手机权限
    /// </summary>
    void GetPhonePermission(System.Action callBack)
    {
        List<string> permissionList = new List<string>();
        permissionList.Add("android.permission.RECORD_AUDIO");
        permissionList.Add("android.permission.CAMERA");
        StartCoroutine(PermissionUtil.Check(permissionList, callBack));
    }
}
