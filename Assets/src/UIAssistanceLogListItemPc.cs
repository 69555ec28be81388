/*
 * Renders one assistance-log record (a UsageInfoEntity) as a list row. Awake caches the row's
 * widgets by child name and is guarded so that SetData can run it first when data arrives early.
 * SetData fills the text fields, rebuilds one participant row per expert by cloning a hidden
 * template, fills a nested list of video links, and forces layout rebuilds. While enabled, the row
 * listens for evaluation results and refreshes its status when the room id matches its order. The
 * call button opens the call window for the record's user side with assistance type "003".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAssistanceLogListItemPc : UIListItemRenderer
{

    private Text _textId;
    private Text _textStatus;
    private Text _textPreson;
    private Text _textOrderId;
    private Text _textOrderType;
    private Text _textStartTime;
    private Text _textEndTime;
    private Text _textUser;
    /// <summary>
    /// Participant row template. Start hides it, SetData clones it once per participant, and it is
    /// the only child of its parent that survives a refresh, because it is matched by name.
    /// </summary>
    private GameObject _expertItem_type1;
    private Text _textCallType;
    private Text _textSupportType;
    private Text _textSecondType;
    private Text _textTime;
    private Text _textFailureLevel;
    private Text _textResultHandling;
    private GameObject Panel2_9;
    private UIList _list;
    private Text _textEquipmentType;
    private Text _textWorkTime;
    private Text _userPhone;
    private Button _btnCall;
    /// <summary>
    /// Set at the end of Awake, so the child lookups and the AddComponent&lt;UIList&gt; below run
    /// once, even when SetData has already called Awake before Unity does.
    /// </summary>
    private bool isInit = false;


    void Awake()
    {
        if (isInit) return;
        Transform trans = transform;
        _textId = trans.FindInChildren("TextId").GetComponent<Text>();
        _textStatus = trans.FindInChildren("TextStatus").GetComponent<Text>();
        _textPreson = trans.FindInChildren("TextPreson").GetComponent<Text>();
        _textOrderId = trans.FindInChildren("TextOrderId").GetComponent<Text>();
        _textOrderType = trans.FindInChildren("TextOrderType").GetComponent<Text>();
        _textStartTime = trans.FindInChildren("TextStartTime").GetComponent<Text>();
        _textEndTime = trans.FindInChildren("TextEndTime").GetComponent<Text>();
        _textUser = trans.FindInChildren("TextUser").GetComponent<Text>();
        _expertItem_type1 = trans.FindInChildren("Item_type1").gameObject;
        _textCallType = trans.FindInChildren("TextCallType").GetComponent<Text>();
        _textSupportType = trans.FindInChildren("TextSupportType").GetComponent<Text>();
        _textSecondType = trans.FindInChildren("TextSecondType").GetComponent<Text>();
        _textTime = trans.FindInChildren("TextTime").GetComponent<Text>();
        _textFailureLevel = trans.FindInChildren("TextFailureLevel").GetComponent<Text>();
        _textResultHandling = trans.FindInChildren("TextResultHandling").GetComponent<Text>();
        _textWorkTime = trans.FindInChildren("TextWorkTime").GetComponent<Text>();
        _textEquipmentType = trans.FindInChildren("TextEquipmentType").GetComponent<Text>();
        // The video list component is added at runtime to the "StringListForVideo" object. Its
        // template and container are wired from that object's own "Templete" and "Content"
        // children.
        _list = trans.FindInChildren("StringListForVideo").gameObject.AddComponent<UIList>();
        _list.itemTemplete = _list.transform.FindInChildren("Templete");
        _list.itemContainer = _list.transform.FindInChildren("Content");
        _btnCall = trans.FindInChildren("BtnCall").GetComponent<Button>();
        Panel2_9 = trans.FindInChildren("Panel09").gameObject;
        _userPhone = trans.FindInChildren("TextUserPhone").GetComponent<Text>();
        Debug.Log(" UIAssistanceLogListItem 初始化ui完毕");
        isInit = true;
    }
    /// <summary>
    /// The listener exists only while the row is enabled and is removed again in OnDisable, so
    /// disabled rows ignore evaluation results.
    /// </summary>
    private void OnEnable()
    {
        EventCenter.AddEventListener("EvaluateScore_rslt", HandlerEvaluateScore);
    }
   

    // Use this for initialization
    void Start()
    {
        // The template is hidden so that only the clones made in SetData are visible. Start runs
        // once, so the click listener is added once.
        _expertItem_type1.SetActive(false);
        _btnCall.onClick.AddListener(ClkBtnCallHandle);
    }
    private void OnDisable()
    {
        EventCenter.RemoveEventListener("EvaluateScore_rslt", HandlerEvaluateScore);
    }

    /// <summary>
    /// base.SetData stores the record as data, which HandlerEvaluateScore and ClkBtnCallHandle read
    /// back later.
    /// </summary>
    public override void SetData(object data)
    {
        base.SetData(data);
        if (!isInit)
        {
            // Covers SetData arriving before Unity has run Awake on this object; the widget fields
            // would still be null otherwise.
            Awake();
        }
        if (data == null)
        {
            Debug.Log("获取的通话记录数据为空，请检查接口ServerManager/GetAssistanceInfo数据！");
            return;
        }
        UsageInfoEntity info = data as UsageInfoEntity;
        List<AssistParticipant> list = new List<AssistParticipant>();
        // Null entries in the participant list are dropped, so each participant row shown has a
        // real participant behind it.
        info.F_AssistParticipantList.ForEach((body) =>
        {
            if (body != null)
            {
                list.Add(body);
            }
        });

        _textId.text = GetDataResult(info.F_AssistOrderId);
      
        GetStatus(info);     
        _textPreson.text = info.F_ActiveName;
        _textOrderId.text = info.F_OrderId;
        _textOrderType.text = GetOrderCallType(info.F_OrderType);
        _textStartTime.text = GetDataResult(info.F_StartTalkTime);
        _textEndTime.text = GetDataResult(info.F_EndTalkTime);
       
        // When the active side has the user role, its name is shown as the user; otherwise the
        // passive side's name is used. The phone number further down follows the same rule.
        if (info.F_ActiveRole.Equals(DataDef.USERROLE_USER))
            _textUser.text = info.F_ActiveName;
        else
            _textUser.text = info.F_PassiveName;

        // Every sibling whose name differs from the template's is destroyed. Destroy is deferred
        // to the end of the frame, so childCount stays the same while this loop runs.
        Transform parent = _expertItem_type1.transform.parent;
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject child = parent.GetChild(i).gameObject;
            if (child != null && !child.name.Equals(_expertItem_type1.name))
            {
                Destroy(child);
            }
        }
        for (int i = 0; i < list.Count; i++)
        {
            // Each clone is created under the template's parent and activated, because the
            // template itself is inactive.
            GameObject gameItem = GameObject.Instantiate(_expertItem_type1, _expertItem_type1.transform.parent);
            if (gameItem != null)
            {
                gameItem.gameObject.SetActive(true);
                Text text = gameItem.transform.FindInChildren("TextExpert").GetComponent<Text>();
                Text textPhone = gameItem.transform.FindInChildren("TextExpertPhone").GetComponent<Text>();
                Text textScore = gameItem.transform.FindInChildren("TextScore").GetComponent<Text>();
                Text textComment = gameItem.transform.FindInChildren("TextBadReview").GetComponent<Text>();
                text.text = GetDataResult(list[i].F_UserName);
                textPhone.text = list[i].F_MobilePhone;
                GetScore(list[i].F_Score, textScore);
                textComment.text = list[i].F_Description;
                // The clone is renamed to the participant's unique code. Its name then differs
                // from the template's, so the next SetData removes it.
                gameItem.name = list[i].F_UserUniqueCode;
            }
        }
        // The participant container is rebuilt over the next frames, after the destroyed clones
        // are actually gone.
        StartCoroutine(UpdateLayout(parent.GetComponent<RectTransform>()));


        _textCallType.text = GetCallType(info.F_AssistOrderType);       
        _textSupportType.text = Config.GetSupportTypeById(info.F_SupportType);
        // F_SupportType is passed to both lookups; the fault type is resolved within that support
        // type.
        _textSecondType.text = Config.GetFaultTypeById(info.F_SupportType,info.F_FaultType);
        _textTime.text = DateTimeUtils.FormatTime1(info.F_CallTime);
        _textFailureLevel.text = Config.GetFaultLevelById(info.F_FaultLevel);
        _textResultHandling.text = Config.GetResultById(info.F_FaultProcessResult);
        _textEquipmentType.text = GetDataResult(info.F_FaultModel);
        _textWorkTime.text = info.F_Hours.ToString();
        if (info.F_ActiveRole.Equals(DataDef.USERROLE_USER))
        {
            _userPhone.text = info.F_ActiveMobilePhone;
        }
        else
        {
            _userPhone.text = info.F_PassiveMobilePhone;
        }
        GetVideoList(info.F_EviVideoList);
        // The parent layout is rebuilt now for the new texts, and again over the following frames
        // through UpdateLayout.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
        StartCoroutine(UpdateLayout(transform.parent.GetComponent<RectTransform>()));
    }

    /// <summary>
    /// Reads back the record stored by SetData. When the event's RoomID equals F_AssistOrderId,
    /// GetStatus runs again, so the status text and its panel follow the record's current F_Status.
    /// </summary>
    private void HandlerEvaluateScore(object o)
    {
        UsageInfoEntity assInfo = data as UsageInfoEntity;
        EvaluationInfo info = o as EvaluationInfo;
        if (assInfo.F_AssistOrderId == info.RoomID)
        {
            GetStatus(assInfo);
        }
    }

    /// <summary>
    /// Null or empty input becomes an empty string; any other input is returned unchanged.
    /// </summary>
    string GetDataResult(string str, bool isEmpty = false)
    {
        string result = "";
        if (string.IsNullOrEmpty(str))
        {
            if (isEmpty)
            {
                result = "";
            }
            return result;
        }else
        {
            return str;
        }
    }
    /// <summary>
    /// The panel toggled here is the first child of the status text's parent, not the Panel2_9
    /// field. For call type "001", F_Status 1 shows the finished label with the panel visible, and
    /// any other status shows the unfinished label with the panel hidden. For other call types the
    /// panel is hidden, and the label is the unknown text when the id is empty or the GetCallStatus
    /// text otherwise. For example, "003" gives the rejected label.
    /// </summary>
    void GetStatus(UsageInfoEntity info)
    {
        GameObject _Panel09 = _textStatus.transform.parent.GetChild(0).gameObject;
        if ("001".Equals(info.F_CallTypeId))
        {
            if (info.F_Status == 1)
            {
                _textStatus.text = "完结";                
                if (_Panel09 == null) return;
                _Panel09.SetActive(true);
            }
            else
            {
                _textStatus.text = "未完结";
                if (_Panel09 == null) return;              
                _Panel09.SetActive(false);
            }
        }
        else
        {
            if (string.IsNullOrEmpty(info.F_CallTypeId))
            {
                _textStatus.text = "未知";
            }else
            {
                _textStatus.text = GetCallStatus(info.F_CallTypeId);
            }
            _Panel09.SetActive(false);
        }
    }
    /// <summary>
    /// Only "002", "003" and "004" map to labels; any other id, "001" included, gives an empty
    /// string.
    /// </summary>
    string GetCallStatus(string id)
    {
        string caseStatus = "";
        switch (id)
        {
            case "002":
                caseStatus = "未接";
                break;
            case "003":
                caseStatus = "拒接";
                break;
            case "004":
                caseStatus = "已取消";
                break;
            default:
                break;
        }
        return caseStatus;
    }
        /// <summary>
        /// Maps the order codes ZV02, ZV03 and ZV04 to labels. Null or any other code matches no
        /// case and gives an empty string.
        /// </summary>
        string GetOrderCallType(string str)
    {
        string orderType = "";
        switch (str)
        {
            case "ZV02":
                orderType = "保养订单";
                break;
            case "ZV03":
                orderType = "巡检订单";
                break;
            case "ZV04":
                orderType = "召请订单";
                break;
        }
        return orderType;
    }
    /// <summary>
    /// Shows the part of the score before the first '.'. For example, "4.5" shows "4" and "-3.2"
    /// shows "-3". If that part does not parse, as with ".5" or "abc", an error is logged and the
    /// raw string is shown. Null or empty input clears the text.
    /// </summary>
    void GetScore( string str,Text text)
    {
        int score = 0;
        if (!string.IsNullOrEmpty(str))
        {           
            if (int.TryParse(str.Split('.')[0],out score))
            {
                text.text = score.ToString();
            }else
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
    /// <summary>
    /// Maps "001", "002" and "003" to call-type labels; any other id gives an empty string.
    /// </summary>
    string GetCallType(string id)
    {
        string result = "";
        switch (id)
        {
            case "001":
                result = "远程协助";
                break;
            case "002":
                result = "远程巡诊";
                break;
            case "003":
                result = "再次呼叫";
                break;
            default:
                break;
        }
        return result;
    }
    /// <summary>
    /// The list is stored as entries separated by "&amp;" or "&amp;|&amp;", each of the form
    /// "label|url". Empty entries are skipped. When the input is empty the method returns after
    /// ClearItems, so no videos are shown.
    /// </summary>
    void GetVideoList(string eviVideoList)
    {
        _list.ClearItems();
        if (string.IsNullOrEmpty(eviVideoList)) return;
        // "&|&" is collapsed first so that it splits like "&". For example, "a|u1&|&b|u2" becomes
        // the entries "a|u1" and "b|u2". Splitting on '&' alone would also produce an extra "|"
        // entry, which would become a row with an empty label.
        string [] arr = eviVideoList.Replace("&|&","&").Split('&');
        List<string> listStr = new List<string>();
        listStr.Clear();

        for (int i = 0; i < arr.Length; i++)
        {
            if (!string.IsNullOrEmpty(arr[i]))
            {
                listStr.Add(arr[i]);
            }  
        }
        _list.SetData<UIAssistanceLogListString>(listStr);
    }
    string GetSupportType( string participantData )
    {
        string result = "";
        
        if (string.IsNullOrEmpty(participantData)) return result;

        return result;
    }

    /// <summary>
    /// Waiting one frame lets deferred Destroy calls finish before the first rebuild. A second
    /// rebuild at the end of a later frame gives nested layout groups another pass after their
    /// children have resized.
    /// </summary>
    private IEnumerator UpdateLayout(RectTransform rect)
    {
        yield return null;
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Assistance type "003" makes the call window dial the user again, referring to this record's
    /// F_AssistOrderId.
    /// </summary>
    private void ClkBtnCallHandle()
    {
        UsageInfoEntity info = data as UsageInfoEntity;
        UICall_Obj uICall_ = new UICall_Obj();
        uICall_.assistanceType = "003";
        UserInfo user = new UserInfo();
        // The active side is checked first. If neither side has the user role, the UserInfo keeps
        // its default field values.
        if (info.F_ActiveRole.Equals(DataDef.USERROLE_USER))
        {
            user.F_UserHeaderUrl = info.F_ActiveHeaderUrl;
            user.F_UserName = info.F_ActiveName;
            user.F_UserCompany = info.F_ActiveCompany;
            user.F_UserDepartment = info.F_ActiveDepartment;
            user.F_UniqueCode = info.F_ActiveUniqueCode;
            user.F_UserRole = info.F_ActiveRole;
        }
        else if (info.F_PassiveRole.Equals(DataDef.USERROLE_USER))
        {
            user.F_UserHeaderUrl = info.F_PassiveHeaderUrl;
            user.F_UserName = info.F_PassiveName;
            user.F_UserCompany = info.F_PassiveCompany;
            user.F_UserDepartment = info.F_PassiveDepartment;
            user.F_UniqueCode = info.F_PassiveUniqueCode;
            user.F_UserRole = info.F_PassiveRole;
        }
        uICall_.usageInfoEntity = info;
        uICall_.userInfo = user;
        UIManager.Show(UICall.NAME, uICall_);
    }
}
