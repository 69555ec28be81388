/*
 * Lets a user pick an expert to invite during a call. UISearchExperInRoom lists divisions with
 * CompanyListItemInRoom, and each item expands into DepartmentItemInRoom rows built from
 * DataManager.DicOrg. The choices are kept in DataManager.Search_Division, Search_Org and
 * Search_Name, and both a department click and a name search raise RoomInvitation_Start. The panel
 * answers that event by copying the three values into RetrieveExpertList and showing the expert
 * list with a back button. It hears the event only while enabled, since it subscribes in OnEnable
 * and unsubscribes in OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CompanyListItemInRoom : UIListItemRenderer
{
    private Text _textCompany;
    private Transform _child;
    GameObject _goImgNormal;
    GameObject _goImgSelect;

    private List<Transform> _list = new List<Transform>();

    void Awake()
    {
        _textCompany = TransformEx.FindInChildren(transform, "TextCompany").GetComponent<Text>();
        _child = TransformEx.FindInChildren(transform, "Child");
        _goImgNormal = TransformEx.FindInChildren(transform, "ImgNormal").gameObject;
        _goImgSelect = TransformEx.FindInChildren(transform, "ImgSelect").gameObject;
    }

    public override void SetData(object data)
    {
        base.SetData(data);
        _goImgNormal.SetActive(true);
        _goImgSelect.SetActive(false);
        JalvoriaDivisionDTO divisionDTO = data as JalvoriaDivisionDTO;
        _textCompany.text = divisionDTO.divisionName;
        List<JalvoriaOrgDefDTO> listDepartment;
        // Divisions with no entry in DicOrg get no department rows.
        if (DataManager.DicOrg.TryGetValue(divisionDTO.divisionId, out listDepartment))
        {
            for (int i = 0; i < listDepartment.Count; i++)
            {
                // Each department row is cloned from the Child template and placed under the
                // template's grandparent rather than its parent. The clone is activated before
                // AddComponent so that its Awake runs at once and finds its text before SetData.
                // It is then hidden until Select.
                Transform trans = Instantiate(_child, _child.parent.parent);
                trans.gameObject.SetActive(true);
                DepartmentItemInRoom item = trans.gameObject.AddComponent<DepartmentItemInRoom>();
                item.uiList = this.uiList;
                item.SetData(listDepartment[i]);
                _list.Add(trans);
                trans.gameObject.SetActive(false);
            }
        }
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Clicking an already selected company collapses it; any other click goes to the base
        // handling.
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
        // Records the chosen division for the later expert search.
        DataManager.Search_Division = (_data as JalvoriaDivisionDTO).divisionId;
        for (int i = 0; i < _list.Count; i++)
        {
            _list[i].gameObject.SetActive(true);
        }
    }

    public override void UnSelect()
    {
        base.UnSelect();
        _goImgNormal.SetActive(true);
        _goImgSelect.SetActive(false);
        for (int i = 0; i < _list.Count; i++)
        {
            _list[i].gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        // Clones are destroyed and the list emptied when this item is disabled, so a later SetData
        // does not start with leftover rows.
        int num = _list.Count;
        for (int i = num - 1; i >= 0; i--)
        {
            Destroy(_list[i].gameObject);
        }
        _list.Clear();
    }

}

public class DepartmentItemInRoom : UIListItemRenderer
{
    private Text _textNameDepartment;
    void Awake()
    {
        _textNameDepartment = TransformEx.FindInChildren(transform, "TextNameDepartment").GetComponent<Text>();
    }

    public override void SetData(object data)
    {
        base.SetData(data);
        JalvoriaOrgDefDTO orgDto = data as JalvoriaOrgDefDTO;
        _textNameDepartment.text = orgDto.orgName;
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Picking a department clears any name filter, so the search uses only the division and
        // the department. The base click handling is not called.
        DataManager.Search_Org = (_data as JalvoriaOrgDefDTO).orgId;
        DataManager.Search_Name = "";
        EventCenter.DispatchEvent("RoomInvitation_Start");
    }

}

/// <summary>
/// 选择专家界面
/// </summary>
public class UISearchExperInRoom : UIBase
{
    public const string NAME = "UISearchExperInRoom";

    private UIList _listCompany;
    private InputField _inputName;
    private Button _btnSearchName;
    
    private Button _btnClose;
    private Button _btnPre;

    private Transform mExpertListUI;
    private RetrieveExpertList mExpertListScr;

    void Awake()
    {
        _inputName = TransformEx.FindInChildren(transform, "InputName").GetComponent<InputField>();
        _btnSearchName = TransformEx.FindInChildren(transform, "BtnSearchName").GetComponent<Button>();
        _btnClose = TransformEx.FindInChildren(transform, "BtnClose").GetComponent<Button>();
        _btnPre = TransformEx.FindInChildren(transform, "BtnPre").GetComponent<Button>();
        _btnPre.gameObject.SetActive(false);
        _btnSearchName.onClick.AddListener(ClkBtnSearchName);
        _btnClose.onClick.AddListener(ClkBtnClose);
        _btnPre.onClick.AddListener(CloseInvitationList);

        _listCompany = TransformEx.FindInChildren(transform, "ListCompany").gameObject.AddComponent<UIList>();

        mExpertListUI = TransformEx.FindInChildren(transform, "PanelDown/Mask");
        // Passing true includes inactive objects, so the expert list is found even when it starts
        // hidden. Its HideEvent closes this panel.
        mExpertListScr = transform.GetComponentInChildren<RetrieveExpertList>(true);
        mExpertListScr.HideEvent = Hide;
    }

    private void OnEnable()
    {
        EventCenter.AddEventListener("RoomInvitation_Start", ShowInvitationList);
        // Each enable clears the name filter and refills the company list from
        // DataManager.JalvoriaDivisionList.
        _inputName.text = "";
        DataManager.Search_Name = "";
        _listCompany.SetData<CompanyListItemInRoom>(DataManager.JalvoriaDivisionList);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("RoomInvitation_Start", ShowInvitationList);
    }

    private void ClkBtnSearchName()
    {
        string strName = _inputName.text;
        if (string.IsNullOrEmpty(strName))
        {
            Alert.Show("查询名称不能为空");
            return;
        }

        // A name search raises the same event and keeps whatever division and department were last
        // picked.
        DataManager.Search_Name = strName;
        EventCenter.DispatchEvent("RoomInvitation_Start");
    }

    private void ClkBtnClose()
    {
        Hide();
    }

    public override void Hide()
    {
        base.Hide();
        // Company items are cleared on hide; OnEnable rebuilds them.
        _listCompany.ClearItems();
    }


    public override void Show(object obj = null)
    {
        base.Show(obj);
    }

    private void ShowInvitationList(object obj)
    {
        mExpertListScr.mCompanyName = DataManager.Search_Division;
        mExpertListScr.mDepartmentName = DataManager.Search_Org;
        mExpertListScr.mExpertName = DataManager.Search_Name;
        mExpertListUI.gameObject.SetActive(true);
        _btnPre.gameObject.SetActive(true);
    }

    private void CloseInvitationList()
    {
        mExpertListUI.gameObject.SetActive(false);
        _btnPre.gameObject.SetActive(false);
    }
}
