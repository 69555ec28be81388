/*
 * Draws a closed rectangle around a 16:9 band centred vertically on the screen. The band sits two
 * units in front of the main camera, and its corners are expressed in the parent's local space.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowScreenLine : MonoBehaviour
{
    private LineRenderer mLineRen;

    // Start is called before the first frame update
    void Start()
    {
        mLineRen = GetComponent<LineRenderer>();
        ShowEdge();
    }

    void ShowEdge()
    {
        // This is the band height for a 16:9 area at full width. For example, a width of 1080
        // gives 1920, so on a screen 2340 tall the band leaves 210 pixels above and below.
        float h = 16f*Screen.width/9f; //矮一点，留出刘海和的摄像头的空间

        mLineRen.positionCount = 5;
        // Points are stored in the parent's local space, so the line's own offset and scale are
        // reset to identity. The transform must have a parent.
        mLineRen.transform.localPosition = Vector3.zero;
        mLineRen.transform.localScale = Vector3.one;
        Vector3 v0 = Camera.main.ScreenToWorldPoint(new Vector3(0, (Screen.height - h) / 2, 2));
        Vector3 v1 = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, (Screen.height - h) / 2, 2));
        Vector3 v2 = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height-(Screen.height - h) / 2, 2));
        Vector3 v3 = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height - (Screen.height - h) / 2, 2));
        mLineRen.SetPosition(0, mLineRen.transform.parent.InverseTransformPoint(v0));
        mLineRen.SetPosition(1, mLineRen.transform.parent.InverseTransformPoint(v1));
        mLineRen.SetPosition(2, mLineRen.transform.parent.InverseTransformPoint(v2));
        mLineRen.SetPosition(3, mLineRen.transform.parent.InverseTransformPoint(v3));
        // The fifth point repeats the first to close the outline.
        mLineRen.SetPosition(4, mLineRen.transform.parent.InverseTransformPoint(v0));
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
