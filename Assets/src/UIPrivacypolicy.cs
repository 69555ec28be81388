/*
 * Privacy policy consent screen. Agree stores the policy key and hides the screen; Disagree quits
 * the application. Two link buttons load a PDF each from StreamingAssets and open it in the PDF
 * viewer screen. UIManager draws that screen above this one because the newest screen is moved
 * last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPrivacypolicy : UIBase
{
    public const string NAME = "UIPrivacypolicy";

    private Button mDisagreeBtn;
    private Button mAgreeBtn;
    private Button mPolicyBtn1;
    private Button mPolicyBtn2;

    void Awake()
    {
        InitUI();
    }

    void InitUI()
    {
        mDisagreeBtn = transform.FindInChildren("Disagree").GetComponent<Button>();
        mAgreeBtn = transform.FindInChildren("Agree").GetComponent<Button>();
        mPolicyBtn1 = transform.FindInChildren("policy1").GetComponent<Button>();
        mPolicyBtn2 = transform.FindInChildren("policy2").GetComponent<Button>();
        mDisagreeBtn.onClick.AddListener(OnDisagreeBtnClick);
        mAgreeBtn.onClick.AddListener(OnAgreeBtnClick);
        mPolicyBtn1.onClick.AddListener(PolicyBtn1Click);
        mPolicyBtn2.onClick.AddListener(PolicyBtn2Click);
    }

    void OnDisagreeBtnClick()
    {
        Application.Quit();
    }

    void OnAgreeBtnClick()
    {
        PrivacypolicyManager.AddPrivacypolicy();
        Hide();
    }
    void PolicyBtn1Click()
    {
        StartCoroutine(ShowPDFFile(PrivacypolicyManager.PdfYHFWXY));
    }
    void PolicyBtn2Click()
    {
        StartCoroutine(ShowPDFFile(PrivacypolicyManager.PdfYSZC));
    }
    /// <summary>
    /// Same loading as PrivacypolicyManager.ShowPDFFile, run as a coroutine on this component.
    /// </summary>
    IEnumerator ShowPDFFile(string path)
    {
        //路径带file：///
        WWW www = new WWW(path);
        yield return www;

        UIManager.Show(UIViewerPdf.NAME, www.bytes);
    }
}
