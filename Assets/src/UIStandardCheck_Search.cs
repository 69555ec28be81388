/*
 * Asks for the device number under the chosen standard check and fetches that check's step list.
 * Show takes the StandardCheck and resets the input. A search stores the check and device number
 * in UIStandardCheck_Check's static fields and then asks the server for the steps. A successful
 * reply opens the capture window with the step list.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UIStandardCheck_Search : UIBase
{
    public const string NAME = "UIStandardCheck_Search";
    private Button _btnClose;
    private Button _btnBack;
    private Button _btnSearch;

    private Text _textType;

    private StandardCheck _data;

    /// <summary>
    /// True while a step-list request is pending; it blocks repeat requests. Hide clears it, so a
    /// reply that arrives after the window was hidden is ignored.
    /// </summary>
    private bool _isSearching;

    private InputField _input;

    private void Awake()
    {
        _textType=TransformEx.FindInChildren(transform, "TextType").GetComponent<Text>();

        _btnClose = TransformEx.FindInChildren(transform, "BtnClose").GetComponent<Button>();
        _btnBack = TransformEx.FindInChildren(transform, "BtnBack").GetComponent<Button>();
        _btnSearch = TransformEx.FindInChildren(transform, "BtnSearch").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _btnBack.onClick.AddListener(ClkBtnBack);
        _btnSearch.onClick.AddListener(ClkBtnSearch);
        _input=TransformEx.FindInChildren(transform, "Input").GetComponent<InputField>();
    }


    public override void Show(object obj = null)
    {
        base.Show(obj);

        _input.text="";

        _data = obj as StandardCheck;
        _textType.text=_data.F_CheckName;
        _isSearching = false;
        
    }
    private void ClkBtnSearch()
    {
        // An empty device number is refused with an alert before any request is made.
        if (string.IsNullOrEmpty(_input.text))
        {

            Alert.Show("检查内容不能为空");
            return;
        }

        if (_isSearching)
        {
            return;
        }
        
        _isSearching = true;


        // Stored before the request, so the capture window can read them when it uploads.
        UIStandardCheck_Check.StandardCheck = _data;
        UIStandardCheck_Check.DeviceID= _input.text;

        ServerManager.GetStandardCheckStepList(_data.F_Id, HandlerSearch);
     }

    private void HandlerSearch(bool succ, object obj)
    {
        if (_isSearching)
        {
            _isSearching = false;

            if (succ)
            {

                // The input is cleared only on success; after a failure the typed number stays for
                // correction.
                _input.text="";
                UIManager.Show(UIStandardCheck_Check.NAME, obj);

            }
            else
            {

                Alert.Show("无效的查询条件");

            }

        }
    }
    
    private void ClkBtnBack()
    {
        Hide();
    }
    private void ClkBtnClose()
    {
        Hide();
        UIManager.Hide("UIStandardCheck");
    }
    public override void Hide()
    {
        base.Hide();
        _isSearching = false;
    }
}
