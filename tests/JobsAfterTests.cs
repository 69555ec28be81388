/*
 * Drives the phone app through answering and refusing calls and invitations, inviting experts from
 * a room, live machine data, and the rating and case report that follow a hang-up. The app plays
 * one user and the test plays the others through DataCtrl calls to the in-process server. Results
 * are checked both on screen and in the server's Store. LogIn, EngineerCalls and EnterRoom build
 * on one another in that order: a call needs this side logged in and idle, and a room needs an
 * accepted call. Each wait runs in simulated time, so a 60-second timeout costs no real time.
 */
using System.Linq;
using agora_gaming_rtc;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Answering and after the call: this side logs in through the login screen, the test
/// plays the other users with calls to the server. Seed users of this group: experts E1201 (13700001201 /
/// after123) and E1202, engineer U2201 (13700001203 / after789).
/// </summary>
public class JobsAfterTests : AppTest
{
    /// <summary>
    /// Users' unique codes, used as uid and tid in the server calls and as keys of Store.Users.
    /// </summary>
    const string Expert = "E1201_001", Expert2 = "E1202_001", Engineer = "U2201_002";
    /// <summary>
    /// Each prefix ends in a slash, so a child's name can be appended directly to build a Find or
    /// command path.
    /// </summary>
    const string Answer = "UIRoot/UIAnswer/", Search = "UIRoot/UISearchExperInRoom/", TRData = "UIRoot/UITRData/Root/";
    const string Report = "UIRoot/UIExpertEvaluate/";

    /// <summary>
    /// Upright makes AppTest set a 1080x1920 screen before the first scene is built, so Main runs
    /// the phone screens that both homes and the answer screen belong to.
    /// </summary>
    public JobsAfterTests() : base(upright: true)
    {
    }

    public override void Dispose()
    {
        // The rooms entered here join through the RTC engine, which is torn down before the base
        // Dispose resets the player.
        IRtcEngine.Destroy();
        base.Dispose();
    }

    static string Mark(string user)
    {
        // Reads the mark straight from the server's store rather than through the app, so the
        // waits below see the server's state as soon as a call changes it.
        return (string)Store.Users[user]["F_UsingMark"];
    }

    static string AlertText()
    {
        // TextOf fails the test when nothing active sits at Alert/Go/Tip, so call this only once
        // an alert is expected.
        return TextOf("Alert/Go/Tip");
    }

    /// <summary>All users of the group idle on the server; this side logs in with phone and password and reaches
    /// its home, whose poll has seen the idle mark.</summary>
    static void LogIn(bool asExpert = true)
    {
        // The server and its store live for the whole test run, so all users of the group are
        // logged out first; otherwise a mark left by an earlier test's call would carry over.
        foreach (string user in new[] { Expert, Expert2, Engineer }) Call("UserLogout", "uid=" + user);
        UIManager.Show("UILogin");
        // The version check covers the login screen, so the typing waits until it is gone.
        Until(() => !UIManager.isShow("UIVersionCheck"), 10, "the version check");
        Do("type UIRoot/UILogin/PhoneNumber " + (asExpert ? "13700001201" : "13700001203"));
        Do("type UIRoot/UILogin/PassWord " + (asExpert ? "after123" : "after789"));
        // The toggle is flipped without checking it, unlike AppTest.LogIn; on a fresh player it
        // starts off, so one flip gives consent.
        Do("toggle UIRoot/UILogin/PrivacyToggle");
        Do("click UIRoot/UILogin/LoginByPassWord");
        // An expert's home is UIMainExpert and an engineer's is UIUserMenu, so the wait depends on
        // which phone and password were typed.
        Until(() => UIManager.isShow(asExpert ? "UIMainExpert" : "UIUserMenu"), 20, "home");
        Host.RunFor(4);
    }

    /// <summary>The engineer calls the expert (the one of them not on this side logs in on the server); the room id.</summary>
    static string EngineerCalls(bool engineerHere = false)
    {
        // The party this side does not play must be online on the server for the call. With
        // engineerHere the app is the engineer, so the expert is logged in on the server;
        // otherwise the engineer is.
        Call("UserLogin", "uid=" + (engineerHere ? Expert : Engineer));
        // callFlag=1 starts a call (the tests below send 0 to hang one up), and the response's
        // data field is the new room id.
        return (string)Call("StartCall", "uid=" + Engineer + "&tid=" + Expert + "&callFlag=1")["data"];
    }

    /// <summary>The engineer calls, the expert answers on the server: this side's poll opens the room.</summary>
    static string EnterRoom(bool asExpert = true)
    {
        LogIn(asExpert);
        string room = EngineerCalls(!asExpert);
        // The expert accepts on the server even when this side is the expert, so the app never
        // clicks Answer here; its poll sees the accepted call and opens the room.
        Call("AcceptCall", "uid=" + Expert + "&roomId=" + room);
        // The ?. gives null before any engine exists, and null > 0 is false, so the wait also
        // covers the time before the engine is created; a local uid above zero shows the channel
        // was joined.
        Until(() => UIManager.isShow("UIRoomMenu") && IRtcEngine.QueryEngine()?.LocalUid > 0, 10, "the room");
        Host.RunFrames(3);
        return room;
    }

    [Fact]
    public void AnswersAnIncomingCallAndGoesIntoTheRoom()
    {
        LogIn();
        string room = EngineerCalls();
        // The call reaches this side only through its poll, so the answer screen appears after
        // some frames rather than at once.
        Until(() => UIManager.isShow("UIAnswer"), 10, "the answer screen");
        Assert.Equal("钱进", TextOf(Answer + "TextName"));
        Assert.Equal("请求与您通话...", TextOf(Answer + "TextTitle"));
        Assert.Equal("挖掘机事业部/挖掘机事业部北京服务站", TextOf(Answer + "TextCompany"));

        Do("click " + Answer + "BtnAnswer");
        Until(() => UIManager.isShow("UIRoomMenu"), 10, "the room");
        Assert.False(UIManager.isShow("UIAnswer"));
        Assert.Equal(room, DataManager.userInfo.F_RoomId);
        // After the answer, both caller and callee carry the same mark on the server.
        Assert.Equal("4", Mark(Expert));
        Assert.Equal("4", Mark(Engineer));
    }

    [Fact]
    public void RefusesACallOrAnInvitationClosesWhenTheCallerHangsUpAndTakesAnInvitation()
    {
        LogIn();
        string room = EngineerCalls();
        Until(() => UIManager.isShow("UIAnswer"), 10, "the call");
        // Refusing closes the screen at once, while the server's marks are updated afterwards,
        // hence the wait that follows.
        Do("click " + Answer + "BtnRefuse");
        Assert.False(UIManager.isShow("UIAnswer"));
        Until(() => Mark(Engineer) == "1" && Mark(Expert) == "1", 5, "the call refused");
        // Assist records from earlier tests stay in the shared store, so Last picks the newest
        // record for this room.
        Assert.Equal(2, (int)Store.Assists.Last(a => (string)a["F_RoomId"] == room)["F_Status"]);

        Host.RunFor(4);
        EngineerCalls();
        Until(() => UIManager.isShow("UIAnswer"), 10, "the second call");
        // The same caller sending callFlag=0 hangs up the pending call; the answer screen closes
        // and shows the hang-up tip.
        Call("StartCall", "uid=" + Engineer + "&tid=" + Expert + "&callFlag=0");
        Until(() => !UIManager.isShow("UIAnswer"), 10, "the caller hung up");
        Assert.Equal("对方已挂断", TextOf("Tips/Go/Tip"));

        // Another expert in a call with the engineer invites this one.
        Call("UserLogin", "uid=" + Expert2);
        // Expert2 opens and accepts a call with the engineer, so the invitation that follows comes
        // from a live room.
        room = (string)Call("StartCall", "uid=" + Engineer + "&tid=" + Expert2 + "&callFlag=1")["data"];
        Call("AcceptCall", "uid=" + Expert2 + "&roomId=" + room);
        Call("InviteUser", "uid=" + Expert2 + "&tid=" + Expert + "&callFlag=1");
        Until(() => UIManager.isShow("UIAnswer"), 10, "the invitation");
        Assert.Equal("郑磊", TextOf(Answer + "TextName"));
        Assert.Equal("邀请您进入通话...", TextOf(Answer + "TextTitle"));
        Do("click " + Answer + "BtnRefuse");
        Until(() => Mark(Expert) == "1", 5, "the invitation refused");
        // Refusing an invitation resets only the invitee's mark; the inviting expert stays in its
        // call.
        Assert.Equal("4", Mark(Expert2));

        // Invited again, this side takes it and joins the call.
        Host.RunFor(4);
        // After the refusal the same invitation can be sent again, and this side is offered it
        // anew.
        Call("InviteUser", "uid=" + Expert2 + "&tid=" + Expert + "&callFlag=1");
        Until(() => UIManager.isShow("UIAnswer"), 10, "the second invitation");
        Do("click " + Answer + "BtnAnswer");
        Until(() => UIManager.isShow("UIRoomMenu"), 10, "the room");
        Assert.Equal(room, DataManager.userInfo.F_RoomId);
        // Joining through an invitation puts this expert in the inviter's room, both in the app's
        // user info and in the server's member list.
        Assert.Contains(Expert, Store.Rooms[room]["members"].Select(m => (string)m));
    }

    [Fact]
    public void AnUnansweredCallOrInvitationIsDeclinedAfter60Seconds()
    {
        LogIn();
        EngineerCalls();
        Until(() => UIManager.isShow("UIAnswer"), 10, "the call");
        // After 55 seconds the screen must still be open, and it must close within the next 10, so
        // the timeout lies between 55 and 65 seconds.
        Host.RunFor(55);
        Assert.True(UIManager.isShow("UIAnswer"));
        Until(() => !UIManager.isShow("UIAnswer"), 10, "the timeout");
        Until(() => Mark(Engineer) == "1" && Mark(Expert) == "1", 5, "the call declined");

        Host.RunFor(4);
        Call("UserLogin", "uid=" + Expert2);
        string room = (string)Call("StartCall", "uid=" + Engineer + "&tid=" + Expert2 + "&callFlag=1")["data"];
        Call("AcceptCall", "uid=" + Expert2 + "&roomId=" + room);
        Call("InviteUser", "uid=" + Expert2 + "&tid=" + Expert + "&callFlag=1");
        Until(() => UIManager.isShow("UIAnswer"), 10, "the invitation");
        // The invitation's own timeout starts when it arrives, so the full 65 seconds are allowed
        // here.
        Until(() => !UIManager.isShow("UIAnswer"), 65, "the timeout");
        // The invitation is declined; the call it came from goes on.
        Until(() => Mark(Expert) == "1", 5, "the invitation declined");
        // Only the invitee is declined; Expert2 and the engineer keep the marks of their ongoing
        // call.
        Assert.Equal("4", Mark(Expert2));
        Assert.Equal("4", Mark(Engineer));
    }

    /// <summary>A click on one of the list's rows (all rows are named alike, so a path reaches the first only).</summary>
    static void Click(Transform button)
    {
        // The click is sent straight to the given button, bypassing Do's path lookup, which would
        // always hit the first row.
        ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Host.RunFrames(3);
    }

    /// <summary>The expert row of the invitation list showing the named expert.</summary>
    static Transform ExpertRow(string name)
    {
        // The ?. gives null while the list is not active, so an Until around ExpertRow keeps
        // polling instead of failing.
        Transform list = Find(Search + "PanelDown/Mask/ExpertList")?.transform;
        if (list == null) return null;
        foreach (Transform row in list)
        {
            // Inactive rows are skipped, so a hidden row still holding an earlier name does not
            // match.
            if (row.gameObject.activeSelf && row.Find("Name").GetComponent<Text>().text == name) return row;
        }
        return null;
    }

    [Fact]
    public void InvitesAnotherExpertIntoTheCall()
    {
        string room = EnterRoom();
        Call("UserLogin", "uid=" + Expert2);
        UIManager.Show("UISearchExperInRoom");
        Assert.Equal("挖掘机事业部", TextOf(Search + "ListCompany/Content/Templete0/TextCompany"));
        Do("click " + Search + "ListCompany/Content/Templete0");
        // Clicking a company adds its departments as Child(Clone) rows, and clicking a department
        // loads its experts into the list.
        Assert.Equal("挖掘机事业部技术支持部", TextOf(Search + "ListCompany/Content/Child(Clone)/TextNameDepartment"));
        Do("click " + Search + "ListCompany/Content/Child(Clone)");
        Until(() => ExpertRow("郑磊") != null, 10, "the experts of the department");
        // The expert this side plays is not offered for invitation.
        Assert.Null(ExpertRow("孙涛"));

        Click(ExpertRow("郑磊").Find("CallBtn"));
        // A successful invitation gives the invitee the mark "5" and this room's id on the server.
        Until(() => Mark(Expert2) == "5", 5, "the invitation");
        Assert.Equal(room, (string)Store.Users[Expert2]["F_RoomId"]);
        Assert.False(UIManager.isShow("UISearchExperInRoom"));
        Until(() => AlertText() == "邀请成功", 5, "the alert");
        // The room lists the invitee until it joins.
        Transform invited = Find("UIRoot/UIRoomMenu").transform.Find("RoomChat/UserUI/Invitation/Group");
        // Only active rows of the invitation group count, because its rows are looked up by their
        // shown name.
        Assert.Contains("郑磊", invited.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.Find("Name").GetComponent<Text>().text));
    }

    [Fact]
    public void NameSearchNeedsANameAndARefusedInviteIsReported()
    {
        EnterRoom();
        Call("UserLogin", "uid=" + Expert2);
        UIManager.Show("UISearchExperInRoom");
        Do("click " + Search + "BtnSearchName");
        Assert.Equal("查询名称不能为空", AlertText());
        // An empty name stops the search before any request is made, so the result panel never
        // becomes active.
        Assert.Null(Find(Search + "PanelDown/Mask"));

        Do("type " + Search + "InputName 郑");
        Do("click " + Search + "BtnSearchName");
        Until(() => ExpertRow("郑磊") != null, 10, "the expert found by name");
        // The expert goes offline before the click.
        Call("UserLogout", "uid=" + Expert2);
        // The invitation list was loaded while the expert was online, so the row is still there to
        // click.
        Click(ExpertRow("郑磊").Find("CallBtn"));
        Until(() => AlertText().StartsWith("邀请失败"), 5, "the refusal");
        Assert.Equal("邀请失败\n对方不在线", AlertText());
        // The alert's second line carries the server's reason, and logging out left the mark "0".
        Assert.Equal("0", Mark(Expert2));
    }

    [Fact]
    public void ShowsLiveMachineDataAndSharesItInTheCall()
    {
        EnterRoom();
        // The live data screen is opened from the room's More menu.
        Do("click UIRoot/UIRoomMenu/More/Group/TRData");
        Assert.True(UIManager.isShow("UITRData"));
        Do("type " + TRData + "Data/InputRoot/DRoot/InputField SY75C0001");
        Do("click " + TRData + "Data/InputRoot/DRoot/BtnRoot/Start");
        // Readings arrive after a server request, so the wait checks the serial number field
        // rather than asserting at once.
        Until(() => Find(TRData + "Data/Group/serialno/Key/Value").GetComponent<Text>().text == "SY75C0001", 5, "the readings");
        Assert.Equal("645", TextOf(TRData + "Data/Group/fuelLevel/Key/Value"));
        Assert.Equal("2", TextOf(TRData + "Data/Group/gear/Key/Value"));
        // After a successful lookup the input part is hidden and only the readings stay.
        Assert.Null(Find(TRData + "Data/InputRoot"));

        Do("click " + TRData + "UpUIRoot/Share");
        Do("click Confirm/Go/BtnConfirm");
        IRtcEngine engine = IRtcEngine.QueryEngine();
        // Sharing asks for confirmation first; once confirmed, the newest message sent on the RTC
        // stream carries the device number.
        Assert.Equal("T=50;F=SY75C0001", engine.SentStreamMessages.Last().data);
        Do("click " + TRData + "UpUIRoot/Close");
        Assert.False(UIManager.isShow("UITRData"));

        // The engineer, sending video to this side, shares the machine: this side views it.
        engine.OnUserJoined(5001, 0);
        engine.OnStreamMessage(5001, 1, "T=13;D=0", 8);
        engine.OnStreamMessage(5001, 1, "T=50;F=SY75C0001", 16);
        // Events fed into the engine are handled by the app in its frames, so three frames run
        // before the confirmation is read.
        Host.RunFrames(3);
        Assert.Equal("收到实时工况共享，是否要查看", TextOf("Confirm/Go/Tip"));
        Do("click Confirm/Go/BtnConfirm");
        // Viewing a shared machine skips the number input and loads that device's readings
        // directly.
        Assert.Null(Find(TRData + "Data/InputRoot"));
        Until(() => Find(TRData + "Data/Group/serialno/Key/Value").GetComponent<Text>().text == "SY75C0001", 5, "the shared readings");
    }

    [Fact]
    public void AnEmptyOrUnknownDeviceNumberIsRefused()
    {
        // The data screen is opened outside a room here, as an engineer, so no share button is
        // expected.
        LogIn(asExpert: false);
        UIManager.Show("UITRData");
        Do("click " + TRData + "Data/InputRoot/DRoot/BtnRoot/Start");
        // An empty number is refused on the spot, without a request, so the alert is there right
        // after the click.
        Assert.Equal("设备编号不能为空", AlertText());

        Do("type " + TRData + "Data/InputRoot/DRoot/InputField SY00000");
        Do("click " + TRData + "Data/InputRoot/DRoot/BtnRoot/Start");
        // The input hides as soon as a non-empty number is sent and returns only once the server
        // refuses it.
        Assert.Null(Find(TRData + "Data/InputRoot"));
        Until(() => Find(TRData + "Data/InputRoot") != null, 5, "the refusal");
        Assert.Equal("设备编号无效，请重新输入", AlertText());
        Assert.Null(Find(TRData + "UpUIRoot/Share"));
        // A refused number leaves the share button hidden and the serial number field empty.
        Assert.Equal("", TextOf(TRData + "Data/Group/serialno/Key/Value"));
    }

    [Fact]
    public void RatesTheExpertAfterTheCall()
    {
        // This side is the engineer, so hanging up leads to the rating of the experts in the call.
        string room = EnterRoom(asExpert: false);
        Do("click UIRoot/UIRoomMenu/Hangup");
        Until(() => UIManager.isShow("UIEvaluationNew"), 10, "the rating");
        const string Row = "UIRoot/UIEvaluationNew/Root/MainRoot/ExpertList/Expert(Clone)/";
        Assert.Equal("孙涛", TextOf(Row + "UserInfo/Name"));
        // The third star gives a score of "3", which the server stores on that expert's
        // participant entry.
        Do("click " + Row + "UserInfo/StarRoot/Star3");
        Do("type " + Row + "InputField 讲解清楚&耐心");
        Do("click UIRoot/UIEvaluationNew/Root/MainRoot/BtnRoot/UPLoad");
        Until(() => !UIManager.isShow("UIEvaluationNew"), 5, "the rating sent");
        Assert.Equal("评分提交成功", AlertText());
        JObject assist = Store.Assists.Last(a => (string)a["F_RoomId"] == room);
        Assert.Equal("3", (string)assist["F_AssistParticipantList"].First(p => (string)p["F_UserUniqueCode"] == Expert)["F_Score"]);
        Assert.Equal("讲解清楚&耐心", (string)assist["F_Description"]);
    }

    [Fact]
    public void RatingNeedsAnExpertAndAKnownRecord()
    {
        LogIn(asExpert: false);
        const string Upload = "click UIRoot/UIEvaluationNew/Root/MainRoot/BtnRoot/UPLoad";
        var expert = new ExpertRoleInfo { F_UserRole = "001", F_UserName = "孙涛", F_UserUniqueCode = Expert };
        // An info with no participants is refused before any request, and the screen closes within
        // two seconds.
        UIManager.Show("UIEvaluationNew", new EvaluationInfo { RoomID = "1" });
        Do(Upload);
        Assert.Equal("协助单信息无效，评分提交失败", AlertText());
        Until(() => !UIManager.isShow("UIEvaluationNew"), 2, "the rating closed");

        var info = new EvaluationInfo { RoomID = "" };
        info.ParticipantList.Add(expert);
        UIManager.Show("UIEvaluationNew", info);
        Do(Upload);
        // With an expert present but an empty room id, a different local check refuses the rating.
        Assert.Equal("协助单号无效，评分提交失败", AlertText());

        info.RoomID = "no-such-record";
        UIManager.Show("UIEvaluationNew", info);
        Do(Upload);
        // A non-empty but unknown record gets through the local checks; the server refuses it and
        // the screen stays open for another try.
        Until(() => AlertText() == "应援记录不存在", 5, "the server's refusal");
        Assert.True(UIManager.isShow("UIEvaluationNew"));
    }

    [Fact]
    public void ExpertReportsTheCaseAfterTheCall()
    {
        string room = EnterRoom();
        Do("click UIRoot/UIRoomMenu/Hangup");
        // This side is the expert, so hanging up leads to the case report instead of the rating.
        Until(() => UIManager.isShow("UIExpertEvaluate"), 10, "the case report");
        Assert.Equal("钱进", TextOf(Report + "TextName"));
        Do("type " + Report + "InputFaultModel SY75C");
        Do("type " + Report + "InputVideoName 溢流阀调整");
        Do("select " + Report + "DropdownType 1");
        Do("select " + Report + "DropdownType2 2");
        Do("select " + Report + "DropdownLevel 1");
        Do("select " + Report + "DropdownResult 2");
        Do("click " + Report + "BtnOk");
        Until(() => !UIManager.isShow("UIExpertEvaluate"), 5, "the report saved");
        JObject assist = Store.Assists.Last(a => (string)a["F_RoomId"] == room);
        Assert.Equal("SY75C", (string)assist["F_FaultModel"]);
        Assert.Equal("溢流阀调整", (string)assist["F_VideoFileAlias"]);
        // Each dropdown index is stored plus one: index 1 of DropdownType gives "002", index 2 of
        // DropdownType2 gives "003", index 1 of DropdownLevel gives "2" and index 2 of
        // DropdownResult gives "3".
        Assert.Equal(new[] { "002", "003", "2", "3" }, new[] { "F_SupportType", "F_FaultType", "F_FaultLevel", "F_FaultProcessResult" }.Select(k => (string)assist[k]));
        // No video folder was chosen, so the transfer id is stored empty.
        Assert.Equal("", (string)assist["F_VideoFileTransferId"]);
    }

    [Fact]
    public void CaseReportNeedsModelAndVideoNameAndTellsAFailedSave()
    {
        LogIn();
        UIManager.Show("UIExpertEvaluate", new EvaluationInfo { RoomID = "no-such-record", Personal = new UserInfo { F_UserName = "钱进" } });
        // The second dropdown's options follow the support type in the first; this label is the
        // default type's first option.
        Assert.Equal("发动机故障", TextOf(Report + "DropdownType2/Label"));
        Do("click " + Report + "BtnOk");
        Assert.Equal("故障机型不能为空", AlertText());
        Do("type " + Report + "InputFaultModel SY75C");
        Do("click " + Report + "BtnOk");
        // The fault model is checked before the video name, so each alert appears only once the
        // earlier field is filled.
        Assert.Equal("录像名称不能为空", AlertText());

        // Another support type offers its own fault types.
        Do("select " + Report + "DropdownType 1");
        // Changing the support type refills the second dropdown, so its label changes with it.
        Assert.Equal("操作指导", TextOf(Report + "DropdownType2/Label"));
        Do("type " + Report + "InputVideoName 溢流阀调整");
        // A video folder is asked for and the chooser closed without one: the report goes back to "no video".
        Do("toggle " + Report + "ToggleYes");
        // Turning ToggleYes on opens the file chooser.
        Assert.True(UIManager.isShow("UIFileView"));
        Do("click UIRoot/UIFileView/BtnClose");
        Assert.False(Find(Report + "ToggleYes").GetComponent<Toggle>().isOn);
        Do("click " + Report + "BtnOk");
        // The record is unknown to the server, so the save fails and the report stays open.
        Until(() => AlertText() == "提交失败", 5, "the server's refusal");
        Assert.True(UIManager.isShow("UIExpertEvaluate"));
    }
}
