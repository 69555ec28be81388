/// <summary>
/// String codes for conversation actions: starting, cancelling, refusing and accepting calls,
/// preemptions and invites, leaving a room, and exchanging text, files, images, static marks and
/// realtime status. Each send or share code is followed by the code for its receive or get side,
/// and all codes are three-digit numeric strings.
/// </summary>
public static class ConversationActionType
{
    public static string StartCall = "001";//发起呼叫
    public static string StartPreempt = "002";//发起抢占
    public static string StartInvite = "003";//发起邀约

    public static string CancelCall = "004";//取消呼叫
    public static string CancelPreempt = "005";//取消抢占
    public static string CancelInvite = "006";//取消邀约

    public static string RefuseCall = "007";//拒绝呼叫
    public static string RefuseInvite = "008";//拒绝邀约

    public static string AcceptCall = "009";//接受呼叫
    public static string AcceptInvite = "010";//接受邀约

    public static string ExitRoom = "011";//退出房间

    public static string SendText = "012";
    public static string RecvText = "013";

    public static string ShareFile = "014";
    public static string GetFile = "015";

    public static string ShareImage = "016";
    public static string GetImage = "017";

    public static string ShareStaticMark = "018";
    public static string GetStaticMark = "019";

    public static string ShareRealtimeStatus = "020";
    public static string GetRealtimeStatus = "021";
}
