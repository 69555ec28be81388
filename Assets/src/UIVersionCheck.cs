/*
 * Version-check panel under its own NAME; all behaviour comes from UIVersionCheckBase.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UIVersionCheck : UIVersionCheckBase
{
    public const string NAME = "UIVersionCheck";
}
