/*
 * Row for one video entry of the form "label|url". It shows the label, and on click it opens the
 * video viewer with the url part.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIAssistanceLogListString : UIListItemRenderer
{
    Text m_ShowVideoText;
    Button m_ShowVideoButton;

    /// <summary>
    /// The full entry is kept so the click handler can split out the url later.
    /// </summary>
    string entry;
   
    void Awake()
    {
        Transform trans = transform;
        m_ShowVideoText = trans.Find("Textvideo").GetComponent<Text>();
        m_ShowVideoButton = trans.GetComponent<Button>();
        m_ShowVideoButton.onClick.AddListener(OpenVideoPanel);
    }

    public override void SetData(object data)
    {
        base.SetData(data);
        if (data == null) return;

        entry = data as string;
        string[] s = (data as string).Split('|');
        if (s == null) return;
        if (m_ShowVideoText == null) return;
        m_ShowVideoText.text = s[0];
    }

    public override void OnLeftPointerClick()
    {
        base.OnLeftPointerClick();
    }

    void OpenVideoPanel()
    {
        if (string.IsNullOrEmpty(entry))
            return;

        string[] parts = entry.Split('|');
        // An entry without a '|' has no url, so clicking it does nothing.
        if (parts.Length < 2)
            return;
        UIManager.Show(UIViewerVideo.NAME, parts[1]);
    }

}
