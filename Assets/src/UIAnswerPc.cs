/*
 * Names the PC variant of the answer panel, inheriting all its behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAnswerPc : UIAnswerBase
{
    public const string NAME = "UIAnswerPc";
}
