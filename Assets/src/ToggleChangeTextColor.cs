/*
 * Colors the Text on this object with one of two inspector colors whenever the Toggle on its
 * parent changes. The color is only set on a change, not at Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ToggleChangeTextColor : MonoBehaviour
{
    [SerializeField]
    Color ColIsOn;
    [SerializeField]
    Color ColIsOff;

    Text mText;

    Action ChangeTextColor;

    // Use this for initialization
    void Start()
    {
        mText = GetComponent<Text>();
        transform.parent.GetComponent<Toggle>().onValueChanged.AddListener(OnValueChange);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnValueChange(bool isOn)
    {
        mText.color = isOn ? ColIsOn : ColIsOff;
    }
}
