/*
 * Lists the users of the organization chosen in TxlDepartmentItem. Two dropdowns filter the
 * results, writing Search_onlineFlag and Search_Area into DataManager. Show builds the area
 * dropdown only for the expert role, resets both filters, sets Search_queryFlag to "1" and hides
 * the list. The list appears when a "Refresh_UserList_Txl" event delivers users, and Hide sets the
 * flag back to "0".
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 新建窗口模板 3
public class UITxlSearchResult : UIBase {

	//窗口名称
	public const string NAME = "UITxlSearchResult"; 

	private Button _btnPre;
	private GameObject _goTextNoListData;
	private UIList _list;
	private Dropdown _dropdownArea;
	private Dropdown _dropdownState;
	private void Awake()
	{
		_goTextNoListData = transform.FindInChildren("TextNoListData").gameObject;
		_list = transform.FindInChildren("List").gameObject.AddComponent<UIList>();
		_btnPre = transform.FindInChildren("BtnPre").GetComponent<Button>();
		_btnPre.onClick.AddListener(ClkBtnPre);
		_dropdownArea = transform.FindInChildren("DropdownArea").GetComponent<Dropdown>();
		_dropdownState = transform.FindInChildren("DropdownState").GetComponent<Dropdown>();
		_dropdownState.ClearOptions();
		_dropdownState.AddOptions(DataManager.Search_onlineFlag_listData);
		_dropdownState.onValueChanged.AddListener(StateChange);
		_dropdownArea.onValueChanged.AddListener(AreaChange);

	}

	/// <summary>
	/// Index 0 means no state filter (an empty string). Index n stores n − 1, so the third option,
	/// index 2, stores "1".
	/// </summary>
	private void StateChange(int i)
	{
		DataManager.Search_onlineFlag = "";
		switch (i)
		{
			case 0:
				DataManager.Search_onlineFlag = "";
				break;
			default:
				DataManager.Search_onlineFlag = (_dropdownState.value - 1).ToString();
				break;
		}
	}
	/// <summary>
	/// Index 0 is the placeholder Show puts first. Other entries are matched to an area by
	/// displayed name; the last match wins, and no match leaves the filter empty.
	/// </summary>
	private void AreaChange(int i)
	{
		if (i != 0)
		{
			DataManager.Search_Area = "";
			foreach (var item in DataManager.JalvoriaAreasList)
			{
				if (item.areasName == _dropdownArea.captionText.text)
				{
					DataManager.Search_Area = item.areasId;
				}
			}
		}
		else
		{
			DataManager.Search_Area = "";
		}
	}
	private void ClkBtnPre()
	{
		Hide();
	}

    public override void Show(object obj = null)
    {
		base.Show(obj);


		//专家身份 可选择专家类型  专家代表 只能搜索专家类型的
		if (DataManager.Search_roleType == DataDef.USERROLE_USER)
		{
			// Users cannot filter by area, so the dropdown is hidden and Search_Area is cleared
			// below.
			_dropdownArea.gameObject.SetActive(false);
		}
		else
		{
			_dropdownArea.gameObject.SetActive(true);
			// The placeholder goes first, so option indexes are offset by one from
			// JalvoriaAreasList.
			List<string> listString = new List<string>();
			listString.Add("专家特长");
			foreach (var item in DataManager.JalvoriaAreasList)
			{
				listString.Add(item.areasName);
			}

			_dropdownArea.ClearOptions();
			_dropdownArea.AddOptions(listString);
		}

		// Resets the state filter to its first option and the area filter to none for each new
		// search.
		_dropdownState.value = 0;
		DataManager.Search_Area = "";

		DataManager.Search_queryFlag = "1";
		_list.gameObject.SetActive(false);
	}

	public override void Hide()
	{
		base.Hide();
		DataManager.Search_queryFlag = "0";
	}

	private void OnDisable()
	{
		EventCenter.RemoveEventListener("Refresh_UserList_Txl", HandlerRefreshUserList);
	}

	private void OnEnable()
	{
		EventCenter.AddEventListener("Refresh_UserList_Txl", HandlerRefreshUserList);
	}

	private void HandlerRefreshUserList(object obj)
	{
		List<UserInfo> listUserInfo = obj as List<UserInfo>;
		// A non-list payload is ignored; an empty list shows the no-data text.
		if (listUserInfo != null)
		{
			_list.gameObject.SetActive(true);
			_list.SetData<TxlUserListItemRender>(listUserInfo);
			if (listUserInfo.Count > 0)
			{
				_goTextNoListData.SetActive(false);
			}else
			{
				_goTextNoListData.SetActive(true);
			}
		}

	}


}
