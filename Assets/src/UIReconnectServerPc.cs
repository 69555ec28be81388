/// <summary>
/// PC variant of the reconnect prompt; it inherits all the countdown behaviour and only adds its
/// NAME constant.
/// </summary>
public class UIReconnectServerPc : UIReconnectServerBase
{
    public const string NAME = "UIReconnectServerPc";
}
