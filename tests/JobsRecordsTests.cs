/*
 * Covers the features reached after a password login in an upright layout: the assistance records
 * with their rating and call-again actions, the standard check and its records, the QR
 * authenticity check, and video upload to a work order. Tests set up server state directly. They
 * add finished calls and check results to TestWorld.Server.Store or bring peers online over plain
 * HTTP, then read what the screens wrote back into the same objects. The Rows helpers list the
 * active rows of a UIList, skipping the template, and LogRow finds a record's row by its assist
 * order id. Upload waits run at real pace because that flow uses background threads.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs: assistance records, QR check, video upload, standard checks.</summary>
public class JobsRecordsTests : AppTest
{
    public JobsRecordsTests() : base(upright: true)
    {
    }

    /// <summary>
    /// Valid only after LogIn has filled DataManager.userInfo.
    /// </summary>
    static string Me => DataManager.userInfo.F_UniqueCode;

    /// <summary>Plays a peer that has logged in on another device (it is online and idle for calls).</summary>
    static void PeerOnline(string code, string name, string role)
    {
        // UpdateUserInfo creates or updates the peer from compact JSON, then UserLogin marks it
        // online; each reply must contain "success".
        using (var http = new System.Net.Http.HttpClient())
        {
            string api = TestWorld.Server.BaseUrl + "/InterfaceManage/DataCtrl/";
            string user = new JObject { ["F_UniqueCode"] = code, ["F_UserName"] = name, ["F_UserRole"] = role, ["F_MobilePhone"] = "13700005002" }.ToString(Newtonsoft.Json.Formatting.None);
            Assert.Contains("success", http.GetStringAsync(api + "UpdateUserInfo?userJson=" + Uri.EscapeDataString(user)).Result);
            Assert.Contains("success", http.GetStringAsync(api + "UserLogin?uid=" + code).Result);
        }
    }

    /// <summary>The group's seed users: the engineer (role 002) and the expert (role 001).</summary>
    static string NameOf(string role)
    {
        // Any role other than "002" maps to the expert's name, so the name follows the role and
        // not the code.
        return role == "002" ? "周强" : "吴刚";
    }

    /// <summary>A finished call kept by the server, as its rooms leave them (F_Status 3 = talked).</summary>
    static JObject AddRecord(string activeCode, string activeRole, string passiveCode, string passiveRole, string orderId)
    {
        // The room id is empty, so such records are found by F_AssistOrderId; the "A" prefix plus
        // a new id keeps each order id unique. The single participant is the passive side, whose
        // empty score the rating fills.
        var record = new JObject
        {
            ["F_Id"] = TestWorld.Server.Store.NewId(), ["F_RoomId"] = "", ["F_CallTypeId"] = "001", ["F_AssistOrderId"] = "A" + TestWorld.Server.Store.NewId(),
            ["F_OrderId"] = orderId, ["F_Status"] = 3, ["F_CallTime"] = 125, ["F_Hours"] = 0, ["F_CreatorTime"] = "2026-12-01 10:00:00",
            ["F_StartTalkTime"] = "2026-12-01 10:00:00", ["F_EndTalkTime"] = "2026-12-01 10:02:05",
            ["F_ActiveUniqueCode"] = activeCode, ["F_ActiveName"] = NameOf(activeRole), ["F_ActiveRole"] = activeRole, ["F_ActiveMobilePhone"] = "13700005001",
            ["F_PassiveUniqueCode"] = passiveCode, ["F_PassiveName"] = NameOf(passiveRole), ["F_PassiveRole"] = passiveRole, ["F_PassiveMobilePhone"] = "13700005002",
            ["F_AssistParticipantList"] = new JArray(new JObject
            {
                ["F_UserUniqueCode"] = passiveCode, ["F_UserName"] = NameOf(passiveRole), ["F_UserRole"] = passiveRole, ["F_MobilePhone"] = "13700005002", ["F_Score"] = "",
            }),
        };
        // Added straight to the server's list, so the app sees it only on its next fetch, which is
        // why tests wait for the row.
        TestWorld.Server.Store.Assists.Add(record);
        return record;
    }

    [Fact]
    public void RecordsRateCallAgainAndPlayVideo()
    {
        // A call on the order that the expert took, made on the server before this side logs in.
        PeerOnline("E5001_001", "吴刚", "001");
        // The engineer calls with order SRV20265001, and the expert accepts and leaves. The
        // server's own room flow therefore writes a talked record that this user rates later.
        Call("UserLogin", "uid=U5001_002");
        string call = "uid=U5001_002&tid=E5001_001&callFlag=1&assistType=001&orderDtoJson=" + Uri.EscapeDataString("{\"srvNo\":\"SRV20265001\"}")
            + "&searchInfoJson=" + Uri.EscapeDataString("{\"supportType\":\"001\",\"supportTypeSon\":\"002\",\"hoursNum\":\"1200\"}");
        string room = (string)Call("StartCall", call)["data"];
        Call("AcceptCall", "uid=E5001_001&roomId=" + room);
        Call("ExitRoom", "uid=E5001_001&roomId=" + room);
        JObject record = TestWorld.Server.Store.Assists.Last(a => (string)a["F_RoomId"] == room);
        LogIn("13700005001", "records-user");
        // A second call made by this user with no order, used to check that the rating form
        // resets.
        JObject other = AddRecord(Me, "002", "E5001_001", "001", "");
        bool linked = false;
        // Links a video to the order; the callback reports success asynchronously, hence the wait.
        JalvoriaServerManager.SetVoidPath("SRV20265001", "http://127.0.0.1/media/demo/a.mp4", (succ, obj) => linked = succ);
        Until(() => linked, 5, "a video linked to the order");

        UIManager.Show("UIAssistanceLog");
        Until(() => LogRow(record) != null, 10, "the record");
        Host.RunFrames(2);
        string row = "UIRoot/UIAssistanceLog/List/Content/" + LogRow(record).name + "/";
        // An unrated talked call reads as not finished. The engineer is not listed among the
        // experts, and the score button is there.
        Assert.Equal("未完结", TextOf(row + "Panel01/PanelStatus/TextStatus"));
        Assert.Equal("远程协助", TextOf(row + "Panel01/TextCallType"));
        Assert.Null(Find(row + "Panel05/Experts/U5001_002"));
        Assert.NotNull(Find(row + "Panel06/Panel6_1/OpenUpButton"));

        // Expanding the row reveals the video list, whose first entry opens the video viewer.
        Do("click " + row + "MaskUpButton");
        Do("click " + row + "Panel02/Panel2_9/StringListForVideo/Content/Templete0");
        Assert.True(UIManager.isShow("UIViewerVideo"));
        UIManager.Hide("UIViewerVideo");

        // A low score shows the comment box; the next rating opens at five stars with it hidden and empty.
        const string Rating = "UIRoot/UIEvaluationNew/Root/MainRoot/ExpertList/Expert(Clone)/";
        Do("click " + row + "Panel06/Panel6_1/OpenScoreButton");
        // The default five stars show no comment box.
        Assert.Null(Find(Rating + "InputField"));
        Do("click " + Rating + "UserInfo/StarRoot/Star2");
        Do("type " + Rating + "InputField 第二次讲解偏慢");
        Do("click UIRoot/UIEvaluationNew/Root/MainRoot/BtnRoot/UPLoad");
        // The rating is done when the server stamps F_ScoreTime; score "2" and the comment land on
        // the participant and the record.
        Until(() => record["F_ScoreTime"] != null, 5, "the rating");
        Assert.Equal("评分提交成功", TextOf("Alert/Go/Tip"));
        Assert.Equal("2", (string)record["F_AssistParticipantList"].Single()["F_Score"]);
        Assert.Equal("第二次讲解偏慢", (string)record["F_Description"]);
        // Reuses the row path built earlier, so it expects the refreshed list to keep the record
        // under the same row name.
        Until(() => LogRow(record) != null && TextOf(row + "Panel01/PanelStatus/TextStatus") == "完结", 10, "the rated record");
        Until(() => LogRow(other) != null, 10, "the other record");
        Do("click UIRoot/UIAssistanceLog/List/Content/" + LogRow(other).name + "/Panel06/Panel6_1/OpenScoreButton");
        Assert.Null(Find(Rating + "InputField"));
        Assert.Equal(2, Find("UIRoot/UIEvaluationNew/Root/MainRoot/ExpertList").transform.childCount);
        // Submitting untouched gives "5" and an empty description, showing the form did not keep
        // the earlier low score or comment.
        Do("click UIRoot/UIEvaluationNew/Root/MainRoot/BtnRoot/UPLoad");
        Until(() => other["F_ScoreTime"] != null, 5, "the other rating");
        Assert.Equal("5", (string)other["F_AssistParticipantList"].Single()["F_Score"]);
        Assert.Equal("", (string)other["F_Description"]);

        // Calling again starts a new assist with call type 003 that reuses the original assist
        // order id; refusing closes the call screen.
        Do("click " + row + "Panel05/Experts/E5001_001/Buttons/ButtonCallExpert");
        Assert.True(UIManager.isShow("UICall"));
        JObject again = TestWorld.Server.Store.Assists.Last();
        Assert.Equal("003", (string)again["F_CallTypeId"]);
        Assert.Equal((string)record["F_AssistOrderId"], (string)again["F_AssistOrderId"]);
        Do("click UIRoot/UICall/BtnRefuse");
    }

    /// <summary>The row of the records screen that shows the record, or null.</summary>
    static Transform LogRow(JObject record)
    {
        // Null while the list has not loaded or while the record sits on the other tab.
        return Rows("UIRoot/UIAssistanceLog/List/Content").FirstOrDefault(r => r.FindInChildren("TextId").GetComponent<Text>().text == (string)record["F_AssistOrderId"]);
    }

    [Fact]
    public void RecordStatusFollowsOutcomeRatingAndSide()
    {
        LogIn("13700005001", "records-user");
        // A set F_ScoreTime makes the record count as rated; F_Status 2 is a refused call.
        JObject rated = AddRecord(Me, "002", "E5001_001", "001", "");
        rated["F_ScoreTime"] = "2026-12-01 11:00:00";
        JObject refused = AddRecord(Me, "002", "E5001_001", "001", "");
        refused["F_Status"] = 2;
        // Here this user is the passive side, so the record shows only under the passive tab.
        JObject taken = AddRecord("E5001_001", "001", Me, "002", "");

        UIManager.Show("UIAssistanceLog");
        Until(() => LogRow(rated) != null && LogRow(refused) != null, 10, "the calls made");
        Host.RunFrames(2);
        // A rated call shows the done mark and no score button; a refused call has no score button
        // either.
        Assert.Equal("完结", LogRow(rated).FindInChildren("TextStatus").GetComponent<Text>().text);
        Assert.True(LogRow(rated).FindInChildren("ImgDone").gameObject.activeSelf);
        Assert.False(LogRow(rated).FindInChildren("OpenScoreButton").gameObject.activeInHierarchy);
        Assert.Equal("拒接", LogRow(refused).FindInChildren("TextStatus").GetComponent<Text>().text);
        Assert.False(LogRow(refused).FindInChildren("OpenScoreButton").gameObject.activeInHierarchy);
        Assert.Null(LogRow(taken));

        // Switching tabs swaps the lists, so made calls disappear.
        Do("click UIRoot/UIAssistanceLog/PassiveButton");
        Until(() => LogRow(taken) != null, 10, "the calls taken");
        Assert.Null(LogRow(rated));
        Assert.Equal("周强", LogRow(taken).FindInChildren("TextUser").GetComponent<Text>().text);
    }

    [Fact]
    public void StandardCheckUploadsReport()
    {
        LogIn("13700005001", "records-user");
        // The count before lets the wait detect a new result whatever earlier tests stored.
        int before = TestWorld.Server.Store.CheckResults.Count;
        UIManager.Show("UIStandardCheck");
        Until(() => Find("UIRoot/UIStandardCheck/ListBtns/Content/Templete0") != null, 10, "check list");
        Do("click UIRoot/UIStandardCheck/ListBtns/Content/Templete0/Btn");
        Assert.Equal("挖掘机日常点检", TextOf("UIRoot/UIStandardCheck_Search/TextType"));
        Do("type UIRoot/UIStandardCheck_Search/Input DEV-0001");
        Do("click UIRoot/UIStandardCheck_Search/BtnSearch");
        Until(() => UIManager.isShow("UIStandardCheck_Check"), 10, "check screen");
        const string Check = "UIRoot/UIStandardCheck_Check/";
        Host.RunFor(1);
        // The first check type has three steps, each needing a photo before Next.
        Assert.Equal("Step 1/3", TextOf(Check + "PanelStepInfo/TextStepName"));
        Do("click " + Check + "BtnPhoto");
        Do("click " + Check + "BtnNext");
        Do("click " + Check + "BtnPhoto");
        // Toggling ToggleNormal on step 2 marks it as an exception, as the stored "正常|异常|正常"
        // shows.
        Do("toggle " + Check + "PanelToggle/ToggleNormal");
        Do("type " + Check + "InputDesc 油位偏低");
        Do("click " + Check + "BtnNext");
        Do("click " + Check + "BtnPhoto");
        Do("click " + Check + "BtnUpload");
        Until(() => TestWorld.Server.Store.CheckResults.Count > before, 10, "the stored report");

        JObject stored = TestWorld.Server.Store.CheckResults.Last();
        Assert.Equal("DEV-0001", (string)stored["F_CheckDeviceNo"]);
        // Per-step values are joined with '|', one entry per step, so the single reason for step 2
        // reads "|油位偏低|", with empty entries for the normal steps.
        Assert.Equal("正常|异常|正常", (string)stored["F_StepStatus"]);
        Assert.Equal("|油位偏低|", (string)stored["F_StepExceptionReasons"]);
        Assert.Equal(3, ((string)stored["F_StepImagePaths"]).Split('|').Length);
        Until(() => Find("Alert/Go") != null, 5, "the result alert");
        Assert.Equal("上传成功", TextOf("Alert/Go/Tip"));
    }

    [Fact]
    public void CheckRefusesEmptyDeviceAndUnfinishedSteps()
    {
        LogIn("13700005001", "records-user");
        int before = TestWorld.Server.Store.CheckResults.Count;
        UIManager.Show("UIStandardCheck");
        Until(() => Find("UIRoot/UIStandardCheck/ListBtns/Content/Templete1") != null, 10, "check list");
        Do("click UIRoot/UIStandardCheck/ListBtns/Content/Templete1/Btn");
        // An empty device number is refused before the check screen opens.
        Do("click UIRoot/UIStandardCheck_Search/BtnSearch");
        Assert.Equal("检查内容不能为空", TextOf("Alert/Go/Tip"));
        Assert.False(UIManager.isShow("UIStandardCheck_Check"));

        Do("click Alert/Go/Button");
        Do("type UIRoot/UIStandardCheck_Search/Input CRANE-7");
        Do("click UIRoot/UIStandardCheck_Search/BtnSearch");
        Until(() => UIManager.isShow("UIStandardCheck_Check"), 10, "check screen");
        Host.RunFor(1);
        // The second check type has two steps.
        Assert.Equal("Step 1/2", TextOf("UIRoot/UIStandardCheck_Check/PanelStepInfo/TextStepName"));
        Do("click UIRoot/UIStandardCheck_Check/BtnPhoto");
        // Uploading after only one of the two steps is refused on the client.
        Do("click UIRoot/UIStandardCheck_Check/BtnUpload");
        Assert.Equal("点检未完成！", TextOf("Alert/Go/Tip"));
        // Two more seconds pass so a late upload would still show up in the count.
        Host.RunFor(2);
        Assert.Equal(before, TestWorld.Server.Store.CheckResults.Count);
    }

    [Fact]
    public void StandardCheckRecordsShowEachStep()
    {
        LogIn("13700005001", "records-user");
        // A stored result whose '|'-joined fields describe two steps; the empty first reason
        // belongs to the normal step.
        TestWorld.Server.Store.CheckResults.Add(new JObject
        {
            ["F_Id"] = TestWorld.Server.Store.NewId(), ["F_UniqueCode"] = Me, ["F_CheckCode"] = "CK-CRANE", ["F_CheckName"] = "起重机安全检查",
            ["F_CheckDeviceNo"] = "CRANE-9", ["F_CheckTime"] = "2026-12-01 09:00:00", ["F_StepImagePaths"] = "/Files/Check/a.jpg|/Files/Check/b.jpg",
            ["F_StepStatus"] = "正常|异常", ["F_StepExceptionReasons"] = "|钢丝绳断股",
        });
        UIManager.Show("UIStandardCheckLog");
        Until(() => Rows("UIRoot/UIStandardCheckLog/List/Content").Any(r => r.FindInChildren("TextCheckDeviceNo").GetComponent<Text>().text == "CRANE-9"), 10, "the record");
        Transform row = Rows("UIRoot/UIStandardCheckLog/List/Content").First(r => r.FindInChildren("TextCheckDeviceNo").GetComponent<Text>().text == "CRANE-9");
        Assert.Equal("起重机安全检查", row.FindInChildren("TextCheckName").GetComponent<Text>().text);
        Transform[] steps = Rows(row.FindInChildren("ListStep/Content"));
        Assert.Equal(2, steps.Length);
        // Each step row shows the normal or exception mark, and an exception row shows its reason.
        Assert.True(steps[0].Find("ImgNormal").gameObject.activeSelf);
        Assert.True(steps[1].Find("ImgException").gameObject.activeSelf);
        Assert.Equal("钢丝绳断股", steps[1].Find("Text").GetComponent<Text>().text);
        Assert.False(Find("UIRoot/UIStandardCheckLog/TextNoData") != null);
    }

    /// <summary>Holds a QR code made by CreatQR in front of the camera, then opens the scanner.</summary>
    static void ScanQr(string code)
    {
        // The 100x100 QR image is written to a PNG, and Host.WebCamImagePath points the scanner's
        // camera at that file, so the scanner must open after the file exists.
        RawImage picture = new GameObject("Picture").AddComponent<RawImage>();
        CreatQR.CreatQrToRaw(code, picture, new Vector2(100, 100));
        Host.WebCamImagePath = Path.Combine(Application.persistentDataPath, "qr.png");
        File.WriteAllBytes(Host.WebCamImagePath, ((Texture2D)picture.texture).EncodeToPNG());
        UIManager.Show("UIScan");
    }

    [Fact]
    public void ChecksPartIsGenuineByQr()
    {
        LogIn("13700005001", "records-user");
        // A known part code makes the scanner show the genuine result with the part's material
        // name.
        ScanQr("QR-SY75C-0001");
        Until(() => UIManager.isShow("UIScanProductResult"), 10, "the scan result");
        Assert.False(UIManager.isShow("UIScan"));
        Assert.NotNull(Find("UIRoot/UIScanProductResult/ImgReal"));
        Assert.Null(Find("UIRoot/UIScanProductResult/ImgFake"));
        Assert.Contains("materialName:小型挖掘机", TextOf("UIRoot/UIScanProductResult/TextDesc"));
    }

    [Fact]
    public void UnknownQrShowsFake()
    {
        LogIn("13700005001", "records-user");
        ScanQr("NOT-A-PART-0000");
        Until(() => UIManager.isShow("UIScanProductResult"), 10, "the scan result");
        Assert.NotNull(Find("UIRoot/UIScanProductResult/ImgFake"));
        Assert.Null(Find("UIRoot/UIScanProductResult/ImgReal"));
        Assert.Contains("未识别的二维码", TextOf("UIRoot/UIScanProductResult/TextDesc"));
        // From the unknown result, BtnGotoScan reopens the scanner.
        Do("click UIRoot/UIScanProductResult/BtnGotoScan");
        Assert.True(UIManager.isShow("UIScan"));
    }

    /// <summary>
    /// The video upload runs on real threads (HttpWebRequest, then a 5 s Task.Delay before the check), so the
    /// frames keep real pace meanwhile, as the loop does for pending IO.
    /// </summary>
    static void UntilRealTime(Func<bool> done, float seconds, string what)
    {
        // Raising PendingIO keeps the host loop at real pace; the finally lowers it even when
        // Until throws, so later tests are not left running in real time.
        Host.PendingIO++;
        try
        {
            Until(done, seconds, what);
        }
        finally
        {
            Host.PendingIO--;
        }
    }

    /// <summary>Opens the engineer's work orders and returns the row path of the one with the given number.</summary>
    static string OpenOrder(string srvNo, string videoPath)
    {
        // NextPath supplies what the file dialog returns, and an empty path acts as a cancelled
        // dialog.
        OpenFileDialogUtil.NextPath = () => videoPath;
        UIManager.Show("UIJiaGuaDingDan");
        Until(() => Find("UIRoot/UIJiaGuaDingDan/ListOrder/Templete0") != null, 10, "the work orders");
        Host.RunFrames(2);
        return "UIRoot/UIJiaGuaDingDan/ListOrder/Templete0/";
    }

    static string NewVideo()
    {
        string path = Path.Combine(Path.GetTempPath(), "records-" + Guid.NewGuid().ToString("N") + ".mp4");
        // The file is 64 KiB of patterned bytes plus 16 random bytes, 65552 in all. Each file's
        // MD5 therefore differs, and the stored path check can only match this upload.
        File.WriteAllBytes(path, Enumerable.Range(0, 64 * 1024).Select(i => (byte)(i * 7)).Concat(Guid.NewGuid().ToByteArray()).ToArray());
        return path;
    }

    [Fact]
    public void UploadsVideoToWorkOrder()
    {
        LogIn("13700005001", "records-user");
        string video = NewVideo();
        string row = OpenOrder("SRV20265001", video);
        Do("click " + row + "BtnUploadVideo");
        Assert.True(UIManager.isShow("UIUploadVideoToJalvoria"));
        Assert.Equal("订单 SRV20265001", TextOf("UIRoot/UIUploadVideoToJalvoria/TextId"));

        // The 30 seconds cover the request plus the 5-second delay before the app checks the
        // result.
        UntilRealTime(() => !UIManager.isShow("UIUploadVideoToJalvoria"), 30, "the upload");
        Assert.Equal("上传完成", TextOf("Alert/Go/Tip"));
        string md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(video)));
        string stored = null;
        Until(() => TestWorld.Server.Store.VideoPaths.TryGetValue("SRV20265001", out stored) && stored.Contains(md5), 5, "the stored video path");
        // The stored URL is the file's MD5 in upper-case hex under /media/demo/ on the test
        // server.
        Assert.Equal(TestWorld.Server.BaseUrl + "/media/demo/" + md5 + ".mp4", stored);
        Assert.False(SYVideoUpload.isUploadVideoToJalvoria);
    }

    [Fact]
    public void CancelledOrRefusedUploadStoresNothing()
    {
        LogIn("13700005001", "records-user");
        // An empty dialog path opens no upload screen and leaves the upload flag down.
        string row = OpenOrder("SRV20265001", "");
        Do("click " + row + "BtnUploadVideo");
        Assert.False(UIManager.isShow("UIUploadVideoToJalvoria"));
        Assert.False(SYVideoUpload.isUploadVideoToJalvoria);

        string video = NewVideo();
        OpenFileDialogUtil.NextPath = () => video;
        // A wrong secret on the upload component's config makes the video server refuse the
        // upload.
        UnityEngine.Object.FindObjectOfType<SYVideoUpload>()._configFile.videoJalvoriaServerSecretKey = "wrong-secret";
        Do("click " + row + "BtnUploadVideo");
        UntilRealTime(() => Find("Alert/Go") != null, 10, "the refused upload");
        Assert.Equal("上传失败", TextOf("Alert/Go/Tip"));
        Assert.False(UIManager.isShow("UIUploadVideoToJalvoria"));
        Assert.False(SYVideoUpload.isUploadVideoToJalvoria);
        string md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(video)));
        // No stored video path carries this file's hash.
        Assert.DoesNotContain(TestWorld.Server.Store.VideoPaths.Values, v => v.Contains(md5));
    }

    /// <summary>The active rows a UIList made under a container.</summary>
    static Transform[] Rows(string container)
    {
        GameObject go = Find(container);
        // A missing container gives an empty array instead of null, so callers can use Any and
        // Length directly.
        return go == null ? new Transform[0] : Rows(go.transform);
    }

    static Transform[] Rows(Transform container)
    {
        // Keeps active children only and skips the one named "Templete", which serves as the
        // list's template.
        return Enumerable.Range(0, container.childCount).Select(container.GetChild).Where(t => t.gameObject.activeSelf && t.name != "Templete").ToArray();
    }
}
