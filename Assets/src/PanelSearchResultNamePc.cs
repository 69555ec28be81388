/*
 * Shows users found by name. Each Show hides the result list and copies DataManager.Search_Name
 * into the field, then the panel waits for a "Refresh_UserList_Txl" event carrying a
 * List<UserInfo>. The listener is added in OnEnable and removed in OnDisable, so results arrive
 * only while the panel is active. The back button hides this panel and asks the EventCenter for
 * the company list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelSearchResultNamePc : MonoBehaviour
{
    private Button _btnPre;
    private Button _btnSearchName;
    private InputField _inputName;
    
    //暂无数据面板
    private GameObject _goTextNoListData;
    
    private UIList _list;
    
    private void Awake()
    {
        _goTextNoListData = transform.FindInChildren("TextNoListData").gameObject;
        _list = transform.FindInChildren("List").gameObject.AddComponent<UIList>();
        _btnPre = transform.FindInChildren("BtnPre").GetComponent<Button>();
        _btnPre.onClick.AddListener(ClkBtnPre);
        _inputName = transform.FindInChildren("InputName").GetComponent<InputField>();
        _btnSearchName = transform.FindInChildren("BtnSearchName").GetComponent<Button>();
        _btnSearchName.onClick.AddListener(ClkBtnSearchName);
    }
    
    private void ClkBtnSearchName()
    {
        // Only updates DataManager.Search_Name, and no request or event is sent here; an empty
        // field shows an alert and leaves the old name in place.
        string name = _inputName.text;
        if (string.IsNullOrEmpty(name))
        {
            Alert.Show("查询名称不能为空");
            return;
        }

        DataManager.Search_Name = name;
    }

    private void ClkBtnPre()
    {
        Hide();
        EventCenter.DispatchEvent("UI_PcTxl_Show_PanelListCompany");
    }

    //显示 隐藏界面
    public void Show()
    {
        gameObject.SetActive(true);
        // The list stays hidden until the first refresh event arrives after showing.
        _list.gameObject.SetActive(false);
        _inputName.text = DataManager.Search_Name;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("Refresh_UserList_Txl", HandlerRefreshUserList);
    }

    private void OnEnable()
    {
        EventCenter.AddEventListener("Refresh_UserList_Txl", HandlerRefreshUserList);
    }

    //刷新数据
    private void HandlerRefreshUserList(object obj)
    {

        List<UserInfo> list = obj as List<UserInfo>;
        // A null payload, or one that is not a List<UserInfo>, is ignored and leaves the list as
        // it was; an empty list shows the no-data text instead of hiding the list.
        if (list != null)
        {
            _list.gameObject.SetActive(true);
            _list.SetData<TxlUserListItemRender>(list);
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

}
