/*
 * Gives the shared user-details panel the name UISeeUserInfo; its behaviour is inherited from
 * UISeeUserInfoBase.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UISeeUserInfo : UISeeUserInfoBase
{
    public const string NAME = "UISeeUserInfo";
}
