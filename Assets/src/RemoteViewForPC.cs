/*
 * Shows a remote user's video in this UI rect and sizes it as a 16:9 landscape or 9:16 portrait
 * box inside the parent mask. Agora_AddRemoteView binds a VideoSurface to the remote uid carried
 * by the RoomUserManager that comes with the event. Once AdjustVideoView reports the orientation,
 * AdjustRemoteView sets ViewCurType, waits a frame and shows the video again through the manager's
 * remote video object. Screen_ToFull applies the current type again and shows the video again,
 * using the mRoomMan stored by that earlier call.
 */
using agora_gaming_rtc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


//这个是控制远程视窗的组件
public class RemoteViewForPC : MonoBehaviour
{
    private Vector2 mMaskRect;
    /// <summary>
    /// These are static, so every instance shares one view rect and one orientation, and the last
    /// instance to set them wins.
    /// </summary>
    public static RectTransform mViewRect;
    public static ViewType mViewType;
    private VideoSurface mVideoSurface;
    private uint mCurrRemoteUid;
    private RoomUserManager mRoomMan;

    /// <summary>
    /// Setting the type only starts a coroutine, so the new size is applied later, not when the
    /// setter returns.
    /// </summary>
    public ViewType ViewCurType
    {
        get
        {
            return mViewType;
        }
        set
        {
            mViewType = value;
            StartCoroutine(SetViewCurType());
        }
    }

    // Use this for initialization
    void Start()
    {
        InitData();
    }

    private void InitData()
    {
        mMaskRect = transform.parent.GetComponent<RectTransform>().rect.size;
        mViewRect = GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        EventCenter.AddEventListener(ConstMsg.Agora_AddRemoteView, AddRemoteView);
        EventCenter.AddEventListener(ConstMsg.Screen_ToFull, ScreenToFull);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener(ConstMsg.Agora_AddRemoteView, AddRemoteView);
        EventCenter.RemoveEventListener(ConstMsg.Screen_ToFull, ScreenToFull);
    }

    private IEnumerator SetViewCurType()
    {
        RectTransform rect = GetComponent<RectTransform>();
        // Waits until layout has given this rect a positive width before it reads the parent's
        // size.
        yield return new WaitUntil(() => rect.sizeDelta.x > 0);
        mMaskRect = transform.parent.GetComponent<RectTransform>().rect.size;
        switch (mViewType)
        {
            //横屏
            case ViewType.Horizontal:
                // Landscape fills the parent width with a 16:9 height, e.g. a mask 1600 wide gives
                // 1600 x 900.
                mViewRect.sizeDelta = new Vector2(mMaskRect.x, (9 * mMaskRect.x / 16));
                break;
            //竖屏
            case ViewType.Vertical:
                // Portrait fills the parent height, e.g. a mask 900 tall gives 506.25 x 900.
                mViewRect.sizeDelta = new Vector2((9 * mMaskRect.y / 16), mMaskRect.y);
                break;
        }
    }

    private void AddRemoteView(object obj)
    {
        RoomUserManager roomMan = obj as RoomUserManager;
        Debug.Log("添加远端视窗:收到消息(" + roomMan.mCurrRemoteViewUid + ")");

        mVideoSurface = gameObject.GetComponent<VideoSurface>();
        // Reuses a VideoSurface already on the object and adds one only when none is there.
        if (mVideoSurface == null) mVideoSurface = gameObject.AddComponent<VideoSurface>();
        mCurrRemoteUid = roomMan.mCurrRemoteViewUid;
        mVideoSurface.SetForUser(mCurrRemoteUid);

        EventCenter.DispatchEvent(ConstMsg.RoomTips_ShowTips, new RoomTips(RoomTipsType.VideoSource, "已连接(" + mCurrRemoteUid + ")", true));
        EventCenter.DispatchEvent(ConstMsg.RoomTips_ShowTips, new RoomTips(RoomTipsType.ChannelState, "已建立视频连接", true));

        mVideoSurface.AdjustVideoView((rote) =>
        {
            EventCenter.DispatchEvent(ConstMsg.RoomTips_ShowTips, new RoomTips(RoomTipsType.VideoSource, "正常(" + mCurrRemoteUid + ")", true));
            EventCenter.DispatchEvent(ConstMsg.RoomTips_ShowTips, new RoomTips(RoomTipsType.ChannelState, "视频连接正常", false));

            StartCoroutine(AdjustRemoteView(roomMan, rote));
        }); 

    }

    IEnumerator AdjustRemoteView(RoomUserManager roomMan, bool rote)
    {
        Debug.Log("添加远端视窗:是否要调整视窗：" + rote + ";mViewRect:" + mViewRect.sizeDelta);
        // A true result from AdjustVideoView selects landscape and a false one selects portrait.
        ViewCurType = (rote == true) ? ViewType.Horizontal : ViewType.Vertical;
        // Gives the resize coroutine a frame before the video is shown in mViewRect.
        yield return null;

        Debug.Log("添加远端视窗:调整后：" + rote + ";mViewRect:" + mViewRect.sizeDelta);
        mRoomMan = roomMan;
        mVideoSurface = roomMan.mRemoteVideoMan.ShowRemoteVideo<VideoSurface>(mViewRect);
        mVideoSurface.SetForUser(mCurrRemoteUid);
        // Scale is relative to a 1920 wide design, e.g. 1280 pixels scales by 2/3. ShowRemoteVideo
        // has just set the plane's scale from the view, so it is applied once.
        mVideoSurface.transform.localScale *= ((float)Screen.width / 1920);
        if (rote)
        {
            // Only landscape streams send PcFinish on Screen_Reversal.
            EventCenter.DispatchEvent(ConstMsg.Screen_Reversal, "PcFinish"); 
        }
    }

    private IEnumerator UpdataView()
    {
        yield return null;
        // Assigning the property to itself runs SetViewCurType again, which resizes the view to
        // the parent's current size.
        ViewCurType = ViewCurType;
        yield return null;
        mVideoSurface = mRoomMan.mRemoteVideoMan.ShowRemoteVideo<VideoSurface>(mViewRect);

        // Applies the same screen-width scaling as AdjustRemoteView to the plane that was just
        // shown again.
        mVideoSurface.transform.localScale *= ((float)Screen.width / 1920);
    }

    private void ScreenToFull(object obj)
    {
        StartCoroutine(UpdataView());
    }

}
