/*
 * Runs one long PC-expert session against the server in a fixed order. The expert logs in through
 * UILoginPc, answers the engineer's call into the PC room, chats both ways, sends a library file,
 * files the case report on hangup, and finds the record again. The engineer side is played only
 * through Call requests to the server and stream messages fed into the RTC engine. Each step's
 * effect is checked on the screens and in the Store, and the step order matters. The call needs
 * both users logged in, chat needs the joined room, and the records lookup needs the assist saved
 * by the report.
 */
using System.Linq;
using agora_gaming_rtc;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The PC expert on a landscape screen, where Main runs as Platform.PC: answering a call into UIRoomMenuPC,
/// its chat both ways and file view, the case report UIExpertEvaluatePc and the records. The test
/// plays the engineer U2201 with calls to the server; this side is the expert E1201 (13700001201 / after123).
/// </summary>
public class JobsPcTests : AppTest
{
    /// <summary>
    /// Server keys carry the role suffix; Room and Files are path prefixes for the two PC screens.
    /// </summary>
    const string Expert = "E1201_001", Engineer = "U2201_002", Room = "UIRoot/UIRoomMenuPC/", Files = "UIRoot/UIFileViewPc/";

    public override void Dispose()
    {
        // The RTC engine is destroyed before the base cleanup, so the next test starts without
        // one.
        IRtcEngine.Destroy();
        base.Dispose();
    }

    [Fact]
    public void PcExpertAnswersChatsSendsAFileReportsTheCaseAndFindsTheRecord()
    {
        // Both users are logged out first, so each starts from a closed session.
        foreach (string user in new[] { Expert, Engineer }) Call("UserLogout", "uid=" + user);
        UIManager.Show("UILoginPc");
        Until(() => !UIManager.isShow("UIVersionCheck"), 10, "the version check");
        Do("type UIRoot/UILoginPc/PhoneNumber 13700001201");
        Do("type UIRoot/UILoginPc/PassWord after123");
        Do("click UIRoot/UILoginPc/LoginByPassWord");
        Until(() => UIManager.isShow("UIMainExpertPc"), 20, "the PC home");
        Host.RunFor(4);
        Call("UserLogin", "uid=" + Engineer);
        // StartCall answers with the room id in data, which later calls and the assist lookup use.
        string room = (string)Call("StartCall", "uid=" + Engineer + "&tid=" + Expert + "&callFlag=1&assistType=001&searchInfoJson={}")["data"];
        Until(() => UIManager.isShow("UIAnswerPc"), 10, "the call");
        Do("click UIRoot/UIAnswerPc/BtnAnswer");
        // The room counts as joined once the engine has a local uid above zero.
        Until(() => UIManager.isShow("UIRoomMenuPC") && IRtcEngine.QueryEngine()?.LocalUid > 0, 10, "the PC room");

        Do("type " + Room + "SendMessRoot/Mess 请检查液压泵压力");
        Do("click " + Room + "SendMessRoot/Send");
        Until(() => Find(Room + "Chat/Mask/List/ChatItem2(Clone)") != null, 5, "the message");
        // The expert's own message appears as ChatItem2, with its text wrapped in newlines.
        Assert.Equal("\n请检查液压泵压力\n", TextOf(Room + "Chat/Mask/List/ChatItem2(Clone)/Text"));
        // The engineer's answer comes as the id of the stored message.
        string id = (string)Call("SendTextAction", "uid=" + Engineer + "&roomId=" + room + "&textContent=钱进:压力正常")["data"]["F_Id"];
        // The stream message carries only the stored message's id. The app fetches the text, and
        // the shown line drops the sender's name before the colon.
        IRtcEngine.QueryEngine().OnStreamMessage(5001, 1, "T=16;F=" + id, 0);
        Until(() => Find(Room + "Chat/Mask/List").GetComponentsInChildren<Text>().Any(t => t.text == "\n压力正常\n"), 5, "the answer");

        Do("click " + Room + "More/Group/File");
        Until(() => Find(Files + "List1/Content/Templete0") != null, 10, "the library");
        // Opens the first library entry, then sends the file in the folder's second row once the
        // Confirm dialog is accepted.
        Do("click " + Files + "List1/Content/Templete0");
        Until(() => Find(Files + "List2/Content/Templete1/PanelFile/Send") != null, 10, "the folder");
        Do("click " + Files + "List2/Content/Templete1/PanelFile/Send");
        Do("click Confirm/Go/BtnConfirm");
        // The file counts as sent when a stream message starting with T=11;S=005 goes out.
        Until(() => IRtcEngine.QueryEngine().SentStreamMessages.Any(m => m.data.StartsWith("T=11;S=005")), 5, "the file sent");
        Do("click " + Files + "BtnClose");

        Do("click " + Room + "Hangup");
        // Hanging up opens the case report instead of returning home.
        Until(() => UIManager.isShow("UIExpertEvaluatePc"), 10, "the case report");
        Do("type UIRoot/UIExpertEvaluatePc/InputFaultModel SY75C");
        Do("type UIRoot/UIExpertEvaluatePc/InputVideoName 溢流阀调整");
        Do("click UIRoot/UIExpertEvaluatePc/BtnOk");
        Until(() => !UIManager.isShow("UIExpertEvaluatePc"), 5, "the report saved");
        // The newest assist of this room holds the fields typed into the report.
        JObject assist = Store.Assists.Last(a => (string)a["F_RoomId"] == room);
        Assert.Equal("SY75C", (string)assist["F_FaultModel"]);

        Do("click UIRoot/UIMainExpertPc/BtnAssistanceLog");
        Do("click UIRoot/UIAssistanceLogPc/PassiveButton");
        Until(() => Find("UIRoot/UIAssistanceLogPc/List/Content/Templete0") != null, 10, "the records");
        const string Row = "UIRoot/UIAssistanceLogPc/List/Content/Templete0/";
        // The passive tab lists the call with the report's order id and fault model.
        Assert.Equal((string)assist["F_AssistOrderId"], TextOf(Row + "TextId"));
        Assert.Equal("SY75C", TextOf(Row + "TextEquipmentType"));
    }
}
