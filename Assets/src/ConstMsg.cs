/*
 * Declares string keys that name messages or events passed between parts of the app, grouped by
 * feature such as address-book search, video calls, screenshots, screen handling and room
 * invitations, plus a small ShotsInfo holder for a captured texture and its integer id. Every key
 * is a const, so its value is copied into each caller at compile time; senders and listeners match
 * only by the string value, which is why each value here must stay distinct. UnityEngine is
 * imported for the Texture2D field.
 */
using UnityEngine;

public class ConstMsg {
    #region AIChat
    /// <summary>
    /// The value equals the constant's name; any new key added in this region should keep its value
    /// unique across the whole class, not just within the region.
    /// </summary>
    public const string UI_AIChat_Clk_Href = "UI_AIChat_Clk_Href";
    #endregion
    #region 全国通讯录搜索
    public const string UI_PcTxl_Show_PanelListCompany = "UI_PcTxl_Show_PanelListCompany";//全国通讯录-搜索输入时
    public const string UI_PcTxl_Show_PanelSearchResultName = "UI_PcTxl_Show_PanelSearchResultName";//全国通讯录-显示首字母搜索时的名字结果
    public const string UI_PcTxl_Show_PanelSearchResult = "UI_PcTxl_Show_PanelSearchResult";//全国通讯录-显示搜索结果页
    #endregion
    public const string EVI_TOKEN_REFRESH = "EVI_TOKEN_REFRESH";//刷新鉴权token
    public const string Select_Video_Upload_Folder = "Select_Video_Upload_Folder";//视频上传选择文件夹
    public const string VersionCheck_Complete = "VersionCheck_Complete";//版本检测完毕
    public const string UploadVideo_To_Jalvoria_Result = "UploadVideo_To_Jalvoria_Result";//视频上传到SANY结果
    public const string UploadVideo_To_Jalvoria_Progress = "UploadVideo_To_Jalvoria_Progress";//视频上传到SANY进度
    public const string EvaluateScore_rslt = "EvaluateScore_rslt";//提交服务评价
    public const string RefreshUIassistanceLogBase = "RefreshUIassistanceLogBase";//刷新求助日期通知
    public const string DicSearch_Change = "DicSearch_Change";
    public const string UIStandardCheck_Check_SelectItem = "UIStandardCheck_Check_SelectItem";
    public const string UIStandardCheck_Check_RefreshItem = "UIStandardCheck_Check_RefreshItem";
    public const string Refresh_Common_Data = "Refresh_Common_Data";
    public const string Refresh_UserList_Txl = "Refresh_UserList_Txl";
    public const string Refresh_UserList_PublishHelpMsg = "Refresh_UserList_PublishHelpMsg";
    public const string Refresh_UserList_CanHelpOthers = "Refresh_UserList_CanHelpOthers";
    public const string Msg_Other_Cancle_Call = "Msg_Other_Cancle_Call";//对方取消呼叫
    public const string Refresh_UIFileView_Folder = "Refresh_UIFileView_Folder";
    public const string UIStandardCheckSelectType = "UIStandardCheckSelectType";
    public const string Refresh_JiaGuaDingDan = "Refresh_JiaGuaDingDan";
    public const string UIJiaGuaDingDan_ChangeOrderStatus = "UIJiaGuaDingDan_ChangeOrderStatus";
    public const string Notify_ExpertList_ChangeSize = "Notify_ExpertList_ChangeSize";
    /// <summary>
    /// Listeners match on the value text, which is not spelled the same as the constant name, so
    /// refer to this constant rather than typing the string.
    /// </summary>
    public const string Refresh_SearchCondition = "Refres_SearchCondition";
    #region Agora
    public const string Agora_AllUserIsLeave = "Agora_AllUserIsLeave";//为所有人都退出状态的通知
    public const string Agora_OnJoinChannelSuccess = "Agora_OnJoinChannelSuccess";
    public const string Agora_OnUserJoin = "Agora_OnUserJoin";
    public const string Agora_OnUserLeave = "Agora_OnUserLeave";
    public const string Agora_OnRemoteVideoChange = "Agora_OnRemoteVideoChange";
    public const string Agora_NeedShowOwnView = "Agora_NeedShowOwnView";
    public const string Agora_OnUserMuteVideo = "Agora_OnUserMuteVideo";
    public const string Agora_AddRemoteView = "Agora_AddRemoteView";
    public const string Agora_SendFileType = "Agora_SendFileType";
    #endregion
    public const string Sign_SwitchARMode = "Sign_SwitchARMode";
    public const string Sign_SwitchARUI = "Sign_SwitchARUI";
    public const string Sign_SwitchDrawMode = "Sign_SwitchDrawMode";
    public const string Sign_SetToolMode = "Sign_SetToolMode";
    public const string Sign_UpdataScreenRoot = "Sign_UpdataScreenRoot";
    #region 截图

    public const string Shots_Finish = "Shots_Finish";
    #endregion
    public const string Chat_SendMess = "Chat_SendMess";//发送消息

    #region 屏幕处理
    public const string Screen_Reversal = "Screen_Reversal";//截图反转
    public const string Screen_ToFull = "Screen_ToFull";//转全屏


    public const string Screen_ToFullFinish = "Screen_ToFullFinish";//转全屏结束


    #endregion
    #region 房间提示
    public const string RoomTips_ShowTips = "RoomTips_ShowTips";//显示提示
    #endregion
    #region 房间邀请
    public const string RoomUser_Invitation = "RoomUser_Invitation";
    public const string RoomInvitation_Start = "RoomInvitation_Start";//开启邀请列表
    #endregion

}

/// <summary>
/// Plain data holder with public mutable fields and no constructor logic, so both fields start as
/// null and zero until they are set.
/// </summary>
public class ShotsInfo
{
    /// <summary>
    /// This field only references a Unity texture object; nothing here creates or releases it.
    /// </summary>
    public Texture2D ShotsTex; 
    /// <summary>
    /// Defaults to zero when not assigned, so a zero value cannot by itself tell an unset id apart
    /// from a real one.
    /// </summary>
    public int ShotsID;
}
