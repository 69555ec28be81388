/*
 * Lets the signed-in account pick the expert or the user role, then saves and re-checks the login.
 * Both role buttons write the role and a unique code onto DataManager.userInfo. They serialize it
 * with the areas, divisions and flattened org definitions, and send everything through
 * ServerManager.UpdateUserInfo. If the update succeeds, UserCheckLogin runs, and its handler opens
 * the main panel chosen by screen orientation and role. Show stops all MsgPolling timers; only the
 * portrait user path here restarts polling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UISelectRole : UIBase {
    public const string NAME = "UISelectRole";
    Button _btnExpert, _btnUser, _btnQuit;
    Text _textName;
    void Awake()
    {
        _btnExpert = transform.FindInChildren("BtnExpert").GetComponent<Button>();
        _btnUser = transform.FindInChildren("BtnUser").GetComponent<Button>();
        _btnExpert.onClick.AddListener(ClkBtnExpert);
        _btnUser.onClick.AddListener(ClkBtnUser);
        _btnQuit = transform.FindInChildren("BtnQuit").GetComponent<Button>();
        _btnQuit.onClick.AddListener(ClkBtnQuit);
        _textName = transform.FindInChildren("TextName").GetComponent<Text>();
    }
    void ClkBtnQuit()
    {
        // All panels are hidden first, so the login panel opens on its own.
        UIManager.HideAll();
        UIManager.Show("UILogin");
    }
    /// <summary>
    /// A wider-than-tall screen is treated as the PC layout. There, the user role only gets the
    /// alert "engineers cannot log in to the PC version", and experts open UIMainExpertPc. In
    /// portrait, users open UIUserMenu and start polling, and experts open UIMainExpert.
    /// </summary>
    void HandlerUserCheckLogin(bool succ, object obj)
    {
        Tips.Hide();
        if (succ)
        {
            Hide();
            if (UnityEngine.Screen.width > UnityEngine.Screen.height)
            {
                // The role is read before DataManager.userInfo is replaced with obj, so routing
                // follows the role picked on this panel.
                if (DataManager.userInfo.F_UserRole == DataDef.USERROLE_USER)
                {
                    Alert.Show("工程师不能登录PC版");
                }
                else
                {
                    UIManager.Show(UIMainExpertPc.NAME);
                }
                DataManager.userInfo = obj as UserInfo;
            }
            else
            {
                if (DataManager.userInfo.F_UserRole == DataDef.USERROLE_USER)
                {
                    UIManager.Show(UIUserMenu.NAME);
                    MsgPolling.GetInstance().Start_GetUserLIst_CanHelpOthers();
                }
                else
                {
                    UIManager.Show(UIMainExpert.NAME);
                }
                DataManager.userInfo = obj as UserInfo;
            }
        }
        else {
            // Concatenating with "" turns a null obj into an empty message instead of throwing.
            Alert.Show("" + obj);
        }
    }
    void ClkBtnExpert() {
        DataManager.userInfo.F_UserRole = DataDef.USERROLE_EXPERT;
        // The unique code is the account's userUniquecode, an underscore, and the role constant,
        // so one account gets a separate code per role.
        DataManager.userInfo.F_UniqueCode = DataManager.jalvoriaUserInfo.userUniquecode + "_" + DataDef.USERROLE_EXPERT;
        string userInfoJson = JsonUtility.ToJson(DataManager.userInfo);
        string F_ExpertiseAreaJson = DataManager.GetAreasJsonFromObj(DataManager.JalvoriaAreasList);
        string F_JalvoriaDivisionJson = DataManager.GetJsonFromObjList(DataManager.JalvoriaDivisionList);

        List<OrgDefDTO> listSaveData = new List<OrgDefDTO>();
        // Flattens the division-to-orgs dictionary. A key "D1" with two orgs yields two OrgDefDTO
        // entries, both with divisionId "D1".
        foreach (KeyValuePair<string, List<JalvoriaOrgDefDTO>> dic in DataManager.DicOrg)
        {
            for (int i = 0; i < dic.Value.Count; i++)
            {
                OrgDefDTO item = new OrgDefDTO();
                item.divisionId = dic.Key;
                item.fatherName = dic.Value[i].fatherName;
                item.orgId = dic.Value[i].orgId;
                item.orgText = dic.Value[i].orgText;
                listSaveData.Add(item);
            }
        }
        string F_JalvoriaOrgDefJson = DataManager.GetJsonFromObjList(listSaveData);
        // This tip stays up until HandlerUpdateUserInfo hides it.
        Tips.Show("更新用户数据");
        ServerManager.UpdateUserInfo(userInfoJson, F_ExpertiseAreaJson, F_JalvoriaOrgDefJson, F_JalvoriaDivisionJson, HandlerUpdateUserInfo);
    }
    void ClkBtnUser() {
        // Same steps as ClkBtnExpert, using the user role in both the role field and the unique
        // code.
        DataManager.userInfo.F_UserRole = DataDef.USERROLE_USER;
        DataManager.userInfo.F_UniqueCode = DataManager.jalvoriaUserInfo.userUniquecode + "_" + DataDef.USERROLE_USER;
        string userInfoJson = JsonUtility.ToJson(DataManager.userInfo);
        string F_ExpertiseAreaJson = DataManager.GetAreasJsonFromObj(DataManager.JalvoriaAreasList);
        string F_JalvoriaDivisionJson = DataManager.GetJsonFromObjList(DataManager.JalvoriaDivisionList);

        List<OrgDefDTO> listSaveData = new List<OrgDefDTO>();
        foreach (KeyValuePair<string, List<JalvoriaOrgDefDTO>> dic in DataManager.DicOrg)
        {
            for (int i = 0; i < dic.Value.Count; i++)
            {
                OrgDefDTO item = new OrgDefDTO();
                item.divisionId = dic.Key;
                item.fatherName = dic.Value[i].fatherName;
                item.orgId = dic.Value[i].orgId;
                item.orgText = dic.Value[i].orgText;
                listSaveData.Add(item);
            }
        }
        string F_JalvoriaOrgDefJson = DataManager.GetJsonFromObjList(listSaveData);
        Tips.Show("更新用户数据");
        ServerManager.UpdateUserInfo(userInfoJson, F_ExpertiseAreaJson, F_JalvoriaOrgDefJson, F_JalvoriaDivisionJson, HandlerUpdateUserInfo);
    }
    void HandlerUpdateUserInfo(bool succ, object obj)
    {
        Tips.Hide();
        if (succ)
        {
            // The login check runs only after a successful update, so it sees the saved role; a
            // failed update shows "failed to update user info".
            Tips.Show("连接服务器");
            ServerManager.UserCheckLogin(HandlerUserCheckLogin);
        }
        else
        {
            Alert.Show("更新用户信息失败");
        }
    }
    public override void Show(object obj = null)
    {
        base.Show(obj);
        // Polling is stopped whenever this panel appears, so timers from an earlier session do not
        // keep running while a role is chosen.
        MsgPolling.GetInstance().StopAllTimers();
        _textName.text = DataManager.jalvoriaUserInfo.realName;
    }
}
