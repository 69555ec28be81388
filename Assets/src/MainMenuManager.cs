/*
 * Runs the main menu, which opens with a role-choice screen and then shows a menu of feature
 * buttons. Start finds the RoleRoot and MainRoot children, registers the button listeners, and can
 * press a role button itself when only one role applies. Choosing a role logs out, sets
 * SYLoadManager's Role, logs in again, and then either loads the user list scene or shows
 * MainRoot. Feature panels hide the menu by setting the CanvasGroup alpha to zero. They get
 * ResetCanvasAlpha as their LogoutAct so they can make the menu visible again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MainMenuManager : MonoBehaviour
{
    CanvasGroup mCanvas;
    bool NeedChoiceRole = true;
    Transform mRoleRoot;
    public Transform mMainRoot;

    [SerializeField]
    [Header("二维码验真伪")]
    GameObject mCheckQRCode;
    [SerializeField]
    [Header("标准化巡检")]
    GameObject mInspection;
    [SerializeField]
    [Header("企业知识库")]
    GameObject mFileView;


    /// <summary>
    /// Clears NeedChoiceRole, which Start reads. If this runs before Start, Start activates
    /// MainRoot whatever value was passed here.
    /// </summary>
    public void IsShowRoleUI(bool show)
    {
        NeedChoiceRole = false;
        transform.Find("MainRoot").gameObject.SetActive(!show);
    }

    void Start()
    {
        mCanvas = GetComponent<CanvasGroup>();
        mRoleRoot = transform.Find("RoleRoot");
        mMainRoot = transform.Find("MainRoot");
        // MainRoot starts hidden while a role still has to be picked, so the role screen is what
        // shows first.
        mMainRoot.gameObject.SetActive(!NeedChoiceRole);
        InitRoleUI();
        InitMenuBtn();
        // The automatic click needs the listeners that InitRoleUI has just added, because Invoke
        // only runs listeners that are already registered. With a single role, a user role of
        // "001" presses Role1 and any other value presses Role2.
        if (SYLoadManager.Ins.CloseDoubleRole)
        {
            if (!SYLoadManager.Ins.IsDoubleRole)
            {
                if (SYLoadManager.Ins.MainUserInfo.F_UserRole == "001")
                    mRoleRoot.Find("Root/Role1").GetComponent<Button>().onClick.Invoke();
                else
                    mRoleRoot.Find("Root/Role2").GetComponent<Button>().onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// Passed as LogoutAct to the QR-code, AI chat and inspection components, so they can restore
    /// the alpha that their menu buttons set to 0.
    /// </summary>
    void ResetCanvasAlpha()
    {
        mCanvas.alpha = 1;
    }

    void InitUpUI()
    {
        transform.Find("RoleRoot/UpUIRoot/Name").GetComponent<Text>().text = SYLoadManager.Ins.MainUserInfo.F_UserName;

    }

    /// <summary>
    /// Both role buttons log out first and store the role before LoginTemp. The next step,
    /// SetRoleAndJoin, runs only in LoginTemp's callback.
    /// </summary>
    void InitRoleUI()
    {
        //管理员
        mRoleRoot.Find("Root/Role1").GetComponent<Button>().onClick.AddListener(() =>
        {
            SYLoadManager.Ins.Logout();
            SYLoadManager.Ins.Role = SYLoadManager.RoleType.Expert;
            SYLoadManager.Ins.LoginTemp(() =>
            {
                SetRoleAndJoin((int)SYLoadManager.RoleType.Expert);
            });
        });
        //普通用户
        mRoleRoot.Find("Root/Role2").GetComponent<Button>().onClick.AddListener(() =>
        {
            SYLoadManager.Ins.Logout();
            SYLoadManager.Ins.Role = SYLoadManager.RoleType.User;
            SYLoadManager.Ins.LoginTemp(() =>
            {
                //普通用户
                SetRoleAndJoin((int)SYLoadManager.RoleType.User);
            });
        });

    }

    /// <summary>
    /// Expert leaves this scene for UserListScene, and any other role reveals MainRoot. In both
    /// cases the user name in the top bar is filled in afterwards.
    /// </summary>
    void SetRoleAndJoin(int role)
    {

        if (role == (int)SYLoadManager.RoleType.Expert)
            SYLoadManager.Ins.LoadScene(MyScene.UserListScene, null);
        else
            mMainRoot.gameObject.SetActive(true);
        InitUpUI();
    }

    /// <summary>
    /// Uses FindObjectOfType on AIChatUIManager, so one must already exist in the scene when Start
    /// runs.
    /// </summary>
    void InitMenuBtn()
    {
        //退出登录
        mRoleRoot.Find("UpUIRoot/Logout").GetComponent<Button>().onClick.AddListener(Logout);

        //企业知识库
        mMainRoot.Find("MenuGroup/BtnRoot1/List/Group/Btn1").
            GetComponent<Button>().onClick.AddListener(() =>
            {
                mFileView.SetActive(true);
            });

        mCheckQRCode.GetComponentInChildren<ZxingTest>(true).LogoutAct = ResetCanvasAlpha;
        //二维码验真伪
        mMainRoot.Find("MenuGroup/BtnRoot1/List/Group/Btn2").
            GetComponent<Button>().onClick.AddListener(() =>
            {
                // Alpha 0 hides the menu visually while the QR panel is shown. The menu stays
                // active and keeps its state.
                mCanvas.alpha = 0;
                mCheckQRCode.SetActive(true);
            });

        GameObject.FindObjectOfType<AIChatUIManager>().LogoutAct = ResetCanvasAlpha;
        //AI文库问答
        mMainRoot.Find("MenuGroup/BtnRoot2/List/Group/Btn1").
            GetComponent<Button>().onClick.AddListener(() =>
            {
                mCanvas.alpha = 0;
                GameObject.FindObjectOfType<AIChatUIManager>().ShowChatList();
            });

        //支援
        mMainRoot.Find("MenuGroup/BtnRoot2/List/Group/Btn2").
            GetComponent<Button>().onClick.AddListener(() =>
            {
                // Support and remote assistance both load HallScene. They differ only in the flag
                // passed to SwitchRemoteType once the scene is loaded.
                SYLoadManager.Ins.LoadScene(MyScene.HallScene, () =>
                {
                    GameObject.FindObjectOfType<SYHallUIManager>().SwitchRemoteType(false);
                });
            });
        //远程协助
        mMainRoot.Find("MenuGroup/BtnRoot2/List/Group/Btn3").
            GetComponent<Button>().onClick.AddListener(() =>
            {
                SYLoadManager.Ins.LoadScene(MyScene.HallScene, () =>
                {
                    GameObject.FindObjectOfType<SYHallUIManager>().SwitchRemoteType(true);
                });
            });

        mInspection.GetComponentInChildren<InspectionManager>(true).LogoutAct = ResetCanvasAlpha;
        //标准化巡检
        mMainRoot.Find("MenuGroup/BtnRoot3/List/Group/Btn1").
            GetComponent<Button>().onClick.AddListener(() =>
            {
                mCanvas.alpha = 0;
                mInspection.SetActive(true);
            });

        //AR辅助
        mMainRoot.Find("MenuGroup/BtnRoot4/List/Group/Btn1").
            GetComponent<Button>().onClick.AddListener(() =>
            {
                AssistanceUIManager.Ins.SetViewActive(true);
            });

        //巡检数据列表
        mMainRoot.Find("MenuGroup/BtnRoot4/List/Group/Btn2").
            GetComponent<Button>().onClick.AddListener(() =>
            {
                StandardCheckInfoManager.Ins.SetViewActive(true);
            });

        //切换角色
        mMainRoot.Find("MenuGroup/BtnRoot4/List/Group/Btn3").
            GetComponent<Button>().onClick.AddListener(() =>
            {
                // Shows the role chooser again without reloading. A new choice goes back through
                // the InitRoleUI handlers.
                mRoleRoot.Find("Root").gameObject.SetActive(true);
                mMainRoot.gameObject.SetActive(false);
            });
        // The switch-role button is offered only to accounts that SYLoadManager reports as having
        // both roles.
        mMainRoot.Find("MenuGroup/BtnRoot4/List/Group/Btn3").gameObject.SetActive(SYLoadManager.Ins.IsDoubleRole);
    }




    public void Logout()
    {
        // The session is cleared inside the scene-load callback, after LoginScene has loaded, and
        // the token-refresh flag is reset too.
        SYLoadManager.Ins.LoadScene(MyScene.LoginScene, ()=>{
            SYLoadManager.Ins.Logout();
            SYLoadManager.Ins.RefSYTokenFinish = false;
        });

    }
}
