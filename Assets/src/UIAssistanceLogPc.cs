/*
 * Assistance log window; its behaviour is inherited unchanged from UIassistanceLogBase.
 */
using UnityEngine;

public class UIAssistanceLogPc :  UIassistanceLogBase
{
    public const string NAME = "UIAssistanceLogPc";
}
