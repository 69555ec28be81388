/*
 * Awake caches widgets and attaches the user list, the data-analysis panel and three
 * contact-directory panels. Show fills in the name, version and head image, starts the MsgPolling
 * user-list polling and opens the company list. While enabled, the screen listens for user-list
 * refreshes, status counts and three events that switch which directory panel is visible. Each
 * switch also sets DataManager.Search_queryFlag. Hide stops the polling and the alert sound and
 * clears the list, which undoes what Show started.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Timers;

/// <summary>
/// 电脑端：专家主界面
/// </summary>
public class UIMainExpertPc : UIBase
{
    public const string NAME = "UIMainExpertPc";

    UIList _listUser;

    Image _imgHead;
    Text _textName;
    Text _textVersion;

    Button _btnExpertData;
    Button _btnAssistanceLog;

    Button _btnSwitchRole;

    Button _btnQuit;

    Text _textExpertOnline;
    Text _textExpertBusy;
    Text _textExpertOutline;
    Text _textUserOnline;
    Text _textUserBusy;
    GameObject _goTextNoListData;

    PanelDataAnalysisPc _panelDataAnalysisPc;
    PanelListCompanyPc _panelListCompanyPc;
    PanelSearchResultPc _panelSearchResultPc;
    PanelSearchResultNamePc _panelSearchResultNamePc;

    void Awake()
    {
        // The user-info lookups start from the PanelUserInfo child. The same trans variable is
        // then reused for each following section of the screen.
        Transform trans = base.transform.FindInChildren("PanelUserInfo");

        _imgHead = trans.FindInChildren("ImgHead").GetComponent<Image>();
        _textName = trans.FindInChildren("TextUserName").GetComponent<Text>();
        _textVersion = trans.FindInChildren("TextVersion").GetComponent<Text>();

        _btnAssistanceLog = base.transform.FindInChildren("BtnAssistanceLog").GetComponent<Button>();
        _btnAssistanceLog.onClick.AddListener(ClkBtnAssistanceLog);

        _btnQuit = base.transform.FindInChildren("BtnQuit").GetComponent<Button>();
        _btnQuit.onClick.AddListener(ClkBtnQuit);


        trans = base.transform.FindInChildren("PanelCommonData");

        _textExpertBusy = trans.FindInChildren("TextExpertBusy").GetComponent<Text>();
        _textExpertOnline = trans.FindInChildren("TextExpertOnline").GetComponent<Text>();
        _textExpertOutline = trans.FindInChildren("TextExpertOutline").GetComponent<Text>();
        _textUserOnline = trans.FindInChildren("TextUserOnline").GetComponent<Text>();
        _textUserBusy = trans.FindInChildren("TextUserBusy").GetComponent<Text>();


        trans = base.transform.FindInChildren("PanelUserList");
        _listUser = trans.FindInChildren("ListUser").gameObject.AddComponent<UIList>();

        _goTextNoListData = trans.FindInChildren("TextNoListData").gameObject;

        // Init runs once, here in Awake. Show later calls UpdateExpertData on this same instance
        // each time the screen opens.
        _panelDataAnalysisPc = base.transform.FindInChildren("PanelDataAnalysis").gameObject.AddComponent<PanelDataAnalysisPc>();
        _panelDataAnalysisPc.Init();

        trans = base.transform.FindInChildren("PanelTxl");
        _panelListCompanyPc = trans.FindInChildren("PanelListCompany").gameObject.AddComponent<PanelListCompanyPc>();
        _panelSearchResultNamePc = trans.FindInChildren("PanelSearchResultName").gameObject.AddComponent<PanelSearchResultNamePc>();
        _panelSearchResultPc = trans.FindInChildren("PanelSearchResult").gameObject.AddComponent<PanelSearchResultPc>();
    }

    void ClkBtnExpertData()
    {
        UIManager.Show("UIDataAnalysisExpert");
    }

    void ClkBtnAssistanceLog()
    {
        UIManager.Show("UIAssistanceLogPc");
    }

    void ClkBtnSwitchRole()
    {
        // Logout is requested and the screen switches without waiting for the result.
        // handlerLogout receives the callback.
        ServerManager.UserLogout(handlerLogout);

        Hide();
        UIManager.Show("UISelectRole");
    }

    void handlerLogout(bool succ, object obj)
    {

    }

    void ClkBtnQuit()
    {
        // Every screen is hidden first, then logout is sent and the login screen is shown.
        UIManager.HideAll();
        ServerManager.UserLogout(handlerLogout);

        UIManager.Show("UILoginPc");
    }

    public override void Hide()
    {
        base.Hide();

        // This stops the alert that HandlerRefreshUserList starts and the polling that Show
        // starts. ClearItems empties the list, so the next Show begins with no rows.
        SoundManager.StopSound(SoundID.Xunjian);

        _listUser.ClearItems();
        MsgPolling.GetInstance().Stop_GetUserList_PublishHelpMsg();
    }

    void HandlerCommonData(object obj)
    {
        // The payload must be a UserStatus. Anything else, null included, leaves the five counters
        // unchanged.
        UserStatus s = obj as UserStatus;

        if (s != null)
        {
            _textExpertBusy.text = s.busyExpertCount.ToString();
            _textExpertOnline.text = s.onlineExpertCount.ToString();
            _textExpertOutline.text = s.outlineExpertCount.ToString();
            _textUserOnline.text = s.onlineUserCount.ToString();
            _textUserBusy.text = s.busyUserCount.ToString();
        }
    }

    private void OnEnable()
    {
        // Subscriptions last only while the screen is enabled. Each AddEventListener here has a
        // matching RemoveEventListener in OnDisable.
        EventCenter.AddEventListener("Refresh_UserList_PublishHelpMsg", HandlerRefreshUserList);
        EventCenter.AddEventListener("Refresh_Common_Data", HandlerCommonData);

        EventCenter.AddEventListener("UI_PcTxl_Show_PanelListCompany", ShowPanelListCompanyPc);
        EventCenter.AddEventListener("UI_PcTxl_Show_PanelSearchResult", ShowPanelSearchResult);
        EventCenter.AddEventListener("UI_PcTxl_Show_PanelSearchResultName", ShowPanelSearchResultName);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("Refresh_UserList_PublishHelpMsg", HandlerRefreshUserList);
        EventCenter.RemoveEventListener("Refresh_Common_Data", HandlerCommonData);

        EventCenter.RemoveEventListener("UI_PcTxl_Show_PanelListCompany", ShowPanelListCompanyPc);
        EventCenter.RemoveEventListener("UI_PcTxl_Show_PanelSearchResult", ShowPanelSearchResult);
        EventCenter.RemoveEventListener("UI_PcTxl_Show_PanelSearchResultName", ShowPanelSearchResultName);
    }

    void HandlerRefreshUserList(object obj)
    {
        List<UserInfo> list = obj as List<UserInfo>;
        if (list != null)
        {
            // The alert plays only when a list that already holds data with zero items receives
            // entries. If dataProvider is still null because no data has been set, arriving users
            // (three, say) play no sound.
            if (_listUser.dataProvider != null && _listUser.dataProvider.Count <= 0 && list.Count > 0)
            {
                SoundManager.PlaySound(SoundID.Xunjian);
            }

            // The text is hidden before SetData and then set by the count below. An empty list
            // shows the no-data text and silences the alert.
            _goTextNoListData.SetActive(false);

            _listUser.SetData<UIMainExpertUserListItemRender>(list);

            if (list.Count > 0)
            {
                _goTextNoListData.SetActive(false);
            }
            else
            {
                _goTextNoListData.SetActive(true);
                SoundManager.StopSound(SoundID.Xunjian);
            }
        }
    }

    void HandlerHeadImgOk(bool succ, object obj)
    {
        if (succ)
        {
            _imgHead.gameObject.SetActive(true);
            _imgHead.sprite = obj as Sprite;
        }
        else
        {
            _imgHead.gameObject.SetActive(false);
        }
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);

        // The no-data text stays visible until a user-list refresh reports entries.
        _goTextNoListData.SetActive(true);

        // The name comes from DataManager.jalvoriaUserInfo while the head image URL comes from
        // DataManager.userInfo. Both must be filled in before Show.
        _textName.text = DataManager.jalvoriaUserInfo.realName;
        _textVersion.text = "V" + Application.version;

        // The head image stays hidden until HandlerHeadImgOk gets a loaded sprite. A failed load
        // keeps it hidden.
        _imgHead.gameObject.SetActive(false);
        ResLoadManager.LoadRes(DataManager.userInfo.F_UserHeaderUrl, HandlerHeadImgOk, ResType.Texture);

        MsgPolling.GetInstance().Start_GetUserList_PublishHelpMsg();

        _panelDataAnalysisPc.UpdateExpertData();

        // Opening the screen always resets the directory to the company list and Search_queryFlag
        // to "0".
        ShowPanelListCompanyPc();
    }

    void ShowPanelListCompanyPc(object obj = null)
    {
        _panelSearchResultPc.Hide();
        _panelSearchResultNamePc.Hide();

        _panelListCompanyPc.Show();

        // Search_queryFlag is "0" for the company list and "1" for both search-result panels.
        DataManager.Search_queryFlag = "0";
    }

    void ShowPanelSearchResultName(object obj = null)
    {
        _panelSearchResultPc.Hide();
        _panelSearchResultNamePc.Show();

        _panelListCompanyPc.Hide();

        DataManager.Search_queryFlag = "1";
    }

    void ShowPanelSearchResult(object obj = null)
    {
        _panelSearchResultPc.Show();

        _panelSearchResultNamePc.Hide();

        _panelListCompanyPc.Hide();

        DataManager.Search_queryFlag = "1";
    }
}
