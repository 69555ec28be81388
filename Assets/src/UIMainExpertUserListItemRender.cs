/*
 * Renders one help-request entry in the expert's list: SetData fills name, description, expertise
 * tags and question, positions the tag list just right of the name, and starts loading the head
 * image. Head loads are stopped for the previous data when the item is rebound and for the current
 * data when it is disabled. The answer button sends AcceptHelpMsg with the user's unique code and
 * room id, and only a failure is handled here.
 */
using UnityEngine;
using UnityEngine.UI;
/*
列表条目
*/

public class UIMainExpertUserListItemRender : UIListItemRenderer
{
    private Image _imgHead;
    private Text _textName;
    private UIList _listArea;
    private Text _textDesc;
    private Text _textQuestion;

    private Button _btnAnswer;

    //---
    private void Awake()
    {
        _imgHead = transform.FindInChildren("ImgHead").GetComponent<Image>();
        _textName = transform.FindInChildren("TextName").GetComponent<Text>();
        _textDesc = transform.FindInChildren("TextDesc").GetComponent<Text>();
        _listArea = transform.FindInChildren("ListArea").gameObject.AddComponent<UIList>();
        _textQuestion = transform.FindInChildren("TextQuestion").GetComponent<Text>();
        _btnAnswer = transform.FindInChildren("BtnAnswer").GetComponent<Button>();
        _btnAnswer.onClick.AddListener(ClkBtnAnswer);
        _btnAnswer.gameObject.SetActive(true);
    }

    //---
    private void ClkBtnAnswer()
    {
        // data must be a UserInfo; otherwise reading F_UniqueCode throws.
        UserInfo userInfo = data as UserInfo;
        Tips.Show("抢单中...", 2);
        ServerManager.AcceptHelpMsg(userInfo.F_UniqueCode, userInfo.F_RoomId, HandlerAcceptHelpMsg);
    }

    private void HandlerAcceptHelpMsg(bool succ, object obj)
    {
        // On failure the tip is hidden and the server's message is shown; on success nothing
        // happens in this handler.
        if (!succ)
        {
            Tips.Hide();
            Alert.Show(obj + "");
        }
    }

    public override void SetData(object data)
    {
        // The previous entry is read from _data before base.SetData replaces it, so its pending
        // head load can be stopped with the same callback.
        UserInfo prevInfo = _data as UserInfo;
        if (prevInfo != null && !string.IsNullOrEmpty(prevInfo.F_UserHeaderUrl))
            ResLoadManager.StopLoadRes(prevInfo.F_UserHeaderUrl, LoadHeadIconOk);
        base.SetData(data);

        //用户数据
        UserInfo userInfo = data as UserInfo;

        //UI显示
        _textName.text = userInfo.F_UserName;
        _textDesc.text = DataManager.GetDescOfUserInfo(userInfo);

        _listArea.SetData<OneTextItemRenderer>(DataManager.GetUserAreaArr(userInfo.F_UserExpertiseAreas));

        // Forces the name's ContentSizeFitter to size it now, so sizeDelta.x already holds the
        // width of the new name.
        _textName.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        float startX = (_textName.transform as RectTransform).sizeDelta.x + 10;


        RectTransform rct = _listArea.transform as RectTransform;

        // Places the tag list startX from the parent's left edge and keeps its current width; a
        // 120-wide name puts it at 130.
        rct.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, startX, rct.rect.size.x);

        _textQuestion.text = userInfo.F_QuestionInfo;

        //头像
        ResLoadManager.LoadRes(userInfo.F_UserHeaderUrl, LoadHeadIconOk, ResType.Texture);
    }

    private void LoadHeadIconOk(bool succ, object obj)
    {
        if (succ)
        {
            _imgHead.gameObject.SetActive(true);
            _imgHead.sprite = obj as Sprite;
        }
        else
        {
            // A failed load hides the head image instead of keeping the previous sprite.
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

}
