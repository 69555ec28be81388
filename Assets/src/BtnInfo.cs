/*
 * Keeps a menu button's state: a group id, a transform that slides between open and closed local
 * positions with DOTween, and an open flag. Setting GroupID hooks a click handler that highlights
 * this button among the entries in Global.Ins.mBtnDic that share its id.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BtnInfo
{
    private int groupId;
    public int GroupID
    {
        get
        {
            return groupId;
        }
        set
        {
            groupId = value;
            // The listener is added only if btn is already assigned, and each set adds one more.
            // The delegate reads groupId when clicked, so it uses the latest value.
            if (btn)
            {
                btn.onClick.AddListener(
                    delegate { if (groupId > 0) { SetChoiceUI(); } });
            }
        }
    }

    public void SetChoiceUI()
    {
        foreach (var temp in Global.Ins.mBtnDic)
        {
            if (temp.Value.GroupID == groupId && groupId != 0 && temp.Value.btn != null && temp.Value.btn.transform.Find("Black") != null)
            {
                temp.Value.btn.transform.Find("Black").gameObject.SetActive(false);
                if (temp.Value.btn.transform.Find("BlackTemp") != null)
                {
                    temp.Value.btn.transform.Find("BlackTemp").gameObject.SetActive(false);
                }
            }
        }
        // After the group's markers are cleared, this button's are switched on, so it stays
        // highlighted among them.
        btn.transform.Find("Black").gameObject.SetActive(true);
        if (btn.transform.Find("BlackTemp") != null)
        {
            btn.transform.Find("BlackTemp").gameObject.SetActive(true);
        }
    }
    public string name = "";
    public int menuType = 1;
    public Button btn;
    public Transform moveTran;
    public bool isOpen;
    public Vector3 openPos = Vector3.zero;
    public Vector3 closePos = Vector3.zero;
    public void SwitchUI()
    {
        // Flipping first picks the target. For example, false becomes true and the transform moves
        // to openPos over 0.3 s.
        isOpen = !isOpen;
        Vector3 v3 = isOpen ? openPos : closePos;
        moveTran.DOLocalMove(v3, 0.3f);
    }
    public void CloseUI()
    {
        // Closing always ends in the closed state, whatever isOpen was, with a shorter 0.1 s
        // tween.
        isOpen = false;
        if (moveTran != null)
            moveTran.DOLocalMove(closePos, 0.1f);
        if (btn != null && btn.gameObject.GetComponent<BtnLikeToggle>() != null)
            btn.gameObject.GetComponent<BtnLikeToggle>().ChangeSprite(true);
    }
}
