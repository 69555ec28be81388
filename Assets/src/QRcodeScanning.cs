/*
 * Captures the screen area under a UI RectTransform and decodes a QR code from it with ZXing.
 * Start and ResetRect work out the capture rectangle and an RGBA32 texture of the same size once
 * layout has given the transform a size. GetQRCode must run as a coroutine after that setup; it
 * copies the screen pixels into the texture and passes the decoded text, or null, to the callback.
 */
using System;
using System.Collections;
using ZXing;

using UnityEngine;
using UnityEngine.UI;


[AddComponentMenu("Zxing/QRcodeScanning")]
public class QRcodeScanning : MonoBehaviour
{
    public RectTransform mRectTran;
    Texture2D mTexture;
    Rect mRect;

    [Header("测试图片"), SerializeField]
    RawImage mTestImg;

    private BarcodeReader barcodeReader = new BarcodeReader();


    void Start()
    {
        StartCoroutine(OnUIInitFinish());
    }
    public void ResetRect()
    {
        StartCoroutine(OnUIInitFinish());
    }

    /// <summary>
    /// 等待UI加载完毕刷新截屏区域
    /// mRectTran.rect.x 返回为0. 但是高度和宽度是有的
    /// </summary>
    /// <returns></returns>
    IEnumerator OnUIInitFinish()
    {
        // The size stays zero until UI layout has run, and building the texture before then would
        // give an empty capture area.
        yield return new WaitUntil(() => mRectTran.rect.size.x > 0);

        var worldPos = mRectTran.transform.position; //UI维度转向世界
        // The transform's position is taken as the rect's centre in screen pixels, so half the
        // size is subtracted to get the bottom-left corner; e.g. centre (500,300) with size
        // 200x100 gives (400,250).
        var target = new Vector2(worldPos.x - mRectTran.rect.size.x / 2, worldPos.y - mRectTran.rect.size.y / 2);
        //设置截屏范围
        mRect = new Rect((int)target.x, (int)target.y, (int)mRectTran.rect.size.x, (int)mRectTran.rect.size.y);
        //创建贴图
        mTexture = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.RGBA32, false);
    }

    /// <summary>
    /// 获取二维码
    /// </summary>
    /// <param name="callBack"></param>
    /// <returns></returns>
    public IEnumerator GetQRCode(Action<string> callBack)
    {
        // ReadPixels must run after rendering has finished, or it copies an incomplete frame.
        yield return new WaitForEndOfFrame();//等待直到所有的摄像机渲染完毕。
        //二维码截取
        mTexture.ReadPixels(mRect, 0, 0);
        // Apply uploads the pixels so the optional test image displays the capture.
        mTexture.Apply();
        if (mTestImg != null)
        {
            mTestImg.texture = mTexture;
        }

        //解析 - 在这里灵活选择返回解析后的信息的时机
        Result result = barcodeReader.Decode(mTexture.GetPixels32(),mTexture.width,mTexture.height);
        //保证有响应
        if (!ReferenceEquals(result, null))
        {
            callBack?.Invoke(result.Text);
        }
        else
        {
            // The callback is still called when nothing decodes, so callers can tell a failed scan
            // from no response.
            callBack?.Invoke(null);
        }
    }
}
