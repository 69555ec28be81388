/*
 * Fills the Text1 and Text2 labels, found in Awake, from the first two entries of a List<string>.
 * SetData needs a list holding at least two strings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TwoTextItemRenderer : UIListItemRenderer
{
    Text _text1;
    Text _text2;

    private void Awake()
    {
        _text1 = transform.FindInChildren("Text1").GetComponent<Text>();
        _text2 = transform.FindInChildren("Text2").GetComponent<Text>();
    }

    public override void SetData(object data)
    {
        base.SetData(data);
        List<string> datum = data as List<string>;
        _text1.text = datum[0];
        _text2.text = datum[1];
    }
}
