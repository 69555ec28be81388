/*
 * Appends log lines to the Text component on this object, but only when the current app's or
 * hall's channel name selects on-screen logging; in every other case the line goes to the Unity
 * console instead. Awake sets the shared static Text, so Log does nothing until an instance has
 * woken.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyLog : MonoBehaviour
{
    static Text mtext;

    static MyLog mLog;
    public static MyLog Instance { get { return mLog; } }

    private void Awake()
    {
        mLog = this;
        mtext = transform.GetComponent<Text>();
    }

    static int mLineCount;

    public static void Log(string str)
    {
        if (null == mtext)
        {
            return;
        }
        if (TestHome.app != null)
        {
            if (TestHome.app.mChannelName != "log" && TestHome.app.mChannelName != "1024")
            {
                Debug.Log(str);
                return;
            }
        }
        else if ((TestHome.hall != null) && TestHome.hall.mChannelName != "CatEyes")
        {
            Debug.Log(str);
            return;
        }
        mLineCount++;
        // The counter rolls over at 40. After 39 appended lines, the 40th call replaces the whole
        // text with just the new line and resets the count to 1, which keeps the display short.
        if (mLineCount >= 40)
        {
            mtext.text = str + "\n";
            mLineCount = 1;
        }
        else
            mtext.text += str + "\n";
    }
    public static void ClearLog(string str)
    {
        if (TestHome.app != null && TestHome.app.mChannelName != null)
        {
            if (TestHome.app.mChannelName != "log")
            {
                Debug.Log(str);
                return;
            }
        }
        else if ((TestHome.hall != null) && TestHome.hall.mChannelName != "CatEyes")
        {
            Debug.Log(str);
            return;
        }
        // Replaces all shown text with this single line. The app branch here only accepts the
        // "log" channel, not "1024".
        mtext.text = str + "\n";
    }

    void Update()
    {

    }
}
