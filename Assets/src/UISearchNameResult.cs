/*
 * Shows the users found by a name search, together with the current support search condition and
 * the linked order. Awake binds child controls by object name and hooks the buttons. The search
 * button only stores the entered name in DataManager.Search_Name and sends no request. The list is
 * filled only when the Refresh_UserList_CanHelpOthers event arrives. Show rebuilds the view from
 * DataManager state, and Hide clears the stored name. The event listeners live only while the
 * panel is enabled, from OnEnable to OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UISearchNameResult : UIBase
{
    public const string NAME = "UISearchNameResult";
    Button _btnPre;
    Button _btnSearchName;
    InputField _inputName;
    GameObject _goTextNoListData;
    UIList _list;
    Button _btnJiagua, _btnInfoAdd;
    Text _textJiaguaId, _textJiaguaType;
    Text _textType, _textType2,_textBtnJiagua;
    void Awake()
    {
        // Every lookup is by child object name, so each name here must match the prefab hierarchy.
        _goTextNoListData = transform.FindInChildren("TextNoListData").gameObject;
        // UIList is added at runtime rather than read from the prefab; Awake runs once per
        // component, so only one is added.
        _list = transform.FindInChildren("List").gameObject.AddComponent<UIList>();
        _btnPre = transform.FindInChildren("BtnPre").GetComponent<Button>();
        _btnPre.onClick.AddListener(ClkBtnPre);
        _btnJiagua = transform.FindInChildren("BtnJiagua").GetComponent<Button>();
        _btnJiagua.onClick.AddListener(ClkJiagua);
        _btnInfoAdd = transform.FindInChildren("BtnInfoAdd").GetComponent<Button>();
        _btnInfoAdd.onClick.AddListener(ClkInfoAdd);
        _textBtnJiagua = _btnJiagua.transform.FindInChildren("Text").GetComponent<Text>();
        _textJiaguaId = transform.FindInChildren("TextJiaGuaId").GetComponent<Text>();
        _textJiaguaType = transform.FindInChildren("TextJiaGuaType").GetComponent<Text>();
        _textType = transform.FindInChildren("TextType").GetComponent<Text>();
        _textType2 = transform.FindInChildren("TextType2").GetComponent<Text>();
        _inputName = transform.FindInChildren("InputName").GetComponent<InputField>();
        _btnSearchName = transform.FindInChildren("BtnSearchName").GetComponent<Button>();
        _btnSearchName.onClick.AddListener(ClkBtnSearchName);
    }
    void ClkBtnSearchName() {
        string _name = _inputName.text;
        // An empty or null name only raises an alert ("query name cannot be empty") and leaves the
        // stored name unchanged.
        if (string.IsNullOrEmpty(_name))
        {
            Alert.Show("查询名称不能为空");
        }
        else
        {
            DataManager.Search_Name = _name;
        }
    }
    void ClkBtnPre()
    {
        Hide();
    }
    /// <summary>
    /// Acts as a toggle. With an order linked, it clears the order and redraws the order area at
    /// once. Without one, it opens UIJiaGuaDingDan, and this panel's order area then changes only
    /// through the Refresh_JiaGuaDingDan event.
    /// </summary>
    void ClkJiagua()
    {
        if (DataManager.OrderDto != null)
        {
            DataManager.ClearOrderDTO();
            RefreshTransPanelJiaGuaDingDan();
        }
        else
        {
            UIManager.Show("UIJiaGuaDingDan");
        }
    }
    void ClkInfoAdd()
    {
        UIManager.Show("UISupportSearchInfo");
    }
    public override void Hide()
    {
        base.Hide();
        // Runs after base.Hide. Because Show copies Search_Name into the input, the next Show
        // starts with an empty field unless the name is set again in between.
        DataManager.Search_Name = "";
    }
    /// <summary>
    /// The optional parameter lets this serve both as a direct call and as an EventCenter callback;
    /// the argument is ignored and only DataManager.OrderDto is read.
    /// </summary>
    void RefreshTransPanelJiaGuaDingDan(object obj = null)
    {
        if (DataManager.OrderDto == null)
        {
            _textJiaguaId.text = "";
            _textJiaguaType.text = "";
            // With no order, the button label reads "associate order"; with an order, it reads
            // "cancel association".
            _textBtnJiagua.text = "关联订单";
        }
        else
        {
            _textJiaguaId.text = DataManager.OrderDto.srvNo;
            _textJiaguaType.text = DataManager.OrderDto.processTypeDesc;
            _textBtnJiagua.text = "取消关联";
        }
    }
    public override void Show(object obj = null)
    {
        base.Show(obj);
        // The result list stays hidden until a user-list event delivers data, so results from an
        // earlier visit are not shown.
        _list.gameObject.SetActive(false);
        _inputName.text = DataManager.Search_Name;
        _textJiaguaId.text = "";
        _textJiaguaType.text = "";
        _textType.text = "";
        _textType2.text = "";
        // Both refreshes run after the labels are blanked, so the values they write are the ones
        // left on screen.
        RefreshTransPanelSearchCondition();
        RefreshTransPanelJiaGuaDingDan();
    }
    void OnDisable()
    {
        // Each removal passes the same delegate that OnEnable added, which keeps the add/remove
        // calls paired across repeated show/hide cycles.
        EventCenter.RemoveEventListener(ConstMsg.Refresh_UserList_CanHelpOthers, HandlerRefreshUserList);
        EventCenter.RemoveEventListener(ConstMsg.Refresh_JiaGuaDingDan, RefreshTransPanelJiaGuaDingDan);
        EventCenter.RemoveEventListener(ConstMsg.Refresh_SearchCondition, RefreshTransPanelSearchCondition);
    }
    void OnEnable()
    {
        EventCenter.AddEventListener(ConstMsg.Refresh_UserList_CanHelpOthers, HandlerRefreshUserList);
        EventCenter.AddEventListener(ConstMsg.Refresh_JiaGuaDingDan, RefreshTransPanelJiaGuaDingDan);
        EventCenter.AddEventListener(ConstMsg.Refresh_SearchCondition, RefreshTransPanelSearchCondition);
    }
    void HandlerRefreshUserList(object obj)
    {
        // Any payload that is not a List<UserInfo> (including null) leaves the panel untouched.
        List<UserInfo> data = obj as List<UserInfo>;
        if (data != null)
        {
            _list.gameObject.SetActive(true);
            _list.SetData<TxlUserListItemRender>(data);
            // An empty list still shows the list object, which has no rows, and turns on the "no
            // data" label. Three users hide the label and render three TxlUserListItemRender rows.
            if(data.Count>0)
            {
                _goTextNoListData.SetActive(false);
            }
            else
            {
                _goTextNoListData.SetActive(true);
            }
        }
    }
    void RefreshTransPanelSearchCondition(object obj = null)
    {
        // The first label depends only on supportType; the second combines supportType with
        // supportTypeSon.
        _textType.text = Config.GetSupportTypeById(DataManager.SupportSearchCondition.supportType);
        _textType2.text = Config.GetFaultTypeById(DataManager.SupportSearchCondition.supportType, DataManager.SupportSearchCondition.supportTypeSon);
    }
}
