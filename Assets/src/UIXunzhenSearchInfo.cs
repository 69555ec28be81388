/*
 * Drives the search form for a remote call: a fixed support type, its fault sub-types, machine
 * type, hours and a question text. It also has a panel that links an order from
 * DataManager.OrderDto. Show clears the inputs and the stored question text, fills both dropdowns,
 * then redraws the order panel, which prefills machine type and hours from a linked order. The
 * form refills its inputs from DataManager.SupportSearchCondition whenever Refres_SearchCondition
 * arrives. Searching writes every field into that condition, dispatches the same event and opens
 * UIRemoteXunzhenCall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UIXunzhenSearchInfo : UIBase
{
    public const string NAME = "UIXunzhenSearchInfo";

    private Button _btnSearch;
    private Button _btnClose;
    private Transform _transPanelJiaGuaInfo;
    private Transform _transBtnJiaGuaDingDan;
    private Button _btnJiaGuaDingDan;
    private Text _textBtnJiaGuaDingDan;
    private Text _textJiaGuaId;
    private Text _textJiaGuaType;
    private Dropdown _dropDown1;
    private Dropdown _dropDown2;
    private InputField _inputText1;
    private InputField _inputText2;
    private InputField _inputText3;

    private List<string> _supportTypeList;


    private void Awake()
    {
        _btnClose = TransformEx.FindInChildren(transform, "BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _btnSearch = TransformEx.FindInChildren(transform, "BtnSearch").GetComponent<Button>();
        _btnSearch.onClick.AddListener(ClkBtnSearch);

        _transBtnJiaGuaDingDan = transform.FindInChildren("BtnJiaGuaDingDan");
        _btnJiaGuaDingDan = _transBtnJiaGuaDingDan.GetComponent<Button>();
        _btnJiaGuaDingDan.onClick.AddListener(ClkBtnJiaGuaDingDan);
        _textBtnJiaGuaDingDan = _btnJiaGuaDingDan.GetComponentInChildren<Text>();

        Transform _transPanelJiaGuaDingDan = transform.FindInChildren("PanelJiaGuaDingDan");
        _transPanelJiaGuaInfo = _transPanelJiaGuaDingDan.FindInChildren("PanelJiaGuaInfo");
        _textJiaGuaId = _transPanelJiaGuaInfo.FindInChildren("TextJiaGuaId").GetComponent<Text>();
        _textJiaGuaType = _transPanelJiaGuaInfo.FindInChildren("TextJiaGuaType").GetComponent<Text>();
        _dropDown1 = transform.FindInChildren("Dropdown1").GetComponent<Dropdown>();
        _dropDown2 = transform.FindInChildren("Dropdown2").GetComponent<Dropdown>();
        _inputText1 = transform.FindInChildren("InputText1").GetComponent<InputField>();
        _inputText2 = transform.FindInChildren("InputText2").GetComponent<InputField>();
        _inputText3 = transform.FindInChildren("InputText3").GetComponent<InputField>();

    }

    public override void Show(object obj = null)
    {
        base.Show(obj);

        _inputText1.text = "";
        _inputText2.text = "";
        _inputText3.text = "";

        DataManager.SupportSearchCondition.questionDes = "";

        // Dropdown1 gets exactly one fixed type name, and dropdown2 is filled from the fault-type
        // dictionary for that same name, so the two agree without a change listener.
        string supportTypeName = "技术支持";
        _supportTypeList = new List<string>();
        _supportTypeList.Add(supportTypeName);

        _dropDown1.ClearOptions();
        _dropDown1.AddOptions(_supportTypeList);

        Dictionary<string, string> _dic = Config.GetFaultTypeDic(supportTypeName);
        _dropDown2.ClearOptions();
        _dropDown2.AddOptions(_dic.Values.ToList());

        // Runs last so that a linked order's machine type and hours replace the fields cleared
        // above.
        RefreshTransPanelJiaGuaDingDan();
    }

    private void OnEnable()
    {
        EventCenter.AddEventListener("Refresh_JiaGuaDingDan", RefreshTransPanelJiaGuaDingDan);
        // Both handlers are attached only while enabled and removed in OnDisable under the same
        // names; Refres_SearchCondition must match the spelling used by the dispatchers.
        EventCenter.AddEventListener("Refres_SearchCondition", RefreshTransPanelSearchCondition);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("Refresh_JiaGuaDingDan", RefreshTransPanelJiaGuaDingDan);
        EventCenter.RemoveEventListener("Refres_SearchCondition", RefreshTransPanelSearchCondition);
    }

    /// <summary>
    /// Besides the labels, this also fills inputs 1 and 2 from the order's machineTypeName and
    /// totaltime, or clears them when no order is linked. So unlinking wipes any machine type or
    /// hours typed by hand.
    /// </summary>
    private void RefreshTransPanelJiaGuaDingDan(object obj = null)
    {
        if (DataManager.OrderDto == null)
        {
            _textJiaGuaId.text = "订单编号：-";
            _textJiaGuaType.text = "订单类型：-";
            _textBtnJiaGuaDingDan.text = "关联订单";
            _inputText1.text = "";
            _inputText2.text = "";
            return;
        }
        _textJiaGuaId.text = "订单编号：" + DataManager.OrderDto.srvNo;
        _textJiaGuaType.text = "订单类型：" + DataManager.OrderDto.processTypeDesc;
        _textBtnJiaGuaDingDan.text = "取消关联";
        _inputText1.text = DataManager.OrderDto.machineTypeName;
        _inputText2.text = DataManager.OrderDto.totaltime;
    }

    /// <summary>
    /// Overwrites all three inputs with the stored condition, whether or not an order is linked.
    /// </summary>
    private void RefreshTransPanelSearchCondition(object obj = null)
    {
        _inputText1.text = DataManager.SupportSearchCondition.machineType;
        _inputText2.text = DataManager.SupportSearchCondition.hoursNum;
        _inputText3.text = DataManager.SupportSearchCondition.questionDes;
    }

    /// <summary>
    /// Acts as a toggle: with an order linked it clears the order and redraws at once, which also
    /// clears inputs 1 and 2; otherwise it opens UIJiaGuaDingDan.
    /// </summary>
    private void ClkBtnJiaGuaDingDan()
    {
        if (DataManager.OrderDto != null)
        {
            DataManager.ClearOrderDTO();
            RefreshTransPanelJiaGuaDingDan();
            return;
        }

        UIManager.Show("UIJiaGuaDingDan");
    }

    private void ClkBtnClose()
    {
        Hide();
    }

    /// <summary>
    /// The type and sub-type ids come from the shown captions through Config, with the sub-type
    /// looked up under the type id. Every field is stored before the event is dispatched, so
    /// listeners see the complete condition.
    /// </summary>
    private void ClkBtnSearch()
    {
        Hide();

        DataManager.SupportSearchCondition.machineType = _inputText1.text;

        string _supportTypeId = Config.GetSupportTypeId(_dropDown1.captionText.text);
        DataManager.SupportSearchCondition.supportType = _supportTypeId;
        DataManager.SupportSearchCondition.supportTypeSon = Config.GetFaultTypeId(_supportTypeId, _dropDown2.captionText.text);

        DataManager.SupportSearchCondition.hoursNum = _inputText2.text;

        DataManager.SupportSearchCondition.questionDes = _inputText3.text;

        EventCenter.DispatchEvent("Refres_SearchCondition");

        UIManager.Show("UIRemoteXunzhenCall");
    }

}
