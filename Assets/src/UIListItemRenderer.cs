using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 列表项基类: one row of a UIList. The list adds the renderer to a copy of its template and
/// hands it one item with SetData; a click selects the row through its list.
/// </summary>
public class UIListItemRenderer : MonoBehaviour, IPointerClickHandler
{
    protected object _data;
    protected bool _isSelect;

    /// <summary>
    /// The list the row belongs to; rows a renderer builds itself may be given its list too.
    /// </summary>
    public UIList uiList { get; set; }

    public object data { get { return _data; } }

    public bool isSelect { get { return _isSelect; } }

    public virtual void SetData(object data)
    {
        _data = data;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (uiList != null)
        {
            uiList.SelectItem(this);
        }
        else
        {
            Select();
        }
        if (eventData == null || eventData.button == PointerEventData.InputButton.Left)
        {
            OnLeftPointerClick();
        }
    }

    /// <summary>
    /// Called after a left click has selected the row.
    /// </summary>
    public virtual void OnLeftPointerClick()
    {
    }

    public virtual void Select()
    {
        _isSelect = true;
    }

    public virtual void UnSelect()
    {
        _isSelect = false;
    }
}
