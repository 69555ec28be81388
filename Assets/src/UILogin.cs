/*
 * Mobile login screen built on UILoginBase. It blocks password login until the privacy-agreement
 * toggle is on, opens the two policy PDFs, and starts the push-token request after the version
 * check. It runs the shared login chain when a refreshed token is announced. Once the base has
 * copied the fetched profile, it either sends users with two roles to role selection, or sets the
 * role and unique code and uploads the profile with its areas, divisions and organizations.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILogin : UILoginBase
{
    public const string NAME = "UILogin";
    private Toggle mPrivacyTog;                       //隐私条款
    private Button mPolicyBtn1;
    private Button mPolicyBtn2;
    // Start is called before the first frame update
    void Start()
    {
        PrivacypolicyManager.CheckPrivacypolicy();

        mPrivacyTog = transform.FindInChildren("PrivacyToggle").GetComponent<Toggle>();
        mPolicyBtn1 = transform.FindInChildren("policy1").GetComponent<Button>();
        mPolicyBtn2 = transform.FindInChildren("policy2").GetComponent<Button>();

        mPolicyBtn1.onClick.AddListener(PolicyBtn1Click);
        mPolicyBtn2.onClick.AddListener(PolicyBtn2Click);
    }

    protected override void HandlerVerCheckOK(object obj)
    {
        //启动推送
        PushManager.GetTokenOnAwake();
    }

    private void OnEnable()
    {
        // OnEnable here hides the base method, so it calls it explicitly to keep the input fields
        // cleared.
        base.OnEnable();
        EventCenter.AddEventListener("EVI_TOKEN_REFRESH", HandlerEviToken);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("EVI_TOKEN_REFRESH", HandlerEviToken);
    }

    protected override void LoginByPassWord()
    {
        if(!mPrivacyTog.isOn)
        {
            Alert.Show("请先阅读《用户服务协议》和《隐私政策》点击同意后再进行登录",null);
            return;
        }
        base.LoginByPassWord();
    }

    void PolicyBtn1Click()
    {
        StartCoroutine(PrivacypolicyManager.ShowPDFFile(PrivacypolicyManager.PdfYHFWXY));
    }

    void PolicyBtn2Click()
    {
        StartCoroutine(PrivacypolicyManager.ShowPDFFile(PrivacypolicyManager.PdfYSZC));
    }

    private void HandlerEviToken(object obj)
    {
        // The token event is ignored while the version check screen is open.
        if(!UIManager.isShow(UIVersionCheck.NAME))
        {
            Login31();
        }
        
    }

    protected override void TokenErr31()
    {
        Alert.Show("请重新获取易维迅授权", null);
    }



    protected override void HandlerJalvoriaDataOk()
    {
        base.HandlerJalvoriaDataOk();
        // Users with both roles leave this screen for role selection before any role or unique
        // code is set or uploaded.
        if (DataManager.IsDoubleRole())
        {
            Hide();
            UIManager.Show(UISelectRole.NAME, null);
            return;
        }
        if (DataManager.jalvoriaUserInfo.isExpert == 1)
        {
            //专家

            DataManager.userInfo.F_UserRole = DataDef.USERROLE_EXPERT;
            // Expert and user accounts get distinct unique codes from the same userUniquecode,
            // suffixed _001 and _002.
            DataManager.userInfo.F_UniqueCode = DataManager.jalvoriaUserInfo.userUniquecode + "_001";
        }
        else
        {
            DataManager.userInfo.F_UserRole = DataDef.USERROLE_USER;
            DataManager.userInfo.F_UniqueCode = DataManager.jalvoriaUserInfo.userUniquecode + "_002";
        }

        string json = JsonUtility.ToJson(DataManager.userInfo);
        string AreasJson = DataManager.GetAreasJsonFromObj(DataManager.JalvoriaAreasList);
        string divisionJson = DataManager.GetJsonFromObjList(DataManager.JalvoriaDivisionList);
        var orgDefList = new List<OrgDefDTO>();
        // Flattens the per-division org lists into one list tagged with each division: {D1:[a,b],
        // D2:[c]} gives three entries with divisionId D1, D1, D2.
        foreach(var kv in DataManager.DicOrg)
        {
            for (int i = 0; i < kv.Value.Count; i++)
            {
                var ogid = new OrgDefDTO();
                ogid.divisionId = kv.Key;
                ogid.fatherName = kv.Value[i].fatherName;
                ogid.orgId = kv.Value[i].orgId;
                ogid.orgText = kv.Value[i].orgText;
                orgDefList.Add(ogid);
            }
        }
        string orginfoJson = DataManager.GetJsonFromObjList(orgDefList);

        Tips.Show("更新用户数据", -1);
        // The reply goes to the base HandlerUpdateUserInfo, which continues to the server login
        // check.
        ServerManager.UpdateUserInfo(json, AreasJson,orginfoJson, divisionJson, HandlerUpdateUserInfo);
    }
}
