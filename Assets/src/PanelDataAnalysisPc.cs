/*
 * Expert data-analysis panel that finds seven statistics components among its children by object
 * name and refreshes them. Init must run first to cache the references and initialise the overall
 * block. After that, UpdateExpertData asks the overall block to request its data and resets the
 * other six blocks to their initial display.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 数据分析界面 -- 专家
/// </summary>
public class PanelDataAnalysisPc : MonoBehaviour
{
   
    private DataStatics.OverAllData _overAllData;
    private DataStatics.ServeCount _serveCount;
    private DataStatics.ServeTime _serveTime;
    private DataStatics.OnlineTime _onlineTime;
    private DataStatics.WorkTime _workTime;
    private DataStatics.ServeType _serveType;
    private DataStatics.CallSuccess _callSuccess;

    public void Init()
    {
        _overAllData = transform.FindInChildren("OverAll").GetComponent<DataStatics.OverAllData>();
        _serveCount = transform.FindInChildren("ServeCount").GetComponent<DataStatics.ServeCount>();
        _serveTime = transform.FindInChildren("ServeTime").GetComponent<DataStatics.ServeTime>();
        _onlineTime = transform.FindInChildren("OnlineTime").GetComponent<DataStatics.OnlineTime>();
        _workTime = transform.FindInChildren("WorkTime").GetComponent<DataStatics.WorkTime>();
        _serveType = transform.FindInChildren("ServeType").GetComponent<DataStatics.ServeType>();
        _callSuccess = transform.FindInChildren("CallSuccess").GetComponent<DataStatics.CallSuccess>();
        // Only the overall block gets Init here, and it gets it once. The other six blocks are
        // only reset through SetInitShow each time UpdateExpertData runs.
        _overAllData.Init();
    }

    public void UpdateExpertData()
    {
        _overAllData.RequestData();
        _serveCount.SetInitShow();
        _serveTime.SetInitShow();
        _onlineTime.SetInitShow();
        _workTime.SetInitShow();
        _serveType.SetInitShow();
        _callSuccess.SetInitShow();

    }
}
