/*
 * Named evaluation form; all behaviour comes from UIExpertEvaluateBase.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIExpertEvaluate : UIExpertEvaluateBase
{
    public const string NAME = "UIExpertEvaluate";
}
