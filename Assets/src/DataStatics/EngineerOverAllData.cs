/*
 * Shows two groups of engineer statistics (counts, scores and served time) in Text fields under a
 * YesterdayPanel and a MonthPanel. Init must run first, because it finds and caches the eight Text
 * components and SetOverAllData uses them without null checks. RequestData fetches the figures
 * from ServerManager and, on success, passes six numbers to SetOverAllData. That method writes
 * four of them as plain text and scales the two time values into a display unit.
 */
using UnityEngine;
using UnityEngine.UI;
namespace DataStatics
{
    public class EngineerOverAllData:MonoBehaviour
    {
        /// <summary>
        /// As the paths in Init show, the Month* fields point into YesterdayPanel and the All*
        /// fields point into MonthPanel.
        /// </summary>
        Text MonthScoreText;
        Text MonthCountText;
        Text MonthTimeText;
        Text AllAverageScoreText;
        Text AllCountText;
        Text AllTimeText;
        Text MonthTimeUnitText;
        Text AllTimeUnitText;
        public void Init()
        {
            MonthScoreText = transform.FindInChildren("YesterdayPanel/YesterdaySupportCount/WText").GetComponent<Text>();
            MonthCountText = transform.FindInChildren("YesterdayPanel/YesterdayVisitCount/WText").GetComponent<Text>();
            MonthTimeText = transform.FindInChildren("YesterdayPanel/YesterdayServedTime/WText").GetComponent<Text>();

            AllAverageScoreText = transform.FindInChildren("MonthPanel/MonthSupportCount/WText").GetComponent<Text>();
            AllCountText = transform.FindInChildren("MonthPanel/MonthVisitCount/WText").GetComponent<Text>();
            AllTimeText = transform.FindInChildren("MonthPanel/MonthServedTime/WText").GetComponent<Text>();
            MonthTimeUnitText = transform.FindInChildren("YesterdayPanel/YesterdayServedTime/Unit").GetComponent<Text>();
            AllTimeUnitText = transform.FindInChildren("MonthPanel/MonthServedTime/Unit").GetComponent<Text>();
        }
        /// <summary>
        /// The first three parameters fill the YesterdayPanel texts and the last three fill the
        /// MonthPanel texts.
        /// </summary>
        void SetOverAllData(float _mst,float _mct,float _mtt,float _ast,float _act,float _att)
        {
            MonthScoreText.text = _mst.ToString();
            MonthCountText.text = _mct.ToString();
            AllAverageScoreText.text = _ast.ToString();
            AllCountText.text = _act.ToString();
            //月 时间
            if(_mtt<=9999)
            {
                MonthTimeText.text = _mtt.ToString();
                MonthTimeUnitText.text = "分钟";
            }
            else if(_mtt>9999 && _mtt/60<=9999)
            {
                // A value above 9999 is divided by 60, then by 1440, and truncated to int, so the
                // number shown stays at four digits. For example, 15000 shows 250 with the hour
                // label, and 1,000,000 is 16666 hours, which is too many, so it shows 694 days.
                MonthTimeText.text = ((int)(_mtt / 60)).ToString();
                MonthTimeUnitText.text = "小时";
            }
            else if (_mtt / 60 > 9999 && _mtt/(60*24)<=9999)
            {
                MonthTimeText.text = ((int)(_mtt/(60*24))).ToString();
                MonthTimeUnitText.text = "天";
            }
            else
            {
                // A value above 14,398,560 (more than 9999 days) shows "MAX". NaN also lands here,
                // because every comparison above is false for it.
                MonthTimeText.text = "MAX";
                MonthTimeUnitText.text = "天";
            }

            // The second time value goes through the same four bands and drives the MonthPanel
            // time text and its unit label.
            if (_att <= 9999)
            {
                AllTimeText.text = _att.ToString();
                AllTimeUnitText.text = "分钟";
            }
            else if (_att > 9999 && _att/60 <= 9999)
            {
                AllTimeText.text = ((int)(_att / 60)).ToString();
                AllTimeUnitText.text = "小时";
            }
            else if (_att / 60 > 9999 && _att / (60*24) <= 9999)
            {
                AllTimeText.text = ((int)(_att / (60 * 24))).ToString();
                AllTimeUnitText.text = "天";
            }
            else
            {
                AllTimeText.text = "MAX";
                AllTimeUnitText.text = "天";
            }
        }
        public void RequestData()
        {
            ServerManager.GetEngineerStatistics((isOk, info) =>
            {
                // When the request fails, nothing is written and both panels keep their previous
                // text.
                if (isOk)
                {
                    OverEngineerData data = info as OverEngineerData;
                    print("工程师整体画像数据:" + JsonUtility.ToJson(data));
                    // The week fields go to the YesterdayPanel slots and the today fields go to
                    // the MonthPanel slots.
                    SetOverAllData(data.weekSupportCount, data.weekPreemptCount, data.weekServedTime, data.todaySupportCount, data.todayPreemptCount, data.todayServedTime);
                }
            });
        }
    }
}
