/*
 * Shows the progress and outcome of a video upload. Show resets the slider and fills in the order
 * number and file path from SYVideoUpload's static fields. Listeners added in OnEnable and removed
 * in OnDisable drive the slider, and on the result event they alert and hide the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIUploadVideoToJalvoria : UIBase
{
    public const string NAME = "UIUploadVideoToJalvoria";

    private Text _textName;
    private Text _textId;
    private Slider _slider;
    private Button _btnClose;

    private void Awake()
    {
        _textName = transform.FindInChildren("TextName").GetComponent<Text>();
        _textId = transform.FindInChildren("TextId").GetComponent<Text>();
        _slider = transform.FindInChildren("Slider").GetComponent<Slider>();
        _btnClose = transform.FindInChildren("BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
    }

    public override void Show(object obj = null)
    {

        base.Show(obj);

        _slider.value = 0;
        _textId.text = "订单 " + SYVideoUpload.srvNo;
        _textName.text = SYVideoUpload.filePathUpload;
    }

    private void ClkBtnClose()
    {
        Hide();
    }
    private void OnDisable()
    {
        // Each enable adds exactly one registration per event and each disable removes it, so a
        // hidden panel never reacts to upload events.
        EventCenter.RemoveEventListener("UploadVideo_To_Jalvoria_Progress", HandlerProgress);
        EventCenter.RemoveEventListener("UploadVideo_To_Jalvoria_Result", HandlerResult);
    }
    private void OnEnable()
    {
        EventCenter.AddEventListener("UploadVideo_To_Jalvoria_Progress", HandlerProgress);
        EventCenter.AddEventListener("UploadVideo_To_Jalvoria_Result", HandlerResult);
    }

    private void HandlerProgress(object obj)
    {
        // The payload is unboxed straight to float, so the progress event must send a boxed float;
        // any other type throws InvalidCastException.
        _slider.value = (float)obj;
    }
    private void HandlerResult(object obj)
    {
        // Any non-null result counts as success, and null means failure.
        if (obj != null)
        {
            Alert.Show("上传完成");
        }
        else
        {
            Alert.Show("上传失败");
        }
        Hide();
    }
}
