/*
 * Turns the children of an Image into rating stars. Clicking child i sets the Image fill to i out
 * of childCount, shows the matching satisfaction label, and reveals a comment field for low
 * scores. ResetState, InitClickEvent and SetFillAmount first run Start if it has not run yet,
 * because OnEnable can fire before Start, and Img must be set first.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetFillAmountOnClick : MonoBehaviour
{
    private Image Img;
    public Text ScoreText;
    public InputField CpIpt;

    /// <summary>
    /// Indexed by score. The score ranges from 0 to childCount, so this six-entry table covers up
    /// to five children; the last entry is the full-score default.
    /// </summary>
    private string[] ScoreTexts = new string[] { "非常不满意", "很不满意", "不满意", "一般", "满意", "非常满意" };

    private bool FinishStart;

    private void Start()
    {
        if (FinishStart) { return; }
        FinishStart = true;
        Img = transform.GetComponent<Image>();
        InitClickEvent();
    }

    private void OnEnable()
    {
        ResetState();
    }

    public void ResetState()
    {
        if (!FinishStart)
        {
            Start();
        }
        Img.fillAmount = 1;
        if (ScoreText != null)
            ScoreText.text = ScoreTexts[ScoreTexts.Length - 1];
        if (CpIpt != null)
        {
            CpIpt.text = "";
            CpIpt.gameObject.SetActive(false);
        }
    }

    private void InitClickEvent()
    {
        if (!FinishStart)
        {
            Start();
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            Button temp = transform.GetChild(i).GetComponent<Button>();
            if (temp == null)
            {
                temp = transform.GetChild(i).gameObject.AddComponent<Button>();
            }
            // Copied into a local so that each listener captures its own value, since all
            // iterations share the for-loop variable.
            int index = i + 1;
            temp.onClick.AddListener(() =>
            {
                float a = index * (1f / transform.childCount);
                int num = index;
                // Clicking the star that is already the last filled one lowers the score by one.
                // For example, with 5 children, clicking the third when the fill is 0.6 gives num
                // 2 and a fill of 0.4.
                if (Img.fillAmount == a)
                {
                    num = index - 1;
                }
                Img.fillAmount = num * (1f / transform.childCount);
                if (ScoreText != null)
                    ScoreText.text = ScoreTexts[num];
                if (CpIpt != null)
                {
                    // The comment field is shown for scores 0 to 3, that is, up to the fourth
                    // label.
                    CpIpt.gameObject.SetActive(num <= 3);
                }
            });
        }
    }

    public void SetFillAmount(float va)
    {
        if (!FinishStart)
        {
            Start();
        }
        Img.fillAmount = va;
    }
}
