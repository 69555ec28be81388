/*
 * Main user menu. Awake wires the title bar, four item groups and a sliding quit menu to handlers,
 * and most of these open other panels through UIManager, some only after a permission check. The
 * quit menu's open state lives in _quitMenuIsOpen, and its content is tweened between two local Y
 * positions. OnEnable resets the menu to closed whenever the panel is enabled. Show refreshes the
 * user name, the app version and the visibility of the role-switch button. Logging out or
 * switching role hides every panel before showing the login or role-selection panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIUserMenu : UIBase
{
    public const string NAME = "UIUserMenu";

    private Button _btnQuit;
    private Button _btnHuaXiang;
    private Text _textName;
    private Text _textVersion;
    private Button _btnQyzsk;
    private Button _btnSpalk;
    private Button _btnPjyzw;
    private Button _btnAixmf;
    private Button _btnYczc;
    private Button _btnYcxz;
    private Button _btnBzhjc;
    private Button _btnXzdjl;
    private Button _btnBzhjcjl;
    private Button _btnSwitchRole;

    // 用于退出菜单
    private Button _policyBtn1;
    private Button _policyBtn2;
    private Button _quitMenuBtn;
    private Button _quitMenuSwitch;
    private Transform _quitMenuContent;
    private bool _quitMenuIsOpen;
    /// <summary>
    /// Index 0 is the open position (Y 0) and index 1 the closed one (Y 280); both the toggle and
    /// ResetData index this pair.
    /// </summary>
    private float[] _quitMenuContentY = new float[2] { 0, 280 };

    private void Awake()
    {
        Transform transformTitle = transform.FindInChildren("PanelTitle");
        _textName = transformTitle.FindInChildren("TextName").GetComponent<Text>();
        _textVersion = transformTitle.FindInChildren("TextVersion").GetComponent<Text>();
        _btnQuit = transformTitle.FindInChildren("BtnQuit").GetComponent<Button>();
        _btnQuit.onClick.AddListener(ClkBtnQuit);
        _btnHuaXiang = transformTitle.FindInChildren("BtnHuaXiang").GetComponent<Button>();
        _btnHuaXiang.onClick.AddListener(ClkBtnHuaXiang);

        // The item groups reuse the child names Btn1 to Btn3, so each lookup is scoped to its
        // group transform rather than the whole panel.
        Transform trans = transform.FindInChildren("Item1");
        _btnQyzsk = trans.FindInChildren("Btn1").GetComponent<Button>();
        _btnQyzsk.onClick.AddListener(ClkBtnQyzsk);
        _btnSpalk = trans.FindInChildren("Btn2").GetComponent<Button>();
        _btnSpalk.onClick.AddListener(ClkBtnSpalk);
        _btnPjyzw = trans.FindInChildren("Btn3").GetComponent<Button>();
        _btnPjyzw.onClick.AddListener(ClkBtnPjyzw);

        trans = transform.FindInChildren("Item2");
        _btnAixmf = trans.FindInChildren("Btn1").GetComponent<Button>();
        _btnAixmf.onClick.AddListener(ClkBtnAixmf);
        _btnYczc = trans.FindInChildren("Btn2").GetComponent<Button>();
        _btnYczc.onClick.AddListener(ClkBtnYczc);
        _btnYcxz = trans.FindInChildren("Btn3").GetComponent<Button>();
        _btnYcxz.onClick.AddListener(ClkBtnYcxz);

        trans = transform.FindInChildren("Item3");
        _btnBzhjc = trans.FindInChildren("Btn1").GetComponent<Button>();
        _btnBzhjc.onClick.AddListener(ClkBtnBzhjc);

        trans = transform.FindInChildren("Item4");
        _btnXzdjl = trans.FindInChildren("Btn1").GetComponent<Button>();
        _btnXzdjl.onClick.AddListener(ClkBtnXzdjl);
        _btnBzhjcjl = trans.FindInChildren("Btn2").GetComponent<Button>();
        _btnBzhjcjl.onClick.AddListener(ClkBtnBzhjcjl);
        _btnSwitchRole = trans.FindInChildren("Btn3").GetComponent<Button>();
        _btnSwitchRole.onClick.AddListener(ClkBtnSwitchRole);

        // 菜单栏
        Transform transQM = transform.FindInChildren("QuitMenu");
        _policyBtn1 = transQM.FindInChildren("policyBtn1").GetComponent<Button>();
        _policyBtn2 = transQM.FindInChildren("policyBtn2").GetComponent<Button>();
        _quitMenuBtn = transQM.FindInChildren("QuitMenuBtn").GetComponent<Button>();
        _quitMenuSwitch = transQM.FindInChildren("SwitchBtn").GetComponent<Button>();
        _quitMenuContent = transQM.FindInChildren("Content");

        _quitMenuSwitch.onClick.AddListener(OnQuitMenuSwitchClick);
        _policyBtn1.onClick.AddListener(OnPolicyBtn1Click);
        _policyBtn2.onClick.AddListener(OnPolicyBtn2Click);
        _quitMenuBtn.onClick.AddListener(OnQuitMenuBtnClick);
    }

    private void OnQuitMenuSwitchClick() // 切换退出菜单
    {
        _quitMenuIsOpen = !_quitMenuIsOpen;
        // The flag is flipped before it is read. After opening, true picks Y 0; after closing,
        // false picks Y 280. DOTween moves the content there over 0.1 s.
        _quitMenuContent.DOLocalMoveY(_quitMenuContentY[_quitMenuIsOpen ? 0 : 1], .1f);
    }

    private void OnPolicyBtn1Click() // 退出菜单栏中的 '服务协议'
    {
        StartCoroutine(PrivacypolicyManager.ShowPDFFile(PrivacypolicyManager.PdfYHFWXY));
        // The menu is toggled after the action, so a menu that was open slides closed.
        OnQuitMenuSwitchClick();
    }

    private void OnPolicyBtn2Click() // 退出菜单栏中的 '隐私政策'
    {
        StartCoroutine(PrivacypolicyManager.ShowPDFFile(PrivacypolicyManager.PdfYSZC));
        OnQuitMenuSwitchClick();
    }

    private void OnQuitMenuBtnClick() // 退出菜单栏中的 '退出登录'
    {
        // 沿用之前的退出登录功能
        ClkBtnQuit();
        // This toggle runs after ClkBtnQuit has already hidden all panels; ResetData in OnEnable
        // puts the menu back to closed the next time the panel is enabled.
        OnQuitMenuSwitchClick();
    }

    private void ClkBtnHuaXiang()
    {
        UIManager.Show(UIDataAnalysisUser.NAME);
    }
    void ClkBtnQuit()
    {
        // The logout result is not awaited: panels are hidden and the login panel is shown at
        // once, whatever the server returns.
        ServerManager.UserLogout((succ, obj) =>
        {
        });
        UIManager.HideAll();
        UIManager.Show(UILogin.NAME);
    }

    // 重置退出菜单
    void ResetData()
    {
        _quitMenuIsOpen = false;
        // The position is set directly rather than tweened, so the menu appears closed
        // immediately; x and z are kept.
        _quitMenuContent.localPosition = new Vector3(_quitMenuContent.localPosition.x, _quitMenuContentY[1], _quitMenuContent.localPosition.z);
    }

    private void OnEnable()
    {
        ResetData();
    }
    public override void Show(object obj = null)
    {
        base.Show(obj);
        _textName.text = DataManager.userInfo.F_UserName;
        _textVersion.text = "V" + Application.version;
        // This is re-evaluated on every Show, so the button follows the current user's roles.
        _btnSwitchRole.gameObject.SetActive(DataManager.IsDoubleRole());
    }
    void ClkBtnSwitchRole()
    {
        // Unlike ClkBtnQuit, this passes handlerLogout so a failed logout gets logged, but
        // navigation to role selection still goes ahead without waiting.
        ServerManager.UserLogout(handlerLogout);
        UIManager.HideAll();
        UIManager.Show(UISelectRole.NAME);
    }

    void handlerLogout(bool succ, object obj)
    {
        if (!succ)
        {
            Debug.LogError("" + obj);
        }
    }

    void ClkBtnQyzsk()
    {
        UIManager.Show(UIFileView.NAME, UIFileViewType.ZhiShiKu);
    }
    void ClkBtnSpalk()
    {
        UIManager.Show(UIFileView.NAME, UIFileViewType.ShiPinKu);
    }
    void ClkBtnPjyzw()
    {
        // When the GPS check fails the click does nothing; when it passes, every panel is hidden
        // before the scan panel opens.
        if (!PrivacypolicyManager.CheckGPSPermission())
        {
            return;
        }
        UIManager.HideAll();
        UIManager.Show(UIScan.NAME);
    }
    void ClkBtnAixmf()
    {
        UIManager.Show(UIAIChat.NAME);
    }
    void ClkBtnYczc()
    {
        // Both remote entries need the video permission check to pass; otherwise the click has no
        // effect.
        if (!PrivacypolicyManager.CheckVideoPermission())
        {
            return;
        }
        UIManager.Show(UISearchExpertNew.NAME);
    }
    void ClkBtnYcxz()
    {
        if (!PrivacypolicyManager.CheckVideoPermission())
        {
            return;
        }
        UIManager.Show(UIXunzhenSearchInfo.NAME);
    }
    void ClkBtnBzhjc()
    {
        UIManager.Show(UIStandardCheck.NAME);
    }
    void ClkBtnXzdjl()    // 协助点记录
    {
        UIManager.Show(UIAssistanceLog.NAME);
    }
    void ClkBtnBzhjcjl()  // 标准化检查记录
    {

        UIManager.Show(UIStandardCheckLog.NAME);
    }
}
