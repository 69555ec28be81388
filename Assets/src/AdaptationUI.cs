/*
 * On start, resizes this UI rectangle to cover the whole screen in the canvas's reference units.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdaptationUI : MonoBehaviour
{
    public enum ADAPTYPE
    {
        FULL
    }

    public ADAPTYPE mAdapType;

    RectTransform mRect;

    public CanvasScaler mCanScaler;
    void Start()
    {
        mRect = gameObject.GetComponent<RectTransform>();

        AdaptationOnStart();
    }

    void Update()
    {

    }





    void AdaptationOnStart()
    {
        switch (mAdapType)
        {
            case ADAPTYPE.FULL:
                // Converts screen pixels to reference units; for example, reference width 1080 on
                // a 720x1600 screen gives s = 1.5 and a size of 1080x2400.
                float s = mCanScaler.referenceResolution.x / Screen.width;
                mRect.sizeDelta = new Vector2(Screen.width * s, Screen.height * s);
                break;
        }
    }
}
