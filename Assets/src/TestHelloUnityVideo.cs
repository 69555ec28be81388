/*
 * Runs the call channel. join assigns the engine's callbacks and enables video and audio before
 * joining. The callbacks then keep the local uid, count remote users, and pass data-stream
 * messages to the RemoteControlManager that SetmRCMsrc gave. The main remote user's video is bound
 * to a VideoSurface on "MainView", where it can be muted or scaled to nothing. On the streaming
 * side the engine takes video from an external source, so nothing is sent except the frames that
 * shareScreen pushes, one per call.
 */
using UnityEngine;
using agora_gaming_rtc;

namespace io.agora.rtc.demo
{
    /// <summary>
    /// 通话频道 (TestHome.app): PubChannel's engine with video and audio on. Its data stream goes
    /// to the room's RemoteControlManager, the main remote user is shown on mUserSurface, and the
    /// streaming side (mUserType 0) pushes the shared camera's frames.
    /// </summary>
    public class TestHelloUnityVideo : PubChannel
    {
        public VideoSurface mUserSurface;   //主画面远端用户
        public int mCallCount;              //频道中的远端用户数
        public bool mCanShareScreen;        //加入后推送画面

        RemoteControlManager mRCMsrc;
        uint mUid;
        long mFrameStamp;

        public new void join(string channel)
        {
            MyLog.Log("calling join (channel = " + channel + ")");
            if (mRtcEngine == null)
                return;

            // The handlers are assigned before JoinChannel, so they are in place when the join's
            // events arrive.
            mRtcEngine.OnJoinChannelSuccess = onJoinChannelSuccess;
            mRtcEngine.OnUserJoined = onUserJoined;
            mRtcEngine.OnUserOffline = onUserOffline;
            mRtcEngine.OnStreamMessage = OnStreamMessage;

            mRtcEngine.EnableVideo();
            mRtcEngine.EnableVideoObserver();
            mRtcEngine.EnableAudio();
            //推流端的画面由shareScreen推送
            if (mUserType == 0)
                mRtcEngine.SetExternalVideoSource(true, false);
            // A uid of 0 lets the engine choose one. The chosen uid comes back in
            // onJoinChannelSuccess and is kept in mUid.
            mRtcEngine.JoinChannel(channel, null, 0);
        }

        public void SetmRCMsrc(RemoteControlManager _src)
        {
            mRCMsrc = _src;
            // mUid stays 0 until the join succeeds. onJoinChannelSuccess also writes
            // Global.Ins.mUserId, so whichever of the two runs later sets the value.
            Global.Ins.mUserId = mUid;
        }

        /// <summary>
        /// Shows uid in the main view, creating the view's info on first use.
        /// </summary>
        public void AddRemoteView(uint uid)
        {
            // GameObject.Find only returns active objects, so if "MainView" is inactive, a new
            // object is created.
            GameObject view = GameObject.Find("MainView");
            if (view == null)
                view = new GameObject("MainView");
            mUserSurface = view.GetComponent<VideoSurface>();
            if (mUserSurface == null)
                mUserSurface = view.AddComponent<VideoSurface>();
            mUserSurface.SetForUser(uid);
            mRtcEngine.MuteRemoteVideoStream(uid, false);
            Global.Ins.UserViewMan.InitMainUserInfo(uid, mUserSurface, view);
        }

        public void ResetUserVideo()
        {
            if (mUserSurface == null)
                return;
            // Binds the surface again to the uid it already shows and unmutes that stream.
            uint uid = mUserSurface.GetUid();
            mUserSurface.SetForUser(uid);
            mRtcEngine.MuteRemoteVideoStream(uid, false);
        }

        /// <summary>
        /// Full size, or hidden (zero scale) behind a frozen frame.
        /// </summary>
        public void SetUserVideoSize(bool _full)
        {
            if (mUserSurface != null)
                mUserSurface.transform.localScale = _full ? Vector3.one : Vector3.zero;
        }

        //true暂停本地视频
        public void SwtichLocalVideo(bool _pause)
        {
            mRtcEngine.MuteLocalVideoStream(_pause);
        }

        //true暂停接收主画面用户视频
        public void SwtichUserVideo(bool _pause)
        {
            if (mUserSurface != null)
                mRtcEngine.MuteRemoteVideoStream(mUserSurface.GetUid(), _pause);
        }

        /// <summary>
        /// Pushes the shared camera's current frame as an external video frame.
        /// </summary>
        public void shareScreen()
        {
            IRtcEngine rtc = IRtcEngine.QueryEngine();
            Texture2D tex = CamView.Texture;
            if (rtc == null || tex == null)
                return;
            ExternalVideoFrame frame = new ExternalVideoFrame();
            frame.type = ExternalVideoFrame.VIDEO_BUFFER_TYPE.VIDEO_BUFFER_RAW_DATA;
            frame.format = ExternalVideoFrame.VIDEO_PIXEL_FORMAT.VIDEO_PIXEL_BGRA;
            // The frame is declared as BGRA with a stride of tex.width, so the raw bytes are read
            // as 4 bytes per pixel in that order. The timestamp is a running frame counter, not a
            // clock.
            frame.buffer = tex.GetRawTextureData();
            frame.stride = tex.width;
            frame.height = tex.height;
            frame.timestamp = mFrameStamp++;
            rtc.PushVideoFrame(frame);
        }

        private void onJoinChannelSuccess(string channelName, uint uid, int elapsed)
        {
            Debug.Log("JoinChannelSuccessHandler: uid = " + uid);
            mUid = uid;
            if (Global.Ins != null)
                Global.Ins.mUserId = uid;
            // Only the streaming side (user type 0) is marked to push frames after joining.
            mCanShareScreen = mUserType == 0;
        }

        //远端用户加入，告知其本端用户类型
        private void onUserJoined(uint uid, int elapsed)
        {
            Debug.Log("onUserJoined: uid = " + uid + " elapsed = " + elapsed);
            // Each remote join raises the count and sends this side's user type again, so a
            // newcomer learns it.
            mCallCount++;
            if (mRCMsrc != null)
                mRCMsrc.SendUserType();
        }

        private void onUserOffline(uint uid, USER_OFFLINE_REASON reason)
        {
            Debug.Log("onUserOffline: uid = " + uid + " reason = " + reason);
            mCallCount--;
            // No user info is deleted until the main user's info exists.
            if (Global.Ins != null && Global.Ins.UserViewMan.mMainUserInfo != null)
                Global.Ins.UserViewMan.DeleteUserInfo(uid);
        }

        private void OnStreamMessage(uint _userId, int streamId, string data, int length)
        {
            // Messages that arrive before SetmRCMsrc has been called are dropped.
            if (mRCMsrc != null)
                mRCMsrc.OnStreamMessage(_userId, streamId, data, length);
        }
    }
}
