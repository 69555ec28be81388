/*
 * Receives a login token string from the native side and, while the login scene is active, turns
 * it into a stored refresh token and starts login. needGetToken is raised at startup and again on
 * each return from the background; Update consumes it once and calls PushManager.GetTokenOnAwake.
 * An incoming message passes through GetLoginTokenFromNative, AdjustMess strips the outer quotes,
 * JsonUtility parses it into EviToken, and refreshToken is deciphered with SYServerManager.mAESKey
 * and stored before SYLoadManager.Ins.LoginEvent runs. CallApp launches another Android app by
 * package name and falls back to opening a URL scheme.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 程序启动向易维迅获取TokenUserCode
/// </summary>
public class GetTokenOnAwake : MonoBehaviour
{
    bool needGetToken = true;  //每次打开游戏时都循环去检测游戏是否有Token回调

    private void Start()
    {
    }

    //经测试 ，程序启动后，在SetResultViewAction初始化前就传了回来
    //目前需要在程序启动后再做一次检测


    string tokenTemp = "\"{ \"accessToken\": \"<ACCESS_TOKEN>\", " +
        "\"refreshToken\": \"<REFRESH_TOKEN>\", " +
        "\"userCode\": \"<USER_CODE>\" }\"";

    System.Collections.IEnumerator temp()
    {
        //游戏开始需等待两帧才加载场景数据
        yield return null;
        yield return null;
        GetLoginTokenFromNative(tokenTemp);
    }

    //先从本地获取的Token
    //用于提取剪贴板和一些自动登录动作
    void OnJavaMessage(string message)
    {
        UIManagerOld.Ins.ShowTips("接收到消息：" + message,3);
    }

    /// <summary>
    /// Drops the message unless the active scene's name equals the name mapped to
    /// MyScene.LoginScene, so a token arriving in any other scene is ignored rather than kept for
    /// later; null and empty messages are ignored as well.
    /// </summary>
    public void GetLoginTokenFromNative(string mess)
    {
        if (SceneManager.GetActiveScene().name != SYLoadManager.Ins.MySceneDic[MyScene.LoginScene])
        {
            return;
        }
        if (mess != null && mess != "")
        {
            UIManagerOld.Ins.ShowDTips("接收到易维迅授权登录信息");
            CheckTokenAndLogin(mess);
        }
    }

    //处理json文件，将反斜杠去掉
    string AdjustMess(string _mess)
    {
        string resultStr = "";
        int i = 0;
        foreach (var ch in _mess)
        {
            // Removes a double quote only when it is the first or last character; quotes inside
            // the string are kept. i follows the index, which makes ch redundant.
            if (i == 0 && _mess[i] == '\"')
            {

            }
            else if (i == (_mess.Length - 1) && _mess[i] == '\"')
            {

            }
            else
            {
                resultStr += _mess[i];
            }
            i++;
        }
        return resultStr;
    }

    //根据获取到的Token验证并登录
    void CheckTokenAndLogin(string _mess)
    {
        // The message can arrive wrapped in an extra pair of double quotes, as tokenTemp shows;
        // with them JsonUtility would see a string literal instead of an object.
        string _messAdjust = AdjustMess(_mess);
        Debug.Log("验证Token并登录:token1已接收");

        EviToken e = null;
        try
        {
            // Malformed JSON throws and becomes a tip; fields missing from valid JSON keep their
            // defaults, so e can be non-null with an empty refreshToken.
            e = JsonUtility.FromJson<EviToken>(_messAdjust);
        }
        catch (System.Exception)
        {
            Debug.Log("验证Token并登录:易维迅授权登录失败");
            UIManagerOld.Ins.ShowTips("易维迅授权登录失败");
        }
        if (e != null)
        {
            Debug.Log("验证Token并登录:EncryptDecipherTool");
            Debug.Log("验证Token并登录:解密refreshToken");
            string token1 = EncryptDecipherTool.Decipher(e.refreshToken, SYServerManager.mAESKey);

            if (token1 == null || token1 == "")
            {
                Debug.Log("验证Token并登录:解密失败");
                UIManagerOld.Ins.ShowTips("易维迅授权登录失败（参数有误）");
                return;
            }

            Debug.Log("验证Token并登录:刷新登录");
            SYServerManager.Ins.RefreshToken = token1;

            //直接登陆 
            SYLoadManager.Ins.LoginEvent();
        }
        else
        {
            Debug.Log("验证Token并登录:接收到的参数不符");
        }
    }

    //时不时检测一下是否有Token过来
    void Update()
    {
        if (needGetToken)
        {
            // Cleared before the request so the check runs once per raise instead of every frame.
            needGetToken = false;
            PushManager.GetTokenOnAwake();
        }
    }

    //解决游戏程序放在后台接收不到Unity的问题
    /// <summary>
    /// 当应用程序暂停时调用，也就是在玩家暂停游戏时
    /// </summary>
    /// <param name="paused">如果应用程序已暂停则为true；否则为 false</param>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            //应用程序暂停
            Debug.Log("程序进入后台时执行");
        }
        else
        {
            //应用程序正在运行
            Debug.Log("程序从后台进入前台时");
            // Resuming from the background raises the flag again, so the next Update repeats the
            // token request.
            needGetToken = true;
        }
    }

    #region url解析

    /// <summary>
    /// URL的解码
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    string Decode(string str)
    {
        string temp = "";
        for (int i = 0; i < str.Length; i++)//遍历URL的中字符
        {
            char c = str[i];//c表示 URL中的第i个字符
            if (c == '%')//如果是%就要解码  因为%25 是％被url转码%之后的码值
            {
                if (i + 2 >= str.Length)
                {
                    //越界 说明该url没有进行编码所以后面不用解码了 跳出循环
                    break;
                }
                // Each %XX pair is read as hexadecimal and becomes one char of that code. Example:
                // in "a%20b", i=1 reads "20" = 32, appends a space, jumps to i=4 and appends 'b',
                // giving "a b". A '%' in the last two positions stops the loop and drops the rest;
                // non-hex digits make Convert.ToInt32 throw.
                c = (char)System.Convert.ToInt32("" + str[i + 1] + str[i + 2], 16);
                i = i + 2;//因为c = (char)Convert.ToInt32("" + str[i + 1] + str[i + 2], 16);已经取出int+1和+2下位，所以不取则会多取2下位
            }
            temp = temp + c;//连接字符串，把解码后的字符串 加到 temp
        }
        return temp;//返回解码后的URL
    }
    #endregion

    #region 跳转相关

    public void OpenEviApp()
    {
        Debug.Log("打开易维迅");
        //跳转到易维玩应用平台
        CallApp("sanyevi://", "com.eviwjapp_cn");
    }

    string eviUrl = "";

    void CallApp(string url = "", string bundId = "com.eviwjapp_cn")
    {
        //防止异常
        bool isException = false;
        //此处用于Android手机（小米，华为）定向跳转应用
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = jo.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject intent = null;
        try
        {
            intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundId);
            Debug.Log("没Try到");
        }
        catch (System.Exception e)
        {
            isException = true;
            Debug.LogError(e);
        }

        // If the launch-intent lookup threw, the url scheme is opened instead through
        // Application.OpenURL.
        if (isException)
        {
            Application.OpenURL(url);
            Debug.Log("跳转");
        }
        else
        {
            try
            {
                // When startActivity throws, url is opened and the exception is rethrown to the
                // caller, so the Dispose calls below are not reached on that path.
                jo.Call("startActivity", intent);
            }
            catch (System.Exception e)
            {
                Application.OpenURL(url);
                Debug.Log("捕获异常");
                throw e;
            }

        }

        jc.Dispose();
        jo.Dispose();
        packageManager.Dispose();
        intent.Dispose();
    }
#endregion
}
