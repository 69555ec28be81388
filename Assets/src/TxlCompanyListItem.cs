/*
 * Renders one division row whose organizations show as separate rows beneath it. SetData clones a
 * "Child" template once for each organization listed in DataManager.DicOrg under the division id
 * and binds each clone to a TxlDepartmentItem. The clones stay hidden until the row is selected.
 * Select shows them and records the division id as the search division, and UnSelect hides them
 * again. A click on a row that is already selected collapses it. OnDisable destroys every clone.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// 列表渲染器示例
public class TxlCompanyListItem : UIListItemRenderer {

    private Text _textCompany;
    private Transform _child;
    private GameObject _goImgNormal;
    private GameObject _goImgSelect;
    /// <summary>
    /// Holds the clones made in SetData, so Select and UnSelect can toggle them and OnDisable can
    /// destroy them.
    /// </summary>
    private List<Transform> _list = new List<Transform>();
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
        // Each new binding starts with the unselected images, whatever state the reused row was in
        // before.
        _goImgNormal.SetActive(true);
        _goImgSelect.SetActive(false);

        JalvoriaDivisionDTO division = data as JalvoriaDivisionDTO;
        _textCompany.text = division.divisionName;

        //子选项
        List<JalvoriaOrgDefDTO> listOrg;
        // A division with no DicOrg entry gets no children, so selecting it only swaps the images
        // and sets the search division.
        if(DataManager.DicOrg.TryGetValue(division.divisionId,out listOrg))
        {
            for (int i = 0; i < listOrg.Count; i++)
            {
                // The clone is parented two levels above the template, not under the template's
                // own parent.
                Transform transformChild = UnityEngine.Object.Instantiate(_child, _child.parent.parent);
                // Activating before AddComponent makes Unity run TxlDepartmentItem.Awake right
                // away, so its text field is found before SetData uses it.
                transformChild.gameObject.SetActive(true);
                var child = transformChild.gameObject.AddComponent<TxlDepartmentItem>();
                child.uiList = uiList;
                child.SetData(listOrg[i]);
                _list.Add(transformChild);
                // Hidden again until this row is selected.
                transformChild.gameObject.SetActive(false);
            }
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // A second click on a selected row collapses it here and does not go through the base
        // click handling.
        if (_isSelect)//收起子选项
        {
            UnSelect();
        }
        else
        {
            base.OnPointerClick(eventData);
        }
    }

    // 被选中
    public override void Select()
    {
        base.Select();
        _goImgNormal.SetActive(false);
        _goImgSelect.SetActive(true);
        // Writes the division id into shared DataManager search state for later searches to read.
        DataManager.Search_Division = (_data as JalvoriaDivisionDTO).divisionId;
        foreach (var item in _list)
        {
            item.gameObject.SetActive(true);
        }
    }

    // 被取消选中
    public override void UnSelect()
    {
        base.UnSelect();
        _goImgNormal.SetActive(true);
        _goImgSelect.SetActive(false);
        foreach (var item in _list)
        {
            item.gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        // Destroys every clone, so the next SetData after re-enabling starts from an empty list.
        for (int i = _list.Count - 1;i>=0;i--)
        {
            Destroy(_list[i].gameObject);
        }

        _list.Clear();
    }
}
