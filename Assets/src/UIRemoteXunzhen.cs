/*
 * Entry form for a remote inspection request. It holds a question input, attaches or detaches a
 * repair order stored in DataManager.OrderDto, and has a call button. The order number, order type
 * and toggle-button label are refreshed on every Show. They are also refreshed whenever
 * "Refresh_JiaGuaDingDan" fires while the form is enabled. The call button opens
 * UIRemoteXunzhenCall and passes it the question text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRemoteXunzhen : UIBase
{
    public const string NAME = "UIRemoteXunzhen";
    private Button _btnClose;
    private Button _btnCall;
    private Button _btnJiaGuaDingDan;
    private Text _textJiaGuaId;
    private Text _textJiaGuaType;
    private Text _textBtnJiaGuaDingDan;
    private InputField _inputQuestion;

    private void Awake()
    {
        _btnClose = TransformEx.FindInChildren(transform, "BtnClose").GetComponent<Button>();
        _btnCall = TransformEx.FindInChildren(transform, "BtnCall").GetComponent<Button>();
        _btnJiaGuaDingDan = TransformEx.FindInChildren(transform, "BtnJiaGuaDingDan").GetComponent<Button>();
        _textJiaGuaId = TransformEx.FindInChildren(transform, "TextJiaGuaId").GetComponent<Text>();
        _textJiaGuaType = TransformEx.FindInChildren(transform, "TextJiaGuaType").GetComponent<Text>();

        _btnCall.onClick.AddListener(ClkBtnCall);
        _btnClose.onClick.AddListener(ClkBtnClose);
        _btnJiaGuaDingDan.onClick.AddListener(ClkBtnJiaGuaDingDan);
        // The toggle button's label is the first Text among its children; the refresh rewrites it.
        _textBtnJiaGuaDingDan = _btnJiaGuaDingDan.GetComponentInChildren<Text>();
        _inputQuestion = TransformEx.FindInChildren(transform, "InputQuestion").GetComponent<InputField>();
    }

    private void OnEnable()
    {
        EventCenter.AddEventListener("Refresh_JiaGuaDingDan", RefreshTransPanelJiaGuaDingDan);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("Refresh_JiaGuaDingDan", RefreshTransPanelJiaGuaDingDan);
    }

    /// <summary>
    /// The argument is unused; it defaults to null so the method can be called directly as well as
    /// from the event.
    /// </summary>
    private void RefreshTransPanelJiaGuaDingDan(object obj = null)
    {
        if (DataManager.OrderDto == null)
        {
            _textJiaGuaId.text = "订单编号：-";
            _textJiaGuaType.text = "订单类型：-";
            _textBtnJiaGuaDingDan.text = "关联维修订单";
        }
        else
        {
            _textJiaGuaId.text = "订单编号：" + DataManager.OrderDto.srvNo;
            _textJiaGuaType.text = "订单类型：" + DataManager.OrderDto.processTypeDesc;
            _textBtnJiaGuaDingDan.text = "取消关联订单";
        }
    }

    private void ClkBtnJiaGuaDingDan()
    {
        // One button toggles the order. If an order is attached it is cleared and the labels are
        // refreshed at once; otherwise the order picker opens.
        if (DataManager.OrderDto != null)
        {
            DataManager.ClearOrderDTO();
            RefreshTransPanelJiaGuaDingDan();
        }
        else
        {
            UIManager.Show("UIJiaGuaDingDan");
        }
    }

    private void ClkBtnCall()
    {
        // The shown UIRemoteXunzhenCall.Show hands this argument only to base.Show.
        UIManager.Show("UIRemoteXunzhenCall", _inputQuestion.text);
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);
        // Each opening starts with an empty question.
        _inputQuestion.text = "";
        RefreshTransPanelJiaGuaDingDan();
    }

    private void ClkBtnClose()
    {
        Hide();
    }
}
