/*
 * Scans QR codes from the camera. Show hides the background and runs a camera-permission check;
 * once permission is granted, it shows the camera view and starts scanning one frame later.
 * StartScan polls every 0.75 seconds and passes the first non-null result to a server lookup,
 * whose reply opens UIScanProductResult. Hide closes the camera view and stops every coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;
using ZXing;
/// <summary>
/// 二维码扫描界面
/// </summary>
public class UIScan : UIBase
{
    public const string NAME = "UIScan";
    private Button _btnClose;
    
    GameObject _goBg;

    QRcodeScanning _QRCodeScanning;
    RectTransform _rectScan;

    private void Awake()
    {
        _btnClose = TransformEx.FindInChildren(transform, "BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _goBg = TransformEx.FindInChildren(transform, "bg").gameObject;
        _QRCodeScanning = _goBg.AddComponent<QRcodeScanning>();
        _QRCodeScanning.mRectTran = TransformEx.FindInChildren(transform, "ImgScan") as RectTransform;
    }
    private void ClkBtnClose()
    {
        UIManager.Show(UIUserMenu.NAME);
        Hide();
    }
    public override void Show(object obj = null)
    {
        base.Show(obj);
        List<string> permissions = new List<string>();
        permissions.Add(Permission.Camera);

        System.Action request = () =>
        {
            ARCommon.ShowCamView();
            StartCoroutine(DelayShow());
        };
        _goBg.SetActive(false);
        StartCoroutine(PermissionUtil.Check(permissions, request));
    }
    IEnumerator DelayShow()
    {
        // Waits one frame after the camera view is shown before revealing the background and
        // scanning.
        yield return 0;
        _goBg.SetActive(true);
        StartCoroutine(StartScan());
    }
    public override void Hide()
    {
        ARCommon.HideCamView();
        StopAllCoroutines();
        base.Hide();
    }

    IEnumerator StartScan()
    {
        // canQRCode keeps decodes from overlapping. If one decode takes about 2 seconds, the ticks
        // at 0.75 and 1.5 seconds are skipped, and the next decode starts only after it reports
        // back.
        bool canQRCode = true;
        bool bScan = false;
        while(!bScan)
        {
            yield return new WaitForSeconds(0.75f);
            if (canQRCode)
            {
                canQRCode = false;
                StartCoroutine(_QRCodeScanning.GetQRCode((result) =>
                {
                    canQRCode = true;
                    if (result != null)
                    {
                        Debug.LogError("-------------" + result);
                        bScan = true;
                        ShowResult(result);
                    }
                }));
            }
        }

        
    }
    private void HandlerScanResult(bool succ, object obj)
    {
        // succ is not checked: the panel closes and whatever obj came back is passed on. The
        // result panel shows a non-ScanData object as plain text.
        Hide();
        UIManager.Show(UIScanProductResult.NAME, obj);
    }
    private void ShowResult(string result)
    {
        // Stops the polling loop and any pending decode before the server call.
        StopAllCoroutines();
        Debug.Log("二维码扫描结果：" + result);
        JalvoriaServerManager.GetScanResult(result, HandlerScanResult);
    }
}
