/*
 * Lists the users found by a name search. Show copies DataManager.Search_Name into the input, sets
 * Search_queryFlag to "1" and hides the list. A "Refresh_UserList_Txl" event then delivers a
 * List<UserInfo>, which is bound to TxlUserListItemRender rows. The listener is registered only
 * while the window is enabled. Hiding clears the name and resets the flag to "0".
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 新建窗口模板 3
public class UITxlSearchNameResult : UIBase {

	//窗口名称
	public const string NAME = "UITxlSearchNameResult"; 

	private Button _btnPre;
	private Button _btnSearchName;
	private InputField _inputName;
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
		string inputText = _inputName.text;
		if (string.IsNullOrEmpty(inputText))
		{
			Alert.Show("查询名称不能为空");
			return;
		}
		// Only updates shared search state; nothing else is triggered here.
		DataManager.Search_Name = inputText;
	}
	private void ClkBtnPre()
	{
		Hide();
	}

	public override void Hide()
	{
		base.Hide();
		DataManager.Search_Name = "";
		DataManager.Search_queryFlag = "0";
	}

	public override void Show(object obj = null)
	{
		base.Show(obj);

		_list.gameObject.SetActive(false);
		_inputName.text = DataManager.Search_Name;
		DataManager.Search_queryFlag = "1";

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
		// A payload that is not a user list is ignored and leaves the view unchanged. An empty
		// list shows the no-data text instead.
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
