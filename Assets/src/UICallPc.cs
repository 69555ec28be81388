/*
 * PC call window; NAME is its UIManager key, and all behaviour comes from UICallBase.
 */
using UnityEngine;

public class UICallPc : UICallBase
{
    public const string NAME = "UICallPc";
}
