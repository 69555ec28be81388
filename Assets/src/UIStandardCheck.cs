/*
 * Lists the standard checks fetched from the server as buttons. Each Show displays a loading
 * message, hides the list and requests the list again through ServerManager.GetStandardCheckList.
 * The handler then fills the list with UIStandardCheckBtnItem rows, or shows a failure message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UIStandardCheck : UIBase
{
    public const string NAME = "UIStandardCheck";
    Button _btnClose;
    UIList _listBtns;
    Text _textTip;
    void Awake()
    {
        _btnClose = transform.FindInChildren("BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _listBtns = transform.FindInChildren("ListBtns").gameObject.AddComponent<UIList>();
        _textTip = transform.FindInChildren("TextTip").GetComponent<Text>();
    }
    public override void Show(object obj = null)
    {
        base.Show(obj);
        _textTip.gameObject.SetActive(true);
        _textTip.text = "加载中...";
        _listBtns.gameObject.SetActive(false);
        ServerManager.GetStandardCheckList(HandlerCheckListData);
    }
    void HandlerCheckListData(bool succ, object obj)
    {
        if (succ)
        {
            _textTip.gameObject.SetActive(false);
            _listBtns.gameObject.SetActive(true);
            // Each element of the returned list becomes the data of one UIStandardCheckBtnItem.
            _listBtns.SetData<UIStandardCheckBtnItem>(obj as IList);
        }
        else
        {
            // On failure, the list stays hidden as Show left it, and only the "load failed" text
            // is shown.
            _textTip.gameObject.SetActive(true);
            _textTip.text = "加载失败";
        }
    }
    void ClkBtnClose()
    {
        Hide();
    }
}
