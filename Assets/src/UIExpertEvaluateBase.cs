/*
 * Form for classifying an assistance session handled by an expert. It collects the fault model, a
 * video name, an optional video from the file browser, a support type with a dependent fault type,
 * a level and a result. Awake caches the controls, fills the dropdowns from Config and wires the
 * listeners; Show fills in the expert header and resets the inputs. Choosing Yes opens a file
 * browser whose choice comes back through the Select_Video_Upload_Folder event, which is only
 * subscribed while the form is enabled. OK checks both text fields, maps the dropdown captions to
 * ids through Config and posts the result; on success the form hides.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UIExpertEvaluateBase : UIBase
{
    /// <summary>
    /// Shown as the video path label whenever no video is selected.
    /// </summary>
    private string _strDefault = "不上传视频";
    private Button _btnClose;
    private Button _btnOk;
    private Image _imgHead;
    private Text _textName;
    private Text _textCompany;
    private Text _textVideoPath;
    private Toggle _toggleYes;
    private Toggle _toggleNo;
    private InputField _inputFaultModel;
    private InputField _inputVideoName;
    private Dropdown _dropdownType;
    private Dropdown _dropdownType2;
    private Dropdown _dropdownLevel;
    private Dropdown _dropdownResult;

    private EvaluationInfo _info;
    private FileData _fileData;

    private void Awake()
    {
        _btnClose = transform.FindInChildren("BtnClose").GetComponent<Button>();
        // The close button starts hidden, and nothing here shows it again.
        _btnClose.gameObject.SetActive(false);

        _inputFaultModel = transform.FindInChildren("InputFaultModel").GetComponent<InputField>();
        _inputVideoName = transform.FindInChildren("InputVideoName").GetComponent<InputField>();

        _dropdownLevel = transform.FindInChildren("DropdownLevel").GetComponent<Dropdown>();
        _dropdownType = transform.FindInChildren("DropdownType").GetComponent<Dropdown>();
        _dropdownType2 = transform.FindInChildren("DropdownType2").GetComponent<Dropdown>();
        _dropdownResult = transform.FindInChildren("DropdownResult").GetComponent<Dropdown>();

        _toggleNo = transform.FindInChildren("ToggleNo").GetComponent<Toggle>();
        _toggleYes = transform.FindInChildren("ToggleYes").GetComponent<Toggle>();

        _btnOk = transform.FindInChildren("BtnOk").GetComponent<Button>();
        _btnOk.onClick.AddListener(ClkBtnOk);
        _btnClose.onClick.AddListener(ClkBtnClose);
        _toggleYes.onValueChanged.AddListener(ToggleChange);

        _textName = transform.FindInChildren("TextName").GetComponent<Text>();
        _textCompany = transform.FindInChildren("TextCompany").GetComponent<Text>();
        _imgHead = transform.FindInChildren("ImgHead").GetComponent<Image>();
        _textVideoPath = transform.FindInChildren("TextVideoPath").GetComponent<Text>();

        _dropdownLevel.ClearOptions();
        // Options come from the dictionaries' values, so their enumeration order sets the list
        // order; on submit, the captions are mapped back to ids.
        _dropdownLevel.AddOptions(Config.dicFaultLevel.Values.ToList());
        _dropdownResult.ClearOptions();
        _dropdownResult.AddOptions(Config.dicResult.Values.ToList());

        // The listener is added before the options are filled, so later user changes refill the
        // sub-type list.
        _dropdownType.onValueChanged.AddListener(DropTypeChange);
        _dropdownType.ClearOptions();
        _dropdownType.AddOptions(Config.dicSupportType.Values.ToList());
        // This explicit call fills the sub-type list for the first support type shown after setup.
        DropTypeChange(0);
    }

    private void DropTypeChange(int value)
    {
        _dropdownType2.ClearOptions();
        // Reads the caption rather than the index, so sub-types are looked up by the displayed
        // support-type name.
        var dic = Config.GetFaultTypeDic(_dropdownType.captionText.text);
        _dropdownType2.AddOptions(dic.Values.ToList());
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);
        // The argument must be an EvaluationInfo with Personal set, because the lines below
        // dereference it.
        _info = obj as EvaluationInfo;

        // The avatar stays hidden until HandlerHeadImgOk reports a loaded sprite.
        _imgHead.gameObject.SetActive(false);
        ResLoadManager.LoadRes(_info.Personal.F_UserHeaderUrl, HandlerHeadImgOk, ResType.Texture);
        _textName.text = _info.Personal.F_UserName;
        if (!string.IsNullOrEmpty(_info.Personal.F_UserCompany))
        {
            _textCompany.gameObject.SetActive(true);
            // The company line joins the division description and the organization description
            // (from company plus department) with a slash.
            _textCompany.text = DataManager.GetDescOfDivision(_info.Personal.F_UserCompany) + "/" + DataManager.GetDescOfOrg(_info.Personal.F_UserCompany, _info.Personal.F_UserDepartment);
        }
        else
            _textCompany.gameObject.SetActive(false);

        _toggleNo.isOn = true;
        _inputFaultModel.text = "";
        _inputVideoName.text = "";
        _textVideoPath.text = _strDefault;
        // Setting a different value fires the dropdown's listener, which refills the sub-types for
        // the first type; if the value was already 0, nothing is refilled.
        _dropdownType.value = 0;
    }

    public override void Hide()
    {
        base.Hide();
        // Cancels with the same URL and handler that Show registered, using the info from the last
        // Show.
        ResLoadManager.StopLoadRes(_info.Personal.F_UserHeaderUrl, HandlerHeadImgOk);
    }

    private void HandlerHeadImgOk(bool succ, object obj)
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

    private void ToggleChange(bool b)
    {
        if (b)
        {
            // Landscape screens open the PC file browser by its name string, and portrait screens
            // open UIFileView; both receive the video library folder type.
            if (Screen.width > Screen.height)
            {
                UIManager.Show("UIFileViewPc", UIFileViewType.ShiPinKuFolder);
            }
            else
            {
                UIManager.Show(UIFileView.NAME, UIFileViewType.ShiPinKuFolder);
            }
        }
        else
        {
            // Turning Yes off only resets the label; _fileData keeps the last selection.
            _textVideoPath.text = _strDefault;
        }
    }

    private void HandlerSelectFolder(object obj)
    {
        if (obj == null)
        {
            // A null selection switches the choice back to No.
            _toggleNo.isOn = true;
        }
        else
        {
            _fileData = obj as FileData;
            _textVideoPath.text = _fileData.Name;
        }
    }

    private void OnEnable()
    {
        // Because the listener exists only while enabled, a selection that arrives after the form
        // is disabled is ignored.
        EventCenter.AddEventListener("Select_Video_Upload_Folder", HandlerSelectFolder);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("Select_Video_Upload_Folder", HandlerSelectFolder);
    }

    private void ClkBtnClose()
    {
        Hide();
    }

    private void ClkBtnOk()
    {
        Debug.LogError("===> " + _dropdownLevel.captionText.text + "_"
            + _dropdownResult.captionText.text + "_"
            + _dropdownType.captionText.text + "_"
            + _dropdownType2.captionText.text);

        Dictionary<string, string> dic = new Dictionary<string, string>();

        string str = _inputFaultModel.text;
        // If either text field is empty, submission stops before anything is sent.
        if (string.IsNullOrEmpty(str))
        {
            Alert.Show("故障机型不能为空");
            return;
        }
        dic.Add("faultModel", str);

        str = _inputVideoName.text;
        if (string.IsNullOrEmpty(str))
        {
            Alert.Show("录像名称不能为空");
            return;
        }
        dic.Add("videoName", str);


        if (_toggleYes.isOn)
        {
            // Uses the FID of the file last selected through HandlerSelectFolder.
            dic.Add("videoItemId", _fileData.FID);
            dic.Add("videoPath", _textVideoPath.text);
        }
        else
        {
            dic.Add("videoItemId", "");
            dic.Add("videoPath", "");
        }
        dic.Add("assistId", _info.RoomID);


        string suppportType = _dropdownType.captionText.text;
        var supportTypeCode = Config.GetSupportTypeId(suppportType);
        dic.Add("supportType", supportTypeCode);
        var faultType = _dropdownType2.captionText.text;
        // The fault-type id is resolved together with the support-type id, because sub-types
        // depend on the chosen type.
        dic.Add("faultType", Config.GetFaultTypeId(supportTypeCode, faultType));
        var faultLevel = _dropdownLevel.captionText.text;
        dic.Add("faultLevel", Config.GetFaultLevelId(faultLevel));
        var faultResult = _dropdownResult.captionText.text;
        dic.Add("faultResult", Config.GetResultId(faultResult));

        System.Action<bool, object> onEnd = (bool succ, object obj) =>
        {
            Tips.Hide();
            if (succ)
            {
                Hide();
            }
            else
            {
                // On failure the form stays open and keeps the entered values.
                Alert.Show("提交失败");
            }
        };
        Tips.Show("正在提交...");
        ServerManager.UpdateAssistClass(dic, onEnd);
    }
}
