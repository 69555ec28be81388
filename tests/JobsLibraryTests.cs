/*
 * Checks the file libraries, the PDF, video and image viewers, the AI chat and the statistics
 * screens against the in-process server. Each test logs in through the login chain's service calls
 * instead of the login screen. It then opens its screen with UIManager.Show and clicks through it
 * with AppTest's Do, Until, Find and TextOf. Statistics tests first replace this group's call
 * records in Store.Assists with a known set, so the counts, minutes and percentages shown can be
 * asserted exactly.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Paroxe.PdfRenderer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>
/// Libraries, viewers, AI chat and statistics, from UIManager.Show of the job's
/// screen against the in-process server. Seed users of this group: expert E3501 (13700009501 / lib-expert),
/// engineer U3501 (13700009502 / lib-user).
/// </summary>
public class JobsLibraryTests : AppTest
{
    /// <summary>
    /// Server unique codes of the seed expert and engineer, used by the login check and the stored
    /// call records.
    /// </summary>
    const string Expert = "E3501_001", Engineer = "U3501_002";
    /// <summary>
    /// Path prefixes of the file view and the AI chat screens under UIRoot.
    /// </summary>
    const string FileView = "UIRoot/UIFileView/", Chat = "UIRoot/UIAIChat/";

    /// <summary>Waits for a service call's callback and tells whether it succeeded.</summary>
    static bool Call(Action<Action<bool, object>> request, string what)
    {
        // Null until the callback runs, so Until can tell "no answer yet" from a failed answer.
        bool? ok = null;
        // Only the success flag is kept, and the callback's data is dropped.
        request((succ, data) => ok = succ);
        Until(() => ok != null, 10, what);
        return ok.Value;
    }

    /// <summary>The login chain's service calls (UILoginBase): the portal's password login and token refresh, then the server's login check.</summary>
    static void LogIn(string phone, string password, string uniqueCode)
    {
        TokenData token = null;
        // The callback's data is kept only if it is a TokenData. A failed login therefore leaves
        // token null and the wait runs out.
        JalvoriaServerManager.LoginByEvi(phone, password, (succ, data) => token = data as TokenData);
        Until(() => token != null, 10, "the password login");
        // The returned refresh token is deciphered with the manager's AES key and set before
        // RefToken is called.
        JalvoriaServerManager.mRefreshToken = EncryptDecipherTool.Decipher(token.refreshToken, JalvoriaServerManager.mAESKey);
        Assert.True(Call(JalvoriaServerManager.RefToken, "the portal token"));
        // The login check runs after userInfo is replaced by a record holding only this group
        // user's unique code.
        DataManager.userInfo = new UserInfo { F_UniqueCode = uniqueCode };
        Assert.True(Call(ServerManager.UserCheckLogin, "the login check"));
    }

    static void LogInEngineer()
    {
        LogIn("13700009502", "lib-user", Engineer);
    }

    static void LogInExpert()
    {
        LogIn("13700009501", "lib-expert", Expert);
    }

    /// <summary>The row of the list shown now (the file view slides between List1 and List2).</summary>
    static GameObject Row(string list, int index)
    {
        // Rows are named Templete plus their index, so List2 with index 1 gives
        // List2/Content/Templete1. Find returns null when that row is not drawn.
        return Find(FileView + list + "/Content/Templete" + index);
    }

    static string AlertText()
    {
        return Find("Alert/Go/Tip").GetComponent<Text>().text;
    }

    /// <summary>The messages of the AI chat, in order.</summary>
    static Transform[] Messages()
    {
        // Children of the list content in hierarchy order, user and AI messages alike.
        return Find(Chat + "ListMsg/Content").transform.Cast<Transform>().ToArray();
    }

    static string Say(Transform message, string text)
    {
        // Reads a named text under the message bubble, such as Text1 or Text2.
        return message.Find("ImgMsgBg/" + text).GetComponent<Text>().text;
    }

    /// <summary>A finished or refused call of the engineer to the expert, stored today as the server records it.</summary>
    static void AddCall(int status, int seconds, string callType, string supportType = "")
    {
        // Both ids are fresh, so each added call is its own room. The record is stamped with the
        // store's current time, so it counts for today, this month and this year.
        Store.Assists.Add(new JObject
        {
            ["F_Id"] = Store.NewId(), ["F_RoomId"] = Store.NewId(), ["F_CallTypeId"] = callType, ["F_SupportType"] = supportType,
            ["F_Status"] = status, ["F_CallTime"] = seconds, ["F_CreatorTime"] = StubServer.Store.Now(),
            ["F_ActiveUniqueCode"] = Engineer, ["F_PassiveUniqueCode"] = Expert, ["F_AssistParticipantList"] = new JArray(),
        });
    }

    /// <summary>This group's users' records: three calls served today (one grabbed), 17 minutes in all, and one refused.</summary>
    static void StoreCalls()
    {
        // Earlier records of the two users are removed first, so the charts count only the four
        // added here.
        Store.Assists.RemoveAll(a => (string)a["F_PassiveUniqueCode"] == Expert || (string)a["F_ActiveUniqueCode"] == Engineer);
        // Status 3 marks a served call and 2 a refused one. The served seconds, 600 + 300 + 120,
        // make 1020, shown as 17 minutes. Two served calls have support type 001 and one has 002,
        // giving the 66.7% / 33.3% pie, and three of four calls served give 75% / 25%.
        AddCall(3, 600, "001", "001");
        AddCall(3, 300, "002", "001");
        AddCall(3, 120, "001", "002");
        AddCall(2, 0, "001");
    }

    /// <summary>The value shown on today's bar of a chart.</summary>
    static string TodayBar(string chart)
    {
        // Bars are named by day of the month, so today's bar is Content/<day>. The result is null
        // until the chart is drawn.
        GameObject bar = Find(chart + "/Bars/Content/" + DateTime.Today.Day);
        return bar == null ? null : bar.transform.Find("ValueText").GetComponent<Text>().text;
    }

    /// <summary>The texts under an object, in order (a pie's legend or its percentages).</summary>
    static string[] Texts(string path)
    {
        // Only active Text components are collected, in hierarchy order.
        return Find(path).GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
    }

    [Fact]
    public void OpensAFolderOfTheKnowledgeBaseAndReadsItsPdf()
    {
        LogInEngineer();
        // The view type picks the library, and ZhiShiKu shows the knowledge base title.
        UIManager.Show(UIFileView.NAME, UIFileViewType.ZhiShiKu);
        Until(() => Row("List1", 0) != null, 10, "the root folders");
        Assert.Equal("企业知识库", TextOf(FileView + "TextTitle"));
        Assert.Equal("维修手册", TextOf(FileView + "List1/Content/Templete0/PanelFolder/TextFolderName"));

        // Opening a folder draws its content in List2, and BtnPre appears to go back.
        Do("click " + FileView + "List1/Content/Templete0");
        Assert.Equal("液压系统", TextOf(FileView + "List2/Content/Templete0/PanelFolder/TextFolderName"));
        Assert.Equal("SY75C保养手册", TextOf(FileView + "List2/Content/Templete1/PanelFile/TextFileName"));
        Assert.NotNull(Find(FileView + "BtnPre"));

        // The first click downloads, the second opens the viewer.
        Do("click " + FileView + "List2/Content/Templete1");
        // The download is complete when the row's file mask fill reaches 1.
        Until(() => Row("List2", 1).transform.Find("PanelFile/ImgFileMask").GetComponent<Image>().fillAmount == 1, 10, "the download");
        Do("click " + FileView + "List2/Content/Templete1");
        Assert.True(UIManager.isShow(UIViewerPdf.NAME));
        PDFViewer pdf = Find("UIRoot/UIViewerPdf/PdfView").GetComponent<PDFViewer>();
        Assert.True(pdf.IsLoaded);
        // The viewer holds the same bytes the server served for the file.
        Assert.Equal(Store.ServeFile("/Files/Material/manual.pdf").Data, pdf.DataBuffer);
    }

    [Fact]
    public void PlaysACaseVideoFromTheVideoLibrary()
    {
        LogInEngineer();
        UIManager.Show(UIFileView.NAME, UIFileViewType.ShiPinKu);
        Until(() => Row("List1", 0) != null, 10, "the root folders");
        Assert.Equal("视频案例库", TextOf(FileView + "TextTitle"));
        Do("click " + FileView + "List1/Content/Templete0");
        Assert.Equal("发动机拆装", TextOf(FileView + "List2/Content/Templete0/PanelFile/TextFileName"));

        // A video file starts playing as soon as it is opened, from its server URL.
        Do("click " + FileView + "List2/Content/Templete0");
        VideoPlayer player = Find("UIRoot/UIViewerVideo/PanelVideo/VideoPlayer").GetComponent<VideoPlayer>();
        Assert.Equal(TestWorld.Server.BaseUrl + "/Files/Video/engine.mp4", player.url);
        Assert.True(player.isPlaying);
        // The play button is hidden while the video plays. A click on the player pauses it and
        // brings the button back.
        Assert.Null(Find("UIRoot/UIViewerVideo/PanelVideo/BtnPlay"));
        Do("click UIRoot/UIViewerVideo/PanelVideo/VideoPlayer");
        Assert.False(player.isPlaying);
        Do("click UIRoot/UIViewerVideo/PanelVideo/BtnPlay");
        Assert.True(player.isPlaying);
        // Leaving the viewer also stops playback.
        Do("click UIRoot/UIViewerVideo/BtnBack");
        Assert.False(UIManager.isShow(UIViewerVideo.NAME));
        Assert.False(player.isPlaying);
    }

    [Fact]
    public void FileViewSearchesFilesWarnsOfEmptyFoldersAndFailedDownloads()
    {
        LogInEngineer();
        UIManager.Show(UIFileView.NAME, UIFileViewType.ZhiShiKu);
        Until(() => Row("List1", 1) != null, 10, "the root folders");
        // An empty search and a search with no match each raise their own alert.
        Do("click " + FileView + "BtnSearch");
        Assert.Equal("搜索条件不能为空", AlertText());
        Do("type " + FileView + "InputSearch 电路图");
        Do("click " + FileView + "BtnSearch");
        Assert.Equal("没有找到文件", AlertText());

        // Search finds files only, in every folder; Back returns to the folder it was made from.
        Do("type " + FileView + "InputSearch 液压");
        Do("click " + FileView + "BtnSearch");
        Assert.Equal("液压原理图", TextOf(FileView + "List2/Content/Templete0/PanelFile/TextFileName"));
        Assert.Equal("液压油规格表", TextOf(FileView + "List2/Content/Templete1/PanelFile/TextFileName"));
        // Only the two files match, and the 液压系统 folder is not listed. Results go to List2.
        Assert.Null(Row("List2", 2));
        // BtnPre from the results returns to the root, where no back button is left.
        Do("click " + FileView + "BtnPre");
        Assert.Equal("维修手册", TextOf(FileView + "List1/Content/Templete0/PanelFolder/TextFolderName"));
        Assert.Null(Find(FileView + "BtnPre"));

        // The second root folder is empty: the alert shows and the root list stays in place.
        Do("click " + FileView + "List1/Content/Templete1");
        Assert.Equal("目录为空", AlertText());
        Assert.NotNull(Row("List1", 0));

        // A file the server no longer has: the download fails and the next click tries again.
        Do("click " + FileView + "List1/Content/Templete0");
        Do("click " + FileView + "List2/Content/Templete0");
        Do("click " + FileView + "List1/Content/Templete1");
        Assert.Equal("液压油规格表", TextOf(FileView + "List1/Content/Templete1/PanelFile/TextFileName"));
        Do("click " + FileView + "List1/Content/Templete1");
        // The failed download raises an alert and does not open the PDF viewer.
        Until(() => Find("Alert/Go") != null && AlertText() == "文件下载失败", 10, "the failed download");
        Assert.False(UIManager.isShow(UIViewerPdf.NAME));
        Do("click Alert/Go/Button");
        Assert.Null(Find("Alert/Go"));
        // A fresh click after dismissing the alert tries the download again, and it fails the same
        // way.
        Do("click " + FileView + "List1/Content/Templete1");
        Until(() => Find("Alert/Go") != null, 10, "the second failed download");
        Assert.Equal("文件下载失败", AlertText());
    }

    [Fact]
    public void FolderPickerListsFoldersOnlyAndReportsThePickOrNone()
    {
        LogInExpert();
        var picks = new System.Collections.Generic.List<object>();
        Action<object> listener = o => picks.Add(o);
        // The picker reports through this event, and the listener collects every payload.
        EventCenter.AddEventListener("Select_Video_Upload_Folder", listener);
        try
        {
            // ShiPinKuFolder opens the video library as a folder picker.
            UIManager.Show(UIFileView.NAME, UIFileViewType.ShiPinKuFolder);
            Until(() => Row("List1", 0) != null, 10, "the root folders");
            Assert.Equal("选择视频案例目录", TextOf(FileView + "TextTitle"));
            Do("click " + FileView + "List1/Content/Templete0");
            // Opening the empty folder only raises an alert, so the row stays in place to be
            // picked with its BtnSelect.
            Assert.Equal("目录为空", AlertText());
            Do("click " + FileView + "List1/Content/Templete0/PanelFolder/BtnSelect");
            // A pick sends the folder's FileData and closes the view.
            Assert.False(UIManager.isShow(UIFileView.NAME));

            UIManager.Show(UIFileView.NAME, UIFileViewType.ShiPinKuFolder);
            Until(() => Row("List1", 0) != null, 10, "the root folders");
            // Closing without a pick still sends the event, with null.
            Do("click " + FileView + "BtnClose");
            Assert.Equal(2, picks.Count);
            Assert.Equal("V01", (picks[0] as FileData).FID);
            Assert.Null(picks[1]);
        }
        finally
        {
            // The listener is removed even when an assertion fails, so later tests add nothing to
            // this list.
            EventCenter.RemoveEventListener("Select_Video_Upload_Folder", listener);
        }
    }

    [Fact]
    public void AsksTheAIAndReadsItsAnswer()
    {
        LogInEngineer();
        UIManager.Show(UIAIChat.NAME);
        Do("type " + Chat + "InputStr 液压泵有异响");
        // Sending adds the user's own message, then the AI's answer when it arrives.
        Do("click " + Chat + "BtnSend");
        Until(() => Messages().Length == 2, 10, "the answer");
        Transform[] m = Messages();
        Assert.Equal("冯磊", m[0].Find("TextName").GetComponent<Text>().text);
        Assert.Equal("液压泵有异响", Say(m[0], "Text1"));
        Assert.Equal("AI小蜜蜂", m[1].Find("TextName").GetComponent<Text>().text);
        Assert.StartsWith("液压系统异响多由油位过低", Say(m[1], "Text1"));
        // The answer is written to both Text1 and Text2.
        Assert.Equal(Say(m[1], "Text1"), Say(m[1], "Text2"));
        // The input is cleared after sending.
        Assert.Equal("", Find(Chat + "InputStr").GetComponent<InputField>().text);
    }

    [Fact]
    public void AIChatSendsNothingEmptyFollowsRelatedLinksAndDownloadsPictureAnswers()
    {
        LogInEngineer();
        UIManager.Show(UIAIChat.NAME);
        int before = Messages().Length;
        // With nothing typed, sending adds no message even after a second of host time.
        Do("click " + Chat + "BtnSend");
        Host.RunFor(1);
        Assert.Equal(before, Messages().Length);

        // A "relatelist" notice lists its questions as links; a clicked link is asked without being echoed.
        Do("type " + Chat + "InputStr 保养周期");
        Do("click " + Chat + "BtnSend");
        Until(() => Messages().Length == before + 2, 10, "the answer");
        string answer = Say(Messages()[before + 1], "Text1");
        Assert.Contains("您可能还想问：", answer);
        // Related questions come back as anchor tags whose href is the question text.
        Assert.Contains("<a href=原理图在哪里>原理图在哪里</a>", answer);
        // The link's click handler is invoked directly with the question, as a click on that part
        // of the text would.
        Messages()[before + 1].Find("ImgMsgBg/Text1").GetComponent<HyperlinkText>().onHrefClick.Invoke("原理图在哪里");

        // A picture answer is downloaded into its row; a click on it opens the image viewer.
        Until(() => Messages().Length == before + 3, 10, "the picture answer");
        Transform picture = Messages()[before + 2];
        Assert.Equal("diagram.png", picture.Find("TextImgName").GetComponent<Text>().text);
        // The picture row reports its download state in TextLoadState.
        Until(() => picture.Find("TextLoadState").GetComponent<Text>().text == "下载完成，点击查看", 10, "the download");
        Do("click " + Chat + "ListMsg/Content/" + picture.name + "/BtnItem");
        Assert.True(UIManager.isShow(UIViewerImage.NAME));
        Sprite sprite = Find("UIRoot/UIViewerImage/Scroll/Btn").GetComponent<Image>().sprite;
        // LoadImage resizes the 2x2 texture to the served image, whose width the viewer's sprite
        // must match.
        Texture2D served = new Texture2D(2, 2);
        served.LoadImage(Store.ServeFile("/Files/Images/diagram.png").Data);
        Assert.Equal(served.width, sprite.texture.width);
        // A picture answer opens the image viewer with no text panel.
        Assert.Null(Find("UIRoot/UIViewerImage/PanelText"));
    }

    [Fact]
    public void ShowsTheExpertsStatisticsOfTheStoredCalls()
    {
        StoreCalls();
        LogInExpert();
        UIManager.Show(UIDataAnalysisExpert.NAME);
        const string ui = "UIRoot/UIDataAnalysisExpert/";
        // The wait covers both the bars and the month totals.
        Until(() => TodayBar(ui + "ServeTime") != null && TextOf(ui + "OverAll/MonthPanel/MonthScore/WText") != "", 10, "the charts");
        // The totals are three served calls, one grabbed, and 1020 s shown as 17 minutes.
        Assert.Equal("3", TextOf(ui + "OverAll/MonthPanel/MonthScore/WText"));
        Assert.Equal("1", TextOf(ui + "OverAll/MonthPanel/MonthCount/WText"));
        Assert.Equal("17", TextOf(ui + "OverAll/MonthPanel/MonthTime/WText"));
        Assert.Equal("分钟", TextOf(ui + "OverAll/MonthPanel/MonthTime/Unit"));
        Assert.Equal("3", TodayBar(ui + "ServeCount"));
        Assert.Equal("17", TodayBar(ui + "ServeTime"));
        // The day view has one bar per day of the current month.
        Assert.Equal(DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month), Find(ui + "ServeCount/Bars/Content").transform.childCount);
        // Legend and percentage texts come in hierarchy order, so each pair lines up by position.
        Until(() => Texts(ui + "ServeType/Tips").Length == 2 && Texts(ui + "CallSuccess/Tips").Length == 2, 10, "the pies");
        Assert.Equal(new[] { "技术支持", "服务支持" }, Texts(ui + "ServeType/Tips"));
        Assert.Equal(new[] { "66.7%", "33.3%" }, Texts(ui + "ServeType/PieData"));
        Assert.Equal(new[] { "成功", "失败" }, Texts(ui + "CallSuccess/Tips"));
        Assert.Equal(new[] { "75.0%", "25.0%" }, Texts(ui + "CallSuccess/PieData"));

        // The PC expert home's panel of the same charts, on its own object, as UIMainExpertPc sets it up.
        GameObject home = Resources.Load<GameObject>(UIMainExpertPc.NAME);
        // A copy of the PC home's PanelDataAnalysis is made on its own, outside any shown screen,
        // and the panel component is added to it.
        GameObject panel = UnityEngine.Object.Instantiate(home.transform.Find("PanelDataAnalysis").gameObject);
        PanelDataAnalysisPc pc = panel.AddComponent<PanelDataAnalysisPc>();
        // Init is called before UpdateExpertData. The PC charts put day bars under Scroll/Content
        // instead of Bars/Content.
        pc.Init();
        pc.UpdateExpertData();
        Until(() => Find("PanelDataAnalysis(Clone)/ServeCount/Scroll/Content/" + DateTime.Today.Day) != null, 10, "the PC charts");
        Assert.Equal("3", TextOf("PanelDataAnalysis(Clone)/OverAll/MonthPanel/MonthScore/WText"));
        Assert.Equal("17", TextOf("PanelDataAnalysis(Clone)/OverAll/MonthPanel/MonthTime/WText"));
        Assert.Equal("3", TextOf("PanelDataAnalysis(Clone)/ServeCount/Scroll/Content/" + DateTime.Today.Day + "/ValueText"));
    }

    [Fact]
    public void ShowsTheEngineersStatisticsOfTheStoredCalls()
    {
        StoreCalls();
        LogInEngineer();
        UIManager.Show(UIDataAnalysisUser.NAME);
        const string ui = "UIRoot/UIDataAnalysisUser/";
        // These are the same four records seen from the engineer's side: three served calls, 17
        // minutes, and the refused call counted as 1.
        Until(() => TodayBar(ui + "RefusedCount") != null && TextOf(ui + "OverAll/MonthPanel/MonthSupportCount/WText") != "", 10, "the charts");
        Assert.Equal("3", TextOf(ui + "OverAll/MonthPanel/MonthSupportCount/WText"));
        Assert.Equal("1", TextOf(ui + "OverAll/MonthPanel/MonthVisitCount/WText"));
        Assert.Equal("17", TextOf(ui + "OverAll/MonthPanel/MonthServedTime/WText"));
        Assert.Equal("3", TodayBar(ui + "SupportCount"));
        Assert.Equal("1", TodayBar(ui + "SVCount"));
        Assert.Equal("17", TodayBar(ui + "ServedTime"));
        Assert.Equal("3", TodayBar(ui + "ServedCount"));
        Assert.Equal("1", TodayBar(ui + "RefusedCount"));
    }

    [Fact]
    public void StatisticsSwitchToMonthsAndYearsAndScaleLongTimes()
    {
        StoreCalls();
        // One more served call of 700000 s brings the total to 701020 s, or 11683.67 minutes. The
        // bar shows this as 11683.7, and the month total, after switching units, as the whole
        // hours 194.
        AddCall(3, 700000, "001", "001");
        LogInExpert();
        UIManager.Show(UIDataAnalysisExpert.NAME);
        const string ui = "UIRoot/UIDataAnalysisExpert/";
        Until(() => TodayBar(ui + "ServeTime") != null && TextOf(ui + "OverAll/MonthPanel/MonthTime/WText") != "", 10, "the charts");
        // 11683 minutes are shown in hours; the axis of a five-digit chart counts in steps of 6e3 up to its top, 12e3.
        Assert.Equal("194", TextOf(ui + "OverAll/MonthPanel/MonthTime/WText"));
        Assert.Equal("小时", TextOf(ui + "OverAll/MonthPanel/MonthTime/Unit"));
        Assert.Equal("11683.7", TodayBar(ui + "ServeTime"));
        Assert.Equal(new[] { "0", "6e3", "12e3" }, new[] { "Y0", "Y1", "Y2" }.Select(y => TextOf(ui + "ServeTime/Axis/" + y)));

        string bars = ui + "ServeCount/Bars/Content";
        // The month view has twelve bars, and today's month holds the four served calls.
        Do("click " + ui + "ServeCount/MonthBtn");
        Until(() => Find(bars).transform.childCount == 12, 10, "the months");
        Assert.Equal("4", TextOf(bars + "/" + DateTime.Today.Month + "/ValueText"));
        // The year view has one bar, named by the current year.
        Do("click " + ui + "ServeCount/YearBtn");
        Until(() => Find(bars).transform.childCount == 1, 10, "the years");
        Assert.Equal("4", TextOf(bars + "/" + DateTime.Today.Year + "/ValueText"));
    }
}
