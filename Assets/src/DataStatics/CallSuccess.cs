/*
 * Fetches pie-chart data for one expert statistic over the current week, month or year and hands
 * it to the chart drawing inherited from PieDataBase. Each period handler calls its base handler,
 * holds IsBtnCanClick at false while the request runs, and sends GetExpertPieData the period's
 * first and last day as yyyy-MM-dd plus the category code "2". The callback turns each returned
 * key/value pair into a GraphData entry, then calls OptionBarData with a ratio computed from the
 * same period bounds.
 */
using DataStatics;
using UnityEngine;
//通话成功率
namespace DataStatics
{
    public class CallSuccess : PieDataBase
    {
        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// 设置初始显示
        /// </summary>
        public void SetInitShow()
        {
            // The week view is the one shown first; SetInitShow only forwards to OnWeekBtnClick.
            OnWeekBtnClick();
        }
        public override void OnWeekBtnClick()
        {
            base.OnWeekBtnClick();
            // Cleared before the request is sent and set back inside the callback, so the flag
            // stays false for as long as the server call is outstanding.
            IsBtnCanClick = false;
            ServerManager.GetExpertPieData((_isOk, _datas) =>
            {
                // Restored before the success check, so a failed request also releases the flag
                // instead of leaving it stuck at false.
                IsBtnCanClick = true;
                if (_isOk)
                {
                    BarData data = _datas as BarData;
                    print("专家画像通话成功周" + JsonUtility.ToJson(data));
                    // An empty list returns early, so OptionBarData is not called and the chart
                    // keeps whatever it showed before.
                    if (data.list.Count == 0)
                    {
                        return;
                    }
                    for (int i = 0; i < data.list.Count; i++)
                    {
                        KeyValueClass keyValueClass = data.list[i];
                        GraphData graphData = new GraphData();
                        graphData.Desc = keyValueClass.Key;
                        graphData.Value = keyValueClass.Value;
                        // Entries are only appended here; this method never clears WeekDataList
                        // itself.
                        WeekDataList.Add(graphData);
                    }
                    // The ratio comes from the same week bounds that were sent to the server and
                    // becomes OptionBarData's third argument.
                    float nowDayRato = GetNowDayRato(WeekFirstDay, WeekLastDay);
                    OptionBarData(WeekDataList, false, nowDayRato);
                }
            }, WeekFirstDay.ToString("yyyy-MM-dd"), WeekLastDay.ToString("yyyy-MM-dd"), "2");
        }
        public override void OnMonthBtnClick()
        {
            base.OnMonthBtnClick();
            IsBtnCanClick = false;
            ServerManager.GetExpertPieData((_isOk, _datas) =>
            {
                IsBtnCanClick = true;
                if (_isOk)
                {
                    BarData data = _datas as BarData;
                    print("专家画像通话成功月" + JsonUtility.ToJson(data));
                    if (data.list.Count == 0)
                    {
                        return;
                    }
                    for (int i = 0; i < data.list.Count; i++)
                    {
                        KeyValueClass keyValueClass = data.list[i];
                        GraphData graphData = new GraphData();
                        graphData.Desc = keyValueClass.Key;
                        graphData.Value = keyValueClass.Value;
                        MonthDataList.Add(graphData);
                    }
                    float nowDayRato = GetNowDayRato(MonthFirstDay, MonthLastDay);
                    // Same flow as the week handler, with the month bounds used for both the
                    // request and the ratio.
                    OptionBarData(MonthDataList, false, nowDayRato);
                }
            }, MonthFirstDay.ToString("yyyy-MM-dd"), MonthLastDay.ToString("yyyy-MM-dd"), "2");
        }
        public override void OnYearBtnClick()
        {
            base.OnYearBtnClick();
            IsBtnCanClick = false;
            ServerManager.GetExpertPieData((_isOk, _datas) =>
            {
                IsBtnCanClick = true;
                if (_isOk)
                {
                    BarData data = _datas as BarData;
                    print("专家画像通话成功年" + JsonUtility.ToJson(data));
                    if (data.list.Count == 0)
                    {
                        return;
                    }
                    for (int i = 0; i < data.list.Count; i++)
                    {
                        KeyValueClass keyValueClass = data.list[i];
                        GraphData graphData = new GraphData();
                        graphData.Desc = keyValueClass.Key;
                        graphData.Value = keyValueClass.Value;
                        YearDataList.Add(graphData);
                    }
                    // Unlike the bar-chart year views in this namespace, the pie year view still
                    // computes a ratio from the year bounds instead of passing 0f.
                    float nowDayRato = GetNowDayRato(YearFirstDay, YearLastDay);
                    OptionBarData(YearDataList, false, nowDayRato);
                }
            }, YearFirstDay.ToString("yyyy-MM-dd"), YearLastDay.ToString("yyyy-MM-dd"), "2");
        }
    }
}
