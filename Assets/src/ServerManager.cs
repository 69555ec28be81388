/*
 * Wraps the application's backend HTTP interface and a server-side video recording flow behind
 * static methods. Each public call builds a URL under HttpDomName or a form dictionary and hands
 * it to WebRequestGet or WebRequestPost. Those helpers start a coroutine on the single awakened
 * instance, which sets the authToken header from _isLogin, waits for the reply, parses it as a
 * RequestData<T> envelope and reports back through an (ok, payload) callback. A successful
 * UserCheckLogin stores the user in DataManager.userInfo, which the uid and token properties read,
 * and switches the header to the per-user token. Recording runs in order: resource id, then start,
 * then query, then upload of the file name, with the ids kept in static fields between steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;
using Object = System.Object;

using WindowsFormsApplication3;

/// <summary>
/// 网络请求管理器
/// </summary>
public class ServerManager : MonoBehaviour
{
    //公共变量
    private static int Time_Out = 5000; //超时时间
    /// <summary>
    /// Assigned to UnityWebRequest.timeout, which counts seconds, so the coroutine helpers abort
    /// after 10 s; the millisecond Time_Out above is only used by the HttpWebRequest helpers.
    /// </summary>
    private static int Time_Out_New = 10; //超时时间
    public static string HttpDN = AppSettings.Get("httpDN", "http://203.0.113.10:80");
    /// <summary>
    /// Base address for every backend call in this class; endpoints are formed as HttpDomName +
    /// "/MethodName" plus a query string, for example HttpDomName + "/GetRoomInfoById?uid=...".
    /// </summary>
    public static string HttpDomName = AppSettings.Get("httpDomName", "http://203.0.113.10:80/InterfaceManage/DataCtrl");
    /// <summary>
    /// Chooses the authToken header: false sends DefaultToken, true sends F_Id + "|" + TokenKey.
    /// Only a successful UserCheckLogin sets it true; the update checks, UpdateUserInfo and
    /// UserCheckLogin itself reset it to false first.
    /// </summary>
    private static bool _isLogin = false;
    /// <summary>
    /// Sent as authToken on every request made while _isLogin is false, and always by UpoadFile
    /// whatever the login state.
    /// </summary>
    public static string DefaultToken = AppSettings.Get("defaultToken", "YOUR_DEFAULT_AUTH_TOKEN");
    /// <summary>
    /// App id and credentials passed to every VideoRecording call: resource acquisition, start,
    /// query and stop.
    /// </summary>
    static string AgoraAppId = AppSettings.Get("agoraAppId", "YOUR_AGORA_APP_ID");
	static string AgoraToken = AppSettings.Get("agoraCredentials", "YOUR_AGORA_CUSTOMER_CREDENTIALS");
    /// <summary>
    /// Recording session id returned by StartRecording; CheckRecordQuery and StopRecording pass it
    /// back to identify the running recording.
    /// </summary>
    private static string AgoraSid = null;
    /// <summary>
    /// Numeric string chosen per recording by GetVideoResourceId and reused by StartRecording and
    /// StopRecording, so those must follow the resource request that set it.
    /// </summary>
    private static string AgoraUserId = null;
    static bool IsRecording = false;

    /// <summary>
    /// 云服务录像资源唯一id
    /// </summary>
    private static string _resourceId = null;

    /// <summary>
    /// Host for all coroutines started by the static helpers; set in Awake, so no request can be
    /// issued until a ServerManager component has awakened.
    /// </summary>
    private static ServerManager _instance;



    /// <summary>
    /// 请求接口的方法名
    /// </summary>
    /// <param name="_url"></param>
    /// <returns></returns>
    private static string GetMethodName(string _url)
    {
        // Drops any query string first so the result is the last path segment only, e.g.
        // ".../DataCtrl/GetRoomInfoById?uid=7" becomes ".../DataCtrl/GetRoomInfoById".
        string path = _url.Split(new[] { '?' })[0];
        // With no '/' the index is -1 and index+1 is 0, so the whole path is returned unchanged.
        int index = path.LastIndexOf('/');
        // Continuing the example, the text after the last '/' gives "GetRoomInfoById", which the
        // helpers use only for log lines.
        string res = path.Substring(index+1);
        return res;
    }

    /// <summary>
    /// Registers this component as the coroutine host; a later awakening instance replaces the
    /// earlier one.
    /// </summary>
    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// This and the three properties below read the current DataManager.userInfo on each access, so
    /// URLs built after UserCheckLogin replaces that object carry the new user's values.
    /// </summary>
    private static string TokenKey
    {
        get { return DataManager.userInfo.F_UserToken; }
    }

    private static string F_Id
    {
        get { return DataManager.userInfo.F_Id; }
    }

    private static string UniqueCode
    {
        get { return DataManager.userInfo.F_UniqueCode; }
    }

    private static string RoleType
    {
        get { return DataManager.userInfo.F_UserRole; }
    }

    /// <summary>
    /// 测试云服务录像生成token用
    /// </summary>
    /// <param name="url"></param>
    /// <param name="callback"></param>
    public static void TestCreateQRToken(string url, Action<bool, object> callback)
    {
        // Plain GET whose payload is expected as a string; the caller supplies the complete URL.
        WebRequestGet<string>(url, callback);
    }


    /// <summary>
    /// 获取二维码数据
    /// </summary>
    /// <param name="dic"></param>
    /// <param name="callback"></param>
    public static void GetQrData(Dictionary<string, string> dic, Action<bool, object> callback)
    {
        string url = HttpDomName + "/GetQrData";
        // Sent as a form POST; on success the callback receives the envelope's data deserialized
        // as QrcodeRequestData.
        WebRequestPost<QrcodeRequestData>(url, dic, callback);
    }

    /// <summary>
    /// 检查更新
    /// </summary>
    /// <param name="callback"></param>
    public static void GetUpdateInfo(String appType, Action<bool, object> callback)
    {
        // Clearing the login flag makes the update check authenticate with DefaultToken.
        _isLogin = false;
        // The running build's Application.version is sent as currentVersion; appType is appended
        // without escaping.
        string url = HttpDomName + "/GetUpdateInfo?currentVersion=" + Application.version + "&appType=" + appType;
        WebRequestGet<AppUpdateInfo>(url, callback);
    }

    /// <summary>
    /// 获取更新的app数据
    /// </summary>
    /// <param name="callback"></param>
    public static void GetAppUpdate(String appType, Action<bool, object> callback)
    {
        _isLogin = false;
        string url = HttpDomName + "/GetUpdate?currentVersion=" + Application.version + "&appType=" + appType;
        WebRequestGet<AppInfo>(url, callback);
    }

    /// <summary>
    /// 发送心跳
    /// </summary>
    /// <param name="callback"></param>
    public static void HeartBeat(Action<bool, object> callback)
    {
        // The reply is parsed as UserInfo but not stored here; the caller decides what to do with
        // it.
        string url = HttpDomName + "/UserHeartbeat?uid=" + UniqueCode + "&roleType=" + RoleType;
        WebRequestGet<UserInfo>(url, callback);
    }

    /// <summary>
    /// 获取身份信息
    /// </summary>
    /// <param name="callback"></param>
    public static void GetCommonData(Action<bool, object> callback)
    {
        // Queries the status of the current user, identified by UniqueCode.
        string url = HttpDomName + "/GetUserStatus?uid=" + UniqueCode;
        WebRequestGet<UserStatus>(url, callback);
    }

    /// <summary>
    /// 更新用户信息 并确认注册或者登陆
    /// </summary>
    /// <param name="uJson"></param>
    /// <param name="aJson"></param>
    /// <param name="departmentJson"></param>
    /// <param name="orgJson"></param>
    /// <param name="callback"></param>
    public static void UpdateUserInfo(string uJson, string aJson, string departmentJson, string orgJson,
        Action<bool, object> callback)
    {
        // Resetting the flag makes this request, and any sent before the next successful login,
        // use DefaultToken.
        _isLogin = false;
        // Clears the stored order DTO before the new user details are submitted.
        DataManager.ClearOrderDTO();
        string url = HttpDomName + "/UpdateUserInfo";
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("userJson", uJson);
        dic.Add("areasJson", aJson);
        dic.Add("departmentJson", departmentJson);
        dic.Add("orgJson", orgJson);
        // The four JSON strings travel as form fields, so WWWForm does their encoding and no
        // Uri.EscapeDataString is needed here.
        WebRequestPost<string>(url, dic, callback);
        // The request only runs later inside a coroutine, so this log is written before any reply
        // arrives.
        Debug.Log("UpdateUserInfo:userJson=" + uJson);
    }


    /// <summary>
    /// 登录检查
    /// </summary>
    /// <param name="callback"></param>
    public static void UserCheckLogin(Action<bool, object> callback)
    {
        _isLogin = false;
        // Password and token are sent empty; the server identifies the user by uid only and the
        // request carries DefaultToken because _isLogin was just cleared.
        string url = HttpDomName + "/UserLogin?uid=" + UniqueCode + "&password=&token=";
        Debug.Log("UserLogin:URL=" + url);
        // Wraps the caller's callback so login state is set up before the caller sees the result.
        Action<bool, object> successAction = (succ, obj) =>
        {
            if (succ)
            {
                // Replacing userInfo changes what UniqueCode, F_Id, TokenKey and RoleType return
                // for all later requests.
                DataManager.userInfo = (UserInfo) obj;
                PushManager.SetAlias(DataManager.userInfo.F_UniqueCode);
                // From here on every helper sends F_Id + "|" + TokenKey as authToken.
                _isLogin = true;
                // Heartbeats start only after the flag and user info are in place, so they already
                // carry the per-user token.
                MsgPolling.GetInstance().Start_HeartBeat();
                
                //每次登陆获取最新的查询条件
                DataManager.InitDicSearch();

            }

            // Runs for success and for ordinary failures; when HandlerCommonError handles status 1
            // to 6 the wrapper is never called, so neither is this.
            callback.Invoke(succ, obj);
        };
        // Payload type UserInfo makes the cast to UserInfo above hold on success.
        WebRequestGet<UserInfo>(url, successAction);
    }

    /// <summary>
    /// 退出登录
    /// </summary>
    /// <param name="callback"></param>
    public static void UserLogout(Action<bool, object> callback)
    {
        // Logout does not reset _isLogin; later requests keep the per-user token until a call that
        // clears it.
        string url = HttpDomName + "/UserLogout?uid=" + UniqueCode + "&roleType=" + RoleType;
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// 获取坐席聊天记录
    /// </summary>
    /// <param name="id">聊天记录主键,医生端默认传NULL</param>
    /// <param name="callback"></param>
    public static void GetTalkMess(string id, Action<bool, object> callback)
    {
        // id is appended raw, so a null id yields an empty id parameter.
        string url = HttpDomName + "/RequirestText?id=" + id;
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// 邀请医生入会
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="targetId"></param>
    public static void InviteIntoRoom(Action<bool, object> callback, string targetId)
    {
        // Same endpoint as CancleInviteIntoRoom; callFlag=1 invites and callFlag=0 withdraws the
        // invitation.
        string url = HttpDomName + "/InviteUser?uid=" + UniqueCode + "&callFlag=1&tid=" + targetId;
        Debug.Log("InviteUser:url=" + url);
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// 取消邀请入会
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="targetId"></param>
    public static void CancleInviteIntoRoom(Action<bool, object> callback, string targetId)
    {
        // callFlag=0 on the InviteUser endpoint withdraws an earlier invite to the same target.
        string url = HttpDomName + "/InviteUser?uid=" + UniqueCode + "&callFlag=0&tid=" + targetId;
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// 接受邀请
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="roomId"></param>
    public static void AcceptInvite(Action<bool, object> callback, string roomId)
    {
        // Accept, refuse and exit all identify the room by roomId together with the caller's
        // UniqueCode.
        string url = HttpDomName + "/AcceptInvite?uid=" + UniqueCode + "&roomId=" + roomId;
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// 拒绝邀请
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="roomId"></param>
    public static void RefuseInvite(Action<bool, object> callback, string roomId)
    {
        string url = HttpDomName + "/RefuseInvite?uid=" + UniqueCode + "&roomId=" + roomId;
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// 退出房间
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="roomId"></param>
    public static void ExitRoom(Action<bool, object> callback, string roomId)
    {
        string url = HttpDomName + "/ExitRoom?uid=" + UniqueCode + "&roomId=" + roomId;
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// 获取房间信息
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="roomId"></param>
    public static void GetRoomInfo(Action<bool, object> callback, string roomId)
    {
        // Payload is deserialized as RoomInfo.
        string str = HttpDomName + "/GetRoomInfoById?uid=" + UniqueCode + "&roomId=" + roomId;
        Debug.Log("GetRoomInfoById==>" + str);
        WebRequestGet<RoomInfo>(str, callback);
    }


    /// <summary>
    /// 提交评价
    /// </summary>
    /// <param name="assistId"></param>
    /// <param name="star"></param>
    /// <param name="description"></param>
    /// <param name="callback"></param>
    public static void EvaluateScore(string assistId, string star, string description, Action<bool, object> callback)
    {
        // Only the description is escaped, and a null description becomes an empty one; star and
        // assistId go in unescaped.
        string url = HttpDomName + "/EvaluateScore?uid=" + UniqueCode + "&assistId=" + assistId + "&star=" + star +
                     "&description=" + Uri.EscapeDataString(description ?? "");
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// 提交评论（新接口，加了二级接口）
    /// </summary>
    /// <param name="assistId"></param>
    /// <param name="recordId"></param>
    /// <param name="starJson"></param>
    /// <param name="callback"></param>
    public static void EvaluateScoreNew(string assistId, string recordId, string starJson, Action<bool, object> callback)
    {
        // starJson must not be null, because Uri.EscapeDataString throws on null; unlike
        // EvaluateScore there is no fallback to an empty string.
        string url = HttpDomName + "/EvaluateScore?uid=" + UniqueCode + "&assistId=" + assistId +
                     "&recordId=" + recordId + "&starJson=" + Uri.EscapeDataString(starJson);
        Debug.LogError("新分数接口：" + url);
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// 更新科室
    /// </summary>
    /// <param name="_dic"></param>
    /// <param name="callback"></param>
    public static void UpdateAssistClass(Dictionary<string, string> _dic, Action<bool, object> callback)
    {
        // uid travels in the query string while the remaining fields go in the posted form.
        string url = HttpDomName + "/UpdateAssistClass?uid=" + UniqueCode;
        WebRequestPost<string>(url, _dic, callback);
    }

    /// <summary>
    /// 获取视频资源Id
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="callBack"></param>
    public static void GetVideoResourceId(string channelName, Action<bool> callBack = null)
    {
        // First step of server recording; it must succeed before StartRecording, which reads the
        // _resourceId and AgoraUserId set here.
        string url = VideoRecording._baseUrlResource;

        // Random.Range with integers excludes the upper bound, so the id lies from 1 to 999998 and
        // changes each time this runs, retries included.
        AgoraUserId = UnityEngine.Random.Range(1, 999999).ToString();

        // VideoRecording returns the id directly, so the call finishes before this method goes on;
        // null or empty means failure.
        string resourceId = VideoRecording.GetVideoResourceId(url, AgoraAppId, AgoraToken, channelName,
            AgoraUserId);

        if (string.IsNullOrEmpty(resourceId))
        {
            Debug.Log("服务端录像：获取资源失败");
            // Users whose CurUserMark is 4 or 7 get a retry or end-call choice; everyone else only
            // gets a notice and recording stays off.
            if (DataManager.CurUserMark != "4" && DataManager.CurUserMark != "7")
            {
                Alert.Show("本次通话服务端录像失败");
            }
            else
            {
                // Retry reruns this method with the same channel and callback, drawing a new user
                // id; ending dispatches the Agora_AllUserIsLeave event.
                Confirm.Show("服务端录像初始化1失败",
                    (obj) => { GetVideoResourceId(channelName, callBack); },
                    null,
                    () => { EventCenter.DispatchEvent("Agora_AllUserIsLeave", null); }, "重试", "结束通话");
            }
            return;
        }

        Debug.Log($"服务端录像：获取资源成功：{resourceId}");
        // Kept for StartRecording, CheckRecordQuery and StopRecording. callBack is invoked only
        // with true; on failure it is not called at all.
        _resourceId = resourceId;
        if (callBack != null)
        {
            callBack(true);
        }
    }


    /// <summary>
    ///启动录像 
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="recordId"></param>
    /// <param name="callBack"></param>
    public static void StartRecording(string channelName, string recordId, Action callBack)
    {
        Debug.Log($"服务端录像：启动录制（{channelName},{recordId}）");

        // Uses the resource id and user id stored by GetVideoResourceId, so calling this first
        // would pass a null resource id.
        string sid =
            VideoRecording.VideoStart(
                VideoRecording._baseUrlStart,
                AgoraAppId, _resourceId, AgoraToken, channelName,
                AgoraUserId, recordId);

        // A null or empty sid means the start failed and AgoraSid keeps its earlier value.
        if (string.IsNullOrEmpty(sid))
        {
            Debug.Log("服务端录像：启动录制失败");
            if (DataManager.CurUserMark != "4" && DataManager.CurUserMark != "7")
            {
                Alert.Show("本次通话服务端录像失败");
            }
            else
            {
                // Retry calls StartRecording again with the same arguments and the stored resource
                // id; it does not request a new resource.
                Confirm.Show("服务端录像初始化2失败",
                    (obj) => { StartRecording(channelName, recordId, callBack); },
                    null,
                    () => { EventCenter.DispatchEvent("Agora_AllUserIsLeave", null); }, "重试", "结束通话");
            }
            return;
        }

        Debug.Log($"服务端录像：启动录制成功：{sid}");
        // Stored for CheckRecordQuery and StopRecording; callBack runs only after this.
        AgoraSid = sid;

        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// 服务端录像结束查询返回结果 生成的视频地址 上传给服务端
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="recordId"></param>
    /// <param name="daly"></param>
    /// <returns></returns>
    public static IEnumerator CheckRecordQuery(string channelName, string recordId, float daly = 5.0f)
    {
        // Waits daly seconds, 5 by default, before querying; the retry path restarts with 0 so the
        // query runs at once.
        yield return new WaitForSeconds(daly);
        // Needs both the stored resource id and the sid from StartRecording.
        var queryResponse =
            VideoRecording.VideoQuery(
                VideoRecording._baseUrlQuery,
                AgoraAppId, _resourceId, AgoraSid, AgoraToken);

        // Success needs a response, a serverResponse and a non-empty fileList; any one missing is
        // treated as a failed query.
        if (queryResponse == null || queryResponse.serverResponse == null ||
            string.IsNullOrEmpty(queryResponse.serverResponse.fileList))
        {
            Debug.Log($"服务端录像：查询失败");
            if (DataManager.CurUserMark != "4" && DataManager.CurUserMark != "7")
            {
                Alert.Show("本次通话服务端录像失败");
            }
            else
            {
                // Retry starts a fresh coroutine on the shared instance because this coroutine
                // ends with yield break right after.
                Confirm.Show("服务端录像初始化3失败",
                    (obj) => { _instance.StartCoroutine(CheckRecordQuery(channelName, recordId, 0f)); }, null, () =>
                    {
                        EventCenter.DispatchEvent("Agora_AllUserIsLeave", null);
                    }, "重试", "结束通话");
            }

            yield break;
        }


        Debug.Log($"服务端录像：查询结果：{JsonUtility.ToJson(queryResponse)}");
        // The fileList string is passed unchanged as the video file name to store on the server.
        UpdateVideoRecord(channelName, queryResponse.serverResponse.fileList);
    }

    /// <summary>
    /// 结束录像
    /// </summary>
    /// <param name="channelName"></param>
    public static void StopRecording(string channelName)
    {
        // Uses all four stored values: resource id, sid, user id and the channel name passed in.
        var stopResponse =
            VideoRecording.VideoStop(
                VideoRecording._baseUrlStop,
                AgoraAppId, _resourceId, AgoraSid, AgoraToken, channelName, AgoraUserId);
        // The outcome is only logged; no callback or dialog is shown and the stored ids stay
        // unchanged.
        if (stopResponse != null)
        {
            Debug.Log($"服务端录像：停止录制成功：{JsonUtility.ToJson(stopResponse)}");
        }
        else
        {
            Debug.Log("服务端录像：停止录制失败");
        }
    }

    /// <summary>
    /// 通知服务端更新视频地址等
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="videoFileName"></param>
    public static void UpdateVideoRecord(string channelName, string videoFileName)
    {
        // channelName is sent as roomId and imageFlag is always 1; the file name is not escaped.
        string url = HttpDomName + "/UploadVideoFileName" + "?uid=" + UniqueCode
                     + "&roomId=" + channelName
                     + "&videoFileName=" + videoFileName + "&imageFlag=" + 1;
        // d is the failure text from the helper: "网络异常" for transport errors, otherwise the server
        // message.
        WebRequestGet<string>(url, (res, data) =>
        {
            var d = data as String;
            if (res)
            {
                Debug.Log("服务端录像：录像视频地址上传成功:url=" + url);
                Tips.Show("服务端录像启动成功");
            }
            else
            {
                // For users whose CurUserMark is neither 4 nor 7, abandoning opens a second
                // confirmation, and retry in either dialog reruns this upload with the same
                // arguments.
                var msg = "服务端录像保存失败\n" + d;
                if (DataManager.CurUserMark != "4" && DataManager.CurUserMark != "7")
                {
                    Confirm.Show(msg, (obj) => { UpdateVideoRecord(channelName, videoFileName); }, null,
                        () =>
                        {
                            Confirm.Show("放弃服务端录像保存会通话视频丢失，确定要放弃吗\n" + d,
                                (obj) => { UpdateVideoRecord(channelName, videoFileName); }, null, null, "重试", "放弃");
                        }, "重试", "放弃");
                }

                // This dialog sits outside the check above, so every user gets it on failure, and
                // the users above get it in addition to the first one.
                Confirm.Show("服务端录像启动失败\n" + d,
                    (obj) => { UpdateVideoRecord(channelName, videoFileName); }, null, null, "重试", "取消");


                Debug.Log("服务端录像：录像视频地址上传失败:url=" + url);
                Debug.Log("服务端录像：录像视频地址上传失败1" + d.ToString());
            }
        });
    }

    #region 请求接口

    /// <summary>
    /// 开始呼叫
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="questionInfo"></param>
    /// <param name="targetId"></param>
    public static void StartCall(Action<bool, object> callback, SearchConditionInfo questionInfo, OrderDTO orderDto,
        string targetId, string assistType, string assistId = "")
    {
        // The order JSON comes from DataManager.OrderDto and stays an empty string when no order
        // is stored.
        string str = "";
        if (DataManager.OrderDto != null)
        {
            str = JsonUtility.ToJson(DataManager.OrderDto);
        }

        // 提交报表过多文字时导致异常
        questionInfo.questionDes = "";
        // questionDes is blanked on the caller's object before serializing, so the caller also
        // sees the field cleared afterwards.
        string q = JsonUtility.ToJson(questionInfo);
        // Both JSON blobs are escaped because they sit inside the query string; assistType and
        // assistId are appended raw, and assistId defaults to empty.
        string url = HttpDomName + "/StartCall?uid=" + UniqueCode + "&tid=" + targetId
                     + "&roleType=" + RoleType + "&orderDtoJson=" + Uri.EscapeDataString(str) + "&searchInfoJson=" + Uri.EscapeDataString(q)
                     + "&callFlag=1" + "&assistType=" + assistType + "&assistId=" + assistId;
        Debug.Log("StartCall==>" + url);
        
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// 结束呼叫
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="targetId"></param>
    public static void StopCall(Action<bool, object> callback, string targetId)
    {
        // Stopping reuses the StartCall endpoint with callFlag=0 and empty assist fields and order
        // data.
        string url = HttpDomName + "/StartCall?uid=" + UniqueCode + "&tid=" + targetId
                     + "&roleType=" + RoleType + "&callFlag=0" + "&assistType=" + "" + "&assistId=" + "";
        Debug.Log("StopCall==>" + url);
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// 接受呼叫
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="targetId"></param>
    /// <param name="roomId"></param>
    public static void AcceptCall(Action<bool, object> callback, string targetId, string roomId)
    {
        string url = HttpDomName + "/AcceptCall?uid=" + UniqueCode
                     + "&roleType=" + RoleType + "&tid=" + targetId + "&roomId=" + roomId;
        WebRequestGet<string>(url, callback);
    }

    

    /// <summary>
    /// 拒绝呼叫
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="roomId"></param>
    public static void RefuseCall(Action<bool, object> callback, string roomId)
    {
        string url = HttpDomName + "/RefuseCall?uid=" + UniqueCode + "&roleType=" + RoleType + "&roomId=" + roomId;
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// 取消发布求助信息
    /// </summary>
    /// <param name="callback"></param>
    public static void PublishHelpMsgCancle(Action<bool, object> callback)
    {
        // Cancelling sends callFlag=0 with both JSON parameters empty.
        string q = "";
        string orderDtoStr = "";
        // The payload type is UserInfo, as in PublishHelpMsg.
        string url = HttpDomName + "/PreemptOrder?uid=" + UniqueCode + "&callFlag=0" + "&searchInfoJson=" + q +
                     "&orderDtoJson=" +
                     orderDtoStr;
        Debug.Log("PublishHelpMsgCancle==>" + url);
        WebRequestGet<UserInfo>(url, callback);
    }

    /// <summary>
    /// 发布抢单广播
    /// </summary>
    /// <param name="questionInfo"></param>
    /// <param name="callback"></param>
    public static void PublishHelpMsg(SearchConditionInfo questionInfo, OrderDTO orderDto, Action<bool, object> callback)
    {
        // As in StartCall, the order JSON comes from DataManager.OrderDto and is empty when none
        // is stored.
        string str = "";
        if (DataManager.OrderDto != null)
        {
            str = JsonUtility.ToJson(DataManager.OrderDto);
        }

        string q = JsonUtility.ToJson(questionInfo);
        // callFlag=1 publishes; both JSON values are escaped for the query string.
        string url = HttpDomName + "/PreemptOrder?uid=" + UniqueCode + "&callFlag=1" + "&searchInfoJson=" + Uri.EscapeDataString(q) +
                     "&orderDtoJson=" +
                     Uri.EscapeDataString(str);
        Debug.Log("PublishHelpMsg==>" + url);
        WebRequestGet<UserInfo>(url, callback);
        Debug.LogError("发起巡诊==》"+url);

    }

    /// <summary>
    /// 抢单
    /// </summary>
    /// <param name="targetId"></param>
    /// <param name="roomId"></param>
    /// <param name="callback"></param>
    public static void AcceptHelpMsg(string targetId, string roomId, Action<bool, object> callback)
    {
        // Same AcceptCall endpoint as AcceptCall; only the parameter order differs.
        string url = HttpDomName + "/AcceptCall?uid=" + UniqueCode
                     + "&tid=" + targetId + "&roleType=" + RoleType + "&roomId=" + roomId;
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// 上传文件
    /// </summary>
    /// <param name="contents"></param>
    /// <param name="fileName"></param>
    /// <param name="callBack"></param>
    /// <returns></returns>
    public static IEnumerator UpoadFile(byte[] contents, string fileName, Action<bool, object> callBack)
    {
        // Unlike the other calls, this coroutine is not started here; the caller must run it, for
        // example with StartCoroutine.
        const string url = "/UploadTempFile?userAccount=";
        string fullUrl = HttpDomName + url + UniqueCode;

        WWWForm form = new WWWForm();
        form.AddBinaryData("image", contents, fileName);


        using (UnityWebRequest uwr = UnityWebRequest.Post(fullUrl, form))
        {
            // Always authenticates with DefaultToken, even after login.
            uwr.SetRequestHeader("authToken", DefaultToken);
            uwr.SendWebRequest();
            // Polls once per frame until the request completes; no timeout is set, so the wait
            // lasts as long as the request.
            while (!uwr.isDone)
            {
                yield return 1;
            }

            if (uwr.isDone)
            {
                Debug.Log("上传结束");
            }

            // Transport or HTTP errors pass Unity's error text to the callback, not the "网络异常"
            // string the generic helpers use.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("上传失败");
                Debug.Log(uwr.error);
                callBack(false, uwr.error);
            }
            else
            {
                string str = uwr.downloadHandler.text;
                Debug.Log("上传成功" + str);

                // The reply is parsed with the same RequestData envelope as the other calls, here
                // with UploadFileRequestInfo as data.
                RequestData<UploadFileRequestInfo> res =
                    JsonUtility.FromJson<RequestData<UploadFileRequestInfo>>(
                        uwr.downloadHandler.text);
                // Three outcomes: result 1 passes the data; otherwise a non-empty server message
                // is passed; otherwise a fixed message is used. HandlerCommonError is not
                // consulted here.
                if (res != null && res.result == 1)
                {
                    callBack(true, res.data);
                }
                else if (res != null && !string.IsNullOrEmpty(res.message))
                {
                    callBack(false, res.message);
                }
                else
                {
                    callBack(false, "无法获取上传信息");
                }
            }
        }
    }


    /// <summary>
    /// 上传转入Id
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callback"></param>
    public static void UpdateAgoraId(string id, Action<bool, object> callback)
    {
        // id is sent as agoraId together with the caller's uid and role.
        string url = HttpDomName + "/UpdateAgoraId?agoraId=" + id + "&uid=" + UniqueCode + "&roleType=" + RoleType;
        Debug.LogError("待整理");
        WebRequestGet<string>(url, callback);
    }

    /// <summary>
    /// All four chat calls read the room from DataManager.userInfo.F_RoomId, so they need a
    /// logged-in user with a room.
    /// </summary>
    public static void SendTextAction(string str, Action<bool, object> callBack)
    {
        string url = HttpDomName + "/SendTextAction";
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", UniqueCode);
        dic.Add("tid", "");
        // Fixed action code for sending text; GetTextAction sends a different fixed code.
        dic.Add("actionType", "012");
        dic.Add("textContent", str);
        dic.Add("textSummary", "");
        // tid and textSummary go as empty strings; the message is addressed by room, not by
        // target.
        dic.Add("roomId", DataManager.userInfo.F_RoomId);
        WebRequestPost<ChatContent>(url, dic, callBack);
    }

    /// <summary>
    /// Sends the file's metadata taken from a ChatContent; the file itself must already be
    /// uploaded.
    /// </summary>
    public static void SendFileAction(ChatContent cont, Action<bool, object> callBack)
    {
        string url = HttpDomName + "/SendFileAction";
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", UniqueCode);
        dic.Add("tid", "");
        dic.Add("actionType", cont.F_ActionType);
        dic.Add("fileId", cont.F_FileId);
        // The URL field is filled from cont.F_TextContent.
        dic.Add("fileUrl", cont.F_TextContent);
        dic.Add("textSummary", cont.F_TextSummary);
        dic.Add("roomId", DataManager.userInfo.F_RoomId);
        WebRequestPost<ChatContent>(url, dic, callBack);
    }

    /// <summary>
    /// Fetches the text identified by id within the current room.
    /// </summary>
    public static void GetTextAction(string id, Action<bool, object> callBack)
    {
        string url = HttpDomName + "/GetTextAction";
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", UniqueCode);
        // Fixed action code for fetching text, paired with the sending code in SendTextAction.
        dic.Add("actionType", "013");
        dic.Add("textId", id);
        dic.Add("roomId", DataManager.userInfo.F_RoomId);
        WebRequestPost<ChatContent>(url, dic, callBack);
    }

    /// <summary>
    /// Request mirrors SendFileAction but sends an empty fileUrl and takes the action type and file
    /// id from cont.
    /// </summary>
    public static void GetFileAction(ChatContent cont, Action<bool, object> callBack)
    {
        string url = HttpDomName + "/GetFileAction";
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", UniqueCode);
        dic.Add("actionType", cont.F_ActionType);
        dic.Add("fileId", cont.F_FileId);
        dic.Add("fileUrl", "");
        dic.Add("roomId", DataManager.userInfo.F_RoomId);
        WebRequestPost<ChatContent>(url, dic, callBack);
    }

    /// <summary>
    /// 获取坐席列表
    /// </summary>
    /// <param name="dic"></param>
    /// <param name="callback"></param>
    public static void GetUserList(Dictionary<string, string> dic, Action<bool, object> callback)
    {
        // Filters are supplied by the caller as form fields; the payload type is UserInfo.
        string url = HttpDomName + "/GetSelectUserList_31";
        WebRequestPost<UserInfo>(url, dic, callback);
    }

    public static void GetUserList_PublishHelpMsg(Action<bool, object> callback, string roleType = "",
        string companyName = "",
        string departmentName = "", string expertAreaIds = "", string expertName = "", string onlineFlag = "",
        string queryFlag = "0", int pageSize = 50)
    {
        // Always requests page 1 with pageSize entries, 50 by default; only the name filter is
        // escaped, and the other filters are appended raw.
        string url = HttpDomName + "/GetPreemptUserList" + "?uid=" + UniqueCode
                     + "&companyName=" + companyName + "&roleType=" + roleType
                     + "&departmentName=" + departmentName + "&expertAreaIds=" + expertAreaIds
                     + "&searchName=" + Uri.EscapeDataString(expertName ?? "") + "&onlineFlag=" + onlineFlag
                     + "&queryFlag=" + queryFlag + "&pageNo=1" +
                     "&pageSize=" + pageSize;

        WebRequestGet<UserInfo>(url, callback);
    }

    /// <summary>
    /// 获取可协助别人的列表  带分页的
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="pageSize"></param>
    /// <param name="companyName"></param>
    /// <param name="departmentName"></param>
    /// <param name="expertAreaIds"></param>
    /// <param name="expertName"></param>
    /// <param name="onlineFlag"></param>
    public static void GetUserList_CanHelpOthers_New(Action<bool, object> callback, int pageSize = 50,
           string companyName = "", string departmentName = "",
           string expertAreaIds = "", string expertName = "", string onlineFlag = "")
    {
        // Same endpoint as GetUserList_CanHelpOthers, but filters travel in the query string with
        // page 1 fixed and only expertName escaped.
        string url = HttpDomName + "/GetSelectExpertList?uid=" + UniqueCode + "&pageNo=1&pageSize=" + pageSize +
                     "&companyName=" + companyName + "&departmentName=" + departmentName + "&expertAreaIds=" +
                     expertAreaIds + "&expertName=" + Uri.EscapeDataString(expertName ?? "") + "&onlineFlag=" + onlineFlag;
        WebRequestGet<UserInfo>(url, callback);
    }




    /// <summary>
    /// 获取可协助别人的列表
    /// </summary>
    /// <param name="dic"></param>
    /// <param name="callback"></param>
    public static void GetUserList_CanHelpOthers(Dictionary<string, string> dic, Action<bool, object> callback)
    {
        string url = HttpDomName + "/GetSelectExpertList?uid=" + UniqueCode;
        // uid is in the query string while the other filters are posted as form fields.
        WebRequestPost<UserInfo>(url, dic, callback);
    }


    /// <summary>
    /// 企业资料
    /// </summary>
    /// <param name="callback"></param>
    public static void GetMaterialList(Action<bool, object> callback)
    {
        string url = HttpDomName + "/GetMaterialList?uid=" + UniqueCode;
        WebRequestGet<EnterpriseFile>(url, callback);
    }

    //视频资料
    public static void GetVideoList(Action<bool, object> callback)
    {
        string url = HttpDomName + "/GetVideoList?uid=" + UniqueCode;
        Debug.Log("GetVideoList=>" + url);
        WebRequestGet<EnterpriseFile>(url, callback);
    }

    #endregion

    #region 获取统计信息

    /// <summary>
    /// 获取坐席协助列表
    /// </summary>
    /// <param name="callback"></param>
    public static void GetAssistanceInfo(Action<bool, object> callback, int pageNo = 1, int pageSize = 100,
        string callFlag = "1")
    {
        // Defaults request page 1 with 100 entries and callFlag "1"; the payload is a list of
        // UsageInfoEntity.
        string url = HttpDomName + "/GetAssistList?uid=" + UniqueCode + "&roleType=" + RoleType + "&pageNo=" + pageNo +
                     "&pageSize=" + pageSize + "&callFlag=" + callFlag;
        WebRequestGet<List<UsageInfoEntity>>(url, callback);
    }

    /// <summary>
    /// 获取专家统计列表
    /// </summary>
    /// <param name="callback"></param>
    public static void GetExpertStatistics(Action<bool, object> callback)
    {
        // The current user's UniqueCode is sent both as uid and as tid.
        string url = HttpDomName + "/GetExpertStatisticsData?uid=" + UniqueCode + "&tid=" + UniqueCode;
        WebRequestGet<OverExpertData>(url, callback);
    }

    /// <summary>
    /// 专家统计/设备统计 条形图数据
    /// </summary>
    public static void GetExpertBarData(Action<bool, object> callback, string statisticsType, string statisticsSpan,
        string startTime = "", string endTime = "")
    {
        ///GetExpertBarData?uid=&startDate=&endDate=&typeFlag=&timeFlag=&tid=
        string url = HttpDomName + "/GetExpertBarData?uid=" + UniqueCode + "&startDate=" + startTime + "&endDate=" +
                     endTime + "&typeFlag=" + statisticsType + "&timeFlag=" + statisticsSpan + "&tid=" + UniqueCode;
        // Empty start and end times are sent as empty parameters; typeFlag and timeFlag come from
        // the caller's statistics type and span.
        WebRequestGet<BarData>(url, callback);
    }

    public static void GetExpertPieData(Action<bool, object> callback, string startDate, string endDate,
        string typeFlag)
    {
        //uid & startDate & endDate & typeFlag & tid
        string url = HttpDomName + "/GetExpertPieData?uid=" + UniqueCode + "&startDate=" + startDate + "&endDate=" +
                     endDate + "&typeFlag=" + typeFlag + "&tid=" + UniqueCode;
        // Same parameters as the bar endpoint minus timeFlag, and the reply is also parsed as
        // BarData.
        Debug.Log("GetExpertPieData:URL=" + url);
        WebRequestGet<BarData>(url, callback);
    }

    /// <summary>
    /// 获取设备统计列表
    /// </summary>
    /// <param name="callback"></param>
    public static void GetEngineerStatistics(Action<bool, object> callback)
    {
        string path = "/GetEngineerStatisticsData";
        // As with the expert statistics, UniqueCode fills both uid and tid.
        string url = HttpDomName + path + "?uid=" + UniqueCode + "&tid=" + UniqueCode;
        Debug.Log("GetEngineerStatisticsData:URL=" + url);
        WebRequestGet<OverEngineerData>(url, callback);
    }

    /// <summary>
    /// 设备统计 条形图数据
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="startD"></param>
    /// <param name="endD"></param>
    /// <param name="typeFlag"></param>
    /// <param name="timeFlag"></param>
    public static void GetEngineerBarData(Action<bool, object> callback, string startD, string endD, string typeFlag,
        string timeFlag)
    {
        string path = "/GetEngineerBarData";
        // Like GetExpertBarData but on the engineer endpoint; all values are appended unescaped.
        string url = HttpDomName + path + "?uid=" + UniqueCode + "&startDate=" + startD + "&endDate=" + endD +
                     "&typeFlag=" +
                     typeFlag + "&timeFlag=" + timeFlag + "&tid=" + UniqueCode;
        WebRequestGet<BarData>(url, callback);
    }

    #endregion


    /// <summary>
    /// 获取标准点检测列表
    /// </summary>
    /// <param name="callback"></param>
    public static void GetStandardCheckList(Action<bool, object> callback)
    {
        // Payload is a list of StandardCheck items.
        string url = HttpDomName + "/GetStandardCheckList?uid=" + UniqueCode;
        WebRequestGet<List<StandardCheck>>(url, callback);
    }

    /// <summary>
    /// 获取标准检测步骤
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callback"></param>
    public static void GetStandardCheckStepList(string id, Action<bool, object> callback)
    {
        // id is sent as checkId.
        string url = HttpDomName + "/GetStandardCheckStepList?uid=" + UniqueCode + "&checkId=" + id;
        WebRequestGet<List<StandardCheckStep>>(url, callback);
    }

    /// <summary>
    /// 获取标准点检测报告
    /// </summary>
    /// <param name="callback"></param>
    public static void GetStandardCheckInfo(Action<bool, object> callback)
    {
        //GetStandardCheckInfo?uid=
        string url = HttpDomName + "/GetStandardCheckInfo?uid=" + UniqueCode;
        WebRequestGet<List<StandardCheckResultEntity>>(url, callback);
    }

    #region 网络请求方法封装

    /// <summary>
    /// Queues the request as a coroutine and returns at once; the callback fires on a later frame
    /// from the coroutine.
    /// </summary>
    private static void WebRequestPost<T>(string url, Dictionary<string, string> dic, Action<bool, object> callback)
    {
        _instance.StartCoroutine(DelayPost<T>(url, dic, callback));
    }

    /// <summary>
    /// Overload for a prebuilt string body, handled by the raw-body DelayPost.
    /// </summary>
    private static void WebRequestPost<T>(string url, string jsonParam, Action<bool, object> callback)
    {
        _instance.StartCoroutine(DelayPost<T>(url, jsonParam, callback));
    }

    /// <summary>
    /// Form POST shared by the dictionary-based calls; the same envelope and error handling as
    /// DelayGet.
    /// </summary>
    private static IEnumerator DelayPost<T>(string url, Dictionary<string, string> dic, Action<bool, object> callback)
    {
        WWWForm form = new WWWForm();
        // Each dictionary entry becomes one form field; an empty dictionary posts an empty form.
        foreach (KeyValuePair<string, string> pair in dic)
        {
            form.AddField(pair.Key, pair.Value);
        }

        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            request.SetRequestHeader("Accept-Language", "zh-CN");
            request.SetRequestHeader("Accept-Language", "zh-CN");
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            // The header is chosen when the coroutine runs, not when the call was made, so a login
            // finishing in between changes it.
            if (_isLogin)
            {
                request.SetRequestHeader("authToken", F_Id + "|" + TokenKey);
            }
            else
            {
                request.SetRequestHeader("authToken", DefaultToken);
            }

            // 10 seconds, as UnityWebRequest.timeout is in seconds.
            request.timeout = Time_Out_New;

            Debug.LogWarning("发送=>" + GetMethodName(url) + "@" + Time.realtimeSinceStartup);
            // Resumes once the request completes, fails or times out.
            yield return request.SendWebRequest();
            Debug.LogWarning("收到=>" + GetMethodName(url) + "@" + Time.realtimeSinceStartup);


            // Transport and HTTP failures give the fixed text "网络异常" rather than the server's
            // message.
            if (request.isNetworkError || request.isHttpError)
            {
                callback(false, "网络异常");
                Debug.LogError("网络异常" + GetMethodName(url) + "-->" + request.error);
            }
            else

            {
                // result 1 is the only success value; any other value goes to HandlerCommonError.
                RequestData<T> res = JsonUtility.FromJson<RequestData<T>>(request.downloadHandler.text);
                if (res.result == 1)
                {
                    callback(true, res.data);
                }
                else
                {
                    // When HandlerCommonError shows the login redirect it returns true and the
                    // caller's callback is skipped entirely.
                    if (!HandlerCommonError(res))
                    {
                        callback?.Invoke(false, res.message);
                    }

                    // The raw reply body is logged for every non-success result, handled or not.
                    Debug.Log(GetMethodName(url) + "请求错误提示:" + request.downloadHandler.text);
                }
            }
        }
    }

    /// <summary>
    /// Same flow as the form POST, but the string is sent as-is in UTF-8 as the request body.
    /// </summary>
    private static IEnumerator DelayPost<T>(string url, string jsonParam, Action<bool, object> callback)
    {
        using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
        {
            // UTF-8 bytes of the body; an empty string posts an empty body.
            byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonParam);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Accept-Language", "zh-CN");
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            if (_isLogin)
            {
                request.SetRequestHeader("authToken", F_Id + "|" + TokenKey);
            }
            else
            {
                request.SetRequestHeader("authToken", DefaultToken);
            }

            request.timeout = Time_Out_New;

            Debug.LogWarning("发送=>" + GetMethodName(url) + "@" + Time.realtimeSinceStartup);
            yield return request.SendWebRequest();
            Debug.LogWarning("收到=>" + GetMethodName(url) + "@" + Time.realtimeSinceStartup);

            if (request.isNetworkError || request.isHttpError)
            {
                callback(false, "网络异常");
                Debug.LogError(GetMethodName(url) + "-->" + request.error);
            }
            else
            {
                RequestData<T> res = JsonUtility.FromJson<RequestData<T>>(request.downloadHandler.text);
                if (res.result == 1)
                {
                    callback(true, res.data);
                }
                else
                {
                    if (!HandlerCommonError(res))
                    {
                        callback?.Invoke(false, res.message);
                    }

                    Debug.Log(GetMethodName(url) + "请求错误提示:" + request.downloadHandler.text);
                }
            }
        }
    }

    /// <summary>
    /// GET counterpart of WebRequestPost; it only schedules DelayGet on the host instance.
    /// </summary>
    private static void WebRequestGet<T>(string url, Action<bool, object> callback)
    {
        _instance.StartCoroutine(DelayGet<T>(url, callback));
    }

    /// <summary>
    /// Central GET path used by most endpoints, with the same header, timeout and envelope rules as
    /// the POST helpers.
    /// </summary>
    private static IEnumerator DelayGet<T>(string url, Action<bool, object> callback)
    {
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Accept-Language", "zh-CN");
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            if (_isLogin)
            {
                request.SetRequestHeader("authToken", F_Id + "|" + TokenKey);
            }
            else
            {
                request.SetRequestHeader("authToken", DefaultToken);
            }

            request.timeout = Time_Out_New;

            Debug.LogWarning("发送=>" + GetMethodName(url) + "@" + Time.realtimeSinceStartup);
            yield return request.SendWebRequest();
            Debug.LogWarning("收到=>" + GetMethodName(url) + "@" + Time.realtimeSinceStartup);

            // Failure here passes "网络异常" as the payload, so callers cannot tell timeouts from
            // other transport errors.
            if (request.isNetworkError || request.isHttpError)
            {
                callback(false, "网络异常");
                Debug.LogError(GetMethodName(url) + "-->" + request.error);
            }
            else
            {
                // Parses the reply as RequestData<T>; on success the callback receives data typed
                // as T, boxed as object.
                RequestData<T> res = JsonUtility.FromJson<RequestData<T>>(request.downloadHandler.text);
                // Unlike the POST helpers, every GET reply body is logged before the result check.
                Debug.Log(GetMethodName(url) + ":" + request.downloadHandler.text);
                if (res.result == 1)
                {
                    callback(true, res.data);
                }
                else
                {
                    if (!HandlerCommonError(res))
                    {
                        callback?.Invoke(false, res.message);
                    }

                    Debug.LogError((GetMethodName(url) + "请求错误提示:" + request.downloadHandler.text));
                }
            }
        }
    }

    #endregion

    #region 预备删除的方法

    /// <summary>
    /// Older HttpWebRequest POST that sends JSON when dic is null and a form-encoded body
    /// otherwise; any exception ends in the catch with "网络异常".
    /// </summary>
    private static async void WebRequestPost_old<T>(string _url, string jsonParam,
        Dictionary<string, string> dic = null,
        Action<bool, object> callback = null)
    {
        try
        {
            var request = (HttpWebRequest) WebRequest.Create(_url);
            Debug.Log("请求路径：" + _url);
            // Same header rule as the coroutine helpers: DefaultToken before login, F_Id + "|" +
            // TokenKey after.
            if (!_isLogin)
            {
                request.Headers.Add("authToken", DefaultToken);
            }
            else
            {
                request.Headers.Add("authToken", F_Id + "|" + TokenKey);
            }

            // A null Proxy makes HttpWebRequest connect directly with no proxy.
            request.Proxy = null;
            request.Method = "POST";
            request.Timeout = Time_Out;
            // A null dic selects the JSON body built from jsonParam; a dictionary selects the form
            // body below.
            if (dic == null)
            {
                Debug.Log("json报文：" + jsonParam);
                request.ContentType = "application/json;charset=UTF-8";
                var reqData = Encoding.UTF8.GetBytes(jsonParam);
                int contentLength = reqData.Length;
                request.ContentLength = contentLength;
                var reqStream = request.GetRequestStream();
                reqStream.Write(reqData, 0, contentLength);
                reqStream.Close();
            }
            else
            {
                request.ContentType = "application/x-www-form-urlencoded";
                // Joins entries as key=value separated by '&', e.g. {"a":"1","b":"2"} gives
                // "a=1&b=2"; values are appended without encoding.
                var builder = new StringBuilder();
                int i = 0;
                foreach (KeyValuePair<string, string> pair in dic)
                {
                    if (i > 0) builder.Append("&");
                    builder.AppendFormat("{0}={1}", pair.Key, pair.Value);
                    i++;
                }

                Debug.Log("请求参数：" + builder);
                var data = Encoding.UTF8.GetBytes(builder.ToString());

                request.ContentLength = data.Length;

                using (var stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
            }


            // Awaited inside an async void method, so callers get no task to wait on and the
            // callback is the only signal of completion.
            var response = await request.GetResponseAsync() as HttpWebResponse;
            using (Stream myrStream = response.GetResponseStream())
            {
                using (StreamReader myStreamReader = new StreamReader(myrStream, Encoding.GetEncoding("utf-8")))
                {
                    string data = myStreamReader.ReadToEnd();

                    RequestData<T> res = JsonUtility.FromJson<RequestData<T>>(data);

                    // These older helpers treat result 0 as failure and any other value as
                    // success, while the coroutine helpers accept only 1; a result of 2 succeeds
                    // here and fails there.
                    if (res.result == 0)
                    {
                        if (!HandlerCommonError(res))
                        {
                            callback?.Invoke(false, res.message);
                        }

                        Debug.Log(GetMethodName(_url) + "请求错误提示:" + data);
                    }
                    else
                    {
                        callback?.Invoke(true, res.data);
                    }
                }
            }
        }
        catch (Exception e)
        {
            callback?.Invoke(false, "网络异常");
            Debug.LogError(GetMethodName(_url) + "-->" + e);
        }
    }

    /// <summary>
    /// Older HttpWebRequest GET with the same header, timeout and envelope handling as
    /// WebRequestPost_old.
    /// </summary>
    private static async void WebRequestGet_old<T>(string _url, Action<bool, object> callback = null)
    {
        try
        {
            Debug.Log("请求地址：" + _url);
            HttpWebRequest hwr = (HttpWebRequest) WebRequest.Create(_url);
            hwr.ContentType = "application/x-www-form-urlencoded";
            if (!_isLogin)
            {
                hwr.Headers.Add("authToken", DefaultToken);
            }
            else
            {
                hwr.Headers.Add("authToken", F_Id + "|" + TokenKey);
            }

            // Request timeout is Time_Out, 5000 ms.
            hwr.Method = "get";
            hwr.Proxy = null;
            hwr.Timeout = Time_Out;
            HttpWebResponse response = await hwr.GetResponseAsync() as HttpWebResponse;
            StreamReader sr = new StreamReader(response.GetResponseStream());
            string str = sr.ReadToEnd();
            response.Close();
            sr.Close();
            hwr.Abort();
            response.Close();
            // The body was fully read into str before the streams were closed, so parsing works on
            // the in-memory string.
            RequestData<T> res = JsonUtility.FromJson<RequestData<T>>(str);
            if (res.result == 0)
            {
                if (!HandlerCommonError(res))
                {
                    callback?.Invoke(false, res.message);
                }

                Debug.Log(GetMethodName(_url) + "请求错误提示:" + str);
            }
            else
            {
                callback?.Invoke(true, res.data);
            }
        }
        catch (Exception e)
        {
            callback?.Invoke(false, "网络异常");
            Debug.LogError(GetMethodName(_url) + "-->" + e);
        }
    }

    #endregion

    /// <summary>
    /// 处理网络通信公共错误信息
    /// </summary>
    /// <param name="data"></param>
    static bool HandlerCommonError<T>(RequestData<T> data)
    {
        // Status codes 1 to 6 send the user back to the login page; any other status, including 0,
        // is left to the caller.
        switch (data.status)
        {
            //操作过度,暂停服务,用户不存在,用户已注销,用户被禁止,非法参数
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
                // Runs when the alert is dismissed: hides tips and every panel, then shows
                // UILogin.
                Action action = () =>
                {
                    Tips.Hide();
                    UIManager.HideAll();
                    UIManager.Show("UILogin");
                };
                //表示除登陆外的所有接口不请求直接触发登录页面
                MsgPolling.GetInstance().StopAllCoroutines();
                // The server's message is shown in the alert as-is.
                Alert.Show(data.message, action);
                // Returning true tells the request helpers not to invoke the caller's failure
                // callback.
                return true;
        }

        // Unhandled statuses are logged with message and data, and the caller then receives the
        // message through its callback.
        Debug.LogError("未捕获网络错误=>" + data.message + "____" + data.data);
        return false;
    }

    /// <summary>
    /// 二维码数据
    /// </summary>
    private string GetQrDataAPI = "/GetQrData";
}
