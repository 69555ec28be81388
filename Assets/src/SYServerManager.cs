/*
 * Wraps the app's backend HTTP API and its COS object storage uploads (COSXML SDK) in a
 * scene-level singleton. Each public request method builds a URL from the portal base address plus
 * an endpoint path, sends it through SYWebRequestGet or SYWebRequestPost, parses the JSON reply
 * with JsonUtility into RequestData<T>, and pushes the caller's callback onto a static queue that
 * Update drains every frame. Both request helpers attach the current access token. On an error
 * whose message contains 401 they call RefToken, which swaps the refresh token for new deciphered
 * tokens or sends the user back to the login scene. Video upload needs GetCosInfo to finish first,
 * because that call fills the bucket, region, temporary keys and base path that UpLoadVideoByCos
 * and putObject read.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Must sit on an active scene object: Awake registers it as Ins, and its Update runs the callback
/// queue, so queued request callbacks only fire while an instance is updating.
/// </summary>
public class SYServerManager : MonoBehaviour
{
    #region 变量
    /// <summary>
    /// Base address that every endpoint path below is appended to, read through AppSettings.Get
    /// under the key syPortalUrl.
    /// </summary>
    private string HttpDomName = AppSettings.Get("syPortalUrl", "https://backend.example/external");

    /// <summary>
    /// appKey
    /// </summary>
    public static string mAppKey = AppSettings.Get("appKey", "YOUR_APP_KEY");
    /// <summary>
    /// appSecurity
    /// </summary>

    private string mAppSecurity = AppSettings.Get("appSecret", "YOUR_APP_SECRET");

    /// <summary>
    /// 登陆后获取的刷新码
    /// </summary>
    private static string mRefreshToken = "YOUR_REFRESH_TOKEN";
    /// <summary>
    /// 身份认证TOKEN
    /// </summary>
    private static string mAccessToken;
    /// <summary>
    /// 服务器加解密TOKEN
    /// </summary>
    public static string mAESKey = AppSettings.Get("aesKey", "YOUR_AES_KEY");

    /// <summary>
    /// appid
    /// </summary>
    private string mEviapp = AppSettings.Get("authCode", "eviapp");

    /// <summary>
    /// Callbacks waiting to run. Request methods add to it after their awaits and DoTaskList
    /// empties it from Update, so callbacks run inside the frame loop rather than where the request
    /// finished; being static, it is shared by every instance.
    /// </summary>
    private static List<Action> mTaskList = new List<Action>();
    /// <summary>
    /// 刷新TOKEN接口
    /// </summary>
    private string RefreshTokenAPI = "/upms/oauth/token/byRefreshToken";

    /// <summary>
    /// cos对象存储的APPID
    /// </summary>
    private static string cosAppid = "YOUR_COS_APPID";
    /// <summary>
    /// cos对象存储的Bucket
    /// </summary>
    private static string bucket = "YOUR_BUCKET";
    /// <summary>
    /// 获取用户信息接口
    /// </summary>
    private string GetUserInfoAPI = "/portal/arexpert/ar/expert/user/base";
    /// <summary>
    /// AI对话接口
    /// </summary>
    private string AIChatApi = "/portal/arexpert/ar/ai";
    /// <summary>
    /// 扫描接口
    /// </summary>
    private string scanAPI = "/portal/arexpert/ar/qrcode/scan";
    /// <summary>
    /// 实时数据获取接口
    /// </summary>
    private string rtDataAPI = "/portal/arexpert/ar/rtdata";

    /// <summary>
    /// Order endpoint that GetOrder uses when isEvi is true; GetOrderAPI1 on the next line is used
    /// when it is false.
    /// </summary>
    private string GetOrderAPI = "/portal/arexpert/ar/order/evi/bySrvEngineer";
    private string GetOrderAPI1 = "/portal/arexpert/ar/order/mobile/bySrvEngineer";

    /// <summary>
    /// Temporary COS credentials and region that UpLoadVideoByCos reads; GetCosInfo overwrites all
    /// four with values from the server.
    /// </summary>
    private string secretId = "YOUR_SECRET_ID";
    private string secretKey = "YOUR_SECRET_KEY";
    private string region = "ap-beijing";
    private string tmpToken = "COS_TOKEN";

    /// <summary>
    /// cos对象信息查询接口
    /// </summary>
    private string GetCosInfoAPI = "/portal/arexpert/ar/order/video/upload/info";
    /// <summary>
    /// cos上传临时路径
    /// </summary>
    private string srvNoId = "";
    /// <summary>
    /// 视频保存地址接口
    /// </summary>
    private string SetVoidPathAPI = "/portal/arexpert/ar/order/video/upload/path";
    /// <summary>
    /// cos对象存储总路径
    /// </summary>
    private static string videoBasePath = "";

    /// <summary>
    /// 获取专家信息接口
    /// </summary>
    private string GetExpertDataAPI = "/portal/arexpert/ar/expert/user/base";
    /// <summary>
    /// 获取专家擅长领域接口
    /// </summary>
    private string AreasOfExpertiseAPI = "/portal/arexpert/ar/expert/def/areas";
    /// <summary>
    /// 获取专家产品接口
    /// </summary>
    private string ProduceOfExpertiseAPI = "/portal/arexpert/ar/expert/def/product";
    /// <summary>
    /// 获取专家产品大类接口
    /// </summary>
    private string ProdTypeOfExpertiseAPI = "/portal/arexpert/ar/expert/def/product/type";
    /// <summary>
    /// 查询专家列表接口
    /// </summary>
    private string GetExpertListApi = "/portal/arexpert/ar/expert/list";

    /// <summary>
    /// 获取筛选区域接口
    /// </summary>
    private string GetDivisionApi = "/portal/arexpert/ar/expert/def/division";
    /// <summary>
    /// 获取筛选字段层级关系接口
    /// </summary>
    private string GetDivisionOrgApi = "/portal/arexpert/ar/expert/def/division/org";
    #endregion

    /// <summary>
    /// Set by Awake; Ins returns null until some instance has run Awake.
    /// </summary>
    private static SYServerManager syServer;

    [SerializeField]
    private Text mLog;

    public static SYServerManager Ins { get => syServer; }

    private void Awake()
    {
        // A later instance running Awake replaces this one as Ins.
        syServer = this;
        OnAwake();
    }

    //刷新TOKEN
    public string RefreshToken { set { mRefreshToken = value; } }

    private void OnAwake()
    {
        // The saved refresh token is only loaded when the in-memory one is empty and PlayerPrefs
        // holds a non-empty value.
        if (PlayerPrefs.GetString("RefreshToken") != null && PlayerPrefs.GetString("RefreshToken") != "" && mRefreshToken == "")
        {
            mRefreshToken = PlayerPrefs.GetString("RefreshToken");
        }
    }

    #region 请求
    /// <summary>
    /// 使用httpWebRequest请求
    /// </summary>
    /// <param name="_url">接口地址</param>
    /// <param name="jsonParam">json格式字符串</param>
    /// <param name="dic">普通请求参数</param>
    /// <returns>后端返回的数据</returns>
    private async Task<string> SYWebRequestPost(string _url, string jsonParam, Dictionary<string, string> dic = null)
    {
        // Shared POST helper. When dic is non-null the body is form-encoded from it and jsonParam
        // is ignored; otherwise jsonParam is sent as a UTF-8 JSON body. It returns the response
        // text or, on a WebException, a string starting with "HttpWebRequestError:", which callers
        // test for instead of catching.
        var httpRequest = (HttpWebRequest)WebRequest.Create(_url);
        Debug.Log("请求路径：" + _url);
        httpRequest.Headers.Add("Accept-Language", "zh-CN");
        // mAccessToken is null until RefToken first runs; RefToken sets it to "" before
        // refreshing, and that empty value still passes this check, so the header is sent empty.
        if (mAccessToken != null)
        {
            httpRequest.Headers.Add("X-Auth-Token", mAccessToken);
        }
        httpRequest.Method = "POST";
        httpRequest.Timeout = 6000;//设置请求超时时间6000 毫秒
        Debug.Log("请求Headers：" + httpRequest.Headers);
        try
        {
        // Form body example: entries appKey = "a b" and authCode = "x" give
        // "appKey=a%20b&authCode=x"; null keys or values are sent as empty text.
        if (dic != null)
        {
            httpRequest.ContentType = "application/x-www-form-urlencoded";//写入数据前先描述参数类型
            StringBuilder sb = new StringBuilder();
            var j = 0;
            foreach (var item in dic)
            {
                // j counts the pairs already written, so an ampersand goes only between pairs and
                // never before the first.
                if (j > 0)
                {
                    sb.Append("&");
                }
                sb.AppendFormat("{0}={1}", Uri.EscapeDataString(item.Key ?? ""), Uri.EscapeDataString(item.Value ?? ""));
                j++;
            }
            Debug.Log("请求参数：" + sb.ToString());
            byte[] postBytes = Encoding.UTF8.GetBytes(sb.ToString());
            // ContentLength is the byte count after UTF-8 encoding, not the character count, so
            // values with non-ASCII text are measured correctly.
            httpRequest.ContentLength = postBytes.Length;//写入数据长度

            using (Stream reqStream = httpRequest.GetRequestStream())
            {
                reqStream.Write(postBytes, 0, postBytes.Length);//将数据发送出去
                reqStream.Close();
            }
        }
        else
        {
            Debug.Log("json报文：" + jsonParam);
            httpRequest.ContentType = "application/json;charset=UTF-8"; //设置发送数据格式是json
            byte[] byteData = Encoding.UTF8.GetBytes(jsonParam);  //转换一下编码，用utf8
            int length = byteData.Length;
            httpRequest.ContentLength = length; //设置传入数据的长度
            Stream writer = httpRequest.GetRequestStream();  //获取用于写入请求数据的Stream对象
            writer.Write(byteData, 0, length); //写入参数

            writer.Close();
        }

            // Non-success HTTP statuses come out of this await as a WebException, which the catch
            // below turns into the error string.
            var response = await httpRequest.GetResponseAsync() as HttpWebResponse;

            // The whole body is read as UTF-8 whatever charset the response declares.
            StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8"));
            var rBackInfo = sr.ReadToEnd();
            Debug.Log("响应报文：" + rBackInfo);
            return rBackInfo;
        }
        catch (WebException ex)
        {
            Debug.Log("HttpWebRequest请求错误：" + ex.Message);
            UIManagerOld.Ins.ShowDTips(ex.Message, 3);
            //刷新TOKEN
            if (ex.Message.Contains("401"))
            {
                // The 401 is recognised from the exception message text. The refresh runs in the
                // background, the failed request is not sent again, and the caller gets the error
                // string. Here the refresh is only started outside the login scene.
                if (SceneManager.GetActiveScene().name != SYLoadManager.Ins.MySceneDic[MyScene.LoginScene])
                    RefToken();
            }
            return "HttpWebRequestError:" + ex.Message;
        }
    }
    /// <summary>
    /// 使用httpWebRequest请求
    /// </summary>
    /// <param name="_url">接口地址</param>
    /// <returns>后端返回的数据</returns>
    private async Task<string> SYWebRequestGet(string _url)
    {
        var httpRequest = (HttpWebRequest)WebRequest.Create(_url);
        Debug.Log("请求路径：" + _url);
        httpRequest.Headers.Add("Accept-Language", "zh-CN");
        if (mAccessToken != null)
        {
            httpRequest.Headers.Add("X-Auth-Token", mAccessToken);
        }
        Debug.Log("请求Headers：" + httpRequest.Headers);
        // GET helper with the same headers, timeout setting and error-string convention as the
        // POST helper, except that a 401 starts RefToken whatever scene is active.
        httpRequest.Method = "get";
        httpRequest.ContentType = "application/json;charset=UTF-8";
        httpRequest.Timeout = 6000;//设置请求超时时间6000 毫秒

        try
        {
            var response = await httpRequest.GetResponseAsync() as HttpWebResponse;
            StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8"));
            var rBackInfo = sr.ReadToEnd();
            Debug.Log("响应报文：" + rBackInfo);
            return rBackInfo;
        }
        catch (WebException ex)
        {
            Debug.Log("HttpWebRequest请求错误：" + ex.Message);
            UIManagerOld.Ins.ShowDTips(ex.Message, 3);
            //刷新TOKEN
            if (ex.Message.Contains("401"))
            {
                RefToken();
            }
            return "HttpWebRequestError:" + ex.Message;
        }
    }
    #endregion

    #region 服务器方法

    /// <summary>
    /// 刷新TOKEN
    /// </summary>
    /// <param name="callBack"></param>
    public async void RefToken(Action<RequestData<TokenData>> callBack = null)
    {
        // Cleared first, so the refresh request itself, and any other request sent while it is in
        // flight, carry an empty X-Auth-Token header.
        mAccessToken = "";
        string url = HttpDomName + RefreshTokenAPI;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("appKey", mAppKey);
        dic.Add("appSecret", mAppSecurity);
        dic.Add("authCode", mEviapp);
        dic.Add("refreshToken", mRefreshToken);
        // Passing dic makes SYWebRequestPost send the four values as form fields.
        string jsonString = await SYWebRequestPost(url, null, dic);//如果传了dic，自动是表单格式请求
        Debug.Log(jsonString);
        // A 401 on the refresh call means the refresh token was not accepted. Outside the login
        // scene the user is moved there with a tip; inside it the call simply returns.
        if (jsonString.Contains("HttpWebRequestError:") && jsonString.Contains("401"))
        {
            if (SceneManager.GetActiveScene().name != SYLoadManager.Ins.MySceneDic[MyScene.LoginScene])
                SYLoadManager.Ins.LoadScene(MyScene.LoginScene, () =>
                {
                    UIManagerOld.Ins.ShowTips("授权登录信息已失效", 3);
                });
            return;
        }
        // Any other transport error returns without queuing callBack, leaving mAccessToken as "".
        if (jsonString.Contains("HttpWebRequestError:"))
            return;
        RequestData<TokenData> token = JsonUtility.FromJson<RequestData<TokenData>>(jsonString);
        // Queued before result is checked, so the callback receives failed refreshes (result other
        // than 1) as well as successful ones.
        mTaskList.Add(() => {
            callBack?.Invoke(token);
        });
        if (token.result == 1)
        {
            if (token != null && token.data != null)
            {
                if (token.data.refreshToken != null)
                {
                    // PlayerPrefs keeps the refresh token exactly as the server sent it, while
                    // mRefreshToken holds the value deciphered with mAESKey.
                    PlayerPrefs.SetString("RefreshToken", token.data.refreshToken);
                    mRefreshToken = EncryptDecipherTool.Decipher(token.data.refreshToken, mAESKey);
                }
                if (token.data.accessToken != null)
                {
                    // The access token is deciphered with mAESKey before being stored, and that
                    // deciphered value is what the request helpers put in X-Auth-Token.
                    mAccessToken = EncryptDecipherTool.Decipher(token.data.accessToken, mAESKey);
                }
            }
        }
        else
        {
            // Copied into a local so the callback passed to LoadScene can show the server's
            // message once the login scene has loaded.
            var error = token.message;
            if (SceneManager.GetActiveScene().name != SYLoadManager.Ins.MySceneDic[MyScene.LoginScene])
                SYLoadManager.Ins.LoadScene(MyScene.LoginScene, () =>
                {
                    UIManagerOld.Ins.ShowTips(error, 3);
                });
        }
    }
    /// <summary>
    /// 获取用户信息(TOKEN)
    /// </summary>
    /// <param name="callback"></param>
    public async void GetUserInfo(Action<RequestData<JalvoriaUserInfo>> callback)
    {
        // Pattern shared by most methods below: on an error string the method returns without
        // queuing, so the callback never runs; otherwise the parsed reply is queued and delivered
        // on a following Update.
        string url = HttpDomName + GetUserInfoAPI;
        string jsonString = await SYWebRequestGet(url);
        if (jsonString.StartsWith("HttpWebRequestError:"))
            return;
        RequestData<JalvoriaUserInfo> resData = JsonUtility.FromJson<RequestData<JalvoriaUserInfo>>(jsonString);
        mTaskList.Add(() => {
            callback?.Invoke(resData);
        });
        Debug.Log(jsonString);
    }
    /// <summary>
    /// Ai对话接口
    /// </summary>
    /// <param name="str"></param>
    /// <param name="callback"></param>
    public async void GetAIChat(string str,Action<RequestData<ChatData>> callback)
    {
        Debug.Log("Task执行");
        string url = HttpDomName + AIChatApi;
        // The JSON is built by hand, so str goes through JsonEscape. Example: say "hi" becomes {
        // "question":"say \"hi\"","sessionId":"test"}.
        string jsonStr = "{ \"question\":\"" + JsonEscape(str) + "\",\"sessionId\":\"test\"}";
        string jsonString = await SYWebRequestPost(url, jsonStr, null);
        Debug.Log(jsonString);
        if (jsonString.StartsWith("HttpWebRequestError:"))
            return;
        RequestData<ChatData> aichat = JsonUtility.FromJson<RequestData<ChatData>>(jsonString);
        mTaskList.Add(() => {
            callback?.Invoke(aichat);
        });
    }
    /// <summary>
    /// 获取扫描接口
    /// </summary>
    /// <param name="_qrcode">二维码碎片数据</param>
    public async void GetScanResult(string _qrcode, Action<RequestData<ScanData>> callback)
    {
        // Longitude, latitude and address are fixed in code rather than read from the device. Each
        // query value is percent-escaped with Uri.EscapeDataString, which encodes non-ASCII text
        // as its UTF-8 bytes.
        string lon = "116.39";
        string lat = "39.91";
        string address = "北京";
        string url = HttpDomName + scanAPI + "?qrcode=" + Uri.EscapeDataString(_qrcode ?? "") + "&lon=" + Uri.EscapeDataString(lon) + "&lat=" + Uri.EscapeDataString(lat) + "&address=" + Uri.EscapeDataString(address);

        string jsonString = await SYWebRequestGet(url);
        if (jsonString.StartsWith("HttpWebRequestError:"))
            return;
        RequestData<ScanData> result = JsonUtility.FromJson<RequestData<ScanData>>(jsonString);
        mTaskList.Add(() => {
            callback?.Invoke(result);
        });
    }
    /// <summary>
    /// 获取实时数据接口
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callback"></param>
    public async void GetRtData(string id, Action<RequestData<RTDataDTO>> callback)
    {
        // A null id is sent as an empty machineId rather than failing.
        string url = HttpDomName + rtDataAPI + "?machineId=" + Uri.EscapeDataString(id ?? "");
        string jsonString = await SYWebRequestGet(url);
        if (jsonString.StartsWith("HttpWebRequestError:"))
            return;
        RequestData<RTDataDTO> result = JsonUtility.FromJson<RequestData<RTDataDTO>>(jsonString);
        mTaskList.Add(() => {
            callback?.Invoke(result);
        });
    }
    /// <summary>
    /// 获取订单信息
    /// </summary>
    /// <param name="isEvi"></param>
    /// <param name="callback"></param>
    public async void GetOrder(bool isEvi, int orderType, Action<RequestData<List<OrderDTO>>> callback)
    {
        //orderType: 0:全部  1:待开始  2:进行中  3:已完成
        // Only the first page of 20 orders is requested; orders beyond the twentieth are not
        // fetched.
        int current = 1;
        int size = 20;
        // Example: isEvi true with orderType 2 requests GetOrderAPI +
        // "?orderClass=2&current=1&size=20".
        string _url = isEvi ? GetOrderAPI : GetOrderAPI1;
        string url = HttpDomName + _url + "?orderClass=" + orderType + "&current=" + current + "&size=" + size;

        string jsonString = await SYWebRequestGet(url);
        if (jsonString.StartsWith("HttpWebRequestError:"))
            return;
        RequestData<List<OrderDTO>> result = JsonUtility.FromJson<RequestData<List<OrderDTO>>>(jsonString);
        mTaskList.Add(() => {
            callback?.Invoke(result);
        });
    }
    /// <summary>
    /// 获取Cos相关信息
    /// </summary>
    /// <param name="id"></param>
    ///  <param name="callBack"></param>
    public async void GetCosInfo(string id, Action callBack)
    {
        // Stored on the instance before the request is sent, so it is set even when the fetch
        // fails.
        srvNoId = id;
        string url = HttpDomName + GetCosInfoAPI + "?srvNo=" + Uri.EscapeDataString(id ?? "");
        string jsonString = await SYWebRequestGet(url);
        // Unlike most methods, a failed request does not return early. result becomes null, the
        // COS fields keep their previous values, and callBack still runs.
        RequestData<CosInfoData> result = jsonString.StartsWith("HttpWebRequestError:") ? null : JsonUtility.FromJson<RequestData<CosInfoData>>(jsonString);
        if (result != null && result.data != null)
        {
            bucket = result.data.bucketName;
            secretId = result.data.tmpSecretId;
            secretKey = result.data.tmpSecretKey;
            region = result.data.region;
            tmpToken = result.data.sessionToken;
            videoBasePath = result.data.videoBasePath;
        }
        Debug.Log(jsonString);
        // Called directly rather than through the task queue, and with no arguments, so the caller
        // cannot tell from it whether the fetch succeeded.
        callBack?.Invoke();
    }
    /// <summary>
    /// 上传对象
    /// </summary>
    /// <param name="cosXml"></param>
    private static string putObject(COSXML.CosXmlServer cosXml, string cosPath, string _path)
    {
        // The object key is the server's base path plus the given name: videoBasePath "v/1001" and
        // cosPath "a.mp4" give "v/1001/a.mp4". If GetCosInfo has not filled videoBasePath, the key
        // starts with "/".
        var _cosPath = videoBasePath + "/" + cosPath;

        var localDstPath = _path; // 本地文件路径
        if (!File.Exists(localDstPath))
        {
            // A missing local file returns "" without contacting COS.
            return "";
        }
        COSXML.Model.Object.PutObjectRequest request = new COSXML.Model.Object.PutObjectRequest(bucket, _cosPath, localDstPath);
        request.SetCosProgressCallback(delegate (long completed, long total)
        {
            // Logs the share of bytes sent so far: 512 of 2048 bytes logs 25%.
            Debug.Log(String.Format("progress = {0:##.##}%", completed * 100.0 / total));
        });
        // 执行请求
        COSXML.Model.Object.PutObjectResult result = cosXml.PutObject(request);
        // 请求成功
        Debug.Log("putObject:" + result.GetResultInfo());
        Debug.Log("cosKey:" + result.eTag);

        return _cosPath;
    }
    /// <summary>
    /// 得到对象
    /// </summary>
    /// <param name="cosXml"></param>
    private static void GetObjData(COSXML.CosXmlServer cosXml, string _key)
    {
        // Sends a HEAD request for _key in the current bucket and only logs the result; both COS
        // exception types are caught here, so neither reaches the caller.
        Debug.Log("GetObjData:start");
        try
        {
            // 这里以获取对象属性请求为例
            string bucket = SYServerManager.bucket; //格式：BucketName-APPID
            string key = _key; //对象在存储桶中的位置标识符，即对象键
            COSXML.Model.Object.HeadObjectRequest request = new COSXML.Model.Object.HeadObjectRequest(bucket, key);
            // 执行请求
            COSXML.Model.Object.HeadObjectResult result = cosXml.HeadObject(request);
            // 请求成功
            Debug.Log("GetObjData:" + result.GetResultInfo());
        }
        catch (COSXML.CosException.CosClientException clientEx)
        {
            // 请求失败
            Debug.Log("CosClientException: " + clientEx);
        }
        catch (COSXML.CosException.CosServerException serverEx)
        {
            // 请求失败
            Debug.Log("CosServerException: " + serverEx.GetInfo());
        }
    }
    /// <summary>
    /// 将视频上传到cos对象存储
    /// </summary>
    /// <param name="cosPath"></param>
    /// <param name="callBack"></param>
    public void UpLoadVideoByCos(string cosPath, string _path,Action<string> callBack)
    {
        // 服务器所处区域
        string region = this.region;
        // 构造 CosXmlServiceConfig 对象，用于指定服务器所处区域、是否使用 https
        COSXML.CosXmlConfig cosXmlServiceConfig = new COSXML.CosXmlConfig.Builder()
          .SetRegion(region)
          .IsHttps(true)
          .SetDebugLog(true) // 显示日志
          .Build();

        // 初始化临时密钥，有效时间600s
        long keyDuration = 600;
        // Credential expiry in Unix seconds, set ten minutes past now: a timestamp of 1000 gives
        // keyTime 1600.
        long keyTime = GetTimeStamp() + keyDuration;
        COSXML.Auth.QCloudCredentialProvider cosCredentialProvider = new COSXML.Auth.DefaultSessionQCloudCredentialProvider(secretId, secretKey, keyTime, tmpToken);

        COSXML.CosXmlServer cosXmlServer = new COSXML.CosXmlServer(cosXmlServiceConfig, cosCredentialProvider);

        // COS client and server exceptions from putObject are logged and callBack is not called.
        // When no exception occurs, callBack runs directly, not through the queue, with whatever
        // putObject returned.
        try
        {
            Debug.Log(" ======= 上传对象 ======");
            string key = putObject(cosXmlServer, cosPath, _path);
            if(key!=null)
                callBack?.Invoke(key);
            else
                callBack?.Invoke(key);
        }
        catch (COSXML.CosException.CosClientException clientEx)
        {
            Debug.Log("======= 上传异常 ======: " + clientEx.Message);
        }
        catch (COSXML.CosException.CosServerException serverEx)
        {
            Debug.Log("======= 上传异常 ======: " + serverEx.GetInfo());
        }
    }
    /// <summary>
    /// 视频保存地址上传
    /// </summary>
    /// <param name="id"></param>
    /// <param name="path"></param>
    /// <param name="callback"></param>
    public async void SetVoidPath(string id, string path, Action<RequestData<bool>> callback)
    {
        // Sent as the form fields srvNo and videoPath, with the same early return on error and
        // queued callback as the GET methods.
        string url = HttpDomName + SetVoidPathAPI;
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("srvNo", id);
        dic.Add("videoPath", path);
        string jsonString = await SYWebRequestPost(url, null, dic);
        if (jsonString.StartsWith("HttpWebRequestError:"))
            return;
        RequestData<bool> result = JsonUtility.FromJson<RequestData<bool>>(jsonString);
        mTaskList.Add(() => {
            callback?.Invoke(result);
        });
        Debug.Log(jsonString);
    }
    /// <summary>
    /// 获取专家信息接口
    /// </summary>
    public async void GetExpertData()
    {
        string url = HttpDomName + GetExpertDataAPI;
        string jsonString = await SYWebRequestGet(url);
    }
    /// <summary>
    /// 获取专家擅长领域接口
    /// 专家专业领域：01 - 电子,02 - 机械,03 - 电气,04 - 液压
    /// </summary>
    ///  <param name="callback"></param>
    public async void AreasOfExpertise(Action<RequestData<List<AreasDTO>>> callback)
    {
        // The reply is the list of expertise areas; on an error string the callback is never
        // called.
        string url = HttpDomName + AreasOfExpertiseAPI;
        string jsonString = await SYWebRequestGet(url);
        if (jsonString.StartsWith("HttpWebRequestError:"))
            return;
        RequestData<List<AreasDTO>> result = JsonUtility.FromJson<RequestData<List<AreasDTO>>>(jsonString);
        mTaskList.Add(() => {
            callback?.Invoke(result);
        });
    }
    /// <summary>
    /// 获取专家产品接口
    /// </summary>
    ///  <param name="callback"></param>
    public async void ProduceOfExpertise(Action<RequestData<List<ProductDTO>>> callback)
    {
        string url = HttpDomName + ProduceOfExpertiseAPI;
        string jsonString = await SYWebRequestGet(url);
        if (jsonString.StartsWith("HttpWebRequestError:"))
            return;
        RequestData<List<ProductDTO>> result = JsonUtility.FromJson<RequestData<List<ProductDTO>>>(jsonString);
        mTaskList.Add(() => {
            callback?.Invoke(result);
        });
    }
    /// <summary>
    /// 获取专家产品大类接口
    /// </summary>
    /// <param name="productId">专家擅长产品id</param>
    ///  <param name="callback"></param>
    public async void ProdTypeOfExpertise(string productId,Action<RequestData<List<ProductTypeDTO>>> callback)
    {
        // A null productId is sent as an empty query value.
        string url = HttpDomName + ProdTypeOfExpertiseAPI + "?productId=" + Uri.EscapeDataString(productId ?? "");
        string jsonString = await SYWebRequestGet(url);
        if (jsonString.StartsWith("HttpWebRequestError:"))
            return;
        RequestData<List<ProductTypeDTO>> result = JsonUtility.FromJson<RequestData<List<ProductTypeDTO>>>(jsonString);
        mTaskList.Add(() => {
            callback?.Invoke(result);
        });
    }
    /// <summary>
    /// 查询专家
    /// </summary>
    /// <param name="id"></param>
    public async void GetExpertList(int id)
    {
        string url = HttpDomName + GetExpertListApi + "?areasId=1,2,3&productId=1&current=1&size=5";
        string jsonString = await SYWebRequestGet(url);
    }
    /// <summary>
    /// 获取筛选区域接口
    /// </summary>
    /// <param name="callback"></param>
    public async void GetDivision(Action<RequestData<List<JalvoriaDivisionDTO>>> callback)
    {
        string url = HttpDomName + GetDivisionApi;
        string jsonString = await SYWebRequestGet(url);
        if (jsonString.StartsWith("HttpWebRequestError:"))
            return;
        RequestData<List<JalvoriaDivisionDTO>> result = JsonUtility.FromJson<RequestData<List<JalvoriaDivisionDTO>>>(jsonString);
        mTaskList.Add(() => {
            callback?.Invoke(result);
        });
    }
    /// <summary>
    /// 获取筛选字段层级关系接口
    /// </summary>
    /// <param name="callback"></param>
    public async void GetDivisionOrg(string divisionId,Action<RequestData<List<JalvoriaOrgDefDTO>>> callback)
    {
        // Same endpoint as GetOrg, but the reply is parsed into JalvoriaOrgDefDTO items and
        // nothing is added to them.
        string url = HttpDomName + GetDivisionOrgApi + "?divisionId=" + Uri.EscapeDataString(divisionId ?? "");
        string jsonString = await SYWebRequestGet(url);
        if (jsonString.StartsWith("HttpWebRequestError:"))
            return;
        RequestData<List<JalvoriaOrgDefDTO>> result = JsonUtility.FromJson<RequestData<List<JalvoriaOrgDefDTO>>>(jsonString);
        mTaskList.Add(() => {
            callback?.Invoke(result);
        });
    }
    /// <summary>
    /// 获取筛选单位
    /// </summary>
    /// <param name="divisionId"></param>
    /// <param name="callback"></param>
    public async void GetOrg(string divisionId, Action<RequestData<List<OrgDefDTO>>> callback)
    {
        // Same endpoint as GetDivisionOrg, but parsed into OrgDefDTO. The callback is queued even
        // on error, in which case it receives null.
        string url = HttpDomName + GetDivisionOrgApi + "?divisionId=" + Uri.EscapeDataString(divisionId ?? "");
        string jsonString = await SYWebRequestGet(url);
        RequestData<List<OrgDefDTO>> result = jsonString.StartsWith("HttpWebRequestError:") ? null : JsonUtility.FromJson<RequestData<List<OrgDefDTO>>>(jsonString);
        // The loop condition checks result and data before indexing, so a failed or empty reply
        // skips the loop. Otherwise the requested divisionId is written into every returned item.
        for (int i = 0; result != null && result.data != null && i < result.data.Count; i++)
        {
            result.data[i].divisionId= divisionId;
        }
        mTaskList.Add(() => {
            callback?.Invoke(result);
        });
    }

    public void GetLocalVideo(Action<string> callBack)
    {
        // Opens the device gallery filtered to video MIME types under the given title, and passes
        // the chosen path straight to callBack rather than through the queue.
        NativeGallery.GetVideoFromGallery((path) =>
        {
            Debug.Log("Image path: " + path);
            callBack?.Invoke(path);
        }, "选择视频", "video/*");
    }
    #endregion

    #region 一般方法
    private static string JsonEscape(string s)
    {
        if (s == null) return "";
        var sb = new StringBuilder(s.Length);
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                    break;
            }
        }
        return sb.ToString();
    }
    public long GetTimeStamp()
    {
        // Whole seconds since the Unix epoch in UTC; the fraction is dropped by the cast to long,
        // so 1000.75 seconds gives 1000.
        return (long)(double.Parse((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds.ToString()));
    }
    public void Scan(string str)
    {
        // Starts the request from a task on the caller's context when it has one; the result is
        // still delivered through the task queue.
        new System.Threading.Tasks.Task(() => {
            // The scan reply is only written to the log, and this lambda runs only if the request
            // succeeded.
            GetScanResult(str, (RequestData<ScanData> rInfo) => {
                Debug.Log(rInfo.message);
                Debug.Log(rInfo.data);
            });
        }).Start(System.Threading.SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default);
    }
    #endregion

    /// <summary>
    /// Runs queued callbacks and removes them. A callback that throws is caught and its entry
    /// removed anyway, so the exception does not escape into Update and that callback is not run
    /// again.
    /// </summary>
    private void DoTaskList()
    {
        for (int i = 0; i < mTaskList.Count; i++)
        {
            try
            {
                mTaskList[i]?.Invoke();
                mTaskList.Remove(mTaskList[i]);
            }
            catch (System.Exception)
            {
                mTaskList.Remove(mTaskList[i]);
            }
        }
    }
    /// <summary>
    /// Drains the queue once per frame, so a callback queued by a request that finishes between
    /// frames runs on a following Update.
    /// </summary>
    private void Update()
    {
        DoTaskList();
    }
}
