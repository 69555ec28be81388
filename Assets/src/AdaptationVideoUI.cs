/*
 * Keeps a video panel pinned by its top-left corner and swaps its width and height when the layout
 * switches between landscape and portrait.
 */
using UnityEngine;

public class AdaptationVideoUI : MonoBehaviour
{
    public enum VIDEOSYPE
    {
        SELF,
        REMOTE
    }
    public VIDEOSYPE mvideoType;
    Vector3 mStartPos;
    private void Awake()
    {
        // On screens at least twice as tall as wide, such as 1080x2160, the panel starts 100 units
        // lower.
        if (Screen.height/ (float)Screen.width >= 2)
        {
            var rt = transform.gameObject.GetComponent<RectTransform>();
            rt.localPosition = rt.localPosition + new Vector3(0, -100, 0);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        var rt = transform.GetComponent<RectTransform>();
        // Records the top-left corner for a centred pivot: the centre moved left by half the width
        // and up by half the height.
        mStartPos = rt.localPosition + new Vector3(-rt.sizeDelta.x / 2f, rt.sizeDelta.y / 2f, 0);
    }



    public void SwitchUISize(int _type)
    {
        var rt = transform.GetComponent<RectTransform>();
        MyLog.Log(gameObject.name + "切换横竖屏" + rt.sizeDelta);
        var ss = rt.sizeDelta;
        var b = ss.x > ss.y;
        // Type 0 asks for landscape and 1 for portrait, and a size that already matches is left
        // alone; any other value always swaps.
        if (b && _type == 0 || !b && _type == 1)
        { return; }
        rt.sizeDelta = new Vector2(ss.y, ss.x);
        // Puts the new centre half the new size to the right of and below the stored corner, so
        // that corner does not move.
        rt.localPosition = mStartPos - new Vector3(-rt.sizeDelta.x / 2f, rt.sizeDelta.y / 2f, 0);
        MyLog.Log(gameObject.name + "完成切换横竖屏" + rt.sizeDelta);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
