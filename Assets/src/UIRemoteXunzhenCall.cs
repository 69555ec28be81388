/*
 * Waiting screen shown after a help request is published. Show plays the call sound and shows the
 * user's name. It starts loading the head image, resets a 60-second countdown and publishes the
 * request, attaching the current order if one exists. Update ticks the countdown about once a
 * second. Below zero, it hides the screen and cancels the request, which is the same path the
 * refuse button takes. A successful publish reply copies the match's UsingMark and RoomId onto the
 * current user. A failed reply shows an alert and hides. Hide stops the sound and the pending
 * head-image load.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 远程巡诊，远程巡诊渔场沟通中
/// </summary>
public class UIRemoteXunzhenCall : UIBase
{
    public const string NAME = "UIRemoteXunzhenCall";
    /// <summary>
    /// Starting value of the countdown, in seconds.
    /// </summary>
    private const int MaxTime = 60;
    private int _timeout;
    private Image _imgHead;
    private Text _textName;
    
    private Text _textQuestion;
    private Button _btnRefuse;
    private Text _textTimeout;
    private bool canCheck;
    private void Awake()
    {
        _textTimeout = TransformEx.FindInChildren(transform, "TextTimeout").GetComponent<Text>();
        _btnRefuse = TransformEx.FindInChildren(transform, "BtnRefuse").GetComponent<Button>();
        _btnRefuse.onClick.AddListener(ClkBtnRefuse);
        _textName = TransformEx.FindInChildren(transform, "TextName").GetComponent<Text>();
        _textQuestion = TransformEx.FindInChildren(transform, "TextQuestion").GetComponent<Text>();
        _imgHead = TransformEx.FindInChildren(transform, "ImgHead").GetComponent<Image>();
    }


    public override void Show(object obj = null)
    {
        base.Show(obj);
        SoundManager.PlaySound(SoundID.Call);
        _textName.text = DataManager.userInfo.F_UserName;
        // The head stays hidden until HandlerHeadImgOk receives a sprite.
        _imgHead.gameObject.SetActive(false);
        ResLoadManager.LoadRes(DataManager.userInfo.F_UserHeaderUrl, HandlerHeadImgOk, ResType.Texture);
        _timeout = MaxTime;
        _textTimeout.text = _timeout.ToString();
        // Resets the sub-second accumulator that Update uses to time each tick.
        _t = 0;

        PreemptCall();
    }

    private void HandlerHeadImgOk(bool succ, object obj)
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
    //发布订单
    private void PreemptCall()
    {
        // The order is optional; with none attached, null is sent in its place.
        if (DataManager.OrderDto == null)
        {
            ServerManager.PublishHelpMsg(DataManager.SupportSearchCondition, null, HandlerWaitForHelp);
        }
        else
        {
            ServerManager.PublishHelpMsg(DataManager.SupportSearchCondition, DataManager.OrderDto, HandlerWaitForHelp);
        }
    }

    private void ClkBtnRefuse()
    {
        Hide();
        ServerManager.PublishHelpMsgCancle(HandlerWaitForHelpCancle);
    }

    private float _t;

    private void Update()
    {
        // Starting from 60, the label reaches 0 after about 60 seconds. The next tick makes
        // _timeout -1 and triggers the cancel.
        if (_timeout < 0)
        {
            Hide();
            ServerManager.PublishHelpMsgCancle(HandlerWaitForHelpCancle);
            return;
        }

        // Time adds up until it passes 1 second; the decrement happens on the following frame, so
        // each tick lasts slightly over a second.
        if (_t < 1)
        {
            _t += Time.deltaTime;
        }
        else
        {
            _t = 0;
            _timeout--;
            _textTimeout.text = _timeout.ToString();
        }
    }

    public override void Hide()
    {
        base.Hide();
        SoundManager.StopSound(SoundID.Call);
        // Stops the head-image load so its callback does not arrive after the screen is hidden.
        ResLoadManager.StopLoadRes(DataManager.userInfo.F_UserHeaderUrl, HandlerHeadImgOk);
    }

    private void HandlerWaitForHelpCancle(bool succ, object obj)
    {
        if (succ)
        {
            Debug.LogError("取消巡诊成功");
        }
        else
        {
            Debug.LogError("取消巡诊失败" + obj);
        }
    }

    private void HandlerWaitForHelp(bool succ, object obj)
    {
        if (succ)
        {
            UserInfo matchedInfo = obj as UserInfo;
            // Only these two fields of the matched user are copied onto the current user.
            DataManager.userInfo.F_UsingMark = matchedInfo.F_UsingMark;
            DataManager.userInfo.F_RoomId = matchedInfo.F_RoomId;
        }
        else
        {
            Debug.LogError(DataManager.userInfo.F_UniqueCode + ":" + obj);
            Alert.Show("" + obj);
            // On failure the screen closes without sending a cancel request.
            Hide();
        }
    }
}
