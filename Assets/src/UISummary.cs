/*
 * Shows the summary window; Show passes null to the base class whatever argument it is given.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UISummary : UIBase
{
    public const string NAME = "UISummary";

    public override void Show(object obj = null)
    {
        base.Show(null);
    }
    private void Start()
    {

    }

    private void Update()
    {

    }
}
