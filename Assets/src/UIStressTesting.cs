/*
 * Sets all three heartbeat intervals in Config from the typed number, then opens the login window.
 * Empty input leaves them unchanged, and text that is not a number makes float.Parse throw before
 * login opens.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIStressTesting : UIBase
{
    public const string NAME = "UIStressTesting";
    private InputField mIpt;
    private Button      mStartBtn;
    private void Awake()
    {
        mIpt = GetComponentInChildren<InputField>();
        mStartBtn = TransformEx.FindInChildren(transform, "StartTest").GetComponent<Button>();
        mStartBtn.onClick.AddListener(StartTest);
    }


    void StartTest()
    {
        if (mIpt != null && !string.IsNullOrEmpty(mIpt.text))
        {
            float tempT=float.Parse(mIpt.text);
            Config.Time_HeartBeat = tempT;
            Config.Time_Get_ExpertList_HeartBeat = tempT;
            Config.Time_Get_PreemptUserList_HeartBeat = tempT;
        }
        UIManager.Show("UILogin");
    }
    private void Update()
    {

    }



}
