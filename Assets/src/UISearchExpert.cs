/*
 * Builds a search form with a division, an organization and an area dropdown. The dropdowns are
 * filled from DataManager lists and preselected from the stored Search_Division, Search_Org and
 * Search_Area ids. Show fills dropdown1, lets Dropdown1Change rebuild dropdown2 for that division,
 * then fills dropdown3 and redraws the linked-order panel. ClkBtnSearch matches each caption back
 * to an id by name, stores the ids in DataManager, opens UIMainUser and dispatches
 * DicSearch_Change. The linked-order panel mirrors DataManager.OrderDto and is redrawn by Show, by
 * its own button and by Refresh_JiaGuaDingDan while enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISearchExpert : UIBase
{
    public const string NAME = "UISearchExpert";

    private Button _btnSearch;
    private Button _btnClose;

    private Transform _transPanelJiaGuaDingDan;
    private Transform _transPanelJiaGuaInfo;
    private Transform _transBtnJiaGuaDingDan;
    private float _transPanelJiaGuaDingDanHeightMin;
    private float _transPanelJiaGuaDingDanHeightMax;
    private Button _btnJiaGuaDingDan;
    private Text _textBtnJiaGuaDingDan;
    private Text _textJiaGuaId;
    private Text _textJiaGuaType;
    private InputField _inputName;
    private Dropdown _dropdown1;
    private Dropdown _dropdown2;
    private Dropdown _dropdown3;
    private GameObject _panelDropdown2;

    private void Awake()
    {
        _btnClose = TransformEx.FindInChildren(transform, "BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _btnSearch = TransformEx.FindInChildren(transform, "BtnSearch").GetComponent<Button>();
        _btnSearch.onClick.AddListener(ClkBtnSearch);

        _transBtnJiaGuaDingDan = transform.FindInChildren("BtnJiaGuaDingDan");
        _btnJiaGuaDingDan = _transBtnJiaGuaDingDan.GetComponent<Button>();
        _btnJiaGuaDingDan.onClick.AddListener(ClkBtnJiaGuaDingDan);
        _textBtnJiaGuaDingDan = _btnJiaGuaDingDan.GetComponentInChildren<Text>();


        _transPanelJiaGuaDingDan = transform.FindInChildren("PanelJiaGuaDingDan");
        _transPanelJiaGuaInfo = _transPanelJiaGuaDingDan.FindInChildren("PanelJiaGuaInfo");
        _textJiaGuaId = _transPanelJiaGuaInfo.FindInChildren("TextJiaGuaId").GetComponent<Text>();
        _textJiaGuaType = _transPanelJiaGuaInfo.FindInChildren("TextJiaGuaType").GetComponent<Text>();

        RectTransform btnJiaGuaDingDanRect = _transBtnJiaGuaDingDan as RectTransform;
        RectTransform transPanelJiaGuaInfoRect = _transPanelJiaGuaInfo as RectTransform;
        _transPanelJiaGuaDingDanHeightMin = btnJiaGuaDingDanRect.rect.height + 20f;
        _transPanelJiaGuaDingDanHeightMax = _transPanelJiaGuaDingDanHeightMin + transPanelJiaGuaInfoRect.rect.height + 20f;


        _panelDropdown2 = transform.FindInChildren("PanelDropdown2").gameObject;

        _inputName = transform.FindInChildren("InputName").GetComponent<InputField>();
        _dropdown1 = transform.FindInChildren("Dropdown1").GetComponent<Dropdown>();
        _dropdown2 = transform.FindInChildren("Dropdown2").GetComponent<Dropdown>();
        _dropdown3 = transform.FindInChildren("Dropdown3").GetComponent<Dropdown>();
        // Only dropdown1 gets a listener: dropdown2 depends on it, while dropdown3 stands alone.
        _dropdown1.onValueChanged.AddListener(Dropdown1Change);
    }

    /// <summary>
    /// Rebuilds dropdown2 and reselects the stored org. The "all" check uses i, but the division is
    /// read from _dropdown1.value, so callers must set the dropdown value first, as Show does.
    /// Example: if the stored org's name is third in the division's org list, optionlist2 holds
    /// "all" plus the orgs, IndexOf returns 3 and dropdown2 shows that org.
    /// </summary>
    private void Dropdown1Change(int i)
    {
        string strAll = "全部";
        List<string> optionlist2 = new List<string>();
        optionlist2.Add(strAll);
        _dropdown2.ClearOptions();
        // 0位置是全部
        if (i == 0)
        {
            _dropdown2.AddOptions(optionlist2);
        }
        else
        {
            // Dropdown option 0 is the "all" entry, so division list entry k sits at dropdown
            // index k+1; this relies on the dropdown having been filled from JalvoriaDivisionList
            // in the same order.
            string strDivisionId = DataManager.JalvoriaDivisionList[_dropdown1.value - 1].divisionId;
            // A division with no entry in DicOrg leaves only the "all" option, as Show and
            // ClkBtnSearch also use TryGetValue.
            List<JalvoriaOrgDefDTO> lstOrg;
            if (DataManager.DicOrg.TryGetValue(strDivisionId, out lstOrg))
            {
                foreach (JalvoriaOrgDefDTO item in lstOrg)
                {
                    optionlist2.Add(item.orgName);
                }
            }
            _dropdown2.AddOptions(optionlist2);
            // The stored org id is turned into a display name through GetDescOfOrg because the
            // options hold names; a name not among them selects "all".
            if (!string.IsNullOrEmpty(DataManager.Search_Org))
            {
                string strOrgName = DataManager.GetDescOfOrg(strDivisionId, DataManager.Search_Org);
                int index = optionlist2.IndexOf(strOrgName);
                if (index < 0)
                {
                    index = 0;
                }
                _dropdown2.value = index;
            }
        }
    }

    /// <summary>
    /// Each call clears the name field and rebuilds all three dropdowns, so the options follow the
    /// current DataManager lists and stored search.
    /// </summary>
    public override void Show(object obj = null)
    {
        base.Show(obj);
        _inputName.text = "";
        string strAll = "全部";

        List<string> optionlist1 = new List<string>();
        optionlist1.Add(strAll);
        foreach (JalvoriaDivisionDTO item in DataManager.JalvoriaDivisionList)
        {
            optionlist1.Add(item.divisionName);
        }

        _dropdown1.ClearOptions();
        _dropdown1.AddOptions(optionlist1);
        // Dropdown1Change is called explicitly after setting the value because Unity's Dropdown
        // raises onValueChanged only when the value changes; without it dropdown2 would not be
        // rebuilt when the index stays the same.
        if (string.IsNullOrEmpty(DataManager.Search_Division))
        {
            _dropdown1.value = 0;
            Dropdown1Change(0);
        }
        else
        {
            JalvoriaDivisionDTO dto;
            // A stored division id missing from DicCfgDivision leaves dto null and falls back to
            // the "all" entry, as does a division name not found among the options.
            DataManager.DicCfgDivision.TryGetValue(DataManager.Search_Division, out dto);
            if (dto != null)
            {
                int index = optionlist1.IndexOf(dto.divisionName);
                if (index < 0)
                {
                    index = 0;
                }
                _dropdown1.value = index;
                Dropdown1Change(index);
            }
            else
            {
                _dropdown1.value = 0;
                Dropdown1Change(0);
            }
        }

        List<string> optionlist3 = new List<string>();
        optionlist3.Add(strAll);
        foreach (AreasDTO item in DataManager.JalvoriaAreasList)
        {
            optionlist3.Add(item.areasName);
        }

        _dropdown3.ClearOptions();
        _dropdown3.AddOptions(optionlist3);
        if (string.IsNullOrEmpty(DataManager.Search_Area))
        {
            _dropdown3.value = 0;
        }
        else
        {
            // The stored area id is converted to its display name because the options hold names;
            // an unmatched name selects "all".
            string strDesc = DataManager.GetDescOfArea(DataManager.Search_Area);
            int index = optionlist3.IndexOf(strDesc);
            if (index < 0)
            {
                index = 0;
            }
            _dropdown3.value = index;
        }
        RefreshTransPanelJiaGuaDingDan();
    }

    /// <summary>
    /// With OrderDto null it shows dash placeholders and the button offers to link an order;
    /// otherwise it shows the order's srvNo and processTypeDesc, and the button offers to unlink.
    /// The unused obj parameter lets it serve directly as the Refresh_JiaGuaDingDan handler.
    /// </summary>
    private void RefreshTransPanelJiaGuaDingDan(object obj = null)
    {
        if (DataManager.OrderDto == null)
        {
            _textJiaGuaId.text = "订单编号：-";
            _textJiaGuaType.text = "订单类型：-";
            _textBtnJiaGuaDingDan.text = "关联维修订单";
            return;
        }
        _textJiaGuaId.text = "订单编号：" + DataManager.OrderDto.srvNo;
        _textJiaGuaType.text = "订单类型：" + DataManager.OrderDto.processTypeDesc;
        _textBtnJiaGuaDingDan.text = "取消关联订单";

    }

    /// <summary>
    /// Acts as a toggle: with an order linked it clears the order and redraws at once; otherwise it
    /// only opens UIJiaGuaDingDan and leaves this panel as it is.
    /// </summary>
    private void ClkBtnJiaGuaDingDan()
    {
        if (DataManager.OrderDto != null)
        {
            DataManager.ClearOrderDTO();
            RefreshTransPanelJiaGuaDingDan();
            return;
        }

        UIManager.Show("UIJiaGuaDingDan");
    }

    private void ClkBtnClose()
    {
        Hide();
    }

    /// <summary>
    /// Captions, not indices, are matched against names. Divisions and orgs stop at the first
    /// match, but the area loop has no break, so the last area with that name wins. A caption
    /// matching no item leaves the id empty.
    /// </summary>
    private void ClkBtnSearch()
    {
        Hide();
        DataManager.Search_Name = _inputName.text;
        DataManager.Search_Division = "";
        foreach (var item in DataManager.JalvoriaDivisionList)
        {
            if (item.divisionName == _dropdown1.captionText.text)
            {
                DataManager.Search_Division = item.divisionId;
                break;
            }
        }
        DataManager.Search_Org = "";
        List<JalvoriaOrgDefDTO> lstOrg;
        // Orgs are searched only under the division just resolved, so an org name never matches
        // across divisions; an empty division id finds no list and leaves Search_Org empty.
        if (DataManager.DicOrg.TryGetValue(DataManager.Search_Division, out lstOrg))
        {
            foreach (JalvoriaOrgDefDTO item in lstOrg)
            {
                if (item.orgName == _dropdown2.captionText.text)
                {
                    DataManager.Search_Org = item.orgId;
                    break;
                }
            }
        }
        DataManager.Search_Area = "";
        foreach (var item in DataManager.JalvoriaAreasList)
        {
            if (item.areasName == _dropdown3.captionText.text)
            {
                DataManager.Search_Area = item.areasId;
            }
        }
        // All search fields are stored before DicSearch_Change is dispatched, so handlers read the
        // new search.
        UIManager.Show("UIMainUser");
        EventCenter.DispatchEvent("DicSearch_Change");
    }

    private void OnEnable()
    {
        // The handler is attached only while enabled and is removed in OnDisable, so it is never
        // registered twice; Show also redraws the panel directly.
        EventCenter.AddEventListener("Refresh_JiaGuaDingDan", RefreshTransPanelJiaGuaDingDan);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("Refresh_JiaGuaDingDan", RefreshTransPanelJiaGuaDingDan);
    }

}
