/*
 * Declares UIAnswer, which adds only a NAME constant to UIAnswerBase.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAnswer : UIAnswerBase
{
    public const string NAME = "UIAnswer";
}
