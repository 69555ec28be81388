/*
 * Runs the lobby user list and a one-to-one call handshake over the shared public channel. Start
 * finds the UI, keeps the first user entry as a detached template and asks TestHome to join the
 * public channel. OnCreateChannelFinish then subscribes this class to TestHome.hall's engine
 * callbacks. Messages are "key=value;" strings: T picks the action and D holds the target uid, so
 * each client acts only on messages whose D equals its own uid. When a call is accepted, the
 * callee sends T=10 and both sides call JoinPriChannel with the callee's uid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using agora_gaming_rtc;

public class PubChannelManager : MonoBehaviour
{
    /// <summary>
    /// Maps each remote uid to its toggle, which blocks duplicate entries and lets DeleteUserUI
    /// find the object.
    /// </summary>
    private Dictionary<uint, GameObject> mUserDic = new Dictionary<uint, GameObject>();

    /// <summary>
    /// Local uid from join success; incoming call messages act only when their D matches it.
    /// </summary>
    private uint mUserId;

    /// <summary>
    /// Stream id used for every outgoing message; it stays 0 until onJoinChannelSuccess sets it.
    /// </summary>
    private int mDSID;

    private GameObject mUserUIList;
    private GameObject mUserUIGroup;
    private GameObject mExpertToggle;

    /// <summary>
    /// uid of the selected toggle; 0 means nothing is selected and OnCallBtnclick does nothing.
    /// </summary>
    private uint mCallId;

    private Button mCallBtn;

    private GameObject mCallPanle;

    /// <summary>
    /// Only OpenCallPanel reads this, to choose between the outgoing and incoming layouts.
    /// </summary>
    private CALLSTATE mCallState;

    private Button mQuitBtn;

    private GameObject mUserInfo;

    private enum CALLSTATE
    {
        FREE = 0,
        CALLOUT = 1,
        CALLIN = 2
    }

    private TestHome mAgoraManager;

    // Start is called before the first frame update
    void Start()
    {
        mUserUIList = transform.Find("LoadUIRoot/UserList").gameObject;
        mUserUIGroup = mUserUIList.transform.Find("Mask/UserGroup").gameObject;
        mExpertToggle = mUserUIGroup.transform.GetChild(0).gameObject;
        // Detaching the template before ClearChildren keeps it out of the destroyed children, so
        // Instantiate can copy it later.
        mExpertToggle.transform.parent = null;
        mExpertToggle.SetActive(false);

        mUserUIList.SetActive(true);
        ClearChildren(mUserUIGroup);

        mCallBtn = transform.Find("LoadUIRoot/UserList/CallBtn").GetComponent<Button>();
        mCallBtn.onClick.AddListener(OnCallBtnclick);

        Button btn = transform.Find("LoadUIRoot/UserList/CallBtn1").GetComponent<Button>();
        // CallBtn1 runs the same handler as CallBtn.
        btn.onClick.AddListener(OnCallBtnclick);

        mCallPanle = transform.Find("LoadUIRoot/CallUI").gameObject;
        mCallPanle.SetActive(false);

        // Needs a scene object named GameController with a TestHome component, or Start throws
        // here.
        mAgoraManager = GameObject.Find("GameController").GetComponent<TestHome>();
        mAgoraManager.JoinPubChannel();

        mUserInfo = transform.Find("UserInfo").gameObject;
        mQuitBtn = transform.Find("QuitBtn").gameObject.GetComponent<Button>();

        JoinTestChannel();
    }

    // Update is called once per frame
    void Update()
    {

    }


    public void OnCreateChannelFinish()
    {
        // Each call adds another subscription with +=, so calling it twice runs every handler
        // twice per event.
        TestHome.hall.mRtcEngine.OnStreamMessage += OnStreamMessage;
        TestHome.hall.mRtcEngine.OnJoinChannelSuccess += onJoinChannelSuccess;
        TestHome.hall.mRtcEngine.OnUserJoined += onUserJoined;
        TestHome.hall.mRtcEngine.OnUserOffline += onUserOffline;
        MyLog.Log("频道监听事件注册完成");
    }

    //note: unityPlayer java thread, call from ue onLoad use runOnUiThread
    private void onJoinChannelSuccess(string channelName, uint uid, int elapsed)
    {
        MyLog.Log("成功进入大厅");
        MyLog.Log("ID:"+uid);

        mUserId = uid;


        // After joining, both audio and video are turned off, so the public channel carries only
        // data-stream messages.
        TestHome.hall.mRtcEngine.DisableAudio();
        TestHome.hall.mRtcEngine.DisableVideo();

        mDSID = TestHome.hall.CreatDataStream();
        MyLog.Log("创建数据流：" + mDSID);

        // Gives an icon number from 1 to 18: for example uid 40 gives 40 % 18 = 4, plus 1 = 5.
        UserLoad.IconId = uid % 18+1;
        InitUserInfo();
    }
    //unityPlayer java thread, call from ue OnUserJoined use runOnUiThread
    private void onUserJoined(uint uid, int elapsed)
    {
        MyLog.Log("onUserJoined: uid = " + uid + " elapsed = " + elapsed);

        CreateUserUI(uid);
    }

    //unityPlayer java thread, call from ue onOffline use runOnUiThread
    private void onUserOffline(uint uid, USER_OFFLINE_REASON reason)
    {
       MyLog.Log("onUserOffline: uid = " + uid + " reason = " + reason);

        DeleteUserUI(uid);
    }

    /// <summary>
    /// Any key missing from a message keeps these defaults, so a message without T takes the T=1
    /// branch.
    /// </summary>
    public class MesData
    {
        public float X=0;
        public int T=1;
        public int B=1;
        public uint D=1;
        public string F="0.jpg";
    }

    //接收到消息
    private void OnStreamMessage(uint _userId, int streamId, string data, int length)
    {
        MyLog.Log("接收到消息：" + data);

        MesData mesData = GetMesData(data);

        int t = mesData.T;
        // T=1 accepts B values 1 to 4 but takes no action; unknown T values are ignored.
        switch (t)
        {
            case 1:
                t = mesData.B;
                switch (t)
                {
                    case 1://前进
                    case 2://后退
                    case 3://左转
                    case 4://右转
                        break;
                }
                break;
            case 2://呼叫
                // D is the uid being called and _userId is the sender, who becomes the caller
                // shown on the panel.
                CallInEvent(mesData.D, _userId);
                break;
            case 3://拒绝
                CallOffEvent(mesData.D);
                break;
            case 10://同意通话
                JoinPriChanEvent(mesData.D,_userId);
                break;
        }
    }

    //呼叫进入
    private void CallInEvent(uint _id, uint _callId)
    { 
        if(_id == mUserId)
        {
            MyLog.Log("接收到用户" + _callId + "的电话");
            mCallState = CALLSTATE.CALLIN;

            OpenCallPanel(_callId);
        }
    }

    //呼叫进入-呼出
    private void CallOutEvent(uint _id)
    {
        MyLog.Log("呼叫中...");
        mCallState = CALLSTATE.CALLOUT;

        //发送消息
        string s = (SendInvitation(_id) >= 0 ? "成功" : "失败");
        MyLog.Log("呼叫消息发送"+ s);
        OpenCallPanel(_id);
    }

    //断开呼叫
    private void CallOffEvent(uint _id)
    {
        if (_id == mUserId)
        {
            MyLog.Log("挂断电话");
            mCallState = CALLSTATE.FREE;

            mCallPanle.SetActive(false);
            mQuitBtn.gameObject.SetActive(true);
        }
    }

    //发送邀请
    private int SendInvitation(uint _id)
    {
        // For example _id 42 gives "T=2;D=42".
        string data = "T=2;D=" + _id;
        return TestHome.hall.SendStreamMessage(mDSID, data);
    }

    //拒绝通话
    private int SendRefuseCall(uint _id)
    {
        // Used both to refuse an incoming call and to hang up an outgoing one; the receiver
        // handles either through CallOffEvent.
        string data = "T=3;D=" + _id;
        return TestHome.hall.SendStreamMessage(mDSID, data);
    }

    //同意通话
    private int SendAgreeJoinChannel(uint _id)
    {
        string data = "T=10;D=" + _id;
        int id = TestHome.hall.SendStreamMessage(mDSID, data);
        if(id >= 0)
        {
            MyLog.Log("即将进入频道：" + mUserId);

            // Invoke finds JoinPriChannel by its name string and runs it 0.1 seconds after the
            // agree message is sent; renaming the method breaks this call.
            Invoke("JoinPriChannel", 0.1f);
        }
        return id;
    }

    //加入私聊频道
    private void JoinPriChannel()
    {
        // The callee passes its own uid; the caller passes the same uid as _callId in
        // JoinPriChanEvent, so both sides use the same value.
        mAgoraManager.JoinPriChannel(mUserId, UserLoad.UserType);
    }

    //加入私聊频道事件
    private void JoinPriChanEvent(uint _id, uint _callId)
    {
        if (_id == mUserId)
        {
            MyLog.Log("进入个人频道");

            // _callId is the sender of the T=10 message, which is the callee.
            mAgoraManager.JoinPriChannel(_callId, UserLoad.UserType);
        }
    }

    //解析协议
    private MesData GetMesData(string _data)
    {
        MesData data = new MesData();

        // For example "T=2;D=42" splits into "T=2" and "D=42", giving T=2 and D=42. Segments
        // without '=' are skipped, values that fail to parse keep their defaults, and a repeated
        // key overwrites the earlier value.
        string[] values = _data.Split(';');
        for(int i=0;i<values.Length;i++)
        {
            string[] labels = values[i].Split('=');
            if (labels.Length < 2)
                continue;
            switch (labels[0])
            {
                case "T":
                case "t":
                    int tValue;
                    if (int.TryParse(labels[1], out tValue))
                        data.T = tValue;
                    break;
                case "B":
                case "b":
                    int bValue;
                    if (int.TryParse(labels[1], out bValue))
                        data.B = bValue;
                    break;
                case "D":
                case "d":
                    uint dValue;
                    if (uint.TryParse(labels[1], out dValue))
                        data.D = dValue;
                    break;
                case "X":
                case "x":
                    float xValue;
                    if (float.TryParse(labels[1], out xValue))
                        data.X = xValue;
                    break;
                case "F":
                case "f":
                    // Only the text between the first and second '=' is kept, because the segment
                    // is split on every '='.
                    data.F = labels[1];
                    break;
                default:
                    break;
            }
        }

        return data;
    }

    //切换语音
    public void SwitchAudio(bool _play)
    {
        if (_play)
            TestHome.hall.mRtcEngine.EnableAudio();
        else
            TestHome.hall.mRtcEngine.DisableAudio();
    }

    //切换视频
    public void SwitchVideo(bool _play)
    {
        if (_play)
            TestHome.hall.mRtcEngine.EnableVideo();
        else
            TestHome.hall.mRtcEngine.DisableVideo();
    }

    //清空对象的子物体
    private void ClearChildren(GameObject _obj)
    {
        int count = _obj.transform.childCount;
        if (count == 0)
            return;

        // Destroy takes effect at the end of the frame, so childCount and the GetChild indexes
        // stay valid while the loop runs.
        for (int i = 0; i < count; i++)
        {
            GameObject.Destroy(_obj.transform.GetChild(i).gameObject);
        }
    }

    //新建用户UI
    private void CreateUserUI(uint _id)
    {
        if (mUserDic.ContainsKey(_id))
            return;

        GameObject go = Instantiate(mExpertToggle);
        // Placing the copy under the user group adds it to the visible list.
        go.transform.parent = mUserUIGroup.transform;
        go.transform.Find("Label").GetComponent<Text>().text = "ID:\n" + _id;
        // Switching any toggle off sets mCallId to 0, and the label under CallBtn shows the
        // current value, such as "0".
        go.GetComponent<Toggle>().onValueChanged.AddListener((bool isOn) => {
            if (isOn)
                mCallId = _id;
            else
                mCallId = 0;

            mCallBtn.transform.Find("Id").GetComponent<Text>().text = mCallId.ToString();
        });

        //test icon
        Sprite sp = Resources.Load<Sprite>("Icon/1");
        go.transform.Find("Background/Image").GetComponent<Image>().sprite = sp;

        go.SetActive(true);
        mUserDic.Add(_id, go);
    }

    //删除用户
    private void DeleteUserUI(uint _id)
    {
        if (mUserDic.ContainsKey(_id))
        {
            // Destroys the toggle and removes the dictionary entry together, so a later join by
            // the same uid creates a new entry.
            GameObject.Destroy(mUserDic[_id]);
            mUserDic.Remove(_id);
        }
    }

    //点击呼叫
    public void OnCallBtnclick()
    {
        if (mCallId == 0)
            return;

        mCallState = CALLSTATE.CALLOUT;
        MyLog.Log("呼叫专家：" + mCallId);
        CallOutEvent(mCallId);
    }

    //开启呼叫面板,_userInfo 用户信息
    private void OpenCallPanel(uint _userInfo)
    {
        // Stores the mirrored x of AgreeBtn before any layout change. For example, if AgreeBtn
        // sits at x=120, the incoming layout moves StopBtn to -120.
        float agreeLocalX = -mCallPanle.transform.Find("AgreeBtn").transform.localPosition.x;

        
        if (CALLSTATE.CALLOUT == mCallState)
        {
            mCallPanle.transform.Find("CallState").GetComponent<Text>().text = UserLoad.mLanguage.GetLangText("呼叫中") + "...";
            mCallPanle.transform.Find("UserUI/Label").GetComponent<Text>().text = UserLoad.mLanguage.GetLangText("专家") + "ID:\n" + _userInfo;

            //test icon
            Sprite sp = Resources.Load<Sprite>("Icon/1");
            mCallPanle.transform.Find("UserUI/Background/Image").GetComponent<Image>().sprite = sp;

            mCallPanle.transform.Find("AgreeBtn").gameObject.SetActive(false);
            GameObject stopBtn = mCallPanle.transform.Find("StopBtn").gameObject;
            stopBtn.SetActive(true);
            stopBtn.transform.localPosition = new Vector3(0, stopBtn.transform.localPosition.y, stopBtn.transform.localPosition.z);
            // The panel is reused for every call, so the old listeners are removed first to keep
            // earlier calls' actions from stacking up.
            stopBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            stopBtn.GetComponent<Button>().onClick.AddListener(() => {
                MyLog.Log("挂断");
                mCallState = CALLSTATE.FREE;
                mCallPanle.SetActive(false);
                mQuitBtn.gameObject.SetActive(true);
                SendRefuseCall(_userInfo);

            });

        }
        else
        {
            // Shown calls reach this branch only from CallInEvent, which sets CALLIN first.
            mCallPanle.transform.Find("CallState").GetComponent<Text>().text = _userInfo + UserLoad.mLanguage.GetLangText("正在呼叫您");
            mCallPanle.transform.Find("UserUI/Label").GetComponent<Text>().text = "ID:\n" + _userInfo;

            //test icon
            Sprite sp = Resources.Load<Sprite>("Icon/1");
            mCallPanle.transform.Find("UserUI/Background/Image").GetComponent<Image>().sprite = sp;

            GameObject stopBtn = mCallPanle.transform.Find("StopBtn").gameObject;
            GameObject agreeBtn = mCallPanle.transform.Find("AgreeBtn").gameObject;
            stopBtn.SetActive(true);
            agreeBtn.SetActive(true);
            stopBtn.transform.localPosition = new Vector3(agreeLocalX, stopBtn.transform.localPosition.y, stopBtn.transform.localPosition.z);
            stopBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            agreeBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            agreeBtn.GetComponent<Button>().onClick.AddListener(() => {
                MyLog.Log("同意接听");
                // Accepting keeps the panel open and leaves mCallState unchanged.
                SendAgreeJoinChannel(_userInfo);
            });
            stopBtn.GetComponent<Button>().onClick.AddListener(() => {
                MyLog.Log("拒绝接听");
                mCallState = CALLSTATE.FREE;
                mCallPanle.SetActive(false);
                mQuitBtn.gameObject.SetActive(true);
                SendRefuseCall(_userInfo);
            });
        }

        // The Quit button stays hidden while the panel is open, and every path that closes the
        // panel shows it again.
        mCallPanle.SetActive(true);
        mQuitBtn.gameObject.SetActive(false);
    }

    //初始化用户信息
    private void InitUserInfo()
    {
        // UserType 0 selects the first label; any other value selects the second.
        string label = UserLoad.UserType == 0 ? "专家版本" : "技工版本";

        mUserInfo.transform.Find("Text").GetComponent<Text>().text = label + "ID:\n"+ UserLoad.UserName;

        //test icon
        Sprite sp = Resources.Load<Sprite>("Icon/1");
        mUserInfo.transform.Find("Icon").GetComponent<Image>().sprite = sp;
    }

    //加入测试频道
    private void JoinTestChannel()
    {
        // Adds the listener only when an object named JoinTest exists and has a Button.
        if (null != GameObject.Find("JoinTest") && GameObject.Find("JoinTest").GetComponent<Button>())
        {
            GameObject.Find("JoinTest").GetComponent<Button>().onClick.AddListener(()=> {
                // Joins with the fixed value 1024 no matter which user is selected.
                mAgoraManager.JoinPriChannel(1024, UserLoad.UserType);
            });
        }
    }
}
