/*
 * Renders one organization row by its orgName. Clicking it stores orgId in DataManager.Search_Org
 * and opens the UITxlSearchResult window.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// 列表渲染器示例
public class TxlDepartmentItem : UIListItemRenderer {

    private Text _textNameDepartment;
    private void Awake()
    {
        _textNameDepartment = transform.FindInChildren("TextNameDepartment").GetComponent<Text>();
    }

    public override void SetData(object data)
    {
        base.SetData(data);
        JalvoriaOrgDefDTO info= data as JalvoriaOrgDefDTO;

        _textNameDepartment.text =info.orgName; 
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // Skips base.OnPointerClick, so this row never becomes selected; it only sets the search
        // organization and opens the result window.
        DataManager.Search_Org= (_data as JalvoriaOrgDefDTO).orgId;
        UIManager.Show(UITxlSearchResult.NAME);
    }
}
