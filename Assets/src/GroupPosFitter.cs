/*
 * Keeps a GridLayoutGroup container's height equal to the cell height times its child count, and
 * runs in edit mode as well as in play. Awake caches the rect, records the top and bottom edges
 * and adds a grid if none exists. Each Update checks whether the child count has changed. For TOP
 * and END it resizes and moves the container so that the recorded edge stays in place.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GroupPosFitter : MonoBehaviour {

    public enum POSTYPE
    {
        TOP,
        END,
        LEFT,
        RIGHT
    }

    public POSTYPE mPosType;
    /// <summary>
    /// 记录初始位置的框框大小
    /// </summary>
    private RectTransform mRect;
    private Vector3 mStartTopPos;
    private Vector3 mStartEndPos;
    private Vector2 mStartSize;
    private ContentSizeFitter mCSizeFit;
    private GridLayoutGroup mGrid;
    /// <summary>
    /// The child count seen at the last adjustment. Update does nothing until the actual count
    /// differs from it.
    /// </summary>
    private int mChildrenCount;

    private void Awake()
    {
        mRect = transform.GetComponent<RectTransform>();
        mStartSize = mRect.sizeDelta;
        // Records the top and bottom edges in parent space at start; growing then keeps one edge
        // fixed.
        mStartTopPos = transform.localPosition + new Vector3(0, mRect.sizeDelta.y / 2, 0);
        mStartEndPos = transform.localPosition - new Vector3(0, mRect.sizeDelta.y / 2, 0);
        mGrid = gameObject.GetComponent<GridLayoutGroup>();
        if (mGrid == null)
        {
            // Adds a default grid when none exists, because the height is taken from the grid's
            // cell size.
            mGrid = gameObject.AddComponent<GridLayoutGroup>();
        }
        mChildrenCount = transform.childCount;
    }

    // Use this for initialization
    void Start ()
    {
        Debug.Log("mChildrenCount=" + mChildrenCount);
    }
	
	// Update is called once per frame
	void Update () {
        AdjustPos();
    }
    /// <summary>
    /// 根据不同的方位调整孩子节点的位置
    /// </summary>
    void AdjustPos()
    {
        // Layout work runs only when children are added or removed, not on every frame.
        if(mChildrenCount == transform.childCount)
        {
            return;
        }

        // Re-runs Awake to rebuild the cached references, which also records the edges again from
        // the current position.
        if (null == mGrid)
        {
            Awake();
        }

        switch (mPosType)
        {
            case POSTYPE.TOP:
                // With a cell height of 50 and 4 children the height becomes 200, while the width
                // stays as it is.
                transform.GetComponent<RectTransform>().sizeDelta = new Vector2(mRect.sizeDelta.x, mGrid.cellSize.y * transform.childCount);
                // Moving the centre half a height below the recorded top edge keeps the top edge
                // fixed as the list grows downward.
                transform.localPosition = mStartTopPos + new Vector3(0, -mRect.sizeDelta.y / 2, 0);
                break;
            case POSTYPE.END:
                transform.GetComponent<RectTransform>().sizeDelta = new Vector2(mRect.sizeDelta.x, mGrid.cellSize.y * transform.childCount);
                // Moving the centre half a height above the recorded bottom edge keeps the bottom
                // edge fixed as the list grows upward.
                transform.localPosition = mStartEndPos + new Vector3(0, mRect.sizeDelta.y / 2, 0);
                break;
            case POSTYPE.LEFT:
                break;
            case POSTYPE.RIGHT:
                break;
            default:
                break;
        }

        // Records the new count so the next frame skips the work unless children change again.
        mChildrenCount = transform.childCount;
    }

}
