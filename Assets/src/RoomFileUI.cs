/*
 * File tab of the room. It listens for "AgoraMess_11" and, for an image ("002") or PDF ("005")
 * notice that carries a file id, asks the server for the file entry, adds it to the list and
 * dispatches a chat tip naming the sender and the file. A failed request is reported as a system
 * line.
 */
using UnityEngine;
using UnityEngine.UI;


public class RoomFileUI : ChatUIBase
{
    protected override void OnAwake()
    {
        EventCenter.AddEventListener("AgoraMess_11", GetFileMess);
        Debug.Log("OnAwake(RoomFileUI)");
    }

    private void OnDestroy()
    {
        EventCenter.RemoveEventListener("AgoraMess_11", GetFileMess);
    }

    /// <summary>
    /// Returns the last segment after '/', so "x/y/doc.pdf" gives "doc.pdf".
    /// </summary>
    string GetFileNameByUrl(string url)
    {
        string[] temp = url.Split('/');
        if (temp.Length == 0)
        {
            return "文件";
        }
        else
        {
            return temp[temp.Length - 1];
        }
    }

    void GetFileMess(object obj)
    {
        MesData mData = obj as MesData;
        if (string.IsNullOrEmpty(mData.F))
        {
            return;
        }

        ChatContent careaAction = new ChatContent();
        careaAction.F_FileId = mData.F;

        // Other notice codes return before any request is made.
        if (mData.S == "002")
        {
            careaAction.F_ActionType = "016";
        }
        else if (mData.S == "005")
        {
            careaAction.F_ActionType = "014"; ;
        }
        else
        {
            return;
        }

        string name = "远端用户";
        if (RoomUserManager.UserNameDic.ContainsKey(mData.userId))
        {
            name = RoomUserManager.UserNameDic[mData.userId];
        }

        ServerManager.GetFileAction(careaAction, (bool res, object data) =>
        {
            if (res)
            {
                ChatContent resource = data as ChatContent;
                //检查类型
                if (mData.S == "002")
                {
                    // The third argument is true only when the sender id is non-zero, and the name
                    // falls back to "远端用户" for ids not in UserNameDic.
                    AddImgItem(resource.F_TextContent, name,mData.userId != 0);
                    //提示
                    EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.ChatTips, name + ":" + GetFileNameByUrl(resource.F_TextContent), false));
                }
                else if (mData.S == "005")
                {
                    AddPdfItem(resource.F_TextContent, name, mData.userId != 0);
                    //提示
                    EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.ChatTips, name + ":" + GetFileNameByUrl(resource.F_TextContent), false));
                }
            }
            else
            {
                AddChatItem("文件(" + mData.F + ")接收失败" + data.ToString(), "系统提示");
            }
        });

    }
}
