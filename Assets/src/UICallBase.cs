/*
 * Outgoing-call window. Show plays the ringing sound, stores the UICall_Obj, resets a 60-second
 * countdown, loads the callee's avatar, fills the name, company and title, and then starts the
 * call through ServerManager.StartCall. Update ticks the countdown. When it runs out, the window
 * shows a no-answer tip, stops the call and hides. The refuse button stops the call and hides the
 * window, and a remote cancel event shows a tip and hides it. Hide stops the sound and cancels the
 * avatar load, so it relies on Show having set _info.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICallBase : UIBase
{

    /// <summary>
    /// Countdown length in seconds.
    /// </summary>
    const int MaxTime = 60;

    /// <summary>
    /// Whole seconds left, as displayed; it goes below zero only to trigger the timeout in Update.
    /// </summary>
    int _timeout;

    /// <summary>
    /// Accumulates frame time until one second has passed.
    /// </summary>
    float _t = 0;

    Image _imgHead;
    Text _textName;
    Text _textCompany;
    Text _textArea;
    Button _btnRefuse;
    Text _textTimeout;
    Text _textTitle;

    UICall_Obj _info;

    void Awake()
    {
        _textTimeout = transform.FindInChildren("TextTimeout").GetComponent<Text>();
        _btnRefuse = transform.FindInChildren("BtnRefuse").GetComponent<Button>();
        _btnRefuse.onClick.AddListener(ClkBtnRefuse);
        _textName = transform.FindInChildren("TextName").GetComponent<Text>();
        _textArea = transform.FindInChildren("TextArea").GetComponent<Text>();
        _textCompany = transform.FindInChildren("TextCompany").GetComponent<Text>();
        _textTitle = transform.FindInChildren("TextTitle").GetComponent<Text>();
        _imgHead = transform.FindInChildren("ImgHead").GetComponent<Image>();
    }
    private void OnEnable()
    {
        EventCenter.AddEventListener("Msg_Other_Cancle_Call", OtherRefuseMsg);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("Msg_Other_Cancle_Call", OtherRefuseMsg);
    }

    /// <summary>
    /// The tip depends on how much time is left. With fewer than 3 seconds left, for example 2, it
    /// shows no-answer; at 58 left it shows refused. No StopCall is sent here.
    /// </summary>
    void OtherRefuseMsg(object obj)
    {
        if (_timeout < 3)
        {
            Tips.Show("无人接听", 3, null);
        }
        else
        {
            Tips.Show("对方已拒绝", 3, null);
        }
        Hide();
        
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);

        SoundManager.PlaySound(SoundID.Call);
        _info = obj as UICall_Obj;
        _timeout = MaxTime;
        _textTimeout.text = _timeout.ToString();
        _t = 0;
        _imgHead.gameObject.SetActive(false);
        // For a repeat call of type "003", the expertise-area text is always hidden and only the
        // title depends on the callee's role.
        if (_info.assistanceType == "003") {
            ResLoadManager.LoadRes(_info.userInfo.F_UserHeaderUrl, HandlerHeadImgOk, ResType.Texture);
            _textName.text = _info.userInfo.F_UserName;
            if (!string.IsNullOrEmpty(_info.userInfo.F_UserCompany))
            {
                _textCompany.gameObject.SetActive(true);
                // The company line reads "division/organisation" and is shown only when
                // F_UserCompany is set.
                _textCompany.text = DataManager.GetDescOfDivision(_info.userInfo.F_UserCompany) + "/" + DataManager.GetDescOfOrg(_info.userInfo.F_UserCompany, _info.userInfo.F_UserDepartment);
            }
            else
            {
                _textCompany.gameObject.SetActive(false);
            }
            if (_info.userInfo.F_UserRole == DataDef.USERROLE_EXPERT)
            {
                //正在呼叫专家
                _textTitle.text = "正在呼叫专家，请稍后...";
            }
            else {
                //正在呼叫用户
                _textTitle.text = "正在呼叫用户，请稍后...";
            }
            _textArea.gameObject.SetActive(false);
        }
        else
        {
            ResLoadManager.LoadRes(_info.userInfo.F_UserHeaderUrl, HandlerHeadImgOk, ResType.Texture);
            _textName.text = _info.userInfo.F_UserName;
            if (!string.IsNullOrEmpty(_info.userInfo.F_UserCompany))
            {
                _textCompany.gameObject.SetActive(true);
                _textCompany.text = DataManager.GetDescOfDivision(_info.userInfo.F_UserCompany) + "/" + DataManager.GetDescOfOrg(_info.userInfo.F_UserCompany, _info.userInfo.F_UserDepartment);
            }
            else
            {
                _textCompany.gameObject.SetActive(false);
            }

            if (_info.userInfo.F_UserRole == DataDef.USERROLE_EXPERT)
            {
                //正在呼叫专家
                _textTitle.text = "正在呼叫专家，请稍后...";
                // For call types other than "003", an expert callee also gets a line listing their
                // expertise areas.
                _textArea.gameObject.SetActive(true);
                _textArea.text = DataManager.GetDescOfAreaArr(_info.userInfo.F_UserExpertiseAreas);
            }
            else
            {
                //正在呼叫用户
                _textTitle.text = "正在呼叫用户，请稍后...";
                _textArea.gameObject.SetActive(false);
            }
         
        }

        // The call is placed only after the window has been filled from _info.
        CallExpert();
    }

    void HandlerHeadImgOk(bool succ, object obj)
    {
        if (succ)
        {
            _imgHead.gameObject.SetActive(true);
            _imgHead.sprite = obj as Sprite;
        }
        else
        {
            _imgHead.gameObject.SetActive(false);
        }
    }

    void CallExpert()
    {
        // A successful start changes nothing on screen. A failure shows the returned object as a
        // tip, logs it and closes the window.
        System.Action<bool, object> callback = (bool succ, object obj) =>
        {
            if (succ)
            {
            }
            else
            {
                Tips.Show(string.Concat(obj), 3, null);
                Debug.LogError("呼叫失败" + obj);
                Hide();
            }
        };
        if (DataManager.OrderDto != null)
        {
            // Only type "003" passes the source record's F_AssistOrderId; other types pass an
            // empty string, so only "003" needs usageInfoEntity to be set.
            if (_info.assistanceType == "003")
            {
                ServerManager.StartCall(callback, DataManager.SupportSearchCondition, DataManager.OrderDto, _info.userInfo.F_UniqueCode, _info.assistanceType, _info.usageInfoEntity.F_AssistOrderId);
            }
            else
            {
                ServerManager.StartCall(callback, DataManager.SupportSearchCondition, DataManager.OrderDto, _info.userInfo.F_UniqueCode, _info.assistanceType, "");
            }
        }
        else
        {
            if (_info.assistanceType == "003")
            {
                ServerManager.StartCall(callback, DataManager.SupportSearchCondition, DataManager.OrderDto, _info.userInfo.F_UniqueCode, _info.assistanceType, _info.usageInfoEntity.F_AssistOrderId);
            }
            else
            {
                ServerManager.StartCall(callback, DataManager.SupportSearchCondition, DataManager.OrderDto, _info.userInfo.F_UniqueCode, _info.assistanceType, "");
            }
        }
        
    }

    void HandlerStopCall(bool succ, object obj)
    {
    }
    void ClkBtnRefuse()
    {
        StopCall();
        Hide();
    }

    void StopCall()
    {
        ServerManager.StopCall(HandlerStopCall, _info.userInfo.F_UniqueCode);
    }

    /// <summary>
    /// Runs once per frame. When _t reaches 1 it is reset to 0 and the overshoot is dropped, so
    /// each tick lasts slightly more than a second. Starting from 60, the display reaches 0 and one
    /// more tick brings _timeout to -1, which triggers the timeout after about 61 seconds.
    /// </summary>
    void Update()
    {
        if (_timeout < 0)
        {
            Tips.Show("无人接听", 3, null);
            StopCall();

            Hide();

            return;
        }

        if (_t >= 1)
        {
            _t = 0;
            _timeout--;
            _textTimeout.text = _timeout.ToString();
            return;
        }
        _t += Time.deltaTime;
    }

    public override void Hide()
    {
        base.Hide();
        SoundManager.StopSound(SoundID.Call);
        // Cancels the avatar request that Show registered with the same url and callback.
        ResLoadManager.StopLoadRes(_info.userInfo.F_UserHeaderUrl, HandlerHeadImgOk);
    }
}
