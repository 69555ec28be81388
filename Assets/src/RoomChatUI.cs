/*
 * Chat tab of the room, built on ChatUIBase: it sends typed or system messages to the server and
 * shows incoming text and file messages. Sent text goes through ServerManager.SendTextAction; on
 * success the returned message id is sent via AgoraStreamMsg and the content is dispatched as
 * "Chat_SendMess". Incoming "Chat_SendMess" content with action type "012" becomes a chat line,
 * and "AgoraMess_11" notices with a file id are resolved through the server into image or PDF
 * items. Typed text that starts with a debug_ keyword also adds diagnostic lines.
 */
using UnityEngine;
using UnityEngine.UI;


public class RoomChatUI : ChatUIBase
{
    protected override void OnAwake()
    {
        EventCenter.AddEventListener("Chat_SendMess", GetCahtMess);
        EventCenter.AddEventListener("AgoraMess_11",GetFileMess);

        Debug.Log("OnAwake(RoomChatUI)");
    }

    private void OnDestroy()
    {
        EventCenter.RemoveEventListener("Chat_SendMess", GetCahtMess);
        EventCenter.RemoveEventListener("AgoraMess_11",GetFileMess);
    }

    /// <summary>
    /// A non-empty mess is sent as a system prompt: the user's current input is stashed, mess goes
    /// into the field and is sent under "系统提示", and the stash is restored after a successful send.
    /// For example, with "hi" typed, OnSendBtnClick("joined") sends "系统提示:joined" and then puts
    /// "hi" back.
    /// </summary>
    public override void OnSendBtnClick(string mess = "")
    {
        string selfMessage = "";//自己文本
        if (mess != "")
        {
            selfMessage = mInputField.text;
            mInputField.text = mess;
        }

        if (mInputField.text != "")
        {
            string name = mess == "" ? DataManager.userInfo.F_UserName : "系统提示";

            // The text is copied before the request because the success callback clears the field.
            string temp = mInputField.text;
            ServerManager.SendTextAction(name + ":" + mInputField.text, (bool res,object info) => 
            {
                if(res)
                {
                    ChatContent chat = info as ChatContent;
                    AgoraStreamMsg.GetInstance().SendTalkMess(chat.F_Id);

                    EventCenter.DispatchEvent("Chat_SendMess", chat);
                    mInputField.text = "";

                    if (selfMessage != "")//发送一次自己聊天信息
                    {
                        mInputField.text = selfMessage;
                    }
                }
                else
                {
                    // On failure the error text is shown as a system line and the field is left as
                    // it is.
                    AddChatItem(info.ToString(),"系统提示");
                }
            });

            // The debug check runs as soon as the request has been started, whatever the send
            // result turns out to be.
            CheckDebugMess(temp);
        }
    }

    public void AddChatUI(string name)
    {
        if (name == null)
        {
            name = DataManager.userInfo.F_UserName;
        }
    }

    void CheckDebugMess(string str)
    {
        // Splitting on ':' turns "debug_setrid:1234" into the keyword and the argument.
        string[] _temp = str.Split(':');
        string type = _temp[0];
        switch (type)
        {
            case "debug_uid":
                AddChatItem("Debug:uid="+Global.Ins.mUserId, "远端用户");
                break;
            case "debug_rid":
                AddChatItem("Debug:rid=" + TestHome.app.mUserSurface.GetUid(), "远端用户");
                break;
            case "debug_resetrid":
                TestHome.app.ResetUserVideo();
                AddChatItem("Debug:重置远端用户视频流" , "远端用户");
                break;
                case "debug_setrid":
                if (_temp.Length > 1)
                {
                    // Text after the colon that is not a valid uint makes uint.Parse throw.
                    uint id = uint.Parse(_temp[1]);
                    TestHome.app.mUserSurface.SetForUser(id);
                    TestHome.app.mRtcEngine.MuteRemoteVideoStream(id, false);
                }
                // The user video is reset even when no id was given.
                TestHome.app.ResetUserVideo();
                AddChatItem("Debug:设置远端用户视频流", "远端用户");
                break;
            case "debug_vlog":
                string remark = "";
                foreach (var item in Global.Ins.VideoLogList)
                {
                    remark += "\n" + item;
                }
                AddChatItem("Debug:设置远端视频状态记录："+ remark, "远端用户");
                break;
        }
    }

    void GetCahtMess(object obj)
    {
        ChatContent chat = obj as ChatContent;
        if(chat.F_ActionType == "012")
        {
            AddChatItem(chat.F_TextContent, "远端用户");
        }
    }

    /// <summary>
    /// Returns the last segment after '/', so "a/b/c.png" gives "c.png".
    /// </summary>
    string GetFileNameByUrl(string url)
    {
        string[] temp = url.Split('/');
        if(temp.Length == 0)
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

        // Notice code "002" maps to action "016" (image) and "005" to "014" (PDF); any other code
        // is ignored.
        if (mData.S == "002")
        {
            careaAction.F_ActionType = "016" ;
        }
        else if (mData.S == "005")
        {
            careaAction.F_ActionType = "014"; ;
        }
        else
        {
            return;
        }

        // The sender's name falls back to "远端用户" when its id is not in
        // RoomUserManager.UserNameDic.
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
                    // Every incoming image is added with false as the third argument, and a tip
                    // with the sender and file name follows.
                    AddImgItem(resource.F_TextContent, name,false);
                    //提示
                    EventCenter.DispatchEvent("RoomTips_ShowTips",new RoomTips(RoomTipsType.ChatTips,name+":"+ GetFileNameByUrl(resource.F_TextContent),false));
                }
                else if(mData.S == "005")
                {
                    AddPdfItem(resource.F_TextContent, name, false);
                    //提示
                    EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.ChatTips, name + ":" + GetFileNameByUrl(resource.F_TextContent),false));
                }
            }
            else
            {
                AddChatItem("文件(" + mData.F + ")接收失败" + data.ToString(),"系统提示");
            }
        });

    }
}
