/*
 * A pool-and-resize group for a grid layout. Awake sets it up: the first child becomes the hidden
 * template and the other children are destroyed. Start records the rect's starting size right
 * away. AddChildByOrder returns the next slot, reusing a hidden child or cloning the template, and
 * only active children are counted. OnEnable resizes at once through AdjustGroupSizeNow, while
 * AddItemById resizes one frame later through AdjustGroupSize.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//该脚本用于当前Group组建下元件的个数，并适配大小。
//最终目的是，挂载在某个组建下的任意元件的个数，都可以在框选区域中平均
public class GroupSizeNew : MonoBehaviour
{
    /// <summary>
    /// Set in Start. If AddItemById runs Awake and Start by hand before Unity does, the guard in
    /// Awake stops a later Awake from destroying the items just added.
    /// </summary>
    private bool mFinishInit;
    private GridLayoutGroup mGroup;
    /// <summary>
    /// Lower bound for both resize methods, taken from the rect's size at Start.
    /// </summary>
    private Vector2 mGroupStartSize;
    private GameObject mItem;
    /// <summary>
    /// One-shot callback that OnEnable invokes and then clears.
    /// </summary>
    public Action InitOnEnable;
    private void Awake()
    {
        Debug.Log("Rect尺寸" + GetComponent<RectTransform>().rect.size);
        if (mFinishInit == true) { return; }
        mItem = transform.GetChild(0).gameObject;
        mItem.SetActive(false);
        InitGroup();

    }
    private void Start()
    {
        mFinishInit = true;
        OnUIInitFinish();
    }

    private void OnEnable()
    {
        InitOnEnable?.Invoke();
        InitOnEnable = null;
        if (mFinishInit)
        {
            AdjustGroupSizeNow();
        }
    }

    /// <summary>
    /// 待UI组件初始化完毕
    /// </summary>
    private void OnUIInitFinish(Action callBack = null)
    {
        // Runs synchronously and reads whatever size the rect has at that moment; Start passes no
        // callback.
        RectTransform rect = transform.GetComponent<RectTransform>();
        mGroupStartSize = rect.rect.size;
        if (callBack != null)
        {
            callBack();
        }
    }

    //组件初始化
    private void InitGroup()
    {
        Vector2 tRectSize;

        // Every child but the template is detached and destroyed, walking from the end so the
        // indexes still to be visited stay valid.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (i != 0)
            {
                child.transform.SetParent(null, false);
                Destroy(child);
            }
        }
        // Looks on this object before its parents for the GridLayoutGroup.
        mGroup = GetComponentInParent<GridLayoutGroup>();
        RectTransform rect = GetComponent<RectTransform>();
        tRectSize = rect.rect.size;
        // Centered anchors with the same size make later sizeDelta changes grow the rect about its
        // center.
        rect.anchorMin = new Vector2(0.5f, 0.5f);
        rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.sizeDelta = tRectSize;
    }

    //子节点添加
    public GameObject AddChildByOrder()
    {
        int tChildCount = GetChildCount();
        return AddItemById(tChildCount);
    }

    /// <summary>
    /// After HideAllChild every slot is inactive, so AddChildByOrder asks for id 0 and gets child
    /// 1. Once the caller activates that child, the next call gets child 2. An id whose id + 1 is
    /// at or past childCount clones the template.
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

        // StartCoroutine doesn't start on an inactive object. OnEnable's AdjustGroupSizeNow covers
        // the resize once the object is shown.
        if (adjustSize&& gameObject.activeInHierarchy)
        {
            StartCoroutine(AdjustGroupSize());
        }

        return item;
    }


    //隐藏节点
    public void HideAllChild()
    {
        // Also hides the template, which is already inactive.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    //使用节点数量来调整横纵行数
    public System.Collections.IEnumerator AdjustGroupSize()
    {
        // Uses the same math as AdjustGroupSizeNow but runs a frame later, so items added this
        // frame are counted in place; it fetches mGroup again and measures this object's own rect.
        yield return 0; //延迟一帧
        mGroup = GetComponentInParent<GridLayoutGroup>();
        RectTransform rect = GetComponent<RectTransform>();

        Vector2 tTempSize = rect.rect.size;

        int row = 1;
        int col = 1;

        int tChildCount = GetChildCount();


        if (mGroup.startAxis == GridLayoutGroup.Axis.Horizontal)
        {
            row = (int)((rect.rect.size.x - mGroup.padding.top) / (mGroup.cellSize.x + mGroup.spacing.x));
            col = (int)Mathf.Ceil((float)tChildCount / row);
            float tHeightY = col * (mGroup.cellSize.y + mGroup.spacing.y) + mGroup.padding.top;
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, Mathf.Max(tHeightY, mGroupStartSize.y));
            mGroup.transform.Translate(0, (tTempSize.y - rect.sizeDelta.y) / 2, 0);
        }
        else
        {
            col = (int)((rect.rect.size.y + mGroup.padding.left) / (mGroup.cellSize.y + mGroup.spacing.y));
            row = (int)Mathf.Ceil((float)tChildCount / col);
            float tHeightX = row * (mGroup.cellSize.x + mGroup.spacing.x) + mGroup.padding.left;
            rect.sizeDelta = new Vector2(Mathf.Max(tHeightX, mGroupStartSize.x), rect.sizeDelta.y);
            mGroup.transform.Translate((rect.sizeDelta.x - tTempSize.x) / 2, 0, 0);
        }

    }

    /// <summary>
    /// Horizontal start axis: items per row = (width - padding.top) / (cellSize.x + spacing.x),
    /// truncated; rows = ceil(active / per row); height = rows * (cellSize.y + spacing.y) +
    /// padding.top, at least the start height. Example: a width of 1300 with 600x150 cells and 50
    /// spacing fits 2 per row, so 5 items need 3 rows and a height of 600. Growing from 400 moves
    /// the rect down 100 so its top edge stays put; the other axis does the same for width and the
    /// left edge.
    /// </summary>
    public void AdjustGroupSizeNow()
    {

        mGroup = GetComponentInParent<GridLayoutGroup>();
        RectTransform rect = GetComponent<RectTransform>();

        Vector2 tRectOriginSize = rect.rect.size;

        int tRow = 1;
        int tCol = 1;

        int tChildCount = GetChildCount();


        if (mGroup.startAxis == GridLayoutGroup.Axis.Horizontal)
        {
            tRow = (int)((rect.rect.size.x - mGroup.padding.top) / (mGroup.cellSize.x + mGroup.spacing.x));
            tCol = (int)Mathf.Ceil((float)tChildCount / tRow);

            float tTargetHeightY = tCol * (mGroup.cellSize.y + mGroup.spacing.y) + mGroup.padding.top;
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, Mathf.Max(tTargetHeightY, mGroupStartSize.y));
            mGroup.transform.Translate(0, (tRectOriginSize.y - rect.sizeDelta.y) / 2, 0);
        }
        else
        {
            tCol = (int)((rect.rect.size.y + mGroup.padding.left) / (mGroup.cellSize.y + mGroup.spacing.y));
            tRow = (int)Mathf.Ceil((float)tChildCount / tCol);
            float tTargetHeightX = tRow * (mGroup.cellSize.x + mGroup.spacing.x) + mGroup.padding.left;
            rect.sizeDelta = new Vector2(Mathf.Max(tTargetHeightX, mGroupStartSize.x), rect.sizeDelta.y);
            mGroup.transform.Translate((rect.sizeDelta.x - tRectOriginSize.x) / 2, 0, 0);
        }
    }

    //确定节点数量
    private int GetChildCount()
    {
        int tLengths = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            // activeSelf counts items even while the group itself is hidden, as in GroupSize.
            if (transform.GetChild(i).gameObject.activeSelf == true)
            {
                tLengths++;
            }
        }
        return tLengths;

    }
}
