/*
 * Shows the outcome of a QR scan passed to Show. A ScanData object turns on the real marker and
 * lists its fields; anything else turns on the fake marker and shows the object as text. The two
 * buttons close this panel and open either scanning again or the user menu.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 二维码扫描结果界面
/// </summary>
public class UIScanProductResult : UIBase
{
    public const string NAME = "UIScanProductResult";
    private Button _btnClose;
    private GameObject _goReal;
    private GameObject _goFake;
    private Text _textNum;
    private Text _textDesc;
    private Button _btnGotoScan;

    private void Awake()
    {
        _btnClose = TransformEx.FindInChildren(transform, "BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _goReal = TransformEx.FindInChildren(transform, "ImgReal").gameObject;
        _goFake = TransformEx.FindInChildren(transform, "ImgFake").gameObject;
        _textNum = TransformEx.FindInChildren(transform, "TextNum").GetComponent<Text>();
        _textDesc = TransformEx.FindInChildren(transform, "TextDesc").GetComponent<Text>();
        _btnGotoScan = TransformEx.FindInChildren(transform, "BtnGotoScan").GetComponent<Button>();
        _btnGotoScan.onClick.AddListener(ClkBtnGotoScan);
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);
        ScanData scanData = obj as ScanData;
        if (scanData == null)//没有扫描到智造码 展示解析到的其他二维码
        {
            _goFake.SetActive(true);
            _goReal.SetActive(false);
            // Appending "" turns the object into its string, and turns a null obj into an empty
            // string.
            string scanResult = obj + "";

            _textNum.text = "";
            _textDesc.text = scanResult;
        }
        else
        {
            _goFake.SetActive(false);
            _goReal.SetActive(true);
            // Each field is labelled by name on its own line, with no line break after the final
            // message field.
            string text = "";
            text += ("productType:" + scanData.productType + "\r\n");
            text += ("materialName:" + scanData.materialName + "\r\n");
            text += ("factory:" + scanData.factory + "\r\n");
            text += ("materialCode:" + scanData.materialCode + "\r\n");
            text += ("time:" + scanData.time + "\r\n");
            text += ("productflowcode:" + scanData.productflowcode + "\r\n");
            text += ("updatetime:" + scanData.updatetime+ "\r\n");
            text += ("message:" + scanData.message);
            _textDesc.text = text;
        }
    }

    private void ClkBtnGotoScan()
    {
        Hide();
        UIManager.Show(UIScan.NAME);
    }
    private void ClkBtnClose()
    {
        Hide();
        UIManager.Show(UIUserMenu.NAME);
    }
}
