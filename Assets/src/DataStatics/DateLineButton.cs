/*
 * Recolours a period button. SetSelectState and SetNormalState switch the button's Image colour
 * and its first child Text colour between two inspector-set pairs; DataStatisticBase resets all
 * buttons to normal before selecting one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DataStatics
{
    public class DateLineButton : MonoBehaviour
    {
        private Image mBtnImg;
        /// <summary>
        /// Looked up on first use and cached; if no Image is found, the field stays null and is
        /// searched again on the next access.
        /// </summary>
        private Image BtnImg
        {
            get
            {
                if (mBtnImg == null)
                {
                    mBtnImg = transform.GetComponent<Image>();
                }
                return mBtnImg;
            }
        }

        private Text mBtnText;
        private Text BtnText
        {
            get
            {
                if (mBtnText == null)
                {
                    mBtnText = transform.GetComponentInChildren<Text>();
                }
                return mBtnText;
            }
        }

        [SerializeField] private Color BtnNormalColor; //按钮默认颜色,其他按钮也是此颜色
        [SerializeField] private Color BtnSelectColor; //按钮选中颜色
        [SerializeField] private Color TextNormalColor; //字体默认颜色,其他按钮也是此颜色
        [SerializeField] private Color TextSelectColor; //字体选中颜色


        void Start()
        {

        }


        public void SetNormalState()
        {
            BtnImg.color = BtnNormalColor;
            BtnText.color = TextNormalColor;
        }

        public void SetSelectState()
        {
            BtnImg.color = BtnSelectColor;
            BtnText.color = TextSelectColor;
        }
    }
}
