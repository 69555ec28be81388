using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// 功能：
///		提示条 (the first scene's "Tips" view: a panel "Go" with a Text "Tip")

public class Tips : MonoBehaviour
{
    /// <summary>
    /// Like Alert: static fields point at the last instance that ran Awake.
    /// </summary>
    static Tips _ins;
    static GameObject _go;
    static Text _text;

    void Awake()
    {
        _ins = this;
        _go = TransformEx.FindInChildren(transform, "Go").gameObject;
        _text = TransformEx.FindInChildren(transform, "Tip").GetComponent<Text>();
        _go.SetActive(false);
    }

    /// <summary>
    /// 显示提示: hides itself after time seconds and then calls onEnd; a negative time keeps it up
    /// until Hide. A new Show replaces the one still up (and its onEnd).
    /// </summary>
    public static void Show(string msg, float time = 2, Action onEnd = null)
    {
        if (_ins == null)
        {
            // No view: the tip goes to the log, and onEnd runs at once so a flow waiting on it goes on.
            Debug.Log("Tips: " + msg);
            if (onEnd != null)
            {
                onEnd();
            }
            return;
        }
        _ins.StopAllCoroutines();
        _go.SetActive(true);
        _text.text = msg;
        if (time >= 0)
        {
            _ins.StartCoroutine(HideLater(time, onEnd));
        }
    }

    /// <summary>
    /// 隐藏提示. A flow waiting on the tip's onEnd still goes on when its time is up.
    /// </summary>
    public static void Hide()
    {
        if (_ins == null)
        {
            return;
        }
        _go.SetActive(false);
    }

    static IEnumerator HideLater(float time, Action onEnd)
    {
        yield return new WaitForSeconds(time);
        _go.SetActive(false);
        if (onEnd != null)
        {
            onEnd();
        }
    }
}
