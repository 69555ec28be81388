/*
 * Toggles this RectTransform between its starting size and a layout 1920 wide each time
 * Screen_ToFull arrives, and either zeroes or restores the offsets of the child "Mask" rect. Start
 * records the size and mask offsets that the toggle restores. Each toggle sends
 * Screen_ToFullFinish with "Full" on entering the wide state and an empty string on leaving it.
 */
using UnityEngine;

//这个是控制视窗的状态
public class FullScreenControl : MonoBehaviour
{
    private RectTransform mRect;
    private RectTransform mMaskRect;
    private Vector2 mStartSize;
    private bool mIsFull;
    private Vector2 mMaskOffsetMin;
    private Vector2 mMaskoffsetMax;
    // Use this for initialization
    void Start ()
    {
        mRect = GetComponent<RectTransform>();
        mStartSize = mRect.rect.size;
        mMaskRect = transform.Find("Mask").GetComponent<RectTransform>();
        mMaskOffsetMin = mMaskRect.offsetMin;
        mMaskoffsetMax = mMaskRect.offsetMax;
    }

    void OnEnable()
    {
        EventCenter.AddEventListener(ConstMsg.Screen_ToFull, ScreenToFull);
    }

    void OnDisable()
    {
        EventCenter.RemoveEventListener(ConstMsg.Screen_ToFull, ScreenToFull);
    }

    private void ScreenToFull(object obj)
    {
        if (mIsFull)
        {
            mRect.sizeDelta = mStartSize;
            mMaskRect.offsetMin = mMaskOffsetMin;
            mMaskRect.offsetMax = mMaskoffsetMax;
            EventCenter.DispatchEvent(ConstMsg.Screen_ToFullFinish, "");
        }
        else
        {
            // Only the width changes, so the view keeps the height it had in Start.
            mRect.sizeDelta = new Vector2(1920, mStartSize.y);
            mMaskRect.offsetMin = Vector2.zero;
            mMaskRect.offsetMax = Vector2.zero;
            EventCenter.DispatchEvent(ConstMsg.Screen_ToFullFinish,"Full");
        }
        mIsFull = !mIsFull;
    }
}
