/*
 * PC login screen that signs experts in by QR code instead of the password flow. After the version
 * check it first tries, once per instance, a refresh token saved by an earlier login. Otherwise,
 * and after any token failure, it shows a fresh QR code and polls for a token. Non-experts are
 * sent back to a new QR code, while experts get the _001 code and the same profile upload as the
 * mobile screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoginPc : UILoginBase
{
    public const string NAME = "UILoginPc";
    private bool CanLoginAuto = true;
    protected void Awake()
    {
        base.Awake();
        // The app-launch button is hidden, and the QR image is assigned here because InitQrCode
        // draws into mRaw.
        _btnLogin.gameObject.SetActive(false);
        mRaw = transform.FindInChildren("RawImgQR").GetComponent<RawImage>();
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);
        InitQrCode();
    }
    private void OnEnable()
    {
        EventCenter.AddEventListener("EVI_TOKEN_REFRESH", HandlerEviToken);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("EVI_TOKEN_REFRESH", HandlerEviToken);
    }
    private void HandlerEviToken(object obj)
    {
        if (!UIManager.isShow(UIVersionCheck.NAME))
        {
            Login31();
        }
    }

    protected override void HandlerVerCheckOK(object obj)
    {
        if (!CheckTokenBylocal())
        {
            StartCoroutine(WaitForToken());
        }
    }

    private bool CheckTokenBylocal()
    {
        if(!CanLoginAuto)
        {
            return false;
        }
        // Cleared before the check, so later version checks always fall back to QR polling.
        CanLoginAuto = false;
        var tokenStr= PlayerPrefs.GetString(DataManager.RefreshTokenKey);
        if(!string.IsNullOrEmpty(tokenStr))
        {
            JalvoriaServerManager.mRefreshToken = tokenStr;
            // Reuses the EVI_TOKEN_REFRESH path, so HandlerEviToken starts Login31 unless the
            // version check is showing.
            EventCenter.DispatchEvent("EVI_TOKEN_REFRESH");
            return true;
        }
        else
        {
            return false;
        }
    }

    protected override void TokenErr31()
    {
        // A new device code starts a new QR session, which the restarted poll watches.
        InitQrCode();
        StartCoroutine(WaitForToken());
    }

    protected override void HandlerJalvoriaDataOk()
    {
        base.HandlerJalvoriaDataOk();
        DataManager.IsDoubleRole();
        if (DataManager.jalvoriaUserInfo.isExpert == 0)
        {
            Alert.Show("非专家用户不能登录PC版", null);
            TokenErr31();
            return;
        }
        
        DataManager.userInfo.F_UserRole = DataDef.USERROLE_EXPERT;
        DataManager.userInfo.F_UniqueCode = DataManager.jalvoriaUserInfo.userUniquecode + "_001";

        string json = JsonUtility.ToJson(DataManager.userInfo);
        string AreasJson = DataManager.GetAreasJsonFromObj(DataManager.JalvoriaAreasList);
        string divisionJson = DataManager.GetJsonFromObjList(DataManager.JalvoriaDivisionList);
        var orgDefList = new System.Collections.Generic.List<OrgDefDTO>();
        foreach (var kv in DataManager.DicOrg)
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
        ServerManager.UpdateUserInfo(json, AreasJson, orginfoJson, divisionJson, HandlerUpdateUserInfo);
    }

}
