/*
 * Call window; NAME is the key UIManager.Show uses, and all behaviour comes from UICallBase.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICall : UICallBase
{
    public const string NAME = "UICall";

}
