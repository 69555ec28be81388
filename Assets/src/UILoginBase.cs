/*
 * Base login screen that turns a refresh token into a fully loaded user and opens the matching
 * main screen. A token arrives in one of two ways: phone-and-password login announces it to
 * subclasses through the EVI_TOKEN_REFRESH event, while QR polling in WaitForToken calls Login31
 * directly. Login31 then runs a chain of callbacks, each starting the next request: token refresh,
 * expertise areas, divisions, organizations per division, user info, the overridable
 * HandlerJalvoriaDataOk, the profile upload and the server login check. The callbacks share
 * _errNum, _numDivison and _tmpDivisionId, and store their results in DataManager for later steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public class UILoginBase : UIBase
{
    private Text _textVersion;
    /// <summary>
    /// JSON of the LoginQrCode that InitQrCode encodes into the QR image.
    /// </summary>
    private string mQrStr = "";
    private string eviUrl = "";
    /// <summary>
    /// Counts token refresh failures within the current Login31 attempt; one retry is allowed.
    /// </summary>
    private int _errNum;
    private string _deviceCode;
    protected RawImage mRaw;     //二维码图片
    protected Button _btnLogin;
    private InputField _phoneNumIpt;
    private InputField _passWordIpt;
    private Button _btnLoginByPassWord;
    /// <summary>
    /// Index of the division whose organizations are being fetched; it counts down to 0.
    /// </summary>
    private int _numDivison;
    /// <summary>
    /// Division id of the pending org request, used as the DicOrg key when its reply arrives.
    /// </summary>
    private string _tmpDivisionId;
    protected void Awake()
    {
        _textVersion = transform.FindInChildren("TextVersion").GetComponent<Text>();
        _textVersion.text = "V" + Application.version;
        _btnLogin = transform.FindInChildren("BtnLogin").GetComponent<Button>();
        _btnLogin.onClick.AddListener(ClkBtn);

        _phoneNumIpt=transform.FindInChildren("PhoneNumber").GetComponent<InputField>();
        _passWordIpt=transform.FindInChildren("PassWord").GetComponent<InputField>();
        _btnLoginByPassWord= transform.FindInChildren("LoginByPassWord").GetComponent<Button>();
        _btnLoginByPassWord.onClick.AddListener(LoginByPassWord);

        // Subscribed in Awake and removed in OnDestroy, so the version-check result is handled
        // even while this screen is disabled.
        EventCenter.AddEventListener("VersionCheck_Complete", HandlerVerCheckOK);
    }
    protected void OnEnable()
    {
        // Both inputs are cleared each time the screen is enabled.
        InitUI();
    }
    private void InitUI()
    {
        _phoneNumIpt.text = "";
        _passWordIpt.text = "";
    }
    protected virtual void LoginByPassWord()
    {
        if(string.IsNullOrEmpty(_phoneNumIpt.text))
        {
            Alert.Show("请输入手机号码", null);
            return;
        }
        if(string.IsNullOrEmpty(_passWordIpt.text))
        {
            Alert.Show("请输入密码", null);
            return;
        }
        // On success the refresh token arrives encrypted. It is deciphered with
        // JalvoriaServerManager.mAESKey and stored before the event is dispatched, so listeners
        // that call Login31 find it set. An empty token ends the call with no message.
        JalvoriaServerManager.LoginByEvi(_phoneNumIpt.text, _passWordIpt.text, delegate (bool suc,object data)
        {
            if (suc)
            {
                Debug.Log("byPassword");
                TokenData tokenData = data as TokenData;
                if(!string.IsNullOrEmpty(tokenData.refreshToken))
                {
                    JalvoriaServerManager.mRefreshToken = EncryptDecipherTool.Decipher(tokenData.refreshToken, JalvoriaServerManager.mAESKey);
                    EventCenter.DispatchEvent("EVI_TOKEN_REFRESH", null);
                }
                
            }
            else
            {
                Alert.Show("登录失败\n"+data.ToString(), null);
            }
        });
    }

    protected void InitQrCode()
    {
        LoginQrCode login = new LoginQrCode();
        // A new nonce per call gives every QR code its own device code, which WaitForToken later
        // polls with.
        login.deviceCode = SystemInfo.deviceUniqueIdentifier + "_" + CreateSessionNonce();
        _deviceCode = login.deviceCode;
        login.appKey = JalvoriaServerManager.mAppKey;
        mQrStr = JsonUtility.ToJson(login);
        CreatQR.CreatQrToRaw(mQrStr, mRaw, new Vector2(256, 256));
       
    }
    /// <summary>
    /// Takes 16 random bytes from the cryptographic generator. BitConverter.ToString yields pairs
    /// like 3F-A0-..., and removing the dashes leaves 32 uppercase hex characters.
    /// </summary>
    private static string CreateSessionNonce()
    {
        var bytes = new byte[16];
        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(bytes);
        }
        return BitConverter.ToString(bytes).Replace("-", "");
    }
    protected void TestUploadToken()
    {
        var dic = new Dictionary<string, string>();
        dic["deviceCode"] = _deviceCode;
        dic["accessToken"] = "00";
        JalvoriaServerManager.mRefreshToken = "YOUR_REFRESH_TOKEN";
        var refreshToken = EncryptDecipherTool.Encrypt(JalvoriaServerManager.mRefreshToken, JalvoriaServerManager.mAESKey);
        dic["refreshToken"] = refreshToken;
        dic["userCode"] = "00";
        var url = ServerManager.HttpDomName + "/UploadQrData?deviceCode=" + _deviceCode + "&appKey=00&accessToken=00&refreshToken=" + refreshToken + "&userCode=00";
        Debug.Log("请求地址：" + ServerManager.HttpDomName + "/UploadQrData");
        Action<bool, object> callBack = delegate (bool succ, object obj)
          {
              if (!succ)
              {
                  Debug.LogError("二维码生成Token 测试失败"+obj);
                  return;
               }
          };
        ServerManager.TestCreateQRToken(url, callBack);
    }
    /// <summary>
    /// Polls GetQrData every 2 seconds with the current device code until a reply carries a
    /// non-empty refresh token, then deciphers it and starts Login31. isHttpOk allows only one
    /// request in flight: if a reply takes 3 seconds, the tick at 2 s sends nothing and the next
    /// request goes out at 4 s.
    /// </summary>
    protected IEnumerator WaitForToken()
    {
        bool isHttpOk = true;
        bool isTokenOk = false;

        Action<bool, object> cb = delegate (bool succ, object obj)
        {
            // Set on every reply, failed or not, so the next tick polls again.
            isHttpOk = true;
            if (succ)
            {
                Debug.LogError("-------------------------------------------");
                var qrcodeRequestData = obj as QrcodeRequestData;
                if(!string.IsNullOrEmpty(qrcodeRequestData.refreshToken))
                {
                    isTokenOk = true;
                    JalvoriaServerManager.mRefreshToken = EncryptDecipherTool.Decipher(qrcodeRequestData.refreshToken, JalvoriaServerManager.mAESKey);
                    Login31();
                }
                
            }

        };
        var dic = new Dictionary<string, string>();
        dic.Add("deviceCode", _deviceCode);
        while (!isTokenOk)
        {
            if (isHttpOk)
            {
                isHttpOk = false;
                ServerManager.GetQrData(dic, cb);
            }
            yield return new WaitForSeconds(2f);
        }
    }

    private void OnDestroy()
    {
        EventCenter.RemoveEventListener("VersionCheck_Complete", HandlerVerCheckOK);
    }
    protected virtual void ClkBtn()
    {
        OpenEviApp();
    }
    /// <summary>
    /// Opening the login screen stops the message-polling timers and shows the version check, whose
    /// completion event reaches HandlerVerCheckOK.
    /// </summary>
    public override void Show(object obj = null)
    {
        base.Show(obj);
        MsgPolling.GetInstance().StopAllTimers();
        UIManager.Show(UIVersionCheck.NAME);
    }

    protected virtual void HandlerVerCheckOK(object obj)
    {
           

    }

    #region 3.1
    /// <summary>
    /// Resets the retry count so each login attempt gets one token refresh retry.
    /// </summary>
    protected void Login31()
    {
        Tips.Show("检查权限", -1);
        _errNum = 0;
        JalvoriaServerManager.RefToken(HandlerTokenCheck);
    }
    /// <summary>
    /// Copies the fetched profile into DataManager.userInfo and hides the tip shown by
    /// HandlerJalvoriaUserInfo. Subclasses call this first, then set the role, replace F_UniqueCode
    /// with a suffixed code and upload.
    /// </summary>
    protected virtual void HandlerJalvoriaDataOk()
    {
        Tips.Hide();
        DataManager.userInfo.F_UniqueCode = DataManager.jalvoriaUserInfo.userUniquecode;
        DataManager.userInfo.F_UserAccount = DataManager.jalvoriaUserInfo.userUniquecode;
        DataManager.userInfo.F_UserName = DataManager.jalvoriaUserInfo.realName;
        DataManager.userInfo.F_NickName = DataManager.jalvoriaUserInfo.nickName;
        DataManager.userInfo.F_UserHeaderUrl = DataManager.jalvoriaUserInfo.headIco;
        DataManager.userInfo.F_MobilePhone = DataManager.jalvoriaUserInfo.mobile;
        DataManager.userInfo.F_UserStar = DataManager.jalvoriaUserInfo.userStar;
        DataManager.userInfo.F_UserMedal = DataManager.jalvoriaUserInfo.badgeName;
        DataManager.userInfo.F_UserSkillLevel = DataManager.jalvoriaUserInfo.gradeName;
        DataManager.userInfo.F_UserExpertiseAreas = DataManager.GetAreasStrFormList(DataManager.jalvoriaUserInfo.areasList);
        DataManager.userInfo.F_UserHeaderUrl = DataManager.jalvoriaUserInfo.headIco;
        DataManager.userInfo.F_UserCompany = DataManager.jalvoriaUserInfo.divisionId;
        DataManager.userInfo.F_UserDepartment = DataManager.jalvoriaUserInfo.orgId;
        DataManager.userInfo.F_AppVersion = Application.version;
        DataManager.userInfo.F_AppTypeCode = Config.GetDeviceInfo();
    }

    /// <summary>
    /// Handles the profile upload reply: success moves on to the server's login check, and failure
    /// shows an alert.
    /// </summary>
    protected void HandlerUpdateUserInfo(bool succ, object obj)
    {
        Tips.Hide();
        if (succ)
        {
            ServerManager.UserCheckLogin(HandlerUserCheckLogin);
        }
        else
        {
            Debug.LogError("注册用户失败");
            Alert.Show("更新用户信息失败", HandlerErrToReconnect);
        }
    }
    /// <summary>
    /// Chooses the main screen. Experts get the PC layout on a landscape screen such as 1920 by
    /// 1080, and the portrait layout otherwise. Others get the user menu and start the polling for
    /// users who can help. userInfo is replaced with the server's object only after the screen is
    /// shown.
    /// </summary>
    private void HandlerUserCheckLogin(bool succ, object obj)
    {
        Tips.Hide();
        if (succ)
        {
            Hide();
            if (DataManager.jalvoriaUserInfo.isExpert == 1)
            {
                if(Screen.width> Screen.height)
                {
                    UIManager.Show(UIMainExpertPc.NAME);
                }
                else
                {
                    UIManager.Show(UIMainExpert.NAME);
                }
                
            }
            else
            {
                UIManager.Show(UIUserMenu.NAME);
                
                MsgPolling.GetInstance().Start_GetUserLIst_CanHelpOthers();
            }
            DataManager.userInfo = obj as UserInfo;
        }
        else
        {
            Alert.Show("登录失败", HandlerErrToReconnect);
        }
    }
    /// <summary>
    /// Empty hook passed as the close callback of the error alerts in this chain.
    /// </summary>
    protected virtual void HandlerErrToReconnect()
    {
       
    }

    protected virtual void TokenErr31()
    {
        Debug.LogError("31 refresh TokenErr");
    }



    /// <summary>
    /// On success, saves the refresh token in PlayerPrefs under RefreshTokenKey, which UILoginPc
    /// reads for automatic login, and starts the areas request. On failure, _errNum allows one more
    /// RefToken call; a second failure in a row shows an alert and hands over to TokenErr31.
    /// </summary>
    void HandlerTokenCheck(bool succ, object obj)
    {
        Tips.Hide();
        if (succ)
        {
            Tips.Show("获取领域信息", -1);
            JalvoriaServerManager.AreasOfExpertise(HandlerAreasOfExpertise);
            PlayerPrefs.SetString(DataManager.RefreshTokenKey, JalvoriaServerManager.mRefreshToken);
        }
        else
        {
            
            if (_errNum > 0)
            {
                Alert.Show("易维迅验证失败", null);
                TokenErr31();
                return;
            }
            _errNum++;
            Debug.LogError("ContosoToken验证失败,重连" + obj);
            Tips.Show("检查权限", -1);
            JalvoriaServerManager.RefToken(HandlerTokenCheck);
        }
    }
   
    private void HandlerAreasOfExpertise(bool succ, object obj)
    {
        Tips.Hide();
        if (succ)
        {
            // Rebuilt on each login; Dictionary.Add throws if two areas share an areasId.
            DataManager.JalvoriaAreasList = obj as List<AreasDTO>;
            DataManager.DicCfgAreas = new Dictionary<string, AreasDTO>();
            foreach (var item in DataManager.JalvoriaAreasList)
            {
                DataManager.DicCfgAreas.Add(item.areasId, item);
            }
            Tips.Show("获取组织信息", -1);
            JalvoriaServerManager.GetDivision(HandlerDivsion);
        }
        else
        {
            Alert.Show("获取专长信息失败", HandlerErrToReconnect);
            Debug.LogError("获取专长信息失败" + obj);
        }
    }
    /// <summary>
    /// Requests the organizations of the division at _numDivison, remembering its id for
    /// HandlerOrg.
    /// </summary>
    private void DownDivitions()
    {
        Tips.Show("获取组织信息", -1);
        _tmpDivisionId = DataManager.JalvoriaDivisionList[_numDivison].divisionId;
        JalvoriaServerManager.GetDivisionOrg(_tmpDivisionId, HandlerOrg);
    }
    private void HandlerDivsion(bool succ, object obj)
    {
        Tips.Hide();
        if (succ)
        {
            DataManager.JalvoriaDivisionList = obj as List<JalvoriaDivisionDTO>;
            DataManager.DicCfgDivision = new Dictionary<string, JalvoriaDivisionDTO>();
            foreach (var item in DataManager.JalvoriaDivisionList)
            {
                DataManager.DicCfgDivision.Add(item.divisionId, item);
            }
            // Cleared so a repeated login does not add division keys twice.
            DataManager.DicOrg.Clear();
            // Divisions are fetched last to first: with 3 divisions the indices go 2, 1, 0.
            _numDivison = DataManager.JalvoriaDivisionList.Count - 1;
            Tips.Show("获取组织信息", -1);
            DownDivitions();
        }
        else
        {
            Alert.Show("获取组织信息失败", HandlerErrToReconnect);
        }
    }

    private void HandlerOrg(bool succ, object obj)
    {
        Tips.Hide();
        if (succ)
        {
            // Each reply is stored under the division id saved by DownDivitions, then the next
            // lower index is fetched.
            DataManager.DicOrg.Add(_tmpDivisionId, obj as List<JalvoriaOrgDefDTO>);
            _numDivison--;
            if (_numDivison >= 0)
            {
                DownDivitions();
                return;
            }
        }
        else
        {
            // A failed division still gets an empty list, so the loop continues and every division
            // has a key. If the last one fails, the alert is shown, yet the code below still runs.
            DataManager.DicOrg.Add(_tmpDivisionId, new List<JalvoriaOrgDefDTO>());
            _numDivison--;
            if (_numDivison >= 0)
            {
                DownDivitions();
                return;
            }
            Alert.Show("获取部门信息失败", HandlerErrToReconnect);
            Debug.LogError("获取组织信息失败" + obj);
        }
        // Builds the nested lookup divisionId to orgId to org; Add throws if a division repeats an
        // orgId.
        DataManager.DicCfgOrg = new Dictionary<string, Dictionary<string, JalvoriaOrgDefDTO>>();
        foreach (var kv in DataManager.DicOrg)
        {
            Dictionary<string, JalvoriaOrgDefDTO> cfgOrg = new Dictionary<string, JalvoriaOrgDefDTO>();
            foreach (var org in kv.Value)
            {
                cfgOrg.Add(org.orgId, org);
            }
            DataManager.DicCfgOrg.Add(kv.Key, cfgOrg);
        }
        Tips.Show("获取用户信息", -1);
        JalvoriaServerManager.GetUserInfo(HandlerJalvoriaUserInfo);
    }


    private void HandlerJalvoriaUserInfo(bool succ, object obj)
    {
        Tips.Hide();
        if (succ)
        {
            Tips.Show("获取用户数据", -1);
            DataManager.jalvoriaUserInfo = obj as JalvoriaUserInfo;
            HandlerJalvoriaDataOk();
        }
        else
        {
            Alert.Show("获取用户信息失败", HandlerErrToReconnect);
            Debug.LogError("获取Contoso用户信息失败");
        }
    }
    #endregion

    #region 打开易维迅
    /// <summary>
    /// 打开易维迅
    /// </summary>
    public void OpenEviApp()
    {
        Debug.Log("打开易维迅");
        CallApp("sanyevi://");
    }

    #region
    /// <summary>
    /// Android-only: reaches the current activity through AndroidJavaClass and asks its package
    /// manager for the launch intent of bundId. If that lookup throws, the url is opened instead.
    /// If startActivity throws, the url is opened and the exception is rethrown.
    /// </summary>
    private void CallApp(string url = "", string bundId = "com.eviwjapp_cn")
    {
        bool isCatch = false;
        string packageName = bundId;//App的包名
        //通过AndroidJavaClass调用java静态类或变量.
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        //通过Statia读取变量 
        AndroidJavaObject jo = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject pm = jo.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject launchIntent = null;
        try
        {
            // 设置带跳转的Activity
            launchIntent = pm.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName);
            Debug.Log("没Try到");
        }
        catch (Exception e)
        {
            isCatch = true;
            Debug.LogError(e);
        }
        if (isCatch)
        {
            Application.OpenURL(url);
            Debug.Log("跳转");
        }
        else
        {
            try
            {
                jo.Call("startActivity", launchIntent);
            }
            catch (Exception e)
            {
                Application.OpenURL(url);
                Debug.Log("捕获异常");
                throw e;
            }
        }

        // The Java proxies are released once the launch attempt is done.
        playerClass.Dispose();
        jo.Dispose();
        pm.Dispose();
        if (launchIntent != null)
        {
            launchIntent.Dispose();
        }
    }

    #endregion
    #endregion
}
