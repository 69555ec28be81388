/*
 * Expert statistics window. Awake finds the close button and seven statistics blocks by child name
 * and initialises the overall block once. Each Show asks the overall block to request fresh data
 * and resets the other six blocks to their initial display, so every opening starts from the same
 * state. The close button only hides the window.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 专家数据分析
/// </summary>
public class UIDataAnalysisExpert : UIBase
{

    public const string NAME = "UIDataAnalysisExpert";

    Button _btnClose;

    DataStatics.OverAllData _overAll;
    DataStatics.ServeCount _serverCount;
    DataStatics.ServeTime _serveTime;
    DataStatics.OnlineTime _onlineTime;
    DataStatics.WorkTime _workTime;
    DataStatics.ServeType _serveType;
    DataStatics.CallSuccess _callSuccess;

    void Awake()
    {
        _btnClose = transform.FindInChildren("BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _overAll = transform.FindInChildren("OverAll").gameObject.GetComponent<DataStatics.OverAllData>();
         // Init runs once per window here, while the per-opening refresh happens in Show.
         _overAll.Init();
        _serverCount = transform.FindInChildren("ServeCount").gameObject.GetComponent<DataStatics.ServeCount>();
        _serveTime = transform.FindInChildren("ServeTime").gameObject.GetComponent<DataStatics.ServeTime>();
        _onlineTime = transform.FindInChildren("OnlineTime").gameObject.GetComponent<DataStatics.OnlineTime>();
        _workTime = transform.FindInChildren("WorkTime").gameObject.GetComponent<DataStatics.WorkTime>();
        _serveType = transform.FindInChildren("ServeType").gameObject.GetComponent<DataStatics.ServeType>();
        _callSuccess = transform.FindInChildren("CallSuccess").gameObject.GetComponent<DataStatics.CallSuccess>();
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);     
        _overAll.RequestData();               
        _serverCount.SetInitShow();
        _serveTime.SetInitShow();       
        _onlineTime.SetInitShow();
        _workTime.SetInitShow();        
        _serveType.SetInitShow();
        _callSuccess.SetInitShow();
    }

    public override void Hide()
    {
        base.Hide();

    }

    void ClkBtnClose()
    {
        Hide();
    }

}
