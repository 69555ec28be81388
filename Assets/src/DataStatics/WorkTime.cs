/*
 * Fetches bar-chart data for expert work time by day, month or year and passes it to the chart
 * drawing inherited from BarDataBase. Every handler calls its base handler, clears IsBtnCanClick
 * and requests GetExpertBarData with statisticsType "4" and a statisticsSpan of "1", "2" or "3".
 * The callback maps each returned key/value pair to a GraphData entry and calls OptionBarData. The
 * day view requests the current month, the month view the current year, and the year view a fixed
 * wide span without a ratio.
 */
using DataStatics;
using UnityEngine;
//工作时长
namespace DataStatics
{
    public class WorkTime : BarDataBase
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
            OnDayBtnClick();
        }
        public override void OnDayBtnClick()
        {
            base.OnDayBtnClick();
            // Held false for the whole time the request is outstanding.
            IsBtnCanClick = false;
            ServerManager.GetExpertBarData((_isOk, _datas) =>
            {
                // Set back before success is checked, so the flag is released on failure too.
                IsBtnCanClick = true;
                if (_isOk)
                {
                    BarData data = _datas as BarData;
                    print("专家工作时长日:" + JsonUtility.ToJson(data));
                    // An empty list ends the callback before OptionBarData, so the previous chart
                    // stays visible.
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
                    // The day bars lie inside the current month, so the month bounds are used for
                    // the ratio as well as for the request.
                    float nowDayRato = GetNowDayRato(MonthFirstDay, MonthLastDay);
                    OptionBarData(DayDataList, false, nowDayRato);
                }
            }, statisticsType: "4", statisticsSpan: "1", startTime: MonthFirstDay.ToString("yyyy-MM-dd"), endTime: MonthLastDay.ToString("yyyy-MM-dd"));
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
                    print("专家工作时长月:" + JsonUtility.ToJson(data));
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
                    // Month bars are requested over the year, and the ratio is taken from the same
                    // year bounds.
                    float nowDayRato = GetNowDayRato(YearFirstDay, YearLastDay);
                    OptionBarData(MonthDataList, false, nowDayRato);
                }
            }, statisticsType: "4", statisticsSpan: "2", startTime: YearFirstDay.ToString("yyyy-MM-dd"), endTime: YearLastDay.ToString("yyyy-MM-dd"));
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
                    print("专家工作时长年:" + JsonUtility.ToJson(data));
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
                    // Passes 0f as the ratio, since the year view's window is the fixed span below
                    // rather than a current period.
                    OptionBarData(YearDataList, false, 0f);
                }
            }, statisticsType: "4", statisticsSpan: "3", startTime: "1970-01-01", endTime: "2200-01-01");
        }
    }
}
