/*
 * Writes string item data into the first child Text. SetData fetches that Text itself if Awake has
 * not run yet, and data that is not a string is assigned as null.
 */
using UnityEngine;
using UnityEngine.UI;

public class OneTextItemRenderer : UIListItemRenderer
{
    Text _text1;

    private void Awake()
    {
        _text1 = transform.GetComponentInChildren<Text>();
    }

    public override void SetData(object data)
    {
        base.SetData(data);
        if (_text1 == null)
        {
            _text1 = transform.GetComponentInChildren<Text>();
        }
        _text1.text = data as string;
    }
}
