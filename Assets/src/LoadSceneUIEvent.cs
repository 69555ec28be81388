using Rokid.UXR.Service;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadSceneUIEvent : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        SYLoadManager.Ins.CheckAppVersion();

        // Start throws if there is no "PhoneUI/Button" child with a Button.
        transform.Find("PhoneUI/Button").GetComponent<Button>().onClick.AddListener(() =>
        {
            SYLoadManager.Ins.GetComponent<GetTokenOnAwake>().OpenEviApp();
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Quit()
    {
        // Has no effect in the Unity Editor.
        Application.Quit();
    }
}
