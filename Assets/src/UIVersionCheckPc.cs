/*
 * The same behaviour as UIVersionCheckBase, exposed under a separate panel NAME.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIVersionCheckPc : UIVersionCheckBase
{
    public const string NAME = "UIVersionCheckPc";
}
