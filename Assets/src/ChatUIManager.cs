/*
 * Handles sending and receiving for the chat panel. A send goes to ServerManager as "name:text".
 * On success, the id is relayed through AgoraStreamMsg and the content is dispatched locally as
 * "Chat_SendMess". Incoming "Chat_SendMess" content with action "012" becomes a chat item.
 * "AgoraMess_11" file notifications are fetched and shown as image or PDF items. Text starting
 * with a "debug_" command runs a local diagnostic after each send.
 */
using UnityEngine;

/// <summary>
/// 聊天UI管理器
/// </summary>
public class ChatUIManager : ChatUIBase
{
    private void OnEnable()
    {

        // This class also dispatches "Chat_SendMess" after its own sends, so those reach
        // GetCahtMess too and are filtered there by action type.
        EventCenter.AddEventListener("Chat_SendMess", GetCahtMess);

        EventCenter.AddEventListener("AgoraMess_11", GetFileMess);


    }
    private void OnDisable()
    {

        // Both listeners are removed here, matching the registrations in OnEnable.
        EventCenter.RemoveEventListener("Chat_SendMess", GetCahtMess);

        EventCenter.RemoveEventListener("AgoraMess_11", GetFileMess);

    }

    /// <summary>
    /// 点击发送按钮
    /// </summary>
    public override void OnSendBtnClick(string mess = "")
    {
        // When mess is given, the typed text is saved in draft and mess is sent through the input
        // field; the draft is restored only after a successful send.
        var draft = "";
        if (mess != "")
        {
            draft = mInputField.text;
            mInputField.text = mess;
        }


        if (mInputField.text != "")
        {
            // Text passed in as mess goes out under the "系统提示" name, and typed text under the
            // user's name.
            var name = mess == "" ? DataManager.userInfo.F_UserName : "系统提示";
            // Captured before the async call because a successful callback clears the input field.
            var sentText = mInputField.text;
            ServerManager.SendTextAction(name + ":" + mInputField.text, (res, info) =>
            {
                if (res)
                {
                    var chatCont = info as ChatContent;
                    AgoraStreamMsg.GetInstance().SendTalkMess(chatCont.F_Id);
                    EventCenter.DispatchEvent("Chat_SendMess", chatCont);
                    mInputField.text = "";
                    if (draft != "")
                    {
                        mInputField.text = draft;
                    }
                }
                else
                {
                    // On failure the reply's text is shown as a system item and the input field
                    // keeps its text.
                    AddChatItem(info.ToString(), "系统提示");
                }
            });

            // Runs right after the request, without waiting for the server. The check uses the
            // text without the name prefix, so typing "debug_uid" matches.
            CheckDebugMess(sentText);
        }
    }

    /// <summary>
    /// 添加聊天UI
    /// </summary>
    public void AddChatUI(string name)
    {
        if (name == null)
        {
            name = DataManager.userInfo.F_UserName;
        }
    }


    void CheckDebugMess(string str)
    {
        // Only the part before the first colon picks the command. For "debug_setrid:12345",
        // temp[0] is "debug_setrid" and temp[1] is "12345".
        var temp = str.Split(':');
        switch (temp[0])
        {

            case "debug_uid":
                AddChatItem("Debug:uid=" + Global.Ins.mUserId, "远端用户");
                break;


            case "debug_rid":
                AddChatItem("Debug:rid=" + TestHome.app.mUserSurface.GetUid(), "远端用户");
                break;


            case "debug_resetrid":

                TestHome.app.ResetUserVideo();

                AddChatItem("Debug:重置远端用户视频流", "远端用户");
                break;
            case "debug_setrid":

                if (temp.Length > 1)
                {
                    // The argument must parse as an unsigned integer.
                    uint uid = uint.Parse(temp[1]);
                    TestHome.app.mUserSurface.SetForUser(uid);
                    TestHome.app.mRtcEngine.MuteRemoteVideoStream(uid, false);
                }
                // Runs whether or not a uid was given.
                TestHome.app.ResetUserVideo();

                AddChatItem("Debug:设置远端用户视频流", "远端用户");
                break;



            case "debug_vlog":
                var str1 = "";
                foreach (var item in Global.Ins.VideoLogList)
                {
                    // Each log entry goes on its own line.
                    str1 += "\n" + item;
                }
                AddChatItem("Debug:设置远端视频状态记录：" + str1, "远端用户");
                break;
        }
    }

    void GetCahtMess(object obj)
    {
        var _data = obj as ChatContent;

        // Only action type "012" produces a chat item.
        if (_data.F_ActionType == "012")
        {
            AddChatItem(_data.F_TextContent, "远端用户");

        }
    }

    void GetFileMess(object obj)
    {
        var mData = obj as MesData;
        // Notifications without a file id are ignored.
        if (string.IsNullOrEmpty(mData.F))
        {
            return;
        }
        var content = new ChatContent() {
            F_FileId=mData.F,
        };
        // S "002" requests an image (action "016") and "005" a PDF (action "014"). Any other S
        // value is dropped.
        if (mData.S == "002")
        {
            content.F_ActionType = "016";
        }
        else if (mData.S == "005")
        {
            content.F_ActionType = "014";
        }
        else
        {
            return;
        }
       

        ServerManager.GetFileAction(content, (res, data) =>

        {
            if (res)
            {

                var _data = data as ChatContent;
                // The callback checks mData.S again to choose the item type.
                if (mData.S == "002")
                {

                    AddImgItem(_data.F_TextContent, "远端用户", true);
                }
                else if (mData.S == "005")
                {
                    AddPdfItem(_data.F_TextContent, "远端用户", true);
                    
                }
            }
            else
            {
                // The failure message includes the file id and the reply text.
                AddChatItem("文件("+ mData.F + ")接收失败"+data.ToString(), "系统提示");
            }

        });
    }

}
