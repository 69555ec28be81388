/*
 * Turns an image into a tap-to-fullscreen viewer. The first click stores the image's parent,
 * sibling index, position, child states and fit ratios. It then moves the image under the
 * "ShowImgCanvas" overlay and tweens it to the screen centre at the fit scale, after which the
 * overlay's ScrollRect pans it. While full screen, taps are counted over 0.3 s: one tap restores
 * the image, two or more toggle between fit and fill scale. Update handles two-finger pinch zoom,
 * and a pinch stops the taps of that press from counting.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ImageControl : MonoBehaviour
{
    RectTransform mRect;
    Transform mParent;
    Vector3 mStartLocalPos;
    /// <summary>
    /// mRatio is the scale at which the whole image fits the screen, and mMaxRatio the scale at
    /// which it fills the screen.
    /// </summary>
    private float mRatio = 1;
    private float mMaxRatio = 1;

    int mSiblingIndex;
    bool mIsMaxSize;
    /// <summary>
    /// Number of taps counted in the current 0.3 s window.
    /// </summary>
    int mFullTouchCount;
    [HideInInspector]
    public bool mIsFullScreen;

    Transform CanvasBlack;
    /// <summary>
    /// Shared by all instances: the last image opened full screen, which is closed when another one
    /// opens.
    /// </summary>
    static ImageControl mLastImg;
    ScrollRect mScrool;

    public Action OnImgFullScreen;
    public Action OnResetImg;

    /// <summary>
    /// Saved child active states, so ResetImgsize can restore the children it hid.
    /// </summary>
    Dictionary<GameObject, bool> mChildActiveDic = new Dictionary<GameObject, bool>();

    private void OnEnable()
    {
        mRect = GetComponent<RectTransform>();
        mStartLocalPos = transform.localPosition;
       // Reuses or adds a Button. Removing the listener before adding it keeps a single listener
       // across repeated enables.
       var btn= gameObject.GetComponent<Button >()== null ? gameObject.AddComponent<Button>() : gameObject.GetComponent<Button>();
        btn.onClick.RemoveListener(OnImgClick);
        btn.onClick.AddListener(OnImgClick);
        // Needs an active object named "ShowImgCanvas" with a child "Black" in the scene.
        CanvasBlack = GameObject.Find("ShowImgCanvas").transform.Find("Black");
        mScrool = CanvasBlack.transform.parent.GetComponent<ScrollRect>();
    }

    void ResetImgData()
    {
        mStartLocalPos = transform.localPosition;

        // For a 1920x1080 screen and a 480x540 image, the ratios are 4 and 2, so mRatio is 2 and
        // mMaxRatio is 4.
        float resRatio1 = Screen.width / mRect.rect.size.x;
        float resRatio2 = Screen.height / mRect.rect.size.y;
        mRatio = Mathf.Min(resRatio1, resRatio2);
        mMaxRatio = Mathf.Max(resRatio1, resRatio2);
        // Recorded before reparenting so ResetImgsize can put the image back in place.
        mParent = transform.parent;
        mSiblingIndex = transform.GetSiblingIndex();
        mChildActiveDic.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            mChildActiveDic.Add(transform.GetChild(i).gameObject, transform.GetChild(i).gameObject.activeSelf);
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 点击图片
    /// </summary>
    public void OnImgClick()
    {
        if (!mIsFullScreen)
        {
            mIsMaxSize = false;
            // The button is disabled while the tween runs, so clicks do not pile up.
            GetComponent<Button>().enabled = false;
            // Only one image may be full screen; the previous one is closed at once through its
            // own reset path.
            if (mLastImg != null && mLastImg.mIsFullScreen)
            {
                mLastImg.CancelInvoke("OnFullClick");
                mLastImg.mFullTouchCount = 0;
                ShowImgCanvas.HideDesc();
                mLastImg.ResetImgsize();
            }
            ResetImgData();
            // Setting transform.parent keeps the world position, so the tweens start from where
            // the image was.
            transform.parent = CanvasBlack.parent;
            CanvasBlack.gameObject.SetActive(true);
           
            transform.DOScale(Vector3.one * mRatio, 0.3f).OnComplete(() =>
            {

                GetComponent<Button>().enabled = true;
                // The ScrollRect takes this image as content only after the zoom has finished.
                mScrool.content = mRect;


                OnImgFullScreen?.Invoke();
            });
            transform.DOMove(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f), 0.3f);
            mIsFullScreen = true;
            mLastImg = this;
        }
        else
        {
            // A pinch during the current press stops the tap from counting.
            if (!mScaleIsChange)
            {
                mFullTouchCount++;

                if (mFullTouchCount == 1)
                {
                    // Only the first tap schedules the check. Later taps within 0.3 s just raise
                    // the count.
                    Invoke("OnFullClick", 0.3f);
                }
            }
        }
    }
    void OnFullClick()
    {
        ShowImgCanvas.HideDesc();
        // One tap restores the image, and a double tap switches scale.
        if (mFullTouchCount == 1)
        {

            ResetImgsize();
        }
        else if (mFullTouchCount > 1)
        {
            SetMaxFullScreen();
        }
        // Cleared so the next tap starts a new window.
        mFullTouchCount = 0;
    }

    void SetMaxFullScreen()
    {
        // The first double tap goes to mMaxRatio, and the next one back to mRatio.
        mIsMaxSize = !mIsMaxSize;
        transform.DOScale(Vector3.one * (mIsMaxSize ? mMaxRatio : mRatio), 0.3f);

    }

    /// <summary>
    /// 重置
    /// </summary>
    private void ResetImgsize()
    {
        // The ScrollRect is detached before the image goes back under its parent.
        mScrool.content = null;

        GetComponent<Button>().enabled = false;
        transform.parent = mParent;
        CanvasBlack.gameObject.SetActive(false);
        transform.SetSiblingIndex(mSiblingIndex);
        // Scale goes back to 1 and the image returns to its stored local position. The button is
        // re-enabled only when the move finishes.
        transform.DOScale(Vector3.one, 0.3f);
        transform.DOLocalMove(mStartLocalPos, 0.3f).OnComplete(() =>
        {
            GetComponent<Button>().enabled = true;

        });
        mIsFullScreen = false;
        // OnResetImg is called when the tween starts, not when it ends.
        OnResetImg?.Invoke();
        foreach (var item in mChildActiveDic)
        {
            item.Key.SetActive(item.Value);
        }

    }



    /// <summary>
    /// 监听缩放状态
    /// </summary>
    private void Update()
    {
        ScaleControl();
    }
    private float mLastTouchCount;
    private float mLastTouchDis;

    private bool mScaleIsChange;
    void ScaleControl()
    {
        if (!mIsFullScreen)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            mScaleIsChange = false;
            mScrool.enabled = true;
        }
        if (Input.GetMouseButton(0))
        {
            // Panning is switched off while more than one finger is down, so a pinch does not drag
            // the image.
            mScrool.enabled = Input.touchCount > 1 ? false : true;

            if (Input.touchCount == 2)
            {
                var touch1 = (Vector3)Input.touches[0].position;
                var touch2 = (Vector3)Input.touches[1].position;
                var dis = Vector3.Distance(touch1, touch2);

                // Scaling happens only when the previous frame also had two touches, so the first
                // frame of a pinch just records the distance.
                if (Input.touchCount == mLastTouchCount)
                {
                    var disDis = dis - mLastTouchDis;
                    mScaleIsChange = true;
                    // Spreading the fingers 50 px adds 0.5 to the scale. The result is clamped
                    // between 0.2 and 3 × mMaxRatio.
                    transform.localScale += Vector3.one * disDis * 0.01f;
                    if (transform.localScale.x < 0.2f)
                    {
                        transform.localScale = Vector3.one * 0.2f;
                    }
                    if (transform.localScale.x > 3f *mMaxRatio)
                    {
                        transform.localScale = Vector3.one * 3f * mMaxRatio;
                    }
                }

                mLastTouchCount = Input.touchCount;
                mLastTouchDis = dis;

            }
            else
            {
                mLastTouchCount = Input.touchCount;
            }
        }


    }
}
