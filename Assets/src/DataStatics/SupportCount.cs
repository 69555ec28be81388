/*
 * Charts the engineer bar-chart series with code "1" through BarDataBase in day, month or year
 * view. Each handler calls its base version, locks the buttons and sends GetEngineerBarData a date
 * range, the series code and a view code of "1", "2" or "3". The callback unlocks the buttons and,
 * when the reply succeeds and has items, fills the view's GraphData list and draws it.
 */
using UnityEngine;
using DG.Tweening;
namespace DataStatics
{
    public class SupportCount:BarDataBase
    {
        public override void Init()
        {
            base.Init();
        }
        /// <summary>
        /// Opens on the day view through the normal day-click handler.
        /// </summary>
        public void SetInitShow()
        {
            OnDayBtnClick();
        }
        public override void OnDayBtnClick()
        {
            base.OnDayBtnClick();
            // The buttons stay disabled until the callback, which re-enables them even if the
            // request failed.
            IsBtnCanClick = false;
            // The day view asks for MonthFirstDay through MonthLastDay as yyyy-MM-dd strings.
            ServerManager.GetEngineerBarData((isOk, obj) =>
            {
                IsBtnCanClick = true;
                if (isOk)
                {
                    BarData data = obj as BarData;
                    print("工程师支持次数日:" + JsonUtility.ToJson(data));
                    // When the reply has no items, the method returns early and the existing chart
                    // stays.
                    if (data.list.Count == 0)
                    {
                        return;
                    }
                    // Each pair is added to the end of DayDataList, which is not reset here.
                    for (int i = 0; i < data.list.Count; i++)
                    {
                        KeyValueClass kv = data.list[i];
                        GraphData gData = new GraphData();
                        gData.Desc = kv.Key;
                        gData.Value = kv.Value;
                        DayDataList.Add(gData);
                    }
                    // The scroll offset is GetNowDayRato over the day view's two dates.
                    float offsetX = GetNowDayRato(MonthFirstDay, MonthLastDay);
                    OptionBarData(DayDataList, false, offsetX);
                }
            }, MonthFirstDay.ToString("yyyy-MM-dd"), MonthLastDay.ToString("yyyy-MM-dd"), "1", "1");
        }

        public override void OnMonthBtnClick()
        {
            base.OnMonthBtnClick();
            IsBtnCanClick = false;
            // The month view requests YearFirstDay to YearLastDay with view code "2". Unlike the
            // day view, it draws at scroll position 0 rather than a computed offset.
            ServerManager.GetEngineerBarData((isOk, obj) =>
            {
                IsBtnCanClick = true;
                if (isOk)
                {
                    BarData data = obj as BarData;
                    print("工程师支持次数月:" + JsonUtility.ToJson(data));
                    if (data.list.Count == 0)
                    {
                        return;
                    }
                    for (int i = 0; i < data.list.Count; i++)
                    {
                        KeyValueClass kv = data.list[i];
                        GraphData gData = new GraphData();
                        gData.Desc = kv.Key;
                        gData.Value = kv.Value;
                        MonthDataList.Add(gData);
                    }
                    OptionBarData(MonthDataList, false, 0);
                }
            }, YearFirstDay.ToString("yyyy-MM-dd"), YearLastDay.ToString("yyyy-MM-dd"), "1", "2");
        }
        public override void OnYearBtnClick()
        {
            base.OnYearBtnClick();
            IsBtnCanClick = false;
            // The year view sends the fixed span 1970-01-01 to 2200-01-01 with view code "3" and
            // also draws at position 0.
            ServerManager.GetEngineerBarData((isOk, obj) =>
            {
                IsBtnCanClick = true;
                if (isOk)
                {
                    BarData data = obj as BarData;
                    print("工程师支持次数年:" + JsonUtility.ToJson(data));
                    if (data.list.Count == 0)
                    {
                        return;
                    }
                    for (int i = 0; i < data.list.Count; i++)
                    {
                        KeyValueClass kv = data.list[i];

                        GraphData gData = new GraphData();
                        gData.Desc = kv.Key;
                        gData.Value = kv.Value;
                        YearDataList.Add(gData);
                    }
                    OptionBarData(YearDataList, false, 0);
                }
            }, "1970-01-01", "2200-01-01", "1", "3");
        }
    }
}
