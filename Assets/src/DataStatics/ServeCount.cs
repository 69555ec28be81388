/*
 * Fetches bar-chart data for the number of expert services by day, month or year and passes it to
 * the chart drawing inherited from BarDataBase. Every handler calls its base handler, clears
 * IsBtnCanClick and requests GetExpertBarData with statisticsType "1" and a statisticsSpan of "1",
 * "2" or "3". The callback converts each returned key/value pair into a GraphData entry for
 * OptionBarData. The day view queries the current month, the month view the current year, and the
 * year view a fixed wide span with no ratio.
 */
using DataStatics;
using UnityEngine;
//服务次数
namespace DataStatics
{
    public class ServeCount : BarDataBase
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
            //初始化时默认调用日的方法
            OnDayBtnClick();
        }

        public override void OnDayBtnClick()
        {
            base.OnDayBtnClick();
            // Held at false from the moment the request is sent until its callback runs.
            IsBtnCanClick = false;
            ServerManager.GetExpertBarData((_isOk, _datas) =>
            {
                // Set back before checking success, so a failed call still re-enables the buttons'
                // flag.
                IsBtnCanClick = true;
                if (_isOk)
                {
                    BarData data = _datas as BarData;
                    print("专家服务次数日:" + JsonUtility.ToJson(data));
                    // An empty result returns before OptionBarData, so the chart is not redrawn.
                    if (data.list.Count == 0)
                    {
                        return;
                    }
                    // Appends one GraphData per returned pair, keeping the server's order; the
                    // list is not cleared here.
                    for (int i = 0; i < data.list.Count; i++)
                    {
                        KeyValueClass keyValueClass = data.list[i];
                        GraphData graphData = new GraphData();
                        graphData.Desc = keyValueClass.Key;
                        graphData.Value = keyValueClass.Value;
                        DayDataList.Add(graphData);
                    }
                    // The ratio is derived from the month bounds, the same window requested for
                    // the day bars.
                    float nowDayRato = GetNowDayRato(MonthFirstDay, MonthLastDay);
                    OptionBarData(DayDataList, false, nowDayRato);
                }
            }, statisticsType: "1", statisticsSpan: "1", startTime: MonthFirstDay.ToString("yyyy-MM-dd"), endTime: MonthLastDay.ToString("yyyy-MM-dd"));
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
                    print("专家服务次数月:" + JsonUtility.ToJson(data));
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
                    // The month bars cover the year, so both the window and the ratio use the
                    // year's first and last day.
                    float nowDayRato = GetNowDayRato(YearFirstDay, YearLastDay);
                    OptionBarData(MonthDataList, false, nowDayRato);
                }
            }, statisticsType: "1", statisticsSpan: "2", startTime: YearFirstDay.ToString("yyyy-MM-dd"), endTime: YearLastDay.ToString("yyyy-MM-dd"));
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
                    print("专家服务次数年:" + JsonUtility.ToJson(data));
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
                    // The year view uses 0f as the ratio, since its window is the fixed span below
                    // and not a current period.
                    OptionBarData(YearDataList, false, 0f);
                }
            }, statisticsType: "1", statisticsSpan: "3", startTime: "1970-01-01",endTime: "2200-01-01");
        }
    }
}
