/*
 * Engineer-side statistics window. Awake finds the close button and seven statistics blocks by
 * child name and initialises the overall block once. Each Show makes the overall block request
 * fresh data and resets the support, visit, SV, served-time, served-count and refused-count blocks
 * to their initial display. The close button only hides the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDataAnalysisUser : UIBase
{
    public const string NAME = "UIDataAnalysisUser";

    Button _btnClose;

    DataStatics.EngineerOverAllData _overAll;
    DataStatics.SupportCount _supportCount;
    DataStatics.VisitCount _visitCount;
    DataStatics.SVCount _svCount;
    DataStatics.ServedTime _servedTime;
    DataStatics.ServedCount _servedCount;
    DataStatics.RefusedCount _refusedCount;

    void Awake()
    {
        _btnClose = transform.FindInChildren("BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);

        _overAll = transform.FindInChildren("OverAll").gameObject.GetComponent<DataStatics.EngineerOverAllData>();
        // Init runs only once per window, before the other blocks are looked up; the fresh data is
        // requested in Show.
        _overAll.Init();
        _supportCount = transform.FindInChildren("SupportCount").gameObject.GetComponent<DataStatics.SupportCount>();
        _visitCount = transform.FindInChildren("VisitCount").gameObject.GetComponent<DataStatics.VisitCount>();
        _svCount = transform.FindInChildren("SVCount").gameObject.GetComponent<DataStatics.SVCount>();
        _servedTime = transform.FindInChildren("ServedTime").gameObject.GetComponent<DataStatics.ServedTime>();
        _servedCount = transform.FindInChildren("ServedCount").gameObject.GetComponent<DataStatics.ServedCount>();
        _refusedCount = transform.FindInChildren("RefusedCount").gameObject.GetComponent<DataStatics.RefusedCount>();

    }

    void ClkBtnClose()
    {
        Hide();
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);
        _overAll.RequestData();
        _supportCount.SetInitShow();
        _visitCount.SetInitShow();
        _svCount.SetInitShow();
        _servedTime.SetInitShow();
        _servedCount.SetInitShow();
        _refusedCount.SetInitShow();
    }
}
