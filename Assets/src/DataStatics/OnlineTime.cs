/*
 * Fetches bar-chart data for expert online time by day, month or year and passes it to the chart
 * drawing inherited from BarDataBase. Every handler calls its base handler, clears IsBtnCanClick
 * and requests GetExpertBarData with statisticsType "3" and a statisticsSpan of "1", "2" or "3".
 * The callback converts the returned key/value pairs into GraphData entries for OptionBarData.
 * Only the query window differs by view: the day view covers the days of the current month, the
 * month view the months of the current year, and the year view a fixed wide span.
 */
using DataStatics;
using UnityEngine;
//在线时长
namespace DataStatics
{
    public class OnlineTime : BarDataBase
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
            // The day view is the initial one.
            OnDayBtnClick();
        }
        public override void OnDayBtnClick()
        {
            base.OnDayBtnClick();
            IsBtnCanClick = false;
            ServerManager.GetExpertBarData((_isOk, _datas) =>
            {
                // Re-enabled before the success check, so the flag is released whether or not the
                // request succeeded.
                IsBtnCanClick = true;
                if (_isOk)
                {
                    BarData data = _datas as BarData;
                    print("专家在线时长日:" + JsonUtility.ToJson(data));
                    // With no bars the method returns without calling OptionBarData, leaving the
                    // previous chart in place.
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
                        DayDataList.Add(graphData);
                    }
                    // Day bars fall inside the current month, so the ratio uses the month's first
                    // and last day, which match the request window.
                    float nowDayRato = GetNowDayRato(MonthFirstDay, MonthLastDay);
                    OptionBarData(DayDataList, false, nowDayRato);
                }
            }, statisticsType: "3", statisticsSpan: "1", startTime: MonthFirstDay.ToString("yyyy-MM-dd"), endTime: MonthLastDay.ToString("yyyy-MM-dd"));
        }
        public override void OnMonthBtnClick()
        {
            base.OnMonthBtnClick();
            IsBtnCanClick = false;
            ServerManager.GetExpertBarData((_isOk, _datas) =>
            {
                IsBtnCanClick = true;
                if (_isOk)
                {
                    BarData data = _datas as BarData;
                    print("专家在线时长月:" + JsonUtility.ToJson(data));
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
                    // Month bars span the current year, so both the request window and the ratio
                    // use the year bounds.
                    float nowDayRato = GetNowDayRato(YearFirstDay, YearLastDay);
                    OptionBarData(MonthDataList, false, nowDayRato);
                }
            }, statisticsType: "3", statisticsSpan: "2", startTime: YearFirstDay.ToString("yyyy-MM-dd"), endTime: YearLastDay.ToString("yyyy-MM-dd"));
        }
        public override void OnYearBtnClick()
        {
            base.OnYearBtnClick();
            IsBtnCanClick = false;
            ServerManager.GetExpertBarData((_isOk, _datas) =>
            {
                IsBtnCanClick = true;
                if (_isOk)
                {
                    BarData data = _datas as BarData;
                    print("专家在线时长年:" + JsonUtility.ToJson(data));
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
                    // Passes 0f instead of a computed ratio; this view's request window is the
                    // fixed span below rather than a current period.
                    OptionBarData(YearDataList, false, 0f);
                }
            }, statisticsType: "3", statisticsSpan: "3", startTime: "1970-01-01", endTime: "2200-01-01");
        }
    }
}
