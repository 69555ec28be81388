/*
 * Shows users matching a search that is filtered by expertise area and online state, alongside the
 * support search condition and the linked order. The two dropdowns write their filter values into
 * DataManager.Search_Area and DataManager.Search_onlineFlag, where an empty string means "no
 * filter". This panel only displays user lists that arrive through the
 * Refresh_UserList_CanHelpOthers event. Show rebuilds the area options from
 * DataManager.JalvoriaAreasList and resets both filters. Hide clears both filters as well. The
 * event listeners are registered only while the panel is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UISearchResult : UIBase
{
    public const string NAME = "UISearchResult";
    Button _btnPre;
    GameObject _goTextNoListData;
    UIList _list;
    Dropdown _dropdownArea,_dropdownState;
    Button _btnJiagua, _btnInfoAdd;
    Text _textJiaguaId, _textJiaguaType;
    Text _textType, _textType2, _textBtnJiagua;
    void Awake()
    {
        _goTextNoListData = transform.FindInChildren("TextNoListData").gameObject;
        _list = transform.FindInChildren("List").gameObject.AddComponent<UIList>();
        _btnPre = transform.FindInChildren("BtnPre").GetComponent<Button>();
        _btnPre.onClick.AddListener(ClkBtnPre);
        _dropdownArea = transform.FindInChildren("DropdownArea").GetComponent<Dropdown>();
        _dropdownState = transform.FindInChildren("DropdownState").GetComponent<Dropdown>();
        _btnJiagua = transform.FindInChildren("BtnJiagua").GetComponent<Button>();
        _btnJiagua.onClick.AddListener(ClkJiagua);
        _btnInfoAdd = transform.FindInChildren("BtnInfoAdd").GetComponent<Button>();
        _btnInfoAdd.onClick.AddListener(ClkInfoAdd);
        _textBtnJiagua = _btnJiagua.transform.FindInChildren("Text").GetComponent<Text>();
        _textJiaguaId = transform.FindInChildren("TextJiaGuaId").GetComponent<Text>();
        _textJiaguaType = transform.FindInChildren("TextJiaGuaType").GetComponent<Text>();
        _textType = transform.FindInChildren("TextType").GetComponent<Text>();
        _textType2 = transform.FindInChildren("TextType2").GetComponent<Text>();
        // The state options are filled once in Awake, unlike the area options, which Show rebuilds
        // each time.
        _dropdownState.ClearOptions();
        _dropdownState.AddOptions(DataManager.Search_onlineFlag_listData);
        _dropdownState.onValueChanged.AddListener(StateChange);
        _dropdownArea.onValueChanged.AddListener(AreaChange);
    }
    /// <summary>
    /// Option 0 means "any state" and stores an empty string. Option n stores n-1, so option 2
    /// gives "1". The method reads _dropdownState.value, which matches i when the dropdown raises
    /// the event.
    /// </summary>
    void StateChange(int i)
    {
        DataManager.Search_onlineFlag = "";
        if (i != 0)
        {
            DataManager.Search_onlineFlag = ""+(_dropdownState.value-1);
        }
    }
    /// <summary>
    /// The area id is found by matching the caption text against areasName, not by option index. If
    /// several areas share a name, the last one wins; if none match, the value stays empty.
    /// </summary>
    void AreaChange(int i)
    {
        if(i!=0)
        {
            DataManager.Search_Area = "";
            foreach(AreasDTO dtoTemp in DataManager.JalvoriaAreasList)
            {
                if(dtoTemp.areasName == _dropdownArea.captionText.text)
                {
                    DataManager.Search_Area = dtoTemp.areasId;
                }
            }
        }
        else
        {
            // Option 0 is the placeholder entry that Show inserts, so it clears the area filter.
            DataManager.Search_Area = "";
        }
    }
    void ClkBtnPre()
    {
        Hide();
    }
    void ClkJiagua()
    {
        if (DataManager.OrderDto != null)
        {
            // The order is cleared by assigning null directly, and the order area is redrawn at
            // once.
            DataManager.OrderDto = null;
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
        // Search_onlineFlag is also reset indirectly on the next Show through the state dropdown.
        // Search_Area is also cleared directly in Show.
        DataManager.Search_Area = "";
        DataManager.Search_onlineFlag = "";
    }
    /// <summary>
    /// The area options are rebuilt on every Show because JalvoriaAreasList can change between
    /// visits. Entry 0 is the placeholder, which keeps option indexes one ahead of list indexes.
    /// </summary>
    public override void Show(object obj = null)
    {
        base.Show(obj);
        List<string> areaList = new List<string>();
        areaList.Add("专家特长");
        foreach (AreasDTO dtoAreas in DataManager.JalvoriaAreasList)
        {
            areaList.Add(dtoAreas.areasName);
        }
        _dropdownArea.ClearOptions();
        _dropdownArea.AddOptions(areaList);
        // Unity raises onValueChanged only when the value actually changes. So if a state other
        // than 0 was selected, this runs StateChange(0); otherwise Hide has already cleared the
        // flag.
        _dropdownState.value = 0;
        // The area filter is cleared directly here rather than relying on a dropdown callback from
        // rebuilding the options.
        DataManager.Search_Area = "";
        // The list stays hidden until the next user-list event, so old results are not shown
        // against the new filters.
        _list.gameObject.SetActive(false);
        _textJiaguaId.text = "";
        _textJiaguaType.text = "";
        _textType.text = "";
        _textType2.text = "";
        RefreshTransPanelSearchCondition();
        RefreshTransPanelJiaGuaDingDan();
    }
    /// <summary>
    /// The argument is ignored, so this also works as the Refresh_JiaGuaDingDan callback. The label
    /// switches between "associate order" and "cancel association".
    /// </summary>
    void RefreshTransPanelJiaGuaDingDan(object obj = null)
    {
        if (DataManager.OrderDto == null)
        {
            _textJiaguaId.text = "";
            _textJiaguaType.text = "";
            _textBtnJiagua.text = "关联订单";
        }
        else
        {
            _textJiaguaId.text = DataManager.OrderDto.srvNo;
            _textJiaguaType.text = DataManager.OrderDto.processTypeDesc;
            _textBtnJiagua.text = "取消关联";
        }
    }
    void OnDisable()
    {
        // Each removal uses the same delegate that OnEnable added, so a disabled panel leaves no
        // handlers registered.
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
        // A payload that is not a List<UserInfo> leaves the list and the "no data" label as they
        // were.
        List<UserInfo> data = obj as List<UserInfo>;
        if (data != null)
        {
            _list.gameObject.SetActive(true);
            _list.SetData<TxlUserListItemRender>(data);
            // An empty list is still shown (with no rows), and the "no data" label appears.
            if (data.Count > 0)
            {
                _goTextNoListData.SetActive(false);
            }
            else
            {
                _goTextNoListData.SetActive(true);
            }
        }
    }
    void RefreshTransPanelSearchCondition(object obj = null )
    {
        // Both labels are derived from DataManager.SupportSearchCondition; the second label also
        // uses supportTypeSon.
        _textType.text = Config.GetSupportTypeById(DataManager.SupportSearchCondition.supportType);
        _textType2.text = Config.GetFaultTypeById(DataManager.SupportSearchCondition.supportType, DataManager.SupportSearchCondition.supportTypeSon);
    }
}
