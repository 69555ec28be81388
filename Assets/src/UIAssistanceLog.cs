/*
 * Names the assistance log panel, inheriting all its behaviour unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIAssistanceLog : UIassistanceLogBase
{
    public const string NAME = "UIAssistanceLog";
   
}
