/*
 * Drives a chat panel with an assistant: each message the user sends is shown as an image or PDF
 * item when it looks like a link to one, then forwarded to the server, and the server's reply is
 * added as a text or image item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class AIChatUIManager : ChatUIBase
{
    private List<string> AIStrList = new List<string>();
    Dictionary<string, bool> mImgType = new Dictionary<string, bool>();
    public Action LogoutAct;
    protected override void OnAwake()
    {
        Debug.Log("AI小蜜蜂");
        InitUI();
        // Keys are compared case-sensitively, so only the lower-case "jpg" and "png" extensions
        // are recognised as images.
        mImgType = new Dictionary<string, bool>()
        {
            {"jpg",true },
            {"png",true },
        };
    }

    private void InitUI()
    {
        transform.Find("UPUI/Close").GetComponent<Button>().onClick.AddListener(delegate
        {
            LogoutAct();
        });
        AIStrList.Add("我不知道你在说什么？");
        AIStrList.Add("哈哈哈哈哈哈！");
        AIStrList.Add("2333");
        AIStrList.Add("666");
        AIStrList.Add("请检查网络连接");
        AIStrList.Add("大声点听不清");
        AIStrList.Add("好的");
        AIStrList.Add("是这样的");
        AIStrList.Add("请再描述清楚一些");
        AIStrList.Add("我是AI小蜜蜂");
    }
    protected override void AfterSend(string mess="")
    {
        Debug.Log(mess);
        UnityEngine.Random.Range(0, 10);
        var contents = mess.Split('/');
        var strs = mess.Split('.');
        if (contents.Length > 0 && contents[0].Contains("http") && strs.Length > 0)
        {
            if (mImgType.ContainsKey(strs[strs.Length - 1]))
            {
                AddImgItem(mess, "AI小蜜蜂", false);
            }
            else if (strs[strs.Length - 1].Contains("pdf"))
            {
                AddPdfItem(mess, "AI小蜜蜂", true);
            }
        }
        // The server request runs for every message, link or not; replies whose subType is neither
        // "text" nor "text-te-pic" add nothing.
        SYServerManager.Ins.GetAIChat(mess, (RequestData<ChatData> chat) =>
        {
            string t_content = chat.data.answer.value;
            switch (chat.data.answer.subType)
            {
                case "text":
                    AddChatItem(t_content, "AI小蜜蜂");
                    break;
                case "text-te-pic":
                    AddImgItem(t_content, "AI小蜜蜂", true);
                    break;
                default:
                    break;
            }
        });

    }
}
