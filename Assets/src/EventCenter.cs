/*
 * A global publish-subscribe hub keyed by string. Listeners are kept in a static list per message,
 * and when that message is dispatched they are called in registration order with one object
 * argument.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// 功能：
///		事件派送中心
/// 时间：
///		2018-10-11

public class EventCenter : MonoBehaviour
{
    private static Dictionary<string, List<Action<object>>> _dic = new Dictionary<string, List<Action<object>>>();

    /// <summary>
    /// 添加事件侦听
    /// </summary>
    public static void AddEventListener(string msg, Action<object> callbackAction)
    {
        List<Action<object>> list;
        _dic.TryGetValue(msg, out list);
        if (list == null)
        {
            list = new List<Action<object>>();
            _dic.Add(msg, list);
        }
        // Duplicates are kept, so a delegate added twice runs twice per dispatch.
        list.Add(callbackAction);
    }

    /// <summary>
    /// 移除事件侦听
    /// </summary>
    public static void RemoveEventListener(string msg, Action<object> callbackAction)
    {
        List<Action<object>> list;
        _dic.TryGetValue(msg, out list);
        if (list == null)
        {
            return;
        }

        // Removes only the first matching entry; the list stays in the dictionary even when it
        // becomes empty.
        list.Remove(callbackAction);
    }

    /// <summary>
    /// 派送事件
    /// </summary>
    public static void DispatchEvent(string msg, object obj = null)
    {
        List<Action<object>> list;
        _dic.TryGetValue(msg, out list);
        if (list == null)
        {
            return;
        }

        // Count is read on every pass, so a listener added during dispatch is also called in the
        // same dispatch.
        for (int i = 0; i < list.Count; i++)
        {
            list[i](obj);
        }
    }
}
