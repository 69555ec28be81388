/*
 * Renders one entry of an assistance call log inside a UI list. SetData takes a UsageInfoEntity
 * and fills several parts: the call summary, an optional work-order panel with its video links,
 * and the fault details. It also builds a name row and a score row for each participant, and a
 * bottom bar whose content depends on the logged-in user's role. Child widgets are looked up by
 * name in Awake, which SetData also calls when data arrives first. The show and hide mask buttons
 * expand or collapse Panel02 to Panel04, using two flags that SetData and GetStatus set. Click
 * handlers read the current data when they run and open call, phone, rating or upload flows.
 * Layout changes queue UpdateLayout to rebuild the parent over the next frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAssistanceLogListItem : UIListItemRenderer
{
    /// <summary>
    /// Filled in Awake with Panel01 to Panel06 in that order, so index 1 is Panel02, and indexes 2
    /// and 3 are Panel03 and Panel04, the panels the mask buttons toggle.
    /// </summary>
    private List<GameObject> m_Showpanels = new List<GameObject>(); //当前所有panel
    private Text         _textId;           // 编号
    private Text         _textStatus;       // 状态
    private Text         _textCallType;     // 通话类型
    private Text         _textTime;         // 通话时间
    private Text         _textStartTime;    // 通话开始时间
    private Text         _textEndTime;      // 通话结束时间
    private Text         _textPreson;       // 接单人
    private Text         _textCreateTime;   // 工单创建时间
    private Text         _textOrderId;      // 工单编号
    private Text         _textOrderType;    // 工单类型
    private Text         _textEquipmentType2; // 设备类型
    private Text         _textWorkTime2;      // 设备工作时长
    private Text         _textAppointmentTime;// 服务预计到达时间
    private Text         _textProblemDescription;// 提报问题描述
    private GameObject  Panel2_9;

    private UIList       _list;
    private Text         _textSupportType;  // 支持类型
    private Text         _textSecondType;   // 故障类型
    private Text         _textFailureLevel; // 故障级别
    private Text         _textResultHandling; // 故障处理结果
    private Text         _textEquipmentType; // 设备类型
    private Text         _textWorkTime;     // 工作时长
    private Text         _textDescription;  // 处理描述
    private Text         _textUser;         // 使用人

    //专家显示item_type
    private GameObject _expertItem_type1;
    private GameObject _expertItem_type2;


    //显示遮罩按钮
    private Button _showMaskButton;
    private Button _hideMaskButton;

    //是否显示第二个panel标志
    private bool _boolShowPanel2 = false;
    //是否显示第三、第四个panel标志
    private bool _boolShowPanel3or4 = false;
    //显示按钮集合
    private GameObject _panel6_2;
    private Button _btnCall;
    private Button _btnCall2;
    //展示第一个评分集合
    private GameObject _panel6_1;
    private Button     _openScoreButton;
    private Button _openUpButton;

    /// <summary>
    /// Set at the end of Awake, so the lookups run once even when SetData calls Awake before Unity
    /// does.
    /// </summary>
    private bool isInit = false;

    private void Awake()
    {
        if (isInit)
        {
            return;
        }

        Transform _transformParent = transform;

        // Every widget is found by child name and then GetComponent, so these strings must match
        // the child names in the prefab.
        _textId           = _transformParent.FindInChildren("TextId").GetComponent<Text>();
        _textStatus       = _transformParent.FindInChildren("TextStatus").GetComponent<Text>();
        _textCallType     = _transformParent.FindInChildren("TextCallType").GetComponent<Text>();
        _textTime         = _transformParent.FindInChildren("TextTime").GetComponent<Text>();
        _textStartTime    = _transformParent.FindInChildren("TextStartTime").GetComponent<Text>();
        _textEndTime      = _transformParent.FindInChildren("TextEndTime").GetComponent<Text>();
        _textPreson       = _transformParent.FindInChildren("TextPreson").GetComponent<Text>();
        _textCreateTime   = _transformParent.FindInChildren("TextCreateTime").GetComponent<Text>();
        _textOrderId      = _transformParent.FindInChildren("TextOrderId").GetComponent<Text>();
        _textOrderType    = _transformParent.FindInChildren("TextOrderType").GetComponent<Text>();
        _textEquipmentType2 = _transformParent.FindInChildren("TextEquipmentType2").GetComponent<Text>();
        _textWorkTime2      = _transformParent.FindInChildren("TextWorkTime2").GetComponent<Text>();
        _textAppointmentTime = _transformParent.FindInChildren("TextAppointmentTime").GetComponent<Text>();

        _textProblemDescription= _transformParent.FindInChildren("TextProblemDescription").GetComponent<Text>();

        // The UIList component is added at runtime on StringListForVideo; its template and content
        // are the children named Templete and Content, and GetVideoList fills it.
        _list             = _transformParent.FindInChildren("StringListForVideo").gameObject.AddComponent<UIList>();
        _list.itemTemplete  = _list.transform.FindInChildren("Templete");
        _list.itemContainer = _list.transform.FindInChildren("Content");

        _textSupportType   = _transformParent.FindInChildren("TextSupportType").GetComponent<Text>();
        _textSecondType    = _transformParent.FindInChildren("TextSecondType").GetComponent<Text>();
        _textFailureLevel  = _transformParent.FindInChildren("TextFailureLevel").GetComponent<Text>();
        _textResultHandling  = _transformParent.FindInChildren("TextResultHandling").GetComponent<Text>();
        _textEquipmentType = _transformParent.FindInChildren("TextEquipmentType").GetComponent<Text>();
        _textWorkTime      = _transformParent.FindInChildren("TextWorkTime").GetComponent<Text>();
        _textDescription   = _transformParent.FindInChildren("TextDescription").GetComponent<Text>();
        _textUser          = _transformParent.FindInChildren("TextUser").GetComponent<Text>();

        //专家模板
        _expertItem_type1 = _transformParent.FindInChildren("Item_type1").gameObject;
        _expertItem_type2 = _transformParent.FindInChildren("Item_type2").gameObject;



        _showMaskButton = _transformParent.FindInChildren("MaskUpButton").GetComponent<Button>();
        _hideMaskButton = _transformParent.FindInChildren("MaskDownButton").GetComponent<Button>();
        _panel6_1 = _transformParent.FindInChildren("Panel6_1").gameObject;
        _openScoreButton = _transformParent.FindInChildren("OpenScoreButton").GetComponent<Button>();
        _openUpButton = _transformParent.FindInChildren("OpenUpButton").GetComponent<Button>();
        _panel6_2 = _transformParent.FindInChildren("Panel6_2").gameObject;
        _btnCall = _transformParent.FindInChildren("BtnCall").GetComponent<Button>();
        _btnCall2 = _transformParent.FindInChildren("BtnCall2").GetComponent<Button>();
        //展示所有panel
        m_Showpanels.Clear();
        // Transform.Find searches direct children only, so Panel01 to Panel06 must sit directly
        // under this item; i runs from 1 to 6, giving six entries.
        for (int i = 1; i < 7; i++)
        {
            GameObject _showPanel = _transformParent.Find("Panel0" + i).gameObject;
            m_Showpanels.Add(_showPanel);
        }
      
        Panel2_9 = m_Showpanels[1].transform.Find("Panel2_9").gameObject;

        Debug.Log(" UIAssistanceLogListItem 初始化ui完毕");

        isInit = true;
    }

    private void OnEnable()
    {
        // Added here and removed in OnDisable, so the handler is attached only while the item is
        // enabled. The upload button is hidden on each enable until SetData decides to show it.
        EventCenter.AddEventListener("EvaluateScore_rslt", HandlerEvaluateScore);
        _openUpButton.gameObject.SetActive(false);
    }

    private void Start()
    {
        // The templates must stay hidden; SetData activates each clone it makes.
        _expertItem_type1.SetActive(false);
        _expertItem_type2.SetActive(false);

        // The two bottom-bar call buttons bind to the parameterless overloads, which pick
        // whichever party of the record has the user role rather than a listed participant.
        _btnCall.onClick.AddListener(ClkBtnCallHandle);
        _btnCall2.onClick.AddListener(ClkBtnPhoneHandle);
        _openScoreButton.onClick.AddListener(ClkBtnScoreHandle);
        _openUpButton.onClick.AddListener(OpenUpVideoPanelHandle);
        _showMaskButton.onClick.AddListener(ShowMaskButtonHandel);
        _hideMaskButton.onClick.AddListener(HideMaskButtonHandel);

        // Starts collapsed: Panel02 to Panel04 hidden, only the show button visible.
        HideMaskButtonHandel();
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("EvaluateScore_rslt", HandlerEvaluateScore);
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="data">Data.</param>
    public override void SetData(object data)
    {
        base.SetData(data);

        // A list can hand data to an item before its Awake has run, so the lookups are done here
        // on demand. When Unity runs Awake later, it returns at once because isInit is set.
        if (!isInit)
        {
            Awake();
        }

        // On null data nothing below runs, so the widgets keep what an earlier call wrote.
        if (data == null)
        {
            Debug.Log("获取的通话记录数据为空，请检查接口ServerManager/GetAssistanceInfo数据！");
            return;
        }

        // The as cast yields null for any other type. Null participants are dropped here so the
        // row loops below only see real entries.
        UsageInfoEntity info = data as UsageInfoEntity;
        List<AssistParticipant> list_expert = new List<AssistParticipant>();
        info.F_AssistParticipantList.ForEach((AssistParticipant body) =>
        {
            if (body != null)
            {
                list_expert.Add(body);
            }
        });

        // The bottom bar's parent is shown again first, because the checks near the end of this
        // method may have hidden it on an earlier call.
        _panel6_1.transform.parent.gameObject.SetActive(true);

        _textId.text = GetDataResult(info.F_AssistOrderId);

        // GetStatus also sets _boolShowPanel3or4 and the score button's visibility, which the
        // bottom-bar checks further down depend on.
        GetStatus(info);

        // GetCallType hides Panel03 and Panel04 as a side effect for ids 001 to 003.
        _textCallType.text = GetCallType(info.F_AssistOrderType);

        _textTime.text = DateTimeUtils.FormatTime1(info.F_CallTime);
        _textStartTime.text = GetDataResult(info.F_StartTalkTime);
        _textEndTime.text = GetDataResult(info.F_EndTalkTime);
        //隐藏工单panel     
        if (string.IsNullOrEmpty(info.F_OrderId))
        {
            // Without an order id Panel02 is hidden and the flag keeps ShowMaskButtonHandel from
            // reopening it.
            _boolShowPanel2 = false;
            m_Showpanels[1].SetActive(false);
        }
        else
        {
            // With an order id the work-order fields are filled, but Panel02 keeps its current
            // visibility; only the show mask button turns it on.
            _boolShowPanel2 = true;
            _textPreson.text = GetDataResult(info.F_ActiveName);
            _textCreateTime.text = GetDataResult(info.F_OrderCreateTime);
            _textOrderId.text = info.F_OrderId;
            _textOrderType.text = GetOrderCallType(info.F_OrderType);
            _textEquipmentType2.text = GetDataResult(info.F_FaultModel);
            _textWorkTime2.text = info.F_Hours.ToString();
            _textAppointmentTime.text = info.F_OrderRequestTime;
            _textProblemDescription.text = GetDataResult(info.F_CallReason);

            GetVideoList(info.F_EviVideoList);
        }

        // Config turns ids into display labels; the fault type label depends on both the support
        // type id and the fault type id.
        _textSupportType.text = Config.GetSupportTypeById(info.F_SupportType);
        _textSecondType.text  = Config.GetFaultTypeById(info.F_SupportType, info.F_FaultType);
        _textFailureLevel.text  = Config.GetFaultLevelById(info.F_FaultLevel);
        _textResultHandling.text = Config.GetResultById(info.F_FaultProcessResult);
        _textEquipmentType.text = GetDataResult(info.F_FaultModel);
        _textWorkTime.text      = info.F_Hours.ToString();
        _textDescription.text   = info.F_Description;

        // The user name comes from the active party when its role is the user role, otherwise from
        // the passive party without checking its role.
        if (info.F_ActiveRole.Equals(DataDef.USERROLE_USER))
        {
            _textUser.text       = info.F_ActiveName;
        }
        else
        {
            _textUser.text       = info.F_PassiveName;
        }


        // Every child of the container except the two templates is destroyed. Unity's Destroy
        // takes effect at the end of the frame, so childCount and the indexes stay stable during
        // this loop.
        Transform expertContainer = _expertItem_type1.transform.parent;
        for (int i = 0; i < expertContainer.childCount; i++)
        {
            GameObject child = expertContainer.GetChild(i).gameObject;
            if (child != null && !child.name.Equals(_expertItem_type1.name) && !child.name.Equals(_expertItem_type2.name))
            {
                GameObject.Destroy(child);
            }
        }

        // Each participant appends two clones, a name row and then a score row; for two
        // participants the container gains name, score, name, score after its existing children.
        for (int j = 0; j < list_expert.Count; j++)
        {
            GameObject nameRow = GameObject.Instantiate(_expertItem_type1, expertContainer);
            if (nameRow != null)
            {
                nameRow.gameObject.SetActive(true);
                var expert_name = nameRow.transform.Find("TextExpert").GetComponent<Text>();
                Button btn_call_clk=nameRow.transform.Find("Buttons/ButtonCallExpert").GetComponent<Button>();
                Button btn_call_clk2 = nameRow.transform.Find("Buttons/ButtonCallExpert2").GetComponent<Button>();
                expert_name.text = GetDataResult(list_expert[j].F_UserName);
                // The row name carries the unique code. The button handlers read nameRow.name when
                // clicked, not the code at the time of this loop.
                nameRow.name = list_expert[j].F_UserUniqueCode;

                // Each button ends up with one runtime listener that calls the overload taking a
                // unique code.
                btn_call_clk.onClick.RemoveAllListeners();
                btn_call_clk.onClick.AddListener(delegate
                {
                    ClkBtnCallHandle(nameRow.name);
                });

                btn_call_clk2.onClick.RemoveAllListeners();
                btn_call_clk2.onClick.AddListener(delegate
                {
                    ClkBtnPhoneHandle(nameRow.name);
                });

                btn_call_clk.gameObject.SetActive(true);
                btn_call_clk2.gameObject.SetActive(true);



                // The score row shows F_Score through GetScore; the title above the review text is
                // shown only when the participant has a description.
                GameObject scoreRow = GameObject.Instantiate(_expertItem_type2, expertContainer);
                scoreRow.gameObject.SetActive(true);
                if (scoreRow != null)
                {
                    Text ExpertScore = scoreRow.transform.Find("TextScore").GetComponent<Text>();
                    GetScore(list_expert[j].F_Score, ExpertScore);

                    Text ExpertTitle = scoreRow.transform.Find("Text").GetComponent<Text>();
                    Text ExpertText = scoreRow.transform.Find("TextBadReview").GetComponent<Text>();
                    if (!string.IsNullOrEmpty(list_expert[j].F_Description))
                    {
                        ExpertText.text = list_expert[j].F_Description;
                        if (ExpertTitle != null)
                        {
                            ExpertTitle.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        ExpertText.text = "";
                        if (ExpertTitle != null)
                        {
                            ExpertTitle.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        // Rebuilt over the next frames, after the rows destroyed above are gone.
        StartCoroutine(UpdateLayout(expertContainer.GetComponent<RectTransform>()));
        //进入页面判断跳地方，进入DataManager.userInfo.F_UserRole为002，
        if (DataManager.userInfo.F_UserRole == DataDef.USERROLE_USER)
        {
            // For a user-role login the upload button appears only when the record has an order
            // id, and Panel6_1 replaces Panel6_2; every other role gets Panel6_2.
            if (string.IsNullOrEmpty(info.F_OrderId))
            {
                _openUpButton.gameObject.SetActive(false);
            }
            else
            {
                _openUpButton.gameObject.SetActive(true);
            }
            _panel6_1.SetActive(true);
            _panel6_2.SetActive(false);
        }
        else
        {
            _panel6_1.SetActive(false);
            _panel6_2.SetActive(true);
        }

        // _panel6_2 is inactive only after the user-role branch, where _panel6_1 was just shown.
        // The bar is hidden when both the upload and score buttons are hidden. For example, a
        // record without an order id whose call type is 001 and F_Status is 1 hides the whole bar.
        if (_panel6_2.activeSelf == false)
        {
            if (_panel6_1.activeSelf == false)
            {
                _panel6_1.transform.parent.gameObject.SetActive(false);
            }
            if (_openUpButton.gameObject.activeSelf == false && _openScoreButton.gameObject.activeSelf == false)
            {
                _panel6_1.transform.parent.gameObject.SetActive(false);
            }

        }

        // Resets the mask buttons to the collapsed state for each new record.
        _showMaskButton.gameObject.SetActive(true);
        _hideMaskButton.gameObject.SetActive(false);
        // One immediate rebuild now, then two more over the next frames through UpdateLayout.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
        StartCoroutine(UpdateLayout(transform.parent.GetComponent<RectTransform>()));
    }

    void HandlerEvaluateScore(object o)
    {
    }

    /// <summary>
    /// Maps an order type code to its label; unknown codes, null included, give an empty string.
    /// </summary>
    private string GetOrderCallType(string str)
    {
        string result = "";
        switch (str)
        {
            case "ZV02":
                result = "保养订单";
                break;
            case "ZV03":
                result = "巡检订单";
                break;
            case "ZV04":
                result = "召请订单";
                break;
        }
        return result;
    }

    /// <summary>
    /// Null or empty input becomes an empty string; any other value is returned as is, so the
    /// labels never receive null.
    /// </summary>
    private string GetDataResult(string str, bool isEmpty = false)
    {
        string result = "";
        if (string.IsNullOrEmpty(str))
        {
            if (isEmpty)
            {
                result = "";
            }
            return result;
        }
        else
        {
            return str;
        }
    }

    /// <summary>
    /// 获取通话记录中完结的标签
    /// </summary>
    /// <param name="info">Info.</param>
    private void GetStatus(UsageInfoEntity info)
    {
        // The marker is the first child of the status text's parent and is shown only for finished
        // records.
        GameObject status = _textStatus.transform.parent.GetChild(0).gameObject;
        // Only call type 001 has a finished or unfinished state, a score button and the expandable
        // Panel03 and Panel04. An F_Status other than 0 or 1 leaves the text, marker and button as
        // an earlier call set them.
        if ("001".Equals(info.F_CallTypeId))
        {
            _boolShowPanel3or4 = true;
            if (info.F_Status == 1)
            {
                _openScoreButton.gameObject.SetActive(false);
                _textStatus.text = "完结";
                if (status == null)
                {
                    return;
                }
                status.SetActive(true);
            }
            else if (info.F_Status == 0)
            {
                _openScoreButton.gameObject.SetActive(true);
                _textStatus.text = "未完结";
                if (status == null)
                {
                    return;
                }
                status.SetActive(false);
            }
        }
        else
        {
            // For other call types, an empty id shows 未知 (unknown), ids 002 to 004 map through
            // GetCallStatus, and any other id shows an empty status.
            _boolShowPanel3or4 = false;
            status.SetActive(false);
            _openScoreButton.gameObject.SetActive(false);
            if (string.IsNullOrEmpty(info.F_CallTypeId))
            {
                _textStatus.text = "未知";
              return;
            }
            _textStatus.text = GetCallStatus(info.F_CallTypeId);
        }
    }

    /// <summary>
    /// Ids not listed here return an empty string.
    /// </summary>
    private string GetCallStatus(string id)
    {
        string result = "";
        switch (id)
        {
            case "002":
                result = "未接";
                break;
            case "003":
                result = "拒接";
                break;
            case "004":
                result = "已取消";
                break;
        }
        return result;
    }

    /// <summary>
    /// Returns the label for ids 001 to 003 and, for those ids only, hides Panel03 and Panel04; any
    /// other id returns an empty string and leaves the panels as they were.
    /// </summary>
    private string GetCallType(string id)
    {
        string result = "";
        switch (id)
        {
            case "001":
                result = "远程协助";
                m_Showpanels[2].gameObject.SetActive(false);
                m_Showpanels[3].gameObject.SetActive(false);
                break;

            case "002":
                result = "远程巡诊";
                m_Showpanels[2].gameObject.SetActive(false);
                m_Showpanels[3].gameObject.SetActive(false);
                break;
            case "003":
                result = "再次呼叫";
                m_Showpanels[2].gameObject.SetActive(false);
                m_Showpanels[3].gameObject.SetActive(false);
                break;
        }
        return result;
    }

    private void GetVideoList(string eviVideoList)
    {
        // Cleared first, so a record without videos shows an empty list rather than the previous
        // record's entries.
        _list.ClearItems();
        if (string.IsNullOrEmpty(eviVideoList))
        {
            return;
        }
        // The separator &|& is folded into & before splitting. For example, "a&|&b&&c" becomes
        // "a&b&&c" and splits into a, b, empty, c; the empty part is dropped below, leaving three
        // items.
        string[] videoParts = eviVideoList.Replace("&|&", "&").Split('&');
        List<string> videoUrls = new List<string>();
        videoUrls.Clear();
        for (int i = 0; i < videoParts.Length; i++)
        {
            if (!string.IsNullOrEmpty(videoParts[i]))
            {
                videoUrls.Add(videoParts[i]);
            }
        }
        // Each remaining part becomes one UIAssistanceLogListString item.
        _list.SetData<UIAssistanceLogListString>(videoUrls);
    }

    private void ClkBtnScoreHandle()
    {
        // Reads the data current at click time. RoomID is the assist order id and FID is the
        // record id, and each non-null participant contributes its role, name and unique code.
        UsageInfoEntity info = data as UsageInfoEntity;
        EvaluationInfo obj = new EvaluationInfo();
        obj.RoomID = info.F_AssistOrderId;
        obj.FID = info.F_Id;
        obj.ParticipantList.Clear();
        info.F_AssistParticipantList.ForEach((AssistParticipant body) =>
        {
            if (body != null)
            {
                ExpertRoleInfo eRI = new ExpertRoleInfo();
                eRI.F_UserRole = body.F_UserRole;
                eRI.F_UserName = body.F_UserName;
                eRI.F_UserUniqueCode = body.F_UserUniqueCode;
                obj.ParticipantList.Add(eRI);
            }
        });
        UIManager.Show("UIEvaluationNew", obj);
    }

    /// <summary>
    /// 拨出按钮执行方法
    /// </summary>
    private void ClkBtnCallHandle(string uniqueCode)
    {
        // Linear search by unique code: if several participants share a code, the last one wins;
        // no match shows an alert and stops.
        UsageInfoEntity info = data as UsageInfoEntity;
        AssistParticipant expertInfo = null;
        for (int i = 0; i < info.F_AssistParticipantList.Count; i++)
        {
            if (info.F_AssistParticipantList[i].F_UserUniqueCode.Equals(uniqueCode))
            {
                expertInfo = info.F_AssistParticipantList[i];
            }
        }

        if (expertInfo == null)
        {
            Alert.Show("专家信息获取失败");
            return;
        }


        // The callee is built from the matched participant, and the whole record is passed along
        // with it.
        UICall_Obj obj = new UICall_Obj();

        obj.assistanceType = "003";
        UserInfo callee = new UserInfo();
        callee.F_UserHeaderUrl = expertInfo.F_UserHeaderUrl;
        callee.F_UserName = expertInfo.F_UserName;
        callee.F_UserCompany = expertInfo.F_UserCompany;
        callee.F_UserDepartment = expertInfo.F_UserDepartment;
        callee.F_UniqueCode = expertInfo.F_UserUniqueCode;
        callee.F_UserRole = expertInfo.F_UserRole;
        obj.usageInfoEntity = info;
        obj.userInfo = callee;
        UIManager.Show("UICall", obj);
    }

    private void ClkBtnPhoneHandle(string uniqueCode)
    {
        // The lookup runs only when Confirm invokes this action, so it uses the data current at
        // that moment, not at the time of the click.
        Action<object> action = (object obj) =>
         {
             UsageInfoEntity info_phone = data as UsageInfoEntity;
             AssistParticipant expertInfo = null;
             for (int i = 0; i < info_phone.F_AssistParticipantList.Count; i++)
             {
                 if (info_phone.F_AssistParticipantList[i].F_UserUniqueCode.Equals(uniqueCode))
                 {
                     expertInfo = info_phone.F_AssistParticipantList[i];
                 }
             }

             if (expertInfo == null)
             {
                 Alert.Show("专家信息获取失败");
                 return;
             }

             string phone = expertInfo.F_MobilePhone;
             if (string.IsNullOrEmpty(phone))
             {
                 Alert.Show("电话号码为空");
                 return;
             }
             Application.OpenURL("tel://" + phone);
         };
        Confirm.Show(Config.Str_PhoneCall_Tip, action, null, null, "继续使用", "取消");
    }

    private void ClkBtnCallHandle()
    {
        UsageInfoEntity info = data as UsageInfoEntity;
        UICall_Obj obj = new UICall_Obj();

        obj.assistanceType = "003";
        UserInfo callee = new UserInfo();
        // The active party is checked first, then the passive one. If neither has the user role,
        // callee stays a new UserInfo with no fields set, and the call screen still opens.
        if (info.F_ActiveRole.Equals(DataDef.USERROLE_USER))
        {
            Debug.LogError("info name:-----" + info.F_ActiveName);
            callee.F_UserHeaderUrl = info.F_ActiveHeaderUrl;
            callee.F_UserName = info.F_ActiveName;
            callee.F_UserCompany = info.F_ActiveCompany;
            callee.F_UserDepartment = info.F_ActiveDepartment;
            callee.F_UniqueCode = info.F_ActiveUniqueCode;
            callee.F_UserRole = info.F_ActiveRole;
        }
        else if (info.F_PassiveRole.Equals(DataDef.USERROLE_USER))
        {
            Debug.LogError("info name:-----" + info.F_PassiveName);
            callee.F_UserHeaderUrl = info.F_PassiveHeaderUrl;
            callee.F_UserName = info.F_PassiveName;
            callee.F_UserCompany = info.F_PassiveCompany;
            callee.F_UserDepartment = info.F_PassiveDepartment;
            callee.F_UniqueCode = info.F_PassiveUniqueCode;
            callee.F_UserRole = info.F_PassiveRole;
        }
        obj.usageInfoEntity = info;
        obj.userInfo = callee;
        UIManager.Show("UICall", obj);

    }

    private void ClkBtnPhoneHandle()
    {
        Action<object> action = (object obj) =>
        {
            UsageInfoEntity info_phone = data as UsageInfoEntity;
            string phone = "";
            // Same active-then-passive choice as the parameterless call handler; with neither role
            // matching, phone stays empty and the alert is shown.
            if (info_phone.F_ActiveRole.Equals(DataDef.USERROLE_USER))
            {
                phone = info_phone.F_ActiveMobilePhone;
            }
            else if (info_phone.F_PassiveRole.Equals(DataDef.USERROLE_USER))
            {
                phone = info_phone.F_PassiveMobilePhone;
            }
            if (string.IsNullOrEmpty(phone))
            {
                Alert.Show("电话号码为空");
                return;
            }
            Application.OpenURL("tel://" + phone);
        };
        Confirm.Show(Config.Str_PhoneCall_Tip, action, null, null, "继续使用", "取消");
    }

    private void OpenUpVideoPanelHandle() {


        // A new upload is refused while SYVideoUpload reports one still running.
        if (SYVideoUpload.isUploadVideoToJalvoria) {
            Alert.Show("还有文件正在上传，请稍后...");
            return;
        }

        // The chosen path is uploaded against the order id of the data current when the callback
        // runs.
        OpenFileDialogUtil.SelectFile((str) => {

            SYVideoUpload.Upload((data as UsageInfoEntity).F_OrderId, str);
        
        });
    }

    private void ShowMaskButtonHandel()
    {
        // Expands only what the current record allows: Panel02 when it has an order id, and
        // Panel03 and Panel04 when its call type is 001.
        if (_boolShowPanel2)
        {
            m_Showpanels[1].gameObject.SetActive(true);
        }
        if (_boolShowPanel3or4)
        {
            m_Showpanels[2].gameObject.SetActive(true);
            m_Showpanels[3].gameObject.SetActive(true);
        }
  
        _showMaskButton.gameObject.SetActive(false);
        _hideMaskButton.gameObject.SetActive(true);
        StartCoroutine(UpdateLayout(transform.parent.GetComponent<RectTransform>()));
    }

    private void HideMaskButtonHandel()
    {
        // Hides Panel02 to Panel04 regardless of the flags, which is why Start can use it to set
        // the initial state.
        m_Showpanels[1].gameObject.SetActive(false);
        m_Showpanels[2].gameObject.SetActive(false);
        m_Showpanels[3].gameObject.SetActive(false);
        _showMaskButton.gameObject.SetActive(true);
        _hideMaskButton.gameObject.SetActive(false);
        StartCoroutine(UpdateLayout(transform.parent.GetComponent<RectTransform>()));
    }

    private void GetScore(string str,Text text)
    {
        // Shows the text before the first decimal point as an integer: "4.5" shows 4 and "-3.7"
        // shows -3. Text that fails to parse, such as "N/A", is shown as given after an error log,
        // and null or empty clears the label.
        int score = 0;
        if (!string.IsNullOrEmpty(str))
        {
            if(int.TryParse(str.Split('.')[0], out score))
            {
                text.text = score.ToString();
            }
            else
            {
                Debug.LogError("转化失败");
                text.text = str;
            }
        }
        else
        {
            text.text = "";
        }
       
    }

    private IEnumerator UpdateLayout(RectTransform rect)
    {
        // The first rebuild waits one frame so deferred changes such as destroyed rows have
        // applied, and the second runs at the end of that frame; the last wait does no further
        // work.
        yield return null; // 等待一帧
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        yield return new WaitForEndOfFrame(); // 等待该帧结束
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        yield return new WaitForEndOfFrame(); // 再等待下一帧
    }


}
