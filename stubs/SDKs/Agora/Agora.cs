// Stand-in for the Agora RTC Unity SDK (agora_gaming_rtc, legacy 2.x API): one engine from GetEngine; join,
// leave and connection-state callbacks are raised on the player loop (a hidden runner's Update on a later
// frame), data streams get ids 1, 2, ... and sent stream messages are kept in SentStreamMessages.
// The channel (AgoraChannel.cs, over the replacement server) carries joins, leaves and data-stream messages
// between starts: the others in a channel raise OnUserJoined, OnUserOffline and OnStreamMessage here.
// No video or audio flows; a test may also play the peer by calling the callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace agora_gaming_rtc
{
    public enum LOG_FILTER { OFF = 0, DEBUG = 0x080f, INFO = 0x000f, WARNING = 0x000e, ERROR = 0x000c, CRITICAL = 0x0008 }

    public enum CONNECTION_STATE_TYPE
    {
        CONNECTION_STATE_DISCONNECTED = 1,
        CONNECTION_STATE_CONNECTING = 2,
        CONNECTION_STATE_CONNECTED = 3,
        CONNECTION_STATE_RECONNECTING = 4,
        CONNECTION_STATE_FAILED = 5
    }

    public enum CONNECTION_CHANGED_REASON_TYPE
    {
        CONNECTION_CHANGED_CONNECTING = 0,
        CONNECTION_CHANGED_JOIN_SUCCESS = 1,
        CONNECTION_CHANGED_INTERRUPTED = 2,
        CONNECTION_CHANGED_BANNED_BY_SERVER = 3,
        CONNECTION_CHANGED_JOIN_FAILED = 4,
        CONNECTION_CHANGED_LEAVE_CHANNEL = 5
    }

    public enum USER_OFFLINE_REASON { QUIT = 0, DROPPED = 1, BECOME_AUDIENCE = 2 }

    public enum REMOTE_VIDEO_STATE
    {
        REMOTE_VIDEO_STATE_STOPPED = 0,
        REMOTE_VIDEO_STATE_STARTING = 1,
        REMOTE_VIDEO_STATE_DECODING = 2,
        REMOTE_VIDEO_STATE_FROZEN = 3,
        REMOTE_VIDEO_STATE_FAILED = 4
    }

    public enum REMOTE_VIDEO_STATE_REASON
    {
        REMOTE_VIDEO_STATE_REASON_INTERNAL = 0,
        REMOTE_VIDEO_STATE_REASON_NETWORK_CONGESTION = 1,
        REMOTE_VIDEO_STATE_REASON_NETWORK_RECOVERY = 2,
        REMOTE_VIDEO_STATE_REASON_LOCAL_MUTED = 3,
        REMOTE_VIDEO_STATE_REASON_LOCAL_UNMUTED = 4,
        REMOTE_VIDEO_STATE_REASON_REMOTE_MUTED = 5,
        REMOTE_VIDEO_STATE_REASON_REMOTE_UNMUTED = 6,
        REMOTE_VIDEO_STATE_REASON_REMOTE_OFFLINE = 7
    }

    public enum AUDIO_PROFILE_TYPE { AUDIO_PROFILE_DEFAULT = 0 }

    public enum AUDIO_SCENARIO_TYPE { AUDIO_SCENARIO_DEFAULT = 0, AUDIO_SCENARIO_CHATROOM_ENTERTAINMENT = 1, AUDIO_SCENARIO_EDUCATION = 2 }

    public enum FRAME_RATE { FRAME_RATE_FPS_15 = 15, FRAME_RATE_FPS_24 = 24, FRAME_RATE_FPS_30 = 30 }

    public enum ORIENTATION_MODE { ORIENTATION_MODE_ADAPTIVE = 0, ORIENTATION_MODE_FIXED_LANDSCAPE = 1, ORIENTATION_MODE_FIXED_PORTRAIT = 2 }

    public enum DEGRADATION_PREFERENCE { MAINTAIN_QUALITY = 0, MAINTAIN_FRAMERATE = 1, MAINTAIN_BALANCED = 2 }

    public struct VideoDimensions
    {
        public int width;
        public int height;
    }

    public struct VideoEncoderConfiguration
    {
        public VideoDimensions dimensions;
        public FRAME_RATE frameRate;
        public int bitrate;
        public int minBitrate;
        public ORIENTATION_MODE orientationMode;
        public DEGRADATION_PREFERENCE degradationPreference;
    }

    public class ExternalVideoFrame
    {
        public enum VIDEO_BUFFER_TYPE { VIDEO_BUFFER_RAW_DATA = 1 }

        public enum VIDEO_PIXEL_FORMAT { VIDEO_PIXEL_UNKNOWN = 0, VIDEO_PIXEL_I420 = 1, VIDEO_PIXEL_BGRA = 2 }

        public VIDEO_BUFFER_TYPE type;
        public VIDEO_PIXEL_FORMAT format;
        public byte[] buffer;
        public int stride;
        public int height;
        public int cropLeft;
        public int cropTop;
        public int cropRight;
        public int cropBottom;
        public int rotation;
        public long timestamp;
    }

    public struct AudioFrame
    {
        public int samples;
        public int bytesPerSample;
        public int channels;
        public int samplesPerSec;
        public byte[] buffer;
        public long renderTimeMs;
    }

    public struct RtcStats
    {
        public uint duration;
        public uint userCount;
    }

    public class AudioRawDataManager
    {
        public int UnRegisterAudioRawDataObserver()
        {
            return 0;
        }
    }

    public delegate void JoinChannelSuccessHandler(string channelName, uint uid, int elapsed);
    public delegate void LeaveChannelHandler(RtcStats stats);
    public delegate void UserJoinedHandler(uint uid, int elapsed);
    public delegate void UserOfflineHandler(uint uid, USER_OFFLINE_REASON reason);
    public delegate void StreamMessageHandler(uint userId, int streamId, string data, int length);
    public delegate void StreamMessageErrorHandler(uint userId, int streamId, int code, int missed, int cached);
    public delegate void UserMutedHandler(uint uid, bool muted);
    public delegate void RemoteVideoStateChangedHandler(uint uid, REMOTE_VIDEO_STATE state, REMOTE_VIDEO_STATE_REASON reason, int elapsed);
    public delegate void ConnectionStateChangedHandler(CONNECTION_STATE_TYPE state, CONNECTION_CHANGED_REASON_TYPE reason);

    public sealed class IRtcEngine
    {
        static IRtcEngine instance;

        public JoinChannelSuccessHandler OnJoinChannelSuccess;
        public LeaveChannelHandler OnLeaveChannel;
        public UserJoinedHandler OnUserJoined;
        public UserOfflineHandler OnUserOffline;
        public StreamMessageHandler OnStreamMessage;
        public StreamMessageErrorHandler OnStreamMessageError;
        public UserMutedHandler OnUserMuteVideo;
        public RemoteVideoStateChangedHandler OnRemoteVideoStateChanged;
        public ConnectionStateChangedHandler OnConnectionStateChanged;

        // Not Agora API: what this side sent and where it joined, for a test playing the peer.
        public readonly List<(int streamId, string data)> SentStreamMessages = new List<(int streamId, string data)>();

        public string ChannelName { get { return channelName; } }

        public uint LocalUid { get { return localUid; } }

        readonly AudioRawDataManager audioRawDataManager = new AudioRawDataManager();
        AgoraCallbackRunner runner;
        AgoraChannel channel;
        CONNECTION_STATE_TYPE connectionState = CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED;
        string channelName;
        uint localUid;
        float joinedAt;
        int nextStreamId = 1;

        IRtcEngine()
        {
        }

        /// <summary>
        /// The appId argument is ignored here, and no app ID is checked. The real GetEngine creates
        /// the engine with that app ID.
        /// </summary>
        public static IRtcEngine GetEngine(string appId)
        {
            if (instance == null)
            {
                instance = new IRtcEngine();
            }
            return instance;
        }

        public static IRtcEngine QueryEngine()
        {
            return instance;
        }

        public static void Destroy()
        {
            if (instance != null)
            {
                instance.CloseChannel();
            }
            if (instance != null && instance.runner != null)
            {
                Object.Destroy(instance.runner.gameObject);
            }
            instance = null;
        }

        public static string GetSdkVersion()
        {
            // This stub always returns this fixed string. The real SDK reports the version of the
            // native library it has loaded.
            return "2.9.1";
        }

        internal static void RunnerGone(AgoraCallbackRunner runner)
        {
            if (instance != null && instance.runner == runner)
            {
                instance.CloseChannel();
                instance = null;
            }
        }

        // Raises the callback on the loop, from the runner on a later frame.
        void Post(Action callback)
        {
            if (runner == null)
            {
                var go = new GameObject("[Agora Callbacks]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<AgoraCallbackRunner>();
            }
            runner.Post(() =>
            {
                if (instance == this)
                {
                    callback();
                }
            });
        }

        void CloseChannel()
        {
            if (channel != null)
            {
                channel.Leave();
                channel = null;
            }
        }

        // Raises what the channel carried from the others, in order, after what was posted before it.
        internal void Receive()
        {
            AgoraChannel.Event e;
            while (channel != null && channel.Incoming.TryDequeue(out e))
            {
                AgoraChannel.Event arrived = e;
                AgoraChannel from = channel;
                Post(() =>
                {
                    if (channel != from)
                    {
                        return;
                    }
                    if (arrived.type == "joined")
                    {
                        OnUserJoined?.Invoke(arrived.uid, (int)((Time.realtimeSinceStartup - joinedAt) * 1000));
                    }
                    else if (arrived.type == "offline")
                    {
                        OnUserOffline?.Invoke(arrived.uid, (USER_OFFLINE_REASON)arrived.reason);
                    }
                    else if (arrived.type == "message")
                    {
                        OnStreamMessage?.Invoke(arrived.uid, arrived.streamId, arrived.data, System.Text.Encoding.UTF8.GetByteCount(arrived.data));
                    }
                });
            }
        }

        void SetState(CONNECTION_STATE_TYPE state, CONNECTION_CHANGED_REASON_TYPE reason)
        {
            Post(() =>
            {
                connectionState = state;
                OnConnectionStateChanged?.Invoke(state, reason);
            });
        }

        public int JoinChannel(string channelName, string info, uint uid)
        {
            if (string.IsNullOrEmpty(channelName))
            {
                return -2;
            }
            if (this.channelName != null)
            {
                return -17;
            }
            this.channelName = channelName;
            localUid = uid != 0 ? uid : (uint)new System.Random().Next(1, int.MaxValue);
            string address = AgoraChannel.Address();
            if (address != null)
            {
                channel = new AgoraChannel(address, channelName, localUid);
            }
            connectionState = CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTING;
            SetState(CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTING, CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_CONNECTING);
            SetState(CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED, CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_JOIN_SUCCESS);
            string joined = channelName;
            uint joinedUid = localUid;
            Post(() =>
            {
                joinedAt = Time.realtimeSinceStartup;
                // The elapsed argument is always 0 here. The real SDK passes the milliseconds from
                // the JoinChannel call until the join succeeded.
                OnJoinChannelSuccess?.Invoke(joined, joinedUid, 0);
            });
            return 0;
        }

        public int LeaveChannel()
        {
            if (channelName == null)
            {
                return 0;
            }
            channelName = null;
            CloseChannel();
            // userCount is always 1 here, and no other real statistics are gathered. The real SDK
            // fills RtcStats from the session it measured.
            Post(() => OnLeaveChannel?.Invoke(new RtcStats { duration = (uint)Math.Max(0f, Time.realtimeSinceStartup - joinedAt), userCount = 1 }));
            SetState(CONNECTION_STATE_TYPE.CONNECTION_STATE_DISCONNECTED, CONNECTION_CHANGED_REASON_TYPE.CONNECTION_CHANGED_LEAVE_CHANNEL);
            return 0;
        }

        public CONNECTION_STATE_TYPE GetConnectionState()
        {
            return connectionState;
        }

        public int CreateDataStream(bool reliable, bool ordered)
        {
            // The reliable and ordered flags are ignored, and the call never fails: each call
            // simply returns the next id. The real SDK returns a negative error code when it
            // cannot create the stream.
            return nextStreamId++;
        }

        public int SendStreamMessage(int streamId, string data)
        {
            // Any string is accepted and 0 is returned whatever its size. The real SDK enforces
            // limits on data-stream messages and returns a negative error code when a message
            // breaks them.
            SentStreamMessages.Add((streamId, data));
            if (channel != null)
            {
                channel.SendStreamMessage(streamId, data);
            }
            return 0;
        }

        public AudioRawDataManager GetAudioRawDataManager()
        {
            return audioRawDataManager;
        }

        // Settings without effect here: no media is captured, sent or received.
        public int SetLogFilter(LOG_FILTER filter) { return 0; }
        public int SetLogFile(string filePath) { return 0; }
        public int SetParameters(string parameters) { return 0; }
        public int SetAudioProfile(AUDIO_PROFILE_TYPE audioProfile, AUDIO_SCENARIO_TYPE scenario) { return 0; }
        public int SetVideoEncoderConfiguration(VideoEncoderConfiguration configuration) { return 0; }
        public int SetVideoQualityParameters(bool preferFrameRateOverImageQuality) { return 0; }
        public int SetExternalVideoSource(bool enable, bool useTexture = false) { return 0; }
        public int PushVideoFrame(ExternalVideoFrame frame) { return 0; }
        public int EnableDualStreamMode(bool enabled) { return 0; }
        public int EnableVideo() { return 0; }
        public int DisableVideo() { return 0; }
        public int EnableAudio() { return 0; }
        public int DisableAudio() { return 0; }
        public int EnableVideoObserver() { return 0; }
        public int DisableVideoObserver() { return 0; }
        public int EnableLocalVideo(bool enabled) { return 0; }
        public bool LocalAudioEnabled { get; private set; } = true;
        public int EnableLocalAudio(bool enabled) { LocalAudioEnabled = enabled; return 0; }
        public int MuteLocalVideoStream(bool mute) { return 0; }
        public int MuteLocalAudioStream(bool mute) { return 0; }
        public int MuteRemoteVideoStream(uint uid, bool mute) { return 0; }
        public int MuteRemoteAudioStream(uint uid, bool mute) { return 0; }
        public int MuteAllRemoteVideoStreams(bool mute) { return 0; }
        public int MuteAllRemoteAudioStreams(bool mute) { return 0; }
        public int SetDefaultMuteAllRemoteVideoStreams(bool mute) { return 0; }
        public int SetDefaultMuteAllRemoteAudioStreams(bool mute) { return 0; }
        public int SwitchCamera() { return 0; }
    }

    // Hidden runner of the engine's callbacks: each runs in the Update of a frame after the one it was
    // posted in, so a callback never runs inside the call that caused it.
    public class AgoraCallbackRunner : MonoBehaviour
    {
        readonly List<KeyValuePair<int, Action>> posted = new List<KeyValuePair<int, Action>>();

        internal void Post(Action callback)
        {
            posted.Add(new KeyValuePair<int, Action>(Time.frameCount, callback));
        }

        void Update()
        {
            IRtcEngine.QueryEngine()?.Receive();
            while (posted.Count > 0 && posted[0].Key < Time.frameCount)
            {
                Action callback = posted[0].Value;
                posted.RemoveAt(0);
                callback();
            }
        }

        void OnDestroy()
        {
            IRtcEngine.RunnerGone(this);
        }
    }

    // Shows a user's video on its renderer; here it only holds the uid.
    public class VideoSurface : MonoBehaviour
    {
        uint uid;
        Action<bool> adjustCallback;
        int adjustFrame;

        public void SetForUser(uint uid)
        {
            this.uid = uid;
        }

        public uint GetUid()
        {
            return uid;
        }

        // Not stock Agora (the project's edit): reports on the first frame whether the view must rotate.
        // No frames arrive here, so it calls back with false on the next frame.
        public void AdjustVideoView(Action<bool> callback)
        {
            adjustCallback = callback;
            adjustFrame = Time.frameCount;
        }

        void Update()
        {
            if (adjustCallback == null || adjustFrame >= Time.frameCount)
            {
                return;
            }
            var callback = adjustCallback;
            adjustCallback = null;
            callback(false);
        }
    }
}

namespace agora_utilities
{
    // Stand-in for the Agora demo utility that moves a UI element with the pointer while it is dragged.
    public class UIElementDragger : UnityEngine.EventSystems.EventTrigger
    {
        public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            transform.position = eventData.position;
        }
    }
}
