/*
 * Plain data holders for QR-code login: a request reply wrapping a state, message and data block
 * of device code, app key and tokens, the content of the login QR code, and a standalone token
 * set.
 */
using System;

//扫码请求返回信息
class QrcodeRequestInfo
{
    public string state = "error";
    public string message = "";
    public QrcodeRequestData data = new QrcodeRequestData();
}

//扫码请求返回数据
[Serializable]
class QrcodeRequestData
{
    public int requestCount;
    public string deviceCode = "";
    public string appKey = "";
    public string accessToken = "";
    public string refreshToken = "";
    public string userCode = "";
}

//登录二维码内容
[Serializable]
class LoginQrCode
{
    public string deviceCode;
    public string appKey;
    public string eventType = "baiduAR";
}

class EviToken
{
    public string accessToken;
    public string refreshToken;
    public string userCode;
}
