/*
 * Shows user search results filtered by area and online state: the two dropdowns write
 * DataManager.Search_Area and Search_onlineFlag, and each Show clears both filters and hides the
 * list. The state options are loaded once in Awake from Search_onlineFlag_listData. The area
 * options are rebuilt on every Show from JalvoriaAreasList, unless Search_roleType is "002", in
 * which case the area dropdown is hidden. Results come in through "Refresh_UserList_Txl" events
 * only while the panel is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelSearchResultPc : MonoBehaviour
{
    private Button _btnPre;

    //暂无数据面板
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

    private void StateChange(int i)
    {
        // Index 0 leaves the flag empty; any other index stores the option index minus one as
        // text, so option 2 gives "1".
        DataManager.Search_onlineFlag = "";
        if (i != 0)
        {
            DataManager.Search_onlineFlag = (_dropdownState.value - 1).ToString();
        }
    }

    private void ClkBtnPre()
    {
        Hide();
        EventCenter.DispatchEvent("UI_PcTxl_Show_PanelListCompany");
    }

    private void AreaChange(int i)
    {
        // Index 0 is the leading placeholder added in Show, so choosing it clears the area filter.
        if (i != 0)
        {
            DataManager.Search_Area = "";
            // Matches by the caption's display name; if no area matches, the filter stays empty,
            // and if several areas share the name, the last match wins.
            foreach (AreasDTO item in DataManager.JalvoriaAreasList)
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

    //显示 隐藏界面
    public void Show()
    {
        gameObject.SetActive(true);
        if (DataManager.Search_roleType == "002")
        {
            _dropdownArea.gameObject.SetActive(false);
        }
        else
        {
            _dropdownArea.gameObject.SetActive(true);
            // Option 0 is a fixed placeholder, so option n corresponds to JalvoriaAreasList[n-1];
            // AreaChange relies on this by treating 0 as no filter.
            List<string> list = new List<string>();
            list.Add("专家特长");
            foreach (var item in DataManager.JalvoriaAreasList)
            {
                list.Add(item.areasName);
            }
            _dropdownArea.ClearOptions();
            _dropdownArea.AddOptions(list);
        }
      


        // Clears the area filter on every Show, whatever option the rebuilt dropdown displays.
        DataManager.Search_Area = "";
        // Setting value may raise StateChange; the Search_onlineFlag line after it clears the flag
        // in any case.
        _dropdownState.value = 0;
        DataManager.Search_onlineFlag = "";
        _list.gameObject.SetActive(false);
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
        // Null or non-list payloads are ignored; an empty list still shows the list object but
        // also turns on the no-data text.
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
