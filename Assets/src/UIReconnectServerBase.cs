/*
 * Reconnect prompt that counts down and then triggers the heartbeat-error handling on MsgPolling.
 * Each Show restarts a 5-to-0 countdown that is shown on screen. When the countdown ends, or when
 * the connect button is pressed, DoConnect hides the prompt, stops the countdown and calls that
 * handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIReconnectServerBase : UIBase
{
    private Text _textTip;
    private Text _textTime;
    private Button _btnConnect;
    
    private void Awake()
    {
        _textTime = TransformEx.FindInChildren(transform,"TextTime").GetComponent<Text>();
        _textTip = TransformEx.FindInChildren(transform,"TextTip").GetComponent<Text>();
        _btnConnect = TransformEx.FindInChildren(transform,"BtnConnect").GetComponent<Button>();
        _btnConnect.onClick.AddListener(ClkBtnConnect);
    }
    
    public override void Show(object obj = null)
    {
        base.Show(obj);
        // Cancels a countdown left from an earlier Show, so two countdowns never run at once.
        StopAllCoroutines();
        StartCoroutine(DelayCheck());
    }
    
    private int _timeTotal = 5;
    private int _time;
    IEnumerator DelayCheck()
    {
        _time = _timeTotal;
        // Shows 5 down to 0 inclusive, so six values and about six seconds pass before DoConnect.
        while (_time >= 0)
        {
            _textTime.text = $"{_time}";
            yield return new WaitForSeconds(1);
            _time--;
        }
        DoConnect();
    }

    private void DoConnect()
    {
        Hide();
        // Needed when DoConnect comes from the button, so the running countdown cannot call it a
        // second time.
        StopAllCoroutines();
        MsgPolling.GetInstance().callback_alert_heartbeatErr();
    }
    
    void ClkBtnConnect()
    {
        DoConnect();
    }
}
