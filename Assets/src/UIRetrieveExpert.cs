/*
 * Expert search panel. It fills three dropdowns — area, division and department — from DataManager
 * lists. Each dropdown has "全部" at index 0, and the user's own company and department are
 * preselected. An option at index i ≥ 1 maps to list entry i−1. The Retrieval button turns the
 * selections into ids and writes them into RetrieveExpertList's filter fields, then shows the list
 * area and the Return button. Return hides that area again. Close and the list's HideEvent both
 * deactivate the whole panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

//远程查询专家
public class UIRetrieveExpert : UIBase
{
    public const string NAME = "UIRetrieveExpert";

    private Transform mRoot;
    private Transform mExpertListUI;
    private Dropdown mAreasDropdown;
    private Dropdown mDivisionDropdown;
    private Dropdown mOrgDefDropdown;
    private InputField mExpertNameIpf;
    private Button mCloseBtn;
    private Button mRetrievalBtn;
    private Button mReturnRetBtn;

    private RetrieveExpertList mExpertListScr;

    /// <summary>
    /// Read live from DataManager and used to preselect the user's own division and department.
    /// </summary>
    private string mUserCompany => DataManager.userInfo.F_UserCompany;
    private string mUserDepartment => DataManager.userInfo.F_UserDepartment;



    private void Awake()
    {
        InitData();

    }


    private void InitData()
    {
        mRoot = transform.Find("Root");
        mExpertListUI = mRoot.Find("MainUIRoot/Mask");
        Transform mContiditons = mRoot.Find("MainUIRoot/RetrieveExpert/Condition");
        mAreasDropdown = mContiditons.Find("Areas/Dropdown").GetComponent<Dropdown>();
        mDivisionDropdown = mContiditons.Find("Org1/Dropdown").GetComponent<Dropdown>();
        mOrgDefDropdown = mContiditons.Find("Org2/Dropdown").GetComponent<Dropdown>();
        mExpertNameIpf = mContiditons.Find("Name/InputName").GetComponent<InputField>();
        mCloseBtn = mRoot.Find("UpUIRoot/Close").GetComponent<Button>();
        mRetrievalBtn = mRoot.Find("MainUIRoot/BtnRoot/Retrieval").GetComponent<Button>();
        mReturnRetBtn = mRoot.Find("UpUIRoot/Return").GetComponent<Button>();

        mCloseBtn.onClick.AddListener(CloseUI);
        mRetrievalBtn.onClick.AddListener(RetrievalExpert);
        mReturnRetBtn.onClick.AddListener(ReturnRetrievalUI);

        // The true argument also finds the list when its object starts inactive.
        mExpertListScr = mRoot.GetComponentInChildren<RetrieveExpertList>(true);
        mExpertListScr.HideEvent = CloseUI;

        // Horizontal layout: the scaler weighs width and height equally. The top bar is made 130
        // high, and the main area's top edge moves down 130 to sit under it.
        if (RoomUserManager.viewType == ViewType.Horizontal)
        {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 0.5f;
            mRoot.Find("UpUIRoot").GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 130);
            var rect = mRoot.Find("MainUIRoot").GetComponent<RectTransform>();
            rect.offsetMax = new Vector2(rect.offsetMax.x, -130);

        }
    }
    private void OnEnable()
    {
        // Fetched only while the local lists are empty; if the DataManager lists are empty, this
        // repeats on every enable.
        if (mDivisionList.Count < 1)
        {
            GetDivisionOrgData();
        }
        if (mAreasList.Count < 1)
        {
            GetAreasData();
        }
    }


    private void CloseUI()
    {
        gameObject.SetActive(false);
    }


    private void RetrievalExpert()
    {
        // "All" is detected by the option text, and both company and department filters are then
        // cleared.
        if (mDivisionDropdown.options[mDivisionDropdown.value].text == "全部")
        {
            mExpertListScr.mCompanyName = "";
            mExpertListScr.mDepartmentName = "";
        }
        else
        {
            // Subtracts 1 for the leading "全部" option, e.g. option 2 gives the second division's
            // id.
            mExpertListScr.mCompanyName = DataManager.JalvoriaDivisionList[mDivisionDropdown.value - 1].divisionId;
            if (mOrgDefDropdown.options[mOrgDefDropdown.value].text == "全部")
            {
                mExpertListScr.mDepartmentName = "";
            }
            else
            {
                // The department id comes from DataManager.DicOrg for the chosen division, again
                // shifted by 1 for "全部".
                DataManager.DicOrg.TryGetValue(mExpertListScr.mCompanyName, out var list);
                mExpertListScr.mDepartmentName = list[mOrgDefDropdown.value - 1].orgId;
            }
        }
        if (mAreasDropdown.value == 0)
        {
            mExpertListScr.expertAreaIds = "";
        }
        else
        {
            // Area option 0 clears the filter; any other option maps to the area at value−1.
            mExpertListScr.expertAreaIds = mAreasList[mAreasDropdown.value - 1].areasId;
        }
        mExpertListScr.mExpertName = mExpertNameIpf.text;
        mExpertListUI.gameObject.SetActive(true);
        mReturnRetBtn.gameObject.SetActive(true);
    }

    private void ReturnRetrievalUI()
    {
        mExpertListUI.gameObject.SetActive(false);
        mReturnRetBtn.gameObject.SetActive(false);
    }


    private List<AreasDTO> mAreasList = new List<AreasDTO>();

    private void GetAreasData()
    {
        // Shares DataManager's list object rather than copying it.
        mAreasList = DataManager.JalvoriaAreasList;
        InitAreasUI();
    }

    private void InitAreasUI()
    {
        Dropdown dropdown = mAreasDropdown;
        dropdown.options.Clear();
        dropdown.options.Add(new Dropdown.OptionData("全部"));
        foreach (var area in mAreasList)
        {
            dropdown.options.Add(new Dropdown.OptionData(area.areasName));
        }
        dropdown.RefreshShownValue();
    }

    private List<JalvoriaDivisionDTO> mDivisionList = new List<JalvoriaDivisionDTO>();
    private Dictionary<string, List<JalvoriaOrgDefDTO>> mOrgDefDic = new Dictionary<string, List<JalvoriaOrgDefDTO>>();

    private void GetDivisionOrgData()
    {
        mDivisionList = DataManager.JalvoriaDivisionList;
        // Gets a zero-based position in mDivisionList of the division whose departments should be
        // shown first.
        int divisionIndex = InitDivisionOrgUI();
        GetOrgDefData(divisionIndex);
    }

    private void GetOrgDefData(int divisionIndex)
    {
        // Caches each division's department list once and builds the department dropdown only for
        // the preselected division.
        foreach (var data in mDivisionList)
        {
            if (DataManager.DicOrg.TryGetValue(data.divisionId, out var list))
            {
                if (!mOrgDefDic.ContainsKey(data.divisionId))
                {
                    mOrgDefDic.Add(data.divisionId, list);
                }
                if (data.divisionId == mDivisionList[divisionIndex].divisionId)
                {
                    InitOrgDefUI(data.divisionId);
                }
            }
        }

        // When the division dropdown shows "全部", the department dropdown is reset to that single
        // entry as well.
        if (mDivisionDropdown.value == 0)
        {
            var dropdown = mOrgDefDropdown;
            dropdown.options.Clear();
            dropdown.options.Add(new Dropdown.OptionData("全部"));
            dropdown.RefreshShownValue();
        }

    }

    private int InitDivisionOrgUI()
    {
        Dropdown dropdown = mDivisionDropdown;
        dropdown.options.Clear();
        dropdown.options.Add(new Dropdown.OptionData("全部"));
        // Tracks each division's option position, e.g. divisions [A, B] with the user's company B
        // give dvindex 2.
        int index = 0;

        int dvindex = 0;
        foreach (var data in mDivisionList)
        {
            index++;
            dropdown.options.Add(new Dropdown.OptionData(data.divisionName));
            if (data.divisionName == mUserCompany)
            {
                dvindex = index;
            }
        }

        // Added before the value is set. A changed Dropdown.value fires this listener, but on
        // first load mOrgDefDic is still empty, so GetOrgDefData rebuilds the departments
        // afterwards.
        dropdown.onValueChanged.AddListener((index) =>
        {
            if (index == 0)
            {
                InitOrgDefUI("");
            }
            else if (mDivisionList.Count > (index - 1))
            {
                InitOrgDefUI(mDivisionList[index - 1].divisionId);
            }
        });
        dropdown.value = dvindex;
        dropdown.RefreshShownValue();
        // With no matching company this returns 0, the first division. The check in GetOrgDefData
        // then resets departments to just "全部" because the division shows "全部".
        if (dvindex <= 0)
        {
            dvindex = 1;
        }
        return dvindex - 1;
    }

    private void InitOrgDefUI(string divisionId)
    {
        Dropdown dropdown = mOrgDefDropdown;
        dropdown.options.Clear();
        dropdown.options.Add(new Dropdown.OptionData("全部"));
        // Reset before the options are refilled, so an old selection cannot point past the new
        // list.
        dropdown.value = 0;
        if (mOrgDefDic.ContainsKey(divisionId))
        {
            int index = 1;
            foreach (var def in mOrgDefDic[divisionId])
            {
                dropdown.options.Add(new Dropdown.OptionData(def.orgName));
                // Preselects the user's own department; if several names match, the last one wins.
                if (def.orgName == mUserDepartment)
                {
                    dropdown.value = index;
                }
                index++;
            }
        }
        dropdown.RefreshShownValue();
    }


}
