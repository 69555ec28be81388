/*
 * Runs the user-side screen that lists experts, shows the active search filters and shows the
 * linked order. Show clears the expert list, rebuilds the filter entries from the DataManager
 * search fields and refreshes the order summary. Expert rows arrive later through the
 * "Refresh_UserList_CanHelpOthers" event. The order button toggles: with an order it clears it and
 * refreshes, and without one it opens UIJiaGuaDingDan. Order changes reach this screen through
 * "Refresh_JiaGuaDingDan" while it is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Timers;

public class UIMainUser : UIBase
{
    public const string NAME = "UIMainUser";

    Button _btnClose;

    Transform _transPanelList;

    UIList _listExpert;

    Button _btnSearch;
    UIList _listSearch;

    Button _btnJiaGuaDingDan;
    Text _textBtnJiaGuaDingDan;
    Text _textJiaGuaId;
    Text _textJiaGuaType;

    GameObject _goTextNoListData;

    void Awake()
    {
        _goTextNoListData = transform.FindInChildren("TextNoListData").gameObject;

        _btnClose = transform.FindInChildren("BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);

        _transPanelList = transform.FindInChildren("PanelList");
        _listExpert = transform.FindInChildren("ListExpert").gameObject.AddComponent<UIList>();
        _listSearch = transform.FindInChildren("ListSearch").gameObject.AddComponent<UIList>();

        _btnSearch = transform.FindInChildren("BtnSearch").GetComponent<Button>();
        _btnSearch.onClick.AddListener(ClkBtnSearch);

        _textJiaGuaId = transform.FindInChildren("TextJiaGuaId").GetComponent<Text>();
        _textJiaGuaType = transform.FindInChildren("TextJiaGuaType").GetComponent<Text>();

        _btnJiaGuaDingDan = transform.FindInChildren("BtnJiaGuaDingDan").GetComponent<Button>();
        _btnJiaGuaDingDan.onClick.AddListener(ClkBtnJiaGuaDingDan);
        _textBtnJiaGuaDingDan =  _btnJiaGuaDingDan.GetComponentInChildren<Text>();
    }

    /// <summary>
    /// The payload is ignored and the labels follow DataManager.OrderDto. The button caption
    /// switches between unlink and link to match ClkBtnJiaGuaDingDan's toggle.
    /// </summary>
    void RefreshTransPanelJiaGuaDingDan(object obj = null)
    {
        if (DataManager.OrderDto != null)
        {
            _textJiaGuaId.text = "订单编号：" + DataManager.OrderDto.srvNo;
            _textJiaGuaType.text = "订单类型：" + DataManager.OrderDto.processTypeDesc;
            _textBtnJiaGuaDingDan.text = "取消关联";
        }
        else
        {
            _textJiaGuaId.text = "订单编号：-";
            _textJiaGuaType.text = "订单类型：-";
            _textBtnJiaGuaDingDan.text = "关联订单";
        }
    }

    void ClkBtnJiaGuaDingDan()
    {
        if (DataManager.OrderDto != null)
        {
            // This refreshes directly instead of dispatching Refresh_JiaGuaDingDan, so other
            // listeners are not told about the cleared order on this path.
            DataManager.ClearOrderDTO();
            RefreshTransPanelJiaGuaDingDan();
        }
        else
        {
            UIManager.Show("UIJiaGuaDingDan");
        }
    }

    public override void Hide()
    {
        base.Hide();

        _listExpert.ClearItems();
    }

    void ClkBtnClose()
    {
        Hide();
    }

    void ClkBtnSearch()
    {
        UIManager.Show("UISearchExpert");
    }

    void HandlerChangeSizeMsg(object obj)
    {

    }

    /// <summary>
    /// Builds one key per active filter, and UISearchListItemRender turns each key into a removable
    /// entry. A name search overrides the rest: when Search_Name is set, only "expertName" is
    /// listed. Otherwise division, then organisation (only under a division), then area are added
    /// when each is non-empty and not "全部". For example, a set division, an org of "全部" and a set
    /// area give companyName and expertAreaIds.
    /// </summary>
    void HandlerDicSearchChange(object obj)
    {
        List<string> list = new List<string>();
        
        if (!string.IsNullOrEmpty(DataManager.Search_Name))
        {
            list.Add("expertName");
        }
        else
        {
            if (DataManager.Search_Division != "全部" && !string.IsNullOrEmpty(DataManager.Search_Division))
            {
                list.Add("companyName");

                if (DataManager.Search_Org != "全部" && !string.IsNullOrEmpty(DataManager.Search_Org))
                {
                    list.Add("departmentName");
                }
            }
            
            if (DataManager.Search_Area != "全部" && !string.IsNullOrEmpty(DataManager.Search_Area))
            {
                list.Add("expertAreaIds");
            }
        }

        _listSearch.SetData<UISearchListItemRender>(list);
    }

    private void OnEnable()
    {
        EventCenter.AddEventListener("Notify_ExpertList_ChangeSize", HandlerChangeSizeMsg);
        EventCenter.AddEventListener("Refresh_UserList_CanHelpOthers", HandlerRefreshUserList);

        EventCenter.AddEventListener("DicSearch_Change", HandlerDicSearchChange);

        EventCenter.AddEventListener("Refresh_JiaGuaDingDan", RefreshTransPanelJiaGuaDingDan);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("Notify_ExpertList_ChangeSize", HandlerChangeSizeMsg);
        EventCenter.RemoveEventListener("Refresh_UserList_CanHelpOthers", HandlerRefreshUserList);

        EventCenter.RemoveEventListener("DicSearch_Change", HandlerDicSearchChange);

        EventCenter.RemoveEventListener("Refresh_JiaGuaDingDan", RefreshTransPanelJiaGuaDingDan);
    }

    void HandlerRefreshUserList(object obj)
    {
        List<UserInfo> list = obj as List<UserInfo>;
        if (list != null)
        {
            // The rows are replaced wholesale. The no-data text follows the count and is shown for
            // an empty list.
            _listExpert.SetData<UIMainUserExpertListItemRender>(list);

            if (list.Count > 0)
            {
                _goTextNoListData.SetActive(false);
            }
            else
            {
                _goTextNoListData.SetActive(true);
            }
        }
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);

        // Old rows are cleared so stale experts are not shown before the next refresh event.
        // HandlerDicSearchChange is called with null because it reads only from DataManager.
        _listExpert.ClearItems();

        HandlerDicSearchChange(null);

        RefreshTransPanelJiaGuaDingDan();
    }
}
