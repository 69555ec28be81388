/*
 * Runs the app's login flow from one object that is kept across scene loads. It also routes scene
 * changes and handles logout and app updates. Start can begin a token check through RefToken; on
 * success GetAreasInfo loads the areas and product lists, then UpdateUserInfo fills MainUserInfo.
 * On STANDALONE it uploads the profile as an expert and calls UserCheckLogin. On PHONE it loads
 * the menu scene and leaves the final upload and login check in LoginTemp for a later caller.
 * RefSYTokenFinish keeps the token and user-info steps from running twice, and loginFinish gates
 * Logout. LoadScene resolves scene names through MySceneDic and queues a one-shot action that
 * SceneLoadCallBack runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Only the first instance to run Awake is kept; it is reached through Ins and outlives scene
/// changes.
/// </summary>
public class SYLoadManager : MonoBehaviour
{
    //单例
    private static SYLoadManager syLoadMan;
    /// <summary>
    /// Returns null until the first instance's Awake has run.
    /// </summary>
    public static SYLoadManager Ins
    {
        get
        {
            return syLoadMan;
        }
    }

    /// <summary>
    /// PlayerPrefs key for the server-issued user token, which is saved after a successful login
    /// check and read by UserCheckLogin.
    /// </summary>
    public static string TokenKey = "Token";

    //run platform
    public Platform RunPaltform = Platform.PHONE;
    /// <summary>
    /// When true, Start begins the token check and the periodic refresh through LoginEvent.
    /// </summary>
    public bool LoginOnStart = true;
    /// <summary>
    /// When false, AdjustUserInfo replaces the expert and user names and codes with the test values
    /// built from UserTestId.
    /// </summary>
    public bool CloseDoubleRole = true;

    /// <summary>
    /// Static so the flag outlives destroyed duplicates: the first Awake sets it, and any later
    /// instance whose Awake sees it true destroys its own GameObject.
    /// </summary>
    public static bool AwakeFinish = false;

    public enum RoleType { User = 0, Expert = 1 };
    //user role, in the hall scene
    public RoleType Role = RoleType.User;

    //User token request is complete and the user authentication is complete
    public bool RefSYTokenFinish;
    //Is the login complete
    private bool loginFinish;

    /// <summary>
    /// Set only on PHONE for expert accounts whose role list also has a role with groupId 3.
    /// </summary>
    public bool IsDoubleRole = false;

    //login user info
    public UserInfo MainUserInfo = new UserInfo();

    //new areas list
    private List<AreasDTO> AreasList = new List<AreasDTO>();
    //new product&productType list 
    private List<ProductDTO> ProductList = new List<ProductDTO>();

    //test id used in the test names and codes
    public static int UserTestId = 1;

    //expert and user names and codes
    private string expertTempName = "测试专家0" + UserTestId;
    /// <summary>
    /// These initializers run once, when the component is constructed; for example, UserTestId 1
    /// gives the code "protest01". A later change to UserTestId shows up only when AdjustUserInfo
    /// rebuilds the values.
    /// </summary>
    private string expertTempCode = "protest0" + UserTestId;
    private string expertUserName = "测试用户0" + UserTestId;
    private string expertUserCode = "test0" + UserTestId;

    //run once after the next scene is loaded
    private System.Action SceneLoadComplete;

    //finishes the login after the menu scene is loaded
    public System.Action<System.Action> LoginTemp;

    private void Awake()
    {
        // Replaces any value set in the inspector, so each run starts as PHONE.
        RunPaltform = Platform.PHONE;
        if (AwakeFinish == true)
        {
            Destroy(gameObject);
        }
        else
        {
            syLoadMan = this;
            AwakeFinish = true;
            DontDestroyOnLoad(this.gameObject);
        }

        // SceneLoadCallBack then runs after every scene load, firing the action queued by
        // LoadScene.
        SceneManager.sceneLoaded += SceneLoadCallBack;

    }


    void Start()
    {
        // Disables the UserLoad instance before any login step runs; Ins must already be set when
        // Start runs.
        UserLoad.Ins.enabled = false;

        InitAreasInfo();

        if (LoginOnStart == true)
        {
            LoginEvent();
        }

    }

    /// <summary>
    /// 对比版本号
    /// </summary>
    /// <param name="version">当前版本号</param>
    /// <param name="target">目标版本号</param>
    /// <returns></returns>
    private int CompareVersion(string version, string target)
    {
        // Compares dot-separated numeric fields from left to right and returns 1, -1 or 0. For
        // "1.21.1014.02" against "1.21.0114.02", the third field gives 1014 > 114, so the result
        // is 1. If version has extra fields and all shared fields match, the result is 1; extra
        // fields in target are ignored, giving 0. int.Parse throws on a non-numeric field.
        string[] items1 = version.Split('.');
        string[] items2 = target.Split('.');
        int result = 0;
        for (int i = 0; i < items1.Length; i++)
        {
            if (items2.Length - 1 < i)
            {
                result = 1;
                break;
            }
            int num1 = int.Parse(items1[i]);
            int num2 = int.Parse(items2[i]);
            if (num1 != num2)
            {
                result = num1 > num2 ? 1 : -1;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Logs the fixed example above, which yields 1.
    /// </summary>
    public void ShowCompareVersion()
    {
        Debug.Log("版本对比：" + CompareVersion("1.21.1014.02", "1.21.0114.02"));
    }


    /// <summary>
    /// Sends a fixed currentVersion and appType. The download offer, though, depends only on
    /// whether Application.version compares lower (-1) than the returned F_AppVersion.
    /// </summary>
    public void CheckAppVersion()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("currentVersion", "0.9");
        dic.Add("appType", "001");
        ServerMessManager.Ins.GetAppUpdate(dic, res =>
        {
            if (res.state == "success" && res.data != null && res.data.F_AppUrl != null)
            {
                if (CompareVersion(Application.version, res.data.F_AppVersion) < 0)
                {
                    // Backslashes in the returned path become slashes before the path is appended
                    // to HttpDN.
                    string apkURL = ServerMessManager.Ins.HttpDN + res.data.F_AppUrl.Replace('\\', '/');
                    Debug.Log("安装包地址：" + apkURL);
                    DownLoadApk(apkURL);
                }
            }
        });
    }

    #region User Token

    public void LoginEvent()
    {
        // The first periodic refresh comes 300 seconds after the call and repeats every 300
        // seconds; the immediate check goes through RefTokenAuto.
        InvokeRepeating("RefTokenRepeating", 5 * 60f, 5 * 60f);
        RefTokenAuto();
    }

    private void RefTokenRepeating()
    {
        // The null callback means periodic refresh results are not inspected.
        SYServerManager.Ins.RefToken(null);
    }

    private void RefTokenAuto()
    {
        StartCoroutine(RefToken());
    }

    IEnumerator RefToken()
    {
        if (RefSYTokenFinish == false)
        {
            UIManagerOld.Ins.ShowTips("正在验证授权登录信息...");
        }

        // 0 means no usable reply yet, 1 means the token was accepted, and -1 means a failure
        // dialog was already shown.
        int tokenState = 0;


        SYServerManager.Ins.RefToken(res =>
        {
            // Once user info has been synced, late replies, such as those from an earlier retry,
            // are ignored.
            if (RefSYTokenFinish == true)
            {
                return;
            }
            if (res.result == 1 && res.data != null)
            {
                tokenState = 1;
                if (RefSYTokenFinish == false)
                {
                    GetAreasInfo(UpdateUserInfo);
                }
            }
            else
            {
                // Both failure branches show the same retry dialog. A reply with result 1 but null
                // data matches neither branch, so tokenState stays 0 and the timeout dialog
                // appears after 5 seconds.
                if (res.message == "Request timed out")
                {
                    tokenState = -1;
                    UIManagerOld.Ins.ShowChoiceTips("授权登录信息验证失败：" + res.message, "重试",
                        () =>
                        {
                            RefTokenAuto();
                        }
                    , "取消", () =>
                    {
                        UIManagerOld.Ins.ShowTips("登录失败", 3);
                    });
                }
                else if (res.result != 1)
                {
                    tokenState = -1;
                    UIManagerOld.Ins.ShowChoiceTips("授权登录信息验证失败：" + res.message, "重试",
                        () =>
                        {
                            RefTokenAuto();
                        }
                    , "取消", () =>
                    {
                        UIManagerOld.Ins.ShowTips("登录失败", 3);
                    });
                }
            }

        });

        // The 5-second wait acts as a client-side timeout: if no reply set tokenState and sync is
        // not finished, the timeout dialog is shown, and retrying restarts the whole coroutine.
        yield return new WaitForSeconds(5f);
        if (tokenState == 0 && RefSYTokenFinish == false)
        {
            UIManagerOld.Ins.ShowChoiceTips("授权登录信息验证失败：请求超时", "重试",
            () =>
            {
                RefTokenAuto();
            }
            , "取消", () =>
            {
                UIManagerOld.Ins.ShowTips("登录失败", 3);
            });
        }
    }

    private void InitAreasInfo()
    {
    }

    //not useful
    private void LoginAuto()
    {
        string[] ids = { "8df8fd4aeca245648c179f23fbf38111", "8df8fd4aeca245648c179f23fbf38112", "8df8fd4aeca245648c179f23fbf38113",
            "8df8fd4aeca245648c179f23fbf38114", "8df8fd4aeca245648c179f23fbf38115", "8df8fd4aeca245648c179f23fbf38116",
            "8df8fd4aeca245648c179f23fbf38117", "8df8fd4aeca245648c179f23fbf38118", "8df8fd4aeca245648c179f23fbf38119" };

        foreach (string id in ids)
        {
            ServerMessManager.Ins.UserCheckLogin(id, null);
        }

    }

    private void SetUserLoadData()
    {
        // Copies the signed-in profile into UserLoad's static fields; role code "001" maps to
        // UserType 1 and any other code to 0. The company fields are cleared.
        UserLoad.UserName = MainUserInfo.F_UserName;
        UserLoad.UserType = MainUserInfo.F_UserRole == "001" ? 1 : 0;
        UserLoad.mUserAccount = MainUserInfo.F_UniqueCode;
        UserLoad.mUserNiceName = MainUserInfo.F_NickName;
        UserLoad.mCompany = "";
        UserLoad.CompanyId = "";
        UserLoad.Ins.RunPaltform = RunPaltform;
    }

    IEnumerator GetAreasInfoIE(System.Action callback)
    {
        UIManagerOld.Ins.ShowTips("正在获取用户信息...");

        // Makes sure the callback runs exactly once, whichever comes first: both list requests
        // succeeding, or the 2-second wait ending.
        bool finish = false;

        SYServerManager.Ins.AreasOfExpertise(res =>
        {
            if (res.result == 1 && res.data != null)
            {
                AreasList = res.data;
                // The product request starts only after the areas request succeeds, so a failed
                // areas call leaves both lists unchanged.
                SYServerManager.Ins.ProduceOfExpertise(result =>
                {
                    if (result.result == 1 && result.data != null)
                    {
                        ProductList = result.data;
                        if (finish == false)
                        {
                            callback?.Invoke();
                        }
                        finish = true;
                    }
                });
            }
        });

        // If either request fails or is slow, the callback still runs after 2 seconds with the
        // lists from before, which start empty. A product reply that arrives later updates
        // ProductList but does not call the callback again.
        yield return new WaitForSeconds(2);

        if (finish == false)
        {
            callback?.Invoke();
        }
        finish = true;
    }

    private void GetAreasInfo(System.Action callback)
    {
        StartCoroutine(GetAreasInfoIE(callback));
    }

    private void UpdateUserInfo()
    {
        // Does nothing once the sync has succeeded, so a retry from a dialog cannot apply the
        // profile twice.
        if (RefSYTokenFinish == false)
        {
            UIManagerOld.Ins.ShowTips("正在同步用户信息...");
            SYServerManager.Ins.GetUserInfo(res =>
            {
                if (res.result == 1 && res.data != null)
                {
                    // Set before the platform checks; this stops RefToken callbacks and retries
                    // from syncing again. The STANDALONE non-expert path resets it to false.
                    RefSYTokenFinish = true;

                    MainUserInfo.F_UniqueCode = res.data.userUniquecode;
                    MainUserInfo.F_UserAccount = res.data.userUniquecode;
                    MainUserInfo.F_UserName = res.data.realName;
                    MainUserInfo.F_NickName = res.data.nickName;
                    // isExpert 1 becomes role code "001"; any other value becomes "002".
                    MainUserInfo.F_UserRole = res.data.isExpert == 1 ? "001" : "002";
                    MainUserInfo.F_UserHeaderUrl = res.data.headIco;
                    MainUserInfo.F_MobilePhone = res.data.mobile;

                    MainUserInfo.F_UserStar = res.data.userStar;
                    MainUserInfo.F_UserMedal = res.data.badgeName;
                    MainUserInfo.F_UserSkillLevel = res.data.gradeName;

                    // Joins the user's own area ids with "|".
                    MainUserInfo.F_UserExpertiseAreas = GetAreasStrFormList(res.data.areasList);
                    MainUserInfo.F_UserHeaderUrl = res.data.headIco;
                    MainUserInfo.F_UserCompany = res.data.divisionId;
                    MainUserInfo.F_UserDepartment = res.data.orgId;

                    if (res.data.isExpert == 1)
                    {
                        //region the user as an expert

                        //保存真实专家信息
                        expertTempName = res.data.realName;
                        expertTempCode = res.data.userUniquecode;

                        expertUserName = res.data.realName;
                        //部门拼接
                        string department = "";
                        string separator = "";
                        foreach (UserRoleDTO role in res.data.roleDetailList)
                        {
                            department += separator;
                            department += role.groupName;
                            separator = "/";
                        }
                        MainUserInfo.F_UserDepartment = department;

                        //保持专家视图的双重身份
                        //standalone don`t need close the double role
                        if (RunPaltform == Platform.PHONE)
                        {
                            //判断双重身份
                            IsDoubleRole = false;
                            //双重身份1：专家拥有普通用户角色
                            foreach (UserRoleDTO role in res.data.roleDetailList)
                            {
                                // groupId 3 marks the extra non-expert role; the expert's own code
                                // is then kept as the user code.
                                if (role.groupId == 3)
                                {
                                    IsDoubleRole = true;
                                    expertUserCode = res.data.userUniquecode;//保存非专家用户Code
                                }
                            }
                        }
                    }
                    else
                    {
                        // STANDALONE only accepts experts; other accounts get a tip and the sync
                        // is reopened.
                        if (RunPaltform == Platform.STANDALONE)
                        {
                            UIManagerOld.Ins.ShowTips("身份信息不匹配，无法登录", 3);
                            RefSYTokenFinish = false;
                            return;
                        }
                        //region the user not an expert
                        expertUserName = res.data.realName;
                        expertUserCode = res.data.userUniquecode;
                        expertTempName = res.data.realName;

                    }
                    //专家端：以专家身份直接进行登录操作
                    if (RunPaltform == Platform.STANDALONE)
                    {
                        // Forcing Expert before AdjustUserInfo makes the uploaded codes carry the
                        // "001" suffix. A successful upload then uses UserCheckLogin's default
                        // account path.
                        Role = RoleType.Expert;

                        Debug.Log(JsonUtility.ToJson(MainUserInfo));
                        AdjustUserInfo(res.data);
                        //更新服务器数据
                        string userJson = JsonUtility.ToJson(MainUserInfo);
                        // The lists come from GetAreasInfo; they stay empty if those requests did
                        // not succeed within 2 seconds.
                        string areasJson = GetAreasJsonFromObj(AreasList);
                        string productJson = GetProductJsonFromObj(ProductList);

                        ServerMessManager.Ins.UpdateUserInfo(userJson, areasJson, productJson,
                            info =>
                            {
                                UIManagerOld.Ins.ShowTips("正在登录...", 3);

                                if (info.state == "success")
                                {
                                    UserCheckLogin();
                                }
                                else
                                {
                                    UserLoad.Ins.ShowTips(info.message);
                                }

                            });
                    }
                    else
                    {
                        //login success show tip
                        UIManagerOld.Ins.ShowTips("登录成功", 3);
                        // The menu scene loads at once, but the profile upload and final login
                        // check wait until a caller invokes LoginTemp with a continuation. Role is
                        // read at that later point.
                        this.LoadScene(MyScene.MenuScene);
                        LoginTemp = callBack =>
                        {
                            AdjustUserInfo(res.data);
                            string userJson = JsonUtility.ToJson(MainUserInfo);
                            string areasJson = GetAreasJsonFromObj(AreasList);
                            string productJson = GetProductJsonFromObj(ProductList);

                            ServerMessManager.Ins.UpdateUserInfo(userJson, areasJson, productJson,
                                info =>
                                {
                                    if (info.state == "success")
                                    {
                                        //Retrieve the latest user info from the server

                                        ServerMessManager.Ins.UserCheckLogin(MainUserInfo.F_UniqueCode, result =>
                                        {
                                            if (result.state == "success")
                                            {
                                                loginFinish = true;
                                                PushManager.SetAlias(MainUserInfo.F_UniqueCode);
                                                // The server's JSON replaces MainUserInfo as a
                                                // whole; the token is saved only if non-empty, and
                                                // the continuation runs before SetUserLoadData
                                                // copies the new profile.
                                                MainUserInfo = JsonUtility.FromJson<UserInfo>(result.data);
                                                if (MainUserInfo.F_UserToken != null && MainUserInfo.F_UserToken != "")
                                                {
                                                    PlayerPrefs.SetString(TokenKey, MainUserInfo.F_UserToken);
                                                }
                                                callBack();

                                                SetUserLoadData();
                                            }

                                        });
                                    }
                                });
                        };
                    }
                }
                else
                {
                    // Retrying repeats only the user-info request, not the token or list steps.
                    UIManagerOld.Ins.ShowChoiceTips("用户信息同步失败", "重试",
                        () => { UpdateUserInfo(); }, "取消",
                        () =>
                        {
                            UIManagerOld.Ins.ShowTips("登录失败", 3);
                        });
                }
            });
        }
    }

    private void AdjustUserInfo(JalvoriaUserInfo info)
    {
        //区分角色使用不同的身份和账号，测试用
        if (CloseDoubleRole == false)
        {
            expertTempName = "测试专家0" + UserTestId;
            expertTempCode = "protest0" + UserTestId;

            expertUserName = "测试用户0" + UserTestId;
            expertUserCode = "test0" + UserTestId;
        }

        // Role decides both the role code and which name/code pair is used.
        MainUserInfo.F_UserRole = Role == RoleType.User ? "002" : "001";

        if (Role == RoleType.Expert)
        {
            MainUserInfo.F_UserName = expertTempName;
            // With CloseDoubleRole false and UserTestId 1, an expert gets the code "protest01_001"
            // and a user gets "test01_002".
            MainUserInfo.F_UniqueCode = expertTempCode + "_" + MainUserInfo.F_UserRole;
            MainUserInfo.F_UserAccount = expertTempCode + "_" + MainUserInfo.F_UserRole;
        }
        else
        {
            MainUserInfo.F_UserName = expertUserName;
            MainUserInfo.F_UniqueCode = expertUserCode + "_" + MainUserInfo.F_UserRole;
            MainUserInfo.F_UserAccount = expertUserCode + "_" + MainUserInfo.F_UserRole;
        }
    }


    /// <summary>
    /// convert the List<type> to string as json
    /// </summary>
    /// <param name="data">list object</param>
    /// <returns>json data</returns>
    private string GetAreasJsonFromObj(List<AreasDTO> data)
    {
        // JsonUtility.ToJson serializes single objects, not a top-level list, so each element is
        // serialized and joined inside brackets. An empty list gives "[]".
        string separator = "";
        string json = "";
        foreach (AreasDTO c in data)
        {
            json += separator;
            json += JsonUtility.ToJson(c);
            separator = ",";
        }

        json = "[" + json + "]";
        return json;
    }

    /// <summary>
    /// convert the List<type> to string as json
    /// </summary>
    /// <param name="data">list object</param>
    /// <returns>json data</returns>
    private string GetProductJsonFromObj(List<ProductDTO> data)
    {
        // Same array building as for areas, applied to products.
        string separator = "";
        string json = "";
        foreach (ProductDTO c in data)
        {
            json += separator;
            json += JsonUtility.ToJson(c);
            separator = ",";
        }

        json = "[" + json + "]";
        return json;
    }

    /// <summary>
    /// convert the areasList to a string special
    /// id1|id2|id3
    /// </summary>
    /// <param name="data">areas list</param>
    /// <returns>string</returns>
    private string GetAreasStrFormList(List<AreasDTO> data)
    {
        // Ids 3 and 7 give "3|7"; an empty list gives "". The log prints the length directly
        // before the string.
        string separator = "";
        string result = "";
        foreach (AreasDTO a in data)
        {
            result += separator;
            result += a.areasId;
            separator = "|";
        }
        Debug.Log("领域:" + result.Length + result);
        return result;
    }

    /// <summary>
    /// convert the productList to a string special
    /// id1|id2|id3
    /// </summary>
    /// <param name="data">product list</param>
    /// <returns>string</returns>
    private string GetProductStrFormList(List<ProductDTO> data)
    {
        // Same pipe joining, applied to product ids.
        string separator = "";
        string result = "";
        foreach (ProductDTO a in data)
        {
            result += separator;
            result += a.productId;
            separator = "|";
        }
        Debug.Log("产品:" + result.Length + result);
        return result;
    }

    private string GetProTypeStrFormList(List<ProductDTO> data)
    {
        string separator = "";
        string result = "";
        foreach (ProductDTO pro in data)
        {
            // Each type becomes "productId_typeId", so product 2 with types 5 and 6 gives
            // "2_5|2_6"; products without types add nothing.
            string proId = pro.productId + "_";
            foreach (ProductTypeDTO type in pro.arExpertProductTypeList)
            {
                result += separator;
                result += proId;
                result += type.productTypeId;
                separator = "|";
            }
        }
        Debug.Log("类型:" + result.Length + result);
        return result;
    }

    //check the login name and password
    private void UserCheckLogin(bool dountUserToken = true)
    {
        // PlayerPrefs.GetString returns an empty string for a missing key, not null, so only
        // dountUserToken false selects the token path. A rejected token falls back to the account
        // check, since the default argument is true.
        if (PlayerPrefs.GetString(TokenKey) != null && dountUserToken == false)
        {
            Debug.Log("token验证");
            ServerMessManager.Ins.UserCheckToken(MainUserInfo.F_UniqueCode, PlayerPrefs.GetString(TokenKey),
            info =>
            {
                if (info.state == "success")
                {
                    OnLoginSuccess();
                }
                else
                {
                    UserCheckLogin();
                }
            });
        }
        else
        {
            Debug.Log("账号验证");
            ServerMessManager.Ins.UserCheckLogin(MainUserInfo.F_UniqueCode,
            info =>
            {
                if (info.state == "success")
                {
                    UIManagerOld.Ins.ShowTips("登录成功", 3);
                    // The server's JSON replaces MainUserInfo before the token is saved and
                    // OnLoginSuccess reads it.
                    MainUserInfo = JsonUtility.FromJson<UserInfo>(info.data);
                    if (MainUserInfo.F_UserToken != null && MainUserInfo.F_UserToken != "")
                    {
                        PlayerPrefs.SetString(TokenKey, MainUserInfo.F_UserToken);
                    }
                    OnLoginSuccess();
                }
                else
                {
                    string message = "登录验证失败：";
                    if (info.message != null)
                    {
                        message += info.message;
                    }
                    // Retrying uses the account path again.
                    UIManagerOld.Ins.ShowChoiceTips(message, "重试",
                        () => { UserCheckLogin(); }, "取消",
                        () =>
                        {
                            UIManagerOld.Ins.ShowTips("登录失败", 3);
                        });
                }
            });
        }
    }

    private void OnLoginSuccess()
    {
        // Setting loginFinish lets Logout send its request later.
        loginFinish = true;
        PushManager.SetAlias(MainUserInfo.F_UniqueCode);

        SetUserLoadData();

        // A User goes to the menu scene and an Expert to the user list scene.
        switch (Role)
        {
            case RoleType.User:
                this.LoadScene(MyScene.MenuScene);
                break;
            case RoleType.Expert:
                this.LoadScene(MyScene.UserListScene);
                break;
        }
    }

    /// <summary>
    /// return all waiting experts info
    /// </summary>
    private void GetExpertList()
    {
        // Sends fixed filter values for page 1 with page size 10; the reply is ignored.
        Dictionary<string, string> dic = new Dictionary<string, string>();

        dic.Add("companyName", MainUserInfo.F_UserCompany);
        dic.Add("teamId", "");
        dic.Add("userUniqueCode", MainUserInfo.F_UniqueCode);
        dic.Add("expertAreaIds", "1");
        dic.Add("expertProductIds", "1");
        dic.Add("expertProductTypeIds", "1_1");
        dic.Add("pageSize", "10");
        dic.Add("pageNo", "1");

        ServerMessManager.Ins.UserWaiting(dic, info =>
         {

         });
    }

    /// <summary>
    /// return the disUsers from the current user department
    /// </summary>
    private void GetUserList()
    {
        // Sends a fixed teamId with the user's company and code; the reply is ignored.
        Dictionary<string, string> dic = new Dictionary<string, string>();

        dic.Add("companyName", MainUserInfo.F_UserCompany);
        dic.Add("teamId", "123");
        dic.Add("userUniqueCode", MainUserInfo.F_UniqueCode);

        ServerMessManager.Ins.UserWaiting(dic, info =>
         {

         });
    }


    /// <summary>
    /// Maps each MyScene value to the scene name passed to SceneManager.LoadScene; LoadScene logs
    /// and returns for values not listed.
    /// </summary>
    public Dictionary<MyScene, string> MySceneDic = new Dictionary<MyScene, string>() {
        {MyScene.LoginScene,"UserLoad" },
        {MyScene.MenuScene,"MenuScene" },
        {MyScene.HallScene,"AanyHallScene" },
        {MyScene.UserListScene,"UserList" },
        {MyScene.ChannelScene,"ChannelScene" }
    };

    /// <summary>
    /// The action replaces any pending one, so only the action from the latest call runs after the
    /// next scene load.
    /// </summary>
    public void LoadScene(MyScene name, System.Action act = null)
    {
        if (!MySceneDic.ContainsKey(name))
        {
            Debug.Log("未找到场景：" + name);
            return;
        }
        SceneLoadComplete = act;
        SceneManager.LoadScene(MySceneDic[name]);
    }

    void SceneLoadCallBack(Scene scene, LoadSceneMode sceneType)
    {
        if (SceneLoadComplete != null)
        {
            SceneLoadComplete();
            // Cleared after it runs so the action fires once.
            SceneLoadComplete = null;
        }
        // The lookup assumes LoginScene stays in MySceneDic. Coming back to the login scene after
        // the sync finished calls ReLoadMainScene.
        if (scene.name == MySceneDic[MyScene.LoginScene])
        {
            if (RefSYTokenFinish == true)
            {
                ReLoadMainScene();
            }
        }
    }

    private void ReLoadMainScene()
    {
    }

    //logout->run this func
    public void Logout()
    {
        // Sends nothing unless login finished through OnLoginSuccess or the LoginTemp path; the
        // role code uses the same "001"/"002" mapping.
        if (!loginFinish)
        {
            return;
        }
        Dictionary<string, string> dic = new Dictionary<string, string>();

        dic.Add("uniqueCode", MainUserInfo.F_UniqueCode);
        dic.Add("roleType", Role == RoleType.Expert ? "001" : "002");

        ServerMessManager.Ins.UserLogout(dic, res =>
        { });
    }

    void OnApplicationQuit()
    {
        Debug.Log("程序退出");
        // Clears the cache first, then sends the logout request without waiting for its reply.
        ServerMessManager.Ins.ClearCache();
        Logout();
    }

    #endregion

    /// <summary>
    /// display the download APK info
    /// </summary>
    /// <param name="url"></param>
    public void DownLoadApk(string url)
    {
        // Only the install choice starts the download.
        UIManagerOld.Ins.ShowChoiceTips("检测到新版本，是否下载安装", "安装",
            () => { ShowDownLoadInfo(url); }, "取消", () => { Debug.Log("取消按钮"); });
    }
    public void ShowDownLoadInfo(string url)
    {
        // The cancel button only sets StartDLApk to false.
        Text progressText = UIManagerOld.Ins.ShowBtnTips("正在下载安装包", () =>
        {
            ServerMessManager.Ins.StartDLApk = false;
        }, "取消");
        StartCoroutine(ServerMessManager.Ins.DownloadApk(url, (progress, path) =>
        {
            // A progress of 0.456 shows 45%.
            int intPro = (int)(progress * 100);
            if (progressText != null && progress >= 0)
            {
                progressText.text = "正在下载安装包\n下载进度：" + intPro + "%";
            }

            // A progress of -1 marks a failure, and path then holds the text shown in the retry
            // dialog. A non-null path with any other progress marks a completed download. In
            // either case the object holding the progress text is destroyed.
            if (progress == -1)
            {
                UIManagerOld.Ins.ShowChoiceTips("安装包下载失败:\n" + path, "重试",
                       () => { ShowDownLoadInfo(url); }, "取消", () => { Debug.Log("取消按钮"); });

                Destroy(progressText.transform.parent.gameObject);
            }
            else if (path != null && progressText != null)
            {
                UIManagerOld.Ins.ShowChoiceTips("安装包下载完成，是否立即安装", "安装", () =>
                {
                    Debug.Log("安装地址：" + path);
                    PushManager.InstallApp(path);
                }, "取消", () => { Debug.Log("取消按钮"); });

                Destroy(progressText.transform.parent.gameObject);
            }

        }));
    }
}
