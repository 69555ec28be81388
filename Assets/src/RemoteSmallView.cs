/*
 * Drives a small video panel that shows either the local camera (id 0) or one remote user's stream
 * through a VideoSurface on the RawImage child. Awake finds the child widgets, loads the current
 * user's head icon and subscribes to four EventCenter events, which OnDestroy removes again. The
 * role comes from DataManager.isExpert: experts act as Recipient and the toggle switches their
 * local stream while id 0 is shown, and others act as Sender and the toggle switches the shown
 * remote stream. OnDisable destroys the RawImage and VideoSurface, and SetRemoteID re-creates them
 * when needed, so showing a stream goes through SetRemoteID.
 */
using agora_gaming_rtc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RemoteSmallView : MonoBehaviour
{
    RectTransform mView;
    RawImage mViewRaw;
    VideoSurface mVideoSur;
    Toggle mVideoTog;
    Image mHeadIco;
    HorizontalLayoutGroup mGroup;

    Vector2 mStartPos;
    public Vector2 mHSize;
    public Vector2 mVSize;

    public uint mRemoteId;
    /// <summary>
    /// Read from DataManager on every access, so the role follows the flag's current value rather
    /// than its value at Awake.
    /// </summary>
    public VideoMode mVideoMode
    {
        get { return DataManager.isExpert ? VideoMode.Recipient : VideoMode.Sender; }
    }

    void Awake()
    {
        InitData();
        EventCenter.AddEventListener("Agora_OnRemoteVideoChange", OnRemoteVideoStateChanged);
        EventCenter.AddEventListener("Agora_NeedShowOwnView", NeedShowOwnView);
        EventCenter.AddEventListener("Agora_OnUserMuteVideo", OnUserMuteVideo);
        EventCenter.AddEventListener("Screen_Reversal", ScreenReversal);
    }

    private void OnDestroy()
    {
        EventCenter.RemoveEventListener("Agora_OnRemoteVideoChange", OnRemoteVideoStateChanged);
        EventCenter.RemoveEventListener("Agora_NeedShowOwnView", NeedShowOwnView);
        EventCenter.RemoveEventListener("Agora_OnUserMuteVideo", OnUserMuteVideo);
        EventCenter.RemoveEventListener("Screen_Reversal", ScreenReversal);
    }

    void OnDisable()
    {
        if (mVideoSur != null)
        {
            Destroy(mVideoSur);
        }

        if (mViewRaw != null)
        {
            Destroy(mViewRaw);
        }
    }

    void InitData()
    {
        // The field initializer has already run before Awake, so the dictionary exists here and is
        // only emptied.
        mVideoJurDic.Clear();
        mView = transform.Find("RawImage").GetComponent<RectTransform>();
        mViewRaw = mView.GetComponent<RawImage>();
        mVideoTog = mView.GetComponentInChildren<Toggle>();
        mHeadIco = mView.transform.Find("HeadIco").GetComponent<Image>();
        mGroup = GetComponent<HorizontalLayoutGroup>();
        mVideoTog.onValueChanged.AddListener(OnVideoStateChange);

        mStartPos = transform.position;

        LoadHeadIco();
    }

    void LoadHeadIco()
    {
        ResLoadManager.LoadRes(DataManager.userInfo.F_UserHeaderUrl, (bool res, object data) =>
        {
            if (res)
            {
                mHeadIco.sprite = data as Sprite;
            }
        },ResType.Texture);
    }

    /// <summary>
    /// The toggle shows either the video image or the head icon; the stream is switched only while
    /// the local view is shown in Recipient mode or a remote id is shown in Sender mode, and
    /// switching on also rebinds the surface.
    /// </summary>
    void OnVideoStateChange(bool ison)
    {
        if (mViewRaw != null) mViewRaw.enabled = ison;
        mHeadIco.gameObject.SetActive(!ison);

        switch (mVideoMode)
        {
            case VideoMode.Recipient:
                if (mRemoteId == 0)
                {
                    AgoraManager.GetInstance().SetLocalVideoStreams(ison);
                    if (ison)
                    {
                        SetRemoteID(mRemoteId, true);
                    }
                }
                break;
            case VideoMode.Sender:
                if (mRemoteId > 0)
                {
                    AgoraManager.GetInstance().SetRemoteVideoStreams(ison,mRemoteId);
                    if (ison)
                    {
                        SetRemoteID(mRemoteId, true);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 显示的视图
    /// </summary>
    /// <param name="id">0表示显示本地，否则显示远端</param>
    public void SetRemoteID(uint id,bool active = false)
    {
        // The active flag is applied only when the RawImage has to be found or added again; an
        // existing RawImage keeps its enabled state.
        mRemoteId = id;

        if (mViewRaw == null)
        {
            mViewRaw = mView.gameObject.GetComponent<RawImage>();
            if (mViewRaw == null)
            {
                mViewRaw = mView.gameObject.AddComponent<RawImage>();
            }
            mViewRaw.enabled = active;
        }

        // After OnDisable destroyed the components, Unity's null comparison is true, so they are
        // looked up or added again here.
        if (mVideoSur == null)
        {
            mVideoSur = mViewRaw.gameObject.GetComponent<VideoSurface>();
            if (mVideoSur == null)
            {
                mVideoSur = mViewRaw.gameObject.AddComponent<VideoSurface>();
            }
        }

        // Per the summary above, id 0 binds the local view and any other id binds that remote
        // user.
        mVideoSur.SetForUser(mRemoteId);
    }

    /// <summary>
    /// true selects mHSize for landscape, and false selects mVSize for portrait.
    /// </summary>
    private void SetViewState(bool rota)
    {
        //横竖屏调整大小
        if (rota)//横屏
        {
            mView.sizeDelta = mHSize;
        }
        else//竖屏
        {
            mView.sizeDelta = mVSize;//View
        }
    }

    /// <summary>
    /// Agora_OnRemoteVideoStateChanged:远端视频流状态发生改变
    /// </summary>
    /// <param name="obj"></param>
    void OnRemoteVideoStateChanged(object obj)
    {
        RemoteVideoState mInfo = obj as RemoteVideoState;

        //视频解码则显示视频
        if (mRemoteId != mInfo.Uid)
            return;

        // Senders ignore decoding changes; only a Recipient rebinds when the stream of the user it
        // shows starts decoding.
        if (mVideoMode == VideoMode.Sender)
            return;

        if (mInfo.VideoState == REMOTE_VIDEO_STATE.REMOTE_VIDEO_STATE_DECODING)
        {
            SetRemoteID(mInfo.Uid);
        }
    }

    void NeedShowOwnView(object obj)
    {
        // SetRemoteID runs first because mVideoSur may be null until it has been created; the
        // callback then resizes the view to the reported orientation.
        SetRemoteID(0);
        mVideoSur.AdjustVideoView((bool rota) =>
        {
            SetViewState(rota);
        });
    }

    /// <summary>
    /// Keeps the last mute flag per uid; in this class it is only written and logged.
    /// </summary>
    Dictionary<uint, bool> mVideoJurDic = new Dictionary<uint, bool>();
    //更新当前用户视频权限
    void OnUserMuteVideo(object obj)
    {
        UserMuteVideo info = obj as UserMuteVideo;
        if (!mVideoJurDic.ContainsKey(info.Uid))
        {
            mVideoJurDic.Add(info.Uid, info.MuteVideo);
        }
        else
        {
            mVideoJurDic[info.Uid] = info.MuteVideo;
        }
        Debug.Log("视频权限：用户(" + info.Uid + ")" + (info.MuteVideo ? "关闭" : "开启") + "视频");
    }

    void ScreenReversal(object obj)
    {
        string reversal = obj as string;
        // Only the "Finish" notice moves the panel, to x 250 and 200 units below the top edge of
        // the screen.
        if (reversal == "Finish")
        {
            transform.position = new Vector2(250f, Screen.height - 200);
        }
    }
}
