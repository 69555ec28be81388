/*
 * Runs the AI chat window. A typed message is added as a user row cloned from Item1 and sent with
 * JalvoriaServerManager.GetAIChat. HandlerAIChat turns a text answer into an Item2 row and any
 * other answer into an Item3 resource row. A link clicked in a row comes back as
 * "UI_AIChat_Clk_Href" and is sent as a new query. Each added row starts DelayScrool, which
 * scrolls the list to the bottom.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAIChat : UIBase
{
    public const string NAME = "UIAIChat";

    Button _btnClose;
    Button _btnSend;
    InputField _inputStr;
    /// <summary>
    /// Row templates, cloned for each message. Clones are activated explicitly, so the templates
    /// can stay hidden.
    /// </summary>
    Transform _item1;
    Transform _item2;
    Transform _item3;

    Transform _itemParent;

    ScrollRect _scroolRect;

    void Awake()
    {
        _btnClose = TransformEx.FindInChildren(transform, "BtnClose").GetComponent<Button>();
        _btnClose.onClick.AddListener(ClkBtnClose);
        _btnSend = TransformEx.FindInChildren(transform, "BtnSend").GetComponent<Button>();
        _btnSend.onClick.AddListener(ClkBtnSend);
        _inputStr = TransformEx.FindInChildren(transform, "InputStr").GetComponent<InputField>();
        _item1 = TransformEx.FindInChildren(transform, "Item1");
        _item2 = TransformEx.FindInChildren(transform, "Item2");
        _item3 = TransformEx.FindInChildren(transform, "Item3");

        _itemParent = TransformEx.FindInChildren(transform, "Content");

        _scroolRect = TransformEx.FindInChildren(transform, "ListMsg").GetComponent<ScrollRect>();


    }

    IEnumerator DelayScrool()
    {
        // Waits so new rows have finished sizing. A vertical normalized position of 0 is the
        // bottom of the list.
        yield return new WaitForSeconds(0.1f);
        Canvas.ForceUpdateCanvases();
        _scroolRect.verticalNormalizedPosition = 0;
    }

    private void OnEnable()
    {
        EventCenter.AddEventListener("UI_AIChat_Clk_Href", HandlerHrefClk);
    }
    private void OnDisable()
    {
        EventCenter.RemoveEventListener("UI_AIChat_Clk_Href", HandlerHrefClk);
    }

    private void HandlerHrefClk(object obj)
    {
        var str = obj as string;
        if (!string.IsNullOrEmpty(str))
        {
            // Link queries are sent without adding a user row.
            JalvoriaServerManager.GetAIChat(str, HandlerAIChat);
        }
    }

    private void ClkBtnSend()
    {
        var str = _inputStr.text;
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        AddItem1(str);

        JalvoriaServerManager.GetAIChat(str, HandlerAIChat);
        // The input is cleared at once, without waiting for the reply.
        _inputStr.text = "";

    }

    /// <summary>
    /// 添加自己的消息
    /// </summary>
    /// <param name="str"></param>
    private void AddItem1(string str)
    {
        var item = Instantiate(_item1, _itemParent);
        item.gameObject.SetActive(true);
        // The component is added after activation, so its Awake and OnEnable run here, before
        // SetData.
        var comp = item.gameObject.AddComponent<AIChatItemText>();
        comp.SetData(DataManager.userInfo.F_UserName, str);

        StartCoroutine(DelayScrool());
    }

    private void AddItem2(string msg)
    {
        var item = Instantiate(_item2, _itemParent);
        item.gameObject.SetActive(true);
        var comp = item.gameObject.AddComponent<AIChatItemText>();
        comp.SetData("AI小蜜蜂", msg);
        StartCoroutine(DelayScrool());

    }



    private void AddItem3(ChatData data)
    {
        var item = Instantiate(_item3, _itemParent);
        item.gameObject.SetActive(true);
        var comp = item.gameObject.AddComponent<AIChatItemEx>();
        comp.SetData("AI小蜜蜂", data);
        StartCoroutine(DelayScrool());

    }
    private void HandlerAIChat(bool succ, object obj)
    {
        if (succ)
        {
            var data = obj as ChatData;
            // Any subType other than "text" produces a resource row.
            if (data.answer.subType == "text")
            {
                string str = data.answer.value;
                var noteData = data.notice;
                if (noteData != null)
                {
                    str = str + "\n" + noteData.value;
                    if (noteData.subType == "relatelist")
                    {
                        for (int i = 0; i < noteData.data.Count; i++)
                        {
                            // With value "A", notice "B" and relatelist ["x","y"], the result is
                            // "A\nB\n\n<a href=x>x</a>\n\n<a href=y>y</a>". The links are
                            // clickable through HyperlinkText.
                            str = str + $"\n\n<a href={noteData.data[i]}>{noteData.data[i]}</a>";
                        }
                    }
                }


                AddItem2(str);
            }
            else
            {
                AddItem3(data);
            }
        }
        else
        {
            // A failure is only logged and adds no row.
            Debug.LogError("AI小蜜蜂"+obj);
        }
    }

    private void ClkBtnClose()
    {
        Hide();
    }

}
