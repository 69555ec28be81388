using System;
using UnityEngine;
using UnityEngine.UI;

/// 功能：
///		确认框 (the first scene's "Confirm" view: a panel "Go" with a Text "Tip" and the buttons
///		"BtnConfirm" and "BtnCancel", each with a Text child)

public class Confirm : MonoBehaviour
{
    /// <summary>
    /// Like Alert: static fields point at the last instance that ran Awake.
    /// </summary>
    static Confirm _ins;
    static GameObject _go;
    static Text _text;
    static Button _btnConfirm;
    static Button _btnCancel;
    static Action<object> _onConfirm;
    static Action _onCancel;
    static object _data;

    void Awake()
    {
        _ins = this;
        _go = TransformEx.FindInChildren(transform, "Go").gameObject;
        _text = TransformEx.FindInChildren(transform, "Tip").GetComponent<Text>();
        _btnConfirm = TransformEx.FindInChildren(transform, "BtnConfirm").GetComponent<Button>();
        _btnCancel = TransformEx.FindInChildren(transform, "BtnCancel").GetComponent<Button>();
        _btnConfirm.onClick.AddListener(ClkBtnConfirm);
        _btnCancel.onClick.AddListener(ClkBtnCancel);
        _go.SetActive(false);
    }

    /// <summary>
    /// 显示确认框: confirming calls onConfirm(data), cancelling calls onCancel. A new Show replaces
    /// the callbacks of one still open.
    /// </summary>
    public static void Show(string msg, Action<object> onConfirm, object data = null, Action onCancel = null, string btnConfirmText = "确定", string btnCancelText = "取消")
    {
        if (_ins == null)
        {
            Debug.LogWarning("Confirm: no view: " + msg);
            return;
        }
        _onConfirm = onConfirm;
        _onCancel = onCancel;
        _data = data;
        _text.text = msg;
        _btnConfirm.GetComponentInChildren<Text>(true).text = btnConfirmText;
        _btnCancel.GetComponentInChildren<Text>(true).text = btnCancelText;
        _go.SetActive(true);
    }

    // Both buttons hide before the callback, so the callback can call Show again.
    void ClkBtnConfirm()
    {
        _go.SetActive(false);
        if (_onConfirm != null)
        {
            _onConfirm(_data);
        }
    }

    void ClkBtnCancel()
    {
        _go.SetActive(false);
        if (_onCancel != null)
        {
            _onCancel();
        }
    }
}
