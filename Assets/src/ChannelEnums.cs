//通话房间(ChannelScene)用到的枚举

/// <summary>
/// TestHelloUnityVideo.mUserType of the expert side (1), whose marks are drawn in the other
/// side's scene and reach it back through that side's video.
/// </summary>
public enum USER
{
    Main = 1
}

/// <summary>
/// 用户类型, the same numbers as TestHome.app.mUserType: 0 streams (worker), 1 operates (expert).
/// </summary>
public enum UserType
{
    Normal = 0,
    Operator = 1
}

/// <summary>
/// 文件指令, the T of a file message on the data stream.
/// </summary>
public enum CommandCode
{
    UpLoadFile = 10,
    DownLoadFile = 11
}

/// <summary>
/// The state RemoteUIManager.ShowRemoteStateIcon shows; 0 is a file or picture shown on the remote side.
/// </summary>
public enum RemoteStateUIType
{
    FileSendState = 0
}

/// <summary>
/// 直播操作, codes for UserLoad.SendLiveMessByCode (its own 4 is leave).
/// </summary>
public enum LIVEOPTYPE
{
    LIVE_ALLOW_TALK = 1,
    LIVE_CANCEL_TALK = 2
}

/// <summary>
/// Keys of UIManagerOld.BtnEventDic; no button is registered by name in the code.
/// </summary>
public enum ButtonName
{
}
