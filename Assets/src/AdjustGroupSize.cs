/*
 * Turns a ContentSizeFitter on only while more than mCount children are active. Otherwise it holds
 * the rectangle at the size and position it had once layout first gave it a width. After setup,
 * the check runs once straight away and then every second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdjustGroupSize : MonoBehaviour
{
    Vector3 mStartPos = Vector3.zero;
    Vector3 mStartSize = Vector3.zero;
    ContentSizeFitter mCont;
    public int mCount;
    private int mChildCount;
    RectTransform mRech;
    void Start()
    {
        mRech = GetComponent<RectTransform>();
        StartCoroutine(OnUIInitFinish());
    }

    private IEnumerator OnUIInitFinish()
    {
        // Waits for a non-zero width so that the recorded size is the laid-out one, not the
        // initial zero.
        yield return new WaitUntil(() => (transform.GetComponent<RectTransform>().sizeDelta.x != 0));
        if (transform.parent.name == "Mask3")
        {
            Debug.Log("Mask3:start" + mRech.sizeDelta);
        }
        mStartPos = mRech.localPosition;
        mStartSize = mRech.sizeDelta;
        mCont = gameObject.GetComponent<ContentSizeFitter>();
        if (mCont == null) mCont = gameObject.AddComponent<ContentSizeFitter>();
        AdjustSizeByCount();
        // InvokeRepeating finds the method by its name string, so renaming AdjustSizeByCount stops
        // the repeats.
        InvokeRepeating("AdjustSizeByCount", 1, 1);
    }
    private void FixedUpdate()
    {
        
    }

    void AdjustSizeByCount()
    {
        GetChildCount();
        // Acts only when the wanted state changes. For example, with mCount 3, going from 3 to 4
        // active children turns the fitter on, and dropping back to 3 restores the recorded size
        // and position.
        if (mCont.enabled != mChildCount > mCount)
        {
            mCont.enabled = mChildCount > mCount;
            if (!mCont.enabled)
            {
                mRech.sizeDelta = mStartSize;
                mRech.localPosition = mStartPos;
            }
            if (transform.parent.name == "Mask3")
            {
                Debug.Log("Mask3:change" + mCont.enabled+";"+ mRech.sizeDelta);
            }
        }
    }

    void GetChildCount()
    {
        mChildCount = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            // Counts only children that are active in the hierarchy, not just active on their own
            // object.
            if (transform.GetChild(i).gameObject.activeInHierarchy)
            {
                mChildCount++;
            }
        }
    }

}
