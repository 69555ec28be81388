/*
 * Gives the shared user-details panel the name UISeeUserInfoPc; its behaviour is inherited from
 * UISeeUserInfoBase.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UISeeUserInfoPc : UISeeUserInfoBase
{
    public const string NAME = "UISeeUserInfoPc";
}
