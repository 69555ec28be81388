/*
 * Renders one expert row from a UserInfo: name, description, star rating, head image and an
 * offline, free or busy state that decides whether the call button shows. SetData asks
 * ResLoadManager to stop the previous row's head-image load before reusing the renderer, and
 * OnDisable does the same for the current row. Clicking the row opens UISeeUserInfo with the row's
 * data. The call button opens UICall with assistance type "001".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIMainUserExpertListItemRender : UIListItemRenderer
{
    List<Image> _listStar = new List<Image>();

    Image _imgHead;
    Image _imgState;
    Text _textName;
    Text _textDesc;

    Image _imgBkgState;
    Text _textState;

    Button _btnCall;

    Sprite _spStar;
    Sprite _spStarBg;

    void Awake()
    {
        _imgHead = transform.FindInChildren("ImgHead").GetComponent<Image>();
        _imgState = transform.FindInChildren("ImgState").GetComponent<Image>();
        _imgBkgState = transform.FindInChildren("PanelState").GetComponent<Image>();
        _textState = _imgBkgState.transform.GetComponentInChildren<Text>();

        _textName = transform.FindInChildren("TextName").GetComponent<Text>();
        _textDesc = transform.FindInChildren("TextDesc").GetComponent<Text>();

        _btnCall = transform.FindInChildren("BtnCall").GetComponent<Button>();
        _btnCall.onClick.AddListener(ClkBtnCall);

        _spStar = Resources.Load<Sprite>("UI/Common/star");
        _spStarBg = Resources.Load<Sprite>("UI/Common/starbg");

        // Each direct child of PanelStar counts as one star, in sibling order, and SetStar relies
        // on that order.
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
    /// Fills the first num stars and blanks the rest: five stars and num 3 give three filled and
    /// two empty. A num above the count fills all of them, and zero or below fills none.
    /// </summary>
    void SetStar(int num)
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

    void ClkBtnCall()
    {
        UICall_Obj obj = new UICall_Obj();
        obj.userInfo = data as UserInfo;

        obj.assistanceType = "001";

        UIManager.Show("UICall", obj);
    }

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

    private void OnDisable()
    {
        UserInfo userInfo = data as UserInfo;
        if (userInfo != null)
        {
            ResLoadManager.StopLoadRes(userInfo.F_UserHeaderUrl, LoadHeadIconOk);
        }
    }

    public override void SetData(object data)
    {
        // The old data is read before base.SetData replaces _data, so the stop request names the
        // URL that was loaded for the previous user.
        UserInfo prevInfo = _data as UserInfo;
        if (prevInfo != null && !string.IsNullOrEmpty(prevInfo.F_UserHeaderUrl))
            ResLoadManager.StopLoadRes(prevInfo.F_UserHeaderUrl, LoadHeadIconOk);
        base.SetData(data);

        // Any exception, including one from null or non-UserInfo data, is logged and not rethrown.
        try
        {
            UserInfo userInfo = data as UserInfo;

            // The head image stays hidden until LoadHeadIconOk delivers a sprite.
            _imgHead.gameObject.SetActive(false);

            _textName.text = userInfo.F_UserName;
            _textDesc.text = DataManager.GetDescOfUserInfo(userInfo);

            SetStar(userInfo.F_UserStar);

            ResLoadManager.LoadRes(userInfo.F_UserHeaderUrl, LoadHeadIconOk, ResType.Texture);

            // The call button and state badge start hidden and are re-enabled by state below.
            _btnCall.gameObject.SetActive(false);

            _imgBkgState.gameObject.SetActive(false);

            // F_UsingMark must be an integer string. A non-number throws, the catch logs it, and
            // the row keeps what was set before the throw.
            int state = int.Parse(userInfo.F_UsingMark);

            // A value of 0 or below means offline, 1 means free and shows the call button, and
            // anything above 1 means busy.
            if (state <= 0)
            {
                _imgBkgState.gameObject.SetActive(true);

                _imgBkgState.color = ConstData.Color_State_Bkg_Outline;
                _textState.color = ConstData.Color_State_Text_Outline;
                _textState.text = "离线";

                _imgState.sprite = ConstData.Icon_Outline;
            }
            else if (state == 1)
            {
                _btnCall.gameObject.SetActive(true);

                _imgState.sprite = ConstData.Icon_Free;
            }
            else
            {
                _imgBkgState.gameObject.SetActive(true);

                _imgBkgState.color = ConstData.Color_State_Bkg_Busy;
                _textState.color = ConstData.Color_State_Text_Busy;
                _textState.text = "忙碌";

                _imgState.sprite = ConstData.Icon_Busy;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e + "-----");
        }
    }
}
