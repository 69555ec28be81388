/*
 * Fetches bar-chart data for expert service time by day, month or year and passes it to the chart
 * drawing inherited from BarDataBase. Every handler calls its base handler, clears IsBtnCanClick
 * and requests GetExpertBarData with statisticsType "2" and a statisticsSpan of "1", "2" or "3".
 * The callback turns the returned key/value pairs into GraphData entries and calls OptionBarData.
 * The day view asks for the current month, the month view for the current year, and the year view
 * for a fixed wide span.
 */
using DataStatics;
using UnityEngine;
//服务时长
namespace DataStatics
{
    public class ServeTime : BarDataBase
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
            // Stays false while the server call is in flight and is restored only by the callback.
            IsBtnCanClick = false;
            ServerManager.GetExpertBarData((_isOk, _datas) =>
            {
                // Restored ahead of the success check, so the flag is released on failure as well.
                IsBtnCanClick = true;
                if (_isOk)
                {
                    BarData data = _datas as BarData;
                    print("专家服务时长日:" + JsonUtility.ToJson(data));
                    // Returns without drawing when the server sends no entries, so the old chart
                    // remains.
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
                    // The month's first and last day serve both as the request window and as the
                    // input to the ratio.
                    float nowDayRato = GetNowDayRato(MonthFirstDay, MonthLastDay);
                    OptionBarData(DayDataList, false, nowDayRato);
                }
            }, statisticsType: "2", statisticsSpan: "1", startTime: MonthFirstDay.ToString("yyyy-MM-dd"), endTime: MonthLastDay.ToString("yyyy-MM-dd"));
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
                    print("专家服务时长月:" + JsonUtility.ToJson(data));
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
                    // Month bars are requested over the current year, and the ratio is computed
                    // from the same year bounds.
                    float nowDayRato = GetNowDayRato(YearFirstDay, YearLastDay);
                    OptionBarData(MonthDataList, false, nowDayRato);
                }
            }, statisticsType: "2", statisticsSpan: "2", startTime: YearFirstDay.ToString("yyyy-MM-dd"), endTime: YearLastDay.ToString("yyyy-MM-dd"));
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
                    print("专家服务时长年:" + JsonUtility.ToJson(data));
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
                    // No ratio is computed; 0f is passed because this view's window is the fixed
                    // span below.
                    OptionBarData(YearDataList, false, 0f);
                }
            }, statisticsType: "2", statisticsSpan: "3", startTime: "1970-01-01", endTime: "2200-01-01");
        }
    }
}
