/*
 * Shows a QR code on this object's RawImage encoding a device code and app key, then polls the
 * server with that device code every two seconds. A poll that reports success with a refresh token
 * has the token decrypted, stored on SYServerManager, and starts login. The image stays hidden
 * until the first poll response arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SYLoginByQrcode : MonoBehaviour
{
    private string mQrStr = "";
    private RawImage mRaw;
    private LoginQrCode mLoginQrCode = new LoginQrCode();
    void Start()
    {
        mRaw = GetComponent<RawImage>();
        InitQrCode();
        // InvokeRepeating finds the method by its string name, so renaming WaitForToken silently
        // stops polling; the first call comes after two seconds.
        InvokeRepeating("WaitForToken", 2f, 2f);
    }

    //将设备的数据进行加密
    private void QrCodeEncrypt(LoginQrCode code)
    {
        code.deviceCode = EncryptDecipherTool.Encrypt(code.deviceCode, SYServerManager.mAESKey);
        code.appKey = EncryptDecipherTool.Encrypt(code.appKey, SYServerManager.mAESKey);
        code.eventType = EncryptDecipherTool.Encrypt(code.eventType, SYServerManager.mAESKey);
    }

    private void InitQrCode()
    {
        mRaw.gameObject.SetActive(false);
        // Integer Random.Range excludes its upper bound, so the suffix runs from 1 to 9998, e.g.
        // "id_42".
        mLoginQrCode.deviceCode = SystemInfo.deviceUniqueIdentifier + "_" + (uint)Random.Range(1, 9999);
        mLoginQrCode.appKey = SYServerManager.mAppKey;

        // The JSON of mLoginQrCode is the QR payload, and its deviceCode is the key each poll
        // sends.
        mQrStr = JsonUtility.ToJson(mLoginQrCode);
        CreatQR.CreatQrToRaw(mQrStr, mRaw, new Vector2(256, 256));
    }

    public void WaitForToken()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>()
        {
            { "deviceCode", mLoginQrCode.deviceCode }
        };
        //获取二维码返回数据
        Debug.Log("二维码界面心跳");
        ServerMessManager.Ins.GetQrData(dic, res =>
        {
            QrcodeRequestInfo info = JsonUtility.FromJson<QrcodeRequestInfo>(res);
            // The first response only reveals the image and ignores any token; login can start
            // only from later responses.
            if (mRaw.gameObject.activeSelf == false)
            {
                mRaw.gameObject.SetActive(true);
            }
            else
            {
                if (info.state == "success" && info.data.refreshToken != null)
                {
                    UIManagerOld.Ins.ShowTips("请求登录中", -1);
                    // The token arrives encrypted and is decrypted with the same AES key used
                    // elsewhere in this class.
                    SYServerManager.Ins.RefreshToken = EncryptDecipherTool.Decipher(info.data.refreshToken, SYServerManager.mAESKey);
                    SYLoadManager.Ins.LoginEvent();
                }
            }
        });
    }

    void Update()
    {

    }

    public void UplaodToken()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>()
        {
            { "deviceCode", mLoginQrCode.deviceCode },
            { "accessToken", "00" },
            { "refreshToken", "REFRESH_TOKEN_PLACEHOLDER" },
            { "userCode", "00" }
        };
        string url = "http://203.0.113.10:9990/InterfaceManage/DataCtrl/UploadQrData?" +
            "deviceCode=" + mLoginQrCode.deviceCode +
            "&appKey=00" +
            "&accessToken=00" +
            "&refreshToken=REFRESH_TOKEN_PLACEHOLDER" +
            "&userCode=00";
        Debug.Log("请求地址：" + url);
        ServerMessManager.Ins.HttpTest(url, 1);
    }
}
