/*
 * While the mouse wheel turns, disables every horizontal ScrollRect and VHScrollRect under this
 * object, and enables them again when the wheel stops. The lists are gathered at Start and
 * refreshed at most every 3 seconds, when the wheel starts moving.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ScrollControl : UnityEngine.EventSystems.EventTrigger
{
    [UnityEngine.SerializeField]
    private UnityEngine.UI.ScrollRect[] mScrollList;
    [UnityEngine.SerializeField]
    private VHScrollRect[] mVHScrollList;
    private bool mIsScrollWheel;
    private Vector2 mTouchDownPos = Vector2.zero;
    private float mLastUpdataTime;
    private float MinUpdataTime = 3;
    // Start is called before the first frame update
    void Start()
    {
        UpdataScroll();
    }
    void UpdataScroll()
    {
        mScrollList = transform.GetComponentsInChildren<ScrollRect>();
        mVHScrollList = transform.GetComponentsInChildren<VHScrollRect>();
    }
    void CheckUpdataScroll()
    {
        // mLastUpdataTime starts at 0, so no refresh happens in the first 3 seconds after load.
        if (Time.time - mLastUpdataTime >= MinUpdataTime)
        {
            mLastUpdataTime = Time.time;
            UpdataScroll();
        }
    }
    // Update is called once per frame
    void Update()
    {
        CheckScrollWheel();
    }

    private void CheckScrollWheel()
    {
        // Edge detection: mIsScrollWheel changes on the first frame the wheel moves or stops, so
        // the enable and disable passes run once per change, not every frame.
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            if (!mIsScrollWheel)
            {
                mIsScrollWheel = true;
                OnScrollWheel();
            }
        }
        else
        {
            if (mIsScrollWheel)
            {
                mIsScrollWheel = false;
                NoScrollWheel();
            }
        }
    }
    //鼠标滚轮滑动
    private void OnScrollWheel()
    {
        CheckUpdataScroll();
        foreach (var scroll in mScrollList)
        {
            // Any rect with horizontal set is disabled, even one that also scrolls vertically.
            if (scroll.horizontal)
            {
                scroll.enabled = false;
            }
        }
        foreach (var vhscroll in mVHScrollList)
        {
            if (vhscroll.horizontal)
            {
                vhscroll.enabled = false;
            }
        }
    }
    //鼠标滚轮停止
    private void NoScrollWheel()
    {
        // Every horizontal rect in the lists is enabled here, including any turned off elsewhere.
        foreach (var scroll in mScrollList)
        {
            if (scroll.horizontal)
            {
                scroll.enabled = true;
            }
        }
        foreach (var vhscroll in mVHScrollList)
        {
            if (vhscroll.horizontal)
            {
                vhscroll.enabled = true;
            }
        }
    }
}
