/*
 * Drives the app's login flows from the first scene. Each test clicks and types through the
 * AppTest helpers and waits with Until for a screen or alert. It then checks both what the screens
 * show and what the in-process server's Store recorded for the user. Small helpers wrap the
 * recurring steps: getting login past its version check, filling the password form, reading the
 * current alert, sealing a refresh token with the client's AES key, and reading the device code
 * out of the PC screen's QR image. Some tests edit the seeded update record, the auth code or the
 * heartbeat intervals, and they rely on Dispose writing back the values captured when the test
 * object is built.
 */
using System.IO;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using StubServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Login group: version check, password / partner token / QR logins, the chain after the
/// token, roles, logout, heartbeat and consent, driven from the first scene against the in-process server.
/// Users: 13700007001 expert E7001, 13700007002 engineer U7001, 13700007003 expert with a second role B7001.
/// </summary>
public class JobsLoginTests : AppTest
{
    // What a test may change in the shared server and the project statics, put back afterwards (the player resets the screen).
    readonly JToken _appUpdate = Store.Seed["appUpdate"].DeepClone();
    /// <summary>
    /// Captured so GivesUpAfterTheTokenRefreshIsRefusedTwice can overwrite credentials.authCode and
    /// still leave the next test the seeded value.
    /// </summary>
    readonly string _authCode = Store.Cred("authCode");
    /// <summary>
    /// Dispose restores these three statics by index 0, 1, 2 in this same order, so the array and
    /// the restore lines must stay in step.
    /// </summary>
    readonly float[] _intervals = { Config.Time_HeartBeat, Config.Time_Get_ExpertList_HeartBeat, Config.Time_Get_PreemptUserList_HeartBeat };

    public override void Dispose()
    {
        // Putting back the whole cloned node undoes every field a test changed at once, such as
        // F_AppVersion, F_AppUrl or F_ForceUpdate.
        Store.Seed["appUpdate"] = _appUpdate;
        Store.Seed["credentials"]["authCode"] = _authCode;
        Config.Time_HeartBeat = _intervals[0];
        Config.Time_Get_ExpertList_HeartBeat = _intervals[1];
        Config.Time_Get_PreemptUserList_HeartBeat = _intervals[2];
        // The server and statics are restored first, so the base cleanup runs against seeded
        // state.
        base.Dispose();
    }

    /// <summary>
    /// The screen's shape decides the layout the app picks. With this portrait size the expert
    /// lands on UIMainExpert. Tests that skip it, or set 1920x1080, get the PC screens such as
    /// UIMainExpertPc.
    /// </summary>
    static void Portrait()
    {
        Screen.width = 1080;
        Screen.height = 1920;
    }

    /// <summary>The start's stress-test screen opens login, which runs its version check first.</summary>
    static void OpenLogin(string screen = "UILogin")
    {
        // The default name is reached the way a user would, through the stress-test start button;
        // any other screen name is shown directly.
        if (screen == "UILogin") Do("click UIRoot/UIStressTesting/StartTest");
        else UIManager.Show(screen);
        // Login inputs are driven only after the version-check screen has gone, otherwise clicks
        // could land while the check still covers the screen.
        Until(() => UIManager.isShow(screen) && !UIManager.isShow(UIVersionCheck.NAME), 20, "the version check");
    }

    /// <summary>
    /// With agree false the consent toggle is left untouched, so the result depends on its current
    /// state; the second login in SingleRolesCannotSwitch relies on it still being ticked.
    /// </summary>
    static void LogIn(string phone, string password, bool agree = true)
    {
        Do("type UIRoot/UILogin/PhoneNumber " + phone);
        Do("type UIRoot/UILogin/PassWord " + password);
        if (agree) Do("toggle UIRoot/UILogin/PrivacyToggle");
        // Nothing waits here; each caller waits for the screen or alert its case expects.
        Do("click UIRoot/UILogin/LoginByPassWord");
    }

    static string AlertText()
    {
        // Returns null while no alert is up, so callers can poll it.
        return Find("Alert/Go") != null ? TextOf("Alert/Go/Tip") : null;
    }

    static void UntilAlert(string text)
    {
        // Matches by prefix so an alert that adds lines after the expected text still counts;
        // AlertText is read twice, once for the null check and once for the text.
        Until(() => AlertText() != null && AlertText().StartsWith(text), 20, "alert " + text);
    }

    static JObject User(string uid)
    {
        // The key is the user code plus the role the session runs as, for example E7001_001 for
        // the expert role and B7001_002 for the engineer role of the double-role account.
        return Store.Users[uid];
    }

    static Main TheMain()
    {
        // Used to call GetLoginTokenFromNative directly and see its synchronous effect without
        // going through the send command.
        return GameObject.Find("Main").GetComponent<Main>();
    }

    static string SealedToken(string userCode)
    {
        // Issues a refresh token in the store and encrypts it with the client's AES key, the form
        // both the partner app and the QR hand-over deliver.
        return EncryptDecipherTool.Encrypt(Store.IssueRefreshToken(userCode), JalvoriaServerManager.mAESKey);
    }

    /// <summary>The device code the PC login screen shows in its QR image, once it shows one other than the given.
    /// The image is read as the pure code it is: a search for finder patterns misses about one random code in 200.</summary>
    static string ScanQr(string other = null)
    {
        string code = null;
        // ZXing decodes the texture read back from the RawImage, with no camera involved.
        var reader = new ZXing.BarcodeReader { Options = { PureBarcode = true } };
        Until(() =>
        {
            Texture2D tex = Find("UIRoot/UILoginPc/RawImgQR").GetComponent<RawImage>().texture as Texture2D;
            // Until the first code arrives the texture may be null or not a Texture2D, and a null
            // result keeps the loop polling.
            ZXing.Result result = tex == null ? null : reader.Decode(tex.GetPixels32(), tex.width, tex.height);
            // The QR payload is JSON, and only its deviceCode is used.
            code = result == null ? null : (string)JObject.Parse(result.Text)["deviceCode"];
            // Passing the previous code makes the poll wait until the screen has replaced it,
            // which is how a refresh after a refusal is detected.
            return code != null && code != other;
        }, 10, "a QR code");
        return code;
    }

    /// <summary>The phone app that scanned the code hands its (sealed) refresh token over.</summary>
    static void UploadToken(string deviceCode, string userCode)
    {
        // Calls UploadQrData as the scanning phone would. The sealed token is escaped because it
        // may hold characters reserved in a query string.
        string url = TestWorld.Server.BaseUrl + "/InterfaceManage/DataCtrl/UploadQrData?deviceCode=" + deviceCode
            + "&refreshToken=" + System.Uri.EscapeDataString(SealedToken(userCode));
        using (HttpClient http = new HttpClient())
        {
            // The raw JSON must contain result 1, meaning the server took the hand-over; .Result
            // blocks the test thread until the reply arrives.
            Assert.Contains("\"result\":1", http.GetStringAsync(url).Result);
        }
    }

    [Fact]
    public void OffersTheNewVersionAndDownloadsIt()
    {
        // Raising the seeded version makes the check offer an update, as the Confirm dialog that
        // follows shows.
        Store.Seed["appUpdate"]["F_AppVersion"] = "9.0.0";
        // The package is expected beside the Assets folder, named after the offered version. It is
        // deleted first so that File.Exists proves a fresh download, and again at the end.
        string zip = Path.Combine(Path.GetDirectoryName(Application.dataPath), "安装包_9.0.0.zip");
        File.Delete(zip);
        Do("click UIRoot/UIStressTesting/StartTest");
        Until(() => Find("Confirm/Go") != null, 20, "the update offer");
        Assert.Equal("检测到新版本，是否下载安装?\n修复已知问题", TextOf("Confirm/Go/Tip"));
        Do("click Confirm/Go/BtnConfirm");
        Until(() => File.Exists(zip), 20, "the package");
        Assert.Equal("下载完成", TextOf("UIRoot/UIVersionCheck/PanelDownloading/LoadState"));
        File.Delete(zip);
    }

    [Fact]
    public void AFailedDownloadAsksAgainCancelGoesOnAndAnExpiredVersionQuits()
    {
        Store.Seed["appUpdate"]["F_AppVersion"] = "9.0.0";
        // Points the update at a file the server does not have, so the download fails.
        Store.Seed["appUpdate"]["F_AppUrl"] = "/Files/App/missing.zip";
        Do("click UIRoot/UIStressTesting/StartTest");
        Until(() => Find("Confirm/Go") != null, 20, "the update offer");
        Do("click Confirm/Go/BtnConfirm");
        UntilAlert("下载文件失败");
        Assert.Equal("下载失败", TextOf("UIRoot/UIVersionCheck/PanelDownloading/LoadState"));
        // Dismissing the failure brings the offer back; cancelling it skips the update and goes on
        // to login.
        Do("click Alert/Go/Button");
        Until(() => Find("Confirm/Go") != null, 20, "the offer again");
        Do("click Confirm/Go/BtnCancel");
        Assert.False(UIManager.isShow(UIVersionCheck.NAME));
        Assert.NotNull(Find("UIRoot/UILogin/LoginByPassWord"));

        // With F_ForceUpdate 2 the version counts as expired, and cancelling the notice asks the
        // host to quit instead of continuing.
        Store.Seed["appUpdate"]["F_ForceUpdate"] = 2;
        // Showing login again reruns the version check with the changed seed.
        UIManager.Show(UILogin.NAME);
        Until(() => Find("Confirm/Go") != null, 20, "the expiry notice");
        Assert.StartsWith("当前版本已过期", TextOf("Confirm/Go/Tip"));
        Do("click Confirm/Go/BtnCancel");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void LogsInWithPhoneAndPassword()
    {
        Portrait();
        OpenLogin();
        LogIn("13700007001", "login-expert");
        Until(() => UIManager.isShow(UIMainExpert.NAME), 20, "the expert home");
        Assert.False(UIManager.isShow(UILogin.NAME));
        Assert.Equal("林峰", TextOf("UIRoot/UIMainExpert/PanelTitle/TextName"));
        // The chain stored the portal profile on the server and opened a session.
        JObject me = User("E7001_001");
        // F_UsingMark "1" marks an open session and the token must be set; LogsOut shows both
        // being cleared.
        Assert.Equal("1", (string)me["F_UsingMark"]);
        Assert.NotEqual("", (string)me["F_UserToken"]);
        Assert.Equal("O0101", (string)me["F_UserDepartment"]);
        Assert.Equal("004", (string)me["F_AppTypeCode"]);
        // The refresh token kept under this key is what LogsInAgainWithTheSavedRefreshToken
        // reuses.
        Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString(DataManager.RefreshTokenKey)));
    }

    [Fact]
    public void RefusesLoginWithoutConsentPhoneOrTheRightPassword()
    {
        OpenLogin();
        // Without consent the click is stopped before any request, so the alert is read at once
        // with no wait.
        LogIn("13700007001", "login-expert", agree: false);
        Assert.StartsWith("请先阅读《用户服务协议》和《隐私政策》", AlertText());
        Do("click Alert/Go/Button");
        Do("toggle UIRoot/UILogin/PrivacyToggle");
        // A type step with no value empties the field.
        Do("type UIRoot/UILogin/PhoneNumber");
        Do("type UIRoot/UILogin/PassWord");
        Do("click UIRoot/UILogin/LoginByPassWord");
        // The phone is checked before the password, so the empty password gets no alert of its own
        // yet.
        Assert.Equal("请输入手机号码", AlertText());
        Do("type UIRoot/UILogin/PhoneNumber 13700007001");
        Do("click UIRoot/UILogin/LoginByPassWord");
        Assert.Equal("请输入密码", AlertText());
        Do("type UIRoot/UILogin/PassWord wrong");
        Do("click UIRoot/UILogin/LoginByPassWord");
        // Only the wrong password reaches the server, so this alert is awaited rather than read at
        // once.
        UntilAlert("登录失败\n用户名或密码错误");
        Assert.True(UIManager.isShow(UILogin.NAME));
    }

    [Fact]
    public void LogsInWithThePartnerAppsToken()
    {
        Portrait();
        OpenLogin();
        // The login button opens the partner app, which hands its token back through UnitySendMessage.
        Assert.Contains("currentActivity.startActivity", LogOf("click UIRoot/UILogin/BtnLogin"));
        // The sealed token reaches Main as UnitySendMessage would deliver it from the partner app.
        Do("send Main GetLoginTokenFromNative \"{\"refreshToken\":\"" + SealedToken("U7001") + "\"}\"");
        Until(() => UIManager.isShow(UIUserMenu.NAME), 20, "the engineer menu");
        Assert.Equal("何静", TextOf("UIRoot/UIUserMenu/PanelTitle/TextName"));
        // The session opens under the engineer-role key U7001_002.
        Assert.Equal("1", (string)User("U7001_002")["F_UsingMark"]);
    }

    [Fact]
    public void LogsInAgainWithTheSavedRefreshToken()
    {
        Portrait();
        OpenLogin();
        // The saved token is stored unsealed, unlike the partner hand-over, which encrypts it.
        PlayerPrefs.SetString(DataManager.RefreshTokenKey, Store.IssueRefreshToken("U7001"));
        // The partner app reporting no token makes the app fall back to the refresh token saved in
        // PlayerPrefs.
        Do("send Main WithoutTokenFromNative");
        Until(() => UIManager.isShow(UIUserMenu.NAME), 20, "the engineer menu");
    }

    [Fact]
    public void RefusesASealedTokenItCannotOpenOrTheServerDoesNotKnow()
    {
        OpenLogin();
        // A token that cannot be decrypted is rejected on the client, so the Tips text is there at
        // once.
        TheMain().GetLoginTokenFromNative("{\"refreshToken\":\"not-sealed\"}");
        Assert.Equal("合作平台授权参数错误", TextOf("Tips/Go/Tip"));
        // A properly sealed token the server never issued reaches the server, and its refusal
        // shows as a lost connection.
        TheMain().GetLoginTokenFromNative("{\"refreshToken\":\"" + EncryptDecipherTool.Encrypt("unknown", JalvoriaServerManager.mAESKey) + "\"}");
        UntilAlert("已与服务器断开连接");
        Do("click Alert/Go/Button");
        Assert.True(UIManager.isShow(UILogin.NAME));
        Assert.False(UIManager.isShow(UIUserMenu.NAME));
    }

    [Fact]
    public void LogsInByScanningTheQrCode()
    {
        OpenLogin("UILoginPc");
        string device = ScanQr();
        // Waits for the app's first poll to register the device code on the server, so the upload
        // finds it.
        Until(() => Store.QrCodes.ContainsKey(device), 10, "the first poll");
        UploadToken(device, "E7001");
        Until(() => UIManager.isShow(UIMainExpertPc.NAME), 20, "the PC expert home");
        Assert.Equal("林峰", TextOf("UIRoot/UIMainExpertPc/PanelUserInfo/TextUserName"));
        Assert.Equal("1", (string)User("E7001_001")["F_UsingMark"]);
    }

    [Fact]
    public void RefusesAnEngineerOnThePcAndShowsANewCode()
    {
        OpenLogin("UILoginPc");
        string device = ScanQr();
        // An engineer's token handed to the PC screen is refused there.
        UploadToken(device, "U7001");
        UntilAlert("非专家用户不能登录PC版");
        // Passing the old code waits for a different one, proving the screen issued a new code
        // after the refusal.
        ScanQr(device);
        Assert.False(UIManager.isShow(UIMainExpertPc.NAME));
        // No expert-role session was created for the engineer.
        Assert.False(Store.Users.ContainsKey("U7001_001"));
    }

    [Fact]
    public void GivesUpAfterTheTokenRefreshIsRefusedTwice()
    {
        OpenLogin();
        // Changing the server's authCode makes every token refresh after the password login fail,
        // until the client gives up.
        Store.Seed["credentials"]["authCode"] = "changed";
        LogIn("13700007001", "login-expert");
        UntilAlert("请重新获取易维迅授权");
        Assert.True(UIManager.isShow(UILogin.NAME));
        Assert.False(UIManager.isShow(UIMainExpertPc.NAME));
    }

    [Fact]
    public void ChoosesAndSwitchesTheRoleOfADoubleRoleAccount()
    {
        Portrait();
        OpenLogin();
        LogIn("13700007003", "login-both");
        // An account holding both roles gets the role choice instead of a home screen.
        Until(() => UIManager.isShow(UISelectRole.NAME), 20, "the role choice");
        Assert.Equal("高原", TextOf("UIRoot/UISelectRole/TextName"));
        Do("click UIRoot/UISelectRole/BtnUser");
        Until(() => UIManager.isShow(UIUserMenu.NAME), 20, "the engineer menu");
        // Choosing the engineer role stores role 002 on the B7001_002 session and opens it.
        Assert.Equal("002", (string)User("B7001_002")["F_UserRole"]);
        Assert.Equal("1", (string)User("B7001_002")["F_UsingMark"]);

        // Item4/Btn3 is the role switch, which only double-role accounts get, as the next test
        // shows.
        Do("click UIRoot/UIUserMenu/Item4/Btn3");
        Assert.True(UIManager.isShow(UISelectRole.NAME));
        Do("click UIRoot/UISelectRole/BtnExpert");
        Until(() => UIManager.isShow(UIMainExpert.NAME), 20, "the expert home");
        // Switching closes the engineer-role session and opens the expert-role one.
        Assert.Equal("0", (string)User("B7001_002")["F_UsingMark"]);
        Assert.Equal("1", (string)User("B7001_001")["F_UsingMark"]);
    }

    [Fact]
    public void SingleRolesCannotSwitchAndThePcRefusesTheEngineerRole()
    {
        Portrait();
        OpenLogin();
        LogIn("13700007002", "login-user");
        Until(() => UIManager.isShow(UIUserMenu.NAME), 20, "the engineer menu");
        Assert.Null(Find("UIRoot/UIUserMenu/Item4/Btn3"));
        Host.RunFor(1);
        Do("click UIRoot/UIUserMenu/PanelTitle/BtnQuit");
        // Quitting returns to login, which runs its version check again.
        Until(() => UIManager.isShow(UILogin.NAME) && !UIManager.isShow(UIVersionCheck.NAME), 20, "the version check");

        // Landscape selects the PC layouts for the second login.
        Screen.width = 1920;
        Screen.height = 1080;
        // The consent stays ticked on the login screen.
        LogIn("13700007003", "login-both", agree: false);
        Until(() => UIManager.isShow(UISelectRole.NAME), 20, "the role choice");
        Do("click UIRoot/UISelectRole/BtnUser");
        // The engineer role is refused on the PC layout even after it is chosen.
        UntilAlert("工程师不能登录PC版");
        Assert.False(UIManager.isShow(UIUserMenu.NAME));
        Assert.False(UIManager.isShow(UIMainExpertPc.NAME));
    }

    [Fact]
    public void LogsOut()
    {
        Portrait();
        OpenLogin();
        LogIn("13700007001", "login-expert");
        Until(() => UIManager.isShow(UIMainExpert.NAME), 20, "the expert home");
        Do("click UIRoot/UIMainExpert/QuitMenu/Content/QuitMenuBtn");
        // Logout is awaited through the server's F_UsingMark before the screens are checked.
        Until(() => (string)User("E7001_001")["F_UsingMark"] == "0", 10, "the logout");
        Assert.True(UIManager.isShow(UILogin.NAME));
        Assert.False(UIManager.isShow(UIMainExpert.NAME));
        Assert.Equal("", (string)User("E7001_001")["F_UserToken"]);
    }

    [Fact]
    public void ReconnectsAfterTheHeartbeatTimesOut()
    {
        OpenLogin();
        LogIn("13700007001", "login-expert");
        // Without Portrait the expert lands on the PC home.
        Until(() => UIManager.isShow(UIMainExpertPc.NAME), 20, "the PC expert home");
        string server = ServerManager.HttpDomName;
        // Points the requests at a local address with nothing to answer them, so heartbeats fail
        // until the reconnect screen appears.
        ServerManager.HttpDomName = "http://127.0.0.1:9/InterfaceManage/DataCtrl";
        try
        {
            Until(() => UIManager.isShow(UIReconnectServerPc.NAME), 60, "the reconnect screen");
        }
        finally
        {
            // Restored in finally so that a timed-out wait still leaves later steps and tests
            // talking to the real server.
            ServerManager.HttpDomName = server;
        }
        // Once the address is back, the app leaves the reconnect screen by itself. The
        // reconnecting Tips stays until a heartbeat is answered, and the session stays marked
        // open.
        Until(() => !UIManager.isShow(UIReconnectServerPc.NAME), 10, "the automatic reconnect");
        Assert.Equal("与服务器重连中...", TextOf("Tips/Go/Tip"));
        Until(() => Find("Tips/Go") == null, 20, "a heartbeat answered");
        Assert.Equal("1", (string)User("E7001_001")["F_UsingMark"]);
    }

    [Fact]
    public void ForcedBackToLoginWhenTheSessionIsTakenOver()
    {
        OpenLogin();
        LogIn("13700007001", "login-expert");
        Until(() => UIManager.isShow(UIMainExpertPc.NAME), 20, "the PC expert home");
        // Replacing the token on the server acts as a login elsewhere, so the next token check
        // fails.
        User("E7001_001")["F_UserToken"] = "logged-in-elsewhere";
        UntilAlert("Token验证失败");
        Do("click Alert/Go/Button");
        Assert.True(UIManager.isShow(UILogin.NAME));
        Assert.False(UIManager.isShow(UIMainExpertPc.NAME));
    }

    [Fact]
    public void ShowsTheLegalTextsAndAsksForConsentBeforeTheScanAndTheCall()
    {
        Portrait();
        OpenLogin();
        // policy2 opens the privacy policy in the PDF viewer.
        Do("click UIRoot/UILogin/policy2");
        Until(() => UIManager.isShow(UIViewerPdf.NAME), 5, "the privacy policy");
        Assert.True(Find("UIRoot/UIViewerPdf/PdfView").GetComponent<Paroxe.PdfRenderer.PDFViewer>().IsLoaded);
        LogIn("13700007002", "login-user");
        Until(() => UIManager.isShow(UIUserMenu.NAME), 20, "the engineer menu");
        // Item1/Btn3 needs location consent first. Disagree stores nothing and the next click asks
        // again, while Agree stores "Open" and closes the dialog.
        Do("click UIRoot/UIUserMenu/Item1/Btn3");
        Assert.True(UIManager.isShow(UIGPSPermission.NAME));
        Do("click UIRoot/UIGPSPermission/Disagree");
        Assert.Equal("", PlayerPrefs.GetString(PrivacypolicyManager.GPSPermissionKey));
        Do("click UIRoot/UIUserMenu/Item1/Btn3");
        Do("click UIRoot/UIGPSPermission/Agree");
        Assert.Equal("Open", PlayerPrefs.GetString(PrivacypolicyManager.GPSPermissionKey));
        Assert.False(UIManager.isShow(UIGPSPermission.NAME));

        // Item2/Btn2 needs video consent; after Agree the dialog closes only once the permission
        // check has run.
        Do("click UIRoot/UIUserMenu/Item2/Btn2");
        Assert.True(UIManager.isShow(UIVideoPermission.NAME));
        Do("click UIRoot/UIVideoPermission/Agree");
        Until(() => !UIManager.isShow(UIVideoPermission.NAME), 10, "the permission check");
        Assert.Equal("Open", PlayerPrefs.GetString(PrivacypolicyManager.VideoPermissionKey));
    }

    [Fact]
    public void DecliningVideoConsentOnTheExpertHomeQuits()
    {
        Portrait();
        OpenLogin();
        LogIn("13700007001", "login-expert");
        // The expert home asks for video consent right after login, and declining it quits the
        // app.
        Until(() => UIManager.isShow(UIVideoPermission.NAME), 20, "the video consent");
        Do("click UIRoot/UIVideoPermission/Disagree");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void SetsTheHeartbeatIntervalsBeforeLogin()
    {
        // The interval typed on the stress-test screen is applied to all three heartbeat statics
        // when the test starts; Dispose restores them.
        Do("type UIRoot/UIStressTesting/InputTime 2");
        Do("click UIRoot/UIStressTesting/StartTest");
        Assert.True(UIManager.isShow(UILogin.NAME));
        Assert.Equal(2f, Config.Time_HeartBeat);
        Assert.Equal(2f, Config.Time_Get_ExpertList_HeartBeat);
        Assert.Equal(2f, Config.Time_Get_PreemptUserList_HeartBeat);
    }
}
