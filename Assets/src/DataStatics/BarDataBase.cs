/*
 * Draws a bar chart inside a scroll view. OptionBarData clears the old bars, derives a rounded
 * Y-axis step from the largest value and writes the axis labels. It then creates one bar prefab
 * per GraphData, each scaled against the axis top. The day, week, month and year handlers run the
 * base class's period switch and then empty the bar container, so OptionBarData must be called
 * again to show data. After building, a coroutine sets the horizontal scroll position at the end
 * of the frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DataStatics
{
    public class BarDataBase : DataStatisticBase
    {
        /// <summary>
        /// Axis labels run from bottom (index 0, which always shows 0) to top; at least two are
        /// needed because the step divides by their count minus one.
        /// </summary>
        [SerializeField] protected Text[] CountYTextArray;
        [Header("条形图的父物体(Content)")]
        [SerializeField] protected Transform BarParent;
        [SerializeField] protected ScrollRect DataScrollRect;

        public override void Init()
        {
            base.Init();
        }

        public override void OnDayBtnClick()
        {
            base.OnDayBtnClick();
            if (BarParent.childCount > 0)
            {
                // Destroy is deferred to the end of the frame, so childCount stays the same during
                // this loop and every existing bar is removed.
                for (int i = 0; i < BarParent.childCount; i++)
                {
                    Destroy(BarParent.GetChild(i).gameObject);
                }
            }
        }
        public override void OnWeekBtnClick()
        {
            base.OnWeekBtnClick();
            if (BarParent.childCount > 0)
            {
                for (int i = 0; i < BarParent.childCount; i++)
                {
                    Destroy(BarParent.GetChild(i).gameObject);
                }
            }
        }
        public override void OnMonthBtnClick()
        {
            base.OnMonthBtnClick();
            if (BarParent.childCount > 0)
            {
                for (int i = 0; i < BarParent.childCount; i++)
                {
                    Destroy(BarParent.GetChild(i).gameObject);
                }
            }
        }
        public override void OnYearBtnClick()
        {
            base.OnYearBtnClick();
            if (BarParent.childCount > 0)
            {
                for (int i = 0; i < BarParent.childCount; i++)
                {
                    Destroy(BarParent.GetChild(i).gameObject);
                }
            }
        }

        public override void OptionBarData(List<GraphData> _dataList, bool _isPc, float _scrollPosition)
        {
            base.OptionBarData(_dataList, _isPc, _scrollPosition);
            if (BarParent.childCount > 0)
            {
                for (int i = 0; i < BarParent.childCount; i++)
                {
                    Destroy(BarParent.GetChild(i).gameObject);
                }
            }
            // With no axis labels or no data, the old bars are still cleared but nothing new is
            // drawn.
            if (CountYTextArray.Length == 0)
            {
                return;
            }
            if (_dataList.Count == 0)
            {
                return;
            }

            //==================获得当前的最大值======================
            int currentMax = _dataList.Max(t => int.Parse(t.Value.Split('.')[0]));
            // currentMax uses the integer part of each Value string (text before the first '.'),
            // so every Value must begin with a number int.Parse accepts.
            int currentMaxLength = currentMax.ToString().Length;

            //==================对最大值进行计算======================
            int averageValue = currentMax / (CountYTextArray.Length - 1); //获得平均值
            int averageValueLength = averageValue.ToString().Length;//判断该平均值是几位数，如3位数有3，4位数有4
            int denominatorMulitple = (int)Mathf.Pow(10, averageValueLength - 1);//这平均数是几位数，则获得1位数分数的分母
            int numerator = averageValue / denominatorMulitple;//分子，如果平均数是在800，则取8
            // The step rounds the average up to the next leading digit. With five labels and max
            // 3250: average 812, three digits, denominator 100, numerator 8, step 900, labels 0 to
            // 3600. If max is below the label count minus one, the average is 0 and the step
            // becomes 1.
            int result = (numerator + 1) * denominatorMulitple;

            //==================将分型赋值给文本==================
            if (currentMaxLength <= 4)//如果数值的长度小于<4则显示原数值。
            {
                for (int i = 0; i < CountYTextArray.Length; i++)
                {
                    CountYTextArray[i].text = (i * result).ToString();
                }
            }
            else//如果大于4则显示科学计数法
            {
                CountYTextArray[0].text = "0";
                for (int i = 1; i < CountYTextArray.Length; i++)
                {
                    // Above four digits, labels are i times the step's leading digit with the
                    // denominator's exponent, e.g. step 3e4 gives 0, 3e4, 6e4.
                    CountYTextArray[i].text = i * (numerator + 1) + "e" + (averageValueLength - 1);
                }
            }

            //==================生成条状图==================
            for (int i = 0; i < _dataList.Count; i++)
            {
                var temp = _dataList[i];
                // The PC flag picks which Resources prefab is loaded; the bar is then reparented
                // under BarParent with its local scale reset to one.
                GameObject itemObj = Instantiate(Resources.Load<GameObject>(_isPc ? "DataStaticstics/Prefabs/BarItemPc" : "DataStaticstics/Prefabs/BarItem"));
                itemObj.transform.parent = BarParent;
                itemObj.transform.localScale = Vector3.one;
                itemObj.name = temp.Desc;
                var item = itemObj.GetComponent<BarItem>();
                // Init must run before SetData, because SetData relies on the bar height that Init
                // reads.
                if (item == null)
                {
                    item = itemObj.AddComponent<BarItem>();
                }
                item.Init();
                // Bars are scaled against the top label value, (labels - 1) * step (3600 above),
                // not currentMax, so bar heights line up with the axis.
                item.SetData(temp.Desc, float.Parse(temp.Value), (CountYTextArray.Length - 1) * result);
            }
            //==============设置默认数量=====================
            if (DataScrollRect != null)
            {
                // Values of 1 or more are capped at 1; smaller values, including negatives, pass
                // through unchanged.
                if (_scrollPosition >= 1)
                {
                    _scrollPosition = 1;
                }
                StartCoroutine(ScrollLocation(_scrollPosition));
            }
        }

        IEnumerator ScrollLocation(float _scrollPosition)
        {
            // Waiting for the end of the frame applies the position after the bars created this
            // frame are in the content.
            yield return new WaitForEndOfFrame();
            DataScrollRect.horizontalNormalizedPosition = _scrollPosition;
        }
    }
}
