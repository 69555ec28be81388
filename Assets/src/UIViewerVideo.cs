/*
 * Plays a video from a URL string. Show allocates a screen-sized temporary RenderTexture as both
 * the player's target and the RawImage's texture, then sets the URL and starts playback; Hide
 * stops the player and releases that texture. Update mirrors the playback position into the slider
 * and time text, and dragging the slider seeks by frame. Tapping the video or the play button
 * toggles pause and play.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class UIViewerVideo : UIBase
{
    public const string NAME = "UIViewerVideo";
    private Button _btnBack;
    private VideoPlayer _videoPlayer;
    private RawImage _rawImg;
    private Button _btnPlay;
    private Button _btnVideoPlayer;
    private Slider _sliderProgress;
    private Text _textTime;

    /// <summary>
    /// Every Show replaces this with a temporary texture, so any inspector value is overwritten
    /// before use.
    /// </summary>
    [SerializeField] private RenderTexture _rt;
    private Transform _transPanelVideo;
    private void Awake()
    {
        _transPanelVideo = transform.FindInChildren("PanelVideo");
        _btnBack = transform.FindInChildren("BtnBack").GetComponent<Button>();
        _btnBack.onClick.AddListener(ClkBtnBack);

        Transform trans = transform.FindInChildren("VideoPlayer");
        _videoPlayer = trans.GetComponent<VideoPlayer>();
        _rawImg = trans.GetComponent<RawImage>();
        _btnVideoPlayer = trans.GetComponent<Button>();
        _btnVideoPlayer.onClick.AddListener(ClkBtnVideoPlayer);

        _btnPlay = transform.FindInChildren("BtnPlay").GetComponent<Button>();
        _btnPlay.onClick.AddListener(ClkBtnVideoPlayer);

        _sliderProgress = transform.FindInChildren("SliderProgress").GetComponent<Slider>();
        _sliderProgress.onValueChanged.AddListener(ValueChangedSlider);

        _textTime = transform.FindInChildren("TextTime").GetComponent<Text>();

        _videoPlayer.errorReceived += _videoPlayer_errorReceived;
    }

    private void _videoPlayer_errorReceived(VideoPlayer source, string message)
    {
        Alert.Show("视频错误" + message);
        // The panel is hidden on error; Show turns it back on for the next video.
        _transPanelVideo.gameObject.SetActive(false);
    }

    private void ValueChangedSlider(float f)
    {
        // Seeks by fraction of the total frames: a value of 0.25 over 1200 frames jumps to frame
        // 300.
        _videoPlayer.frame = (long)(_videoPlayer.frameCount * _sliderProgress.value);
        SetTextTime();
    }

    private void SetTextTime()
    {
        _textTime.text = _videoPlayer.frame + "-" + _videoPlayer.frameCount;

        // Frames are turned into seconds by dividing by frameRate: frame 300 at 30 fps is 10 s.
        var pTime = (float)_videoPlayer.frame / _videoPlayer.frameRate;
        var sTime = (float)_videoPlayer.frameCount / _videoPlayer.frameRate;
        _textTime.text = DateTimeUtils.FormatTime(pTime) + "/" + DateTimeUtils.FormatTime(sTime);
    }

    private void Update()
    {
        if (_videoPlayer.isPlaying)
        {
            // SetValueWithoutNotify keeps this per-frame update from firing ValueChangedSlider and
            // seeking to the frame just read.
            _sliderProgress.SetValueWithoutNotify((float)_videoPlayer.frame / (float)_videoPlayer.frameCount);
            SetTextTime();
        }
        else
        {
            if (_videoPlayer.isPrepared)
            {
                _btnPlay.gameObject.SetActive(true);
            }
        }

    }
    private void ClkBtnVideoPlayer()
    {
        if (_videoPlayer.isPlaying)
        {
            _btnPlay.gameObject.SetActive(true);
            _videoPlayer.Pause();
        }
        else
        {
            if (_videoPlayer.isPrepared)
            {
                _videoPlayer.Play();
                _btnPlay.gameObject.SetActive(false);
            }
        }
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);

        _transPanelVideo.gameObject.SetActive(true);

        _rt = RenderTexture.GetTemporary(Screen.width, Screen.height);
        _videoPlayer.targetTexture = _rt;
        _rawImg.texture = _rt;
        _sliderProgress.SetValueWithoutNotify(0);
        _textTime.text = "";

        string s = obj as string;
        Debug.LogError(s);
        _btnPlay.gameObject.SetActive(false);
        // 设置视频源，设置成功后待加载中
        _videoPlayer.url = s;
        // Play on a URL prepares the video first. The play button stays hidden until a tap pauses
        // playback, or until Update sees a prepared player that is not playing.
        _videoPlayer.Play();
    }

    private void ClkBtnBack()
    {
        Hide();
    }

    public override void Hide()
    {
        base.Hide();
        _videoPlayer.Stop();
        RenderTexture.ReleaseTemporary(_rt);
    }
}
