/*
 * Named variant of UIExpertEvaluateBase that adds only its NAME.
 */
using UnityEngine;

public class UIExpertEvaluatePc : UIExpertEvaluateBase
{
    public const string NAME = "UIExpertEvaluatePc";
}
