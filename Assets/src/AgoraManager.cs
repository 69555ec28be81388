/*
 * Holds the Agora RTC engine for a call as a singleton. InitEngine creates the engine and two data
 * streams. Then join registers the engine callbacks, enables audio and video, and joins the
 * channel with local and remote video muted. When joining as Sender, setVideoSource switches to an
 * external video source, and onJoinChannelSuccess sets isReady and starts server-side recording;
 * after that, Update pushes the screen texture as frames at most once per mDeltaTime. Engine
 * events are forwarded as EventCenter events, and leave or quitting destroys the engine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using agora_gaming_rtc;
using System;
using UnityEngine.Android;
using System.Runtime.InteropServices;

public class AgoraManager : MonoBehaviour
{
    // 实时调试：https://dashboard.agora.io/zh/projects  appid
    static string appId = "YOUR_AGORA_APP_ID";
    /// <summary>
    /// Holds the value EnableVideo returned in join; it is -1 before any join.
    /// </summary>
    int mEnableVideo = -1;//是否开启视频通话
    /// <summary>
    /// Holds the value EnableVideoObserver returned in join; it is also -1 before any join.
    /// </summary>
    int mEnableVideoObserver = -1;//是否开启视频通话模式

    /// <summary>
    /// Set in Awake, so GetInstance returns the instance that woke most recently.
    /// </summary>
    static AgoraManager _instance;//单例

    /// <summary>
    /// Null before InitEngine and after leave or quitting. The stream and mute helpers use it
    /// directly, so they need an engine to exist.
    /// </summary>
    IRtcEngine mRtcEngine = null; //声网
    

    /// <summary>
    /// True only when the last join was as Sender; it decides whether joining starts recording and
    /// leaving stops it.
    /// </summary>
    bool _isCustomVideo;//是否开启屏幕共享

    //屏幕分享的参数
    uint mUid;//进入频道后的Uid
    string mRoomId;//频道号
    int mFrameTimestamp = 100;
    /// <summary>
    /// Data stream used when SendStreamMessage is called with common true.
    /// </summary>
    int mDSID;//指令通道ID
    /// <summary>
    /// Data stream used when SendStreamMessage is called with common false; errors reported on this
    /// stream are logged.
    /// </summary>
    int mRoleDSID;//角色通道ID

    int mOtherUserCount;//其他用户数量

    /// <summary>
    /// While true, Update tries to push a screen frame on every frame.
    /// </summary>
    bool isReady;//屏幕分享追完就准备状态
    /// <summary>
    /// Screen size in pixels, used as the stride and height of pushed frames.
    /// </summary>
    Rect mRect;//窗口大小
    float mLastUpdataTime;
    List<string> VideoLogList = new List<string>();//日志

    /// <summary>
    /// About 30 frames per second, which matches the 30 fps encoder setting.
    /// </summary>
    float mDeltaTime = 0.033f;//帧间隔

    #region 初始化

    
    private void Awake()
    {
        _instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    
    /// <summary>
    /// 获取设备权限，android api不一样，测试起来很麻烦
    /// </summary>
    void GetPhonePermission()
    {
        // Asks for microphone and camera access; because the callback is null, nothing runs after
        // they are granted.
        var mList = new List<string>();
        mList.Add(Permission.RecordAudio);
        mList.Add(Permission.Camera);
        StartCoroutine(PermissionUtil.Check(mList, null));
    }

    /// <summary>
    /// 返回单例
    /// </summary>
    /// <returns></returns>
    public static AgoraManager GetInstance()
    {
        return _instance;
    }
    /// <summary>
    /// 初始化数据
    /// </summary>
    void InitData()
    {
        // Runs before the existing-engine check, so calling InitEngine a second time still resets
        // these values.
        _isCustomVideo = false;
        mOtherUserCount = 0;
        VideoLogList = new List<string>();
    }

    /// <summary>
    /// 初始化声网
    /// </summary>
    public void InitEngine()
    {
        InitData();
        Debug.Log("initializeEngine");

        if (mRtcEngine != null)
        {
            Debug.Log("Engine exists. Please unload it first!");
            return;
        }
        // The engine has to exist before the CreatDataStream calls below, since they call into
        // mRtcEngine.
        mRtcEngine = IRtcEngine.GetEngine(appId);

        //设置是否保存日志和日志等级
        mRtcEngine.SetLogFilter(LOG_FILTER.DEBUG);
        //设置安卓存放日志的路径
        string logPath = "/sdcard/JalvoriaAR/sanyar.log";
        mRtcEngine.SetLogFile(logPath);


        //指令通道,主要用来传送地图状态
        mDSID = CreatDataStream();
        //角色通道
        mRoleDSID = CreatDataStream();
    }

    /// <summary>
    /// 开启录制
    /// </summary>
    private void StartRecording()
    {
        // Runs a three-step chain: fetch a recording resource for the channel, start recording
        // with the room and this user's uid, then start the CheckRecordQuery coroutine. If the
        // resource request reports false, nothing more happens. mUid must already hold the joined
        // uid, which onJoinChannelSuccess sets before calling this.
        ServerManager.GetVideoResourceId(mRoomId, (res) =>
        {
            if (res)
            {
                ServerManager.StartRecording(mRoomId, mUid.ToString(), () =>
                {
                    StartCoroutine(ServerManager.CheckRecordQuery(mRoomId, mUid.ToString(), 5f));
                });
            }
        });

    }

    /// <summary>
    /// 暂停录制
    /// </summary>
    private void StoptRecording()
    {
        // Stops recording for the channel that join saved.
        ServerManager.StopRecording(mRoomId);
    }

    /// <summary>
    /// 加入频道
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="videoMode"></param>
    public void join(string channel, VideoMode videoMode = VideoMode.Recipient)
    {
        Debug.Log("calling join (channel = " + channel + ")");

        // Stored before the engine check, so mRoomId changes even when join stops early.
        mRoomId = channel;
        // join needs InitEngine to have run first; otherwise it logs an error and returns.
        if (mRtcEngine == null)
        { Debug.LogError("声网模块初始化失败"); return; }
        //判断是自己发送还是接收远端视频
        setVideoSource(videoMode == VideoMode.Sender);

        //回调函数
        //当本地用户成功加入指定频道时，会触发该回调。
        mRtcEngine.OnJoinChannelSuccess = onJoinChannelSuccess;
        //当远端用户/主播加入当前频道后，会触发该回调
        mRtcEngine.OnUserJoined = onUserJoined;
        //远程用户离开频道回调
        mRtcEngine.OnUserOffline = onUserOffline;
        //会议主控制通道，用来传递地图等信息。
        mRtcEngine.OnStreamMessage = OnStreamMessage;
        //会议角色控制通道错误。
        mRtcEngine.OnStreamMessageError = OnStreamMessageError;
        //远端视频状态变化
        mRtcEngine.OnRemoteVideoStateChanged = OnRemoteVideoStateChanged;
        //接收到远程用户 Mute／Unmute 视频流的回调。
        mRtcEngine.OnUserMuteVideo = OnUserMuteVideo;
        //网络连接状态变化
        mRtcEngine.OnConnectionStateChanged = OnConnectionStateChanged;

        // The callbacks are assigned above, before JoinChannel is called below, so the handlers
        // are in place when the engine reports the join. The return codes of EnableVideo and
        // EnableVideoObserver are kept in fields.
        mEnableVideo = mRtcEngine.EnableVideo();

        mRtcEngine.EnableAudio();

        mEnableVideoObserver = mRtcEngine.EnableVideoObserver();


        //设置音频参数
        mRtcEngine.SetAudioProfile(AUDIO_PROFILE_TYPE.AUDIO_PROFILE_DEFAULT, AUDIO_SCENARIO_TYPE.AUDIO_SCENARIO_EDUCATION);
        mRtcEngine.SetParameters("{\"che.audio.keep.audiosession\":true}");
        //加入频道
        mRtcEngine.JoinChannel(channel, null, 0);

        //设置默认订阅远端音频流状态
        mRtcEngine.SetDefaultMuteAllRemoteAudioStreams(false);
        //允许向远端用户发送音频
        SetLocalAudioStreams(true);
        //订阅所有远端音频流
        SetRemoteAudioStreams(true, 0);

        //不允许向远端用户发送视频，表示为mute--true关闭
        SetLocalVideoStreams(false);
        //默认不订阅远端视频流
        mRtcEngine.SetDefaultMuteAllRemoteVideoStreams(true);
        //取消订阅所有远端视频流
        mRtcEngine.MuteAllRemoteVideoStreams(true);
        // After join, local audio is sent and all remote audio is received. Local video stays off
        // and remote video stays unsubscribed until SetLocalVideoStreams or SetRemoteVideoStreams
        // changes them.
        Debug.Log("initializeEngine done");
    }


    /// <summary>
    /// 获取网络状态
    /// </summary>
    private void GetConnectionState()
    {
        // Reads the engine state once and shows the same tip for each of the five listed states as
        // OnConnectionStateChanged does; any other state shows nothing.
        CONNECTION_STATE_TYPE type = mRtcEngine.GetConnectionState();
        switch (type)
        {
            //断开连接
            case CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED:
                Tips.Show("网络连接断开", 1);
                break;

            //建立连接中
            case CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTING:
                Tips.Show("建立网络连接中", 1);
                break;

            //连接已建立
            case CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED:
                Tips.Show("网络已连接", 1);
                break;

            //重新建立网络连接
            case CONNECTION_STATE_TYPE.CONNECTION_STATE_RECONNECTING:
                Tips.Show("重新建立网络连接中", 1);
                break;

            //连接失败
            case CONNECTION_STATE_TYPE.CONNECTION_STATE_FAILED:
                Tips.Show("网络连接失败", 1);
                break;
        }
    }
    /// <summary>
    ///  //有些事件可能没有数据返回，这时候就看上面的ConnectionState方法
    /// </summary>
    /// <param name="type"></param>
    /// <param name="resson"></param>
    private void OnConnectionStateChanged(CONNECTION_STATE_TYPE type, CONNECTION_CHANGED_REASON_TYPE resson)
    {
        // The change reason is not used; only the new state picks the tip.
        switch (type)
        {
            //断开连接
            case CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED:
                Tips.Show("网络连接断开", 1);
                break;

            //建立连接中
            case CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTING:
                Tips.Show("建立网络连接中", 1);
                break;

            //连接已建立
            case CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED:
                Tips.Show("网络已连接", 1);
                break;

            //重新建立网络连接
            case CONNECTION_STATE_TYPE.CONNECTION_STATE_RECONNECTING:
                Tips.Show("重新建立网络连接中", 1);
                break;

            //连接失败
            case CONNECTION_STATE_TYPE.CONNECTION_STATE_FAILED:
                Tips.Show("网络连接失败", 1);
                break;

        }
    }
    /// <summary>
    /// 设置视频视角，或者开启屏幕共享
    /// 视角内部调用的方式不能变 initializeEngine（） -> join（）.mRtcEngine; ->setVideoSource（）.mRtcEngine.EnableVideo()
    /// </summary>
    /// <param name="isCustom"></param>
    private void setVideoSource(bool isCustom)
    {
        //是否是屏幕共享
        _isCustomVideo = isCustom;
        Debug.Log("判断是否分享屏幕");
        //如果是的话
        if (isCustom)
        {
            Debug.Log("设置视频质量属性");
            // Height-to-width ratio, used below to keep the encoded frame the same shape as the
            // screen at 720 pixels wide.
            var ff = (float)Screen.height / Screen.width;
            //关闭双流模式
            mRtcEngine.EnableDualStreamMode(false);

            //屏幕分享质量设置
            VideoEncoderConfiguration config = new VideoEncoderConfiguration();
            config.dimensions = new VideoDimensions();
            config.dimensions.width = 720;
            // For example, a 1080x2340 screen gives ff of about 2.167 and a height of (int)(720 *
            // 2.167) = 1560.
            config.dimensions.height = (int)(720 * ff);
            config.frameRate = FRAME_RATE.FRAME_RATE_FPS_30;
            config.bitrate = -1;
            config.minBitrate = 1710;
            config.orientationMode = ORIENTATION_MODE.ORIENTATION_MODE_ADAPTIVE;
            config.degradationPreference = DEGRADATION_PREFERENCE.MAINTAIN_QUALITY;
            // The engine's result code is only logged.
            int ss = mRtcEngine.SetVideoEncoderConfiguration(config);
            Debug.Log("设置视频质量属性返回值：" + ss);
            mRtcEngine.SetVideoQualityParameters(false);
            // Turns on an external, non-texture video source, so the video sent comes from
            // PushVideoFrame in shareScreen instead of a camera.
            mRtcEngine.SetExternalVideoSource(true, false);
            // Full screen in pixels; onJoinChannelSuccess sets the same value again.
            mRect = new Rect(0, 0, Screen.width, Screen.height);
        }
    }

    #endregion
    #region 视频传输
    // Update is called once per frame
    void Update()
    {
        //是否完成分享准备
        if (isReady)
        {
            // Starts a new coroutine every frame. shareScreen has no yield other than yield break,
            // so each one finishes inside StartCoroutine, and CheckDeltaTime limits how often a
            // frame is actually pushed.
            StartCoroutine(shareScreen());
        }
    }

    /// <summary>
    /// 更新帧频
    /// </summary>
    /// <returns></returns>
    bool CheckDeltaTime()
    {
        // Uses scaled game time. For example, with the last push at 1.000 s, a call at 1.020 s
        // returns false, and a call at 1.034 s returns true and stores 1.034.
        if (Time.time - mLastUpdataTime >= mDeltaTime)
        {
            mLastUpdataTime = Time.time;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 完成分享准备
    /// 发送视频截图
    /// </summary>
    /// <returns></returns>
    IEnumerator shareScreen()
    {
        if (!CheckDeltaTime())
        {
            yield break;
        }

        //获取截图
        byte[] bytes = ScreenTextureManager.mTexture.GetRawTextureData();

        int size = Marshal.SizeOf(bytes[0]);

        int length = bytes.Length;

        // Looks up the engine again instead of using mRtcEngine, and skips the push when none
        // comes back.
        IRtcEngine rtc = IRtcEngine.QueryEngine();
        if (rtc != null)
        {
            // The frame declares the bytes as BGRA, with stride and height taken from mRect, so
            // the texture must hold screen-sized data in that layout.
            ExternalVideoFrame externalVideoFrame = new ExternalVideoFrame();
            //set the buffer type of the video frame
            externalVideoFrame.type = ExternalVideoFrame.VIDEO_BUFFER_TYPE.VIDEO_BUFFER_RAW_DATA;
            // set the video pixel format
            externalVideoFrame.format = ExternalVideoFrame.VIDEO_PIXEL_FORMAT.VIDEO_PIXEL_BGRA;
            //apply raw data you are pulling from the rectangle you created earlier to the video frame
            externalVideoFrame.buffer = bytes;
            //Set the width of the video frame (in pixels)
            externalVideoFrame.stride = (int)mRect.width;
            //Set the height of the video frame
            externalVideoFrame.height = (int)mRect.height;
            //Remove pixels from the sides of the frame
            externalVideoFrame.cropLeft = 10;
            externalVideoFrame.cropTop = 10;
            externalVideoFrame.cropRight = 10;
            externalVideoFrame.cropBottom = 10;
            externalVideoFrame.rotation = 180;
            // Post-increment: the first pushed frame gets 100, the next 101, and so on.
            externalVideoFrame.timestamp = mFrameTimestamp++;
            //Push the external video frame with the help of an IRtcEngine object

            rtc.PushVideoFrame(externalVideoFrame);
        }
    }


    #endregion
    #region 网路回调
    /// <summary>
    /// 远端视频状态变化的回调
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="state"></param>
    /// <param name="reason"></param>
    /// <param name="elapsed"></param>
    private void OnRemoteVideoStateChanged(uint uid, REMOTE_VIDEO_STATE state, REMOTE_VIDEO_STATE_REASON reason, int elapsed)
    {
        Debug.Log("OnFirstRemoteVideoFrame");
        // Only the five listed states add a time-stamped line with the uid and the numeric reason
        // to VideoLogList; the event below is sent for every state.
        switch (state)
        {
            case REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_STOPPED:
                VideoLogList.Add(DateTime.Now + "REMOTE_VIDEO_STATE：停止接收远端视频" + uid + ";原因：" + (int)reason);
                break;
            case REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_STARTING:
                VideoLogList.Add(DateTime.Now + "REMOTE_VIDEO_STATE：接收到首帧视频" + uid + ";原因：" + (int)reason);
                break;
            case REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_DECODING:
                VideoLogList.Add(DateTime.Now + "REMOTE_VIDEO_STATE：远端视频解码中" + uid + ";原因：" + (int)reason);
                break;
            case REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_FROZEN:
                VideoLogList.Add(DateTime.Now + "REMOTE_VIDEO_STATE：远端视频冻结" + uid + ";原因：" + (int)reason);
                break;
            case REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_FAILED:
                VideoLogList.Add(DateTime.Now + "REMOTE_VIDEO_STATE：远端视频接收失败" + uid + ";原因：" + (int)reason);
                break;
        }

        // Packs all the callback arguments, so listeners of Agora_OnRemoteVideoChange get the uid,
        // state, reason and elapsed time.
        RemoteVideoState _ss = new RemoteVideoState();
        _ss.Uid = uid;
        _ss.VideoState = state;
        _ss.VideoStateReson = reason;
        _ss.Elapsed = elapsed;
        //抛消息给外部
        EventCenter.DispatchEvent("Agora_OnRemoteVideoChange", _ss);
    }
    /// <summary>
    /// 接收到远程用户 Mute／Unmute 视频流的回调
    /// 其中mute-->unmute远程用户允许发送视频收流---相反mute开关关闭视频收流
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="mute"></param>
    private void OnUserMuteVideo(uint uid, bool mute)
    {
        // Forwards the uid and the mute flag unchanged as an Agora_OnUserMuteVideo event.
        UserMuteVideo _ss = new UserMuteVideo();
        _ss.Uid = uid;
        _ss.MuteVideo = mute;

        EventCenter.DispatchEvent("Agora_OnUserMuteVideo", _ss);
    }
  
    /// <summary>
    /// 本地视频流状态
    /// mute-->unmute启动本地视频，允许发送本地视频流---相反表示关闭
    /// </summary>
    /// <param name="send"></param>
    public void SetLocalVideoStreams(bool send)
    {
        // With send false, the local stream is muted and local capture is disabled; with send
        // true, both are turned back on.
        mRtcEngine.MuteLocalVideoStream(!send);
        mRtcEngine.EnableLocalVideo(send);
    }
    /// <summary>
    /// 本地音频流状态
    /// 其中mute-->unmute启动本地音频，允许发送本地音频流--相反表示关闭
    /// </summary>
    /// <param name="send"></param>
    public void SetLocalAudioStreams(bool send)
    {
        // Audio works the same way: capture and the send mute flag both follow send.
        mRtcEngine.EnableLocalAudio(send);
        mRtcEngine.MuteLocalAudioStream(!send);
    }
    /// <summary>
    /// mute-->unmute启动接受远端视频流---相反表示关闭
    /// </summary>
    /// <param name="send"></param>
    /// <param name="uid"></param>
    public void SetRemoteVideoStreams(bool send, uint uid)
    {
        // 订阅所有远端视频流
        mRtcEngine.MuteAllRemoteVideoStreams(false);
        // 订阅接收指定远端用户视频流
        mRtcEngine.MuteRemoteVideoStream(uid, !send);
    }
    /// <summary>
    /// 接收远端音频流状态
    /// mute-->unmute启动接受远端音频流--相反关闭音频流收流
    /// </summary>
    /// <param name="send"></param>
    /// <param name="uid"></param>
    public void SetRemoteAudioStreams(bool send, uint uid = 0)
    {
        // 订阅所有远端音频流
        mRtcEngine.MuteAllRemoteAudioStreams(false);
        // 订阅接收指定远端用户音频流
        if (uid != 0)
        {
            // The per-user mute is applied only for a non-zero uid. With the default 0, the call
            // just subscribes to all remote audio, whatever send is.
            mRtcEngine.MuteRemoteAudioStream(uid, !send);
        }
    }

    /// <summary>
    /// 创建指令通道
    /// </summary>
    /// <returns></returns>
    public int CreatDataStream()
    {
        //第一个参数表示是否需要保证指令质量，第二个参数表示是否保证指令同步-此处表示必需保证信令质量并且需要保证信令同步。

        return mRtcEngine.CreateDataStream(true, true);
    }
    /// <summary>
    /// 发送指令消息
    /// 
    /// 如果发送指令失败，消息走OnStreamMessageError回调，存在失败概率
    /// </summary>
    /// <param name="_data"></param>
    /// <param name="common"></param>
    /// <returns></returns>
    public int SendStreamMessage(string _data, bool common = true)
    {
        //向远端发送指令，不能保证对方收到
        int ss = common ? mDSID : mRoleDSID;

        // common true picks the command stream and false picks the role stream; the engine's
        // return value is passed back unchanged.
        return mRtcEngine.SendStreamMessage(ss, _data);
    }

    //指令状态广播
    private void OnStreamMessage(uint _userId, int streamId, string data, int length)
    {
        // Every stream message, from either stream, goes to AgoraStreamMsg along with its stream
        // id, so that class can tell them apart.
        AgoraStreamMsg.GetInstance().OnStreamMessage(_userId, streamId, data, length);
    }
    //指令状态广播失败
    private void OnStreamMessageError(uint userId, int streamID, int code, int missed, int cached)
    {
        // Only failures on the role stream are logged; failures on the command stream produce
        // nothing here.
        if (streamID == mRoleDSID)
        {
            Debug.Log("视频匹配失败，重新匹配中"+userId);
        }
    }


    /// <summary>
    /// 远程用户离开当前频道时触发。会在该回调中给出用户离开频道的原因。
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="reason"></param>
    private void onUserOffline(uint uid, USER_OFFLINE_REASON reason)
    {
        //抛消息让界面改变显示方式
        EventCenter.DispatchEvent("Agora_OnUserLeave", uid.ToString());
    }

    /// <summary>
    /// 远程用户加入当前频道，会在该回调中给出用户加入频道的时间和用户的ID。
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="elapsed"></param>
    private void onUserJoined(uint uid, int elapsed)
    {
        Debug.Log("@@onUserJoined");
        //抛消息让界面改变显示方式
        EventCenter.DispatchEvent("Agora_OnUserJoin", uid.ToString());

    }
    /// <summary>
    /// 成功加入频道
    /// </summary>
    /// <param name="channelName"></param>
    /// <param name="uid"></param>
    /// <param name="elapsed"></param>
    private void onJoinChannelSuccess(string channelName, uint uid, int elapsed)
    {
        // Stored first because StartRecording, called below on the sender path, sends this uid.
        mUid = uid;

        if (_isCustomVideo)
        {
            // Setting isReady starts the per-frame screen push in Update.
            isReady = true;
            //开启屏幕共享模式
            mRect = new Rect(0, 0, Screen.width, Screen.height);
            //开始转储
            StartRecording();

        }
        Debug.Log("JoinChannelSuccessHandler: uid = " + uid);
        //抛消息让界面改变显示方式
        EventCenter.DispatchEvent("Agora_OnJoinChannelSuccess", uid.ToString());

    }

    /// <summary>
    /// 发送加入频道消息
    /// </summary>
    void SendJoinMess()
    {
        // Builds a message from the user name plus a fixed suffix and hands it to
        // RemoteSrc.SendChatMessDaly with a 2f argument.
        string content = UserLoad.UserName + "加入通话";
        Global.Ins.RemoteSrc.SendChatMessDaly(content, 2f);
    }
    #endregion

    /// <summary>
    /// 主动自动离开
    /// </summary>
    public void leave()
    {
        Debug.Log("calling leave");
        //如果之前声网没初始化的话就会崩溃
        if (mRtcEngine == null)
        {
            return;
        }
        // Cleared first so that Update stops pushing frames before the engine goes away.
        isReady = false;
        mRtcEngine.LeaveChannel();
        mRtcEngine.DisableVideoObserver();
        mRtcEngine.GetAudioRawDataManager().UnRegisterAudioRawDataObserver();

        // Nulling the field lets a later InitEngine pass its existing-engine check and create a
        // new engine.
        mRtcEngine = null;
        IRtcEngine.Destroy();

        // Recording is stopped only on the sender path, where it was started; mRoomId still holds
        // the channel.
        if (_isCustomVideo)
        {
            StoptRecording();
        }
    }

    /// <summary>
    /// 视频暂停
    /// </summary>
    /// <param name="paused"></param>
    void OnApplicationPause(bool paused)
    {
        // Video is disabled while the app is paused and enabled again on resume; with no engine,
        // nothing happens.
        if (mRtcEngine != null)
        {
            if (!paused)
            {
                mRtcEngine.EnableVideo();
            }
            else
            {
                mRtcEngine.DisableVideo();
            }
        }
    }

    void OnApplicationQuit()
    {
        Debug.Log("calling unloadEngine");
        // Destroys any remaining engine when the app quits and clears the field.
        if (mRtcEngine != null)
        {
            IRtcEngine.Destroy();
            mRtcEngine = null;
        }
    }
}
