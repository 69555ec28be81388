/*
 * Serves as the address-book entry window. Show resets the DataManager search state: role set to
 * user, name empty, query flag "0". It then fills the company list with TxlCompanyListItem rows
 * from JalvoriaDivisionList. The toggle switches the search role, and the search button stores a
 * non-empty name and opens UITxlSearchNameResult.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// 新建窗口模板 3
public class UITxl : UIBase {

	//窗口名称
	public const string NAME = "UITxl"; 
	private UIList _listCompany;
	private InputField _inputName;
	private Button _btnSearchName;
	private Button _btnClose;
	private Toggle _toggleUser;
	private void Awake()
	{
		_inputName = transform.FindInChildren("InputName").GetComponent<InputField>();
		_btnSearchName = transform.FindInChildren("BtnSearchName").GetComponent<Button>();
		_btnClose = transform.FindInChildren("BtnClose").GetComponent<Button>();

		_btnSearchName.onClick.AddListener(ClkBtnSearchName);
		_btnClose.onClick.AddListener(ClkBtnClose);

		_listCompany = transform.FindInChildren("ListCompany").gameObject.AddComponent<UIList>();
		_toggleUser = transform.FindInChildren("ToggleUser").GetComponent<Toggle>();
		_toggleUser.onValueChanged.AddListener(ToggleUserChange);

	}

	/// <summary>
	/// Toggle on searches users; off searches experts.
	/// </summary>
	private void ToggleUserChange(bool b)
	{
		if (b)
		{
			DataManager.Search_roleType = DataDef.USERROLE_USER;
		}else
		{
			DataManager.Search_roleType = DataDef.USERROLE_EXPERT;
		}
	}


	private void ClkBtnSearchName()
	{
		string inputText = _inputName.text;
		if (string.IsNullOrEmpty(inputText))
		{
			Alert.Show("查询名称不能为空");
			return;
		}
		DataManager.Search_Name = inputText;
		UIManager.Show(UITxlSearchNameResult.NAME);
	}

	private void ClkBtnClose()
	{
		Hide();
	}

	public override void Hide()
	{
		base.Hide();

		// Clears the rows, so the next Show rebuilds them from the current division list.
		_listCompany.ClearItems();
	}

    public override void Show(object obj = null)
    {
		base.Show(obj);

		// The role is also set directly, because setting isOn to an unchanged value does not fire
		// onValueChanged.
		_toggleUser.isOn = true;
		DataManager.Search_roleType = DataDef.USERROLE_USER;	
		_inputName.text = "";
		DataManager.Search_Name = "";
		DataManager.Search_queryFlag = "0";
		_listCompany.SetData<TxlCompanyListItem>(DataManager.JalvoriaDivisionList);
    }
}
