/*
 * Counts down on the Quit/Count label and presses the Quit button automatically when the count
 * reaches zero. OnEnable restarts the count at 60 seconds, and OnDisable clears the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class CallTimeCount : MonoBehaviour
{
    private int mCount = 60;
    private Text mTime;
    private Button mBtn;
	
    void Start()
    {
        mTime = transform.Find("Quit/Count").GetComponent<Text>();
        mBtn = transform.Find("Quit").GetComponent<Button>();
        // The first tick comes one second after Start, then one every second.
        InvokeRepeating("UpdateTime", 1, 1);
    }
    void OnEnable() { mCount = 60; }
    void OnDisable() { if (mTime != null) { mTime.text = ""; } }
    void UpdateTime()
    {
        if (mCount > 0)
        {
            mCount--;
            // The click fires once, on the tick that reaches 0, and later ticks keep showing
            // "(0S)".
            if (mCount <= 0)
                mBtn.onClick.Invoke();
        }
        mTime.text = "(" + mCount + "S)";
    }
}
