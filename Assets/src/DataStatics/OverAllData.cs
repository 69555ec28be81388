/*
 * Shows an expert's summary figures in eight Text components. Init finds the components by child
 * path and caches them. RequestData asks the server through GetExpertStatistics and passes the
 * result to SetOverAllData, which writes the numbers and picks a time unit. Init must run before
 * RequestData's callback arrives, because SetOverAllData writes straight into the cached fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DataStatics
{
    public class OverAllData : MonoBehaviour
    {
        /// <summary>
        /// Set by Init; null until Init runs.
        /// </summary>
        private Text MonthScoreText;
        private Text MonthCountText;
        private Text MonthTimeText;
        private Text AllAverageScoreText;
        private Text AllCountText;
        private Text AllTimeText;
        private Text MonthTimeUnitText;
        private Text AllTimeUnitText;
        public void Init()
        {
            // Paths are relative to this object's transform; if a child is renamed or moved, Find
            // returns null and the GetComponent call on it throws.
            MonthScoreText = transform.Find("MonthPanel/MonthScore/WText").GetComponent<Text>();
            MonthCountText = transform.Find("MonthPanel/MonthCount/WText").GetComponent<Text>();
            MonthTimeText = transform.Find("MonthPanel/MonthTime/WText").GetComponent<Text>();
            AllAverageScoreText = transform.Find("AllPanel/AllAverageScore/WText").GetComponent<Text>();
            AllCountText = transform.Find("AllPanel/AllCount/WText").GetComponent<Text>();
            AllTimeText = transform.Find("AllPanel/AllTime/WText").GetComponent<Text>();
            MonthTimeUnitText = transform.Find("MonthPanel/MonthTime/Unit").GetComponent<Text>();
            AllTimeUnitText = transform.Find("AllPanel/AllTime/Unit").GetComponent<Text>();
        }
        /// <summary>
        /// Scores and counts are shown as-is via float.ToString; only the two time values are
        /// rescaled, each through its own copy of the same unit ladder.
        /// </summary>
        private void SetOverAllData(float _mst, float _mct, float _mtt, float _ast, float _act, float _att)
        {
            MonthScoreText.text = _mst.ToString();
            MonthCountText.text = _mct.ToString();
            AllAverageScoreText.text = _ast.ToString();
            AllCountText.text = _act.ToString();
            // The value is treated as minutes and shown in the largest unit that keeps the number
            // at most 9999. For 12000, the value exceeds 9999 but 12000/60 = 200 fits, so the text
            // is "200" hours. For 700000, 700000/60 ≈ 11667 is too large, so 700000/1440 ≈ 486.1
            // is truncated to "486" days. Past 9999×1440 minutes the text becomes MAX.
            if (_mtt <= 9999)
            {
                // The minute branch has no int cast, so a fractional value keeps its decimals.
                MonthTimeText.text = _mtt.ToString();
                MonthTimeUnitText.text = "分钟";
            }
            else if (_mtt > 9999 && _mtt / 60 <= 9999)
            {
                MonthTimeText.text = ((int)(_mtt / 60)).ToString();
                MonthTimeUnitText.text = "小时";
            }
            else if(_mtt / 60 > 9999 && _mtt / 1440 <= 9999)
            {
                MonthTimeText.text = ((int)(_mtt / 1440)).ToString();
                MonthTimeUnitText.text = "天";
            }
            else
            {
                MonthTimeText.text = "MAX";
                MonthTimeUnitText.text = "天";
            }
            
            // Same ladder as above, applied to the all-time total.
            if (_att <= 9999)
            {
                AllTimeText.text = _att.ToString();
                AllTimeUnitText.text = "分钟";
            }
            else if (_att > 9999 && _att / 60 <= 9999)
            {
                AllTimeText.text = ((int)(_att / 60)).ToString();
                AllTimeUnitText.text = "小时";
            }
            else if (_att / 60 > 9999 && _att / 1440 <= 9999)
            {
                AllTimeText.text = ((int)(_att / 1440)).ToString();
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
            ServerManager.GetExpertStatistics((_isOk, _datas) =>
            {
                // On failure nothing is written, so every text keeps its previous value.
                if (_isOk)
                {
                    OverExpertData overExpertData = _datas as OverExpertData;
                    print("专家画像整体数据" + JsonUtility.ToJson(overExpertData));
                    // The three today fields fill the Month texts and the three week fields fill
                    // the All texts, in the parameter order SetOverAllData expects.
                    SetOverAllData(overExpertData.todayOrderCount, overExpertData.todayPreemptCount, overExpertData.todayServiceTime, overExpertData.weekOrderCount, overExpertData.weekPreemptCount, overExpertData.weekServiceTime);
                }
            });
        }
    }
}
