/*
 * A screen with no behavior of its own beyond UIBase, opened under NAME.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextYSZC : UIBase
{
    public const string NAME = "UITextYSZC";
}
