/*
 * Wraps the backend HTTP API as static methods that each build a URL, form or JSON body and pass
 * it to one of three coroutine helpers, all started on the single MonoBehaviour stored in Awake.
 * Each helper adds the shared static mAccessToken as the X-Auth-Token header and sends with a
 * Time_Out_New-second timeout. It then unwraps the RequestDataJalvoria<T> envelope and reports
 * through callback(bool, object): true with the typed data when result is 1, otherwise false with
 * the server message or the transport error text. An HTTP error containing 401 on any URL except
 * the refresh endpoint starts RefToken, which stores a freshly decrypted access token. A 401 on
 * the refresh itself shows a disconnect alert that leads back to login. Awake must have run before
 * any request is made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class JalvoriaServerManager : MonoBehaviour {
    //网络请求超时
    private static int Time_Out_New = 5;

    //appKey
    public static string mAppKey = AppSettings.Get("appKey", "YOUR_APP_KEY");

    //密钥
    private static string mAppSecurity = AppSettings.Get("appSecret", "YOUR_APP_SECRET");

    //aes加密秘钥
    public static string mAESKey = AppSettings.Get("aesKey", "YOUR_AES_KEY");

    //应用标识
    private static string mEviapp = AppSettings.Get("authCode", "YOUR_AUTH_CODE");

    //单例
    private static JalvoriaServerManager _instance;

    //域名Url
    private static string HttpDomName = AppSettings.Get("portalUrl", "https://api.example/external");

    //accessToken
    public static string mAccessToken;

    //刷新accessToken
    public static string mRefreshToken = "YOUR_REFRESH_TOKEN";

    /// <summary>
    /// The helpers compare request URLs against this path, so a 401 from the refresh call itself
    /// never starts another refresh.
    /// </summary>
    private const string RefTokenUrl = "/upms/oauth/token/byRefreshToken";

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Hashes the string's bytes in the platform default encoding and returns lowercase hex, two
    /// digits per byte, so the 16-byte MD5 always gives 32 characters; a hash byte 0x0A becomes
    /// "0a".
    /// </summary>
    private static string Md5Sum(string s)
    {
        byte[] hash = MD5.Create().ComputeHash(Encoding.Default.GetBytes(s));
        var sb = new StringBuilder();

        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("x2"));
        }

        return sb.ToString();
    }

    /// <summary>
    /// 账号密码登录
    /// </summary>
    /// <param name="name"></param>
    /// <param name="password"></param>
    /// <param name="callback"></param>
    public static void LoginByEvi(string name, string password, Action<bool, object> callback)
    {
        string url = "/upms/oauth/token/byPassword";
        password = Md5Sum(password);
        var dic = new Dictionary<string, string>
        {
            { "appKey", mAppKey },
            { "appSecret", mAppSecurity },
            { "username", name },
            { "password", password }
        };
        SYWebRequestPost<TokenData>(HttpDomName + url, dic, callback);
    }

    /// <summary>
    /// 获取工单列表
    /// </summary>
    /// <param name="type"></param>
    /// <param name="callback"></param>
    /// <param name="current"></param>
    /// <param name="size"></param>
    public static void GetEviOrder(int type, Action<bool, object> callback, int current = 1, int size = 20)
    {
        // current and size go straight into the query, so the defaults ask for page 1 with 20
        // entries; type is sent as orderClass.
        string url = $@"{HttpDomName}/portal/arexpert/ar/order/evi/bySrvEngineer?orderClass={type}&current={current}&size={size}";
        SYWebRequestGet<List<OrderDTO>>(url, callback);
    }

    /// <summary>
    /// 获取移动端 工单列表
    /// </summary>
    /// <param name="type"></param>
    /// <param name="callback"></param>
    /// <param name="current"></param>
    /// <param name="size"></param>
    public static void GetMobileOrder(int type, Action<bool, object> callback, int current = 1, int size = 20)
    {
        // Same paging and response type as GetEviOrder, against the mobile order path.
        string url = $@"{HttpDomName}/portal/arexpert/ar/order/mobile/bySrvEngineer?orderClass={type}&current={current}&size={size}";
        SYWebRequestGet<List<OrderDTO>>(url, callback);
    }

    /// <summary>
    /// 扫二维码要判断是什么类型
    /// </summary>
    /// <param name="_qrcode"></param>
    /// <param name="callback"></param>
    public static void GetScanResult(string _qrcode, Action<bool, object> callback)
    {
        string lon = "116.39";
        string lat = "39.91";
        string adr = "北京";
        // The QR content is percent-escaped so characters such as & or = cannot split it into
        // extra query fields; lon, lat and address are fixed values appended without escaping.
        string url = $"{HttpDomName}/portal/arexpert/ar/qrcode/scan?qrcode=" + EscapeQuery(_qrcode) + "&lon=" + lon + "&lat=" + lat + "&address=" + adr;
        SYWebRequestGet<ScanData>(url, callback);
    }

    /// <summary>
    /// 和Ai聊天
    /// </summary>
    /// <param name="str"></param>
    /// <param name="callback"></param>
    public static void GetAIChat(string str, Action<bool, object> callback)
    {
        string url = HttpDomName + "/portal/arexpert/ar/ai";
        // The body is built by hand, so the question passes through EscapeJson to keep quotes and
        // newlines from breaking the JSON: say "hi" becomes say \"hi\" inside the string. A null
        // question concatenates as an empty string, and sessionId is always the same constant.
        string param = "{ \"question\":\"" + EscapeJson(str) + "\",\"sessionId\":\"test\"}";

        Debug.Log("ai:请求url=" + url);
        Debug.Log("ai:请求json=" + param);
        SYWebRequestPost<ChatData>(url, param, callback);
    }

    //转义查询参数值
    private static string EscapeQuery(string s)
    {
        // Null passes through unchanged, so a null id ends up as an empty parameter value;
        // otherwise reserved characters are percent-encoded, e.g. "a b&c" becomes "a%20b%26c".
        return s == null ? s : Uri.EscapeDataString(s);
    }

    //转义json字符串内容
    private static string EscapeJson(string s)
    {
        // Null and empty input are returned as they are.
        if (string.IsNullOrEmpty(s))
        {
            return s;
        }
        var sb = new StringBuilder();
        foreach (char c in s)
        {
            switch (c)
            {
                case '\\': sb.Append("\\\\"); break;
                case '"': sb.Append("\\\""); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (c < ' ')
                    {
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        sb.Append(c);
                    }
                    break;
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// 获取用户基本信息
    /// </summary>
    /// <param name="callback"></param>
    public static void GetUserInfo(Action<bool, object> callback)
    {
        SYWebRequestGet<JalvoriaUserInfo>(HttpDomName + "/portal/arexpert/ar/expert/user/base", callback);
    }

    /// <summary>
    /// 获取所有支持的服务领域
    /// </summary>
    /// <param name="callback"></param>
    public static void AreasOfExpertise(Action<bool, object> callback)
    {
        SYWebRequestGet<List<AreasDTO>>(HttpDomName + "/portal/arexpert/ar/expert/def/areas", callback);
    }

    /// <summary>
    /// 获取机器状态
    /// </summary>
    /// <param name="id">机器序列号</param>
    /// <param name="callback"></param>
    public static void GetRtData(string id, Action<bool, object> callback)
    {
        string url = "/portal/arexpert/ar/rtdata";

        SYWebRequestGet<RTDataDTO>(HttpDomName + url + "?machineId=" + EscapeQuery(id), callback);
    }

    /// <summary>
    /// 上传被标记视频的本地路径
    /// </summary>
    /// <param name="id"></param>
    /// <param name="path"></param>
    /// <param name="callback"></param>
    public static void SetVoidPath(string id, string path, Action<bool, object> callback)
    {
        string url = HttpDomName + "/portal/arexpert/ar/order/video/upload/path";

        var dic = new Dictionary<string, string>
        {
            { "srvNo", id },
            { "videoPath", path }
        };
        // The callback's success value is the bool parsed from the envelope's data field.
        SYWebRequestPost<bool>(url, dic, callback);
    }

    /// <summary>
    /// 获取各事业部
    /// </summary>
    /// <param name="callback"></param>
    public static void GetDivision(Action<bool, object> callback)
    {
        string url = "/portal/arexpert/ar/expert/def/division";

        SYWebRequestGet<List<JalvoriaDivisionDTO>>(HttpDomName + url, callback);
    }

    /// <summary>
    /// 根据事业部id 获取所有组织
    /// </summary>
    /// <param name="divisionId"></param>
    /// <param name="callback"></param>
    public static void GetDivisionOrg(string divisionId, Action<bool, object> callback)
    {
        string url = "/portal/arexpert/ar/expert/def/division/org";

        SYWebRequestGet<List<JalvoriaOrgDefDTO>>(HttpDomName + url + "?divisionId=" + EscapeQuery(divisionId), callback);
    }

    /// <summary>
    /// 与服务器断开连接
    /// </summary>
    private static void CheckEviTokenTimeout()
    {
        Action okAction = () =>
        {
            Tips.Hide();
            UIManager.HideAll();
            UIManager.Show("UILogin", null);
        };
        MsgPolling.GetInstance().StopAllCoroutines();
        Alert.Show("已与服务器断开连接", okAction);
    }

    /// <summary>
    /// 刷新accessToken
    /// </summary>
    public static void RefToken(Action<bool, object> callback)
    {
        Debug.LogError("刷新Token");
        // Cleared before sending so the refresh request carries an empty X-Auth-Token instead of
        // the token that was just rejected.
        mAccessToken = "";
        string url = HttpDomName + RefTokenUrl;
        var dic = new Dictionary<string, string>
        {
            { "appKey", mAppKey },
            { "appSecret", mAppSecurity },
            { "authCode", mEviapp },
            { "refreshToken", mRefreshToken }
        };

        // On success the TokenData's accessToken is decrypted with mAESKey before it is stored. On
        // failure obj is the error or message string; a 401 stops here at the disconnect alert
        // without calling callback, while any other failure reaches callback(false, obj).
        Action<bool, object> act = (succ, obj) =>
        {
            if(succ)
            {
                mAccessToken = EncryptDecipherTool.Decipher((obj as TokenData).accessToken, JalvoriaServerManager.mAESKey);
            }
            else
            {
                if((obj as string).Contains("401"))
                {
                    CheckEviTokenTimeout();
                    return;
                }
            }
            callback(succ, obj);
        };

        SYWebRequestPost<TokenData>(url, dic, act);
    }

    /// <summary>
    /// The two overloads differ only in body: this one sends the pairs as form fields, the string
    /// overload sends raw JSON. Both start the coroutine and return at once, so the callback runs
    /// on a later frame.
    /// </summary>
    private static void SYWebRequestPost<T>(string url, Dictionary<string, string> dic, Action<bool, object> callback)
    {
        _instance.StartCoroutine(DelayPost<T>(url, dic, callback));
    }

    private static void SYWebRequestPost<T>(string url, string jsonParam, Action<bool, object> callback)
    {
        _instance.StartCoroutine(DelayPost<T>(url, jsonParam, callback));
    }

    private static IEnumerator DelayPost<T>(string url, Dictionary<string, string> dic, Action<bool, object> callback)
    {
        var form = new WWWForm();
        foreach (var item in dic)
        {
            form.AddField(item.Key, item.Value);
        }
        using (var request = UnityWebRequest.Post(url, form))
        {
            request.SetRequestHeader("Accept-Language", "zh-CN");
            if (mAccessToken != null)
            {
                request.SetRequestHeader("X-Auth-Token", mAccessToken);
            }
            request.timeout = Time_Out_New;
            // The coroutine resumes here once the request finishes, fails or times out.
            yield return request.SendWebRequest();
            // A 401 on any URL but the refresh endpoint starts RefToken with an empty callback,
            // and this request still reports failure; it is not retried here.
            if (request.isNetworkError || request.isHttpError)
            {
                //401  token不正确
                if (!url.Contains(RefTokenUrl) &&  request.error.Contains("401"))
                {
                    RefToken((succ, obj) =>
                     {

                     });
                }
                callback(false, request.error);
            }
            else
            {
                // The body is parsed into the RequestDataJalvoria<T> envelope; only result 1
                // counts as success and yields data, and any other value returns the server's
                // message.
                var data = JsonUtility.FromJson<RequestDataJalvoria<T>>(request.downloadHandler.text);
                if (data.result == 1)
                {
                    callback(true, data.data);
                }
                else
                {
                    Debug.Log(GetMethodName(url) + ":返回报文:" + request.downloadHandler.text);
                    callback(false, data.message);
                }
            }
        }
    }

    private static IEnumerator DelayPost<T>(string url, string jsonParam, Action<bool, object> callback)
    {
        using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
        {
            // The JSON body is encoded as UTF-8, the charset the Content-Type header declares.
            byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonParam);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Accept-Language", "zh-CN");
            request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
            if (mAccessToken != null)
            {
                request.SetRequestHeader("X-Auth-Token", mAccessToken);
            }
            request.timeout = Time_Out_New;
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                //401  token不正确
                if (!url.Contains(RefTokenUrl) && request.error.Contains("401"))
                {
                    RefToken((succ, obj) =>
                    {

                    });
                }
                callback(false, request.error);
            }
            else
            {
                var data = JsonUtility.FromJson<RequestDataJalvoria<T>>(request.downloadHandler.text);
                if (data.result == 1)
                {
                    callback(true, data.data);
                }
                else
                {
                    Debug.Log(GetMethodName(url) + "返回报文:" + request.downloadHandler.text);
                    callback(false, data.message);
                }
            }
        }
    }

    //获取方法名称
    private static string GetMethodName(string _url)
    {
        // Drops the query string and returns the last path segment:
        // ".../order/evi/bySrvEngineer?orderClass=1" gives "bySrvEngineer", and a URL ending in a
        // slash gives an empty string.
        string temp_url = _url.Split(new char[] { '?' })[0];
        int index = temp_url.LastIndexOf('/');
        return temp_url.Substring(index + 1);
    }

    private static void SYWebRequestGet<T>(string url, Action<bool, object> callback)
    {
        _instance.StartCoroutine(DelayGet<T>(url, callback));
    }

    /// <summary>
    /// Follows the same flow as the POST helpers with no body.
    /// </summary>
    private static IEnumerator DelayGet<T>(string url, Action<bool, object> callback)
    {
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Content-Type", "application/json;charset=UTF-8");
            request.SetRequestHeader("Accept-Language", "zh-CN");
            if (mAccessToken != null)
            {
                request.SetRequestHeader("X-Auth-Token", mAccessToken);
            }
            request.timeout = Time_Out_New;
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                //401  token不正确
                if (!url.Contains(RefTokenUrl) && request.error.Contains("401"))
                {
                    RefToken((succ, obj) =>
                    {

                    });
                }
                callback(false, request.error);
            }
            else
            {
                var data = JsonUtility.FromJson<RequestDataJalvoria<T>>(request.downloadHandler.text);
                // Logs every response body that arrives without a transport or HTTP error, before
                // result is checked.
                Debug.Log(GetMethodName(url) + ":" + request.downloadHandler.text);
                if (data.result == 1)
                {
                    callback(true, data.data);
                }
                else
                {
                    Debug.Log(GetMethodName(url) + "返回报文:" + request.downloadHandler.text);
                    callback(false, data.message);
                }
            }
        }
    }
}
