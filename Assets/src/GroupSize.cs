/*
 * Keeps a pool of items under a grid-layout object and grows the object's rect to fit the active
 * ones. Start keeps the first child as a hidden template, destroys the rest and recenters the
 * rect, then records the starting size once layout has given the rect a nonzero size.
 * AddChildByOrder hands out the next slot, reusing a hidden child or cloning the template, and
 * AdjustGroupSize resizes a frame later. HideAllChild resets the pool for a new fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GroupSize : MonoBehaviour
{
	/// <summary>
	/// Set after the first Start. Until then, AddItemById runs Awake and Start itself, so items can
	/// be requested before Unity has started the component.
	/// </summary>
	private bool mFinishInit;
    private GridLayoutGroup mGroup;

    /// <summary>
    /// Lower bound for the resize, so a short list never shrinks the rect below its first measured
    /// size.
    /// </summary>
    [HideInInspector]
    public Vector2 mGroupStartSize;
    public GameObject mItem;
    /// <summary>
    /// One-shot callback: OnEnable invokes it once and then clears it.
    /// </summary>
    public Action InitOnEnable;

    private void Awake()
    {
        Debug.Log("Rect尺寸" + GetComponent<RectTransform>().rect.size);
    }
    private void Start()
    {
        if(mFinishInit == false)
        {
            mItem = transform.GetChild(0).gameObject;
            mItem.SetActive(false);
            InitGroup();
            mFinishInit = true;
        }
        StartCoroutine(OnUIInitFinish());
    }

    private void OnEnable()
    {
        InitOnEnable?.Invoke();
        InitOnEnable = null;
        if (mFinishInit)
        {
            StartCoroutine(AdjustGroupSize());
        }
    }

    IEnumerator OnUIInitFinish(Action callBack = null)
    {

        RectTransform rect = transform.GetComponent<RectTransform>();
        // Waits until sizeDelta has a positive sum before recording the size; Start passes no
        // callback.
        yield return new WaitUntil(() => rect.sizeDelta.x + rect.sizeDelta.y > 0);
        mGroupStartSize = rect.rect.size;
        callBack?.Invoke();
    }

    //组件初始化
    private void InitGroup()
    {
        Vector2 tRectSize;

        // Destroy is deferred to the end of the frame, so each child is detached first; walking
        // backwards keeps the indexes still to be visited.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (i != 0)
            {
                child.transform.SetParent(null, false);
                Destroy(child);
            }
        }

        // GetComponentInParent checks this object before its parents, so a GridLayoutGroup on the
        // same object is the one used.
        mGroup = GetComponentInParent<GridLayoutGroup>();
        RectTransform tItemRect = GetComponent<RectTransform>();
        
        tRectSize = tItemRect.rect.size;
        // Centered anchors with the measured size let AdjustGroupSize change the size about the
        // center and then shift the rect.
        tItemRect.anchorMin = new Vector2(0.5f, 0.5f);
        tItemRect.anchorMax = new Vector2(0.5f, 0.5f);
        tItemRect.sizeDelta = tRectSize;
    }

    //子节点添加
    public GameObject AddChildByOrder()
    {
        int tChildCount = GetChildCount();
        // AddItemById adds one to skip the template at index 0. An index at or beyond childCount
        // instantiates a new item.
        return AddItemById(tChildCount, true);
    }
    /// <summary>
    /// id counts active items from 0, and slot id is child id + 1 because child 0 is the template.
    /// Trace with 3 pooled slots (childCount 4): ids 0 to 2 reuse children 1 to 3, and id 3 clones
    /// the template. Clones copy the inactive template.
    /// </summary>
    public GameObject AddItemById(int id, bool adjustSize = true)
    {
        if (!mFinishInit)
        {
            Awake();
            Start();
        }
        GameObject item;
        if (id + 1 >= transform.childCount)
        {
            item = Instantiate(mItem);
            item.transform.SetParent(transform);
            item.transform.localScale = Vector3.one;
        }
        else
        {
            item = transform.GetChild(id + 1).gameObject;
        }

        // A coroutine can't start on an inactive object; OnEnable resizes once it is shown.
        if (adjustSize && gameObject.activeInHierarchy)
        {
            StartCoroutine(AdjustGroupSize());
        }

        return item;
    }

    //隐藏节点
    public void HideAllChild()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    //销毁所有节点
    public void DeleteAllChild()
    {
        // Keeps only the template; each child is detached first so childCount drops at once.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject tChildObj = transform.GetChild(i).gameObject;
            if (tChildObj != mItem)
            {
                tChildObj.transform.SetParent(null, false);
                Destroy(tChildObj);
            }
        }

    }

    //调整横纵行数
    public IEnumerator AdjustGroupSize()
    {
        // The frame delay lets rect sizes reflect the items just added.
        yield return 0; //延迟一帧
        RectTransform rect = mGroup.GetComponent<RectTransform>();

        Vector2 tTempSize = rect.rect.size;

        int row = 1;
        int col = 1;

        int childCount = GetChildCount();

        // Horizontal start axis: items per row = (width - padding.top) / (cellSize.x + spacing.x),
        // truncated, at least 1; rows = ceil(active / per row); height = rows * (cellSize.y +
        // spacing.y) + padding.top, but no less than mGroupStartSize.y. Example: a width of 600,
        // 600x150 cells and no spacing or padding fit one item per row, so 7 items give a height
        // of 1050. Shifting by half the change keeps the top edge in place; the other axis does
        // the same for width and the left edge.
        if (mGroup.startAxis == GridLayoutGroup.Axis.Horizontal)
        {
            row = (int)((rect.rect.size.x - mGroup.padding.top) / (mGroup.cellSize.x + mGroup.spacing.x));
            if (row == 0)
            {
                row = 1;
            }
            col = (int)Mathf.Ceil((float)childCount / row);
            float Y = col * (mGroup.cellSize.y + mGroup.spacing.y) + mGroup.padding.top;
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, Mathf.Max(Y, mGroupStartSize.y));
            mGroup.transform.Translate(0, (tTempSize.y - rect.sizeDelta.y) / 2, 0);
        }
        else
        {
            col = (int)((rect.rect.size.y + mGroup.padding.left) / (mGroup.cellSize.y + mGroup.spacing.y));
            if (col == 0) { col = 1; }
            row = (int)Mathf.Ceil((float)childCount / col);
            float X = row * (mGroup.cellSize.x + mGroup.spacing.x) + mGroup.padding.left;
            rect.sizeDelta = new Vector2(Mathf.Max(X, mGroupStartSize.x), rect.sizeDelta.y);
            mGroup.transform.Translate((rect.sizeDelta.x - tTempSize.x) / 2, 0, 0);
        }

    }

    /// <summary>
    /// Counts children with activeSelf, so the hidden template and all hidden slots are skipped.
    /// </summary>
    private int GetChildCount()
    {
        int childIndex = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                childIndex++;
            }
        }
        return childIndex;


    }
}
