/*
 * Edits the support search condition kept in DataManager.SupportSearchCondition. The form has a
 * support type dropdown, a dependent sub-type dropdown, and machine type and hours fields. Show
 * fills the type dropdown from Config.dicSupportType, turns the saved ids into names to reselect
 * them, refills the sub-types and restores the text fields. Saving turns the selected names back
 * into ids through Config, stores everything and dispatches Refres_SearchCondition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class SupportTypeClass
{
    public string type1;
    public List<string> type2;
}

public class UISupportSearchInfo : UIBase
{
    public const string NAME = "UISupportSearchInfo";

    private Button _btnSave;
    private Button _btnClose;
    private Dropdown _supportType;
    private Dropdown _supportTypeSon;
    private InputField _mechineType;
    private InputField _hoursNum;

    private List<string> _supportTypeList;
    private List<string> _supportTypeSonList;


    private void Awake()
    {
        _btnClose = TransformEx.FindInChildren(transform, "BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _btnSave = TransformEx.FindInChildren(transform, "BtnSave").GetComponent<Button>();
        _btnSave.onClick.AddListener(ClkBtnSave);
        _supportType = TransformEx.FindInChildren(transform, "Dropdown0").GetComponent<Dropdown>();
        _supportTypeSon = TransformEx.FindInChildren(transform, "Dropdown1").GetComponent<Dropdown>();

        _mechineType = TransformEx.FindInChildren(transform, "InputName1").GetComponent<InputField>();
        _hoursNum = TransformEx.FindInChildren(transform, "InputName2").GetComponent<InputField>();

        _supportType.onValueChanged.AddListener(OnSelectSupportType);
    }

    /// <summary>
    /// The index argument is ignored; sub-types come from the fault-type dictionary keyed by the
    /// caption now shown, so the type dropdown must already show the right entry.
    /// </summary>
    void OnSelectSupportType(int i)
    {
        List<string> _list = Config.GetFaultTypeDic(_supportType.captionText.text).Values.ToList();
        _supportTypeSon.ClearOptions();
        _supportTypeSon.AddOptions(_list);
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);

        _mechineType.text = "";
        _hoursNum.text = "";

        List<string> _list1 = Config.dicSupportType.Values.ToList();
        _supportType.ClearOptions();
        _supportType.AddOptions(_list1);

        if (!String.IsNullOrEmpty(DataManager.SupportSearchCondition.supportType))
        {
            // The saved type id is turned into its display name, because the options hold names.
            _supportType.value = _list1.IndexOf(Config.GetSupportTypeById(DataManager.SupportSearchCondition.supportType));
        }

        // Called directly because assigning Dropdown.value raises onValueChanged only on a change;
        // this way the sub-types are rebuilt even when the type index stays the same.
        OnSelectSupportType(0);

        if (!String.IsNullOrEmpty(DataManager.SupportSearchCondition.supportType) && !String.IsNullOrEmpty(DataManager.SupportSearchCondition.supportTypeSon))
        {
            // The sub-type is restored only when both ids are saved, and it is matched in the list
            // just built for the type now shown.
            List<string> _list2 = Config.GetFaultTypeDic(_supportType.captionText.text).Values.ToList();
            _supportTypeSon.value = _list2.IndexOf(Config.GetFaultTypeById(DataManager.SupportSearchCondition.supportType, DataManager.SupportSearchCondition.supportTypeSon));
        }

        _mechineType.text = DataManager.SupportSearchCondition.machineType;
        _hoursNum.text = DataManager.SupportSearchCondition.hoursNum;
    }

    private void ClkBtnClose()
    {
        Hide();
    }

    private void ClkBtnSave()
    {
        Hide();

        DataManager.SupportSearchCondition.machineType = _mechineType.text;

        // The sub-type id is looked up under the type id resolved here, so the type has to be
        // resolved first.
        string _supportTypeId = Config.GetSupportTypeId(_supportType.captionText.text);
        DataManager.SupportSearchCondition.supportType = _supportTypeId;
        DataManager.SupportSearchCondition.supportTypeSon = Config.GetFaultTypeId(_supportTypeId, _supportTypeSon.captionText.text);

        DataManager.SupportSearchCondition.hoursNum = _hoursNum.text;

        // UIXunzhenSearchInfo listens for this exact event name and refills its fields from the
        // condition, so dispatcher and listener must spell it the same way.
        EventCenter.DispatchEvent("Refres_SearchCondition");
        print("保存支持搜索条件:" + DataManager.SupportSearchCondition.machineType + " " + DataManager.SupportSearchCondition.supportType + " " + DataManager.SupportSearchCondition.supportTypeSon + " " + DataManager.SupportSearchCondition.hoursNum);
    }


}
