/*
 * Base for period-based charts. It keeps one data list per period and wires the day, week, month
 * and year buttons in Init, which Awake runs. On each click it recomputes the current week, month
 * and year bounds and empties all data lists. Unless that period is already shown or clicks are
 * disabled, it then records the new period and moves the selected colours to that button.
 * GetNowDayRato turns today's position within a date range into a scroll ratio, and OptionBarData
 * is an empty hook for derived charts to draw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DataStatics
{
    public class DataStatisticBase : MonoBehaviour
    {
        protected List<GraphData> DayDataList = new List<GraphData>();
        protected List<GraphData> WeekDataList = new List<GraphData>();
        protected List<GraphData> MonthDataList = new List<GraphData>();
        protected List<GraphData> YearDataList = new List<GraphData>();
        private DateTime nowTime = DateTime.Now;
        [SerializeField] protected Button DayBtn;
        [SerializeField] protected Button WeekBtn;
        [SerializeField] protected Button MonthBtn;
        [SerializeField] protected Button YearBtn;
        protected DateTime WeekFirstDay;
        protected DateTime WeekLastDay;
        protected DateTime MonthFirstDay;
        protected DateTime MonthLastDay;
        protected DateTime YearFirstDay;
        protected DateTime YearLastDay;
        /// <summary>
        /// When false, clicks still refresh the dates and clear the lists but leave ShowType and
        /// the button colours unchanged.
        /// </summary>
        protected bool IsBtnCanClick = true;
        protected enum EDataShowType
        {
            None,
            Day,
            Week,
            Month,
            Year
        }

        protected EDataShowType ShowType;
        private void Awake()
        {
            Init();
        }

        void GetDate()
        {
            nowTime = DateTime.Now;
            // Wednesday (3) gives (3 + 6) % 7 = 2; the week bounds keep the current time of day
            // rather than midnight.
            int dayIndex = ((int)nowTime.DayOfWeek + 6) % 7; //星期一为0,星期天为6
            WeekFirstDay = nowTime.AddDays(-dayIndex); //得到本周第一天(以星期一为第一天)
            WeekLastDay = nowTime.AddDays(6 - dayIndex); //得到本周最后一天(以星期天为最后一天)
            MonthFirstDay = nowTime.AddDays(1 - DateTime.Now.Day).Date; //得到本月第一天
            // First midnight of the next month minus one second, i.e. 23:59:59 on this month's
            // last day; YearLastDay below sits at midnight instead.
            MonthLastDay= nowTime.AddDays(1 - DateTime.Now.Day).Date.AddMonths(1).AddSeconds(-1);//得到本月最后一天
            YearFirstDay = new DateTime(nowTime.Year, 1, 1); //得到本年第一天
            YearLastDay = new DateTime(nowTime.Year, 12, 31); //得到本年最后一天
        }

        /// <summary>
        /// Each call adds the listeners again; Awake calls it once, and null buttons are skipped.
        /// </summary>
        public virtual void Init()
        {
            GetDate();
            if (DayBtn != null)
            {
                DayBtn.onClick.AddListener(OnDayBtnClick);
            }
            if (WeekBtn != null)
            {
                WeekBtn.onClick.AddListener(OnWeekBtnClick);
            }
            if (MonthBtn != null)
            {
                MonthBtn.onClick.AddListener(OnMonthBtnClick);
            }
            if (YearBtn != null)
            {
                YearBtn.onClick.AddListener(OnYearBtnClick);
            }
        }

        public virtual void OnDayBtnClick()
        {
            GetDate();
            ClearAllList();
            // Dates are refreshed and all lists cleared before this check, so even a repeat click
            // on the shown period empties them.
            if (DayBtn == null || ShowType == EDataShowType.Day || !IsBtnCanClick) return;
            Debug.Log("On DayBtn Click");
            ShowType = EDataShowType.Day;
            SetAllNormalState();
            DayBtn.GetComponent<DateLineButton>()?.SetSelectState();
        }

        public virtual void OnWeekBtnClick()
        {
            GetDate();
            ClearAllList();
            if (WeekBtn == null || ShowType == EDataShowType.Week || !IsBtnCanClick) return;
            Debug.Log("On WeekBtn Click");
            ShowType = EDataShowType.Week;
            SetAllNormalState();
            WeekBtn.GetComponent<DateLineButton>()?.SetSelectState();
        }

        public virtual void OnMonthBtnClick()
        {
            GetDate();
            ClearAllList();
            if (MonthBtn == null || ShowType == EDataShowType.Month || !IsBtnCanClick) return;
            Debug.Log("On MonthBtn Click");
            ShowType = EDataShowType.Month;
            SetAllNormalState();
            MonthBtn.GetComponent<DateLineButton>()?.SetSelectState();
        }

        public virtual void OnYearBtnClick()
        {
            GetDate();
            ClearAllList();
            if (YearBtn == null || ShowType == EDataShowType.Year || !IsBtnCanClick) return;
            Debug.Log("On YearBtn Click");
            ShowType = EDataShowType.Year;
            SetAllNormalState();
            YearBtn.GetComponent<DateLineButton>()?.SetSelectState();
        }

        /// <summary>
        /// Uses whole days from start to end and from start to now. Ranges under 10 days give 0;
        /// otherwise the result is (days elapsed - 6) / (span - 12), floored at 0 and capped at 1.
        /// </summary>
        public float GetNowDayRatoOld(DateTime _startTime, DateTime _endTime)
        {
            DateTime now = DateTime.Now;
            int allLength = (_endTime - _startTime).Days;
            int currentLength = (now - _startTime).Days;
            if (allLength < 10)
            {
                return 0;
            }
            float rato = Math.Min(Math.Max((float)(currentLength - 6), 0) / (allLength - 12), 1);
            Debug.Log("柱状图居中：" + currentLength + "/" + allLength + "=" + rato);
            return rato;
        }
        public float GetNowDayRato(DateTime _startTime, DateTime _endTime)
        {
            DateTime now = DateTime.Now;
            // Counts the range inclusively: a month from its first midnight to 23:59:59 on day 31
            // is 30 whole days plus 1, which is 31.
            int allLength = (_endTime - _startTime).Days + 1;
            int currentLength = (now - _startTime).Days;
            // Within the first seven days of the range, or for ranges of 12 days or fewer, the
            // ratio is 0.
            if (currentLength <= 6 || allLength <= 12)
            {
                return 0;
            }
            // On day 20 of that month: (19 - 6) / (31 - 12) ≈ 0.68. Later days can exceed 1 (day
            // 31 gives 24 / 19), and this method does not cap the result.
            float initRato = (1f / (allLength - 12));
            float rato = (currentLength - 6) * initRato;
            Debug.Log("柱状图居中：" + currentLength + "/" + allLength + "=" + rato);
            return rato;
        }

        /// <summary>
        /// Empty here; BarDataBase overrides it to draw the bars.
        /// </summary>
        public virtual void OptionBarData(List<GraphData> _dataList, bool _isPc, float _scrollPosition) { }

        private void ClearAllList()
        {
            DayDataList.Clear();
            WeekDataList.Clear();
            MonthDataList.Clear();
            YearDataList.Clear();
        }

        /// <summary>
        /// Every present button with a DateLineButton is set to normal colours before the chosen
        /// one is marked selected.
        /// </summary>
        private void SetAllNormalState()
        {
            if (DayBtn != null)
            {
                DayBtn.GetComponent<DateLineButton>()?.SetNormalState();
            }
            if (WeekBtn != null)
            {
                WeekBtn.GetComponent<DateLineButton>()?.SetNormalState();
            }
            if (MonthBtn != null)
            {
                MonthBtn.GetComponent<DateLineButton>()?.SetNormalState();
            }
            if (YearBtn != null)
            {
                YearBtn.GetComponent<DateLineButton>()?.SetNormalState();
            }
        }
    }
}
