using UnityEngine;
using UnityEngine.UI;

public class SwitchView : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnGUI()
    {
        GUIStyle btnStyle = new GUIStyle();
        btnStyle.fontSize = 50;
        // A new GUIStyle has no background, so the buttons draw as bare 50-point text at fixed
        // pixel positions.
        if (GUI.Button(new Rect(50, 300, 160, 80), "横屏", btnStyle))
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        if (GUI.Button(new Rect(50, 500, 160, 80), "竖屏", btnStyle))
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
    }
}
