/*
 * Drives an incoming-call panel that rings, shows the caller and counts down before refusing on
 * its own. Show copies the asker fields of DataManager.userInfo into _info, restarts the
 * countdown, and starts the ring and the avatar load. Update then ticks the countdown and calls
 * ClkBtnRefuse once it drops below zero. Both buttons hide the panel first and then send a server
 * request chosen by F_UsingMark. Hide stops the ring and cancels the avatar load that Show
 * registered.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAnswerBase : UIBase
{
    /// <summary>
    /// Countdown length in ticks. Each tick takes at least one second in Update, so from 60 the
    /// panel refuses after 61 ticks, as the value goes from 60 down to -1.
    /// </summary>
    private const int MaxTime = 60;
    private int _timeout;
    /// <summary>
    /// Seconds gathered since the last tick. It is reset to zero rather than reduced by one, so the
    /// overshoot of each tick is dropped.
    /// </summary>
    private float _t;
    private Image _imgHead;
    private Text _textName;
    private Text _textTitle;
    private Text _textCompany;
    private Text _textArea;
    /// <summary>
    /// Caller details, copied from the asker fields on each Show. Its header URL is also the key
    /// Hide uses to cancel the avatar load.
    /// </summary>
    private UserInfo _info = new UserInfo();
    private Button _btnRefuse;
    private Button _btnAnswer;
    private Text _textTimeout;
    private bool canCheck;

    /// <summary>
    /// Both buttons get their listeners here, and Awake runs only once, so repeated Show calls
    /// never add a second handler.
    /// </summary>
    void Awake()
    {
        _textTimeout = transform.FindInChildren("TextTimeout").GetComponent<Text>();
        _btnRefuse = transform.FindInChildren("BtnRefuse").GetComponent<Button>();
        _btnAnswer = transform.FindInChildren("BtnAnswer").GetComponent<Button>();
        _btnRefuse.onClick.AddListener(ClkBtnRefuse);
        _btnAnswer.onClick.AddListener(ClkBtnAnswer);
        _textName = transform.FindInChildren("TextName").GetComponent<Text>();
        _textArea = transform.FindInChildren("TextArea").GetComponent<Text>();
        _textCompany = transform.FindInChildren("TextCompany").GetComponent<Text>();
        _imgHead = transform.FindInChildren("ImgHead").GetComponent<Image>();
        _textTitle = transform.FindInChildren("TextTitle").GetComponent<Text>();
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);
        SoundManager.PlaySound(SoundID.Call);
        _info.F_UserCompany = DataManager.userInfo.F_AskerCompany;
        _info.F_UserDepartment = DataManager.userInfo.F_AskerDepartment;
        _info.F_UserHeaderUrl = DataManager.userInfo.F_AskerHeaderUrl;
        _info.F_UserName = DataManager.userInfo.F_AskerName;
        _info.F_UniqueCode = DataManager.userInfo.F_AskerAccount;
        // Restarting here lets a reused panel count from 60 again. The first display shows the
        // bare number; later ticks show the refuse label.
        _timeout = MaxTime;
        _textTimeout.text = _timeout.ToString();
        _t = 0;
        canCheck = true;
        // The avatar stays hidden until HandlerHeadImgOk reports a successful load.
        _imgHead.gameObject.SetActive(false);
        ResLoadManager.LoadRes(_info.F_UserHeaderUrl, HandlerHeadImgOk, ResType.Texture);
        _textName.text = _info.F_UserName;
        // Only a plain incoming call gets the first title; any other mark, including an invite,
        // gets the second.
        if (DataManager.userInfo.F_UsingMark == UserMark.BeCalled)
        {
            _textTitle.text = $"请求与您通话...";
        }
        else
        {
            _textTitle.text = $"邀请您进入通话...";
        }
        //公司
        if (!string.IsNullOrEmpty(_info.F_UserCompany))
        {
            _textCompany.gameObject.SetActive(true);
            _textCompany.text = $"{DataManager.GetDescOfDivision(_info.F_UserCompany)}/{DataManager.GetDescOfOrg(_info.F_UserCompany, _info.F_UserDepartment)}";
        }
        else
        {
            _textCompany.gameObject.SetActive(false);
        }
        _textArea.gameObject.SetActive(false);
    }

    private void HandlerHeadImgOk(bool succ, object obj)
    {
        // The as cast leaves the sprite null if the loaded object is not a Sprite. A failed load
        // keeps the avatar hidden.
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

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable ties the cancel listener to the panel being
    /// enabled.
    /// </summary>
    private void OnEnable()
    {
        EventCenter.AddEventListener("Msg_Other_Cancle_Call", OtherRefuseMsg);
    }



    private void OnDisable()
    {
        EventCenter.RemoveEventListener("Msg_Other_Cancle_Call", OtherRefuseMsg);
    }

    /// <summary>
    /// Runs when the other side cancels. It shows the payload as a tip and hides the panel without
    /// sending a refusal.
    /// </summary>
    private void OtherRefuseMsg(object obj)
    {
        Tips.Show(obj as string, 3);
        Hide();
    }

    /// <summary>
    /// 拒绝回调
    /// </summary>
    private void ClkBtnRefuse()
    {
        // Invites are refused with the room id alone; other calls also use the room id, through a
        // different request.
        Hide();
        if (DataManager.userInfo.F_UsingMark == UserMark.BeCalled_Invite)
        {
            ServerManager.RefuseInvite(HandlerRefuseInvite, DataManager.userInfo.F_RoomId);
        }
        else
        {
            ServerManager.RefuseCall(HandlerRefuseCall, DataManager.userInfo.F_RoomId);
        }
    }

    private void HandlerAcceptCall(bool succ, object obj)
    {
        // On failure, the connecting tip shown by ClkBtnAnswer is removed; on success it is left
        // in place.
        if (!succ)
        {
            Tips.Hide();
            Debug.LogError("接受呼叫失败" + obj);
            return;
        }
        Debug.LogError("接受呼叫succ");
    }
    //接受邀请进入通话
    private void HandlerAcceptInviteCall(bool succ, object obj)
    {

    }
    /// <summary>
    /// 接听回调
    /// </summary>
    private void ClkBtnAnswer()
    {
        Hide();
        Tips.Show("正在建立通话");
        if (DataManager.userInfo.F_UsingMark == UserMark.BeCalled_Invite)
        {
            ServerManager.AcceptInvite(HandlerAcceptInviteCall, DataManager.userInfo.F_RoomId);
        }
        else
        {
            // A direct call is accepted with the caller's account, taken from F_AskerAccount, plus
            // the room id.
            ServerManager.AcceptCall(HandlerAcceptCall, _info.F_UniqueCode, DataManager.userInfo.F_RoomId);
        }
    }

    void Update()
    {
        // Once the countdown passes zero, the call is refused as if the refuse button were
        // pressed.
        if (_timeout < 0)
        {
            ClkBtnRefuse();
            return;
        }
        // Example: at 60 fps, _t reaches 1 after about 60 frames. _timeout then drops from 60 to
        // 59, and that frame adds no time.
        if (_t >= 1)
        {
            _t = 0;
            _timeout--;
            _textTimeout.text = "拒绝(" + _timeout + ")";
            return;
        }

        _t += Time.deltaTime;
    }

    private void HandlerRefuseCall(bool succ, object obj)
    {
        if (!succ)
        {
            Debug.LogError("拒绝接听失败:" + obj);
            return;
        }
        Debug.LogError("拒绝接听成功");
    }

    private void HandlerRefuseInvite(bool succ, object obj)
    {
        if (!succ)
        {
            Debug.LogError("拒绝邀请失败:" + obj);
            return;
        }
        Debug.LogError("拒绝邀请成功");
    }

    public override void Hide()
    {
        base.Hide();
        SoundManager.StopSound(SoundID.Call);
        // Uses the same URL and callback that Show passed to LoadRes.
        ResLoadManager.StopLoadRes(_info.F_UserHeaderUrl, HandlerHeadImgOk);
    }
}
