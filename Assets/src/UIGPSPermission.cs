/*
 * GPS consent screen. Agree stores the GPS consent key through PrivacypolicyManager and hides the
 * screen; Disagree only hides it, so the next GPS check shows it again. The buttons are found by
 * the child names Disagree and Agree.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGPSPermission : UIBase
{
    public const string NAME = "UIGPSPermission";

    private Button mDisagreeBtn;
    private Button mAgreeBtn;

    void Awake()
    {
        InitUI();
    }

    void InitUI()
    {
        mDisagreeBtn = transform.FindInChildren("Disagree").GetComponent<Button>();
        mAgreeBtn = transform.FindInChildren("Agree").GetComponent<Button>();
        mDisagreeBtn.onClick.AddListener(OnDisagreeBtnClick);
        mAgreeBtn.onClick.AddListener(OnAgreeBtnClick);
    }

    void OnDisagreeBtnClick()
    {
        Hide();
    }

    void OnAgreeBtnClick()
    {
        PrivacypolicyManager.AddGPSPermission();
        Hide();
    }
}
