/*
 * Slides the toolbar's "Move" child down out of view and back with DOTween. In the full-screen
 * state the bar shows only while the pointer is over it. Screen_ToFullFinish turns that hover mode
 * on for "Full" and closes the bar at once. Any other payload turns hover mode off and leaves the
 * bar where it is. Closing also closes every open entry in UIMenuControl.mBtnDic.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

//这个脚本控制的Ui是工具条
public class RoomToolsControl : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private bool NeedShowByPoint;
    private Transform mMove;
    private float mStartY;
    bool ToolsIsOpen = true;

    private void Awake()
    {
        InitData();
    }

    private void InitData()
    {
        mMove = transform.FindInChildren("Move");
        mStartY = mMove.position.y;  
    }

    // Use this for initialization
    void Start ()
    {
        EventCenter.AddEventListener(ConstMsg.Screen_ToFullFinish, ScreenToFullFinish);
    }

    private void OnDestroy()
    {
        EventCenter.RemoveEventListener(ConstMsg.Screen_ToFullFinish, ScreenToFullFinish);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!NeedShowByPoint)
            return;
        OpenTools();
    }


    public void OpenTools()
    {
        if (!ToolsIsOpen)
        {
            mMove.DOMoveY(mStartY, 0.3f);
            ToolsIsOpen = true;
        }
    }

    public void CloseTools()
    {
        if (ToolsIsOpen)
        {
            // Moves the bar to a quarter of Screen.height below the start Y, e.g. 270 below it on
            // a screen 1080 high.
            mMove.DOMoveY(mStartY  - Screen.height/4, 0.3f);

            //隐藏菜单按钮、键盘按钮
            foreach (var item in UIMenuControl.mBtnDic)
            {
                if (item.Value.isOpen)
                    item.Value.CloseUI();
            }
            ToolsIsOpen = false;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!NeedShowByPoint)
            return;
        CloseTools();
    }

    private void ScreenToFullFinish(object obj)
    {
        NeedShowByPoint = obj.ToString() == "Full";
        if (NeedShowByPoint)
        {
            CloseTools();
        }

    }
}
