/*
 * Shows one text chat row. SetData writes the message into two Text components and picks
 * ContentSizeFitter modes by comparing the message's preferred width with 700. OnEnable starts
 * ReSize, which sets the row height from the message background once layout has run. Link clicks
 * in Text1 are sent out as the "UI_AIChat_Clk_Href" event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AIChatItemText : MonoBehaviour
{
    Text _textTime;
    Text _textName;
    Text _text1;
    Text _text2;
    RectTransform _rectMsgBg;

    ContentSizeFitter _csfText1;
    ContentSizeFitter _csfText2;
    void Awake()
    {
        _textTime = TransformEx.FindInChildren(transform, "TextTime").GetComponent<Text>();
        _textName = TransformEx.FindInChildren(transform, "TextName").GetComponent<Text>();
        _text1 = TransformEx.FindInChildren(transform, "Text1").GetComponent<Text>();
        _text2 = TransformEx.FindInChildren(transform, "Text2").GetComponent<Text>();

        _csfText1 = _text1.GetComponent<ContentSizeFitter>();
        _csfText2 = _text2.GetComponent<ContentSizeFitter>();

        _text1.GetComponent<HyperlinkText>().onHrefClick.AddListener(ClkHref);
        // Cast with as. The result is null if the found object has no RectTransform.
        _rectMsgBg = TransformEx.FindInChildren(transform, "ImgMsgBg") as RectTransform;

    }

    private void ClkHref(string str)
    {
        // UIAIChat listens for this event and sends the link text as a new AI query.
        EventCenter.DispatchEvent("UI_AIChat_Clk_Href", str);
    }

    public void SetData(string name, string msg)
    {
        _textTime.text = $"{System.DateTime.Now:yyyy-MM-dd HH:mm:ss}";
        _textName.text = name;
        _text1.text = msg;
        _text2.text = msg;
        int len = 700;
        if (_text1.preferredWidth >= len)
        {
            _csfText1.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            _csfText1.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            _csfText2.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            _csfText2.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        }
        else
        {
            _csfText1.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            _csfText1.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            _csfText2.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            _csfText2.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
        }

    }

    private void OnEnable()
    {
        // Runs each time the row is enabled. When UIAIChat adds this component, that happens
        // before SetData, but the wait inside ReSize means the row is sized after the text is set.
        StartCoroutine(ReSize());
    }

    IEnumerator ReSize()
    {
        // Waits until layout has rebuilt so the background's height matches the text. For example,
        // a background 120 high makes the row 180 high.
        yield return new WaitForEndOfFrame();
        (transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _rectMsgBg.rect.height + 60);
    }
}
