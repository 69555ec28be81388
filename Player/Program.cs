// The start: what the host (the Unity player) does for generation A. It builds what the first scene holds,
// runs the engine stand-in's loop and takes a user's input from standard input, one command a line
// (options: --data DIR, the data folder; --portrait, an upright phone screen instead of a landscape one;
// --product, Main as the shipped scene holds it, isTest false, so the login screen opens instead of the load test):
//   click PATH | type PATH TEXT | toggle PATH | select PATH INDEX | drag X1 Y1 X2 Y2 | send OBJECT METHOD [TEXT]
//   | wait SECONDS | show | quit
// PATH is a GameObject path under a root object (e.g. UIRoot/UILogin/BtnLogin), or a unique object name.
// send calls METHOD with TEXT on the components of the active object OBJECT (found as PATH is), as UnitySendMessage does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null;
        bool product = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--product") product = true;
            else if (args[i] == "--portrait")
            {
                // A phone held upright: Main then opens the phone screens instead of the PC ones.
                UnityEngine.Screen.width = 1080;
                UnityEngine.Screen.height = 1920;
                UnityEngine.Screen.orientation = ScreenOrientation.Portrait;
            }
        }
        Host.Configure(data ?? FindDataPath());
        Host.RealTime = true;
        // The file chooser takes the path the user types on the next line.
        OpenFileDialogUtil.NextPath = () =>
        {
            Console.WriteLine("file? ");
            return Console.ReadLine();
        };
        BuildFirstScene(product);
        Host.RunFrames(3);
        Console.WriteLine(Describe());

        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                if (!Command(line)) break;
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            Host.RunFrames(3);
            Console.WriteLine(Describe());
        }
        if (!Host.QuitRequested) Host.Quit();
        return 0;
    }

    /// <summary>The first scene: Main, the managers reached through their static instance, the EventSystem and the scene's views.</summary>
    public static GameObject BuildFirstScene(bool product = false)
    {
        foreach (string view in new[] { "Alert", "Tips", "Confirm", "ARCommon" })
        {
            GameObject prefab = Resources.Load<GameObject>(view);
            if (prefab != null) UnityEngine.Object.Instantiate(prefab).name = view;
        }
        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject go = new GameObject("Main");
        // The scene's values are set before Awake, so the object wakes once Main holds them.
        go.SetActive(false);
        go.AddComponent<ServerManager>();
        go.AddComponent<JalvoriaServerManager>();
        go.AddComponent<MsgPolling>();
        go.AddComponent<AgoraManager>();
        go.AddComponent<AgoraStreamMsg>();
        go.AddComponent<SYVideoUpload>();
        go.AddComponent<DownloadManager>();
        go.AddComponent<Main>().isTest = !product;
        go.SetActive(true);
        return go;
    }

    static string FindDataPath()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        {
            string p = Path.Combine(d.FullName, "Assets");
            if (Directory.Exists(p)) return p;
        }
        return Path.GetFullPath("Assets");
    }

    /// <summary>Runs one command; false ends the session.</summary>
    public static bool Command(string line)
    {
        string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        string verb = parts[0];
        switch (verb)
        {
            case "quit":
                return false;
            case "show":
                return true;
            case "wait":
                Host.RunFor(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
                return true;
            case "drag":
                Drag(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1)
                    .Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray());
                return true;
        }
        GameObject go = FindPath(parts[1]);
        if (go == null) throw new Exception("no active object " + parts[1]);
        switch (verb)
        {
            case "click":
                ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                break;
            case "type":
                InputField input = go.GetComponent<InputField>();
                input.text = parts.Length > 2 ? parts[2] : "";
                input.onEndEdit.Invoke(input.text);
                break;
            case "toggle":
                Toggle toggle = go.GetComponent<Toggle>();
                toggle.isOn = !toggle.isOn;
                break;
            case "select":
                go.GetComponent<Dropdown>().value = int.Parse(parts[2]);
                break;
            case "send":
                string[] call = parts[2].Split(new[] { ' ' }, 2);
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = mb.GetType().GetMethod(call[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
                    if (m != null) m.Invoke(mb, new object[] { call.Length > 1 ? call[1] : "" });
                }
                break;
            default:
                throw new Exception("unknown command " + verb);
        }
        return true;
    }

    /// <summary>A finger on the screen, and the mouse the player makes of it: down at (x1, y1), moved to (x2, y2) over ten steps, up.</summary>
    static void Drag(float[] p)
    {
        for (int i = 0; i <= 10; i++)
        {
            Vector2 at = Vector2.Lerp(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]), i / 10f);
            Input.mousePosition = at;
            Input.touches = new[] { new Touch { fingerId = 0, position = at } };
            if (i == 0) Input.SetMouseButton(0, true);
            Host.RunFrames(3);
        }
        Input.SetMouseButton(0, false);
        Host.RunFrames(1);
        Input.touches = new Touch[0];
    }

    static IEnumerable<GameObject> Roots()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
    }

    public static GameObject FindPath(string path)
    {
        foreach (GameObject root in Roots())
        {
            if (root.name == path) return root;
            if (path.StartsWith(root.name + "/"))
            {
                Transform t = root.transform.Find(path.Substring(root.name.Length + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
        }
        List<GameObject> named = UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => t.name == path || (path.Contains("/") && ("/" + FullPath(t)).EndsWith("/" + path)))
            .Select(t => t.gameObject).ToList();
        return named.Count == 1 ? named[0] : null;
    }

    static string FullPath(Transform t)
    {
        return t.parent == null ? t.name : FullPath(t.parent) + "/" + t.name;
    }

    /// <summary>The active UI tree: objects with their texts, input fields, toggles and dropdowns.</summary>
    public static string Describe()
    {
        StringBuilder sb = new StringBuilder();
        foreach (GameObject root in Roots())
        {
            if (root.name == "Main" || root.name == "EventSystem") continue;
            Print(root.transform, 0, sb);
        }
        return sb.ToString();
    }

    static void Print(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy) return;
        string what = "";
        InputField input = t.GetComponent<InputField>();
        Toggle toggle = t.GetComponent<Toggle>();
        Dropdown dropdown = t.GetComponent<Dropdown>();
        Text text = t.GetComponent<Text>();
        if (input != null) what = " [" + input.text + "]";
        else if (toggle != null) what = toggle.isOn ? " (x)" : " ( )";
        else if (dropdown != null) what = " <" + (dropdown.options.Count > dropdown.value ? dropdown.options[dropdown.value].text : "") + ">";
        else if (text != null && !string.IsNullOrEmpty(text.text)) what = " \"" + text.text.Replace("\n", "\\n") + "\"";
        if (t.GetComponent<Button>() != null) what += " (button)";
        sb.Append(' ', depth * 2).Append(t.name).Append(what).Append('\n');
        if (input != null) return;
        foreach (Transform c in t) Print(c, depth + 1, sb);
    }
}
