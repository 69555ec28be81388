/*
 * Draws a pie chart with a legend from a list of GraphData. PieDataBase's OptionBarData removes
 * the old slices, labels and legend entries, then loads a PieItem and a TipItem prefab from
 * Resources for each item. A PieItem is one filled Image rotated to its start angle, whose
 * percentage label is moved into a separate container. A TipItem shows the item's Desc in the
 * slice colour. Slices run cumulatively from angle 0 in the negative direction, each sized by its
 * share of the summed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace DataStatics
{
    /// <summary>
    /// 饼图的基类
    /// </summary>
    public class PieDataBase : DataStatisticBase
    {
        [SerializeField]
        [Header("饼图的父物体(Pie_father)")]
        protected Transform PieParent;
        [SerializeField]
        [Header("饼图标签的父物体(Right_tip)")]
        protected Transform TipParent;
        /// <summary>
        /// Receives the percentage labels after PieItem.SetPieData reparents them, which is why it
        /// is cleared separately from PieParent.
        /// </summary>
        [SerializeField]
        [Header("饼图数值的父物体")]
        protected Transform PieDataParent;
        /// <summary>
        /// Colours are picked by list index. Items past the array's end, or every item when the
        /// array is empty, get a random opaque colour.
        /// </summary>
        [SerializeField]
        protected Color[] PieColorArray;
        public override void Init()
        {
            base.Init();
        }
        public override void OnDayBtnClick()
        {
            base.OnDayBtnClick();
        }
        public override void OnWeekBtnClick()
        {
            base.OnWeekBtnClick();
        }

        public override void OnMonthBtnClick()
        {
            base.OnMonthBtnClick();
        }

        public override void OnYearBtnClick()
        {
            base.OnYearBtnClick();
        }
        public override void OptionBarData(List<GraphData> _dataList, bool _isPc, float _scrollPosition)
        {
            base.OptionBarData(_dataList, _isPc, _scrollPosition);
            // base.OptionBarData runs even for an empty list; only the pie rebuild is skipped, so
            // the old pie stays.
            if (_dataList.Count == 0)
            {
                return;
            }
            if (PieParent.childCount > 0)
            {
                // Destroy is deferred to the end of the frame, so childCount and GetChild(i) stay
                // stable while the loop visits each child.
                for (int i = 0; i < PieParent.childCount; i++)
                {
                    GameObject.Destroy(PieParent.GetChild(i).gameObject);
                }
            }
            if (TipParent.childCount > 0)
            {
                for (int j = 0; j < TipParent.childCount; j++)
                {
                    GameObject.Destroy(TipParent.GetChild(j).gameObject);
                }
            }
            if (PieDataParent.childCount > 0)
            {
                for (int k = 0; k < PieDataParent.childCount; k++)
                {
                    GameObject.Destroy(PieDataParent.GetChild(k).gameObject);
                }
            }
            //求和
            float sumData = _dataList.Sum(t => float.Parse(t.Value));
            // Every Value must parse as a float. float.Parse throws on other text and reads
            // numbers in the current culture's format.
            print("数据长度:" + _dataList.Count+" 颜色长度:"+PieColorArray.Length);
            float currentAngle = 0;
            for (int i = 0; i < _dataList.Count; i++)
            {
                GraphData graphData = _dataList[i];
                // Each channel is Range(0,255)/255, so it falls between 0 and 1. This random
                // colour is built even when a palette colour replaces it.
                Color tempColor = new Color(UnityEngine.Random.Range(0f, 255f) / 255f, UnityEngine.Random.Range(0f, 255f) / 255f, UnityEngine.Random.Range(0f, 255f) / 255f, 1);
                if (PieColorArray.Length!=0 && i < PieColorArray.Length)
                {
                    tempColor = PieColorArray[i];
                }
                GameObject pieGo = GameObject.Instantiate(Resources.Load<GameObject>("DataStaticstics/Prefabs/PieItem"));
                // Setting parent keeps the world position, which is why localPosition and
                // localScale are reset just after.
                pieGo.transform.parent = PieParent;
                pieGo.name = "pie_" + i;
                PieItem pieItem = pieGo.GetComponent<PieItem>();
                if (pieItem == null)
                {
                    pieItem = pieGo.AddComponent<PieItem>();
                }
                // Init has to come before SetPieData, which needs the image, the text and the
                // label container.
                pieItem.Init(PieDataParent);
                pieGo.transform.localPosition = Vector3.zero;
                pieGo.transform.localScale = Vector3.one;
                //开始计算饼图数据
                float target_angle = 0;
                if (sumData > 0)
                {
                    float share = float.Parse(graphData.Value) / sumData;
                   // For example, values "1" and "3" sum to 4. The first slice starts at 0 with
                   // range -90 and label "25.0%"; the second starts at -90 with range -270 and
                   // label "75.0%".
                   target_angle = -share * 360;
                    pieItem.SetPieData(currentAngle, target_angle, (share * 100).ToString("f1") + "%", tempColor);
                }
                else
                {
                    // When the sum is zero or negative, every slice is a full circle labelled
                    // "0.0%" at the same start angle, because currentAngle then grows by 0.
                    pieItem.SetPieData(currentAngle, 360, 0.ToString("f1") + "%", tempColor);
                }
                //添加tip标签
                GameObject tipGo = GameObject.Instantiate(Resources.Load<GameObject>("DataStaticstics/Prefabs/TipItem"));
                tipGo.transform.parent = TipParent;
                tipGo.transform.localScale = Vector3.one;
                tipGo.name = "tip_" + i;
                TipItem tipItem = tipGo.GetComponent<TipItem>();
                if (tipItem == null)
                {
                    tipItem = tipGo.AddComponent<TipItem>();
                }
                tipItem.Init();
                tipItem.SetTip(graphData.Desc, tempColor);
                // Adding the negative range makes the next slice start where this one ended.
                currentAngle += target_angle;
            }
        }
    }
    /// <summary>
    /// One slice: an Image whose fillAmount is the range divided by 360, rotated about z to the
    /// start angle, with a label placed at the middle of the slice.
    /// </summary>
    public class PieItem : MonoBehaviour
    {
        [SerializeField]
        Text DataText;
        [SerializeField]
        Image DataImg;
        public float StartAngle;
        public float RangeAngle;
        public Color ImgColor;
        Transform _parentTrans;
        void Start()
        {

        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(Transform parentTrans)
        {
            // Fields set in the inspector take priority; otherwise the first child Text and the
            // Image on this object are used.
            if (DataText == null)
            {
                DataText = transform.GetComponentInChildren<Text>();
            }
            if (DataImg == null)
            {
                DataImg = transform.GetComponent<Image>();
            }
            _parentTrans = parentTrans;
        }
        public void SetPieData(float _startAngle, float _rangeAngle, string _text,Color _color)
        {
            // StartAngle and RangeAngle are stored as absolute values, so they are positive even
            // though the caller passes negative angles.
            StartAngle = Mathf.Abs(_startAngle);
            RangeAngle = Mathf.Abs(_rangeAngle);
            transform.localEulerAngles = new Vector3(0, 0, _startAngle);
            DataImg.fillAmount = RangeAngle / 360;
            DataImg.color = _color;
            // The label sits at radius 120 along half the range angle. For a range of -90, half is
            // -45 degrees, which puts the label near (84.9, -84.9).
            float angle_d = (_rangeAngle / 2) * Mathf.Deg2Rad;
            float tip_x = 120 * Mathf.Cos(angle_d);
            float tip_y = 120 * Mathf.Sin(angle_d);
            print("角度：" + angle_d + " "+ this.gameObject.name + " label 位置:" + tip_x + " " + tip_y);
            DataText.transform.localPosition = new Vector3(tip_x, tip_y, 0);
            // A local z rotation of minus the start angle offsets the slice's own rotation, so the
            // label is not tilted with its slice.
            DataText.transform.localEulerAngles = new Vector3(0, 0, -_startAngle);
            this.DataText.text = _text;
            if (_parentTrans != null)
            {
                // Reparenting keeps the label's world position, so it must come after the label is
                // positioned. Once moved, the label is cleared through PieDataParent, not with its
                // slice.
                DataText.transform.parent = _parentTrans;
            }
        }
    }
    public class TipItem : MonoBehaviour
    {
        [SerializeField]
        Image TipImg;
        [SerializeField]
        Text TipText;
        public string tipText;
        public Color tipColor;
        void Start()
        {
           
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // When the inspector fields are empty, falls back to the Image on this object and the
            // first Text among its children.
            if (TipImg == null)
            {
                TipImg = GetComponent<Image>();
            }
            if (TipText == null)
            {
                TipText = transform.GetComponentInChildren<Text>();
            }
        }
        public void SetTip(string _tipStr, Color _tipColor)
        {
            TipImg.color = _tipColor;
            TipText.text = _tipStr;
        }


    }
}
