/*
 * Runs an expert search panel. Three dropdowns (area, division, and department within the
 * division) and a name field fill a RetrieveExpertList's filter fields, then the result list and a
 * return button are shown. Dropdown options come from DataManager lists on the first enable. Each
 * dropdown starts with a "全部" entry at index 0, so option i maps to list item i-1. The division
 * dropdown preselects the user's company, and its change listener refills the department dropdown,
 * preselecting the user's department.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIRetrieveExpertPc : MonoBehaviour
{
    #region Widget
    private Transform mRoot;

    private Transform mExpertListUI;

    private Dropdown mAreasDropdown;
    private Dropdown mDivisionDropdown;
    private Dropdown mOrgDefDropdown;
    private InputField mExpertNameIpf;

    private Button mCloseBtn;
    private Button mRetrievalBtn;
    private Button mReturnRetBtn;
    #endregion
    #region Variable
    private List<AreasDTO> mAreasList = new List<AreasDTO>();
    private List<JalvoriaDivisionDTO> mDivisionList = new List<JalvoriaDivisionDTO>();
    /// <summary>
    /// Department lists cached by divisionId from DataManager.DicOrg. InitOrgDefUI reads only this
    /// cache.
    /// </summary>
    private Dictionary<string, List<JalvoriaOrgDefDTO>> mOrgDefDic = new Dictionary<string, List<JalvoriaOrgDefDTO>>();
    /// <summary>
    /// Compared with division and department names to choose the preselected options.
    /// </summary>
    private string mUserCompany { get { return DataManager.userInfo.F_UserCompany; } }
    private string mUserDepartment { get { return DataManager.userInfo.F_UserDepartment; } }
    #endregion
    private RetrieveExpertList mExpertListScr;

    void Awake()
    {
        InitData();
    }

    private void InitData()
    {
        mRoot = transform.Find("Root");
        mExpertListUI = mRoot.Find("MainUIRoot/Mask");

        Transform Condition = mRoot.Find("MainUIRoot/RetrieveExpert/Condition");

        mAreasDropdown = Condition.Find("Areas/Dropdown").GetComponent<Dropdown>();
        mDivisionDropdown = Condition.Find("Org1/Dropdown").GetComponent<Dropdown>();
        mOrgDefDropdown = Condition.Find("Org2/Dropdown").GetComponent<Dropdown>();
        mExpertNameIpf = Condition.Find("Name/InputName").GetComponent<InputField>();

        mCloseBtn = mRoot.Find("UpUIRoot/Close").GetComponent<Button>();
        mRetrievalBtn = mRoot.Find("MainUIRoot/BtnRoot/Retrieval").GetComponent<Button>();
        mReturnRetBtn = mRoot.Find("UpUIRoot/Return").GetComponent<Button>();

        mCloseBtn.onClick.AddListener(CloseUI);
        mRetrievalBtn.onClick.AddListener(RetrievalExpert);
        mReturnRetBtn.onClick.AddListener(ReturnRetrievalUI);

        mExpertListScr = mRoot.GetComponentInChildren<RetrieveExpertList>(true);
        // Hiding the result list closes the whole panel.
        mExpertListScr.HideEvent = CloseUI;
    }

    private void OnEnable()
    {
        // Loads only while the lists are empty, so later enables keep the earlier options and
        // selection. Divisions load first.
        if (mDivisionList.Count < 1)
            GetDivisionOrgData();

        if (mAreasList.Count < 1)
            GetAreasData();
    }
    #region UI function
    private void CloseUI()
    {
        gameObject.SetActive(false);
    }

    private void RetrievalExpert()
    {
        // Choosing "全部" for the division clears both the company filter and the department filter.
        if (mDivisionDropdown.options[mDivisionDropdown.value].text == "全部")
        {
            mExpertListScr.mCompanyName = "";
            mExpertListScr.mDepartmentName = "";
        }
        else
        {
            // Option i maps to item i-1, e.g. option 2 is the second division.
            mExpertListScr.mCompanyName = DataManager.JalvoriaDivisionList[mDivisionDropdown.value - 1].divisionId;

            if (mOrgDefDropdown.options[mOrgDefDropdown.value].text == "全部")
                mExpertListScr.mDepartmentName = "";
            else
            {
                List<JalvoriaOrgDefDTO> OrgDefList;
                // Departments are looked up by the division id just stored in mCompanyName.
                DataManager.DicOrg.TryGetValue(mExpertListScr.mCompanyName, out OrgDefList);
                mExpertListScr.mDepartmentName = OrgDefList[mOrgDefDropdown.value - 1].orgId;
            }
        }

        // Area option 0 is "全部" and clears the area filter; any other option maps to
        // mAreasList[value - 1].
        if (mAreasDropdown.value == 0)
            mExpertListScr.expertAreaIds = "";
        else
            mExpertListScr.expertAreaIds = mAreasList[mAreasDropdown.value - 1].areasId;

        mExpertListScr.mExpertName = mExpertNameIpf.text;

        mExpertListUI.gameObject.SetActive(true);
        // The return button shows only while the result list does; ReturnRetrievalUI hides both.
        mReturnRetBtn.gameObject.SetActive(true);
    }

    private void ReturnRetrievalUI()
    {
        mExpertListUI.gameObject.SetActive(false);
        mReturnRetBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// 获取地区数据
    /// </summary>
    private void GetAreasData()
    {
        // Takes the area list from DataManager instead of making a request.
        mAreasList = DataManager.JalvoriaAreasList;
        InitAreasUI();
    }

    private void InitAreasUI()
    {
        Dropdown dropDown = mAreasDropdown;
        // Options are rebuilt from scratch with "全部" first, so option i+1 is mAreasList[i].
        dropDown.options.Clear();
        dropDown.options.Add(new Dropdown.OptionData("全部"));

        foreach (var item in mAreasList)
        {
            dropDown.options.Add(new Dropdown.OptionData(item.areasName));
        }
        dropDown.RefreshShownValue();
    }

    /// <summary>
    /// 获取组织和科室数据
    /// </summary>
    private void GetDivisionOrgData()
    {
        mDivisionList = DataManager.JalvoriaDivisionList;

        // InitDivisionOrgUI returns the list index of the user's division, or 0 when it isn't
        // found.
        int selectDvi = InitDivisionOrgUI();
        GetOrgDefData(selectDvi);
    }

    private void GetOrgDefData(int divisionIndex)
    {
        // Caches departments for every division, then fills the department dropdown for the
        // preselected division.
        foreach (var item in mDivisionList)
        {
            List<JalvoriaOrgDefDTO> dto;
            if (DataManager.DicOrg.TryGetValue(item.divisionId, out dto))
            {
                // When division ids repeat, the first cached list is kept.
                if (!mOrgDefDic.ContainsKey(item.divisionId))
                    mOrgDefDic.Add(item.divisionId, dto);
                // divisionIndex is a list index; InitDivisionOrgUI returns 0 when the user's
                // division is not found.
                if (item.divisionId == mDivisionList[divisionIndex].divisionId)
                    InitOrgDefUI(item.divisionId);
            }
        }
        // When no division is preselected, the department dropdown is reset to "全部" only.
        if (mDivisionDropdown.value == 0)
        {
            Dropdown dropDown = mOrgDefDropdown;
            dropDown.options.Clear();
            dropDown.options.Add(new Dropdown.OptionData("全部"));
            dropDown.RefreshShownValue();
        }
    }

    private int InitDivisionOrgUI()
    {
        Dropdown dropDown = mDivisionDropdown;
        dropDown.options.Clear();
        dropDown.options.Add(new Dropdown.OptionData("全部"));

        // dviCount is the dropdown index of the current item, one more than its list index because
        // of "全部". A match at list index 2 gives selectDvi 3, and a later match replaces an
        // earlier one.
        int dviCount = 0;
        int selectDvi = 0;

        foreach (var item in mDivisionList)
        {
            dviCount++;
            dropDown.options.Add(new Dropdown.OptionData(item.divisionName));

            if (item.divisionName == mUserCompany)
                selectDvi = dviCount;
        }
        // Index 0 reduces the department dropdown to "全部". Other indices load that division's
        // cached departments, and the count check skips indices past the end of the list.
        dropDown.onValueChanged.AddListener((index) =>
        {
            if (index == 0)
            {
                InitOrgDefUI("");
                return;
            }
            if (mDivisionList.Count > index - 1)
                InitOrgDefUI(mDivisionList[index - 1].divisionId);
        });
        // Setting value calls the listener above when the value changes. On the first load
        // mOrgDefDic is still empty at this point, which is why GetOrgDefData fills the department
        // dropdown again afterwards.
        dropDown.value = selectDvi;
        dropDown.RefreshShownValue();

        // Turns the dropdown index into a list index and treats "not found" (0) as index 0, e.g. 3
        // gives 2 and 0 gives 0.
        if (selectDvi <= 0)
            selectDvi = 1;
        return selectDvi - 1;
    }

    private void InitOrgDefUI(string divisionId)
    {
        Dropdown dropDown = mOrgDefDropdown;
        dropDown.options.Clear();
        dropDown.options.Add(new Dropdown.OptionData("全部"));
        // Starts at "全部". A match with the user's department then moves to that option, e.g. the
        // second department gives value 2.
        dropDown.value = 0;

        // An unknown id, including "" from the "全部" division, leaves only "全部".
        if (mOrgDefDic.ContainsKey(divisionId))
        {
            int OrgCount = 0;
            foreach (var item in mOrgDefDic[divisionId])
            {
                dropDown.options.Add(new Dropdown.OptionData(item.orgName));
                if (item.orgName == mUserDepartment)
                    dropDown.value = OrgCount + 1;
                OrgCount++;
            }
        }

        dropDown.RefreshShownValue();
    }
    #endregion
}
