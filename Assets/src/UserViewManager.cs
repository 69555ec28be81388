/*
 * Builds and maintains the meeting's grid of remote-user video tiles and one main video view,
 * driven by the Agora RTC engine. Start keeps one child of the grid as a hidden template, and
 * AddUserInfo clones it for each joining uid, while DeleteUserInfo destroys the tile and, if
 * needed, moves the main view to another user. Open and close buttons slide the panel and switch
 * every tile's video on or off, and they share the Global.Ins.mMpMeeting flag with AddUserInfo.
 * Each time the main view's user changes, SendAddRemoteMatch sends a stream message and records
 * the pairing in Global.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using agora_gaming_rtc;

public class UserViewManager : MonoBehaviour
{
    /// <summary>
    /// Binds one uid to its tile object and VideoSurface and wires the tile's voice toggle and
    /// leave button when those children exist.
    /// </summary>
    public class UserInfo
    {
        public uint Uid;
        public VideoSurface VideoSf;
        public GameObject ViewObj;
        private BtnLikeToggle mVOiceBlt;

        public UserInfo(uint id, VideoSurface vs, GameObject obj)
        {
            Uid = id;
            VideoSf = vs;
            ViewObj = obj;

            Transform voiceTrans = ViewObj.transform.Find("Image/Voice");
            if (voiceTrans != null)
            {
                mVOiceBlt = voiceTrans.GetComponent<BtnLikeToggle>();
                mVOiceBlt.OnClickEvent = SwitchVoice;
            }

            Transform leaveTrans = ViewObj.transform.Find("Image/Leave");
            if (leaveTrans != null)
            {
                Button btn = leaveTrans.GetComponent<Button>();
                btn.onClick.RemoveAllListeners();
                // The lambda reads the Uid field when clicked, so for the main view it targets
                // whoever is shown at that moment.
                btn.onClick.AddListener(() =>
                {
                    //根据专家id关闭房间

                    Global.Ins.RemoteSrc.SendLeaveRoomMess(Uid);
                });
            }

        }

        /// <summary>
        /// Does nothing unless both the object and the surface exist; type-1 users in mAllUserDic
        /// are always forced hidden.
        /// </summary>
        public void SetVideoActive( bool _active)
        {
            if (ViewObj != null&& VideoSf!=null)
            {
                Debug.Log($"激活用户：{Uid}");
                // The surface is bound before the type check, so a forced-hidden user is still
                // bound but then hidden and muted.
                if (_active)
                    VideoSf?.SetForUser(Uid);
                if (Global.Ins.mAllUserDic.ContainsKey(Uid))
                {
                    int uType = Global.Ins.mAllUserDic[Uid];
                    //专家不显示视频
                    if (uType == 1)
                    {
                        _active = false;
                        MyLog.Log("屏蔽专家视频：" + Uid);
                        
                    }
                }
               
                ViewObj.SetActive(_active);
                // Hiding a tile also mutes that user's remote video stream, and showing it unmutes
                // the stream.
                TestHome.app.mRtcEngine.MuteRemoteVideoStream(Uid, !_active);
            }
        }

        public void SwitchVoice()
        {
            // A toggle that is off mutes the user's remote audio.
            TestHome.app.mRtcEngine.MuteRemoteAudioStream(Uid, !mVOiceBlt.IsOn);
        }
    }

    private GameObject mVideoPre;
    private Transform mUserView;
    private Transform mMeetingUI;
    //用户id 同时入队
    public Dictionary<uint, UserInfo> mUserViewDic = new Dictionary<uint, UserInfo>();
    public Button mOpenMPBtn;
    private Button mCloseMPBtn;
    //------------------------主窗口控制-----------------------
    public UserInfo mMainUserInfo;

    /// <summary>
    /// The paths found here must exist, and Start must run before AddUserInfo, which clones
    /// mVideoPre.
    /// </summary>
    private void Start()
    {
        mMeetingUI = transform.Find("MeetingUI");
        mUserView = mMeetingUI.Find("UserView");

        mOpenMPBtn = transform.parent.Find("OpenMPUI").GetComponent<Button>();
        mCloseMPBtn = mMeetingUI.Find("Backbtn").GetComponent<Button>();

        if (UserLoad.Ins.RunPaltform == Platform.PHONE)
        {
            transform.parent.Find("RoomId/Text").GetComponent<Text>().text += TestHome.app.mChannelName;
        }
        else
        {
            transform.parent.Find("RoomInfo/RoomId/Text").GetComponent<Text>().text += TestHome.app.mChannelName;
        }

        // The template must be prepared before any tile is added.
        AddVideoSurface();
        AddButEvent();
    }

    private void AddButEvent()
    {
        mOpenMPBtn.onClick.AddListener(() =>
        {

            if (UserLoad.Ins.RunPaltform == Platform.PHONE)
            {
                // Only phones slide the panel in; closing slides it to x=-1080 on every platform.
                transform.DOLocalMoveX(0, 0.3f);

            }
            SetUserViodeActive(true);
            Global.Ins.mMpMeeting = true;
        });

        mCloseMPBtn.onClick.AddListener(() =>
        {
            transform.DOLocalMoveX(-1080, 0.3f);
            SetUserViodeActive(false);
            Global.Ins.mMpMeeting = false;
        });

        // Normal users never see the tile panel or its open button.
        if (TestHome.app.mUserType == (int)UserType.Normal)
        {
            mMeetingUI.gameObject.SetActive(false);
            mOpenMPBtn.gameObject.SetActive(false);
        }

        if (UserLoad.Ins.RunPaltform == Platform.PC)
        {
            // PC opens the panel at startup by running the listener added above, so tiles there
            // start active.
            mOpenMPBtn.onClick.Invoke();
        }

    }

    /// <summary>
    /// Walking backwards keeps the last child as the template and destroys the others; the template
    /// stays in mUserView, hidden.
    /// </summary>
    void AddVideoSurface()
    {
        //移除其他子对象
        for (int i = mUserView.childCount - 1; i >= 0; i--)
        {
            if (mVideoPre == null)
            {
                mVideoPre = mUserView.GetChild(i).gameObject;
                mVideoPre.transform.Find("RawImage").gameObject.AddComponent<VideoSurface>();
                mVideoPre.SetActive(false);

            }
            else
            {
                Destroy(mUserView.GetChild(i).gameObject);
            }
        }
    }

    public void InitMainUserInfo(uint id, VideoSurface vs, GameObject obj)
    {
        // Operators start with uid 0, so SendAddRemoteMatch then falls back to mMainUserInfo.Uid,
        // which is also 0.
        if (Global.Ins.mUserType == (int)UserType.Operator) { id = 0; }
        MyLog.Log("初始化主视窗用户信息" + id);

        mMainUserInfo = new UserInfo(id, vs, obj);
        SendAddRemoteMatch(id);
    }

    /// <summary>
    /// 添加用户到列表
    /// </summary>
    public void AddUserInfo(uint uid)
    {
        // The hidden template counts as a child, so at most five tiles can be added; a duplicate
        // uid is ignored.
        if (!mUserViewDic.ContainsKey(uid) && mUserView.childCount < 6)
        {
            Debug.Log("添加用户：" + uid);
            GameObject newUser = Instantiate(mVideoPre);
            newUser.transform.SetParent(mUserView);

            VideoSurface vs = newUser.transform.Find("RawImage").gameObject.GetComponent<VideoSurface>();
            UserInfo userInfo = new UserInfo(uid, vs, newUser);
            newUser.transform.localScale = Vector3.one;
            mUserViewDic.Add(uid, userInfo);

            //设置用户图标绑定点击事件
            vs.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
            vs.gameObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Clicking a tile moves that user into the main view, then closes the panel on
                // phones or refreshes it on PC.
                mMainUserInfo.Uid = uid;//设置主画面的用户
                mMainUserInfo.ViewObj.SetActive(true);
                mMainUserInfo.VideoSf.SetForUser(uid);
                SendAddRemoteMatch(uid);
                if (UserLoad.Ins.RunPaltform == Platform.PHONE)
                    mCloseMPBtn.onClick.Invoke();
                else
                    mOpenMPBtn.onClick.Invoke();

            });

            // Tiles added while the panel is closed on a phone stay hidden until the open button
            // activates them.
            if (Global.Ins.mMpMeeting || UserLoad.Ins.RunPaltform == Platform.PC)
            {
                Debug.Log($"添加完成（PC）：{uid};mMpMeeting={Global.Ins.mMpMeeting}");
                userInfo.SetVideoActive( true);
            }

        }
    }

    //设置主视屏
    private void SetMainVideoView(uint uid)
    {
        mMainUserInfo.Uid = uid;//设置主画面的用户
        mMainUserInfo.VideoSf.SetForUser(uid);
        SendAddRemoteMatch(uid);

        mCloseMPBtn.onClick.Invoke();
    }

    /// <summary>
    /// 删除用户
    /// </summary>
    public void DeleteUserInfo(uint uid)
    {
        if (mUserViewDic.ContainsKey(uid))
        {
            UserInfo userInfo = mUserViewDic[uid];
            // Deactivating first mutes the user's video before the object is destroyed.
            userInfo.SetVideoActive(false);
            // Destroy takes effect later in the frame, so scaling to zero hides the tile at once.
            userInfo.ViewObj.transform.localScale = Vector3.zero;
            Destroy(userInfo.ViewObj);
            mUserViewDic.Remove(uid);
        }

        // When the main view's user leaves, the first remaining entry with a nonzero uid takes its
        // place, with audio and video unmuted.
        if (uid == mMainUserInfo.Uid)
        {
            mMainUserInfo.Uid = 0;
            mMainUserInfo.ViewObj.SetActive(false);
            foreach (var pair in mUserViewDic)
            {
                if (0 != pair.Value.Uid)
                {
                    //设置下一个uid到主窗口
                    uid = pair.Value.Uid;
                    mMainUserInfo.Uid = uid;
                    mMainUserInfo.VideoSf.SetForUser(uid);
                    mMainUserInfo.ViewObj.SetActive(true);
                    TestHome.app.mRtcEngine.MuteRemoteAudioStream(mMainUserInfo.Uid, false);
                    TestHome.app.mRtcEngine.MuteRemoteVideoStream(mMainUserInfo.Uid, false);

                    SendAddRemoteMatch(uid);

                    break;
                }
            }
        }
    }

    //激活视屏
    public void SetUserViodeActive(bool _active)
    {
        // On close, the main user's tile is skipped, so its stream is not muted while the main
        // view shows it.
        foreach (var pair in mUserViewDic)
        {
            if (_active || pair.Value.Uid != mMainUserInfo.Uid)
                pair.Value.SetVideoActive(_active);
            // On PC, the main user's tile is always hidden, since the main view already shows that
            // user.
            if (pair.Value.Uid == mMainUserInfo.Uid && UserLoad.Ins.RunPaltform == Platform.PC)
            { pair.Value.ViewObj.SetActive(false); }
        }
    }

    //重要数据：通知变化
    public void SendAddRemoteMatch(uint uid = 0)
    {
        // Passing 0 or no argument reports the current main-view user.
        if (uid == 0)
        {
            uid = mMainUserInfo.Uid;
        }

        // For example, uid 42 gives the message "T=12;D=1;U=42", sent on the RemoteSrc data
        // stream.
        string strTiD = "T=12;D=1;U=" + uid;
        TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, strTiD);
        Global.Ins.AddRemoteMatch(Global.Ins.mUserId, uid);
    }

    private void SendDeleRemoteMatch(uint uid)
    {
        // Same format as SendAddRemoteMatch but with D=2, and it does not update Global's match
        // record.
        string strTiD = "T=12;D=2;U=" + uid;
        TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, strTiD);
    }
}
