/*
 * Caches downloads by path on top of DownloadManager. LoadRes registers the caller's callback
 * under the path and starts a download only for a path not yet known. DownloadOk stores the
 * result, calls every waiting callback once and clears them, and drops failed entries so that a
 * later LoadRes retries. Progress and status can be polled by path in the meantime.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 单个资源对象信息
/// </summary>
public class ResFile
{
    /// <summary>
    /// 原始路径
    /// </summary>
    public string path;

    /// <summary>
    /// 状态
    /// </summary>
    public ResStatus statues;

    /// <summary>
    /// 资源
    /// </summary>
    public object obj;

    /// <summary>
    /// 百分比
    /// </summary>
    public float progress;

    /// <summary>
    /// 是否成功
    /// </summary>
    public bool succ;
}

/// <summary>
/// 处理资源的下载(可缓存）
/// </summary>
public class ResLoadManager : MonoBehaviour
{
    /// <summary>
    /// 委托挂载
    /// </summary>
    static Dictionary<string, List<Action<bool, object>>> _dic = new Dictionary<string, List<Action<bool, object>>>();

    /// <summary>
    /// 存放已下载好的资源
    /// </summary>
    static Dictionary<string, ResFile> _dicRes = new Dictionary<string, ResFile>();

    /// <summary>
    /// 获取下载单个资源，可获取已下载的
    /// </summary>
    public static ResFile GetResFile(string path)
    {
        ResFile rr;
        if (_dicRes.TryGetValue(path, out rr))
        {
            return rr;
        }

        return null;
    }

    /// <summary>
    /// 获取下载单个资源状态
    /// </summary>
    public static ResStatus GetResStatus(string path)
    {
        ResFile rr;
        if (_dicRes.TryGetValue(path, out rr))
        {
            return rr.statues;
        }

        return ResStatus.Unknown;
    }

    /// <summary>
    /// 下载单个资源 回调结果 
    /// </summary>
    public static void LoadRes(string path, Action<bool, object> callback, ResType type)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        // The callback is registered before any check, so a caller asking while the path is
        // downloading simply waits. Two LoadRes calls for one path send one request, and both
        // callbacks get the same object.
        AddEventListener(path, callback);

        if (_dicRes.ContainsKey(path))
        {
            ResFile rr = _dicRes[path];
            //已下载完成
            if (rr.statues == ResStatus.DownOk)
            {
                // On a cached hit, the callback runs immediately, before LoadRes returns.
                DispatchEvent(path, true, rr.obj);
                return;
            }
        }
        else
        {
            ResFile rr = new ResFile();
            rr.statues = ResStatus.Downloading;
            rr.path = path;
            rr.succ = false;
            rr.progress = 0;
            _dicRes.Add(path, rr);
            // The type matters only on this call; later calls for the same path reuse whatever
            // this download produced.
            DownloadManager.DownLoad(path, DownloadOk, type, DownloadProgress);
        }
    }

    /// <summary>
    /// 获取资源下载进度
    /// </summary>
    public static float GetProgress(string path)
    {
        ResFile rr;
        if (_dicRes.TryGetValue(path, out rr))
        {
            return rr.progress;
        }

        return 0;
    }

    /// <summary>
    /// 资源下载成功
    /// </summary>
    static void DownloadOk(bool succ, string url, object obj)
    {
        ResFile rr = _dicRes[url];
        if (succ)
        {
            rr.statues = ResStatus.DownOk;
        }
        else
        {
            rr.statues = ResStatus.DownError;
        }
        rr.succ = succ;
        rr.obj = obj;
        rr.progress = 1;
        // On failure, obj is the DownloadFile from DownloadManager. The entry is removed
        // afterwards so that the path can be loaded again.
        DispatchEvent(url, succ, rr.obj);

        if (!succ)
        {
            _dicRes.Remove(url);
        }
    }

    static void DownloadProgress(string url, float f)
    {
        // The entry exists here because LoadRes adds it before starting the download and removes
        // it only after the final callback.
        _dicRes[url].progress = f;
    }

    /// <summary>
    /// 停止下载
    /// </summary>
    public static void StopLoadRes(string path, Action<bool, object> callback = null)
    {
        // Without a callback, every callback waiting for the path is dropped.
        if (callback == null) { _dic.Remove(path); return; }
        // Removes only one matching registration; the download itself keeps running and still
        // fills the cache.
        RemoveEventListener(path, callback);
    }

    #region 事件中心
    /// <summary>
    /// 添加事件侦听
    /// </summary>
    static void AddEventListener(string msg, Action<bool, object> callbackAction)
    {
        List<Action<bool, object>> list;
        _dic.TryGetValue(msg, out list);
        if (list == null)
        {
            list = new List<Action<bool, object>>();
            _dic.Add(msg, list);
        }
        list.Add(callbackAction);
    }

    /// <summary>
    /// 移除事件侦听
    /// </summary>
    static void RemoveEventListener(string msg, Action<bool, object> callbackAction)
    {
        List<Action<bool, object>> list;
        _dic.TryGetValue(msg, out list);
        if (list == null)
        {
            return;
        }

        list.Remove(callbackAction);
    }

    /// <summary>
    /// 派送事件
    /// </summary>
    static void DispatchEvent(string msg, bool succ, object obj = null)
    {
        List<Action<bool, object>> list;
        _dic.TryGetValue(msg, out list);
        if (list == null)
        {
            return;
        }

        for (int i = 0; i < list.Count; i++)
        {
            Action<bool, object> action = list[i];
            if (action != null)
            {
                action(succ, obj);
            }
        }
        // Listeners are dropped after one dispatch, so each callback fires at most once per
        // LoadRes call.
        _dic.Remove(msg);
    }
    #endregion
}
