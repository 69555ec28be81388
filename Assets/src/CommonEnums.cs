//两代客户端共用的枚举

/// <summary>
/// 运行平台: PHONE is the portrait phone layout, PC the landscape "Pc" screens.
/// </summary>
public enum Platform
{
    PHONE,
    PAD,
    PC,
    STANDALONE
}

/// <summary>
/// 触摸状态, the same values in the same order as CDrawLineForMessage.TOUCHTYPE.
/// </summary>
public enum TOUCHTYPE
{
    TOUCHDOWN,
    ONTOUCH,
    TOUCHUP,
    NONE
}

/// <summary>
/// 视频模式: the engineer sends his camera (Sender), the expert watches it (Recipient).
/// </summary>
public enum VideoMode
{
    Recipient,
    Sender
}

/// <summary>
/// 标注绘制模式: on the (frozen) screen, or in the scene. free is the frozen screen's free drawing, so the
/// Screen mode that SignControlManager sets is the free mode that RoomUserManager reads.
/// </summary>
public enum DrawMode
{
    Screen,
    scene,
    free = Screen
}

/// <summary>
/// 资源状态 (ResLoadManager).
/// </summary>
public enum ResStatus
{
    Unknown,
    Downloading,
    DownOk,
    DownError
}

/// <summary>
/// 资源类型: what a download hands back, a Sprite (Texture), a byte[] (Bytes) or a string (Text).
/// </summary>
public enum ResType
{
    Text,
    Texture,
    Bytes
}

/// <summary>
/// 文件浏览类型: knowledge base, video library, or the video library as a folder picker.
/// </summary>
public enum UIFileViewType
{
    ZhiShiKu,
    ShiPinKu,
    ShiPinKuFolder
}

/// <summary>
/// 房间提示类型.
/// </summary>
public enum RoomTipsType
{
    ChannelState,
    VideoSource,
    ChatTips
}

/// <summary>
/// 文件数据类型 (UIFileView).
/// </summary>
public enum FILEDATA_TYPE
{
    Unknown,
    Folder,
    Pdf,
    Jpg,
    Png,
    Video
}

/// <summary>
/// AR支持状态.
/// </summary>
public enum ARSupportState
{
    Unknow,
    Unsupported,
    NeedsInstall,
    Ready
}
