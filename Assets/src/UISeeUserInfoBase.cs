/*
 * Shows the details of a UserInfo passed to Show: name, star rating, an online-state icon, a head
 * image loaded asynchronously, and a list of label/value rows. Show stores the user in _userInfo.
 * Hide uses that field to stop the head-image load, so Hide expects Show to have run first. Expert
 * users get an extra "expertise areas" row and the "expert introduction" title. The action button
 * is hidden on every Show; its click opens UICall for the shown user.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UISeeUserInfoBase : UIBase
{
    Text _textTitle;
    Button _btnClose;
    Button _btn;
    Text _textBtn;

    Image _imgHead;
    Image _imgState;
    Text _textName;

    /// <summary>
    /// Both star sprites are loaded once from Resources in Awake and shared by every star image.
    /// </summary>
    Sprite _spStar;
    Sprite _spStarBg;
    /// <summary>
    /// Filled with one Image per child of PanelStar, in hierarchy order; the prefab decides how
    /// many stars can be shown.
    /// </summary>
    List<Image> _listStar = new List<Image>();



    UIList _listAttr;

    Transform _transPanelStar;

    /// <summary>
    /// Set by Show; Hide, ClkBtn and SetStar all read it.
    /// </summary>
    UserInfo _userInfo;
    void Awake()
    {
        _textTitle = transform.FindInChildren("TextTitle").GetComponent<Text>();
        _btnClose = transform.FindInChildren("BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _imgHead = transform.FindInChildren("ImgHead").GetComponent<Image>();
        _imgState = transform.FindInChildren("ImgState").GetComponent<Image>();
        _textName = transform.FindInChildren("TextName").GetComponent<Text>();
        _btn = transform.FindInChildren("Btn").GetComponent<Button>();
        _btn.onClick.AddListener(ClkBtn);
        _textBtn = _btn.transform.FindInChildren("Text").GetComponent<Text>();
        _spStar = Resources.Load<Sprite>("UI/Common/star");
        _spStarBg = Resources.Load<Sprite>("UI/Common/starbg");
        _transPanelStar = transform.FindInChildren("PanelStar");
        foreach (Transform child in _transPanelStar)
        {
            _listStar.Add(child.GetComponent<Image>());
        }
        _listAttr = transform.FindInChildren("ListAttr").gameObject.AddComponent<UIList>();
    }
    void ClkBtnClose()
    {
        Hide();
    }
    public override void Hide()
    {
        base.Hide();
        // Passes the same URL and callback that Show gave to LoadRes, so it targets the load Show
        // started.
        ResLoadManager.StopLoadRes(_userInfo.F_UserHeaderUrl, LoadHeadIconOk);
    }
    /// <summary>
    /// On failure, the head image stays hidden. On success, the loaded object is used as the
    /// sprite.
    /// </summary>
    void LoadHeadIconOk(bool succ, object obj)
    {
        if (succ)
        {
            _imgHead.gameObject.SetActive(true);
            _imgHead.sprite = obj as Sprite;
        }
        else
        {
            _imgHead.gameObject.SetActive(false);
        }
    }
    public override void Show(object obj = null)
    {
        base.Show(obj);
        _userInfo = obj as UserInfo;
        // The head image is hidden until its load succeeds, so the reused Image does not show the
        // previous user's picture.
        _imgHead.gameObject.SetActive(false);
        _textName.text = _userInfo.F_UserName;
        SetStar(_userInfo.F_UserStar);
        ResLoadManager.LoadRes(_userInfo.F_UserHeaderUrl, LoadHeadIconOk, ResType.Texture);
        // Each inner list is one row of [label, value]. A row is added to data before it is
        // filled, which works because the row is referenced, not copied. Experts get four rows and
        // everyone else gets three.
        List<List<string>> data = new List<List<string>>();
        List<string> line = new List<string>();
        data.Add(line);
        line.Add("技能等级");
        // A null skill level is shown as an empty value.
        line.Add(_userInfo.F_UserSkillLevel == null ? "" : _userInfo.F_UserSkillLevel);
        line = new List<string>();
        data.Add(line);
        line.Add("所属组织");
        line.Add(DataManager.GetDescOfDivision(_userInfo.F_UserCompany));
        line = new List<string>();
        data.Add(line);
        line.Add("所属部门");
        line.Add(DataManager.GetDescOfOrg(_userInfo.F_UserCompany, _userInfo.F_UserDepartment));
        if (_userInfo.F_UserRole == DataDef.USERROLE_EXPERT)
        {
            line = new List<string>();
            data.Add(line);
            line.Add("擅长领域");
            line.Add(DataManager.GetDescOfAreaArr(_userInfo.F_UserExpertiseAreas));
        }
        _listAttr.SetData<TwoTextItemRenderer>(data);
        _btn.gameObject.SetActive(false);
        // int.Parse throws a FormatException if F_UsingMark is not an integer. Values 0 or below
        // map to offline, 1 to free, and anything above 1 to busy, so "2" shows the busy icon.
        int f_IsOnline = int.Parse(_userInfo.F_UsingMark);
        if (f_IsOnline <= 0)
        {
            _imgState.sprite = ConstData.Icon_Outline;
        }
        else if (f_IsOnline == 1)
        {
            _imgState.sprite = ConstData.Icon_Free;
        }
        else
        {
            _imgState.sprite = ConstData.Icon_Busy;
        }
        if (_userInfo.F_UserRole == DataDef.USERROLE_EXPERT)
        {
            _textTitle.text = "专家介绍";
        }
        else
        {
            _textTitle.text = "用户介绍";
        }
    }
    void ClkBtn()
    {
        // Hands the shown user to UICall with assistance type "001".
        UICall_Obj obj = new UICall_Obj();
        obj.userInfo = _userInfo;
        obj.assistanceType = "001";
        UIManager.Show("UICall", obj);
    }
    /// <summary>
    /// Reads _userInfo, so it must run after Show assigns the field. Stars appear for every role
    /// except USERROLE_USER. With five images and num 3, indexes 0 to 2 get the filled star and 3
    /// to 4 the background. num 0 or less fills none, and num at or above the count fills all.
    /// </summary>
    void SetStar(int num)
    {
        if (_userInfo.F_UserRole != DataDef.USERROLE_USER)
        {
            _transPanelStar.gameObject.SetActive(true);
            for (int i = 0; i < _listStar.Count; i++)
            {
                if (i < num)
                {
                    _listStar[i].sprite = _spStar;
                }
                else
                {
                    _listStar[i].sprite = _spStarBg;
                }
            }
        }
        else
        {
            _transPanelStar.gameObject.SetActive(false);
        }
    }
}
