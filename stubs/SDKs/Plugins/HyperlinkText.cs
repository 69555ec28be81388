// Stand-in for the HyperlinkText snippet: a Text whose <a href=...> links raise onHrefClick. Text layout is
// not computed here, so clicks are not hit-tested; the event is there for listeners and tests.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HyperlinkText : Text
{
    [Serializable]
    public class HrefClickEvent : UnityEvent<string>
    {
    }

    [SerializeField]
    HrefClickEvent m_OnHrefClick = new HrefClickEvent();

    public HrefClickEvent onHrefClick
    {
        get { return m_OnHrefClick; }
        set { m_OnHrefClick = value; }
    }
}
