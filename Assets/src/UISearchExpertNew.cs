/*
 * Presents divisions as an expandable list. Selecting a division row reveals one clickable row per
 * organization of that division, and clicking an organization stores its id and opens
 * UISearchResult. UISearchExpertNew fills the list from DataManager.JalvoriaDivisionList on Show
 * and clears it on Hide. Its name field instead stores Search_Name and opens UISearchNameResult.
 * Each CompanyListItem owns the organization rows it clones and destroys them when disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class CompanyListItem : UIListItemRenderer
{

    private Text _textCompany;
    private Transform _child;
    private List<Transform> _list = new List<Transform>();
    private GameObject _goImgNormal;
    private GameObject _goImgSelect;

    private void Awake()
    {
        _textCompany = transform.FindInChildren("TextCompany").GetComponent<Text>();
        _child = transform.FindInChildren("Child");
        _goImgNormal = transform.FindInChildren("ImgNormal").gameObject;
        _goImgSelect = transform.FindInChildren("ImgSelect").gameObject;
    }

    public override void SetData(object data)
    {
        base.SetData(data);
        _goImgNormal.SetActive(true);
        _goImgSelect.SetActive(false);
        JalvoriaDivisionDTO dto = data as JalvoriaDivisionDTO;
        _textCompany.text = dto.divisionName;
        List<JalvoriaOrgDefDTO> lstDepartment;
        if (DataManager.DicOrg.TryGetValue(dto.divisionId, out lstDepartment))
        {
            for (int i = 0; i < lstDepartment.Count; i++)
            {
                // Each clone is parented to the Child template's grandparent rather than placed
                // next to the template.
                Transform trans = Object.Instantiate(_child, _child.parent.parent);
                // The clone is activated before AddComponent so that DepartmentItem.Awake runs at
                // once and finds its text component. On an inactive object Awake would be
                // deferred, and SetData would write to a null field.
                trans.gameObject.SetActive(true);
                DepartmentItem item = trans.gameObject.AddComponent<DepartmentItem>();
                item.uiList = uiList;
                item.SetData(lstDepartment[i]);
                _list.Add(trans);
                // Rows start hidden; Select shows them and UnSelect hides them again.
                trans.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A click on a row that is already selected collapses it; any other click goes to the base
    /// handler.
    /// </summary>
    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (_isSelect)
        {
            UnSelect();
        }
        else
        {
            base.OnPointerClick(eventData);

        }



    }

    public override void Select()
    {
        base.Select();
        _goImgNormal.SetActive(false);
        _goImgSelect.SetActive(true);
        // Selecting a division records its id in Search_Division before any organization is
        // chosen.
        DataManager.Search_Division = (_data as JalvoriaDivisionDTO).divisionId;
        foreach (Transform trans in _list)
        {
            trans.gameObject.SetActive(true);
        }

    }

    public override void UnSelect()
    {
        base.UnSelect();
        _goImgNormal.SetActive(true);
        _goImgSelect.SetActive(false);
        foreach (Transform trans in _list)
        {
            trans.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Destroying the clones and clearing _list here stops organization rows from piling up when
    /// the row is disabled and filled again.
    /// </summary>
    private void OnDisable()
    {
        for (int i = _list.Count - 1; i >= 0; i--)
        {
            Destroy(_list[i].gameObject);
        }
        _list.Clear();
    }


}

public class DepartmentItem : UIListItemRenderer
{

    private Text _textNameDepartment;

    private void Awake()
    {
        _textNameDepartment = transform.FindInChildren("TextNameDepartment").GetComponent<Text>();
    }

    public override void SetData(object data)
    {
        base.SetData(data);
        JalvoriaOrgDefDTO dto = data as JalvoriaOrgDefDTO;
        _textNameDepartment.text = dto.orgName;
    }

    /// <summary>
    /// Skips the base handler; the click only stores this organization's id in Search_Org and opens
    /// UISearchResult.
    /// </summary>
    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        DataManager.Search_Org = (_data as JalvoriaOrgDefDTO).orgId;
        UIManager.Show("UISearchResult");
    }


}
public class UISearchExpertNew : UIBase
{
    public const string NAME = "UISearchExpertNew";

    private UIList _listCompany;
    private InputField _inputName;
    private Button _btnSearchName;
    private Button _btnClose;

    private void Awake()
    {
        _inputName = transform.FindInChildren("InputName").GetComponent<InputField>();
        _btnSearchName = transform.FindInChildren("BtnSearchName").GetComponent<Button>();
        _btnClose = transform.FindInChildren("BtnClose").GetComponent<Button>();
        _btnSearchName.onClick.AddListener(ClkBtnSearchName);
        _btnClose.onClick.AddListener(ClkBtnClose);
        _listCompany = transform.FindInChildren("ListCompany").gameObject.AddComponent<UIList>();
    }




    private void ClkBtnSearchName()
    {
        string strInput = _inputName.text;
        // An empty name shows an alert and leaves Search_Name unchanged.
        if (string.IsNullOrEmpty(strInput))
        {
            Alert.Show("查询名称不能为空", null);
            return;
        }
        DataManager.Search_Name = strInput;
        UIManager.Show("UISearchNameResult");
    }

    private void ClkBtnClose()
    {
        Hide();
    }

    /// <summary>
    /// Clearing the items on Hide means the list is rebuilt from current data on the next Show.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        _listCompany.ClearItems();
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);
        _inputName.text = "";
        // Search_Name is reset on every Show, so a name from an earlier search does not carry
        // over.
        DataManager.Search_Name = "";
        _listCompany.SetData<CompanyListItem>(DataManager.JalvoriaDivisionList);
    }
}
