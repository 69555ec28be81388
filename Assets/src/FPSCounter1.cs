/*
 * Counts frames over intervals of at least updateInterval real seconds and draws the resulting
 * rate in red at the top right of the screen.
 */
using UnityEngine;

public class FPSCounter1 : MonoBehaviour
{
    public float updateInterval = 0.5f;
    private double lastInterval;
    private int frames = 0;
    private float fps;

    // Use this for initialization
    void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    // Update is called once per frame
    void Update()
    {
        ++frames;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + updateInterval)
        {
            // Averages over the elapsed interval; for example, 31 frames in 0.52 s gives about
            // 59.6 fps. realtimeSinceStartup is not affected by time scale.
            fps = (float)(frames / (timeNow - lastInterval));
            frames = 0;
            lastInterval = timeNow;
        }
    }
    void OnGUI()
    {
        GUIStyle style = new GUIStyle();
        style.normal.background = null;
        style.normal.textColor = new Color(1.0f, 0.0f, 0.0f);
        style.fontSize = 50;
        // The label starts 250 pixels in from the right edge and uses number formatting with group
        // separators.
        GUI.Label(new Rect(Screen.width - 250, 0, 200, 200), string.Format("fps:{0}", fps.ToString("n")), style);
    }
}
