/*
 * Wraps a cloud recording REST service in four blocking static calls that are meant to run in
 * order: GetVideoResourceId gets a resource ID, VideoStart uses it to begin recording and returns
 * a sid, VideoQuery checks progress and VideoStop ends it. Query and stop both need the resourceId
 * and sid from the earlier steps. Each call fills the placeholder segments of a URL template,
 * sends the request with a Basic header and parses the reply with JsonUtility. On any exception
 * the ID calls return an empty string and the other two return null, so callers must check for
 * these values. The Serializable classes at the end mirror the JSON request and response bodies
 * field by field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
namespace WindowsFormsApplication3
{
    //定制
    public class VideoRecording
    {
        /// <summary>
        /// Each template is looked up with AppSettings.Get under its own key, with the literal URL
        /// passed as the default. The words appId, resourceID and sID in the template are the
        /// placeholders that the methods below replace.
        /// </summary>
        public static string _baseUrlResource = AppSettings.Get("recordAcquireUrl", "https://api.agora.io/v1/apps/appId/cloud_recording/acquire");
        public static string _baseUrlStart = AppSettings.Get("recordStartUrl", "https://api.agora.io/v1/apps/appId/cloud_recording/resourceid/resourceID/mode/mix/start");
        public static string _baseUrlQuery = AppSettings.Get("recordQueryUrl", "https://api.agora.io/v1/apps/appId/cloud_recording/resourceid/resourceID/sid/sID/mode/mix/query");
        public static string _baseUrlStop = AppSettings.Get("recordStopUrl", "https://api.agora.io/v1/apps/appId/cloud_recording/resourceid/resourceID/sid/sID/mode/mix/stop");

        /// <summary>
        /// These storage settings are public static fields shared by every later call, so changing
        /// them changes the storageConfig of every VideoStart request after that.
        /// </summary>
        public static string _storageAccessKey = "YOUR_STORAGE_ACCESS_KEY";
        public static string _storageSecretKey = "YOUR_STORAGE_SECRET_KEY";
        public static string _storageBucket = "sanyvideotestpublic";
        /// <summary>
        /// VideoStart copies this array into a new list on each call, so the list in the request
        /// body is separate from the array.
        /// </summary>
        public static string[] _storageFileNamePrefix = new string[] { "videos", "20201231" };

        //****开启视频录制流程****
        //1.通过 获取录制资源接口(acquire) 获取云录制资源ID
        public static string GetVideoResourceId(string baseUrl, string appId, string token, string channelName, string userId)
        {
            try
            {
                // An empty or null baseUrl falls back to the configured acquire template, so
                // callers can pass "" to use the default.
                if (string.IsNullOrEmpty(baseUrl)) baseUrl = _baseUrlResource;

                // Replace is ordinal and case-sensitive, so only the exact text appId is swapped,
                // for example .../apps/appId/... with appId "abc" becomes .../apps/abc/....
                string url = baseUrl.Replace("appId", appId);
                // This sets TLS 1.2 for the whole process, so it also applies to every later
                // request made through ServicePointManager, not just this one.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                AcquireBody body = new AcquireBody()
                {
                    cname = channelName,
                    uid = userId,
                    clientRequest = new AcquireClientRequest(24)
                };
                // JsonUtility writes only public fields of Serializable classes, which is why
                // every body type below uses fields rather than properties.
                string sendData = JsonUtility.ToJson(body);

                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                // The token is appended to "Basic " unchanged, so the caller must pass the
                // credential already Base64-encoded as the Basic scheme requires.
                req.Headers.Add("Authorization", "Basic " + token);
                req.ContentType = "application/json";
                req.Accept = "application/json";
                byte[] data = Encoding.UTF8.GetBytes(sendData);
                req.Method = "POST";
                // ContentLength must be set before GetRequestStream is called, because the request
                // headers are sent once the stream is opened.
                req.ContentLength = data.Length;
                req.GetRequestStream().Write(data, 0, data.Length);

                HttpWebResponse response = req.GetResponse() as HttpWebResponse;
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string result = reader.ReadToEnd();

                response.Close();
                reader.Close();
                req.Abort();

                response.Close();
                Debug.Log("获取录制资源:" + result);

                // If the reply JSON has no resourceId field, JsonUtility leaves it null, so this
                // can return null as well as "" on failure.
                ResourceResponse resource = JsonUtility.FromJson<ResourceResponse>(result);
                return resource.resourceId;
            }
            catch (Exception ex)
            {
                Debug.Log("获取录制资源:" + ex.Message);
                return "";
            }
        }

        //2.通过 开始录制接口(start) 开始录制
        //成功返回sid
        public static string VideoStart(string baseUrl, string appId, string resourceId, string token, string channelName, string userId, string recordId)
        {
            try
            {
                if (string.IsNullOrEmpty(baseUrl)) baseUrl = _baseUrlStart;
                // Because matching is case-sensitive, in .../resourceid/resourceID/mode/... only
                // the uppercase resourceID is replaced and the lowercase path segment stays as it
                // is.
                string url = baseUrl.Replace("appId", appId).Replace("resourceID", resourceId);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                StartBody body = new StartBody()
                {
                    cname = channelName,
                    uid = userId,
                    clientRequest = new StartClientRequest()
                    {
                        token = "",//token为Agora服务端生成的一个鉴权认证的token，在生成token时需传入uid，录制的application SDKtoken是否开启要和业务应用一致，如开启录制流application SDKtoken，生成token时的uid取值要为固定为0，开启录制流与否对云端录制没有影响。
                        recordingConfig = new RecordingConfig()
                        {
                            maxIdleTime = 15,//无效频道自动离开录制的时间（秒）20~120
                            streamTypes = 2,//订阅流:0-纯音频;1-纯视频;2-音视频都录
                            channelType = 0,//0 communication;  1 live broadcasting
                            videoStreamType = 0,//Specify the encoded bitrate type of the pulled video stream: 0-(Default) Subscribe to High-bitrate-encoded video streams 1-Subscribe to Low-bitrate-encoded video streams
                            transcodingConfig = new TranscodingConfig()
                            {
                                height = 1280,//录制后视频分辨率
                                width = 720,//录制后视频分辨率
                                bitrate = 1130,//录制视频码率//320X480 400  640X480 600
                                fps = 15,//录制视频帧率
                                mixedVideoLayout = 0,//视频布局 0-自适应 marginal rate around each video is set to 5 pixels.
                                backgroundColor = "#000000"
                            },//合流转码布局-未设置Canvas.width&&Canvas.height时不要传入
                            subscribeVideoUids = new List<string> { recordId },//["#allstream#"],==(subscribeAudioUids和subscribeUidGroup)&&    互斥     ==   ["uid1","uid15"]
                            subscribeAudioUids = new List<string>() { "#allstream#" },//["#allstream#"],==(subscribeVideoUids和subscribeUidGroup)&&    互斥     ==   ["uid1","uid15"]
                            subscribeUidGroup = 0
                        },
                        recordingFileConfig = new RecordingFileConfig()
                        {
                            avFileType = new List<string>() { "hls" }
                        },
                        storageConfig = new StorageConfig()
                        {
                            accessKey = _storageAccessKey,
                            secretKey = _storageSecretKey,
                            vendor = 2,//存储供应商 0-Qiniu 1-Kingsoft 2-Aliyun
                            region = 3,//存储区域:0=东部;1=西部;2=北部;中国华北（阿里云） 所在区域枚举值参考所选云厂商存储服务的文档
                            bucket = _storageBucket,
                            fileNamePrefix = _storageFileNamePrefix.ToList()
                        }
                    }
                };
                string sendData = JsonUtility.ToJson(body);

                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                req.Headers.Add("Authorization", "Basic " + token);
                req.ContentType = "application/json";
                req.Accept = "application/json";
                byte[] data = Encoding.UTF8.GetBytes(sendData);
                req.Method = "POST";
                req.ContentLength = data.Length;
                req.GetRequestStream().Write(data, 0, data.Length);

                HttpWebResponse response = req.GetResponse() as HttpWebResponse;
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string result = reader.ReadToEnd();

                response.Close();
                reader.Close();
                req.Abort();

                response.Close();

                StartResponse sresponse = JsonUtility.FromJson<StartResponse>(result);

                // The sid is the session handle that VideoQuery and VideoStop both need together
                // with resourceId, so the caller must keep both.
                return sresponse.sid;
            }
            catch (Exception)
            {
                return "";
            }
        }

        //3.通过 停止录制接口(stop) 视频录制
        public static StopResponse VideoStop(string baseUrl, string appId, string resourceId, string sid, string token, string channelName, string userId)
        {
            try
            {
                if (string.IsNullOrEmpty(baseUrl)) baseUrl = _baseUrlStop;
                // For .../resourceid/resourceID/sid/sID/... the three replacements produce
                // .../resourceid/R/sid/S/..., leaving the lowercase segment names in place.
                string url = baseUrl.Replace("appId", appId)
                    .Replace("resourceID", resourceId)
                    .Replace("sID", sid);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                StopBody body = new StopBody()
                {
                    cname = channelName,
                    uid = userId,
                    clientRequest = new StopClientRequest()
                };
                string sendData = JsonUtility.ToJson(body);

                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                req.Headers.Add("Authorization", "Basic " + token);
                req.ContentType = "application/json";
                req.Accept = "application/json";
                byte[] data = Encoding.UTF8.GetBytes(sendData);
                req.Method = "POST";
                req.ContentLength = data.Length;
                req.GetRequestStream().Write(data, 0, data.Length);

                HttpWebResponse response = req.GetResponse() as HttpWebResponse;
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string result = reader.ReadToEnd();

                response.Close();
                reader.Close();
                req.Abort();

                response.Close();
                // The parsed reply carries the upload status and file list in serverResponse; null
                // means the request or the parsing threw an exception.
                return JsonUtility.FromJson<StopResponse>(result);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The query call returns the current status of a running session and uses the same
        /// placeholder substitution as VideoStop, but it needs no channel or uid.
        /// </summary>
        public static QueryResponse VideoQuery(string baseUrl, string appId, string resourceId, string sid, string token)
        {
            try
            {
                if (string.IsNullOrEmpty(baseUrl)) baseUrl = _baseUrlQuery;

                string url = baseUrl.Replace("appId", appId)
                    .Replace("resourceID", resourceId)
                    .Replace("sID", sid);

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                req.Headers.Add("Authorization", "Basic " + token);
                req.ContentType = "application/json";
                req.Accept = "application/json";
                // The query is a GET request with no body, so no ContentLength is set and no
                // request stream is written.
                req.Method = "GET";
                HttpWebResponse response = req.GetResponse() as HttpWebResponse;
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string result = reader.ReadToEnd();

                response.Close();
                reader.Close();
                req.Abort();

                response.Close();
                return JsonUtility.FromJson<QueryResponse>(result);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// This maps the reply of VideoQuery, where serverResponse holds the recording status.
    /// </summary>
    [Serializable]
    public class QueryResponse
    {
        public string resourceId;
        public string sid;
        public QueryServerResponse serverResponse;
    }

    [Serializable]
    public class QueryServerResponse
    {
        public string fileListMode;
        public string status;
        public long sliceStartTime;
        /// <summary>
        /// fileList is declared as a string, so it is read into this field only when the reply
        /// encodes it as a JSON string.
        /// </summary>
        public string fileList;
    }

    /// <summary>
    /// This type describes one recorded file entry, but none of the methods above create or parse
    /// it.
    /// </summary>
    [Serializable]
    public class ResultFileInfo
    {
        public string fliename;
        public string trackType;
        public string uid;
        public bool mixedAllUser;
        public bool isPlayable;
        public long sliceStartTime;
    }

    /// <summary>
    /// This maps the reply of VideoStop, where uploadingStatus reports whether the recorded files
    /// have finished uploading to storage.
    /// </summary>
    [Serializable]
    public class StopResponse
    {
        public string resourceId;
        public string sid;
        public StopServerResponse serverResponse;
    }

    [Serializable]
    public class StopServerResponse
    {
        public string fileListMode;
        public string uploadingStatus;
        public string fileList;
    }

    /// <summary>
    /// Only resourceId is read from the acquire reply, and any other fields in the JSON are ignored
    /// by JsonUtility.
    /// </summary>
    [Serializable]
    public class ResourceResponse
    {
        public string resourceId;
    }

    [Serializable]
    public class StartResponse
    {
        public string resourceId;
        public string sid;
    }

    [Serializable]
    public class AcquireBody
    {
        public string cname;
        public string uid;
        public AcquireClientRequest clientRequest;
    }

    /// <summary>
    /// This type has no parameterless constructor, so it is always created with an explicit expiry
    /// in hours, as GetVideoResourceId does.
    /// </summary>
    [Serializable]
    public class AcquireClientRequest
    {
        public int resourceExpiredHour;

        public AcquireClientRequest(int nHour)
        {
            resourceExpiredHour = nHour;
        }
    }

    [Serializable]
    public class StartBody
    {
        public string cname;
        public string uid;
        public StartClientRequest clientRequest;
    }

    [Serializable]
    public class StartClientRequest
    {
        public string token;
        public RecordingConfig recordingConfig;
        public RecordingFileConfig recordingFileConfig;
        public StorageConfig storageConfig;
    }

    /// <summary>
    /// Field names here must match the JSON keys of the service exactly, because JsonUtility uses
    /// the field name as the key.
    /// </summary>
    [Serializable]
    public class RecordingConfig
    {
        public int maxIdleTime;
        public int streamTypes;
        public int channelType;
        public int videoStreamType;
        public TranscodingConfig transcodingConfig;
        /// <summary>
        /// The lists start out empty, so a RecordingConfig built without them still serializes
        /// these keys as empty arrays.
        /// </summary>
        public List<string> subscribeVideoUids = new List<string>();
        public List<string> subscribeAudioUids = new List<string>();
        public int subscribeUidGroup;
    }

    [Serializable]
    public class RecordingFileConfig
    {
        public List<string> avFileType = new List<string>();
    }

    /// <summary>
    /// vendor and region are numeric codes, and their meaning is given by the comments in
    /// VideoStart where they are set.
    /// </summary>
    [Serializable]
    public class StorageConfig
    {
        public string accessKey;
        public int region;
        public string bucket;
        public string secretKey;
        public int vendor;
        public List<string> fileNamePrefix = new List<string>();
    }

    [Serializable]
    public class TranscodingConfig
    {
        public int height;
        public int width;
        public int bitrate;
        public int fps;
        public int mixedVideoLayout;
        public string backgroundColor;
    }

    [Serializable]
    public class StopBody
    {
        public string cname;
        public string uid;
        public StopClientRequest clientRequest;
    }

    /// <summary>
    /// This type is empty so that the stop body still contains a clientRequest object.
    /// </summary>
    [Serializable]
    public class StopClientRequest
    {
    }
}
