using System;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using StubServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The world every test runs in: the replacement server started once in-process on a free port, and a data
/// folder whose settings point at it (Resources and the other StreamingAssets are the shipped ones).
/// </summary>
public static class TestWorld
{
    public static readonly string SourceData = FindDataPath();
    public static readonly ServerHost Server = Start();
    public static readonly string DataPath = MakeDataPath();

    static ServerHost Start()
    {
        ServerHost host = StubServer.Server.Start(0);
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => host.Stop();
        return host;
    }

    static string FindDataPath([CallerFilePath] string source = "")
    {
        return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(source)), "Assets");
    }

    static string MakeDataPath()
    {
        string dir = Path.Combine(Path.GetTempPath(), "player-tests", "data-" + Server.Port);
        Directory.CreateDirectory(Path.Combine(dir, "StreamingAssets"));
        string resources = Path.Combine(dir, "Resources");
        if (!Directory.Exists(resources)) Directory.CreateSymbolicLink(resources, Path.Combine(SourceData, "Resources"));
        foreach (string file in Directory.GetFiles(Path.Combine(SourceData, "StreamingAssets")))
        {
            string text = File.ReadAllText(file);
            string target = Path.Combine(dir, "StreamingAssets", Path.GetFileName(file));
            if (file.EndsWith(".json")) File.WriteAllText(target, Regex.Replace(text, @"127\.0\.0\.1:\d+", "127.0.0.1:" + Server.Port));
            else File.Copy(file, target, true);
        }
        return dir;
    }
}

/// <summary>Each test starts on a fresh player: no objects, time zero, PlayerPrefs in a new folder.</summary>
public abstract class PlayerTest : IDisposable
{
    protected PlayerTest()
    {
        Host.Reset();
        string persistent = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
        Host.Configure(TestWorld.DataPath, persistent);
    }

    public virtual void Dispose()
    {
        Host.Reset();
    }

    static readonly HttpClient Http = new HttpClient();

    protected static Store Store { get { return TestWorld.Server.Store; } }

    /// <summary>A DataCtrl call as another user (the shared token).</summary>
    protected static JObject Call(string api, string query)
    {
        var req = new HttpRequestMessage(HttpMethod.Get, TestWorld.Server.BaseUrl + "/InterfaceManage/DataCtrl/" + api + "?" + query);
        req.Headers.Add("authToken", Store.Cred("defaultToken"));
        return JObject.Parse(Http.Send(req).Content.ReadAsStringAsync().Result);
    }

    /// <summary>Runs frames until the condition holds; fails the test after the given simulated seconds.</summary>
    protected static void Until(Func<bool> done, float seconds = 20, string what = "condition")
    {
        Assert.True(Host.RunUntil(done, seconds), "timed out waiting for " + what + "\n" + Program.Describe());
    }

    /// <summary>A user's input, as the start takes it.</summary>
    protected static void Do(string command)
    {
        Assert.True(Program.Command(command));
        Host.RunFrames(3);
    }

    /// <summary>A user's input, as the start takes it, and what the engine logged meanwhile.</summary>
    protected static string LogOf(string command)
    {
        TextWriter console = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try
        {
            Do(command);
        }
        finally
        {
            Console.SetError(console);
        }
        return log.ToString();
    }

    protected static GameObject Find(string path)
    {
        return Program.FindPath(path);
    }

    protected static string TextOf(string path)
    {
        GameObject go = Find(path);
        Assert.True(go != null, "no active object " + path + "\n" + Program.Describe());
        return go.GetComponent<Text>().text;
    }
}

/// <summary>A test that starts the app as the start does: generation A's first scene with Main and its managers.</summary>
public abstract class AppTest : PlayerTest
{
    /// <summary>Main reads the screen when it starts: upright runs the phone screens, landscape the PC ones.</summary>
    protected AppTest(bool upright = false)
    {
        ClearDownloads();
        if (upright)
        {
            Screen.width = 1080;
            Screen.height = 1920;
        }
        Program.BuildFirstScene();
        Host.RunFrames(3);
    }

    public override void Dispose()
    {
        ClearDownloads();
        base.Dispose();
    }

    /// <summary>Logs in from the start screen with phone and password (consenting) and waits for the phone home screen.</summary>
    protected static void LogIn(string phone, string password)
    {
        Do("click UIRoot/UIStressTesting/StartTest");
        Until(() => Find("UIRoot/UILogin/LoginByPassWord") != null && !UIManager.isShow("UIVersionCheck"), 20, "login screen");
        Do("type UIRoot/UILogin/PhoneNumber " + phone);
        Do("type UIRoot/UILogin/PassWord " + password);
        if (!Find("UIRoot/UILogin/PrivacyToggle").GetComponent<Toggle>().isOn) Do("toggle UIRoot/UILogin/PrivacyToggle");
        Do("click UIRoot/UILogin/LoginByPassWord");
        Until(() => UIManager.isShow("UIUserMenu") || UIManager.isShow("UIMainExpert"), 30, "home screen");
    }

    /// <summary>
    /// The shared downloader's queues are statics that outlive a reset: they start empty, as in a new app, so that
    /// callbacks left on destroyed rows do not throw in its Update in the tests that follow.
    /// </summary>
    static void ClearDownloads()
    {
        foreach (Type type in new[] { typeof(DownloadManager), typeof(ResLoadManager) })
        {
            foreach (System.Reflection.FieldInfo f in type.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static))
            {
                f.FieldType.GetMethod("Clear", Type.EmptyTypes)?.Invoke(f.GetValue(null), null);
            }
        }
    }
}
