using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

// UI内列表中的列表渲染器示例 专家代表
public class TxlUserListItemRender : UIListItemRenderer {

    private Image _imgHead;

    private Text _textName;
    private Text _textDesc;
    private UIList _listArea;

    private Image _imgBkgState;
    private Text _textState;

    private Button _btnCallAR;
    private Button _btnCallPhone;

    private GameObject _goPanelStarContainer;
    /// <summary>
    /// Filled from the children of PanelStar in hierarchy order; SetStar colours them left to
    /// right.
    /// </summary>
    private List<Image> _listStar = new List<Image>();
    private Sprite _spStar;
    private Sprite _spStarBg;

    private void Awake()
    {
        _imgHead = transform.FindInChildren("ImgHead").GetComponent<Image>();
        _imgBkgState = transform.FindInChildren("PanelState").GetComponent<Image>();
        // The state label is the first Text found under PanelState.
        _textState = _imgBkgState.transform.GetComponentInChildren<Text>();

        _textName = transform.FindInChildren("TextName").GetComponent<Text>();
        _textDesc = transform.FindInChildren("TextDesc").GetComponent<Text>();
        // A UIList is added at runtime so the expertise areas render as their own small list
        // inside the row.
        _listArea = transform.FindInChildren("ListArea").gameObject.AddComponent<UIList>();

 
        _btnCallAR=transform.FindInChildren("BtnCallAR").GetComponent<Button>();
        _btnCallAR.onClick.AddListener(ClkBtnCallAR);

        _btnCallPhone = transform.FindInChildren("BtnCallPhone").GetComponent<Button>();
        _btnCallPhone.onClick.AddListener(ClkBtnCallPhone);


        _goPanelStarContainer = transform.FindInChildren("PanelStarContainer").gameObject;
        _spStar= Resources.Load<Sprite>("UI/Common/star");
        _spStarBg= Resources.Load<Sprite>("UI/Common/starbg");
        //星星
        foreach (Transform item in transform.FindInChildren("PanelStar"))
        {
            _listStar.Add(item.GetComponent<Image>());
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        UIManager.Show("UISeeUserInfo", _data);
    }

    /// <summary>
    /// The first num images get the filled sprite and the rest get the background one. With 5
    /// images and num = 3, indexes 0–2 are filled and 3–4 are background. A num of 0 or less leaves
    /// all of them background.
    /// </summary>
    private void SetStar(int num)
    {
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

    //请求
    void ClkBtnCallAR()
    {
        UICall_Obj uIOpenObj = new UICall_Obj();
        uIOpenObj.userInfo = data as UserInfo;
        uIOpenObj.assistanceType = "001";
        UIManager.Show("UICall", uIOpenObj);
    }

    void ClkBtnCallPhone()
    {
        // Runs only if the user confirms. The number is read from _data at that moment, so it
        // matches the row's current binding.
        var confirmAction = new Action<object>((obj) => {

            UserInfo info = _data as UserInfo;
            if (string.IsNullOrEmpty(info.F_MobilePhone))
            {
                Alert.Show("电话号码为空");
                return;
            }
            Application.OpenURL("tel://" + info.F_MobilePhone);
        });

        Confirm.Show(Config.Str_PhoneCall_Tip, confirmAction, null, null, "继续使用", "取消");
    }

    /// <summary>
    /// On failure the head image stays hidden, as SetData left it.
    /// </summary>
    private void LoadHeadIconOk(bool succ, object obj)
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

    private void OnDisable()
    {
        UserInfo userInfo = data as UserInfo;
        if(userInfo!=null)
        ResLoadManager.StopLoadRes(userInfo.F_UserHeaderUrl, LoadHeadIconOk);
    }

    public override void SetData(object data)
    {
        // Stops the earlier user's icon request before base.SetData replaces _data, while the old
        // URL is still reachable.
        UserInfo prevInfo = _data as UserInfo;
        if (prevInfo != null && !string.IsNullOrEmpty(prevInfo.F_UserHeaderUrl))
            ResLoadManager.StopLoadRes(prevInfo.F_UserHeaderUrl, LoadHeadIconOk);
        base.SetData(data);
        // Any exception is logged, for example null data or a non-numeric F_UsingMark. The steps
        // after the failing one are skipped, so the row can be left partly updated.
        try
        {

        UserInfo userInfo = data as UserInfo;

        // Stays hidden until LoadHeadIconOk reports success.
        _imgHead.gameObject.SetActive(false);
        _textName.text = userInfo.F_UserName;
        _textDesc.text = DataManager.GetDescOfUserInfo(userInfo);//显示身份 所属部门 拥有的专家身份ID
        _listArea.SetData<OneTextItemRenderer>(DataManager.GetUserAreaArr(userInfo.F_UserExpertiseAreas));

        //自适应布局Text，附择宽度会让字符背截断
        _textName.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        // For this role the area list and stars are hidden, so no layout shift is needed.
        if (userInfo.F_UserRole == "002")//专家代表
        {
            _listArea.gameObject.SetActive(false);
            _goPanelStarContainer.SetActive(false);
        }
        else
        {
            _listArea.gameObject.SetActive(true);
            _goPanelStarContainer.SetActive(true);
            // Places the area list 10 units right of the fitted name width and keeps the list's
            // own width. For example, a name 120 wide puts the list at an inset of 130 from the
            // parent's left edge.
            float posX = (_textName.transform as RectTransform).sizeDelta.x + 10;
            RectTransform rt = _listArea.transform as RectTransform;
            rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, posX, rt.rect.size.x);
            SetStar(userInfo.F_UserStar);
        }

        ResLoadManager.LoadRes(userInfo.F_UserHeaderUrl, LoadHeadIconOk, ResType.Texture);

        //不是自己  非通话功能
        if (userInfo.F_UniqueCode != DataManager.userInfo.F_UniqueCode)
        {
            if (userInfo.F_UserRole != DataManager.userInfo.F_UserRole)
            {
                _btnCallAR.gameObject.SetActive(true);
                _btnCallAR.interactable = false;
            }
            else
            {
                _btnCallAR.gameObject.SetActive(false);
            }
        }
        else
        {
            _btnCallAR.gameObject.SetActive(false);
        }


        //电话联系
        if ((userInfo.F_UniqueCode != DataManager.userInfo.F_UniqueCode) && (userInfo.F_UserRole != DataManager.userInfo.F_UserRole) && _btnCallPhone != null)
        {
            _btnCallPhone.gameObject.SetActive(true);
        }
        else if (_btnCallPhone != null)
        {
            _btnCallPhone.gameObject.SetActive(false);
        }

        _imgBkgState.gameObject.SetActive(false);

        // int.Parse throws on non-numeric text, which the catch below logs. A value of 0 or less
        // is offline, 1 is free and anything higher is busy. For example, "2" shows busy and
        // leaves the AR button disabled.
        int usingMark = int.Parse(userInfo.F_UsingMark);
        if (usingMark <= 0)
        {
            _imgBkgState.gameObject.SetActive(true);
            _imgBkgState.color = ConstData.Color_State_Bkg_Outline;
            _textState.color = ConstData.Color_State_Text_Outline;
            _textState.text = "离线";
        }
        else if (usingMark == 1)
        {
            // Free is the only state that makes the AR call button clickable.
            _btnCallAR.interactable = true;
            _imgBkgState.gameObject.SetActive(true);
            _imgBkgState.color = ConstData.Color_State_Bkg_Free;
            _textState.color = ConstData.Color_State_Text_Free;
            _textState.text = "空闲";
        }
        else
        {
            _imgBkgState.gameObject.SetActive(true);
            _imgBkgState.color = ConstData.Color_State_Bkg_Busy;
            _textState.color = ConstData.Color_State_Text_Busy;
            _textState.text = "忙碌";
        }

        }
        catch (Exception e)
        {
            Debug.LogError(e + "-----");
        }
    }
}
