/*
 * Entry point that picks phone or PC from screen orientation, opens the stress-test or login UI,
 * and takes login requests. Both login paths store a refresh token in JalvoriaServerManager and
 * dispatch EVI_TOKEN_REFRESH: WithoutTokenFromNative uses the token saved in PlayerPrefs,
 * GetLoginTokenFromNative a JSON EviToken whose refreshToken is AES-encrypted with mAESKey.
 * CanLoginAuto lets the saved-token path run at most once, and never after a partner payload.
 */
#define _ANDROID_ORIGINAL_

using UnityEngine;
using System;
using UnityEngine.SceneManagement;


public class Main : MonoBehaviour {

    /// <summary>
    /// isTest为真为测试环境
    /// </summary>
    public bool isTest = true;

    private bool CanLoginAuto = true;

    void Awake()
    {
        // Outside test mode any refresh token already held is cleared before Start.
        if(!isTest)
        {
            JalvoriaServerManager.mRefreshToken = "";
        }
    }
    /// <summary>
    /// Round-trips the current refresh token through the partner path: encrypts it, wraps it in
    /// EviToken JSON and passes it to GetLoginTokenFromNative.
    /// </summary>
    void TestEvi()
    {
        EviToken mEvi = new EviToken();
        mEvi.refreshToken = EncryptDecipherTool.Encrypt(JalvoriaServerManager.mRefreshToken, JalvoriaServerManager.mAESKey);

        GetLoginTokenFromNative(JsonUtility.ToJson(mEvi));
    }

    /// <summary>
    /// 从挂起恢复时重新获取推送token
    /// </summary>
    /// <param name="paused"></param>
    void OnApplicationPause(bool paused)
    {
        //启动的时候不会调用PushManager.GetTokenOnAwake();
        if (!paused&& !DataManager.isFirstStart)
        {
            PushManager.GetTokenOnAwake();
        }
    }

    void OnApplicationQuit()
    {
        // The logout result is only logged; on failure the second callback argument carries the
        // message.
        ServerManager.UserLogout((isSucc, callback) =>
        {
            if (isSucc)
            {
                Debug.Log("OnApplicationQuit -退出成功");
            }
            else
            {
                Debug.Log("OnApplicationQuit -" + callback);
            }
        });
    }

    void Start()
	{
        //设置当前运行平台：竖屏为手机，横屏为PC
        DataManager.runPlatform = Screen.width < Screen.height ? Platform.PHONE : Platform.PC;
        // The platform is set before this check, so test mode sets it too.
        if (isTest)
        {
            UIManager.Show("UIStressTesting");
            return;    
        }
        //横屏显示PCUI版本
        if (Screen.width < Screen.height)
        {
            UIManager.Show("UILogin");
        }
        else
        {
            UIManager.Show("UILoginPc");
        }
    }

    /// <summary>
    /// Decodes percent escapes: each '%' and the two hex digits after it become one char, so
    /// "a%2Fb" gives "a/b". A '%' with fewer than two chars after it ends decoding, so "ab%4" gives
    /// "ab"; non-hex digits throw.
    /// </summary>
    string Encode(string str) {
        String outs = "";
        for (int i=0; i<str.Length;i++) {
            char tmp = str[i];
            if (tmp == '%') {
                if (i + 2 >= str.Length)break;
                tmp = (char)Convert.ToInt32(""+str[i+1] + str[i+2],16);
                
                i += 2;
            }
            outs += tmp.ToString();
        }
        return outs;
    }


    /// <summary>
    /// 使用本地保存的refreshToken自动登录
    /// </summary>
    /// <param name="mess"></param>
    public void WithoutTokenFromNative(string mess)
    {
        if (!CanLoginAuto) return;

        CanLoginAuto = false;

        string rt = PlayerPrefs.GetString(DataManager.RefreshTokenKey);

        // 刷新token
        if (!String.IsNullOrEmpty(rt))
        {
            JalvoriaServerManager.mRefreshToken = rt;
            EventCenter.DispatchEvent("EVI_TOKEN_REFRESH");
        }
    }

    /// <summary>
    /// 合作平台授权登录接口
    /// </summary>
    /// <param name="mess"></param>
    public void GetLoginTokenFromNative(string mess)
    {
        CanLoginAuto = false;

        if (mess!=null&&mess!="")
        {
            Tips.Show("接收到合作平台授权登录信息", 2);
            DecodeToken(mess);
        }
    }

    void DecodeToken(string str)
    {
        string mess1 = AdjustMess(str);

        Debug.Log("验证Token并登录");

        EviToken mEvi = null;

        // Malformed JSON is caught and leaves mEvi null, so the method returns after the tip.
        try
        {
            mEvi = JsonUtility.FromJson<EviToken>(mess1);
        }
        catch (Exception)
        {
            Debug.Log("验证Token并登录:"+"合作平台授权登录失败");
            Tips.Show("合作平台授权登录失败", 3);
        }

        if (mEvi == null) return;

        // Decipher returns an empty string on any failure, which selects the error branch below.
        string refreshToken = EncryptDecipherTool.Decipher(mEvi.refreshToken, JalvoriaServerManager.mAESKey);

        if (String.IsNullOrEmpty(refreshToken))
        {
            Debug.Log("验证Token并登录:"+"解密失败");
            Tips.Show("合作平台授权参数错误", 3);
        }
        else
        {
            // 刷新token
            Debug.Log("验证Token并登录:"+"刷新登录");
            JalvoriaServerManager.mRefreshToken = refreshToken;
            EventCenter.DispatchEvent("EVI_TOKEN_REFRESH");
        }

    }

    /// <summary>处理传进来的参数
    /// 删除前后保护的双引号
    /// </summary>
    /// <param name="_mess"></param>
    /// <returns></returns>
    string AdjustMess(string _mess)
    {
        // Only index 0 and the last index are checked, so inner quotes are kept: "{}" wrapped in
        // quotes becomes {} and a lone quote becomes empty.
        string outs = "";

        int i = 0;
        foreach (char c in _mess)
        {
            if (i == 0 && _mess[i] == '\"')
            {

            }
            else
            {
                if (i == _mess.Length - 1 && _mess[i] == '\"')
                {

                }
                else
                {
                    outs += _mess[i].ToString();
                }
            }
            i++;
        }
        return outs;
    }
    private void Update()
    {
        // Debug key: M logs the current user's unique code and account.
        if(Input.GetKeyDown(KeyCode.M))
        {
            Debug.Log("用户信息:"+"UniqueCode=" + DataManager.userInfo.F_UniqueCode);
            Debug.Log("用户信息:"+"UserAccount=" + DataManager.userInfo.F_UserAccount);
        }
    }
}
