/*
 * Fetches pie-chart data for one expert statistic over the current week, month or year and passes
 * it to the chart drawing inherited from PieDataBase. Each period handler calls its base handler,
 * clears IsBtnCanClick and calls GetExpertPieData with the period's first and last day as
 * yyyy-MM-dd and the category code "1". On success the callback converts each key/value pair into
 * a GraphData entry and calls OptionBarData with a ratio computed from the same bounds.
 */
using DataStatics;
using UnityEngine;
//服务类型
namespace DataStatics
{
    public class ServeType : PieDataBase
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
            // The week view is what appears first.
            OnWeekBtnClick();
        }
        public override void OnWeekBtnClick()
        {
            base.OnWeekBtnClick();
            // False from the moment the request is sent until its callback runs.
            IsBtnCanClick = false;
            ServerManager.GetExpertPieData((_isOk, _datas) =>
            {
                // Reset before the success test, so an unsuccessful reply still re-enables the
                // flag.
                IsBtnCanClick = true;
                if (_isOk)
                {
                    BarData data = _datas as BarData;
                    print("专家画像通话类型周" + JsonUtility.ToJson(data));
                    // No entries means an early return: OptionBarData is skipped and the chart is
                    // left unchanged.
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
                        // Entries are appended after any already in WeekDataList; nothing here
                        // clears it first.
                        WeekDataList.Add(graphData);
                    }
                    // The ratio uses the same week bounds that went into the request.
                    float nowDayRato = GetNowDayRato(WeekFirstDay, WeekLastDay);
                    OptionBarData(WeekDataList, false, nowDayRato);
                }
            }, WeekFirstDay.ToString("yyyy-MM-dd"), WeekLastDay.ToString("yyyy-MM-dd"), "1");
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
                    print("专家画像通话类型月" + JsonUtility.ToJson(data));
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
                    // Same flow with the month bounds, which serve as both the request window and
                    // the input to the ratio.
                    float nowDayRato = GetNowDayRato(MonthFirstDay, MonthLastDay);
                    OptionBarData(MonthDataList, false, nowDayRato);
                }
            }, MonthFirstDay.ToString("yyyy-MM-dd"), MonthLastDay.ToString("yyyy-MM-dd"), "1");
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
                    print("专家画像通话类型年" + JsonUtility.ToJson(data));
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
                    // The pie year view computes a ratio from the year bounds, unlike the bar year
                    // views, which pass 0f.
                    float nowDayRato = GetNowDayRato(YearFirstDay, YearLastDay);
                    OptionBarData(YearDataList, false, nowDayRato);
                }
            }, YearFirstDay.ToString("yyyy-MM-dd"), YearLastDay.ToString("yyyy-MM-dd"), "1");
        }
    }
}
