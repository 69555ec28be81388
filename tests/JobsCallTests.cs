/*
 * Drives the phone app's call screens as the engineer or the second expert through AppTest's Do,
 * Until, Find and TextOf. The other side of each job is played by Peer, which sends GET requests
 * to the in-process server under the seed users' ids. Results are checked both on screen and in
 * the server's store: each user's F_UsingMark and F_RoomId, and the assist records a call leaves.
 * In these tests a mark of 1 goes with an idle user, 2 with a caller waiting, 3 with an expert
 * being rung and 4 with a user in a room.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs of the call group: search experts and call one, phone a person, broadcast a help request,
/// grab a waiting request, link a work order, the expert address book.
/// The other side is played with HTTP calls to the in-process server as that user.
/// </summary>
public class JobsCallTests : AppTest
{
    /// <summary>
    /// Server unique codes of the seed engineer and the two experts. Peer queries and store lookups
    /// take these ids, while the UI logs in by phone number.
    /// </summary>
    const string User = "U4001_002", Expert = "E4001_001", Expert2 = "E4002_001";

    // a phone held upright: the phone screens (UIMainExpert rather than UIMainExpertPc)
    public JobsCallTests() : base(upright: true)
    {
    }

    /// <summary>
    /// The base teardown runs before the logouts. All three ids are logged out whether or not the
    /// test used them.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        // Our seed users leave every call and room, so the next test finds them idle or offline.
        foreach (string uid in new[] { User, Expert, Expert2 })
        {
            Peer("UserLogout?uid=" + uid);
        }
    }

    /// <summary>A call to the server as another user (the peer side of a job).</summary>
    static JObject Peer(string query)
    {
        // A new HttpClient is made for each call. Send and .Result block until the server answers,
        // so the reply is in hand before the test goes on.
        using (HttpClient http = new HttpClient())
        {
            HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Get, TestWorld.Server.BaseUrl + "/InterfaceManage/DataCtrl/" + query);
            // Every peer call carries the store's default token in the authToken header. The
            // acting user is named only by the uid in the query.
            req.Headers.Add("authToken", TestWorld.Server.Store.Cred("defaultToken"));
            // The reply is parsed as a JSON object, so tests can index fields such as result
            // directly. A body that is not a JSON object makes Parse throw.
            return JObject.Parse(http.Send(req).Content.ReadAsStringAsync().Result);
        }
    }

    static string Mark(string uid)
    {
        // Reads the mark straight from the server's store rather than from the app, so a test can
        // see a peer's change before the app polls it.
        return (string)TestWorld.Server.Store.Users[uid]["F_UsingMark"];
    }

    static string RoomOf(string uid)
    {
        // The room the server has put the user in. Tests pass it back to AcceptCall and RefuseCall
        // and compare it with the app's own F_RoomId.
        return (string)TestWorld.Server.Store.Users[uid]["F_RoomId"];
    }

    /// <summary>Logs in as a user types it, then agrees to the video consent the home screen may ask for.</summary>
    static new void LogIn(string phone, string password)
    {
        AppTest.LogIn(phone, password);
        // Only one consent dialog is handled, and only if it is showing the moment the base login
        // returns.
        if (UIManager.isShow("UIVideoPermission"))
        {
            Do("click UIRoot/UIVideoPermission/Agree");
        }
    }

    /// <summary>The path of the shown row of a user list whose name is the given one, or null.</summary>
    static string RowOf(string list, string name)
    {
        // Null when the list object is not in the scene yet, which lets WaitRow keep polling.
        GameObject go = Find(list);
        if (go == null) return null;
        // Only direct children are scanned and inactive ones are skipped, so a hidden row still
        // holding an old name does not match. The first visible row with the name wins, and a row
        // without a TextName child is passed over by the null-conditional.
        Transform row = go.transform.Cast<Transform>()
            .FirstOrDefault(t => t.gameObject.activeSelf && t.Find("TextName")?.GetComponent<Text>().text == name);
        // The path ends in the row's own object name, so callers can append child names such as
        // /BtnCallAR.
        return row == null ? null : list + "/" + row.name;
    }

    static string WaitRow(string list, string name)
    {
        string row = null;
        // The assignment inside the condition keeps the path found on the poll that succeeds.
        // Until is given the name and list as its description.
        Until(() => (row = RowOf(list, name)) != null, 20, name + " in " + list);
        return row;
    }

    /// <summary>Clicks a button of the engineer's menu, agreeing to the video consent it may ask first.</summary>
    static void OpenFromMenu(string button)
    {
        Do("click UIRoot/UIUserMenu/" + button);
        // When the button first asks for video consent, it is clicked again after agreeing so that
        // its screen opens.
        if (UIManager.isShow("UIVideoPermission"))
        {
            Do("click UIRoot/UIVideoPermission/Agree");
            Do("click UIRoot/UIUserMenu/" + button);
        }
    }

    /// <summary>The engineer opens remote support and searches an expert by name.</summary>
    static string SearchExpertByName(string name)
    {
        // Item2/Btn2 opens the remote support search UISearchExpertNew. A name search lands on
        // UISearchNameResult, a different list from the department search's UISearchResult.
        OpenFromMenu("Item2/Btn2");
        Do("type UIRoot/UISearchExpertNew/InputName " + name);
        Do("click UIRoot/UISearchExpertNew/BtnSearchName");
        return WaitRow("UIRoot/UISearchNameResult/List", name);
    }

    static string TipsText()
    {
        // Null when no tip is on screen.
        GameObject go = Find("Tips/Go/Tip");
        return go == null ? null : go.GetComponent<Text>().text;
    }

    [Fact]
    public void SearchesExpertsAndCallsOneIntoTheRoom()
    {
        // The expert is logged in on the server so the search lists them as online, while the
        // engineer logs in through the UI.
        Peer("UserLogin?uid=" + Expert);
        LogIn("13700004001", "call-user");
        OpenFromMenu("Item2/Btn2");
        // division 挖掘机事业部, then its department 技术支持部
        Do("click UIRoot/UISearchExpertNew/ListCompany/Templete0");
        Do("click UIRoot/UISearchExpertNew/ListCompany/Child(Clone)");
        const string list = "UIRoot/UISearchResult/List";
        // The department's list is waited for before the state filter is applied to its drawn
        // rows.
        WaitRow(list, "冯涛");
        // State index 1 keeps offline experts: 冯涛 stays and the logged-in 韩磊 goes. Index 2 keeps
        // idle ones, the reverse.
        Do("select UIRoot/UISearchResult/DropdownState 1");
        Until(() => RowOf(list, "韩磊") == null && RowOf(list, "冯涛") != null, 10, "only offline experts");
        Do("select UIRoot/UISearchResult/DropdownState 2");
        Until(() => RowOf(list, "冯涛") == null, 10, "only idle experts");
        string row = WaitRow(list, "韩磊");
        Assert.Equal("空闲", TextOf(row + "/PanelState/Text"));
        Do("click " + row);
        Assert.Equal("专家介绍", TextOf("UIRoot/UISeeUserInfo/TextTitle"));
        Assert.Equal("韩磊", TextOf("UIRoot/UISeeUserInfo/TextName"));
        Do("click UIRoot/UISeeUserInfo/BtnClose");
        // the support condition: 服务支持 / 保养咨询, 1200 hours
        Do("click UIRoot/UISearchResult/BtnInfoAdd");
        Do("select UIRoot/UISupportSearchInfo/Dropdown0 1");
        Do("select UIRoot/UISupportSearchInfo/Dropdown1 1");
        Do("type UIRoot/UISupportSearchInfo/InputName2 1200");
        Do("click UIRoot/UISupportSearchInfo/BtnSave");
        Assert.Equal("服务支持", TextOf("UIRoot/UISearchResult/TextType"));
        Assert.Equal("保养咨询", TextOf("UIRoot/UISearchResult/TextType2"));

        // The call is placed from the listed row, after the support condition was saved.
        Do("click " + row + "/BtnCallAR");
        Assert.Equal("韩磊", TextOf("UIRoot/UICall/TextName"));
        // The server rings the expert (3) and marks the caller as calling (2). The record is found
        // by the room the server gave the expert.
        Until(() => Mark(Expert) == "3", 10, "the call on the server");
        Assert.Equal("2", Mark(User));
        string room = RoomOf(Expert);
        JObject assist = TestWorld.Server.Store.Assists.Last(a => (string)a["F_RoomId"] == room);
        // Option 1 of both dropdowns is stored as code 002, and the typed hours as the string
        // 1200.
        Assert.Equal(new[] { "002", "002", "1200" }, new[] { (string)assist["F_SupportType"], (string)assist["F_FaultType"], (string)assist["F_Hours"] });

        // The expert accepts on the server, and AcceptCall answers 1. The app learns of it only by
        // polling, so the test waits on the app's own mark rather than the store's.
        Assert.Equal(1, Peer("AcceptCall?uid=" + Expert + "&roomId=" + room)["result"]);
        Until(() => DataManager.CurUserMark == "4", 20, "the room mark");
        Assert.Equal(room, DataManager.userInfo.F_RoomId);
        // Entering the room replaces the call screen with the room menu.
        Assert.True(UIManager.isShow("UIRoomMenu"));
        Assert.False(UIManager.isShow("UICall"));
    }

    [Fact]
    public void CallEndsOnCancelRefusalNoAnswerAndBusyExpert()
    {
        Peer("UserLogin?uid=" + Expert);
        LogIn("13700004001", "call-user");
        string row = SearchExpertByName("韩磊");

        // the caller cancels: both sides idle, the record closed as not answered
        Do("click " + row + "/BtnCallAR");
        Until(() => Mark(Expert) == "3", 10, "the call");
        // BtnRefuse on the caller's own call screen cancels the call.
        Do("click UIRoot/UICall/BtnRefuse");
        Assert.False(UIManager.isShow("UICall"));
        Until(() => Mark(Expert) == "1" && Mark(User) == "1", 10, "the call stopped");
        // The cancelled call's record is the engineer's latest, found by F_ActiveUniqueCode, and
        // has status 2.
        Assert.Equal(2, (int)TestWorld.Server.Store.Assists.Last(a => (string)a["F_ActiveUniqueCode"] == User)["F_Status"]);

        // the expert refuses: the next poll closes the call screen
        Do("click " + row + "/BtnCallAR");
        // Waiting for the app's own mark 2 makes sure the app has seen the call before the expert
        // refuses it.
        Until(() => DataManager.CurUserMark == "2", 10, "the second call polled");
        // The room is read from the expert's server record, since the expert was put in the call's
        // room.
        Peer("RefuseCall?uid=" + Expert + "&roomId=" + RoomOf(Expert));
        Until(() => !UIManager.isShow("UICall"), 20, "the refusal");
        Assert.Equal("对方已拒绝", TipsText());

        // nobody answers: after 60 s the caller stops the call
        Do("click " + row + "/BtnCallAR");
        Until(() => Mark(Expert) == "3", 10, "the third call");
        // Host.RunFor advances 58 seconds, two short of the limit, so the call screen must still
        // be up. The close then has to come within the following Until.
        Host.RunFor(58);
        Assert.True(UIManager.isShow("UICall"));
        Until(() => !UIManager.isShow("UICall"), 10, "the timeout");
        Assert.Equal("无人接听", TipsText());
        Until(() => Mark(Expert) == "1", 10, "the call stopped after the timeout");

        // the expert got busy since the list was drawn: the server refuses, the call screen closes
        Until(() => TextOf(row + "/PanelState/Text") == "空闲", 10, "the expert free again");
        // A second expert logs in and starts a call to the first. This leaves the first busy on
        // the server while the engineer's list still shows them free.
        Peer("UserLogin?uid=" + Expert2);
        Peer("StartCall?uid=" + Expert2 + "&tid=" + Expert + "&callFlag=1&assistType=001");
        Do("click " + row + "/BtnCallAR");
        Until(() => !UIManager.isShow("UICall"), 10, "the refused call");
        Assert.Equal("对方正忙", TipsText());
        // After the refusal the row refreshes to 忙碌 and its call button is no longer interactable.
        Until(() => TextOf(row + "/PanelState/Text") == "忙碌", 10, "the busy state");
        Assert.False(Find(row + "/BtnCallAR").GetComponent<Button>().interactable);
    }

    [Fact]
    public void PhoneCallsAPersonAfterConfirming()
    {
        LogIn("13700004001", "call-user");
        string row = SearchExpertByName("韩磊");
        // The phone button first asks for confirmation with the configured tip.
        Do("click " + row + "/BtnCallPhone");
        Assert.Equal(Config.Str_PhoneCall_Tip, TextOf("Confirm/Go/Tip"));

        // LogOf returns the log written while the click is done. The dialled number is that of the
        // listed expert.
        Assert.Contains("OpenURL: tel://13700004002", LogOf("click Confirm/Go/BtnConfirm"));
    }

    [Fact]
    public void BroadcastsAHelpRequestThatAnExpertGrabs()
    {
        LogIn("13700004001", "call-user");
        // Item2/Btn3 opens the help broadcast form, and the problem text goes into InputText3.
        OpenFromMenu("Item2/Btn3");
        Do("type UIRoot/UIXunzhenSearchInfo/InputText3 回转无力");
        Do("click UIRoot/UIXunzhenSearchInfo/BtnSearch");
        Assert.Equal("孙丽", TextOf("UIRoot/UIRemoteXunzhenCall/TextName"));
        // Publishing marks the engineer as calling and stores the typed problem on the engineer's
        // server record.
        Until(() => Mark(User) == "2", 10, "the published request");
        Assert.Equal("回转无力", (string)TestWorld.Server.Store.Users[User]["F_QuestionInfo"]);

        Peer("UserLogin?uid=" + Expert);
        // The expert accepts by the engineer's room id, and AcceptCall answers 1.
        Assert.Equal(1, Peer("AcceptCall?uid=" + Expert + "&roomId=" + RoomOf(User))["result"]);
        Until(() => DataManager.CurUserMark == "4", 20, "the room mark");
        Assert.True(UIManager.isShow("UIRoomMenu"));
        // The app ends up in the room the expert was put in.
        Assert.Equal(RoomOf(Expert), DataManager.userInfo.F_RoomId);
    }

    [Fact]
    public void BroadcastIsWithdrawnOnCancelAndAfterSixtySeconds()
    {
        LogIn("13700004001", "call-user");
        OpenFromMenu("Item2/Btn3");
        // Nothing is typed here, and the request is still published.
        Do("click UIRoot/UIXunzhenSearchInfo/BtnSearch");
        Until(() => Mark(User) == "2", 10, "the published request");
        Do("click UIRoot/UIRemoteXunzhenCall/BtnRefuse");
        // Withdrawn means the engineer is idle and no room in the store still has the engineer as
        // its caller.
        Until(() => Mark(User) == "1" && TestWorld.Server.Store.Rooms.Values.All(r => (string)r["caller"] != User), 10, "the withdrawn request");

        // The form is reopened directly, not through the menu, to publish a second time.
        UIManager.Show("UIXunzhenSearchInfo");
        Do("click UIRoot/UIXunzhenSearchInfo/BtnSearch");
        Until(() => Mark(User) == "2", 10, "the second request");
        // This is the same 58-second advance as the call timeout: the request screen stays up,
        // then closes, and the request is withdrawn.
        Host.RunFor(58);
        Assert.True(UIManager.isShow("UIRemoteXunzhenCall"));
        Until(() => !UIManager.isShow("UIRemoteXunzhenCall"), 10, "the timeout");
        Until(() => Mark(User) == "1", 10, "the request withdrawn after the timeout");
    }

    [Fact]
    public void ExpertGrabsAWaitingRequest()
    {
        // The engineer's request is placed through the server before the expert logs in, so it is
        // already waiting when the expert's home draws its list.
        Peer("UserLogin?uid=" + User);
        // The request JSON is URL-escaped into the query. Its questionDes is what the row shows as
        // the question.
        Peer("PreemptOrder?uid=" + User + "&callFlag=1&searchInfoJson=" + Uri.EscapeDataString("{\"questionDes\":\"液压泵异响\"}"));
        LogIn("13700004003", "call-expert2");
        // The upright phone shows the expert home UIMainExpert, whose ListUser holds the waiting
        // requests by requester name.
        string row = WaitRow("UIRoot/UIMainExpert/ListUser/Content", "孙丽");
        Assert.Equal("液压泵异响", TextOf(row + "/TextQuestion"));

        // Answering from the row puts both sides in the room: the expert app's mark becomes 4, and
        // so does the engineer's mark on the server.
        Do("click " + row + "/BtnAnswer");
        Until(() => DataManager.CurUserMark == "4", 20, "the room mark");
        Assert.True(UIManager.isShow("UIRoomMenu"));
        Assert.Equal("4", Mark(User));
        Assert.Equal(RoomOf(User), DataManager.userInfo.F_RoomId);
    }

    [Fact]
    public void RequestTakenByAnotherExpertIsRefused()
    {
        Peer("UserLogin?uid=" + User);
        // Here the request carries an empty searchInfoJson.
        Peer("PreemptOrder?uid=" + User + "&callFlag=1&searchInfoJson=");
        LogIn("13700004003", "call-expert2");
        string row = WaitRow("UIRoot/UIMainExpert/ListUser/Content", "孙丽");

        // The first expert takes the request on the server after the row was drawn, so the row is
        // stale when it is clicked.
        Peer("UserLogin?uid=" + Expert);
        Peer("AcceptCall?uid=" + Expert + "&roomId=" + RoomOf(User));
        Do("click " + row + "/BtnAnswer");
        // The refusal shows as an alert, the expert stays out of the room, and the stale row is
        // removed.
        Until(() => Find("Alert/Go") != null, 10, "the alert");
        Assert.Equal("已被其他专家接听", TextOf("Alert/Go/Tip"));
        Assert.NotEqual("4", Mark(Expert2));
        Until(() => RowOf("UIRoot/UIMainExpert/ListUser/Content", "孙丽") == null, 10, "the request gone from the list");
    }

    [Fact]
    public void LinksAWorkOrderThatTheCallCarries()
    {
        Peer("UserLogin?uid=" + Expert);
        LogIn("13700004001", "call-user");
        string row = SearchExpertByName("韩磊");
        // BtnJiagua on the name result screen opens the work order picker.
        Do("click UIRoot/UISearchNameResult/BtnJiagua");
        Until(() => Find("UIRoot/UIJiaGuaDingDan/ListOrder/Templete0") != null, 20, "the orders");
        string order = "UIRoot/UIJiaGuaDingDan/ListOrder/Templete0";
        // The order's third attribute row holds its service number.
        Assert.Contains("SRV20264001", TextOf(order + "/ListAttr/Templete2/Text"));

        // A video of the order opens the video viewer, which is hidden directly before linking.
        Do("click " + order + "/ListVideo/Templete0");
        Assert.True(UIManager.isShow("UIViewerVideo"));
        UIManager.Hide("UIViewerVideo");

        // Linking closes the picker, keeps the order in DataManager.OrderDto and turns the button
        // into one that unlinks it.
        Do("click " + order + "/BtnJiaGua");
        Assert.False(UIManager.isShow("UIJiaGuaDingDan"));
        Assert.Equal("SRV20264001", DataManager.OrderDto.srvNo);
        Assert.Equal("SRV20264001", TextOf("UIRoot/UISearchNameResult/TextJiaGuaId"));
        Assert.Equal("取消关联", TextOf("UIRoot/UISearchNameResult/BtnJiagua/Text"));

        Do("click " + row + "/BtnCallAR");
        Until(() => Mark(Expert) == "3", 10, "the call");
        // The call's record is the engineer's latest and carries the linked order's number as
        // F_OrderId.
        JObject assist = TestWorld.Server.Store.Assists.Last(a => (string)a["F_ActiveUniqueCode"] == User);
        Assert.Equal("SRV20264001", (string)assist["F_OrderId"]);
        // The call is cancelled before the test ends.
        Do("click UIRoot/UICall/BtnRefuse");
    }

    [Fact]
    public void ExpertFindsPeopleInTheAddressBook()
    {
        // The engineer is logged in on the server so the address book shows them as idle.
        Peer("UserLogin?uid=" + User);
        LogIn("13700004003", "call-expert2");
        // BtnTxl on the expert home opens the address book.
        Do("click UIRoot/UIMainExpert/PanelBtns/BtnTxl");
        Do("type UIRoot/UITxl/InputName 孙丽");
        Do("click UIRoot/UITxl/BtnSearchName");
        string row = WaitRow("UIRoot/UITxlSearchNameResult/List", "孙丽");
        Assert.Equal("空闲", TextOf(row + "/PanelState/Text"));
        // A user's row carries a phone button.
        Assert.True(Find(row + "/BtnCallPhone") != null);

        // switched to experts, a user's name finds nobody
        Do("click UIRoot/UITxlSearchNameResult/BtnPre");
        Do("toggle UIRoot/UITxl/ToggleUser");
        Do("type UIRoot/UITxl/InputName 孙丽");
        Do("click UIRoot/UITxl/BtnSearchName");
        // A search that finds nobody shows TextNoListData and leaves no visible row with the old
        // name.
        Until(() => Find("UIRoot/UITxlSearchNameResult/TextNoListData") != null, 20, "no result");
        Assert.Null(RowOf("UIRoot/UITxlSearchNameResult/List", "孙丽"));
        // an expert found in the reused row has no phone button
        Do("type UIRoot/UITxl/InputName 韩磊");
        Do("click UIRoot/UITxl/BtnSearchName");
        Assert.Null(Find(WaitRow("UIRoot/UITxlSearchNameResult/List", "韩磊") + "/BtnCallPhone"));
    }

    [Fact]
    public void EmptyNameSearchesAreRejected()
    {
        LogIn("13700004003", "call-expert2");
        Do("click UIRoot/UIMainExpert/PanelBtns/BtnTxl");
        // Searching with the name input left empty raises the alert and opens no result screen.
        Do("click UIRoot/UITxl/BtnSearchName");
        Assert.Equal("查询名称不能为空", TextOf("Alert/Go/Tip"));
        Assert.False(UIManager.isShow("UITxlSearchNameResult"));

        // The first alert is dismissed so that the text read next belongs to the second alert.
        Do("click Alert/Go/Button");
        // UISearchExpertNew is shown directly rather than through a menu.
        UIManager.Show("UISearchExpertNew");
        Do("click UIRoot/UISearchExpertNew/BtnSearchName");
        Assert.Equal("查询名称不能为空", TextOf("Alert/Go/Tip"));
        Assert.False(UIManager.isShow("UISearchNameResult"));
    }
}
