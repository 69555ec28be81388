/*
 * Shows the room's one-line tip bar, the video source label and a temporary channel-state banner,
 * and opens the chat panel on click. While enabled it listens to three events: "AgoraMess_16" ids
 * are resolved to text through the server and dispatched as "Chat_SendMess", "Chat_SendMess"
 * content with action "012" updates the tip, and "RoomTips_ShowTips" is routed by tip type. Awake
 * activates the chat panel found under the same parent.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RoomTipsUI : MonoBehaviour
{
    Button mShowChatUIBtn;
    Text mTipsText;
    RoomChatUIManager mChatUI;
    Button mOpenBtn;

    bool mNeedShowChannnelState = false;
    GameObject mChannnelState;
    Text mChannelStateTips;
    Text mVideoSource;

    void Awake ()
    {
        mShowChatUIBtn = transform.Find("Tips").GetComponent<Button>();
        mTipsText = transform.Find("Tips/Text").GetComponent<Text>();
        // Passing true includes inactive objects, so the chat panel is found even while it is
        // hidden.
        mChatUI = transform.parent.GetComponentInChildren<RoomChatUIManager>(true);
        mShowChatUIBtn.onClick.AddListener(ShowChatUI);
        mChatUI.gameObject.SetActive(true);

        mVideoSource = transform.Find("VideoSource").GetComponent<Text>();
        mChannnelState = transform.Find("StateTips").gameObject;
        mChannelStateTips = transform.Find("StateTips/Text").GetComponent<Text>();
        mChannnelState.SetActive(false);

        mOpenBtn = transform.Find("Tips/Open").GetComponent<Button>();
        mOpenBtn.onClick.AddListener(OnOpenBtnClick);
    }
    private void OnEnable()
    {
        EventCenter.AddEventListener("AgoraMess_16", GetCahtID);
        EventCenter.AddEventListener("Chat_SendMess", GetCahtMess);
        EventCenter.AddEventListener("RoomTips_ShowTips", GetRoomTips);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("AgoraMess_16", GetCahtID);
        EventCenter.RemoveEventListener("Chat_SendMess", GetCahtMess);
        EventCenter.RemoveEventListener("RoomTips_ShowTips", GetRoomTips);
    }

    void OnOpenBtnClick()
    {
        // The Open button opens the chat on tab index 2, while the tip bar opens it on tab 0.
        mChatUI.Show(2);
    }

    /// <summary>
    /// Showing takes effect at once, but hiding waits one second and is skipped if a later call set
    /// the flag back to true. For example, hide at 0 s and show at 0.5 s leave the banner visible.
    /// </summary>
    IEnumerator ShowChannelState(bool active,string text)
    {
        mNeedShowChannnelState = active;
        // Empty text keeps the banner's previous text.
        if (!string.IsNullOrEmpty(text))
        {
            mChannelStateTips.text = text;
        }
        
        if (mNeedShowChannnelState)
        {
            mChannnelState.SetActive(true);
        }
        else
        {
            yield return new WaitForSeconds(1);
            if (!mNeedShowChannnelState)
            {
                mChannnelState.SetActive(false);
            }
        }
    }

    void ShowVideoSource(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            mVideoSource.text = "视频源："+name;
        }
    }

    public void ShowTips(string str)
    {
        if (!string.IsNullOrEmpty(str))
        {
            mTipsText.text = str;
        }
    }

    void ShowChatUI()
    {
        mChatUI.Show();
    }

    void GetCahtMess(object obj)
    {
        ChatContent chat = obj as ChatContent;
        if (chat.F_ActionType == "012")
        {
            ShowTips(chat.F_TextContent);
        }
    }

    void GetCahtID(object obj)
    {
        MesData data = obj as MesData;
        ServerManager.GetTextAction(data.F,(bool res,object info)=> 
        {
            if (res)
            {
                ChatContent chat = info as ChatContent;
                // This object also listens to "Chat_SendMess", so fetched text reaches its own tip
                // bar through GetCahtMess.
                EventCenter.DispatchEvent("Chat_SendMess", chat);
            }
            // Runs for both outcomes, so a failed request is logged too.
            Debug.Log("请求文本信息：" + JsonUtility.ToJson(info));
        }); 
    }

    //提示事件
    void GetRoomTips(object obj)
    {
        RoomTips tip = obj as RoomTips;
        switch (tip.Type)
        {
            case RoomTipsType.VideoSource:
                ShowVideoSource(tip.Content);
                break;
            case RoomTipsType.ChannelState:
                StartCoroutine(ShowChannelState(tip.Active, tip.Content));
                break;
            case RoomTipsType.ChatTips:
                ShowTips(tip.Content);
                break;
        }
    }
}
