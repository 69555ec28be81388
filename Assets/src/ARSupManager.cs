/*
 * Decides whether this device model can run AR by checking it against a text list. Constructing
 * the object registers it as Instance and calls Init. Init first loads the cached list from
 * PlayerPrefs, then starts an asynchronous WebClient download. When the download completes, the
 * text replaces the list, is cached under the same key, and OnSupportListUpdate fires.
 * CheckARSupState matches SystemInfo.deviceModel against whichever list is current at the moment
 * it is called.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;

public class ARSupManager
{
    private ARSupportState supportState = ARSupportState.Unknow;

    /// <summary>
    /// The URL is read from the AppSettings key arSupportListUrl, and the built-in value is used
    /// when that key is absent.
    /// </summary>
    private static readonly string SUPPORT_LIST_SERVER_ADDR = AppSettings.Get("arSupportListUrl", "http://203.0.113.10/Content/File/AppFiles/support.txt");
    /// <summary>
    /// This is a PlayerPrefs key, not a file path.
    /// </summary>
    private const string SUPPORT_LIST_LOCAL_PATH = "SupportList";

    private static ARSupManager mARSupManager;
    public static ARSupManager Instance
    {
        get
        {
            return mARSupManager;
        }
    }

    private WebClient client;

	//支持列表
    string supportList;
    /// <summary>
    /// Raised only after a downloaded list is saved, not when the cached copy is loaded.
    /// </summary>
    public Action OnSupportListUpdate;

    public ARSupManager()
    {
        mARSupManager = this;
        Init();
    }

    #region 加载检授权

    private void LoadFromServer()
    {
        client = new WebClient();
        Uri ARSupportAddress = new Uri(SUPPORT_LIST_SERVER_ADDR);
        client.OpenReadCompleted += new OpenReadCompletedEventHandler(OpenReadCallback);
        client.OpenReadAsync(ARSupportAddress);
    }
    /// <summary>
    /// If the download failed, reading e.Result throws, so SaveToLocal is skipped and the cached
    /// list stays. The finally block still closes the reader and stream and drops the client.
    /// </summary>
    private void OpenReadCallback(object sender, OpenReadCompletedEventArgs e)
    {
        Stream stream = null;
        StreamReader reader = null;
        try
        {
            stream = e.Result;
            reader = new StreamReader(stream);
            supportList = reader.ReadToEnd();
            SaveToLocal();
        }
        finally
        {
            if (reader != null)
            {
                reader.Close();
            }
            if (stream != null)
            {
                stream.Close();
            }
            client = null;
        }
    }

    void LoadFromLocal()
    {
        supportList = PlayerPrefs.GetString(SUPPORT_LIST_LOCAL_PATH);
    }

    void SaveToLocal()
    {
        PlayerPrefs.SetString(SUPPORT_LIST_LOCAL_PATH, supportList);
        OnSupportListUpdate?.Invoke();
    }

    public void Init()
    {
        LoadFromLocal();
        LoadFromServer();
    }

    #endregion


    public ARSupportState CheckARSupState()
    {
        string curModel = SystemInfo.deviceModel;
        // This is a plain substring test on the whole list text, so a model name found anywhere
        // counts, including inside a longer entry. For example, model "X1" matches a line
        // "X1-Pro".
        if (supportList.Contains(curModel))
        {
            supportState = ARSupportState.Ready;
        }
        else
        {
            supportState = ARSupportState.Unsupported;
        }
        return supportState;
    }


}
