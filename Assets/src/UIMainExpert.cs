/*
 * Runs the expert's main screen: Show fills the name, version and switch-role button and starts
 * MsgPolling for help requests, and Hide stops that polling and the alert sound and clears the
 * list. While enabled it listens for "Refresh_UserList_PublishHelpMsg" to refill the request list
 * and "Refresh_Common_Data" to update the online and busy counters. A slide-out quit menu, tweened
 * with DOTween, offers the two policy PDFs and logout. Other buttons open further screens through
 * UIManager by name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIMainExpert : UIBase
{
    //-------------------
    public const string NAME = "UIMainExpert";

    //---------界面UI控件
    //列表
    private UIList _listUser;

    private Text _textName;
    private Text _textVersion;
    private Button _btnExpertData;
    private Button _btnAssistanceLog;
    private Button _btnSwitchRole;
    private Button _btnQuit;
    private Button _btnTxl;

    private Text _textExpertOnline;
    private Text _textExpertBusy;
    private Text _textExpertOutline;
    private Text _textUserOnline;
    private Text _textUserBusy;

    private GameObject _goTextNoListData;

    private Button _policyBtn1;
    private Button _policyBtn2;

    private Button _quitMenuBtn;
    private Button _quitMenuSwitch;
    private Transform _quitMenuContent;
    /// <summary>
    /// Local Y positions of the quit menu content: index 0 is the open position, index 1 the closed
    /// one.
    /// </summary>
    private float[] _quitMenuContentY = new float[] { 0, 280 };
    /// <summary>
    /// Tracks whether the content is at the open position; ResetData sets it false each time the
    /// object is enabled.
    /// </summary>
    private bool _quitMenuIsOpen;

    //---------生命周期函数
    void Start()
    {
        PrivacypolicyManager.CheckVideoPermission("QuitWhenDisagree");
    }

    private void Awake()
    {
        _goTextNoListData = transform.FindInChildren("TextNoListData").gameObject;
        Transform panel;
        panel = transform.FindInChildren("PanelTitle");
        _textName = panel.FindInChildren("TextName").GetComponent<Text>();
        _textVersion = panel.FindInChildren("TextVersion").GetComponent<Text>();
        _btnQuit = panel.FindInChildren("BtnQuit").GetComponent<Button>();
        panel = transform.FindInChildren("PanelBtns");
        _btnExpertData = panel.FindInChildren("BtnExpertData").GetComponent<Button>();
        _btnAssistanceLog = panel.FindInChildren("BtnAssistanceLog").GetComponent<Button>();
        _btnSwitchRole = panel.FindInChildren("BtnSwitchRole").GetComponent<Button>();
        _btnTxl = panel.FindInChildren("BtnTxl").GetComponent<Button>();
        _btnExpertData.onClick.AddListener(ClkBtnExpertData);
        _btnAssistanceLog.onClick.AddListener(ClkBtnAssistanceLog);
        _btnSwitchRole.onClick.AddListener(ClkBtnSwitchRole);
        _btnQuit.onClick.AddListener(ClkBtnQuit);
        _btnTxl.onClick.AddListener(ClkBtnTxl);
        panel = transform.FindInChildren("PanelCommonData");
        _textExpertBusy = panel.FindInChildren("TextExpertBusy").GetComponent<Text>();
        _textExpertOnline = panel.FindInChildren("TextExpertOnline").GetComponent<Text>();
        _textExpertOutline = panel.FindInChildren("TextExpertOutline").GetComponent<Text>();
        _textUserOnline = panel.FindInChildren("TextUserOnline").GetComponent<Text>();
        _textUserBusy = panel.FindInChildren("TextUserBusy").GetComponent<Text>();
        panel = transform.FindInChildren("QuitMenu");
        _policyBtn1 = panel.FindInChildren("policyBtn1").GetComponent<Button>();
        _policyBtn2 = panel.FindInChildren("policyBtn2").GetComponent<Button>();
        _quitMenuBtn = panel.FindInChildren("QuitMenuBtn").GetComponent<Button>();
        _quitMenuSwitch = panel.FindInChildren("SwitchBtn").GetComponent<Button>();
        _quitMenuContent = panel.FindInChildren("Content");
        _quitMenuSwitch.onClick.AddListener(OnQuitMenuSwitchClick);
        _policyBtn1.onClick.AddListener(OnPolicyBtn1Click);
        _policyBtn2.onClick.AddListener(OnPolicyBtn2Click);
        _quitMenuBtn.onClick.AddListener(OnQuitMenuBtnClick);
        _listUser = transform.FindInChildren("ListUser").gameObject.AddComponent<UIList>();
    }

    private void OnQuitMenuSwitchClick()
    {
        _quitMenuIsOpen = !_quitMenuIsOpen;
        // Flips the state and tweens over 0.1 seconds, e.g. from closed at 280 to open at 0.
        _quitMenuContent.DOLocalMoveY(_quitMenuContentY[_quitMenuIsOpen ? 0 : 1], .1f);
    }

    private void OnPolicyBtn1Click()
    {
        StartCoroutine(PrivacypolicyManager.ShowPDFFile(PrivacypolicyManager.PdfYHFWXY));
        // Flips the menu state back after starting the PDF coroutine, which slides the menu closed
        // when it was open.
        OnQuitMenuSwitchClick();
    }

    private void OnPolicyBtn2Click()
    {
        StartCoroutine(PrivacypolicyManager.ShowPDFFile(PrivacypolicyManager.PdfYSZC));
        OnQuitMenuSwitchClick();
    }

    private void OnQuitMenuBtnClick()
    {
        ClkBtnQuit();
        // Logs out first, then flips the menu state the same way the policy buttons do.
        OnQuitMenuSwitchClick();
    }

    //---------UI事件
    private void ClkBtnTxl()
    {
        UIManager.Show("UITxl");
    }

    private void ClkBtnExpertData()
    {
        UIManager.Show("UIDataAnalysisExpert");
    }

    private void ClkBtnAssistanceLog()
    {
        UIManager.Show("UIAssistanceLog");
    }

    private void ClkBtnSwitchRole()
    {
        // The logout result goes to handlerLogout, which ignores it, so role selection opens
        // without waiting for the server.
        ServerManager.UserLogout(handlerLogout);
        UIManager.HideAll();
        UIManager.Show("UISelectRole");

    }

    /// <summary>
    /// Both success and failure of UserLogout are ignored.
    /// </summary>
    private void handlerLogout(bool succ, object obj)
    {
    }

    private void ClkBtnQuit()
    {
        //退出登录
        UIManager.HideAll();
        // As with switching role, the login screen is shown without waiting for the logout reply.
        ServerManager.UserLogout(handlerLogout);
        UIManager.Show("UILogin");
    }

    //---------接口与方法
    public override void Hide()
    {
        base.Hide();
        // Stops the alert sound that HandlerRefreshUserList may have started, then empties the
        // list and stops the polling that Show started.
        SoundManager.StopSound(SoundID.Xunjian);
        //列表
        _listUser.ClearItems();

        MsgPolling.GetInstance().Stop_GetUserList_PublishHelpMsg();
    }

    //刷新数据
    private void HandlerCommonData(object obj)
    {
        UserStatus userStatus = obj as UserStatus;
        // Payloads that are not UserStatus are ignored, and the counters keep their previous text.
        if (userStatus != null)
        {
            _textExpertBusy.text = userStatus.busyExpertCount.ToString();
            _textExpertOnline.text = userStatus.onlineExpertCount.ToString();
            _textExpertOutline.text = userStatus.outlineExpertCount.ToString();
            _textUserOnline.text = userStatus.onlineUserCount.ToString();
            _textUserBusy.text = userStatus.busyUserCount.ToString();
        }
    }

    void ResetData()
    {
        _quitMenuIsOpen = false;
        // Puts the content at the closed Y (280) at once, keeping its X and Z, so the menu starts
        // closed whenever the screen is enabled.
        _quitMenuContent.localPosition = new Vector3(_quitMenuContent.localPosition.x, _quitMenuContentY[1], _quitMenuContent.localPosition.z);
    }

    private void OnEnable()
    {
        // Registration is tied to OnEnable and OnDisable, so an inactive screen receives neither
        // refresh event.
        EventCenter.AddEventListener("Refresh_UserList_PublishHelpMsg", HandlerRefreshUserList);
        EventCenter.AddEventListener("Refresh_Common_Data", HandlerCommonData);
        ResetData();
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("Refresh_UserList_PublishHelpMsg", HandlerRefreshUserList);
        EventCenter.RemoveEventListener("Refresh_Common_Data", HandlerCommonData);
    }

    //刷新数据
    private void HandlerRefreshUserList(object obj)
    {
        List<UserInfo> list = obj as List<UserInfo>;

        if (list != null)
        {
            // The sound starts only when the shown list goes from no items to some: 0 shown and 2
            // arriving plays it, 2 shown and 3 arriving does not; a null dataProvider never starts
            // it.
            if (_listUser.dataProvider != null && _listUser.dataProvider.Count <= 0 && list.Count > 0)
            {
                SoundManager.PlaySound(SoundID.Xunjian);
            }

            _goTextNoListData.SetActive(false);
            _listUser.SetData<UIMainExpertUserListItemRender>(list);

            if (list.Count > 0)
            {
                _goTextNoListData.SetActive(false);
            }
            else
            {
                // An empty list shows the no-data text and stops the sound.
                _goTextNoListData.SetActive(true);
                SoundManager.StopSound(SoundID.Xunjian);
            }

        }

    }

    public override void Show(object obj = null)
    {
        base.Show(obj);

        // The switch-role button is visible only when DataManager.IsDoubleRole() returns true.
        _btnSwitchRole.gameObject.SetActive(DataManager.IsDoubleRole());

        // The no-data text stays on until the first list refresh arrives.
        _goTextNoListData.SetActive(true);
        _textName.text = DataManager.userInfo.F_UserName;
        _textVersion.text = "V" + Application.version;
        MsgPolling.GetInstance().Start_GetUserList_PublishHelpMsg();
    }

    private void Update()
    {
        // Pressing P logs the current name text to the Unity console.
        if (Input.GetKeyDown(KeyCode.P))
        {
            Debug.Log("_textName=" + _textName.text);
        }
    }
}	//Class_end
