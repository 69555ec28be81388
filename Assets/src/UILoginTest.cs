/*
 * Test login screen: the main button runs the base class's Login31. Once the base reports its
 * directory data ready, a local profile is built from the typed account and sent to the server
 * before the normal login checks. The account text becomes both user name and account, the role is
 * the expert constant, the company is a fixed key and the department a random organization under
 * it. After UpdateUserInfo, the handlers choose between role selection, the login check, and a
 * main screen picked by role and screen orientation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILoginTest : UILoginBase
{
    //-------------------
    public const string NAME = "UILoginTest";

    //---------界面UI控件
    private InputField _input;


    //---------界面UI初始化
    protected void Awake()
    {
        base.Awake();
        _input = this.transform.FindInChildren("Input").GetComponent<InputField>();
    }

    //---------逻辑代码
    protected override void ClkBtn()
    {
        // The main button goes through the base login flow; the local profile is built later, in
        // HandlerJalvoriaDataOk.
        Login31();
    }

    protected override void HandlerJalvoriaDataOk()
    {
        base.HandlerJalvoriaDataOk();
        // Runs only after the base class has loaded the directory data, because ClkBtnLogin reads
        // DicOrg and JalvoriaDivisionList.
        ClkBtnLogin();
    }

    private void ClkBtnLogin()
    {
        string account = _input.text;
        UserRoleDTO userRoleDTO = new UserRoleDTO();
        userRoleDTO.groupId = 3;
        // Each call appends one more role entry with groupId 3; the list is not cleared here.
        DataManager.jalvoriaUserInfo.roleDetailList.Add(userRoleDTO);
        int index = UnityEngine.Random.Range(0, DataManager.JalvoriaDivisionList.Count);
        string key = "50020028";
        var list = DataManager.DicOrg[key];
        // Unity's integer Random.Range excludes the upper bound, so j lies in 0..Count-1; the list
        // under the key must be non-empty for list[j] to exist.
        int j = UnityEngine.Random.Range(0, list.Count);
        var item = list[j];

        DataManager.userInfo.F_UserCompany = key;
        DataManager.userInfo.F_UserDepartment = item.orgId;
        DataManager.userInfo.F_UserRole = DataDef.USERROLE_EXPERT;
        DataManager.userInfo.F_UserName = account;
        DataManager.userInfo.F_UserAccount = account;
        DataManager.jalvoriaUserInfo.userUniquecode = DataManager.userInfo.F_UserAccount;
        string userInfoJson = JsonUtility.ToJson(DataManager.userInfo);
        string areasJson = DataManager.GetAreasJsonFromObj(DataManager.JalvoriaAreasList);
        string divisionJson = DataManager.GetJsonFromObjList(DataManager.JalvoriaDivisionList);
        List<OrgDefDTO> OrgList = new List<OrgDefDTO>();
        // Flattens DicOrg into one OrgDefDTO per organization, tagging each with its dictionary
        // key as divisionId; a key holding three entries yields three DTOs.
        foreach (var itmeKey in DataManager.DicOrg)
        {
            for (int i = 0; i < itmeKey.Value.Count; i++)
            {
                OrgDefDTO org = new OrgDefDTO();
                org.divisionId = itmeKey.Key;
                org.fatherName = itmeKey.Value[i].fatherName;
                org.orgId = itmeKey.Value[i].orgId;
                org.orgText = itmeKey.Value[i].orgText;
                OrgList.Add(org);
            }
        }
        string orgJson = DataManager.GetJsonFromObjList(OrgList);

        // HandlerUpdateUserInfoTest goes on to role selection or the login check.
        Tips.Show("更新用户数据", -1);
        ServerManager.UpdateUserInfo(userInfoJson, areasJson, orgJson, divisionJson, HandlerUpdateUserInfoTest);
    }

    private void HandlerUpdateUserInfoTest(bool succ, object obj)
    {
        Tips.Hide();
        if (succ)
        {
            if (DataManager.IsDoubleRole())
                UIManager.Show("UISelectRole");
            else
                ServerManager.UserCheckLogin(HandlerUserCheckLogin);
        }
        else
        {
            Alert.Show("更新用户信息失败");
        }
    }

    private void HandlerUserCheckLogin(bool succ, object obj)
    {
        Tips.Hide();
        if (succ)
        {
            if (DataManager.userInfo.F_UserRole == DataDef.USERROLE_USER)
            {
                // Users can log in only in portrait (width less than height); in landscape the
                // alert is shown and the method returns, leaving this screen open and userInfo
                // unchanged.
                if (Screen.width < Screen.height)
                {
                    UIManager.Show("UIUserMenu");
                    MsgPolling.GetInstance().Start_GetUserLIst_CanHelpOthers();
                }
                else
                {
                    Alert.Show("宽屏默认Pc版，只能登录专家");
                    return;
                }
            }
            else
            {
                if (Screen.width < Screen.height)
                    UIManager.Show("UIMainExpert");
                else
                    UIManager.Show("UIMainExpertPc");
            }
            // The server result replaces the locally built userInfo only after the next screen is
            // shown; a result that is not a UserInfo leaves userInfo null.
            DataManager.userInfo = obj as UserInfo;
            this.Hide();
        }
        else
        {
            Alert.Show("登录失败" + obj);
        }
    }
}
