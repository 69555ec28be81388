/*
 * Wraps one RTC engine for a public channel. loadEngine creates the engine once, join attaches the
 * private callbacks, turns off audio and video and enters a channel, and leave and unloadEngine
 * take it down again. CreatDataStream and SendStreamMessage use mRtcEngine directly, so they need
 * a loaded engine. The callbacks record the latest remote uid and remove a scene object named
 * after a uid that goes offline.
 */
using UnityEngine;
using agora_gaming_rtc;

public class PubChannel
{

    public int mUserType = 1;
    public string mChannelName = "Channel";
    public uint                mUserId;
    public IRtcEngine   mRtcEngine;

    public void loadEngine(string appId)
    {
        Debug.Log("initializeEngine");

        // If an engine is already loaded, a second load returns early and keeps the existing
        // engine.
        if (mRtcEngine != null)
        {
            Debug.Log("Engine exists. Please unload it first!");
            return;
        }


        //初始化agora SDK
        mRtcEngine = IRtcEngine.GetEngine(appId);
        mRtcEngine.SetLogFilter(LOG_FILTER.DEBUG);
    }

    public void join(string channel)
    {
        MyLog.Log("calling join (channel = " + channel + ")");

        //通话监听事件
        if (mRtcEngine == null)
            return;

        // Plain assignment replaces any delegate already set on these callbacks, so handlers added
        // elsewhere with += must be attached after join runs.
        mRtcEngine.OnJoinChannelSuccess = onJoinChannelSuccess;
        mRtcEngine.OnUserJoined = onUserJoined;
        mRtcEngine.OnUserOffline = onUserOffline;
        mRtcEngine.OnStreamMessage = OnStreamMessage;
        mRtcEngine.OnStreamMessageError = OnStreamMessageError;

        //不加入视频
        mRtcEngine.DisableVideo();
        mRtcEngine.DisableAudio();
       

        //加入频道
        mRtcEngine.JoinChannel(channel, null, 0);

        MyLog.Log("initializeEngine done");
    }

    public string getSdkVersion()
    {
        return IRtcEngine.GetSdkVersion();
    }

    public void leave()
    {
        Debug.Log("calling leave");

        if (mRtcEngine == null)
            return;

        mRtcEngine.LeaveChannel();
        mRtcEngine.DisableVideoObserver();
        
    }

    public void unloadEngine()
    {
        Debug.Log("calling unloadEngine");

        if (mRtcEngine != null)
        {
            IRtcEngine.Destroy();  // Place this call in ApplicationQuit
            // Clearing the field lets a later loadEngine create a fresh engine instead of hitting
            // the already-loaded guard.
            mRtcEngine = null;
        }
    }

    /// <summary>
    /// The flag is inverted: EnableVideo(false) turns video on and EnableVideo(true) turns it off.
    /// </summary>
    public void EnableVideo(bool pauseVideo)
    {
        if (mRtcEngine != null)
        {
            if (!pauseVideo)
            {
                mRtcEngine.EnableVideo();
            }
            else
            {
                mRtcEngine.DisableVideo();
            }
        }
    }

    //当检测到“Hello Video”线景加载完成后，执行
    public void onSceneHelloVideoLoaded()
    {
        GameObject quad = GameObject.Find("Quad");
        if (quad != null)
        {
            quad.AddComponent<VideoSurface>();

        }
        else
        {
            Debug.Log("BBBB: failed to find Quad");
            // A missing Quad ends the method before Cube is looked up, so Cube gets no
            // VideoSurface either.
            return;
        }

        GameObject cube = GameObject.Find("Cube");
        if (cube != null)
        {
            cube.AddComponent<VideoSurface>();

        }
        else
        {
            Debug.Log("BBBB: failed to find Cube");
        }
    }

    //note: unityPlayer java thread, call from ue onLoad use runOnUiThread
    private void onJoinChannelSuccess(string channelName, uint uid, int elapsed)
    {
        Debug.Log("JoinChannelSuccessHandler: uid = " + uid);
        GameObject textVersionGameObject = GameObject.Find("VersionText");
    }
    //unityPlayer java thread, call from ue OnUserJoined use runOnUiThread
    private void onUserJoined(uint uid, int elapsed)
    {
        Debug.Log("onUserJoined: uid = " + uid + " elapsed = " + elapsed);

        // Only the most recent remote uid is kept; each join overwrites it and going offline does
        // not clear it.
        mUserId = uid;
    }

    //unityPlayer java thread, call from ue onOffline use runOnUiThread
    private void onUserOffline(uint uid, USER_OFFLINE_REASON reason)
    {
        Debug.Log("onUserOffline: uid = " + uid + " reason = " + reason);

        // Looks up the object by the uid in decimal, e.g. uid 1234 finds the object named "1234".
        GameObject go = GameObject.Find(uid.ToString());
        if (!ReferenceEquals(go, null))
        {
            Object.Destroy(go);
        }
    }

    public int CreatDataStream()
    {
        // The returned stream id is what SendStreamMessage expects as _id.
        return mRtcEngine.CreateDataStream(true,true);
    }

    public int SendStreamMessage(int _id, string _data)
    {
        return mRtcEngine.SendStreamMessage(_id,_data);
    }

    //接收到消息
    private void OnStreamMessage(uint _userId, int streamId, string data, int length)
    {
    }

    //发送消息失败
    private void OnStreamMessageError(uint userId, int streamID, int code, int missed, int cached)
    {
        
    }
}
