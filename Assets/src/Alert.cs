/*
 * Shows a modal message box. Awake caches its parts in static fields, so the static Show works
 * from anywhere once an Alert has woken. Show sets the text and stores one callback, and the
 * button hides the box and then runs that callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


/// 功能：
///		提示框
/// 时间：
///		2018-10-11

public class Alert : MonoBehaviour
{
    static GameObject _go;
    void Awake()
    {
        _go = TransformEx.FindInChildren(transform, "Go").gameObject;
        _text = TransformEx.FindInChildren(transform, "Tip").GetComponent<Text>();
        _btn = TransformEx.FindInChildren(transform, "Button").GetComponent<Button>();
        _btn.onClick.AddListener(ClkBtn);
        _btn.GetComponent<Image>().color =    Color.white;
        _btn.GetComponentInChildren<Text>(true).color = Color.black;
        _text.transform.parent.GetComponent<Image>().color = Color.white;
        _text.color =    Color.black;
    }

    static Text _text;
    static Button _btn;
    static Action _callback;
    /// <summary>
    /// The box is hidden before the callback runs, so the callback can call Show again to open a
    /// new message.
    /// </summary>
    void ClkBtn()
    {
        _go.SetActive(false);
        if (_callback != null)
        {
            _callback();
        }
    }

    /// <summary>
    /// 显示回调
    /// </summary>
    public static void Show(string str,Action callback=null)
    {
        _callback = callback;

        _go.SetActive(true);
        _text.text = str;
    }
}
