/*
 * Scene singleton that plays a video from a URL into a RawImage, with a click-to-pause surface, a
 * seek slider, a time label and a loading indicator. Start finds these children by name, so the
 * other methods must not run before it. On each frame while playing, Update seeks if the slider
 * was moved, then copies the frame texture and the slider position. It shows Loading once the
 * frame has stopped advancing. When playback starts from the beginning, a coroutine waits for the
 * first frames and then sizes the video to fit the panel, keeping its aspect ratio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening;

public class URLVideoPlayer : MonoBehaviour
{
    static URLVideoPlayer urlvideo;
    public static URLVideoPlayer Ins { get { return urlvideo; } }

    RawImage rawImage;
    VideoPlayer videoPlayer;
    Image playIcon;

    /// <summary>
    /// True while the video is meant to be playing. playBtnOnClick flips it.
    /// </summary>
    bool playering;

    private void Awake()
    {
        if (urlvideo == null)
        {
            urlvideo = this;
        }
    }

    public void SetViewActive(bool _active, string _url = "")
    {
        transform.DOScale(_active ? Vector3.one : Vector3.zero, 0.3f);
        if (_active)
        {
            videoPlayer.url = _url;
            videoPlayer.Play();
            StartCoroutine(OnFristFrameReady());
            playering = true;
            playIcon.gameObject.SetActive(false);
        }
        else
        {
            videoPlayer.Pause();
            playering = false;
        }
    }

    public void CloseViewActive()
    {
        transform.DOScale(Vector3.zero, 0.3f);
        videoPlayer.Pause();
        playering = false;
    }

    private void Start()
    {
        rawImage = transform.Find("Video").GetComponent<RawImage>();
        videoPlayer = transform.Find("Video").GetComponent<VideoPlayer>();
        playIcon = transform.Find("PlayIcon").GetComponentInChildren<Image>();
        slider = transform.Find("ProgressSlider").GetComponentInChildren<Slider>();
        mProgress = transform.Find("ProgressText").GetComponent<Text>();

        transform.Find("Video").GetComponent<Button>().onClick.AddListener(playBtnOnClick);

        mLoadIng = transform.Find("Loading").gameObject;
    }

    void playBtnOnClick()
    {
        if (playering)
        {
            videoPlayer.Pause();
            mLoadIng.SetActive(false);
        }
        else
        {
            videoPlayer.Play();

            StartCoroutine(OnFristFrameReady());
        }
        // The icon is set from the value before the flip, so it shows after a pause and hides
        // after a resume.
        playIcon.gameObject.SetActive(playering);
        playering = !playering;
    }

    public void PlayVideo()
    {
        videoPlayer.Play();
    }

    public void PauseVideo()
    {
        videoPlayer.Pause();
    }

    string MakeUpNum(int s)
    {
        if (s >= 10)
        {
            return s.ToString();
        }
        else
        {
            return "0" + s;
        }
    }
    /// <summary>
    /// Formats seconds as time text. For example, 75.4 gives "01:15" and 42 gives "0:42".
    /// </summary>
    string getTimeText(float s)
    {
        string str = "";
        if (s > 60)
        {
            str = MakeUpNum(((int)Mathf.Floor(s / 60))) + ":" + MakeUpNum(((int)s % 60));
        }
        else
        {
            str = "0:" + MakeUpNum(((int)s));
        }

        return str;
    }

    float lastsliderValue;
    long lastFrame;

    GameObject mLoadIng;

    Slider slider;
    Text mProgress;
    private void Update()
    {
        if (videoPlayer.isPlaying)
        {
            // If the slider differs from the value stored last update, the user dragged it, so the
            // player seeks to that fraction of frameCount before the slider is rewritten below.
            if (slider.value != lastsliderValue)
            {
                videoPlayer.frame = (long)((float)videoPlayer.frameCount * slider.value);
            }

            rawImage.texture = videoPlayer.texture;
            slider.value = (float)videoPlayer.frame / (float)videoPlayer.frameCount;
            mLoadIng.SetActive(false);
            // loadDaly counts consecutive updates without frame progress. Loading is cleared every
            // update and shown again from the sixth stalled update onward.
            if (lastFrame == videoPlayer.frame)
            {
                loadDaly++;
                if (loadDaly > 5)
                {
                    mLoadIng.SetActive(true);
                }
            }
            else
            {
                loadDaly = 0;
            }
            lastsliderValue = slider.value;
            lastFrame = videoPlayer.frame;

            // For example, frame 900 at 30 fps shows as "0:30".
            string str = getTimeText((float)videoPlayer.frame / videoPlayer.frameRate) + "/" + getTimeText((float)videoPlayer.frameCount / videoPlayer.frameRate);
            mProgress.text = str;
        }
    }

    public void SetVideoFrame(int frame)
    {
        videoPlayer.frame = frame;
    }

    int loadDaly;

    IEnumerator OnFristFrameReady()
    {
        // Skips the resize when the player is already at frame 1 or later.
        if (videoPlayer.frame >= 1)
            yield break;
        RectTransform rect = GetComponent<RectTransform>();
        yield return new WaitUntil(() => videoPlayer.frame > 1);
        RectTransform video = videoPlayer.GetComponent<RectTransform>();
        Vector2 rectSize = new Vector2(Mathf.Abs(rect.sizeDelta.x), Mathf.Abs(rect.sizeDelta.y));
        float ratex = (rectSize.x) / (videoPlayer.width);
        float ratey = (rectSize.y) / (videoPlayer.height);
        // The smaller scale wins, so the video fits inside the panel. For example, a 1920x1080
        // video in an 800x600 panel gives ratex 0.417, below ratey 0.556, so the video becomes 800
        // wide and 450 high.
        if (ratex < ratey)//根据当前屏幕所保留长宽比计算
        {
            float ratio = (videoPlayer.height) / (float)(videoPlayer.width);
            video.sizeDelta = new Vector2(rectSize.x, rectSize.x * ratio);
        }
        else
        {
            float ratio = (float)(videoPlayer.width) / (float)(videoPlayer.height);
            video.sizeDelta = new Vector2(rectSize.y * ratio, rectSize.y);
        }
    }
}
