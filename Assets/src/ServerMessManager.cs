/*
 * Acts as a singleton Unity component that wraps the app's HTTP back end, its local download
 * caches and a server-side video recording service. Endpoint methods build a URL from HttpDomName
 * plus a path field, send it through WebRequestGet, WebRequestPost, HttpTest or a UnityWebRequest
 * coroutine, and parse the reply with JsonUtility into the nested data classes. The async methods
 * do not call their callbacks directly: they push a closure into mTaskList, and Update drains that
 * list each frame through DoTaskList. Authenticated requests attach an authToken header formed as
 * id|token. Most replies also pass through CheckResultTokenInfo, which returns the app to the
 * login scene when the server rejects the token. Image and PDF downloads are cached under
 * persistentDataPath in folders created in Start and are named by the URL's hash code, while an
 * APK download is written to a fixed file name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class ServerMessManager : MonoBehaviour
{
    /// <summary>
    /// Common reply envelope. state and message report the outcome, and data holds the payload as
    /// text that callers such as CallWait, GetRoomInfoById and SendTalkMess parse a second time
    /// with JsonUtility.
    /// </summary>
    public class RequestInfo
    {
        public string state = "error";
        public string message = "";
        public string data = "";
    }
    /// <summary>
    /// Typed envelope for replies whose payload is parsed in the same FromJson call as the state,
    /// so callbacks receive data already as T, for example EnterpriseFile, OverExpertData, BarData,
    /// UserStatus or AppInfo.
    /// </summary>
    public class RequestDataInfo<T>
    {
        public T data;
        public string state = "error";
        public string message = "";
    }

    public class ResLoadInfo
    {
        public string state = "";
        public string message = "";
        public UserInfo data = new UserInfo();
    }
    /// <summary>
    /// Filled by CheckLoad from the data text of the login reply and stored in mUserInfo.
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        public List<string> listTeamId = new List<string>();
        public List<string> listTeamName = new List<string>();
        public List<ExpertRoleInfo> otherRoleList = new List<ExpertRoleInfo>();

        public string F_UserToken = "";
        public string F_UserName = "";
        public string F_UserRole = "";
        public string F_UserAccount = "";
        public string F_MobilePhone = "";
        public string F_Email = "";
        public string F_UserCompany = "";
        public string F_UsingMark = "";
        public string F_Id = "";
    }
    /// <summary>
    /// One person entry in the expert and user lists. CallWait de-duplicates these by
    /// F_UserAccount, and RoomInfo holds two lists of them.
    /// </summary>
    [Serializable]
    public class ExpertRoleInfo
    {
        public string F_Id = "";
        public List<string> listTeamId = new List<string>();
        public List<string> listTeamName = new List<string>();

        public string F_UserRole = "";
        public string F_UserAccount = "";
        public string F_UserName = "";
        public string F_AgoraId = "";
        public string F_MobilePhone = "";
        public string F_Email = "";
        public string F_UserCompany = "";
        public string F_UniqueCode = "";
        public string F_UserHeaderUrl = "";
        public string F_RoomId = "";

        public string F_AskerAccount = "";
        public DateTime F_EndCallTime;
        public int F_WaitTime;
        public string F_WaitUserAccount = "";
        public int F_IdleTime;
        public byte F_UsingMark;
    }

    /// <summary>
    /// Parsed by GetRoomInfoById from the data text of a successful reply. Any other reply yields a
    /// new instance with both lists empty and F_RoomId null.
    /// </summary>
    [Serializable]
    public class RoomInfo
    {
        public string F_RoomId;
        public List<ExpertRoleInfo> F_UserList = new List<ExpertRoleInfo>();
        public List<ExpertRoleInfo> F_ExpertList = new List<ExpertRoleInfo>();
    }

    /// <summary>
    /// Wrapper with a single list field, needed because JsonUtility cannot parse a bare JSON array.
    /// CallWait wraps an array payload as {"otherProList":[...]} before parsing it into this type.
    /// </summary>
    [Serializable]
    public class UserListInfo
    {
        public List<ExpertRoleInfo> otherProList = new List<ExpertRoleInfo>();
    }

    /// <summary>
    /// Result of GetWorkData, parsed from the data text of the expert work-data reply.
    /// </summary>
    public class WorkData
    {
        public int F_InRoomNum;
        public int F_CallTime;
        public string F_UserAccount = "";
    }

    [Serializable]
    public class UsageInfoEntity
    {
        public string F_Id;
        public string F_UserUniqueCode;
        public string F_UserName;
        public string F_UserRole;
        public string F_UserAccount;
        public string F_UserCompany;
        public string F_UserTeamIds;
        public string F_UserTeamNames;
        public string F_ExpertUniqueCode;
        public string F_ExpertName;
        public string F_ExpertRole;
        public string F_ExpertAccount;
        public string F_ExpertCompany;
        public string F_ExpertTeamIds;
        public string F_ExpertTeamNames;
        public string F_ExpertHeaderUrl;
        public int F_InRoomNum;
        public DateTime F_UserLoginTime;
        public DateTime F_UserLogoutTime;
        public DateTime F_ExpertLoginTime;
        public DateTime F_ExpertLogoutTime;
        public string F_StartCallTime;
        public string F_EndCallTime;
        public int F_CallTime;
        public int F_UsingTime;
        public string F_CallTypeId;
        public string F_AssistOrderId;
        public string F_AssistOrderType;
        public string F_OrderId;
        public string F_OrderType;
        public int F_ExpertScore;
        public string F_RoomId;
        public DateTime F_ScoreTime;
        public int F_Status;
        public string F_VideoFilePath;
        public int F_SortCode;
        public bool F_EnabledMark;
        public string F_Description;
        public bool F_DeleteMark;
        public DateTime F_CreatorTime;
        public string F_CreatorUserId;
        public DateTime F_LastModifyTime;
        public string F_LastModifyUserId;
        public DateTime F_DeleteTime;
        public string F_DeleteUserId;
    }

    [Serializable]
    public class StandardCheckResultEntity
    {
        public string F_Id;
        public string F_CheckStandardId;
        public string F_UniqueCode;
        public string F_CheckCode;
        public string F_CheckSerialNo;
        public string F_CheckName;
        public string F_StepImagePaths;
        public string F_CheckDeviceNo;
        public DateTime F_CheckTime;
        public string F_StepStatus;
        public string F_StepExceptionReasons;
        public int F_SortCode;
        public bool F_DeleteMark;
        public bool F_EnabledMark;
        public string F_Description;
        public DateTime F_CreatorTime;
        public string F_CreatorUserId;
        public DateTime F_LastModifyTime;
        public string F_LastModifyUserId;
        public DateTime F_DeleteTime;
        public string F_DeleteUserId;
    }

    /// <summary>
    /// Head counts returned through GetExpertUserStatus. The two offline counts are computed
    /// locally from the transmitted totals and online counts.
    /// </summary>
    [Serializable]
    public class UserStatus
    {
        public int totalExpertCount;
        public int totalUserCount;
        public int onlineExpertCount;
        public int onlineUserCount;
        public int busyExpertCount;
        public int busyUserCount;
        /// <summary>
        /// Example: totalExpertCount 10 and onlineExpertCount 4 give 6. The result goes negative if
        /// the reply reports more online than total.
        /// </summary>
        public int outlineExpertCount
        {
            get { return totalExpertCount - onlineExpertCount; }
        }
        public int outlineUserCount
        {
            get { return totalUserCount - onlineUserCount; }
        }
    }


    /// <summary>
    /// Returns the instance stored by Awake. It is null until the first ServerMessManager has
    /// woken.
    /// </summary>
    public static ServerMessManager Ins
    {
        get { return serverman; }
    }
    /// <summary>
    /// Set to Time.realtimeSinceStartup after each parsed reply from UserWaiting, ExpertWaiting and
    /// PreemptOrder. It is a real-time timestamp in seconds of the last such exchange.
    /// </summary>
    public static float heartBeatTime;
    static ServerMessManager serverman;
    //加载头像
    public void AddHeadIcon(string id, string url,Image img=null)
    {
        // Serves head icons from HeadIconList by id, downloading each one only through
        // SetAsyncImage on first request. The download passes dlId 0, so the sprite reaches the
        // callback only while DownLoadID is 0. isCut true crops non-square images to a square. An
        // empty url for an uncached id returns before anything is logged.
        if (!HeadIconList.ContainsKey(id))
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            SetAsyncImage(img,
                url,
                (progress, spr) =>
                {
                    if (spr != null)
                    {
                        // Checked again because two requests for the same id can both start
                        // downloads before either finishes, and Dictionary.Add would throw on the
                        // second insert.
                        if (!HeadIconList.ContainsKey(id))
                        {
                            HeadIconList.Add(id, spr);
                        }
                        if (img != null)
                        {
                            img.sprite = spr;
                        }
                    }
                },
                false, 0, true);
            
        }
        else
        {
            // On a cache hit the sprite is assigned at once. With a null image the call only logs.
            if (null != img)
            {
                img.sprite = HeadIconList[id];
            }
        }
        Debug.Log("头像添加完成");
    }

    /// <summary>
    /// Sprite cache keyed by the id passed to AddHeadIcon. This class adds entries but never
    /// removes them.
    /// </summary>
    public Dictionary<string, Sprite> HeadIconList = new Dictionary<string, Sprite>();

    private void Awake()
    {
        // The first instance to wake becomes the singleton. Later instances keep running, but Ins
        // keeps pointing at the first one.
        if (serverman == null)
        {
            serverman = this;
        }
    }
    private string ImgPath;//cache路径
    private string PdfPath;
    private string ModelPath;
    private string ApkPath;
    private void Start()
    {
        // Creates all four cache folders and stores their paths with a trailing slash, so file
        // names can be appended directly, as in ImgPath plus a hash. ClearCache then empties the
        // image, PDF and model folders each time this component starts, so files cached by an
        // earlier run are deleted. The APK folder is not among those cleared.
        ImgPath = CreateCachePath("ImageCache");
        PdfPath = CreateCachePath("PdfCache");
        ModelPath = CreateCachePath("ModelCache");
        ApkPath = CreateCachePath("ApkCache");

        ClearCache();
    }
    string CreateCachePath(string _folderName)
    {

        // Example: the folder name ImageCache gives persistentDataPath + "/ImageCache/". An
        // existing folder is reused as it is.
        string folderPath = Application.persistentDataPath + "/" + _folderName + "/";
        if (!Directory.Exists(Application.persistentDataPath + "/" + _folderName + "/"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + _folderName + "/");
        }
        return folderPath;
    }

    /// <summary>
    /// Deletes files in three cache folders, whose paths are built here without a trailing slash.
    /// For a folder that does not exist, DeleteAllFile does nothing and returns false.
    /// </summary>
    public void ClearCache()
    {
        string imgCacheF = Application.persistentDataPath + "/ImageCache";
        string pdfCacheF = Application.persistentDataPath + "/PdfCache";
        string modelCachF = Application.persistentDataPath + "/ModelCache";
        DeleteAllFile(imgCacheF);
        DeleteAllFile(pdfCacheF);
        DeleteAllFile(modelCachF);
    }
    /// <summary>
    /// 清空指定文件夹下面的所有文件
    /// </summary>
    public bool DeleteAllFile(string fullPath)
    {
        // Lists files in the folder and all its subfolders and skips names ending in .meta. It
        // deletes the rest by rebuilding each path from fullPath and the file's bare name. Returns
        // true when the folder existed, false otherwise.
        if (Directory.Exists(fullPath))
        {
            DirectoryInfo dir = new DirectoryInfo(fullPath);
            FileInfo[] fil = dir.GetFiles("*",SearchOption.AllDirectories);
            
            Debug.Log(fil.Length);
            for (int i = 0; i < fil.Length; i++)
            {
                if (fil[i].Name.EndsWith(".meta"))
                {
                    continue;
                }

                string p = fullPath + "/" + fil[i].Name;
                MonoBehaviour.print(p);
                File.Delete(p);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Base server address, read from AppSettings under the serverMessHttpDN key when the component
    /// object is created. HttpDomName appends the interface path to it.
    /// </summary>
    public string HttpDN = AppSettings.Get("serverMessHttpDN", null);
    /// <summary>
    /// Endpoint paths appended to HttpDomName. Paths ending in ? expect a query string right after
    /// them. The others are POST targets or bare GETs, or the caller adds its own ? and parameters.
    /// </summary>
    private string CheckTokenAPI = "/UserCheckToken?";
    private string UpdateUserInfoAPI = "/UpdateUserInfo_31";
    private string UserCheckLoginAPI = "/UserCheckLogin_31";
    private string UserCheckTokenAPI = "/UserCheckToken_31";
    private string UserWaitingAPI = "/UserWaiting_31";
    private string ExpertWaitingAPI = "/ExpertWaiting_31";
    private string PreemptOrderAPI = "/PreemptOrder_31";
    private string UserAndExpertCallAPI = "/UserAndExpertCall_31";
    private string CreateConversationRoomAPI = "/CreateConversationRoom_31";
    private string ExpertRefuseInviteAPI = "/ExpertRefuseInvite_31";
    private string ExpertAcceptInviteNewAPI = "/ExpertAcceptInvite_31";
    private string GetTestUserRoleInfoAPI = "/GetTestUserRoleInfo";
    private string GetMaterialListAPI = "/GetMaterialList";
    private string GetStandardCheckListAPI = "/GetStandardCheckList_31";
    private string GetStandardCheckStepListAPI = "/GetStandardCheckStepList_31";
    private string UploadStandardCheckInfoAPI = "/UploadStandardCheckInfo_31";
    private string GetAssistanceInfoAPI = "/GetAssistanceInfo_31";
    private string GetStandardCheckInfoAPI = "/GetStandardCheckInfo_31";
    private string UpdateExpertScoreAPI = "/UpdateExpertScore_31";
    private string GetExpertListAPI = "/GetExpertList_31";
    private string InviteOtherExpert = "/InviteOtherExpert_31";
    private string TopExpertStatisticsAPI = "/GetExpertStatisticsData_31";
    private string BarExpertDataAPI = "/GetExpertBarData_31";
    private string PieExpertDataAPI = "/GetExpertPieData_31";
    private string GetExpertUserStatusAPI = "/GetExpertUserStatus_31";
    private string GetAppUpdateAPI = "/GetUpdate";
    private string UserLogoutAPI = "/UserLogout_31";
    private string UploadQrDataAPI = "/UploadQrData";
    private string GetQrDataAPI = "/GetQrData";
    private string CheckLoadAPI = "/UserCheckLogin?";
    private string LoadStateAPI = "";
    private string CallWaitAPI = "/UserWaiting?";
    private string ExpertWorkDataAPI = "/GetExpertWorkData?";
    private string CallUserAPI = "/UserAndExpertCall?";
    private string CreateConversationAPI = "/CreateConversationRoom?";
    private string LeaveRoomAPI = "/ExpertRefuseInvite?";
    private string LogoutAPI = "/UserLogout?";
    /// <summary>
    /// UploadTempFile appends the account name directly after the trailing =.
    /// </summary>
    private string UploadTempFileAPI = "/UploadTempFile?userAccount=";
    private string GetFileInfoAPI = "/MaterialManage/MaterialItemsData/GetFileInfo?fileId=";
    private string AskJoinRoomAPI = "/InviteOtherExpert";
    private string ExpertAcceptInviteAPI = "/ExpertAcceptInvite";
    private string GetRoomInfoByIdAPI = "/GetRoomInfoById_31?";
    private string UpdateAgoraIdAPI = "/UpdateAgoraId?";
    private string mediaApi = "/UploadVideoFile?";
    private string VideoFileAPI = "/GetVideoList";
    private string GetFileAPI = "/GetMaterialList";
    private string SendTalkMessAPI = "/SendText";
    private string GetTalkMessAPI = "/RequirestText";
    private string UpdateVideoRecordAPI = "/UpdateVideoRecord";

    /// <summary>
    /// Replaced by CheckLoad with the UserInfo parsed from the login reply.
    /// </summary>
    public UserInfo mUserInfo = new UserInfo();
    string HttpDomName
    {
        // Recomputed on each access, so a change to HttpDN applies to the next request built.
        // Every endpoint URL in this class starts with this prefix.
        get
        {
            return HttpDN + "/InterfaceManage/DataCtrl";
        }
    }
    //请求的次数
    [HideInInspector]
    public int callCount = 0;
    //testAPi：测试接口
    public string HttpTest0(string _url, int state = 1)
    {
        // Reads only the first line of the response, then keeps the text after the last </script>
        // tag. With state above 0 it also reads the stored user id and token.
        Debug.Log(string.Format("请求Time:{0};{1}", DateTime.Now, _url));
        System.Net.WebClient client = new System.Net.WebClient();
        string res = new StreamReader(client.OpenRead(_url)).ReadLine();
        if (state > 0)
        {
            string id = SYLoadManager.Ins.MainUserInfo.F_Id;
            string token = PlayerPrefs.GetString(SYLoadManager.TokenKey);
            client.Headers.Add("authToken", id + "|" + token);
        }
        Debug.Log(string.Format("返回Time:{0};{1}", DateTime.Now, res));
        var ss = res.Split(new string[] { "</script>" }, StringSplitOptions.RemoveEmptyEntries);

        return ss[ss.Length - 1];
    }
    public string HttpTest(string _url, int state = 1)
    {
        // Blocking GET with the authToken header. GetResponse waits for the whole reply on the
        // calling thread, so callers such as CallUser or GetWorkData stall the frame when run from
        // Unity's main thread. A non-success HTTP status surfaces as a WebException from
        // GetResponse.
        System.Net.HttpWebRequest hwr = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(_url);
        hwr.ContentType = "application/x-www-form-urlencoded";
        string id = SYLoadManager.Ins.MainUserInfo.F_Id;
        string token = PlayerPrefs.GetString(SYLoadManager.TokenKey);
        hwr.Headers.Add("authToken", id + "|" + token);
        hwr.Method = "get";
        hwr.KeepAlive = true;
        System.Net.HttpWebResponse HttpWResp = (System.Net.HttpWebResponse)hwr.GetResponse();
        StreamReader SR = new StreamReader(HttpWResp.GetResponseStream());

        string res = SR.ReadToEnd();
        HttpWResp.Close();
        SR.Close();
        hwr.Abort();
        HttpWResp.Close();

        // Keeps only the text after the last </script> tag. Example:
        // "<script>a</script>{"state":"success"}" splits into two segments and returns the JSON. A
        // body without the tag is returned whole. An empty body yields no segments, and the index
        // lookup then throws.
        var ss = res.Split(new string[] { "</script>" }, StringSplitOptions.RemoveEmptyEntries);

        return ss[ss.Length - 1];
    }
    #region Web请求；可用于非ajax获取网络资源的方式
    /// <summary>
    /// web异步请求
    /// </summary>
    /// <param name="_url">地址</param>
    /// <param name="addHeader">是否添加header</param>
    private async Task<string> WebRequestGet(string _url, bool addHeader = true)
    {
        // Logs the URL without its query string, so values such as the password that CheckLoad
        // puts in the query stay out of the log. It then sends an async GET with a 6000 ms
        // timeout.
        int queryIndex = _url.IndexOf('?');
        Debug.Log("请求地址：" + (queryIndex < 0 ? _url : _url.Substring(0, queryIndex)));
        System.Net.HttpWebRequest hwr = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(_url);        
        hwr.ContentType = "application/x-www-form-urlencoded";
        // CheckLoad calls with addHeader false, so no stored id or token is read.
        if (addHeader)
        {
            string id = SYLoadManager.Ins.MainUserInfo.F_Id;
            string token = PlayerPrefs.GetString(SYLoadManager.TokenKey);
            hwr.Headers.Add("authToken", id + "|" + token);
        }
        hwr.Method = "get";
        hwr.KeepAlive = true;
        hwr.Timeout = 6000;
        Debug.Log("请求Headers：" + string.Join(",", hwr.Headers.AllKeys));
        // Execution resumes here after the reply arrives. A network failure or non-success status
        // throws out of this method into the async void caller, which then never queues its
        // callback.
        System.Net.HttpWebResponse HttpWResp = (await hwr.GetResponseAsync() as System.Net.HttpWebResponse);
        StreamReader SR = new StreamReader(HttpWResp.GetResponseStream());

        string res = SR.ReadToEnd();
        HttpWResp.Close();
        SR.Close();
        hwr.Abort();
        HttpWResp.Close();

        var ss = res.Split(new string[] { "</script>" }, StringSplitOptions.RemoveEmptyEntries);
        Debug.Log("返回：" + ss[ss.Length - 1]);
        // Each reply read here is checked for a rejected token before it is returned. This means a
        // rejected session redirects to login even when the caller ignores the result.
        CheckResultTokenInfo(ss[ss.Length - 1]);
        return ss[ss.Length - 1];

    }


    /// <summary>
    /// web异步请求
    /// </summary>
    /// <param name="_url">地址</param>
    /// <param name="jsonParam">json格式报文</param>
    /// <param name="dic">key-value格式报文</param>
    /// <param name="addHeader">是否添加header</param>
    private async Task<string> WebRequestPost(string _url, string jsonParam, Dictionary<string, string> dic = null, bool addHeader = true)
    {
        // Sends either a form body built from dic or, when dic is null, jsonParam as a JSON body.
        // Every caller in this class passes a dictionary.
        System.Net.HttpWebRequest hwr = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(_url);
        Debug.Log(string.Format("请求路径：{0}", _url));

        if (addHeader)
        {
            string id = SYLoadManager.Ins.MainUserInfo.F_Id;
            string token = PlayerPrefs.GetString(SYLoadManager.TokenKey);
            hwr.Headers.Add("authToken", id + "|" + token);
        }

        hwr.Method = "POST";
        hwr.Timeout = 6000;
        Debug.Log(string.Format("请求Headers：{0}", string.Join(",", hwr.Headers.AllKeys)));
        //是否form表单；1-是；0-json参数形式
        if (dic != null)
        {
            hwr.ContentType = "application/x-www-form-urlencoded";
            // Builds key=value pairs joined by &, with each side percent-encoded and a null value
            // turned into an empty string. Example: {a: "x y", b: null} becomes a=x%20y&b=.
            StringBuilder builder = new StringBuilder();
            int i = 0;
            foreach (var item in dic)
            {
                if (i > 0)
                    builder.Append("&");
                builder.AppendFormat("{0}={1}", Uri.EscapeDataString(item.Key), Uri.EscapeDataString(item.Value ?? ""));
                i++;
            }
            Debug.Log(string.Format("请求参数：{0}", builder));
            byte[] data = Encoding.UTF8.GetBytes(builder.ToString());
            // ContentLength must be set to the byte count before the request stream is opened.
            // UTF-8 multi-byte characters can make it larger than the string length.
            hwr.ContentLength = data.Length;

            using (Stream stream = hwr.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
                stream.Close();
            }
        }
        else
        {
            Debug.Log(string.Format("json报文：{0}", jsonParam));
            hwr.ContentType = "application/json;charset=UTF-8";
            byte[] byteData = UTF8Encoding.UTF8.GetBytes(jsonParam);

            int length = byteData.Length;
            hwr.ContentLength = length;
            var writer = hwr.GetRequestStream();
            writer.Write(byteData, 0, length);
            writer.Close();

        }

        // The reply is decoded as UTF-8, then trimmed and token-checked the same way as in
        // WebRequestGet.
        var webResponse = (await hwr.GetResponseAsync() as System.Net.HttpWebResponse);
        string content = new StreamReader(webResponse.GetResponseStream(), Encoding.GetEncoding("utf-8")).ReadToEnd();

        Debug.Log(string.Format("响应报文：{0}", content));
        var ss = content.Split(new string[] { "</script>" }, StringSplitOptions.RemoveEmptyEntries);
        CheckResultTokenInfo(ss[ss.Length - 1]);
        return ss[ss.Length - 1];

    }
    /// <summary>
    /// web异步请求
    /// </summary>
    private async Task<string> WebRequestGetTemp(string _url)
    {
        // Variant of WebRequestGet that takes the id from UserLoad.mFID and the token from the
        // "Token" preference key instead of SYLoadManager. It sets no timeout and skips the token
        // check.
        System.Net.HttpWebRequest hwr = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(_url);           
        hwr.ContentType = "application/x-www-form-urlencoded";
        string token = PlayerPrefs.GetString("Token");
        hwr.Headers.Add("authToken", UserLoad.mFID + "|" + token);
        Debug.Log("添加Header:" + UserLoad.mFID);
        hwr.Method = "get";
        hwr.KeepAlive = true;
        System.Net.HttpWebResponse HttpWResp = (await hwr.GetResponseAsync() as System.Net.HttpWebResponse);
        StreamReader SR = new StreamReader(HttpWResp.GetResponseStream());

        string res = SR.ReadToEnd();
        HttpWResp.Close();
        SR.Close();
        hwr.Abort();
        HttpWResp.Close();

        var ss = res.Split(new string[] { "</script>" }, StringSplitOptions.RemoveEmptyEntries);
        return ss[ss.Length - 1];

    }


    #endregion


    //检查token是否过期，其他设备登录
    private void CheckResultTokenInfo(string result)
    {
        // Parses any reply as a RequestInfo, and the empty catch ignores replies that are not JSON
        // objects. When state is error and the message contains the server's token-failure text,
        // it loads the login scene. Once the scene is loaded, it clears RefSYTokenFinish and shows
        // a tip.
        try
        {
            RequestInfo info = JsonUtility.FromJson<RequestInfo>(result);
            if (info.state == "error" && info.message.Contains("Token验证失败"))
            {
                SYLoadManager.Ins.LoadScene(MyScene.LoginScene, () =>
                {
                    SYLoadManager.Ins.RefSYTokenFinish = false;
                    UIManagerOld.Ins.ShowTips("该账号已在其它设备登录", 3);
                });
            }
        }
        catch (Exception)
        {
        }

    }
    /// <summary>
    /// Hex-encodes the MD5 hash of the string's bytes in the platform default encoding, with two
    /// lowercase digits per byte, so the result is always 32 characters. Non-ASCII input can hash
    /// differently where the default encoding differs.
    /// </summary>
    private string Md5Sum(string s)
    {
        var hash = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.Default.GetBytes(s));
        var sb = new System.Text.StringBuilder();
        for (var i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }
    #region 2020_8_20接口

    /// <summary>
    /// Sends the current account as an escaped query value. The parsed reply is queued in
    /// mTaskList, so the callback runs later from Update rather than inside the await continuation.
    /// </summary>
    public async void CheckToken(Action<RequestInfo> callBack)
    {
        string url = HttpDomName + CheckTokenAPI + string.Format("userAccount={0}", Uri.EscapeDataString(UserLoad.mUserAccount ?? ""));
        string res = await WebRequestGet(url);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callBack?.Invoke(info);
        }));
    }

    /// <summary>
    /// 提交用户资料信息(第一次登录)
    /// </summary>
    public async void UpdateUserInfo(string uJson, string aJson, string pJson, Action<RequestInfo> callback)
    {
        // Posts three JSON strings as form fields without the auth header. They are sent as text
        // and percent-encoded by WebRequestPost, not parsed here.
        string url = HttpDomName + UpdateUserInfoAPI;
        Dictionary<string, string> jsonInfo = new Dictionary<string, string>();
        jsonInfo.Add("userJson", uJson);
        jsonInfo.Add("areasJson", aJson);
        jsonInfo.Add("productsJson", pJson);
        Debug.Log("url="+ url );
        string res = await WebRequestPost(url, null, jsonInfo, false);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
        Debug.Log(res);
    }
    /// <summary>
    /// 用户信息验证（登录，初始化)
    /// </summary>
    public async void UserCheckLogin(string uCode, Action<RequestInfo> callback)
    {
        // Logs in by unique code alone. password, teamFlag and authToken go out as empty form
        // fields, and no auth header is added because addHeader is false.
        string url = HttpDomName + UserCheckLoginAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody.Add("userUniqueCode", uCode);
        uBody.Add("password", "");
        uBody.Add("teamFlag", "");
        uBody.Add("authToken", "");
        string res = await WebRequestPost(url, null, uBody, false);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
        Debug.Log(res);
    }
    /// <summary>
    /// token验证（自动登录)
    /// </summary>
    public async void UserCheckToken(string uCode, string authToken, Action<RequestInfo> callback)
    {
        // Sends the token as a form field and also, through addHeader true, inside the authToken
        // header built from the stored id and token.
        string url = HttpDomName + UserCheckTokenAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody.Add("userUniqueCode", uCode);
        uBody.Add("authToken", authToken);
        string res = await WebRequestPost(url, null, uBody, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
        Debug.Log(res);
    }
    /// <summary>
    /// 用户端发送邀请请求（卡片/30秒）
    /// </summary>
    public async void UserWaiting(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        // The new dictionary is replaced at once by the caller's, so _dic is sent as given.
        // heartBeatTime is updated only after a reply arrives and parses, so a failed request
        // leaves it unchanged.
        string url = HttpDomName + UserWaitingAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody = _dic;
        string res = await WebRequestPost(url, null, uBody, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
        Debug.Log(res);
        heartBeatTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// 专家端在线上线发送
    /// </summary>
    public async void ExpertWaiting(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        // Same flow as UserWaiting for the expert side, including the heartBeatTime update after
        // the reply.
        string url = HttpDomName + ExpertWaitingAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody = _dic;
        string res = await WebRequestPost(url, null, uBody, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
        Debug.Log(res);
        heartBeatTime = Time.realtimeSinceStartup;
    }
    /// <summary>
    /// 专家抢单（专家选择问答）
    /// </summary>
    public async void PreemptOrder(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        // Posts the caller's dictionary and, like the two waiting calls, refreshes heartBeatTime
        // once the reply has been parsed and queued.
        string url = HttpDomName + PreemptOrderAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody = _dic;
        string res = await WebRequestPost(url, null, uBody, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
        Debug.Log(res);
        heartBeatTime = Time.realtimeSinceStartup;
    }


    /// <summary>
    /// 用户端与专家端建立连接通话
    /// </summary>
    public async void UserAndExpertCall(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        // Posts the caller's dictionary and queues the parsed RequestInfo. heartBeatTime is not
        // touched here.
        string url = HttpDomName + UserAndExpertCallAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody = _dic;
        string res = await WebRequestPost(url, null, uBody, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
        Debug.Log(res);
    }
    /// <summary>
    /// 用户端（专家端5台-上限 的时候创建房间）
    /// </summary>
    public async void CreateConversationRoom(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        // Same post-and-queue pattern as UserAndExpertCall, against the room-creation endpoint.
        string url = HttpDomName + CreateConversationRoomAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody = _dic;
        string res = await WebRequestPost(url, null, uBody, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
        Debug.Log(res);
    }

    /// <summary>
    /// 专家拒绝（单人拒绝/结束通话/释放4G/）
    /// </summary>
    public async void ExpertRefuseInvite(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        // LeaveRoom calls this with an empty callback. The reply is still parsed, token-checked
        // and queued.
        string url = HttpDomName + ExpertRefuseInviteAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody = _dic;
        string res = await WebRequestPost(url, null, uBody, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
        Debug.Log(res);
    }

    /// <summary>
    /// 12.专家加入房间使用New 
    /// </summary>
    public async void ExpertAcceptInviteNew(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        // Passes _dic straight through and queues the reply without logging it.
        string url = HttpDomName + ExpertAcceptInviteNewAPI;
        string res = await WebRequestPost(url, null, _dic, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }

    /// <summary>
    /// 测试
    /// </summary>
    public async void GetTestUserRoleInfo(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        string url = HttpDomName + GetTestUserRoleInfoAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody = _dic;
        string res = await WebRequestPost(url, null, uBody, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }

    /// <summary>
    /// 企业知识库文件
    /// </summary>
    public async void GetMaterialList(Action<RequestDataInfo<EnterpriseFile>> callback)
    {
        // Unlike the RequestInfo calls, this parses state, message and the EnterpriseFile payload
        // in one FromJson call, so the callback receives typed data.
        string url = HttpDomName + GetMaterialListAPI;
        string res = await WebRequestGet(url);
        RequestDataInfo<EnterpriseFile> info = JsonUtility.FromJson<RequestDataInfo<EnterpriseFile>>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
        Debug.Log(res);
    }

    /// <summary>
    /// 标准检验项目列表
    /// </summary>
    public async void GetStandardCheckList(Action<RequestInfo> callback)
    {
        // GET without parameters. data stays as text for the callback to parse.
        string url = HttpDomName + GetStandardCheckListAPI;
        string res = await WebRequestGet(url);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }

    /// <summary>
    /// 标准检验项目步骤
    /// </summary>
    public async void GetStandardCheckStepList(string id, Action<RequestInfo> callback)
    {
        // The id is appended without escaping, so it has to be URL-safe already.
        string url = HttpDomName + GetStandardCheckStepListAPI + "?checkId=" + id;
        string res = await WebRequestGet(url);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }

    /// <summary>
    /// 标准检验项目内含图片和标准数据上传
    /// </summary>
    /// <param name="dataList">图片数据</param>
    public IEnumerator UploadStandardCheckInfo(List<string> fileName, List<byte[]> dataList, string jsonParam)
    {
        // Coroutine. jsonParam is appended to the URL as it is, so any query text it holds must
        // already be URL-formatted. Each image goes into the form under the same field name image,
        // with fileName[i] paired with dataList[i] by index. dataList therefore needs at least as
        // many entries as fileName.
        string url = HttpDomName + UploadStandardCheckInfoAPI + jsonParam;
        WWWForm wForm = new WWWForm();


        for (int i = 0; i < fileName.Count; i++)
        {
            wForm.AddBinaryData("image", dataList[i], fileName[i]);
        }

        using (UnityEngine.Networking.UnityWebRequest uwr = UnityEngine.Networking.UnityWebRequest.Post(url, wForm))
        {
            string id = SYLoadManager.Ins.MainUserInfo.F_Id;
            string token = PlayerPrefs.GetString(SYLoadManager.TokenKey);
            uwr.SetRequestHeader("authToken", id + "|" + token);

            // Polls once per frame until isDone, logging upload progress. The result is only
            // logged and token-checked, and nothing is returned to the caller.
            uwr.SendWebRequest();
            while (!uwr.isDone)
            {
                Debug.Log(uwr.uploadProgress);

                yield return 1;
            }
            if (uwr.isDone)
            {
                Debug.Log("上传结束");
            }

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("上传失败");
                Debug.Log(uwr.error);
            }
            else
            {
                Debug.Log("上传成功");
                string res = uwr.downloadHandler.text;
                CheckResultTokenInfo(res);
                Debug.Log(res);
            }
        }
    }
    /// <summary>
    /// 专家剩余流程接口
    /// </summary>
    public async void GetAssistanceInfo(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        // Posts the caller's dictionary and queues the parsed reply.
        string url = HttpDomName + GetAssistanceInfoAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody = _dic;
        string res = await WebRequestPost(url, null, uBody, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }
    /// <summary>
    /// 标准检验项目列表
    /// </summary>
    public async void GetStandardCheckInfo(string code, Action<RequestInfo> callback)
    {
        // The code is appended without escaping.
        string url = HttpDomName + GetStandardCheckInfoAPI + "?userUniqueCode=" + code;
        string res = await WebRequestGet(url);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }

    /// <summary>
    /// 专家评分
    /// </summary>
    public async void UpdateExpertScore(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        // Same post-and-queue flow, with the score fields supplied by the caller in _dic.
        string url = HttpDomName + UpdateExpertScoreAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody = _dic;
        string res = await WebRequestPost(url, null, uBody, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }

    /// <summary>
    /// 获取专家列表
    /// </summary>
    public async void GetExpertList(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        // Same post-and-queue flow. The expert list stays as data text for the callback to parse.
        string url = HttpDomName + GetExpertListAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody = _dic;
        string res = await WebRequestPost(url, null, uBody, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }
    /// <summary>
    /// 提交被邀请专家接口
    /// </summary>
    public async void InviteOtherExpertNew(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        // Posts _dic to the invite endpoint and queues the parsed reply.
        string url = HttpDomName + InviteOtherExpert;
        string res = await WebRequestPost(url, null, _dic, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }
    /// <summary>
    /// 获取权威数据统计数据
    /// </summary>
    public async void GetExpertStatistics(string uniqueCode, System.Action<RequestDataInfo<OverExpertData>> callback)
    {
        // Typed reply like GetMaterialList. uniqueCode is appended without escaping.
        string url = HttpDomName + TopExpertStatisticsAPI + "?uniqueCode=" + uniqueCode;
        string res = await WebRequestGet(url);
        RequestDataInfo<OverExpertData> info = JsonUtility.FromJson<RequestDataInfo<OverExpertData>>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }

    /// <summary>
    /// 获取权威数据柱状数据
    /// </summary>
    public async void GetExpertBarData(string uniqueCode, string startD, string endD, string typeFlag, string timeFlag,
        System.Action<RequestDataInfo<BarData>> callback)
    {
        // Query values are concatenated without escaping, so dates and flags must not contain &,
        // spaces or other reserved characters.
        string url = HttpDomName + BarExpertDataAPI +
            "?uniqueCode=" + uniqueCode +
            "&startDate=" + startD +
            "&endDate=" + endD +
            "&typeFlag=" + typeFlag +
            "&timeFlag=" + timeFlag;
        string res = await WebRequestGet(url);
        RequestDataInfo<BarData> info = JsonUtility.FromJson<RequestDataInfo<BarData>>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }

    /// <summary>
    /// 获取权威数据饼状数据
    /// </summary>
    public async void GetExpertPieData(string uniqueCode, string startD, string endD, string typeFlag,
        System.Action<RequestDataInfo<BarData>> callback)
    {
        // Same as GetExpertBarData without timeFlag, and its reply is also parsed as BarData.
        string url = HttpDomName + PieExpertDataAPI +
            "?uniqueCode=" + uniqueCode +
            "&startDate=" + startD +
            "&endDate=" + endD +
            "&typeFlag=" + typeFlag;

        string res = await WebRequestGet(url);
        RequestDataInfo<BarData> info = JsonUtility.FromJson<RequestDataInfo<BarData>>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }


    /// <summary>
    /// 获取权威数据用户活跃数据
    /// </summary>
    public async void GetExpertUserStatus(System.Action<RequestDataInfo<UserStatus>> callback)
    {
        // The callback receives UserStatus counts, whose offline values are derived locally.
        string url = HttpDomName + GetExpertUserStatusAPI;
        string res = await WebRequestGet(url);
        RequestDataInfo<UserStatus> info = JsonUtility.FromJson<RequestDataInfo<UserStatus>>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }
    /// <summary>
    /// 获取软件更新
    /// </summary>
    public async void GetAppUpdate(Dictionary<string, string> _dic, System.Action<RequestDataInfo<AppInfo>> callback)
    {
        // Typed AppInfo reply. The request form comes from _dic.
        string url = HttpDomName + GetAppUpdateAPI;
        string res = await WebRequestPost(url, null, _dic, true);
        RequestDataInfo<AppInfo> info = JsonUtility.FromJson<RequestDataInfo<AppInfo>>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }
    /// <summary>
    /// 用户退出专家结束通话
    /// </summary>
    public async void UserLogout(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        // Posts _dic and queues the parsed reply.
        string url = HttpDomName + UserLogoutAPI;
        string res = await WebRequestPost(url, null, _dic, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }

    /// <summary>
    /// 上传二维码数据
    /// </summary>
    public async void UploadQrData(Dictionary<string, string> _dic, Action<RequestInfo> callback)
    {
        // Posts the caller's dictionary and queues the parsed reply.
        string url = HttpDomName + UploadQrDataAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody = _dic;
        string res = await WebRequestPost(url, null, uBody, true);
        RequestInfo info = JsonUtility.FromJson<RequestInfo>(res);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(info);
        }));
    }

    /// <summary>
    /// 获取二维码数据
    /// </summary>
    public async void GetQrData(Dictionary<string, string> _dic, Action<string> callback)
    {
        // Unlike the other calls, the callback gets the raw reply text after the last </script>
        // tag, left unparsed.
        string url = HttpDomName + GetQrDataAPI;
        Dictionary<string, string> uBody = new Dictionary<string, string>();
        uBody = _dic;
        string res = await WebRequestPost(url, null, uBody, true);
        mTaskList.Add(new Action(() =>
        {
            callback?.Invoke(res);
        }));
    }
    #endregion

    /// <summary>
    /// 登录服务器
    /// </summary>
    public async void CheckLoad(string account, string Password, System.Action<RequestInfo> callBack)
    {
        // Sends the account and password escaped in the query with no auth header. It then parses
        // the data text of the reply into mUserInfo before queuing the callback, so mUserInfo is
        // already updated when the callback runs.
        string token = PlayerPrefs.GetString("Token");

        string header = token == null ? "" : ("&authToken=" + token);
        string url = HttpDomName + CheckLoadAPI + string.Format("userAccount={0}&password={1}", Uri.EscapeDataString(account ?? ""), Uri.EscapeDataString(Password ?? ""));
        string res = await WebRequestGet(url, false);
        RequestInfo resLoadInfo = JsonUtility.FromJson<RequestInfo>(res);
        mUserInfo = JsonUtility.FromJson<UserInfo>(resLoadInfo.data.ToString());

        mTaskList.Add(new Action(() =>
        {
            callBack?.Invoke(resLoadInfo);
        }));
    }
    /// <summary>
    /// 呼叫前的等待
    /// </summary>
    public IEnumerator CallWait(Action<UserListInfo> callBack)
    {
        // Yields one frame, then runs one blocking HttpTest per team id in UserLoad.Ins.mTeamId,
        // all within the same frame. Results from all teams are merged, keeping the first entry
        // seen for each F_UserAccount. The merged list goes to callBack directly, not through
        // mTaskList.
        yield return 0;

        UserListInfo resObj = new UserListInfo();

        Dictionary<string, string> dicExp = new Dictionary<string, string>();
        foreach (string item in UserLoad.Ins.mTeamId)
        {
            // UserType 0 sends role type 002, and any other value sends 001.
            string type = UserLoad.UserType == 0 ? "002" : "001";
            string url = HttpDomName + CallWaitAPI + string.Format("companyName={0}&teamId={1}&userAccount={2}&roleType={3}", UserLoad.mCompany, item, UserLoad.mUserAccount, type);
            string res = HttpTest(url);
            Debug.Log("res.data=" + url);
            Debug.Log("res.data=" + res);
            RequestInfo refInfo = JsonUtility.FromJson<RequestInfo>(res);
            Debug.Log("res.data=" + refInfo.data);
            // JsonUtility cannot parse a bare array, so a payload starting with [ is wrapped to
            // match UserListInfo. Example: [{...},{...}] becomes {"otherProList":[{...},{...}]}.
            if (refInfo.data[0] == '[')
            {
                refInfo.data = "{\"otherProList\":" + refInfo.data + "}";
            }
            Debug.Log(refInfo.data);
            UserListInfo info = JsonUtility.FromJson<UserListInfo>(refInfo.data);
            foreach (var exp in info.otherProList)
            {
                // The dictionary serves only as a seen-set. The stored role value is not read.
                if (!dicExp.ContainsKey(exp.F_UserAccount))
                {
                    resObj.otherProList.Add(exp);
                    dicExp.Add(exp.F_UserAccount, exp.F_UserRole);
                }
            }
        }
        callBack?.Invoke(resObj);
    }
    /// <summary>
    /// Builds today's local date as year-month-day with two-digit month and day. Month 3 and day 7
    /// are padded to 03 and 07, while 11 and 25 stay as they are.
    /// </summary>
    string GetDateStr()
    {
        //2017-11-25格式
        string dateStrM = "";
        string dateStrD = "";
        int year;
        int month;
        int day;
        year = System.DateTime.Now.Year;
        month = System.DateTime.Now.Month;
        day = System.DateTime.Now.Day;
        if (month < 10)
        {
            dateStrM = "0";

        }
        if (day < 10)
        {
            dateStrD = "0";
        }
        return year.ToString() + "-" + dateStrM + month.ToString() + "-" + dateStrD + day.ToString();
    }
    /// <summary>
    /// 获取专家工作信息
    /// </summary>
    public WorkData GetWorkData()
    {
        // Blocking call that queries today's figures for the logged-in expert. It parses the data
        // text into WorkData and returns it to the caller directly.
        string dateTime = GetDateStr();
        string url = HttpDomName + ExpertWorkDataAPI + string.Format("expertAccount={0}&day={1}", UserLoad.mUserAccount, dateTime);
        string res = HttpTest(url);
        RequestInfo refInfo = JsonUtility.FromJson<RequestInfo>(res);
        WorkData d = JsonUtility.FromJson<WorkData>(refInfo.data);
        return d;
    }
    /// <summary>
    /// 呼叫方和被呼叫方
    /// </summary>
    public RequestInfo CallUser(string id, int callFlag)
    {
        // callCount grows on every call and sets messageFlag to 1 on every third call, 0
        // otherwise. Example: calls 1 and 2 send 0, call 3 sends 1, and call 6 sends 1 again.
        callCount++;
        int reqFlag;
        if (callCount % 3 == 0)
        {
            reqFlag = 1;
        }
        else
        {
            reqFlag = 0;
        }

        // When UserType is 0, the local account is the user and id is the expert. Otherwise the
        // two roles are swapped.
        string userId = id;
        string expertId = UserLoad.mUserAccount;
        if (UserLoad.UserType == 0)
        {
            userId = UserLoad.mUserAccount;
            expertId = id;
        }
        string type = UserLoad.UserType == 0 ? "002" : "001";
        string url = HttpDomName + CallUserAPI + string.Format("expertAccount={0}&userAccount={1}&roleType={2}&callFlag={3}&messageFlag={4}", expertId, userId, type, callFlag, reqFlag);
        string res = HttpTest(url);
        RequestInfo resObj = JsonUtility.FromJson<RequestInfo>(res);
        Debug.Log("呼叫结果：" + url);
        return resObj;
    }
    /// <summary>
    /// 发起会话
    /// </summary>
    public RequestInfo CreateConversation(string id)
    {
        // Uses role type 2 or 1 here, not the 002 or 001 of the other calls, with the same role
        // swap as CallUser.
        string type = UserLoad.UserType == 0 ? "2" : "1";
        string userId = id;
        string expertId = UserLoad.mUserAccount;
        if (UserLoad.UserType == 0)
        {
            userId = UserLoad.mUserAccount;
            expertId = id;
        }
        string url = HttpDomName + CreateConversationAPI + string.Format("expertAccount={0}&userAccount={1}&roleType={2}", expertId, userId, type);
        string res = HttpTest(url);
        RequestInfo resObj = JsonUtility.FromJson<RequestInfo>(res);

        return resObj;
    }
    /// <summary>
    /// 离开房间
    /// </summary>
    public void LeaveRoom0(string id)
    {
        // Blocking GET. The reply is read but not parsed or token-checked.
        string url = HttpDomName + LeaveRoomAPI + string.Format("ansAccount={0}&roomId={1}", UserLoad.mUserAccount, id);
        var res = HttpTest(url);
    }

    /// <summary>
    /// 新--离开房间
    /// </summary>
    public void LeaveRoom(string id)
    {
        // Goes through the async ExpertRefuseInvite with an empty callback, so it returns at once
        // and ignores the result.
        Dictionary<string, string> deic = new Dictionary<string, string>();
        deic.Add("ansUniqueCode", SYLoadManager.Ins.MainUserInfo.F_UniqueCode);
        deic.Add("roomId", id);
        ExpertRefuseInvite(deic, (res) => { });
    }

    /// <summary>
    /// 退出系统
    /// </summary>
    public void Logout()
    {
        // Blocking GET with role type 002 for UserType 0 and 001 otherwise. The reply is
        // discarded.
        string type = UserLoad.UserType == 0 ? "002" : "001";
        string url = HttpDomName + LogoutAPI + string.Format("userAccount={0}&roleType={1}", UserLoad.mUserAccount, type);
        string res = HttpTest(url);

    }

    /// <summary>
    /// 上传录音录像文件
    /// </summary>
    public IEnumerator UploadTempFile(string fullfilename, byte[] data, bool temp = false)
    {
        // Backslashes become slashes so the last path segment can be taken as the upload name.
        // Example: a\b\c.wav becomes a/b/c.wav and uploads as c.wav.
        string url = HttpDomName + UploadTempFileAPI + UserLoad.mUserAccount;

        if (fullfilename.IndexOf("\\") != -1)
        {
            fullfilename = fullfilename.Replace("\\", "/");
        }
        string[] ss = fullfilename.Split('/');
        string filename = ss[ss.Length - 1];

        WWWForm wForm = new WWWForm();
        wForm.AddBinaryData("image", data, filename);
        using (UnityEngine.Networking.UnityWebRequest uwr = UnityEngine.Networking.UnityWebRequest.Post(url, wForm))
        {
            string id = SYLoadManager.Ins.MainUserInfo.F_Id;
            string token = PlayerPrefs.GetString(SYLoadManager.TokenKey);
            uwr.SetRequestHeader("authToken", id + "|" + token);

            uwr.SendWebRequest();
            while (!uwr.isDone)
            {
                Debug.Log(uwr.uploadProgress);

                yield return 1;
            }
            if (uwr.isDone)
            {
                Debug.Log("上传结束");
            }
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("上传失败");
                Debug.Log(uwr.error);
            }
            else
            {
                Debug.Log("上传成功");
                string res = uwr.downloadHandler.text;
                CheckResultTokenInfo(res);
                Debug.Log(res);
                // After a successful upload, the reply is trimmed after the last </script> tag and
                // parsed as UploadFileRequestInfo. Its materialName is then sent as a stream
                // message to Global.Ins.RemoteSrc.mDSID. The S field ends in 4 when temp is true
                // and in 2 otherwise.
                var ss1 = res.Split(new string[] { "</script>" }, StringSplitOptions.RemoveEmptyEntries);
                UploadFileRequestInfo info = JsonUtility.FromJson<UploadFileRequestInfo>(ss1[ss1.Length - 1]);
                Debug.Log("文件ID:" + info.materialName);

                string param = "T=11;F=" + info.materialName + ";S=00" + (temp ? "4" : "2");
                TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, param);

            }
        }
    }

    /// <summary>
    /// 获取文件信息
    /// </summary>
    public string GetFileInfo(string fileId)
    {
        // Uses its own path with fileFlag=2 and parses the raw reply directly as
        // MaterialItemsDetailEntity, without the RequestInfo envelope. Only the file path is
        // returned.
        string url = HttpDomName + "/GetFileInfo?fileId=" + fileId + "&fileFlag=2";
        string res = HttpTest(url);
        MaterialItemsDetailEntity info = JsonUtility.FromJson<MaterialItemsDetailEntity>(res);
        return info.F_FilePath;
    }

    /// <summary>
    /// 邀请别人加入房间
    /// </summary>
    public RequestInfo AskJoinRoom(string ans, int csllFlag = 1)
    {
        // Blocking GET with the local account as asker. The csllFlag parameter is sent as callFlag
        // and defaults to 1.
        string url = HttpDomName + AskJoinRoomAPI + string.Format("?askAccount={0}&ansAccount={1}&callFlag={2}", UserLoad.mUserAccount, ans, csllFlag);
        string res = HttpTest(url);
        RequestInfo resObj = JsonUtility.FromJson<RequestInfo>(res);
        return resObj;

    }
    /// <summary>
    ///  接受邀请
    /// </summary>
    public RequestInfo ExpertAcceptInvite(string roomId)
    {
        // Blocking GET with the local account as the accepting expert. The parsed envelope is
        // returned directly.
        string url = HttpDomName + ExpertAcceptInviteAPI + string.Format("?expertAccount={0}&roomId={1}", UserLoad.mUserAccount, roomId);
        string res = HttpTest(url);
        RequestInfo resObj = JsonUtility.FromJson<RequestInfo>(res);
        return resObj;
    }
    /// <summary>
    /// 根据id获取房间信息
    /// </summary>
    public RoomInfo GetRoomInfoById(string id)
    {
        // Only a success state leads to parsing the data text. Any other reply returns an empty
        // RoomInfo rather than null, so callers can test F_RoomId or the list counts.
        string url = HttpDomName + GetRoomInfoByIdAPI + string.Format("roomId={0}", id);
        Debug.Log("房间信息" + url);
        string res = HttpTest(url);
        Debug.Log("房间信息" + res);
        RequestInfo resObj = JsonUtility.FromJson<RequestInfo>(res);
        if (resObj.state == "success")
        {
            return JsonUtility.FromJson<RoomInfo>(resObj.data);
        }
        return new RoomInfo();
    }
    /// <summary>
    /// 上传声网ID
    /// </summary>
    public void UpdateAgoraId(string id)
    {
        // Blocking GET that registers id under the local account, with role type 002 for UserType
        // 0 and 001 otherwise. The reply is only logged.
        string type = UserLoad.UserType == 0 ? "002" : "001";
        string url = HttpDomName + UpdateAgoraIdAPI + string.Format("agoraId={0}&account={1}&roleType={2}", id, UserLoad.mUserAccount, type);
        Debug.Log("上传声网ID" + url);
        string res = HttpTest(url);
        Debug.Log("上传声网ID返回" + res);
    }

    /// <summary>
    ///上传视频文件(新接口)
    /// </summary>
    public IEnumerator UploadMediaFileByUWR(string fullfilename, string code, string type1 = "视频项目1", string type2 = "类型A")
    {
        // The project code and type names are formatted into the query without escaping. The whole
        // file is read into memory before the upload starts.
        string url = HttpDomName + mediaApi + string.Format("projCode={0}&projName={1}&fileTypeName={2}", code, type1, type2);
        Debug.Log("视频上传地址：" + url);
        if (fullfilename.IndexOf("\\") != -1)
        {
            fullfilename = fullfilename.Replace("\\", "/");
        }

        byte[] data = System.IO.File.ReadAllBytes(fullfilename);
        // Size in megabytes for the upload list UI. Example: 5242880 bytes gives 5.0.
        float fileSize = data.Length * 1.0f / 1048576/*1024 / 1024*/;
        Debug.Log("视频大小：" + fileSize + "M");
        string[] ss = fullfilename.Split('/');
        string filename = ss[ss.Length - 1];
        Global.Ins.UpLoadUIMan.SetUploadListActive(true);
        // Registers an entry in the upload UI list. The entry is updated each frame with
        // uploadProgress and removed once the request finishes, whether it succeeded or failed.
        var ulInfo = Global.Ins.UpLoadUIMan.CreateNewUploadTask(filename, fullfilename, fileSize);

        WWWForm wForm = new WWWForm();
        wForm.AddBinaryData("video", data, filename);
        using (UnityEngine.Networking.UnityWebRequest uwr = UnityEngine.Networking.UnityWebRequest.Post(url, wForm))
        {
            string token = PlayerPrefs.GetString("Token");
            // Header built from UserLoad.mFID and the "Token" preference, as in WebRequestGetTemp,
            // not from SYLoadManager.
            uwr.SetRequestHeader("authToken", UserLoad.mFID + "|" + token);
            Debug.Log("添加Header:" + UserLoad.mFID);
            uwr.SendWebRequest();
            while (!uwr.isDone)
            {
                Debug.Log(uwr.uploadProgress);
                ulInfo.Progress = uwr.uploadProgress;
                yield return 1;
            }
            Global.Ins.UpLoadUIMan.DeleteUploadTask(ulInfo.UploadID);
            if (uwr.isDone)
            {
                Debug.Log("上传结束");
            }

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("上传失败");
                Debug.Log(uwr.error);
            }
            else
            {
                Debug.Log("上传成功");
                Debug.Log(uwr.downloadHandler.text);
            }
        }
    }
    /// <summary>
    /// 企业远程文件
    /// </summary>
    public EnterpriseFile GetEnterpriseFileByHttp(int fileState = 0)
    {
        // fileState 0 selects the material list, and 1 selects the video list. Any other value
        // keeps the material list set before the switch. The raw reply is parsed straight into
        // EnterpriseFile with no envelope.
        string file = GetFileAPI;
        switch (fileState)
        {
            case 0:
                file = GetFileAPI;
                break;
            case 1:
                file = VideoFileAPI;
                break;
            default:
                break;
        }

        string url = HttpDomName + file;
        Debug.Log("请求企业知识库" + url);
        string res = HttpTest(url);
        Debug.Log("请求企业知识库返回：" + res);
        EnterpriseFile info = JsonUtility.FromJson<EnterpriseFile>(res);

        Debug.Log(info.itemList.Count);
        return info;
    }

    /// <summary>
    /// 发送消息
    /// </summary>
    public string SendTalkMess(string mess)
    {
        // Escapes the text into the query. On success it returns the new message id from the data
        // payload, otherwise null.
        string url = HttpDomName + SendTalkMessAPI + string.Format("?textContent={0}", Uri.EscapeDataString(mess ?? ""));
        string res = HttpTest(url);
        RequestInfo resObj = JsonUtility.FromJson<RequestInfo>(res);
        if (resObj.state == "success")
        {
            Debug.Log("info.data=" + resObj.data);
            TalkInfo info = JsonUtility.FromJson<TalkInfo>(resObj.data);
            return info.F_Id;
        }
        return null;
    }
    /// <summary>
    /// 查看消息
    /// </summary>
    public string GetTalkMess(string id)
    {
        // Returns the message content on success and null otherwise. The id is sent without
        // escaping.
        string url = HttpDomName + GetTalkMessAPI + string.Format("?id={0}", id);
        string res = HttpTest(url);
        RequestInfo resObj = JsonUtility.FromJson<RequestInfo>(res);
        if (resObj.state == "success")
        {
            Debug.Log("info.data=" + resObj.data);
            TalkInfo info = JsonUtility.FromJson<TalkInfo>(resObj.data);
            return info.F_Content;
        }
        return null;
    }

    /// <summary>
    /// Payload of the two talk calls. SendTalkMess reads only F_Id, and GetTalkMess reads only
    /// F_Content.
    /// </summary>
    public class TalkInfo
    {
        public string F_Id = "";
        public string F_Content = "";
    }
    /// <summary>
    /// 检查图片是否已经存在
    /// </summary>
    public bool CheckImgCache(string _url)
    {
        // A cached image's file name is the URL's string hash code appended to ImgPath, the same
        // naming SetAsyncImage and DownloadImage use. Example: a URL hashing to -12345 maps to the
        // file -12345 in the image cache folder.
        return File.Exists(ImgPath + _url.GetHashCode());
    }

    /// <summary>
    /// 检测文件是否已经存在
    /// </summary>
    public bool CheckPdfCache(string _url)
    {
        // Same hash naming as CheckImgCache, under PdfPath.
        return File.Exists(PdfPath + _url.GetHashCode());
    }



    /// <summary>
    /// 加载图片
    /// </summary>
    public void SetAsyncImage(Image _ima, string _Url, System.Action<float, Sprite> progress, bool sizeAuto, int dlId = 0, bool isCut = false)
    {
        // Chooses between downloading and reading the cached file by whether the hashed cache file
        // exists. Both paths report progress and the finished sprite through the same callback.
        // dlId is compared with DownLoadID after loading, so raising DownLoadID drops results from
        // requests started with an older id.
        if (!File.Exists(ImgPath + _Url.GetHashCode()))
        {
            print("32211::下载图片");
            StartCoroutine(DownloadImage(_ima, _Url, progress, sizeAuto, dlId, isCut));
            return;
        }
        print("32211::加载本地图片");
        StartCoroutine(LoadLocalImage(_ima, _Url, progress, sizeAuto, dlId, isCut));
    }
    /// <summary>
    /// Current download generation. Image coroutines deliver a sprite only if the dlId they were
    /// started with still equals this value.
    /// </summary>
    [HideInInspector]
    public int DownLoadID = 0;

    private void KeepImgSizeRatio(Image img, Vector2 size)
    {
        //////防止缩放
        //// 计算宽高比
        var imgSize = img.GetComponent<RectTransform>();
        // Compares how much the rect would scale on each axis to match the texture. It then keeps
        // one sizeDelta side and derives the other from the texture's aspect ratio. Example: a
        // rect of 200 by 100 and a texture of 400 by 400 give scaleX 0.5 and scaleY 0.25, so width
        // is kept and height becomes width times 1.
        float scaleX = imgSize.rect.size.x / size.x;
        float scaleY = imgSize.rect.size.y / size.y;
        //// 保持宽高比
        if (scaleX > scaleY)
        {
            float scaleRatio = size.y / size.x;
            imgSize.sizeDelta = new Vector2(imgSize.sizeDelta.x, imgSize.sizeDelta.x * scaleRatio);
        }
        else
        {
            float scaleRatio = size.x / size.y;
            imgSize.sizeDelta = new Vector2(imgSize.sizeDelta.y * scaleRatio, imgSize.sizeDelta.y);
        }
    }
    IEnumerator ShowProgress(WWW www, System.Action<float, Sprite> progress)
    {
        // Reports WWW progress with a null sprite once per frame until the request is done.
        // DownloadImage then reports 1 itself.
        while (!www.isDone)
        {
            progress?.Invoke(www.progress, null);
            yield return 0;
        }
    }


    /// <summary>
    /// 异步从网络下载图片资源文件
    /// </summary>
    IEnumerator DownloadImage(Image _ima, string _Url, System.Action<float, Sprite> progress, bool sizeAuto, int dlId = 0, bool isCut = false)
    {
        print("用WWW加载网络图片");

        // The PNG is written to the cache before the DownLoadID check. This means a superseded
        // download still fills the cache for later calls.
        WWW www = new WWW(_Url);
        StartCoroutine(ShowProgress(www, progress));
        yield return www;
        progress?.Invoke(1, null);
        // On error nothing is written, and the callback has received only progress 1 with a null
        // sprite.
        if (www != null && string.IsNullOrEmpty(www.error))
        {
            Texture2D t = www.texture;
            byte[] bytes = t.EncodeToPNG();
            File.WriteAllBytes(ImgPath + _Url.GetHashCode(), bytes);
            if (dlId != DownLoadID)
            {
                yield break;
            }
            // Crops a non-square texture to a square whose side is the shorter dimension, starting
            // at the 0,0 corner. Example: 300 by 200 becomes 200 by 200.
            if (isCut && t.width != t.height)
            {
                if (t.width > 100 || t.height > 100)
                {
                    Debug.LogWarning("切割图片太大，注意效率问题");
                }
                int min = Math.Min(t.width, t.height);
                t = ImgUtils.CutOut(t, 0, 0, min, min);

            }
            // Pivot 0.5, 0.5 centres the sprite. The callback receives it before it is assigned to
            // the image, whose colour is then set to white.
            Sprite sp = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            progress?.Invoke(1, sp);
            if (_ima != null)
            {
                _ima.sprite = sp;

                _ima.color = Color.white;
                if (sizeAuto)
                {
                    KeepImgSizeRatio(_ima, new Vector2(t.width, t.height));
                }
            }
        }
        print("end用WWW加载网络图片");
    }

    IEnumerator LoadLocalImage(Image _ima, string _Url, System.Action<float, Sprite> progress, bool sizeAuto, int dlId = 0, bool isCut = false)
    {
        // Reads the cached file through a file URL. Unlike DownloadImage, it checks DownLoadID
        // before decoding, so a superseded load creates no sprite.
        string filePath = "file:///" + ImgPath + _Url.GetHashCode();
        WWW www = new WWW(filePath);
        progress?.Invoke(0, null);
        yield return www;
        progress?.Invoke(1, null);
        if (dlId != DownLoadID)
        {
            yield break;
        }
        if (www != null && string.IsNullOrEmpty(www.error))
        {
            Texture2D t = www.texture;
            if (isCut && t.width != t.height)
            {
                if (t.width > 100 || t.height > 100)
                {
                    Debug.LogWarning("切割图片太大，注意效率问题");
                }
                int min = Math.Min(t.width, t.height);
                t = ImgUtils.CutOut(t, 0, 0, min, min);

            }
            Sprite sp = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
            progress?.Invoke(1, sp);
            if (_ima != null)
            {
                _ima.sprite = sp;
                _ima.color = Color.white;
                if (sizeAuto)
                {
                    KeepImgSizeRatio(_ima, new Vector2(t.width, t.height));
                }
            }
        }

        print("end加载本地图片:" + filePath);

    }

    /// <summary>
    /// 异步加载PDF
    /// </summary>
    public void LoadAsyncPdf(string url, Action<float, string> progress)
    {
        // Starts LoadPdf as a coroutine on this component and returns at once.
        StartCoroutine(LoadPdf(url, progress));
    }

    IEnumerator ShowProgress(WWW www, System.Action<float, string> progress)
    {
        while (!www.isDone)
        {
            progress?.Invoke(www.progress, null);
            yield return 0;
        }
    }
    IEnumerator LoadPdf(string url, System.Action<float, string> progress)
    {
        // Uses the cached copy through a file URL when it exists, otherwise the remote URL. Either
        // way, a successful load writes the bytes back to the cache path and passes that path to
        // the callback with progress 1. Failure reports progress 1 with a null path.
        string filePath = PdfPath + url.GetHashCode();
        if (File.Exists(filePath))
        {
            Debug.Log("加载本地pdf文件");
            url = "file:///" + PdfPath + url.GetHashCode();
        }
        else
        {
            Debug.Log("加载网络pdf文件");
        }
        WWW www = new WWW(url);
        StartCoroutine(ShowProgress(www, progress));
        yield return www;
        if (www != null && string.IsNullOrEmpty(www.error))
        {
            File.WriteAllBytes(filePath, www.bytes);
            progress?.Invoke(1, filePath);
        }
        else
        {
            progress?.Invoke(1, null);
        }

    }
    /// <summary>
    /// 判断是否开始下载Apk文件,
    /// </summary>
    [HideInInspector]
    public bool StartDLApk = true;
    /// <summary>
    /// Besides reporting progress, it disposes the WWW and stops when StartDLApk becomes false,
    /// which is how a running APK download is cancelled from outside.
    /// </summary>
    private IEnumerator ShowApkProgress(WWW www, System.Action<float, string> progress)
    {
        while (!www.isDone)
        {
            if (!StartDLApk)
            {
                www.Dispose();
                yield break;
            }
            progress?.Invoke(www.progress, null);
            yield return 0;
        }
    }
    /// <summary>
    /// 异步从网络下载连接文件资源文件
    /// </summary>
    public IEnumerator DownloadApk(string _Url, System.Action<float, string> progress)
    {
        print("用WWW下载安装包");

        // Reset to true at the start so that an earlier cancellation does not stop this download
        // at once.
        StartDLApk = true;
        WWW www = new WWW(_Url);
        StartCoroutine(ShowApkProgress(www, progress));

        yield return www;
        if (www != null && string.IsNullOrEmpty(www.error))
        {
            // The package is always written as ar.apk in the APK cache, and File.WriteAllBytes
            // overwrites any earlier file at that path. The callback receives that path with
            // progress 1.
            string apkPath = ApkPath + "ar.apk";
            if (Directory.Exists(apkPath))
            {
                File.Delete(apkPath);
            }
            File.WriteAllBytes(apkPath, www.bytes);
            progress?.Invoke(1, apkPath);
        }
        else
        {
            // On failure the callback gets progress -1 and the error text, which is an empty
            // string when WWW reports none. A tip then shows the error.
            string errorInfo = "";
            if (!string.IsNullOrEmpty(www.error))
            {
                errorInfo = www.error;
            }
            progress?.Invoke(-1, errorInfo);
            UIManagerOld.Ins.ShowDTips(www.error, 3);
        }
        print("用WWW下载安装包");
    }

    #region 服务端声网录制方式

    /// <summary>
    /// Credentials passed to every VideoRecording call below.
    /// </summary>
    private string AgoraAppId = "YOUR_AGORA_APP_ID";
    private string AgoraToken = "YOUR_AGORA_CUSTOMER_CREDENTIAL";
    /// <summary>
    /// Set by StartRecording and read by CheckRecordQuery and StopRecording.
    /// </summary>
    private string AgoraSid;
    private string AgoraUserId;
    /// <summary>
    /// Set by GetVideoResourceId. StartRecording, CheckRecordQuery and StopRecording all reuse it,
    /// so GetVideoResourceId has to succeed first.
    /// </summary>
    private string _resourceId;

    /// <summary>
    /// 获取资源id
    /// </summary>
    public void GetVideoResourceId(string channelName, System.Action<bool> callBack = null)
    {
        string url = WindowsFormsApplication3.VideoRecording._baseUrlResource;
        // Picks a random recorder user id from 1 to 999998, since Random.Range with ints excludes
        // the maximum. StartRecording and StopRecording send the same id, so it is kept in a
        // field.
        AgoraUserId = UnityEngine.Random.Range(1, 999999).ToString();
        string resId = WindowsFormsApplication3.VideoRecording.GetVideoResourceId(url, AgoraAppId, AgoraToken, channelName, AgoraUserId);

        // On failure the callback gets false, and the previous _resourceId stays in place.
        if (string.IsNullOrEmpty(resId))
        {
            Debug.Log("服务端录像：获取资源失败");
            callBack?.Invoke(false);
            return;
        }

        Debug.Log("服务端录像：获取资源成功：" + resId);
        _resourceId = resId;
        callBack?.Invoke(true);
    }
    /// <summary>
    /// cloudrecording是我们的录制的接口，mode可以设置为individual、mix、web，mix为混流录制，individual为单流录制，web为web录制
    /// </summary>
    public void StartRecording(string channelName, string recordId)
    {
        string url = WindowsFormsApplication3.VideoRecording._baseUrlStart;
        string sid = WindowsFormsApplication3.VideoRecording.VideoStart(url, AgoraAppId, _resourceId, AgoraToken, channelName, AgoraUserId, recordId);

        // An empty sid leaves AgoraSid unchanged, so later query or stop calls use whatever sid
        // was stored before.
        if (string.IsNullOrEmpty(sid))
        {
            Debug.Log("服务端录像：启动录制失败");
            return;
        }

        Debug.Log("服务端录像：启动录制成功：" + sid);
        AgoraSid = sid;
    }
    /// <summary>
    /// 查询状态
    /// </summary>
    public void CheckRecordQuery()
    {
        string url = WindowsFormsApplication3.VideoRecording._baseUrlQuery;
        // Only logs the query result as JSON.
        var info = WindowsFormsApplication3.VideoRecording.VideoQuery(url, AgoraAppId, _resourceId, AgoraSid, AgoraToken);

        if (info == null)
        {
            Debug.Log("服务端录像：查询失败");
            return;
        }

        Debug.Log("服务端录像：查询结果：" + JsonUtility.ToJson(info));
    }
    /// <summary>
    /// 停止录像
    /// </summary>
    public void StopRecording(string channelName)
    {
        string url = WindowsFormsApplication3.VideoRecording._baseUrlStop;
        // On success, the file list from the stop reply is passed to UpdateVideoRecord together
        // with the channel name, which is sent as assistOrderId.
        var info = WindowsFormsApplication3.VideoRecording.VideoStop(url, AgoraAppId, _resourceId, AgoraSid, AgoraToken, channelName, AgoraUserId);

        if (info == null)
        {
            Debug.Log("服务端录像：停止录制失败");
            return;
        }

        Debug.Log("服务端录像：停止录制成功：" + JsonUtility.ToJson(info));
        UpdateVideoRecord(channelName, info.serverResponse.fileList);
    }
    /// <summary>
    /// 修改视频记录
    /// </summary>
    public async void UpdateVideoRecord(string channelName, string videoFileName)
    {
        // channelName and the file list are formatted into the query without escaping. The parsed
        // reply is not passed anywhere, so this only sends the update and runs the token check
        // inside WebRequestGet.
        string url = HttpDomName + UpdateVideoRecordAPI + string.Format("?assistOrderId={0}&videoFileName={1}", channelName, videoFileName);

        string res = await WebRequestGet(url);
        RequestDataInfo<AppInfo> info = JsonUtility.FromJson<RequestDataInfo<AppInfo>>(res);
    }

    #endregion

    #region Http数据层 --->逻辑

    /// <summary>
    /// Queue of callbacks filled by the async request methods and drained by DoTaskList from
    /// Update, so the callbacks run from Unity's frame loop rather than directly after an await.
    /// </summary>
    private List<System.Action> mTaskList = new List<System.Action>();
    private void DoTaskList()
    {
        if (mTaskList.Count <= 0)
        {
            return;
        }
        // Each invoked entry is removed right after it runs. Removal shifts later entries down
        // while i still advances, so entries passed over in this pass stay queued for a later
        // frame.
        for (int i = 0; i < mTaskList.Count; i++)
        {
            try
            {
                mTaskList[i]?.Invoke();
                mTaskList.Remove(mTaskList[i]);
            }
            catch (Exception)
            {
                // A callback that throws is removed, and the exception is rethrown, which ends
                // this frame's pass.
                mTaskList.Remove(mTaskList[i]);
                throw;
            }
        }
    }
    #endregion
    // Update is called once per frame
    public static float HeartBeatCheckTime = 2f;
    public static float HeartBeatTimeout = 10f;
    public static bool isHeartBeat = false;
    void Update()
    {
        // Drains queued callbacks once per frame. An exception from a callback propagates out of
        // Update.
        DoTaskList();
    }
}
