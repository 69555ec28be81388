/*
 * Shows one chat row for a file answer: it downloads the resource named by the answer value as a
 * texture and displays it. SetData fills the labels and starts the download through
 * ResLoadManager. Update polls the progress while the state is Downloading, and HandlerDownload
 * records the result and switches the images. A click retries after a failure or opens the
 * UIViewerImage view after success. OnDisable stops the load, and OnEnable restarts a download
 * that was cut off.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class AIChatItemEx : MonoBehaviour
{
    Text _textTime;
    Text _textName;
    Text _textImgName;
    Text _textLoadState;
    Button _btnItem;
    Slider _sliderProgress;
    Image _imgOk;
    Image _imgNone;

    /// <summary>
    /// Download state. Update polling, click handling and the restart in OnEnable all depend on it.
    /// </summary>
    ResStatus _resStatus;

    /// <summary>
    /// Set by SetData. Its answer.value is the resource key for every ResLoadManager call and also
    /// supplies the shown file name. It is null when the component is first added, so OnEnable
    /// starts nothing then.
    /// </summary>
    ChatData _data;

    void Awake()
    {
        // Children are found by name, so the prefab must contain objects with all of these names.
        _textName = TransformEx.FindInChildren(transform, "TextName").GetComponent<Text>();
        _textTime = TransformEx.FindInChildren(transform, "TextTime").GetComponent<Text>();
        _textImgName = TransformEx.FindInChildren(transform, "TextImgName").GetComponent<Text>();
        _textLoadState = TransformEx.FindInChildren(transform, "TextLoadState").GetComponent<Text>();
        _btnItem = TransformEx.FindInChildren(transform, "BtnItem").GetComponent<Button>();
        _sliderProgress = TransformEx.FindInChildren(transform, "SliderProgress").GetComponent<Slider>();
        _btnItem.onClick.AddListener(ClkBtnItem);
        _imgNone = TransformEx.FindInChildren(transform, "ImgNone").GetComponent<Image>();
        _imgOk = TransformEx.FindInChildren(transform, "ImgOk").GetComponent<Image>();
    }

    /// <summary>
    /// 开始下载
    /// </summary>
    private void StartDownload()
    {
        // Shows the placeholder and a progress bar at zero. A retry takes the same path, which
        // clears the results of an earlier attempt.
        _imgNone.gameObject.SetActive(true);
        _imgOk.gameObject.SetActive(false);
        _sliderProgress.gameObject.SetActive(true);
        _sliderProgress.value = 0;
        _textLoadState.text = "正在下载...";
        _resStatus = ResStatus.Downloading;
        // HandlerDownload is the callback. The same key is passed to GetProgress and StopLoadRes,
        // so all three calls must use an identical value.
        ResLoadManager.LoadRes(_data.answer.value, HandlerDownload, ResType.Texture);

    }

    private void ClkBtnItem()
    {
        // Clicks do nothing while a download is running.
        if (_resStatus == ResStatus.DownError)
        {
            StartDownload();
            return;
        }
        if (_resStatus == ResStatus.DownOk)
        {
            var da = new UIViewerImageInfo();
            da.sprite = _imgOk.sprite;
            UIManager.Show("UIViewerImage", da);
        }
    }

    public void SetData(string name, ChatData data)
    {
        _data = data;
        _textName.text = name;
        _textTime.text = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}";
        // Only the last path segment is shown, for example "res/img/a.png" gives "a.png".
        _textImgName.text = Path.GetFileName(data.answer.value);
        StartDownload();

    }

    private void HandlerDownload(bool succ, object obj)
    {
        if (succ)
        {
            _resStatus = ResStatus.DownOk;
            _imgNone.gameObject.SetActive(false);
            _imgOk.gameObject.SetActive(true);
            // The result is cast with as, so a result that is not a Sprite leaves the image
            // without a sprite.
            _imgOk.sprite = obj as Sprite;
            ImgUtils.AutoSizeByParent(_imgOk);
            _textLoadState.text = "下载完成，点击查看";
        }
        else
        {
            _resStatus = ResStatus.DownError;
            _textLoadState.text = "下载失败，点击重新下载";
        }
        // The progress bar is hidden after both success and failure.
        _sliderProgress.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (_resStatus == ResStatus.Downloading)
        {
            // Progress is read every frame, but only while Downloading.
            _sliderProgress.value = ResLoadManager.GetProgress(_data.answer.value);
        }
    }


    private void OnEnable()
    {
        // A download cancelled by OnDisable is started again.
        if (_data != null && _resStatus == ResStatus.Downloading)
            StartDownload();
    }

    private void OnDisable()
    {
        // Unregisters the callback so a hidden row gets no result. _resStatus stays Downloading,
        // which lets OnEnable start the download again.
        ResLoadManager.StopLoadRes(_data.answer.value, HandlerDownload);
    }
}
