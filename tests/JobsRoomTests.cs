/*
 * Plays a two-party video call against a test server and a scripted RTC engine. EnterRoom starts
 * each test from fresh server users. The engineer starts a call and the expert accepts it, both on
 * the server, and then the client's own poll has to open the room. The other party acts through
 * engine callbacks (join, stream message, offline) and through direct server actions. Assertions
 * read the engine's recorded outgoing stream messages, which screens are shown, and the server
 * Store's users, assists, chats and recordings. The engine and the screen-texture manager are
 * global, so Dispose tears both down for the next test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using agora_gaming_rtc;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The video room: the engineer U2101 calls the expert E1101 on the server and the poll opens the room.
/// A test plays the other side through the engine's callbacks and the server.
/// </summary>
public class JobsRoomTests : AppTest
{
    /// <summary>
    /// Me and Peer are user codes whose part before the underscore is used as the unique code;
    /// PeerUid is the channel uid the peer registers and under which every peer callback arrives.
    /// </summary>
    const string Me = "U2101_002", Peer = "E1101_001";
    const uint PeerUid = 5001;

    public JobsRoomTests() : base(upright: true)
    {
    }

    public override void Dispose()
    {
        // Destroying the engine here means no engine from one test carries into the next, and the
        // texture manager is reinitialised after the base teardown.
        IRtcEngine.Destroy();
        base.Dispose();
        ScreenTextureManager.Init();
    }

    /// <summary>Both users fresh on the server, this side logged in and at home, the engineer calls and the expert
    /// answers (on the server): this side's poll opens the room. Colours are set as the Inspector would (views carry none).</summary>
    static IRtcEngine EnterRoom(bool asExpert = false)
    {
        // Both users are logged out so each test starts from fresh server users; only the other
        // side logs in by a direct server call, because this side logs in through the client's
        // UserCheckLogin below.
        string me = asExpert ? Peer : Me, other = asExpert ? Me : Peer;
        Call("UserLogout", "uid=" + Me);
        Call("UserLogout", "uid=" + Peer);
        Call("UserLogin", "uid=" + other);
        // Stopping every poll timer means no poll runs until the home step below starts one.
        MsgPolling.GetInstance().StopAllTimers();
        // A small portrait phone: the engineer shares its screen every frame.
        Screen.width = 270;
        Screen.height = 480;
        Screen.orientation = ScreenOrientation.Portrait;
        // Init runs after the size and orientation are set, so it is prepared for the 270x480
        // portrait screen.
        ScreenTextureManager.Init();
        // The tail of the login (UILoginBase after the partner portal): the portal's user, then UserLogin.
        DataManager.jalvoriaUserInfo = new JalvoriaUserInfo { isExpert = asExpert ? 1 : 0, userUniquecode = me.Split('_')[0] };
        DataManager.userInfo = new UserInfo { F_UniqueCode = me };
        bool logged = false;
        // The login answers through a callback, so Until waits on the flag with a limit of 10.
        ServerManager.UserCheckLogin((ok, data) => logged = ok);
        Until(() => logged, 10, "login");
        // The engineer always starts the call, whichever side is under test, and the returned data
        // is the room id that the expert then accepts.
        string room = (string)Call("StartCall", "uid=" + Me + "&tid=" + Peer + "&callFlag=1")["data"];
        Call("AcceptCall", "uid=" + Peer + "&roomId=" + room);
        // Home, as the login leaves it: the expert's home starts its own poll, the engineer's poll is started by the login.
        if (!asExpert) MsgPolling.GetInstance().Start_GetUserLIst_CanHelpOthers();
        UIManager.Show(asExpert ? "UIMainExpert" : "UIUserMenu");
        // The room counts as open only when UIRoomMenu is shown and the engine has a local uid
        // above 0; the three extra frames let the room finish its start-up before the test acts.
        Until(() => UIManager.isShow("UIRoomMenu") && IRtcEngine.QueryEngine()?.LocalUid > 0, 10, "the room");
        Host.RunFrames(3);
        return IRtcEngine.QueryEngine();
    }

    /// <summary>The peer joins the channel and tells its role (D=1 expert watching, D=0 engineer sending).</summary>
    static void PeerJoins(IRtcEngine engine, bool peerIsExpert = true)
    {
        // The peer's uid is stored on the server under whichever user the peer plays before the
        // join callback, so it is already there when the client reacts to the join; the role
        // message follows last.
        Call("UpdateAgoraId", "uid=" + (peerIsExpert ? Peer : Me) + "&agoraId=" + PeerUid);
        engine.OnUserJoined(PeerUid, 0);
        PeerSends(engine, "T=13;D=" + (peerIsExpert ? 1 : 0));
    }

    static void PeerSends(IRtcEngine engine, string message)
    {
        // Delivers the text on stream 1 with its character count as length, then runs three frames
        // so the client has handled it before the caller asserts.
        engine.OnStreamMessage(PeerUid, 1, message, message.Length);
        Host.RunFrames(3);
    }

    static bool Sent(IRtcEngine engine, string message)
    {
        // Exact match on the whole message; tests that only know a prefix use StartsWith instead.
        return engine.SentStreamMessages.Any(m => m.data == message);
    }

    [Fact]
    public void JoinsWaitsForThePeerAndLeavesToHomeAndRating()
    {
        IRtcEngine engine = EnterRoom();
        string room = DataManager.userInfo.F_RoomId;
        Assert.Equal(room, engine.ChannelName);
        Assert.True(UIManager.isShow("UIWaitOthersInRoom"));
        // The client writes its own engine uid to the server as F_AgoraId after joining; this is
        // not immediate, hence the wait.
        Until(() => (string)Store.Users[Me]["F_AgoraId"] == engine.LocalUid.ToString(), 5, "agora id stored");

        PeerJoins(engine);
        Assert.False(UIManager.isShow("UIWaitOthersInRoom"));
        // Once the peer announces itself as expert (D=1), this side answers with its own role,
        // D=0.
        Assert.True(Sent(engine, "T=13;D=0"));

        Do("click UIRoot/UIRoomMenu/Hangup");
        Until(() => UIManager.isShow("UIUserMenu"), 10, "home");
        Assert.True(UIManager.isShow("UIEvaluationNew"));
        Assert.Null(IRtcEngine.QueryEngine());
        Assert.Equal("1", (string)Store.Users[Me]["F_UsingMark"]);
        // Last picks the newest assist record for this room, whose status must be 3 after the
        // hangup.
        Assert.Equal(3, (int)Store.Assists.Last(a => (string)a["F_RoomId"] == room)["F_Status"]);
    }

    [Fact]
    public void RecordsTheCallAndStoresTheVideoFileName()
    {
        IRtcEngine engine = EnterRoom();
        string room = DataManager.userInfo.F_RoomId;
        PeerJoins(engine);
        Host.RunFor(6);
        // The name is matched only by its ending, an underscore, the room id and ".m3u8"; a null
        // path becomes "" so the check can run before the path is set.
        Until(() => ((string)Store.Assists.Last(a => (string)a["F_RoomId"] == room)["F_VideoFilePath"] ?? "").EndsWith("_" + room + ".m3u8"), 5, "video file name");
        Assert.Contains(Store.Recordings.Values, r => (string)r["cname"] == room);
    }

    [Fact]
    public void FreezesTheFrameAndMarksWithBrushColourSizeAndUndo()
    {
        IRtcEngine engine = EnterRoom();
        PeerJoins(engine);
        Do("click UIRoot/UIRoomMenu/FrozenScreen");
        // Freezing takes a round trip: the click sends T=8;D=1, the peer's T=6;D=1 reply then
        // makes this side send T=8;D=3, and only after that do the tips and the sign tools exist.
        Assert.True(Sent(engine, "T=8;D=1"));
        PeerSends(engine, "T=6;D=1");
        Assert.True(Sent(engine, "T=8;D=3"));
        Assert.NotNull(Find("UIRoot/UIRoomMenu/Screenshots/Tips"));
        Assert.NotNull(Find("UIRoot/UIRoomMenu/SignTools"));

        Do("click UIRoot/UIRoomMenu/SignTools/Group/Brush");
        Do("click UIRoot/UIRoomMenu/SignTools/Group/Color/Mask/Group/Yellow");
        Do("click UIRoot/UIRoomMenu/SignTools/Group/Size/Mask/Group/Size3");
        // Choosing the tool, the colour and the size each sends its own message to the peer.
        Assert.True(Sent(engine, "T=1;B=" + (int)ToolMode.BRUSH) && Sent(engine, "T=2;D=1") && Sent(engine, "T=2;D=-3"));
        // A stroke of this side's finger goes to the peer as one line.
        Do("drag 40 100 120 200");
        // The dragged stroke is sent as one T=20 message whose point list begins at the drag's
        // start, 40,100.
        Assert.Contains(engine.SentStreamMessages, m => m.data.StartsWith("T=20;F=40,100|"));

        // The expert draws with the brush on the frozen frame: a line here.
        PeerSends(engine, "T=1;B=" + (int)ToolMode.BRUSH);
        PeerSends(engine, "T=20;F=100,200|30,40|30,40");
        // Two renderers are expected, one for this side's dragged stroke and one for the peer's
        // three-point line.
        Assert.Equal(2, Object.FindObjectsOfType<LineRenderer>().Length);
        // A mouse with no touch, as on the PC, draws the same way.
        Input.mousePosition = new Vector3(60, 100, 0);
        // Press, move and release are spread over separate runs of frames, so the client sees the
        // button go down, the pointer move and the button come up as distinct steps.
        Input.SetMouseButton(0, true);
        Host.RunFrames(2);
        Input.mousePosition = new Vector3(150, 220, 0);
        Host.RunFrames(2);
        Input.SetMouseButton(0, false);
        Host.RunFrames(2);
        Assert.Contains(engine.SentStreamMessages, m => m.data.StartsWith("T=20;F=60,100|"));

        Do("click UIRoot/UIRoomMenu/Revoke");
        Do("click UIRoot/UIRoomMenu/SignTools/Group/Clear");
        Do("click UIRoot/UIRoomMenu/Screenshots/Tips/CancelBtn");
        // Undo, clear and cancel each send one message, and Sent checks them in no particular
        // order.
        Assert.True(Sent(engine, "T=1;B=21") && Sent(engine, "T=1;B=22") && Sent(engine, "T=8;D=2"));
        // The expert turns the request into the command: the frame thaws here and the expert is told.
        PeerSends(engine, "T=6;D=2");
        // The thaw follows the same round trip as the freeze: the peer's T=6;D=2 is answered with
        // T=8;D=4, and the tips are removed.
        Assert.True(Sent(engine, "T=8;D=4"));
        Assert.Null(Find("UIRoot/UIRoomMenu/Screenshots/Tips"));
    }

    [Fact]
    public void ExpertSendsTheAnnotatedSnapshot()
    {
        IRtcEngine engine = EnterRoom(asExpert: true);
        PeerJoins(engine, peerIsExpert: false);
        Do("click UIRoot/UIRoomMenu/FrozenScreen");
        // On the expert side the freeze click sends the T=6 form directly, and the engineer's
        // T=8;D=3 reply unlocks the confirm button.
        Assert.True(Sent(engine, "T=6;D=1"));
        PeerSends(engine, "T=8;D=3");
        Do("click UIRoot/UIRoomMenu/Screenshots/Confirm/FinishBtn");
        Until(() => engine.SentStreamMessages.Any(m => m.data.StartsWith("T=11;S=002;F=")), 10, "image sent");
        // The chat id is the text after the "T=11;S=002;F=" prefix in the last T=11 message, and
        // it must key a stored chat.
        string id = engine.SentStreamMessages.Last(m => m.data.StartsWith("T=11;")).data.Substring("T=11;S=002;F=".Length);
        JObject chat = Store.Chats[id];
        Assert.Equal("016", (string)chat["F_ActionType"]);
        Assert.Equal("静态标注截图", (string)chat["F_TextSummary"]);
        Assert.True(Sent(engine, "T=6;D=2"));
    }

    [Fact]
    public void ChatsInTheRoom()
    {
        IRtcEngine engine = EnterRoom();
        PeerJoins(engine);
        Do("type UIRoot/UIRoomMenu/RoomChat/ChatUI/InputFieldRoot/InputField 压力表读数偏高");
        Do("click UIRoot/UIRoomMenu/RoomChat/ChatUI/InputFieldRoot/SendBtn");
        // The stored text carries the sender's name and a colon before the typed words, which is
        // why the match includes that prefix.
        Until(() => Store.Chats.Values.Any(c => (string)c["F_TextContent"] == "赵强:压力表读数偏高"), 5, "chat stored");
        string mine = (string)Store.Chats.Values.Last(c => (string)c["F_TextContent"] == "赵强:压力表读数偏高")["F_Id"];
        Assert.True(Sent(engine, "T=16;F=" + mine));

        // The peer's chat is created directly on the server and only its id travels over the
        // stream, so the client must fetch the text from the server to show it in the tips.
        string id = (string)Call("SendTextAction", "uid=" + Peer + "&roomId=" + DataManager.userInfo.F_RoomId + "&textContent=陈刚:先检查溢流阀")["data"]["F_Id"];
        PeerSends(engine, "T=16;F=" + id);
        Until(() => TextOf("UIRoot/UIRoomMenu/RoomTips/Tips/Text") == "陈刚:先检查溢流阀", 5, "chat shown");
    }

    [Fact]
    public void MutesAndUnmutesTheMicrophone()
    {
        IRtcEngine engine = EnterRoom();
        // The same button toggles the microphone, so two clicks return it to enabled.
        Do("click UIRoot/UIRoomMenu/More/Group/Voice");
        Assert.False(engine.LocalAudioEnabled);
        Do("click UIRoot/UIRoomMenu/More/Group/Voice");
        Assert.True(engine.LocalAudioEnabled);
    }

    [Fact]
    public void SendsAFileFromTheLibraryAndReceivesAnImage()
    {
        IRtcEngine engine = EnterRoom();
        PeerJoins(engine);
        Do("click UIRoot/UIRoomMenu/More/Group/File");
        // The library loads asynchronously; Templete0 is the first folder, and clicking it lists
        // that folder's files in List2.
        Until(() => Find("UIRoot/UIFileView/List1/Content/Templete0") != null, 5, "library");
        Do("click UIRoot/UIFileView/List1/Content/Templete0");
        Until(() => Find("UIRoot/UIFileView/List2/Content/Templete1/PanelFile/Send") != null, 5, "the folder's files");
        Do("click UIRoot/UIFileView/List2/Content/Templete1/PanelFile/Send");
        Do("click Confirm/Go/BtnConfirm");
        // Sending needs the confirm dialog; the resulting chat id follows the "T=11;S=005;F="
        // prefix.
        Until(() => engine.SentStreamMessages.Any(m => m.data.StartsWith("T=11;S=005;F=")), 5, "pdf sent");
        string id = engine.SentStreamMessages.Last(m => m.data.StartsWith("T=11;")).data.Substring("T=11;S=005;F=".Length);
        Assert.Equal("014", (string)Store.Chats[id]["F_ActionType"]);
        Assert.Equal("SY75C保养手册", (string)Store.Chats[id]["F_TextSummary"]);
        Assert.Equal("SY75C保养手册\n发送成功", TextOf("Alert/Go/Tip"));

        // The expert sends an image: its name is shown, and the file tab asks to view it once downloaded.
        string url = TestWorld.Server.BaseUrl + "/Files/Images/check.png";
        // The image is registered on the server with a URL on the test server, and only its chat
        // id goes over the stream.
        JObject file = Call("SendFileAction", "uid=" + Peer + "&roomId=" + DataManager.userInfo.F_RoomId + "&actionType=016&fileId=check.png&fileUrl=" + url + "&textSummary=");
        PeerSends(engine, "T=11;S=002;F=" + (string)file["data"]["F_Id"]);
        Until(() => TextOf("UIRoot/UIRoomMenu/RoomTips/Tips/Text") == "陈刚:check.png", 5, "file tip");
        Until(() => Find("Confirm/Go/Tip") != null, 10, "asked to view the image");
        Assert.Equal("收到图片文件是否要立即查看", TextOf("Confirm/Go/Tip"));
    }

    [Fact]
    public void WaitingGivesUpAfterTwentyHeartbeats()
    {
        EnterRoom();
        // With a heartbeat of H the clock runs to 20H-3, for example 97 when H is 5; the room must
        // still be waiting at that point, and Until allows up to 10 more for the wait to give up.
        Host.RunFor(20 * Config.Time_Get_ExpertList_HeartBeat - 3);
        Assert.True(UIManager.isShow("UIWaitOthersInRoom"));
        Until(() => UIManager.isShow("UIUserMenu"), 10, "home after the wait");
        Assert.Equal("1", (string)Store.Users[Me]["F_UsingMark"]);
    }

    [Fact]
    public void RoomEndsWhenThePeerLeavesTheChannelOrTheServerClosesIt()
    {
        IRtcEngine engine = EnterRoom();
        PeerJoins(engine);
        // The first way out: the peer leaving the channel returns this side home.
        engine.OnUserOffline(PeerUid, USER_OFFLINE_REASON.QUIT);
        Until(() => UIManager.isShow("UIUserMenu"), 10, "home after the peer left");

        // A second EnterRoom gives a new room, which the peer then closes on the server; the
        // client must go home without showing an alert.
        EnterRoom();
        Call("ExitRoom", "uid=" + Peer + "&roomId=" + DataManager.userInfo.F_RoomId);
        Until(() => UIManager.isShow("UIUserMenu"), 10, "home after the room closed");
        Assert.Null(Find("Alert/Go"));
    }

    [Fact]
    public void RefusedExitKeepsTheCallUntilARetryWorks()
    {
        IRtcEngine engine = EnterRoom();
        PeerJoins(engine);
        string room = DataManager.userInfo.F_RoomId;
        DataManager.userInfo.F_RoomId = "0";    // a room the server does not know: the exit is refused
        // The refused exit leaves an alert while the room screen and the engine stay up; restoring
        // the real room id before clicking the alert's button lets the retry succeed.
        Do("click UIRoot/UIRoomMenu/Hangup");
        Until(() => Find("Alert/Go/Tip") != null, 5, "alert");
        Assert.StartsWith("退出房间异常，请重试", TextOf("Alert/Go/Tip"));
        Assert.True(UIManager.isShow("UIRoomMenu"));
        Assert.NotNull(IRtcEngine.QueryEngine());

        DataManager.userInfo.F_RoomId = room;
        Do("click Alert/Go/Button");
        Until(() => UIManager.isShow("UIUserMenu"), 10, "home after the retry");
        Assert.Equal("1", (string)Store.Users[Me]["F_UsingMark"]);
    }

    [Fact]
    public void ARIsRefusedWithoutARSupportAndTheLaserPointerSwitches()
    {
        IRtcEngine engine = EnterRoom();
        PeerJoins(engine);
        Do("click UIRoot/UIRoomMenu/ARMode/Group/AR");
        // On a device without AR support the click only shows an alert, and no T=9 message is
        // sent.
        Assert.Equal("当前设备不支持AR模式", TextOf("Alert/Go/Tip"));
        Assert.DoesNotContain(engine.SentStreamMessages, m => m.data.StartsWith("T=9;"));

        PeerSends(engine, "T=9;D=1");
        // The peer's T=9;D=1 is answered with T=9;D=3, and the Screen button then sends T=9;D=2
        // and changes the button's label.
        Assert.True(Sent(engine, "T=9;D=3"));

        Do("click UIRoot/UIRoomMenu/ARMode/Group/Screen");
        Assert.True(Sent(engine, "T=9;D=2"));
        Assert.Equal("激光笔", TextOf("UIRoot/UIRoomMenu/ARMode/Btn/Text"));
    }
}
