/*
 * Shows an icon while the remote side is displaying a shared file, and lets the user ask for that
 * file to be closed. While the component is enabled it listens for two EventCenter events. The
 * file-type event records which kind of file is open and picks the sprite. The screen-flip event,
 * once its payload contains "Finish", allows the icon to appear. The icon only becomes visible
 * when a file type has arrived and the flip has finished, in either order. A click asks for
 * confirmation, sends the type's integer back to the remote side and hides the icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class RemoteIconControl : MonoBehaviour
{

    //true = 新消息来了 | false =新消息别看了
    private bool mIsNeedShowIcon = false;
    /// <summary>
    /// Used for Text and Trdata; Image and Pdf share mImgSprite.
    /// </summary>
    public Sprite mTextSprite;
    public Sprite mImgSprite;

    private Button IconBtn;
    private Image mIconImg;
    private SendFileType mCurrShowType;
    /// <summary>
    /// Labels for the confirmation prompt. None has no entry, which is why OnIconBtnClick returns
    /// before looking it up.
    /// </summary>
    Dictionary<SendFileType, string> mMessDic = new Dictionary<SendFileType, string>()
    {
        {SendFileType.Text,"聊天内容"},
        {SendFileType.Image,"图片"},
        {SendFileType.Pdf,"Pdf"},
        {SendFileType.Trdata,"实时工况"},
    };

    private enum SendFileType
    {
        /// <summary>
        /// These integers are parsed from the event payload and sent back unchanged by
        /// SendCloseRemoteFile, so they must match the numbering the remote side uses.
        /// </summary>
        None = 0, Image = 1, Text = 2, Pdf = 3, Trdata = 4
    }

    private void Awake()
    {
        InitData();
    }

    private void InitData()
    {
        IconBtn = GetComponent<Button>();
        mIconImg = GetComponent<Image>();
        // Hidden from the start until both a file type and a finished screen flip have been seen.
        mIconImg.enabled = false;
        IconBtn.onClick.AddListener(OnIconBtnClick);
    }

    private void OnEnable()
    {
        // Registered here and removed in OnDisable, so an inactive icon receives neither event.
        EventCenter.AddEventListener("Agora_SendFileType", GetSendFileMess);
        EventCenter.AddEventListener("Screen_Reversal", ScreenReversal);
    }

    private void OnDisable()
    {
        EventCenter.RemoveEventListener("Agora_SendFileType", GetSendFileMess);
        EventCenter.RemoveEventListener("Screen_Reversal", ScreenReversal);
    }

    private void OnIconBtnClick()
    {
        if (mCurrShowType == SendFileType.None)return;
        Confirm.Show("是否要关闭对方显示的" + mMessDic[mCurrShowType], (obj) =>
        {
            // Runs only when the user confirms. mCurrShowType is not reset, so a later click
            // prompts again for the same type.
            AgoraStreamMsg.GetInstance().SendCloseRemoteFile((int)mCurrShowType);
            mIconImg.enabled = false;
        }, null, null, "关闭", "取消");
    }


    private void GetSendFileMess(object obj)
    {
        // The payload is the type as a string, e.g. "1" becomes Image and selects mImgSprite. A
        // value outside 1–4 is stored but leaves the sprite unchanged.
        int t = int.Parse(obj as string);
        mCurrShowType = (SendFileType)t;
        switch (mCurrShowType)
        {
            case SendFileType.Image:
                mIconImg.sprite = mImgSprite;
                break;
            case SendFileType.Text:
                mIconImg.sprite = mTextSprite;
                break;
            case SendFileType.Pdf:
                mIconImg.sprite = mImgSprite;
                break;
            case SendFileType.Trdata:
                mIconImg.sprite = mTextSprite;
                break;
        }

        // The sprite is updated even before showing is allowed; ScreenReversal reveals it later.
        if (mIsNeedShowIcon)
        {
            mIconImg.enabled = true;
        }
    } //远程文件标记

    private void ScreenReversal(object obj)
    {
        string mark = obj as string;
        // Flip messages without "Finish" are ignored entirely.
        if (mark.Contains("Finish"))
        {
            mIsNeedShowIcon = true;
            // Covers a file type that arrived before the flip finished; it is shown now.
            if (mCurrShowType != SendFileType.None)
            {
                mIconImg.enabled = true;
            }

            //手机上左右翻转结束移动到指定位置
            if (DataManager.runPlatform == Platform.PHONE)
            {
                // Places the icon relative to the screen's top-right corner. On a 1080×1920 screen
                // this gives (930, 1720).
                transform.position = new Vector2(Screen.width - 150, Screen.height - 200);
            }
        }
    } //屏幕翻转通知
}
