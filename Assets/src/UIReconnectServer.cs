/*
 * Gives the base reconnect dialog its own NAME constant, which hides the base constant through
 * new.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UIReconnectServer : UIReconnectServerBase
{
    public new const string NAME = "UIReconnectServer";
}
