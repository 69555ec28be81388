/*
 * Shows a rating panel for an assist order: SetViewActive slides Root to the screen center or off
 * to the right, and when showing it resets the stars, the comment box and the expert's name and
 * avatar from public fields set beforehand. UploadExpertScore turns the star fill into a whole
 * score from 0 to 5 and posts it with the comment for AssistOrderId. On success it hides the panel
 * and updates the linked AssistOrderUI row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class ExpertScoreManager : MonoBehaviour
{
    private Transform mRoot;
    private Transform Root
    {
        get
        {
            if (mRoot == null)
            {
                mRoot = transform.transform.Find("Root");
            }
            return mRoot;
        }
    }
    private Image StartImg;
    private InputField CpIpt;

    public string AssistOrderId;

    public string ExpertAcc = "";
    public string ExpertName = "";
    public string ExpertHeadIco = "";

    public Transform AssistOrderUI;


    /// <summary>
    /// Every public entry calls Start when this is false, so the cached components exist even if
    /// Unity has not run Start yet.
    /// </summary>
    bool FinishStart;
    // Use this for initialization
    void Start()
    {
        if (FinishStart)
        {
            return;
        }
        FinishStart = true;
        StartImg = Root.Find("MainRoot/StarRoot").GetComponent<Image>();
        CpIpt = Root.Find("MainRoot/InputField").GetComponent<InputField>();
    }

    public void SetViewActive(bool _active)
    {
        //如果第一次调用，先调用
        //引用数据
        if (!FinishStart)
        {
            Start();
        }


        // E.g. with a screen 1080 wide, world X 540 shows the panel and 1620 hides it.
        float xPos = _active ? Screen.width / 2 : Screen.width * 1.5f;
        Root.DOMoveX(xPos, 0.3f);
        if (_active)
        {
            ResetState();
        }
    }

    void ResetState()
    {
        if (!FinishStart)
        {
            Start();
        }
        StartImg.GetComponent<SetFillAmountOnClick>().ResetState();
        CpIpt.gameObject.SetActive(false);
        CpIpt.text = "";

        // The name is used once; it is then replaced by "专家", so a later show with no new name
        // displays "专家".
        if (ExpertName!="")
        {
            Root.transform.Find("MainRoot/Icon/Name").GetComponent<Text>().text = ExpertName;
            ExpertName = "专家";
        }
        Image img_mask = Root.transform.Find("MainRoot/Icon").GetComponent<Image>();
        Image img = img_mask.transform.Find("Image").GetComponent<Image>();
        // Avatar url and account are used once and then cleared; the early return keeps the
        // placeholder below from replacing the loading image.
        if (ExpertHeadIco!="" && ExpertAcc != "")
        {
            ServerMessManager.Ins.AddHeadIcon(ExpertAcc, ExpertHeadIco, img);
            ExpertHeadIco = "";
            ExpertAcc = "";
            return;
        }
        img.sprite = img_mask.sprite;
    }

    public void UploadExpertScore()
    {
        if (!FinishStart)
        {
            Start();
        }
        // Nothing is sent when there is no order id.
        if (AssistOrderId!=null && AssistOrderId!="")
        {
            Dictionary<string, string> body = new Dictionary<string, string>();
            // The fill is cut down to a whole number, e.g. 0.8 gives 4 and 0.79 gives 3.
            int score = (int)(StartImg.fillAmount*5);
            body.Add("assistOrderId", AssistOrderId);
            body.Add("score", score.ToString());
            body.Add("description", CpIpt.text);
            ServerMessManager.Ins.UpdateExpertScore(body, (res) =>
            {
                // Only state "success" hides the panel and marks the order row as rated; anything
                // else shows a failure tip for 3 seconds.
                if (res.state == "success")
                {
                    SetViewActive(false);
                    if (AssistOrderUI!=null)
                    {
                        AssistOrderUI.Find("TextRoot/F_ExpertScore/Value").GetComponent<Text>().text = score.ToString();
                        AssistOrderUI.Find("BtnRoot/SetScore").gameObject.SetActive(false);
                        AssistOrderUI.Find("TextRoot/State0").gameObject.SetActive(false);
                        AssistOrderUI.Find("TextRoot/State1").gameObject.SetActive(true);
                    }

                }
                else
                {
                    UIManagerOld.Ins.ShowTips("评分提交失败", 3.0f);
                }
            });
        }

    }
}
