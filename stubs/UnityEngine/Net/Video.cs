// Stand-in for UnityEngine.Video.VideoPlayer: holds its settings and play state; it decodes and shows nothing.
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }

    public enum VideoRenderMode
    {
        CameraFarPlane = 0,
        CameraNearPlane = 1,
        RenderTexture = 2,
        MaterialOverride = 3,
        APIOnly = 4
    }

    public sealed class VideoClip : Object
    {
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        [SerializeField] VideoSource m_Source;
        [SerializeField] string m_Url;
        [SerializeField] VideoClip m_Clip;
        [SerializeField] VideoRenderMode m_RenderMode = VideoRenderMode.RenderTexture;
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Looping;

        public VideoSource source { get { return m_Source; } set { m_Source = value; } }
        public string url { get { return m_Url; } set { m_Url = value; m_Source = VideoSource.Url; isPrepared = false; } }
        public VideoClip clip { get { return m_Clip; } set { m_Clip = value; m_Source = VideoSource.VideoClip; isPrepared = false; } }
        public VideoRenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isLooping { get { return m_Looping; } set { m_Looping = value; } }
        public Texture texture { get { return isPrepared ? m_TargetTexture : null; } }
        public bool isPlaying { get; private set; }
        public bool isPrepared { get; private set; }
        public long frame { get; set; } = -1;
        public ulong frameCount { get; private set; }
        public float frameRate { get; private set; }
        public uint width { get; private set; }
        public uint height { get; private set; }
        public double time { get; set; }
        public double length { get { return frameRate > 0 ? frameCount / frameRate : 0; } }

        /// <summary>
        /// Preparing finishes at once and never raises prepareCompleted, whereas Unity prepares
        /// asynchronously and then raises that event. frameCount, frameRate, width and height stay
        /// zero, so length is 0.
        /// </summary>
        public void Prepare()
        {
            isPrepared = true;
        }

        /// <summary>
        /// Nothing is decoded, so started and loopPointReached are never raised, and frame and time
        /// do not advance while playing.
        /// </summary>
        public void Play()
        {
            isPrepared = true;
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
            frame = -1;
            time = 0;
        }
    }
}
