/*
 * Drives the company-list panel: Awake binds the name field, search button, list and role toggle
 * once, and Show resets the shared DataManager search state before filling the list from
 * JalvoriaDivisionList. The toggle and the search button write only into DataManager fields
 * (Search_roleType, Search_Name), which the result panels read later. A search then asks the
 * EventCenter for the name-result panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelListCompanyPc : MonoBehaviour
{
    private UIList _listCompany;

    private InputField _inputName;
    private Button _btnSearchName;

    private Toggle _toggleUser;

    private void Awake()
    {
        _inputName = transform.FindInChildren("InputName").GetComponent<InputField>();
        _btnSearchName = transform.FindInChildren("BtnSearchName").GetComponent<Button>();
        _btnSearchName.onClick.AddListener(ClkBtnSearchName);
        _listCompany = transform.FindInChildren("ListCompany").gameObject.AddComponent<UIList>();
        _toggleUser = transform.FindInChildren("ToggleUser").GetComponent<Toggle>();
        _toggleUser.onValueChanged.AddListener(ToggleUserChange);
    }
    
   
    //显示 隐藏界面
    public void Show()
    {
        gameObject.SetActive(true);
        // Setting isOn may raise onValueChanged, so the line after it sets the role type directly
        // in case the toggle was already on.
        _toggleUser.isOn = true;
        DataManager.Search_roleType = "002";
        _inputName.text = "";
        DataManager.Search_Name = "";
        // Each entry of JalvoriaDivisionList is rendered with TxlCompanyListItem.
        _listCompany.SetData<TxlCompanyListItem>(DataManager.JalvoriaDivisionList);
    }

    public void Hide()
    {
        _listCompany.ClearItems();
        gameObject.SetActive(false);
    }

    //搜索
    private void ClkBtnSearchName()
    {
        string name = _inputName.text;
        // An empty field stops here with an alert, so Search_Name keeps its previous value and no
        // event is sent.
        if (string.IsNullOrEmpty(name))
        {
            Alert.Show("查询名称不能为空");
            return;
        }

        DataManager.Search_Name = name;
        EventCenter.DispatchEvent("UI_PcTxl_Show_PanelSearchResultName");
    }

    private void ToggleUserChange(bool b)
    {
        // Checked maps to "002" and unchecked to "001"; PanelSearchResultPc.Show hides its area
        // dropdown only for "002".
        if (b)
        {
            DataManager.Search_roleType = "002";
        }
        else
        {
            DataManager.Search_roleType = "001";
        }
    }
}
