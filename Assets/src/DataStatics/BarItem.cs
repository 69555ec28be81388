/*
 * Shows one bar. Init resolves the fill image and two labels, looking them up by child name when
 * not assigned, and records the bar's height. SetData then fills the image to value over max,
 * writes both labels and moves the value label to the fill level.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DataStatics
{
    public class BarItem : MonoBehaviour
    {
        [SerializeField] private Image BarImg;
        [SerializeField] private Text BarValueText;
        [SerializeField] private Text BarTopValue;
        public string Value;
        public string Desc;
        public string MaxValue;
        private float ParentBarHeight;

        public void Init()
        {
            if (BarValueText == null)
            {
                BarValueText = transform.FindInChildren("DateText").GetComponent<Text>();
            }
            if (BarTopValue == null)
            {
                BarTopValue = transform.FindInChildren("ValueText").GetComponent<Text>();
            }
            if (BarImg == null)
            {
                BarImg = transform.GetComponent<Image>();
            }
            //用于计算TopValue的高度
            ParentBarHeight = transform.GetComponent<RectTransform>().sizeDelta.y;
        }

        public void SetData(string _des, float _currentValue, float _maxValue)
        {
            MaxValue = _maxValue.ToString();
            Value = _currentValue.ToString();
            Desc = _des;
            float ratio = _currentValue / _maxValue;
            BarImg.fillAmount = ratio;
            BarValueText.text = _des;
            BarTopValue.text = Value;
            //==========设置Topvalue的高度=============
            float height = ParentBarHeight * (ratio - 0.5f);
            BarTopValue.transform.localPosition =new Vector3(BarTopValue.transform.localPosition.x, height, BarTopValue.transform.localPosition.z);
            //=========只有当数大于0时才显示===========
            if (_currentValue > 0)
            {
                BarTopValue.gameObject.SetActive(true);
            }
            else
            {
                BarTopValue.gameObject.SetActive(false);
            }

        }
    }
}
