/*
 * Tests the app's older login, lobby, waiting-room, hall, menu and call-room code by building each
 * Unity scene's objects by hand, so the code's lookups by name find what a written scene would
 * hold. When SceneManager reports a load, BuildScene runs the builder registered in mScenes for
 * that scene, so scenes the code loads by itself get filled too. Tests act through PlayerTest's
 * helpers (Do, Find, TextOf, Until) and play the other side with Peer, which posts forms to the
 * in-process server. They then check both the UI and the server's store. The constructor resets
 * statics and signs the seed users out, and Dispose unhooks the load handler, so every test starts
 * from the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Generations B and C: their scenes are not written, so each test builds the objects the job's classes look up,
/// as the scene would hold them, and drives the job against the in-process server.
/// Seed users of this group: expert E3001 (13700009001 / old-expert), user U3001 (13700009002 / old-user).
/// </summary>
public class JobsOldTests : PlayerTest
{
    /// <summary>
    /// Login names of the two seed accounts, typed into the account field and given to OldAccount
    /// as the lobby's user name.
    /// </summary>
    const string ExpertPhone = "13700009001", UserPhone = "13700009002";

    /// <summary>Statics of generations B/C that outlive a scene (and so a test).</summary>
    public JobsOldTests()
    {
        // Setting the engine holder to null makes ChannelScene load a fresh engine instead of
        // reusing one from an earlier test.
        TestHome.app = null;
        TestHome.hall = null;
        // UserLoad's leave-scene flag and SYLoadManager.AwakeFinish also outlive a test, so they
        // are put back to false before any scene of this test starts.
        UserLoad.mLeaveScene = false;
        SYLoadManager.AwakeFinish = false;
        // The handler is hooked here, before any test code runs, so even the first scene load of a
        // test is built.
        SceneManager.sceneLoaded += BuildScene;
        // This group's seed users start each test signed out (no room or call left from another test).
        foreach (string uid in new[] { "U3001_002", "E3001_001" }) Peer("UserLogout_31", "uniqueCode=" + uid);
    }

    /// <summary>
    /// Dispose unhooks BuildScene before the base cleanup. Without this, scene loads in later tests
    /// would still run this instance's builders.
    /// </summary>
    public override void Dispose()
    {
        SceneManager.sceneLoaded -= BuildScene;
        base.Dispose();
    }

    /// <summary>What a scene holds, built when it loads (before the code's own load callbacks run).</summary>
    readonly Dictionary<string, Action> mScenes = new Dictionary<string, Action>();

    /// <summary>
    /// Called for every scene load. A scene with no entry in mScenes is left as loaded. Tests
    /// register builders (for "MenuScene", "UserList", "AanyHallScene") before the code that loads
    /// those scenes runs.
    /// </summary>
    void BuildScene(Scene scene, LoadSceneMode mode)
    {
        // The builder runs inside the sceneLoaded callback, so the objects exist before the
        // scene's own code looks them up.
        if (mScenes.TryGetValue(scene.name, out Action build)) build();
    }

    /// <summary>Makes the objects of a path from a root ("Canvas/LoadRoot/Account"), adding the components to the last.</summary>
    static GameObject Make(string path, params Type[] types)
    {
        // Walks the path one segment at a time, reusing each object that already exists. For
        // example, Make("Canvas/LoadRoot/Account") and then Make("Canvas/LoadRoot/Password") share
        // one Canvas and one LoadRoot.
        Transform parent = null;
        foreach (string name in path.Split('/'))
        {
            // The first segment is searched among parentless transforms in the whole scene; later
            // segments are searched under the previous one. FindObjectsOfType skips inactive
            // objects, so a root is reused only while it is active.
            Transform t = parent == null ? UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(x => x.parent == null && x.name == name) : parent.Find(name);
            if (t == null)
            {
                // A missing segment is created. Under an existing parent, SetParent with
                // worldPositionStays false keeps the new object's local placement at the origin.
                t = new GameObject(name).transform;
                if (parent != null) t.SetParent(parent, false);
            }
            parent = t;
        }
        // Components go only on the last object of the path. A second Make on an existing object
        // adds the given components to it again, which is how QrCheckPanel puts both a Canvas and
        // QRcodeScanning on "QRCanvas".
        foreach (Type type in types) parent.gameObject.AddComponent(type);
        return parent.gameObject;
    }

    /// <summary>Until, for jobs whose requests go through HttpWebRequest (not the engine's): the loop then waits a frame's time.</summary>
    static void Wait(Func<bool> done, float seconds, string what)
    {
        // Raising Host.PendingIO makes the loop spend real time per frame, so requests made on
        // other threads can finish while Until polls.
        Host.PendingIO++;
        try
        {
            Until(done, seconds, what);
        }
        finally
        {
            // The count is lowered in finally, so a timed-out Until that throws does not leave
            // later frames slowed.
            Host.PendingIO--;
        }
    }

    /// <summary>Plays the other side on the server: a DataCtrl call with form fields ("a=1", "b=2").</summary>
    static JObject Peer(string api, params string[] fields)
    {
        // Each call opens its own HttpClient and blocks on the reply, so the server's side effects
        // are done when Peer returns.
        using (var http = new System.Net.Http.HttpClient())
        {
            // Each field is split at its first '=', so a value may itself contain '='. A field
            // with no '=' makes IndexOf return -1 and Substring throw.
            var form = new System.Net.Http.FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Substring(0, f.IndexOf('=')), f.Substring(f.IndexOf('=') + 1))));
            // The api name is appended to the server's DataCtrl path, for example "UserLogout_31"
            // for the sign-outs in the constructor.
            string reply = http.PostAsync(TestWorld.Server.BaseUrl + "/InterfaceManage/DataCtrl/" + api, form).Result.Content.ReadAsStringAsync().Result;
            // The reply must be a JSON object; JObject.Parse throws on anything else.
            return JObject.Parse(reply);
        }
    }

    /// <summary>Logs a role of a seed user in on the server and makes it the app's user (what the token login leaves behind).</summary>
    static void SignedIn(SYLoadManager load, string uid, SYLoadManager.RoleType role)
    {
        // The login reply's "data" holds a JSON string, not an object, so it is cast to string and
        // parsed a second time to get the user's fields.
        JObject me = JObject.Parse((string)Peer("UserCheckLogin_31", "userUniqueCode=" + uid)["data"]);
        // JsonUtility fills UserInfo by matching field names in that JSON, which is how
        // F_UserToken and F_UniqueCode reach MainUserInfo.
        load.MainUserInfo = JsonUtility.FromJson<UserInfo>(me.ToString());
        load.Role = role;
        // Marks the token refresh as done, as the token login would, so the code past login treats
        // the user as signed in.
        load.RefSYTokenFinish = true;
        // The server's current token is stored under the manager's key, matching what the login
        // tests later compare against the store.
        PlayerPrefs.SetString(SYLoadManager.TokenKey, load.MainUserInfo.F_UserToken);
        // The older code reads the side from UserLoad.UserType: 1 for the expert role, 0 for any
        // other role.
        UserLoad.UserType = role == SYLoadManager.RoleType.Expert ? 1 : 0;
    }

    /// <summary>Scene "UserList" (phone): the objects SYPubRoomManager looks up; list rows are copies of "Item".</summary>
    static SYPubRoomManager UserListScene()
    {
        // Every path below hangs under these two prefixes, so the same "UserListRoot" object holds
        // the order state, the user-state group and the scrolling lists.
        const string black = "Canvas/User2UIRoot/Black/", list = black + "UserListRoot/";
        foreach (string p in new[] { list + "OrderState/Return", black + "QuitBtn", black + "BtnList/QuitBtn", black + "BtnList/RemoteList", "Canvas/User1UIRoot/Quit", "Canvas/User1UIRoot/Agree" })
        {
            Make(p, typeof(Button));
        }
        foreach (string p in new[] { list + "OrderState/ID/Text", list + "OrderState/Type/Text", list + "OrderState/Text", list + "Mask/NoBady", black + "UserInfo/Name",
            black + "UserInfo/Account", black + "UserInfo/Count/Text", black + "UserInfo/Time/Text", "Canvas/User2UIRoot/PcBlack/UserInfo/Count/Text",
            "Canvas/User2UIRoot/PcBlack/UserInfo/Time/Text", "Canvas/User1UIRoot/Text" })
        {
            Make(p, typeof(Text));
        }
        // Four state labels, state1 to state4, each with its own Text child.
        for (int i = 1; i <= 4; i++) Make(list + "UserState/Group/state" + i + "/Text", typeof(Text));
        // Both lists get a container with the layout components and one "Item" row.
        // SYPubRoomManager copies that row for each listed person.
        foreach (string rows in new[] { "User1List", "User2List" })
        {
            string item = list + "Mask/" + rows + "/Item/";
            // The container is made before the row's children, so the row's later Make calls reuse
            // it as a parent.
            Make(list + "Mask/" + rows, typeof(GridLayoutGroup), typeof(GroupSize));
            foreach (string p in new[] { "Name", "Account", "Describe/Text" }) Make(item + p, typeof(Text));
            foreach (string p in new[] { "StarRoot", "Icon", "Icon/Image", "LoadState/Color" }) Make(item + p, typeof(Image));
            Make(item + "CallBtn", typeof(Button));
        }
        // The ScrollRect goes on "Mask" after the lists are under it.
        Make(list + "Mask", typeof(ScrollRect));
        Make("Canvas/User1UIRoot/Icon", typeof(Image));
        Make("Canvas/User1UIRoot/Icon/Image", typeof(Image));
        // The call panel starts hidden. The tests read its Text after pressing CallBtn, and expect
        // Find to miss it again once a call ends.
        Make("Canvas/User1UIRoot").SetActive(false);
        // Room code that needs TestHome finds it on "GameController".
        Make("GameController", typeof(TestHome));
        // SYPubRoomManager is added last. AddComponent on an active object runs its Awake at once,
        // so every object it looks up must already exist.
        return Make("Canvas", typeof(CanvasScaler), typeof(CanvasGroup), typeof(AudioSource), typeof(SYPubRoomManager)).GetComponent<SYPubRoomManager>();
    }

    /// <summary>
    /// Scene "ChannelScene" (generation C's room): the objects Global.Awake wires and the drawing parts look up,
    /// with UserLoad kept from the login scene and TestHome.app's engine loaded for the given side (0 streams, 1 expert).
    /// </summary>
    static Global ChannelScene(int userType, Platform platform = Platform.PHONE)
    {
        // A login scene is built only when no UserLoad exists, so RunPaltform can always be set on
        // UserLoad.Ins.
        if (UserLoad.Ins == null) LoginScene();
        UserLoad.Ins.RunPaltform = platform;
        // The engine is loaded only when none is held. A test that joined a room through
        // JoinMeetRoom keeps that engine and its side, and then userType here is not applied.
        if (TestHome.app == null)
        {
            TestHome.app = new io.agora.rtc.demo.TestHelloUnityVideo();
            TestHome.app.loadEngine("stub-agora-app");
            TestHome.app.mUserType = userType;
        }
        // The tag lets Camera.main find this camera.
        Make("Main Camera", typeof(Camera)).tag = "MainCamera";
        Make("Main Camera/ShareCamera", typeof(Camera));
        Make("Main Camera/ShotsSignRoot1");
        // The swatch is painted red so the drawing code's color pick has a known color.
        Make("ColorRoot/Color/Red/Swatch", typeof(Image)).GetComponent<Image>().color = Color.red;
        Make("DrawSignTools/Canvas");
        Make("DrawSignTools/CanvasForPC/Black/Mask/MainView", typeof(ControlObjViewByUISize));
        Make("DrawLineManager", typeof(CDrawLineForTouch));
        Make("DrawLineManager/RemoteUser", typeof(CDrawLineForMessage));
        // RemoteControlManager's fields are set right after it is added, after its Awake but
        // before Global's Awake, which comes last and wires the parts together.
        RemoteControlManager rc = Make("RemoteControlManager", typeof(RemoteControlManager)).GetComponent<RemoteControlManager>();
        rc.mDrawTouSrc = Find("DrawLineManager").GetComponent<CDrawLineForTouch>();
        rc.mLogText = Make("RemoteControlManager/Log", typeof(Text)).GetComponent<Text>();
        // mFileTranSrc is set through reflection because the test cannot assign it directly.
        SetField(rc, "mFileTranSrc", Make("FileTransManager/FileTransManager", typeof(FileTransManager)).GetComponent<FileTransManager>());
        Make("Screenshots/Screenshots", typeof(ScreenshotsManager));
        Make("ServerManager", typeof(ServerManager));
        // Four chat row templates are made before the ChatUIManager that reads them.
        foreach (string item in new[] { "ChatItem1", "ChatItem2", "ChatItem3", "ChatItem4" }) Make("DrawSignTools/Canvas/ChatRoot/Mask/List/" + item);
        Make("DrawSignTools/Canvas/ChatRoot/InputFieldRoot/Input", typeof(InputField));
        Make("DrawSignTools/Canvas/ChatRoot/InputFieldRoot/Send", typeof(Button));
        Make("DrawSignTools/Canvas/ChatRoot", typeof(ChatUIManager));
        // Global is added last, so its Awake finds the cameras, draw managers,
        // RemoteControlManager and chat already in place.
        Global global = Make("Global", typeof(Global)).GetComponent<Global>();
        // Two frames let the added components' Start methods run before the test uses the room.
        Host.RunFrames(2);
        return global;
    }

    /// <summary>
    /// Sets an instance field by name, public or not. A name that GetField does not find (including
    /// a private field declared on a base class) gives null, and the call then throws.
    /// </summary>
    static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>
    /// Reads an instance field by name in the same way. The cast to T throws if T does not match
    /// the field's value.
    /// </summary>
    static T GetField<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
    }

    /// <summary>A stroke with the mouse through the given screen points (down, moves, up), a frame each.</summary>
    static void Stroke(params Vector2[] points)
    {
        // Each point takes one frame: the button goes down at the first point and every later
        // point is a move. For example, Stroke(a, b, c) is a press at a, moves to b and c, then a
        // release at c, four frames in all.
        for (int i = 0; i < points.Length; i++)
        {
            Input.mousePosition = points[i];
            // The mouse position is set before the button, so the press is seen at the first
            // point.
            if (i == 0) Input.SetMouseButton(0, true);
            Host.Frame();
        }
        // The release comes on an extra frame at the last point. With one point, Stroke is a tap:
        // press and release with no move.
        Input.SetMouseButton(0, false);
        Host.Frame();
    }

    /// <summary>Scene "AanyHallScene": the objects SYHallUIManager looks up; order rows are copies of "Item".</summary>
    static SYHallUIManager HallScene()
    {
        // Order rows are copies of "OrderRoot/List/Item", so the row's buttons and data texts hang
        // under that prefix.
        const string order = "HallCanvas/OrderRoot/", item = order + "List/Item/";
        foreach (string p in new[] { "HallCanvas/MainUIRoot/Question/BtnRoot/Start", "HallCanvas/MainUIRoot/BtnRoot/Start", "HallCanvas/UpUIRoot/Close",
            order + "Return", item + "AddOrder", item + "UpLoad" })
        {
            Make(p, typeof(Button));
        }
        Make("HallCanvas/MainUIRoot/Question/InputField", typeof(InputField));
        foreach (string p in new[] { "TYPE", "ID" }) Make("HallCanvas/MainUIRoot/OrderInfo/Black/" + p + "/Text", typeof(Text));
        foreach (string p in new[] { "Areas", "Product", "ProductType" }) Make("HallCanvas/MainUIRoot/ExpertRetrieve/Condition/" + p + "/Dropdown", typeof(Dropdown));
        Make(order + "ChoiceRoot/PhoneType/Evi", typeof(Toggle));
        // Four order-state toggles, State0 to State3.
        for (int i = 0; i < 4; i++) Make(order + "OrderState/State" + i, typeof(Toggle));
        Make(order + "NoBody");
        Make(order + "List", typeof(GridLayoutGroup), typeof(GroupSize));
        // The row's data fields each get a Text under "DataRoot". The hall test later finds a row
        // by the text of its "srvNo" field.
        foreach (string p in new[] { "realNameCaller", "srvNo", "processType", "createTime", "requestTime", "processTypeDesc", "Video" }) Make(item + "DataRoot/" + p + "/Text", typeof(Text));
        // SYHallUIManager is added last, after all the objects it looks up.
        return Make("HallCanvas", typeof(SYHallUIManager)).GetComponent<SYHallUIManager>();
    }

    /// <summary>Token login on the portal (what the token login leaves behind): SYServerManager holds the user's access token.</summary>
    static void PortalToken(string userCode)
    {
        // The store issues a refresh token for the user code, and the portal manager is handed it
        // as the token login would leave it.
        SYServerManager.Ins.RefreshToken = TestWorld.Server.Store.IssueRefreshToken(userCode);
        bool done = false;
        // Only a result of 1 sets done. Any other result leaves done false, and the Wait below
        // fails after 10 seconds.
        SYServerManager.Ins.RefToken(res => done = res.result == 1);
        Wait(() => done, 10, "the portal token");
    }

    /// <summary>A chat panel as ChatUIBase finds it: rows are copies of ChatItem1..4, the input under InputFieldRoot.</summary>
    static T ChatPanel<T>(string path) where T : Component
    {
        // ChatUIBase copies these four row templates; each has Time, Text and Name texts and an
        // Image.
        foreach (string item in new[] { "ChatItem1", "ChatItem2", "ChatItem3", "ChatItem4" })
        {
            foreach (string p in new[] { "Time", "Text", "Name" }) Make(path + "/Mask/List/" + item + "/" + p, typeof(Text));
            Make(path + "/Mask/List/" + item + "/Image", typeof(Image));
        }
        Make(path + "/InputFieldRoot/Input", typeof(InputField));
        Make(path + "/InputFieldRoot/Send", typeof(Button));
        Make(path + "/UPUI/Close", typeof(Button));
        // The chat component is added last, after the rows, input, send and close buttons it
        // binds.
        return Make(path, typeof(T)).GetComponent<T>();
    }

    /// <summary>Scene "MenuScene": the role picker and menu MainMenuManager binds, the QR, inspection and file panels, the AI chat.</summary>
    static MainMenuManager MenuScene()
    {
        Make("MenuCanvas/RoleRoot/Root/Role1", typeof(Button));
        Make("MenuCanvas/RoleRoot/Root/Role2", typeof(Button));
        Make("MenuCanvas/RoleRoot/UpUIRoot/Name", typeof(Text));
        Make("MenuCanvas/RoleRoot/UpUIRoot/Logout", typeof(Button));
        // The suffixes are joined to "BtnRoot" below, so "2/List/Group/Btn1" becomes
        // "BtnRoot2/List/Group/Btn1", the button the AI chat test clicks.
        foreach (string p in new[] { "1/List/Group/Btn1", "1/List/Group/Btn2", "2/List/Group/Btn1", "2/List/Group/Btn2", "2/List/Group/Btn3",
            "3/List/Group/Btn1", "4/List/Group/Btn1", "4/List/Group/Btn2", "4/List/Group/Btn3" })
        {
            Make("MenuCanvas/MainRoot/MenuGroup/BtnRoot" + p, typeof(Button));
        }
        ChatPanel<AIChatUIManager>("ChatCanvas/AIChat");
        GameObject qr = QrCheckPanel();
        // Make returns the "Manager" object; its parent "Inspection" is the panel the menu shows
        // and hides.
        GameObject inspection = Make("Inspection/Manager", typeof(InspectionManager)).transform.parent.gameObject;
        GameObject files = Make("FileView");
        // The menu is added after the panels exist. Its panel fields are then set by reflection,
        // after its Awake but before its Start.
        MainMenuManager menu = Make("MenuCanvas", typeof(CanvasGroup), typeof(MainMenuManager)).GetComponent<MainMenuManager>();
        SetField(menu, "mCheckQRCode", qr);
        SetField(menu, "mInspection", inspection);
        SetField(menu, "mFileView", files);
        // As in the real scene, the QR and inspection panels start hidden; their buttons show them.
        qr.SetActive(false);
        // The panels are hidden only after being handed to the menu, so the menu already holds
        // them when they go inactive.
        inspection.SetActive(false);
        return menu;
    }

    /// <summary>The QR check panel: the scanner camera with its plane, the frame the reader captures (on a screen
    /// canvas; the scanner shows it once the camera runs), the result and the buttons.</summary>
    static GameObject QrCheckPanel()
    {
        // The Canvas and QRcodeScanning land on one "QRCanvas" object, because the second Make
        // reuses it.
        Make("QRCanvas", typeof(Canvas));
        QRcodeScanning reader = Make("QRCanvas", typeof(QRcodeScanning)).GetComponent<QRcodeScanning>();
        // One frame transform is shared by the reader and, below, the scanner, so both work on the
        // same area.
        reader.mRectTran = Make("QRCanvas/Frame").GetComponent<RectTransform>();
        Make("QRCheck/Result", typeof(Text));
        foreach (string p in new[] { "QRCheck/Result/ResultRoot/Result1", "QRCheck/Result/ResultRoot/Result2" }) Make(p);
        Make("QRCheck/Result/UpUIRoot/Close", typeof(Button));
        Make("QRCheck/Result/ResultRoot/Again", typeof(Button));
        Make("QRCheck/Logout", typeof(Button));
        // The scanner camera is made inactive before ZxingTest is added, so the scanner's Awake
        // and OnEnable wait until all its fields are set.
        GameObject go = Make("QRCheck/Scanner", typeof(Camera));
        go.SetActive(false);
        ZxingTest scanner = go.AddComponent<ZxingTest>();
        // The scanner's private fields get the plane, frame, result text and logout button by
        // reflection.
        SetField(scanner, "mPlane", Make("QRPlane", typeof(MeshRenderer)).GetComponent<MeshRenderer>());
        SetField(scanner, "mRectTran", reader.mRectTran);
        SetField(scanner, "mResult", Find("QRCheck/Result").GetComponent<Text>());
        SetField(scanner, "mLogoutBtn", Find("QRCheck/Logout").GetComponent<Button>());
        scanner._QRCodeScanning = reader;
        // Turning it back on runs the scanner's activation code with every field in place.
        go.SetActive(true);
        // Returns "QRCheck", the panel the menu shows, not the scanner camera itself.
        return go.transform.parent.gameObject;
    }

    /// <summary>Holds a QR code made by CreatQR in front of the camera.</summary>
    static void ShowCamera(string code)
    {
        // The QR code is drawn at 100x100 on a throwaway RawImage, then saved as PNG.
        RawImage picture = new GameObject("Picture").AddComponent<RawImage>();
        CreatQR.CreatQrToRaw(code, picture, new Vector2(100, 100));
        // The file is named after the code under persistentDataPath, and Host.WebCamImagePath
        // points the webcam at it. Calling this again with another code switches what the camera
        // shows.
        Host.WebCamImagePath = System.IO.Path.Combine(Application.persistentDataPath, code + ".png");
        // The cast expects CreatQrToRaw to leave a Texture2D on the image; any other texture type
        // makes it throw.
        System.IO.File.WriteAllBytes(Host.WebCamImagePath, ((Texture2D)picture.texture).EncodeToPNG());
    }

    /// <summary>The token login's path: a token handed over by the native side on the login scene, up to the menu with the role chosen.</summary>
    SYLoadManager TokenLogin(string userCode)
    {
        // Starts on the login scene; the menu builder is registered next, before the token can
        // lead the code to load "MenuScene".
        SYLoadManager load = SYLoginScene();
        mScenes["MenuScene"] = () => MenuScene();
        // The payload is a JSON object wrapped in an extra pair of quotes. Its refresh token is
        // freshly issued and encrypted by the store, and its user code is the one given.
        string native = "\"{ \"accessToken\": \"x\", \"refreshToken\": \"" + TestWorld.Server.Store.Encrypt(TestWorld.Server.Store.IssueRefreshToken(userCode)) + "\", \"userCode\": \"" + userCode + "\" }\"";
        // GetTokenOnAwake is added to the "Managers" object the login scene already holds.
        Make("Managers", typeof(GetTokenOnAwake)).GetComponent<GetTokenOnAwake>().GetLoginTokenFromNative(native);
        // The menu is treated as reached once the role header's name text is filled; reaching it
        // can take up to 20 seconds.
        Wait(() => Find("MenuCanvas/RoleRoot/UpUIRoot/Name") != null && TextOf("MenuCanvas/RoleRoot/UpUIRoot/Name") != "", 20, "the main menu");
        Assert.True(Find("MenuCanvas/MainRoot") != null);
        return load;
    }

    /// <summary>Scene "HalllScene": the lobby PubChannelManager binds (its root must be "Canvas"); user rows are copies of "Expert".</summary>
    static PubChannelManager HallLobbyScene()
    {
        const string list = "Canvas/LoadUIRoot/UserList/", call = "Canvas/LoadUIRoot/CallUI/";
        // "Expert" is the row template. The lobby copies it per user, which is why the call test
        // toggles "Expert(Clone)".
        Make(list + "Mask/UserGroup/Expert", typeof(Toggle));
        Make(list + "Mask/UserGroup/Expert/Label", typeof(Text));
        Make(list + "Mask/UserGroup/Expert/Background/Image", typeof(Image));
        Make(list + "CallBtn", typeof(Button));
        Make(list + "CallBtn/Id", typeof(Text));
        Make(list + "CallBtn1", typeof(Button));
        foreach (string p in new[] { "AgreeBtn", "StopBtn" }) Make(call + p, typeof(Button));
        foreach (string p in new[] { "CallState", "UserUI/Label" }) Make(call + p, typeof(Text));
        Make(call + "UserUI/Background/Image", typeof(Image));
        Make("Canvas/UserInfo/Text", typeof(Text));
        Make("Canvas/UserInfo/Icon", typeof(Image));
        Make("Canvas/QuitBtn", typeof(Button));
        // TestHome is made only if none exists, so a TestHome kept from the login scene is not
        // doubled.
        if (TestHome.Ins == null) Make("GameController", typeof(TestHome));
        return Make("Canvas", typeof(PubChannelManager)).GetComponent<PubChannelManager>();
    }

    /// <summary>What the account login leaves behind for the lobby: the account's name, side and company channel.</summary>
    static void OldAccount(string name, int userType)
    {
        // UserName is what the lobby shows under UserInfo, as the first lobby test checks.
        UserLoad.UserName = name;
        UserLoad.UserType = userType;
        // The company id is a fixed prefix joined with the name, so each account has its own lobby
        // channel, which the lobby joins by that id.
        UserLoad.CompanyId = "c0ffee" + name;
    }

    /// <summary>Generation C's waiting room (scene "MenuScene"): the objects PubRoomManager binds; list rows are copies of "Item".</summary>
    static PubRoomManager RoomLobbyScene()
    {
        // Both list templates live under "Mask" in the waiting room's second UI root.
        const string list = "RoomCanvas/User2UIRoot/UserListRoot/Mask/";
        foreach (string p in new[] { "Quit", "Agree" }) Make("RoomCanvas/User1UIRoot/" + p, typeof(Button));
        Make("RoomCanvas/User1UIRoot/Text", typeof(Text));
        foreach (string p in new[] { "Black", "PcBlack" })
        {
            // "Black" and "PcBlack" each get the count and time texts.
            Make("RoomCanvas/User2UIRoot/" + p + "/UserInfo/Count/Text", typeof(Text));
            Make("RoomCanvas/User2UIRoot/" + p + "/UserInfo/Time/Text", typeof(Text));
        }
        foreach (string rows in new[] { "User1List", "User2List" })
        {
            foreach (string p in new[] { "Name", "Account" }) Make(list + rows + "/Item/" + p, typeof(Text));
            Make(list + rows + "/Item/LoadState/Color", typeof(Image));
            // Each row's call button also carries CallUserEvent.
            Make(list + rows + "/Item/CallBtn", typeof(Button), typeof(CallUserEvent));
        }
        Make("RoomCanvas/User2UIRoot/UserInfo/Name", typeof(Text));
        Make("RoomCanvas/User2UIRoot/UserInfo/Account", typeof(Text));
        Make("RoomCanvas/User2UIRoot/QuitBtn", typeof(Button));
        Make("RoomCanvas/Tips/Text", typeof(Text));
        if (TestHome.Ins == null) Make("GameController", typeof(TestHome));
        // PubRoomManager is added last, after everything it binds.
        return Make("RoomCanvas", typeof(CanvasScaler), typeof(PubRoomManager)).GetComponent<PubRoomManager>();
    }

    static JObject StoredUser(string uid)
    {
        // Reads the user's record from the in-process server's store, keyed by unique code such as
        // "U3001_002", so asserts see the server's state at that moment.
        return TestWorld.Server.Store.Users[uid];
    }

    static string Scene()
    {
        // The name of the active scene, which the tests poll to see where the code has gone.
        return SceneManager.GetActiveScene().name;
    }

    /// <summary>The managers every B/C scene holds (kept across loads as the app keeps them).</summary>
    static GameObject Managers(params Type[] more)
    {
        // A single "Managers" root carries the three managers every older scene uses; extra types
        // go on the same object.
        GameObject go = Make("Managers", typeof(UIManagerOld), typeof(ServerMessManager), typeof(SYServerManager));
        foreach (Type type in more) go.AddComponent(type);
        // DontDestroyOnLoad keeps these managers through scene loads, as the app keeps them.
        UnityEngine.Object.DontDestroyOnLoad(go);
        return go;
    }

    /// <summary>Generation C's login scene "UserLoad": the objects UserLoad.Init finds by name.</summary>
    static UserLoad LoginScene()
    {
        // UserLoad.Init finds these buttons and fields by name, so they are made before the
        // UserLoad component.
        foreach (string p in new[] { "Canvas/LangBtn", "Canvas/LoadRoot/LoadBtn", "Canvas/BackBtn", "Canvas/CallRoot/CallRemote",
            "Canvas/CallRoot/JoinMeeting", "Canvas/CallRoot/QuitLoad", "Canvas/MeetRoot/JoinRoom" })
        {
            Make(p, typeof(Button));
        }
        foreach (string p in new[] { "Canvas/LoadRoot/Account", "Canvas/LoadRoot/Password", "Canvas/MeetRoot/MeetNum", "Canvas/MeetRoot/UserName" })
        {
            Make(p, typeof(InputField));
        }
        Make("Canvas", typeof(CanvasScaler));
        Make("Canvas/PCUI");
        Make("Canvas/AppTitle");
        Make("Canvas/Tips/Text", typeof(Text));
        // UserLoad is added to the managers object as the last step, after the login canvas
        // exists.
        return Managers(typeof(UserLoad)).GetComponent<UserLoad>();
    }

    /// <summary>Generation B's start: the login scene with SYLoadManager (no login on start).</summary>
    static SYLoadManager SYLoginScene()
    {
        // The scene is loaded first and given one frame, so the objects built next belong to
        // "UserLoad" and not to the scene left behind.
        SceneManager.LoadScene("UserLoad");
        Host.RunFrames(1);
        LoginScene();
        // SYLoadManager joins the kept managers object.
        SYLoadManager load = Make("Managers", typeof(SYLoadManager)).GetComponent<SYLoadManager>();
        // LoginOnStart is cleared after Awake but before Start, which only runs on the next frame,
        // so the manager does not log in by itself.
        load.LoginOnStart = false;
        // Two frames let Start and the first Update run before the test acts.
        Host.RunFrames(2);
        return load;
    }

    static string TipsText(string panel)
    {
        // Matches every object whose name starts with the panel and whose parent's name starts
        // with "TipsCanvas", so "Tips" also matches "TipsB2". It returns the last non-empty Text
        // among the matches, or null when there is none.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith(panel) && t.parent != null && t.parent.name.StartsWith("TipsCanvas"))
            .Select(t => t.Find("Text").GetComponent<Text>().text).LastOrDefault(s => !string.IsNullOrEmpty(s));
    }

    // ---------------------------------------------------------------- account login

    [Fact]
    public void LogsInWithAccountAndPassword()
    {
        // Builds the login scene; account login from here leads to "MenuScene".
        SYLoginScene();
        // A token left from an earlier session does not stand in the way.
        PlayerPrefs.SetString("Token", "earlier-token");
        // The account and password are typed into the scene's input fields, then the login button
        // is pressed.
        Do("type Canvas/LoadRoot/Account " + UserPhone);
        Do("type Canvas/LoadRoot/Password old-user");
        Do("click Canvas/LoadRoot/LoadBtn");
        Wait(() => Scene() == "MenuScene", 10, "the menu scene");
        // After an account login the user side is 0 and the account is the user code, not the
        // phone typed.
        Assert.Equal(0, UserLoad.UserType);
        Assert.Equal("U3001", UserLoad.mUserAccount);
        // F_UsingMark "1" is the store's mark for this signed-in user, and the token saved locally
        // is the one the store now holds.
        Assert.Equal("1", (string)StoredUser("U3001_002")["F_UsingMark"]);
        Assert.Equal((string)StoredUser("U3001_002")["F_UserToken"], PlayerPrefs.GetString("Token"));
        // The keep-alive check keeps a session that no one took over.
        bool? alive = null;
        // The keep-alive callback reports true while the session's token is still the server's.
        UserLoad.Ins.SendLiveMess(ok => alive = ok);
        Wait(() => alive != null, 5, "the keep-alive check");
        Assert.True(alive);

        // Another device logs the account in: the keep-alive check (every 20 s) logs this one out.
        Peer("UserCheckLogin_31", "userUniqueCode=U3001_002");
        // 19 seconds plus up to 6 more in the Wait covers the 20-second keep-alive interval. The
        // code then goes back to the login scene and shows its tip.
        Host.RunFor(19);
        Wait(() => Scene() == "UserLoad" && TipsText("Tips") == "该账号已在其它设备登录", 6, "the logout");
    }

    [Fact]
    public void WrongPasswordShowsTheServerMessageAndStays()
    {
        SYLoginScene();
        // The same login steps, with a password the store rejects.
        Do("type Canvas/LoadRoot/Account " + UserPhone);
        Do("type Canvas/LoadRoot/Password wrong");
        Do("click Canvas/LoadRoot/LoadBtn");
        // The tip panel appears under "Canvas/Tips" and carries the server's own message.
        Wait(() => Find("Canvas/Tips") != null, 10, "the tip");
        Assert.Equal("账号或密码错误", TextOf("Canvas/Tips/Text"));
        Assert.Equal("UserLoad", Scene());
        // The account stays empty because the login never succeeded.
        Assert.Equal("", UserLoad.mUserAccount);
    }

    // ---------------------------------------------------------------- lobby calls

    [Fact]
    public void LobbyCallsAPeerAndEntersTheirPrivateChannelWhenAgreed()
    {
        // The lobby needs UserLoad from the login scene and the account state OldAccount sets. The
        // scene is loaded, given one frame, then built.
        LoginScene();
        OldAccount(UserPhone, 0);
        SceneManager.LoadScene("HalllScene");
        Host.RunFrames(1);
        HallLobbyScene();
        // The lobby is ready once TestHome.hall exists and its engine reports a connected state.
        Until(() => TestHome.hall != null && TestHome.hall.mRtcEngine.GetConnectionState() == agora_gaming_rtc.CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED, 5, "the lobby");
        Host.RunFrames(2);
        // The lobby channel is the company id set by OldAccount.
        Assert.Equal(UserLoad.CompanyId, TestHome.hall.mRtcEngine.ChannelName);
        Assert.Equal("专家版本ID:\n" + UserPhone, TextOf("Canvas/UserInfo/Text"));

        // A peer shows up in the lobby, is picked and called; the peer agrees.
        TestHome.hall.mRtcEngine.OnUserJoined(42, 0);
        Do("toggle Canvas/LoadUIRoot/UserList/Mask/UserGroup/Expert(Clone)");
        Assert.Equal("42", TextOf("Canvas/LoadUIRoot/UserList/CallBtn/Id"));
        Do("click Canvas/LoadUIRoot/UserList/CallBtn");
        // Pressing call sends a stream message whose D field is the callee's uid.
        Assert.Equal("T=2;D=42", TestHome.hall.mRtcEngine.SentStreamMessages.Last().data);
        Assert.Equal("呼叫中...", TextOf("Canvas/LoadUIRoot/CallUI/CallState"));
        uint me = TestHome.hall.mRtcEngine.LocalUid;
        // The peer's reply is addressed to this side's LocalUid; on it, the lobby engine is
        // dropped (hall becomes null) and the private channel scene loads.
        TestHome.hall.mRtcEngine.OnStreamMessage(42, 1, "T=10;D=" + me, 0);
        Assert.Null(TestHome.hall);
        Until(() => Scene() == "ChannelScene", 5, "the private channel");
        // The private channel is named after the peer's uid, and UserLoad's state becomes ONCALL.
        Assert.Equal("42", TestHome.app.mRtcEngine.ChannelName);
        Assert.Equal(UserLoad.UserLoadState.ONCALL, UserLoad.UsldState);
    }

    [Fact]
    public void IncomingCallOpensOnlyForThisUserAndRefusingClosesIt()
    {
        LoginScene();
        // Same lobby setup, as the expert account on side 1.
        OldAccount(ExpertPhone, 1);
        SceneManager.LoadScene("HalllScene");
        Host.RunFrames(1);
        HallLobbyScene();
        // Waits until the engine has a local uid and the user info text is shown, since incoming
        // calls are matched against that uid.
        Until(() => TestHome.hall != null && TestHome.hall.mRtcEngine.LocalUid != 0 && Find("Canvas/UserInfo/Text") != null && TextOf("Canvas/UserInfo/Text") != "", 5, "the lobby");
        uint me = TestHome.hall.mRtcEngine.LocalUid;
        // A call message addressed to another uid (me + 1) is ignored, and no call panel appears.
        TestHome.hall.mRtcEngine.OnStreamMessage(42, 1, "T=2;D=" + (me + 1), 0);
        Host.Frame();
        Assert.Null(Find("Canvas/LoadUIRoot/CallUI"));
        // The same message addressed to this side opens the call panel with the caller's uid, and
        // hides the quit button while it shows.
        TestHome.hall.mRtcEngine.OnStreamMessage(42, 1, "T=2;D=" + me, 0);
        Host.Frame();
        Assert.Equal("42正在呼叫您", TextOf("Canvas/LoadUIRoot/CallUI/CallState"));
        Assert.Null(Find("Canvas/QuitBtn"));
        // Refusing sends a message back to caller 42, closes the call panel and brings back the
        // quit button, without leaving the lobby.
        Do("click Canvas/LoadUIRoot/CallUI/StopBtn");
        Assert.Equal("T=3;D=42", TestHome.hall.mRtcEngine.SentStreamMessages.Last().data);
        Assert.Null(Find("Canvas/LoadUIRoot/CallUI"));
        Assert.NotNull(Find("Canvas/QuitBtn"));
        Assert.Equal("HalllScene", Scene());
    }

    // ---------------------------------------------------------------- expert waiting room

    [Fact]
    public void ExpertWaitingRoomListsUsersAndShowsACallUntilTheCallerHangsUp()
    {
        // The expert is signed in on the server first. The builder makes the waiting room when the
        // account login loads "MenuScene".
        SYLoadManager load = SYLoginScene();
        SignedIn(load, "E3001_001", SYLoadManager.RoleType.Expert);
        mScenes["MenuScene"] = () => RoomLobbyScene();
        // The user is logged in on the server so the waiting room has someone to list.
        Peer("UserCheckLogin_31", "userUniqueCode=U3001_002");
        Do("type Canvas/LoadRoot/Account " + ExpertPhone);
        Do("type Canvas/LoadRoot/Password old-expert");
        Do("click Canvas/LoadRoot/LoadBtn");
        // A user counts as listed only while a visible "Name" text shows their name; hidden copied
        // rows do not count.
        Func<bool> listed = () => UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.name == "Name" && t.text == "吴敏" && t.gameObject.activeInHierarchy);
        Wait(listed, 10, "the waiting user");
        // The room's header shows the signed-in expert's own name.
        Assert.Equal("周强", TextOf("RoomCanvas/User2UIRoot/UserInfo/Name"));

        // The user goes offline: the next poll hides its row; back online, it is listed again.
        Peer("UserLogout_31", "uniqueCode=U3001_002");
        Wait(() => !listed(), 10, "the offline user's row to go");
        Peer("UserCheckLogin_31", "userUniqueCode=U3001_002");
        Wait(listed, 10, "the user listed again");

        // The user calls; the room shows who calls, with Agree.
        Peer("UserAndExpertCall", "userAccount=U3001", "expertAccount=E3001", "roleType=002", "callFlag=1");
        Wait(() => Find("RoomCanvas/User1UIRoot/Agree") != null, 10, "the incoming call");
        Assert.Equal("吴敏", TextOf("RoomCanvas/User1UIRoot/Text"));

        // The user withdraws the call.
        Peer("UserAndExpertCall", "userAccount=U3001", "expertAccount=E3001", "roleType=002", "callFlag=0");
        Wait(() => Find("RoomCanvas/Tips/Text") != null && TextOf("RoomCanvas/Tips/Text") == "对方已挂断", 10, "the hang-up");
        Host.RunFor(1);
        Assert.Null(Find("RoomCanvas/User1UIRoot"));

        // A second call is answered: the live check passes and the conversation is set up.
        Peer("UserAndExpertCall", "userAccount=U3001", "expertAccount=E3001", "roleType=002", "callFlag=1");
        Wait(() => Find("RoomCanvas/User1UIRoot/Agree") != null, 10, "the second call");
        Do("click RoomCanvas/User1UIRoot/Agree");
        Wait(() => Find("RoomCanvas/Tips/Text") != null && TextOf("RoomCanvas/Tips/Text") == "呼叫接通中", 10, "the answer");
    }

    // ---------------------------------------------------------------- token login, version

    [Fact]
    public void TokenLoginReachesTheMenuAndLogsInUnderTheUsersRole()
    {
        // Takes the native-token path from the login scene to the menu as user U3001.
        SYLoadManager load = TokenLogin("U3001");
        Assert.Equal("MenuScene", Scene());
        // The token login leaves the refresh done, the user role and the user's unique code on
        // SYLoadManager.
        Assert.True(load.RefSYTokenFinish);
        Assert.Equal(SYLoadManager.RoleType.User, load.Role);
        Assert.Equal("U3001_002", load.MainUserInfo.F_UniqueCode);
        Assert.Equal("吴敏", TextOf("MenuCanvas/RoleRoot/UpUIRoot/Name"));
        // The server marks the user signed in, and the stored token matches the one saved under
        // SYLoadManager's key.
        Assert.Equal("1", (string)StoredUser("U3001_002")["F_UsingMark"]);
        Assert.Equal((string)StoredUser("U3001_002")["F_UserToken"], PlayerPrefs.GetString(SYLoadManager.TokenKey));
        Assert.Equal("U3001_002", UserLoad.mUserAccount);
        // The store's company for this user is checked along with the login.
        Assert.Equal("D01", (string)StoredUser("U3001_002")["F_UserCompany"]);
        // The areas and products fetched at login are the ones the user info update sends.
        Assert.NotEmpty(GetField<List<AreasDTO>>(load, "AreasList"));
        Assert.NotEmpty(GetField<List<ProductDTO>>(load, "ProductList"));
    }

    [Fact]
    public void UnknownRefreshTokenOffersARetry()
    {
        // A refresh token the store never issued makes the token login fail.
        SYLoadManager load = SYLoginScene();
        // The token is handed straight to the portal manager, and the login is started by calling
        // LoginEvent.
        SYServerManager.Ins.RefreshToken = "not-issued";
        load.LoginEvent();
        // The failure offers a retry on a "TipsB2" panel, and the code stays on the login scene
        // with the refresh not done.
        Wait(() => TipsText("TipsB2") != null, 10, "the retry choice");
        Assert.StartsWith("授权登录信息验证失败", TipsText("TipsB2"));
        Assert.False(load.RefSYTokenFinish);
        Assert.Equal("UserLoad", Scene());
    }

    [Fact]
    public void NewerVersionOffersTheDownload()
    {
        SYLoadManager load = SYLoginScene();
        // The seed's update record is changed in place, so the server answers the version check
        // with 9.0.0.
        JObject update = (JObject)TestWorld.Server.Store.Seed["appUpdate"];
        string old = (string)update["F_AppVersion"];
        update["F_AppVersion"] = "9.0.0";
        try
        {
            // CheckAppVersion asks the server; a version above the app's own shows the download
            // choice on "TipsB2".
            load.CheckAppVersion();
            Wait(() => TipsText("TipsB2") != null, 10, "the update choice");
        }
        finally
        {
            // The seed version is restored in finally, so a failed wait does not leave other tests
            // seeing the raised version.
            update["F_AppVersion"] = old;
        }
        Assert.Equal("检测到新版本，是否下载安装", TipsText("TipsB2"));
    }

    // ---------------------------------------------------------------- AI chat, QR check

    [Fact]
    public void AiQuestionFromTheMenuGetsTheAnswer()
    {
        TokenLogin("U3001");
        // The menu's second group, first button opens the AI chat; while the chat shows, the
        // menu's CanvasGroup alpha is 0.
        Do("click MenuCanvas/MainRoot/MenuGroup/BtnRoot2/List/Group/Btn1");
        Assert.Equal(0f, Find("MenuCanvas").GetComponent<CanvasGroup>().alpha);
        // The question goes through the chat panel's input and send button; the answer arrives as
        // a row Text from the server.
        Do("type ChatCanvas/AIChat/InputFieldRoot/Input 液压泵有异响怎么办");
        Do("click ChatCanvas/AIChat/InputFieldRoot/Send");
        Wait(() => UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.name == "Text" && t.text.Contains("液压系统异响多由油位过低")), 10, "the answer");
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.name == "Name" && t.text == "AI小蜜蜂：");
        // The chat panel clears the input after sending.
        Assert.Equal("", Find("ChatCanvas/AIChat/InputFieldRoot/Input").GetComponent<InputField>().text);

        // Closing the chat brings the menu back.
        Do("click ChatCanvas/AIChat/UPUI/Close");
        Assert.Equal(1f, Find("MenuCanvas").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void QrCheckShowsTheMachineOrTheFailure()
    {
        // The camera image is set before the panel opens, so the scanner reads this code on its
        // first frames.
        ShowCamera("QR-SY75C-0001");
        TokenLogin("U3001");
        // The first group's second button opens the QR panel; a known code fills the result text
        // with the machine's fields and shows Result1.
        Do("click MenuCanvas/MainRoot/MenuGroup/BtnRoot1/List/Group/Btn2");
        Wait(() => Find("QRCheck/Result") != null && TextOf("QRCheck/Result") != "", 10, "the machine");
        Assert.Contains("materialName:小型挖掘机", TextOf("QRCheck/Result"));
        Assert.True(Find("QRCheck/Result/ResultRoot/Result1") != null);

        // Closed, then opened again in front of a code the server does not know.
        Do("click QRCheck/Logout");
        ShowCamera("QR-UNKNOWN");
        Do("click MenuCanvas/MainRoot/MenuGroup/BtnRoot1/List/Group/Btn2");
        Wait(() => Find("QRCheck/Result") != null && TextOf("QRCheck/Result") != "", 10, "the failure");
        Assert.Contains("失败", TextOf("QRCheck/Result"));
        // An unknown code shows a failure in the result text, with Result2 shown and Result1 not.
        Assert.True(Find("QRCheck/Result/ResultRoot/Result2") != null && Find("QRCheck/Result/ResultRoot/Result1") == null);
    }

    // ---------------------------------------------------------------- hall

    [Fact]
    public void HallPicksAnOrderAndAnAreaThenListsExpertsForIt()
    {
        // The user needs both the old sign-in and the portal token, since the hall asks the portal
        // for areas and products.
        SYLoadManager load = SYLoginScene();
        SignedIn(load, "U3001_002", SYLoadManager.RoleType.User);
        PortalToken("U3001");
        // Both builders are registered before the hall is loaded, because the hall's Start leads
        // on to "UserList".
        mScenes["AanyHallScene"] = () => HallScene();
        mScenes["UserList"] = () => UserListScene();
        // The first product comes without its types, so its type list is added after the second's.
        JObject first = (JObject)Store.Seed["products"][0];
        JToken types = first["arExpertProductTypeList"];
        first["arExpertProductTypeList"] = new JArray();
        // The hall is loaded through SYLoadManager, as the menu would.
        load.LoadScene(MyScene.HallScene);
        const string condition = "HallCanvas/MainUIRoot/ExpertRetrieve/Condition/";
        try
        {
            // Both dropdowns have more than one option once the areas and products arrive, since
            // option 0 is the "all" entry.
            Wait(() => Find(condition + "Areas/Dropdown") != null && Find(condition + "Areas/Dropdown").GetComponent<Dropdown>().options.Count > 1
                && Find(condition + "Product/Dropdown").GetComponent<Dropdown>().options.Count > 1, 10, "the areas and products");
            // One more second lets the product types arrive as well.
            Host.RunFor(1);
            // The first product shows no types of its own, not the second product's.
            Do("select " + condition + "Product/Dropdown 1");
            Assert.Single(Find(condition + "ProductType/Dropdown").GetComponent<Dropdown>().options);
        }
        finally
        {
            // The first product's types are put back in finally, so a failure here does not change
            // the seed for other tests.
            first["arExpertProductTypeList"] = types;
        }
        // A type of the second product is picked, then the product goes back to "全部", and with it the type.
        Do("select " + condition + "Product/Dropdown 2");
        Do("select " + condition + "ProductType/Dropdown 1");
        Do("select " + condition + "Product/Dropdown 0");
        Do("toggle HallCanvas/OrderRoot/ChoiceRoot/PhoneType/Evi");
        GameObject row = null;
        // The order row is found from its visible "SRV20263001" text: Text, then srvNo, then
        // DataRoot, then the copied Item row, three parents up.
        Wait(() => (row = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text == "SRV20263001" && t.gameObject.activeInHierarchy)
            .Select(t => t.transform.parent.parent.parent.gameObject).FirstOrDefault()) != null, 10, "the user's order");
        // AddOrder takes the order into the hall's order info, and area 1 is picked before
        // starting.
        row.transform.Find("AddOrder").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("SRV20263001", TextOf("HallCanvas/MainUIRoot/OrderInfo/Black/ID/Text"));
        Do("select " + condition + "Areas/Dropdown 1");
        Do("click HallCanvas/MainUIRoot/BtnRoot/Start");
        Wait(() => Scene() == "UserList", 5, "the expert list");
        const string state = "Canvas/User2UIRoot/Black/UserListRoot/OrderState/";
        Assert.Equal("SRV20263001", TextOf(state + "ID/Text"));
        // The state text joins area, product and type with '/'; here the product and type are both
        // the "all" option.
        Assert.Equal("华北/全部/全部", TextOf(state + "Text"));
        // The list asks for experts of the chosen area only.
        Wait(() => UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.name == "Name" && t.text == "周强" && t.gameObject.activeInHierarchy), 10, "an expert of the area");
        // Every visible copied row's Account text starts with the chosen area name, so the list
        // asked for that area only.
        Assert.All(UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.name == "Account" && t.transform.parent.name.StartsWith("Item(") && t.gameObject.activeInHierarchy),
            t => Assert.StartsWith("华北", t.text));
    }

    // ---------------------------------------------------------------- call, room

    /// <summary>The user signed in and on the UserList scene, with the online expert's row shown.</summary>
    GameObject ExpertRowInUserList()
    {
        // Signs in as the user, brings the expert online on the server, then loads and builds
        // "UserList".
        SYLoadManager load = SYLoginScene();
        SignedIn(load, "U3001_002", SYLoadManager.RoleType.User);
        Peer("UserCheckLogin_31", "userUniqueCode=E3001_001");
        SceneManager.LoadScene("UserList");
        Host.RunFrames(1);
        UserListScene();
        GameObject row = null;
        // The row is the parent of a visible "Name" text showing the expert's name, so it is the
        // copied Item row.
        Wait(() => (row = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.name == "Name" && t.text == "周强" && t.gameObject.activeInHierarchy)
            .Select(t => t.transform.parent.gameObject).FirstOrDefault()) != null, 10, "the expert's row");
        return row;
    }

    [Fact]
    public void UserCallsAnExpertAndJoinsTheRoomWhenAnswered()
    {
        GameObject row = ExpertRowInUserList();
        // The row's call button is shown because the expert is online.
        Assert.True(row.transform.Find("CallBtn").gameObject.activeSelf);
        row.transform.Find("CallBtn").GetComponent<Button>().onClick.Invoke();
        // After the call, the store marks the expert "3"; the call panel then shows the expert's
        // name.
        Wait(() => (string)StoredUser("E3001_001")["F_UsingMark"] == "3", 10, "the expert being called");
        Assert.Equal("周强", TextOf("Canvas/User1UIRoot/Text"));

        // The expert side creates the room on the server; the reply's data is the room name.
        JObject answer = Peer("CreateConversationRoom_31", "userUniqueCode=U3001_002", "expertUniqueCode=E3001_001", "roleType=001");
        Assert.Equal("success", (string)answer["state"]);
        string room = (string)answer["data"];
        // The user side then loads the call room and joins that channel on side 0.
        Wait(() => Scene() == "ChannelScene", 10, "the call room");
        Assert.Equal(room, TestHome.app.mChannelName);
        Assert.Equal(room, TestHome.app.mRtcEngine.ChannelName);
        Assert.Equal(0, TestHome.app.mUserType);
    }

    [Fact]
    public void RefusedCallClosesTheWaitAndALostServerLeavesTheList()
    {
        GameObject row = ExpertRowInUserList();

        // The expert goes offline before the list refreshes: the server refuses the call.
        Peer("UserLogout_31", "uniqueCode=E3001_001");
        row.transform.Find("CallBtn").GetComponent<Button>().onClick.Invoke();
        Wait(() => TipsText("Tips") == "对方不在线", 10, "the refusal");
        // One more second lets the call panel close. The user's mark stays "1", as the call never
        // started.
        Host.RunFor(1);
        Assert.Null(Find("Canvas/User1UIRoot"));
        Assert.Equal("1", (string)StoredUser("U3001_002")["F_UsingMark"]);

        // No poll reply for the timeout (polling paused): the list tells so and leaves for the menu.
        Assert.Equal("UserList", Scene());
        // Stopping the list polling means no poll reply arrives. After
        // ServerMessManager.HeartBeatTimeout (plus 5 seconds of slack), the list shows the
        // lost-server tip and goes to the menu.
        SYPubRoomManager.Ins.NeedUpdateUserList = false;
        Until(() => TipsText("Tips") == "已与服务器断开连接！", ServerMessManager.HeartBeatTimeout + 5, "the lost server");
        Until(() => Scene() == "MenuScene", 5, "the menu");
    }

    [Fact]
    public void ExpertInTheCallRoomMeetsThePeerAndLeavesBackToTheMenu()
    {
        SYLoadManager load = SYLoginScene();
        // Brings both sides to a started call on the server, then asks it for the room name.
        SignedIn(load, "E3001_001", SYLoadManager.RoleType.Expert);
        Peer("UserCheckLogin_31", "userUniqueCode=U3001_002");
        Peer("UserAndExpertCall_31", "userUniqueCode=U3001_002", "expertUniqueCode=E3001_001", "roleType=002", "callFlag=1", "assistType=001");
        string room = (string)Peer("CreateConversationRoom_31", "userUniqueCode=U3001_002", "expertUniqueCode=E3001_001", "roleType=001")["data"];
        // TestHome is made by hand because no scene here holds one; JoinMeetRoom loads the call
        // room as side 1.
        Make("GameController", typeof(TestHome));
        TestHome.Ins.JoinMeetRoom(room, 1);
        Until(() => Scene() == "ChannelScene", 5, "the call room");
        // The engine from JoinMeetRoom is already held, so ChannelScene keeps it; Global takes the
        // engine's local uid as mUserId.
        Global global = ChannelScene(1);
        Assert.Equal(TestHome.app.mRtcEngine.LocalUid, global.mUserId);
        // The store marks the expert "4" once in the room.
        Assert.Equal("4", (string)StoredUser("E3001_001")["F_UsingMark"]);

        // The streaming user joins: the room tells it this side's user type.
        TestHome.app.mRtcEngine.OnUserJoined(99, 0);
        Assert.Equal(1, TestHome.app.mCallCount);
        Assert.Contains(TestHome.app.mRtcEngine.SentStreamMessages, m => m.data.StartsWith("T=" + (int)SendCmdState.UserType + ";"));

        // Leaving drops the engine at once, then the scene goes to the menu; the store's mark goes
        // back to "1" and F_RoomId is cleared.
        TestHome.Ins.onLeaveButtonClicked();
        Assert.Null(TestHome.app);
        Wait(() => Scene() == "MenuScene", 5, "the menu after leaving");
        Wait(() => (string)StoredUser("E3001_001")["F_UsingMark"] == "1", 5, "the server to see the expert leave");
        Assert.Equal("", (string)StoredUser("E3001_001")["F_RoomId"]);
    }

    // ---------------------------------------------------------------- rules of the room's parts

    [Fact]
    public void CallChannelSharesOnlyFromTheStreamingSideAndCountsPeers()
    {
        LoginScene();
        // Each pass joins as one side: 0 is the streaming side and 1 the expert.
        foreach (int userType in new[] { 0, 1 })
        {
            // Clearing the engine makes each pass's JoinMeetRoom load a new one.
            TestHome.app = null;
            GameObject home = Make("GameController", typeof(TestHome));
            home.GetComponent<TestHome>().JoinMeetRoom("room-" + userType, userType);
            Until(() => TestHome.app != null && TestHome.app.mRtcEngine.GetConnectionState() == agora_gaming_rtc.CONNECTION_STATE_TYPE.CONNECTION_STATE_CONNECTED, 5, "the join");
            io.agora.rtc.demo.TestHelloUnityVideo app = TestHome.app;
            Host.RunFrames(2);
            Assert.Equal("ChannelScene", Scene());
            // Only side 0 may share its screen.
            Assert.Equal(userType == 0, app.mCanShareScreen);
            // Two joins and one leave: 2 - 1 = 1 peer counted.
            app.mRtcEngine.OnUserJoined(5, 0);
            app.mRtcEngine.OnUserJoined(6, 0);
            app.mRtcEngine.OnUserOffline(5, agora_gaming_rtc.USER_OFFLINE_REASON.QUIT);
            Assert.Equal(1, app.mCallCount);
            // Joining again while in the channel keeps the engine, its side and its channel.
            home.GetComponent<TestHome>().JoinMeetRoom("other", 1 - userType);
            Host.RunFor(0.5f);
            Assert.Same(app, TestHome.app);
            Assert.Equal(userType, app.mUserType);
            Assert.Equal("room-" + userType, app.mRtcEngine.ChannelName);
            // Leave clears the channel name; unloading the engine leaves QueryEngine with nothing.
            app.leave();
            Host.RunFrames(2);
            Assert.Null(app.mRtcEngine.ChannelName);
            app.unloadEngine();
            Assert.Null(agora_gaming_rtc.IRtcEngine.QueryEngine());
            // The TestHome object is destroyed so the next pass makes a fresh one.
            UnityEngine.Object.DestroyImmediate(home);
        }
    }

    // ---------------------------------------------------------------- rules of the room's parts

    [Fact]
    public void ModelDownloaderFetchesOnceThenLoadsTheKeptFile()
    {
        // The store saves the file and returns its path, which is joined to the base url.
        string url = TestWorld.Server.BaseUrl + TestWorld.Server.Store.SaveFile("Models", "pump.obj", System.Text.Encoding.UTF8.GetBytes("o pump"));
        MyAssetDownloader loader = Make("ModelDownloader", typeof(MyAssetDownloader)).GetComponent<MyAssetDownloader>();
        int finished = 0;
        loader.OnLoadFinish = () => finished++;
        // The model loader counts finished loads; the first load downloads the file and keeps it
        // under Models, named by the url's file name.
        loader.OnLoad(url, false);
        Until(() => finished == 1, 10, "the first load");
        string kept = System.IO.Path.Combine(Application.persistentDataPath, "Models", System.IO.Path.GetFileName(url));
        Assert.Equal("o pump", System.IO.File.ReadAllText(kept));
        Assert.NotNull(loader.LoadModel);

        // The second load of the same name reads the kept file, even when the server no longer has it.
        System.IO.File.WriteAllText(kept, "o kept");
        // The query string changes the url, but the test expects the same kept file to be read and
        // left as is.
        loader.OnLoad(url + "?v=2", false);
        Until(() => finished == 2, 10, "the second load");
        Assert.Equal("o kept", System.IO.File.ReadAllText(kept));

        // A failed download keeps nothing and does not report a model.
        loader.OnLoad(TestWorld.Server.BaseUrl + "/Files/Models/missing.obj", false);
        Host.RunFor(2);
        Assert.Equal(2, finished);
        Assert.False(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "Models", "missing.obj")));
    }

    [Fact]
    public void DrawingOnAFrozenFrameMakesStrokesSendsThemAndRevokes()
    {
        // Expert side (1), drawing on screen with the brush tool.
        Global global = ChannelScene(1);
        CDrawLineForTouch draw = global.DrawTouSrc;
        draw.mDrawInScreen = true;
        draw.SetCurrentTool((int)CDrawLineForMessage.CURRENTTOOL.BRUSH);
        Transform root = draw.LineRoot.transform;

        // Three strokes: three points, two points, and a one-point tap.
        Stroke(new Vector2(100, 100), new Vector2(160, 100), new Vector2(220, 140));
        Stroke(new Vector2(300, 300), new Vector2(400, 300));
        Stroke(new Vector2(500, 500));
        // One more frame lets the last release be handled.
        Host.Frame();
        // Two strokes kept; a tap without a move leaves no line.
        Assert.Equal(2, root.childCount);
        Assert.Equal(3, root.GetChild(0).GetComponent<LineRenderer>().positionCount);
        // Down and up carry the point, moves the change since the last sent point.
        List<string> sent = TestHome.app.mRtcEngine.SentStreamMessages.Select(m => m.data).ToList();
        // Messages for the first stroke: sent[0] is the press at (100,100); sent[1] is the move to
        // (160,100), sent as the change 60,0; sent[2] is the change 60,40; sent[3] is the release
        // at (220,140), sent as a full point.
        Assert.Equal("T=" + (int)SendCmdState.DRAW + ";P=" + (int)DrawCmd.ONCLICK + ";X=100;Y=100", sent[0]);
        Assert.Equal("T=" + (int)SendCmdState.DRAW + ";P=" + (int)DrawCmd.ONTOUCH + ";X=60;Y=0", sent[1]);
        Assert.Equal("T=" + (int)SendCmdState.DRAW + ";P=" + (int)DrawCmd.ONUN + ";X=220;Y=140", sent[3]);

        // After Revoke(1) one line is left. A new stroke followed by Revoke(0) leaves none, and
        // the sign id counter is then 1.
        draw.Revoke(1);
        Host.Frame();
        Assert.Equal(1, root.childCount);
        Stroke(new Vector2(100, 100), new Vector2(200, 200));
        draw.Revoke(0);
        Host.Frame();
        Assert.Equal(0, root.childCount);
        Assert.Equal(1, draw.m_numSignID);
    }

    [Fact]
    public void ThePlacedModelFollowsTheWholeDrag()
    {
        // Streaming side; the user type is then set to Normal, and a CamDir object gives the
        // camera's horizontal direction.
        Global global = ChannelScene(0);
        TestHome.app.mUserType = (int)UserType.Normal;
        Make("Main Camera/CamDir", typeof(GetCamHorDir));
        GameObject model = Make("Model");
        // The model to move is handed to FileTransManager's private mPutModel, and the current
        // tool is set to MODEL.
        SetField(Find("FileTransManager/FileTransManager").GetComponent<FileTransManager>(), "mPutModel", model);
        global.DrawTouSrc.m_currentTool = CDrawLineForMessage.CURRENTTOOL.MODEL;
        Host.Frame();

        // 120 px to the right, 10 px a frame: the model goes 0.12 along the camera's right, though it moves only every 0.1 s.
        Stroke(Enumerable.Range(0, 13).Select(i => new Vector2(400 + 10 * i, 400)).ToArray());
        Assert.Equal(0.12f, model.transform.position.x, 2);
    }

    [Fact]
    public void TheStreamingSideDrawsTheExpertsStrokeFromMessagesAndRevokesIt()
    {
        Global global = ChannelScene(0);
        // Streaming side, drawing not in screen space; AddRemoteMatch pairs remote uid 7 with this
        // side's user.
        global.DrawTouSrc.mDrawInScreen = false;
        global.AddRemoteMatch(7, global.mUserId);
        RemoteControlManager rc = Find("RemoteControlManager").GetComponent<RemoteControlManager>();
        // Messages from uid 7 go straight to RemoteControlManager, one frame each: a press at
        // X=100, two moves of +60, and a release at 220.
        foreach (string m in new[] { "T=1;B=1", "T=3;P=1;X=100;Y=100", "T=3;P=4;X=60;Y=0", "T=3;P=4;X=60;Y=0", "T=3;P=3;X=220;Y=100" })
        {
            rc.OnStreamMessage(7, 1, m, m.Length);
            Host.Frame();
        }
        Transform root = global.DrawMessSrc.LineRoot.transform;
        Assert.Equal(1, root.childCount);
        LineRenderer line = root.GetChild(0).GetComponent<LineRenderer>();
        // Moves carry the change since the last point, so they add up: 100, 160, 220.
        Assert.Equal(3, line.positionCount);
        Assert.Equal(line.GetPosition(1).x - line.GetPosition(0).x, line.GetPosition(2).x - line.GetPosition(1).x, 3);
        Assert.Equal(line.GetPosition(0).y, line.GetPosition(2).y, 3);

        // The "B=21" message with uid 7 removes the line; 8 is the message's length.
        rc.OnStreamMessage(7, 1, "T=1;B=21", 8);
        Host.Frame();
        Assert.Equal(0, root.childCount);
    }

    /// <summary>
    /// Calls a non-public instance method by name; a public or static method is not found, and the
    /// call then throws. The result is cast to T.
    /// </summary>
    static T Call<T>(object target, string name, params object[] args)
    {
        return (T)target.GetType().GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(target, args);
    }

    [Fact]
    public void PcDrawPositionIsTheReverseOfThePcTouchPosition()
    {
        // Expert side on PC, with the view made 1200x675 and centered at (900,500) on screen.
        Global global = ChannelScene(1, Platform.PC);
        RectTransform view = global.ConViewSize.mRect;
        view.sizeDelta = new Vector2(1200, 675);
        view.position = new Vector3(900, 500, 0);
        RemoteControlManager rc = Find("RemoteControlManager").GetComponent<RemoteControlManager>();
        // mYViewInfo is this screen's info, read by reflection; the peer is taken to be a
        // 1080x1920 phone.
        ScreenInfo mine = GetField<ScreenInfo>(rc, "mYViewInfo");
        ScreenInfo phone = new ScreenInfo(1080, 1920);
        foreach (Vector3 p in new[] { new Vector3(700, 400, 0), new Vector3(1100, 650, 0), new Vector3(900, 500, 0) })
        {
            // PC touch -> the phone's 1080x1920 frame -> back on this screen as a received point -> the PC's view.
            Vector3 sent = Call<Vector3>(rc, "AdjustTouchPosForPC", p, 1);
            Vector3 received = new Vector3(mine.RealX(phone.RatioX((int)sent.x)), mine.RealY(phone.RatioY((int)sent.y)), 0);
            Vector3 drawn = Call<Vector3>(rc, "AdjustDrawPosForPC", received);
            // The int casts on the sent point lose under a pixel, so the round trip must come back
            // within 2 px.
            Assert.True(Vector3.Distance(p, drawn) < 2f, p + " came back as " + drawn);
        }

        // A phone draws full screen: both keep the point.
        UserLoad.Ins.RunPaltform = Platform.PHONE;
        Assert.Equal(new Vector3(700, 400, 0), Call<Vector3>(rc, "AdjustDrawPosForPC", new Vector3(700, 400, 0)));
        Assert.Equal(new Vector3(700, 400, 0), Call<Vector3>(rc, "AdjustTouchPosForPC", new Vector3(700, 400, 0), 1));
    }
}
