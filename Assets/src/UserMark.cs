/// <summary>
/// Maps user presence states to single-digit string codes, "0" through "7", which are compared as
/// strings rather than numbers.
/// </summary>
public class UserMark
{
    public const string OutLine = "0";//离线
    public const string Free = "1";//空闲
    public const string Calling = "2";//发起呼叫
    public const string BeCalled = "3";//被呼叫
    public const string InRoom = "4";//在房间内

    //安灯新增
    public const string BeCalled_Invite = "5";//被邀请为远程协作者
    public const string FaQiQiangDan = "6";
    public const string InRoom_QiangDan = "7";

}
