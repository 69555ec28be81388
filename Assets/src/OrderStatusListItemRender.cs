/*
 * Shows one order-status option as a list row. Selecting it paints the row red and dispatches
 * UIJiaGuaDingDan_ChangeOrderStatus with the option's id; deselecting restores black text and a
 * white image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class OrderType_UI
{
    public int id;
    public string desc;
}
public class OrderStatusListItemRender : UIListItemRenderer
{
    Text _text;
    Image _img;
    void Awake()
    {
        _text = this.transform.GetComponentInChildren<Text>();
        // GetComponentInChildren searches this object before its children, so an Image on the row
        // root is taken first.
        _img = this.transform.GetComponentInChildren<Image>();
    }
    public override void SetData(object data)
    {
        base.SetData(data);
        OrderType_UI tmpData = data as OrderType_UI;
        _text.text = tmpData.desc;
    }
    public override void Select()
    {
        base.Select();
        _text.color = Color.red;
        _img.color = Color.red;
        EventCenter.DispatchEvent("UIJiaGuaDingDan_ChangeOrderStatus", (_data as OrderType_UI).id);
    }
    public override void UnSelect()
    {
        base.UnSelect();
        _text.color = Color.black;
        _img.color = Color.white;
    }
}
