/*
 * Smooths the tail of a LineRenderer's point list when the component is enabled. Awake turns the
 * ratio into a blend factor, and OnEnable pulls the last points toward their neighbours.
 */
using UnityEngine;

public class SPLineTest : MonoBehaviour
{
    //显示点数
    private int mLinePNum = 10;
    //辅助点比例
    private float mPhRatio=0.6f;
    private LineRenderer mLineRend;

    private void Awake()
    {
        mLineRend = transform.GetComponent<LineRenderer>();

        mPhRatio = Mathf.Min(mPhRatio, 1);
        mPhRatio = Mathf.Max(mPhRatio, 0);
        // The ratio is clamped to 0..1 and then mapped to 1 - r/2, so the default 0.6 becomes 0.7.
        mPhRatio = 1-mPhRatio/2;
    }

    private void OnEnable()
    {
        Lineph();
    }

    private void Update()
    {
    }

    public void Lineph()
    {
        int iCount = mLineRend.positionCount;

        if (iCount <= 9)
        {
            return;
        }

        int iFrom = (mLineRend.positionCount-mLinePNum)>1
            ?(mLineRend.positionCount - mLinePNum)
            : 1;
        for (int n = iFrom; n < iCount - 1; n++)
        {
            // Each point becomes prev + (next - prev) * factor, and prev is the point already
            // moved in the step before. With 15 points, iFrom is 5, so points 5 to 13 change.
            mLineRend.SetPosition(n, mLineRend.GetPosition(n - 1) + (mLineRend.GetPosition(n+1) - mLineRend.GetPosition(n - 1))* mPhRatio);
        }
    }

}
