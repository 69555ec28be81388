/*
 * Queues GET requests and runs at most five at a time, polling them from Update instead of using
 * coroutines. DownLoad builds a request and enqueues it. Each frame, Update reports progress,
 * hands finished results to their callbacks in the chosen form and removes them, then starts at
 * most one waiting request. The queues are static, so an active DownloadManager must exist in a
 * scene for any download to progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;

/// <summary>
/// 文件下载对象
/// </summary>
public class DownloadFile
{
    /// <summary>
    /// url路径
    /// </summary>
    public string name;
    /// <summary>
    /// 下载请求
    /// </summary>
    public UnityWebRequest req;
    /// <summary>
    /// 下载成功回调 bool 是否成功 string url object 物体 
    /// </summary>
    public Action<bool, string, object> callbackAction;
    /// <summary>
    /// 下载进度 string url float 进度
    /// </summary>
    public Action<string, float> callbackProgress;
    /// <summary>
    /// 返回类型
    /// </summary>
    public ResType type;
}

public class DownloadManager : MonoBehaviour
{
    /// <summary>
    /// 等待下载
    /// </summary>
    private static Queue<DownloadFile> _queueWait = new Queue<DownloadFile>();
    /// <summary>
    /// 正在下载
    /// </summary>
    private static List<DownloadFile> _listDownloading = new List<DownloadFile>();

    //协程最大并发
    private static int _max = 5;

    /// <summary>
    /// 是否有待处理的下载
    /// </summary>
    private static bool _isActive = false;

    /// <summary>
    /// 下载文件类型
    /// </summary>
    public static void DownLoad(string url, Action<bool, string, object> callbackAction, ResType type = ResType.Text, Action<string, float> callbackProgress = null)
    {
        DownloadFile df = new DownloadFile();
        df.name = url;
        df.req = UnityWebRequest.Get(url);
        df.req.timeout=60;
        df.callbackAction = callbackAction;
        df.callbackProgress = callbackProgress;
        df.type = type;
        // Texture requests use a texture handler, so the finished result can be read as a
        // Texture2D.
        if (type == ResType.Texture)
        {
            df.req.downloadHandler = new DownloadHandlerTexture();
        }

        _queueWait.Enqueue(df);
        // Wakes Update, which stays idle while both the queue and the active list are empty.
        _isActive = true;
    }


    private void Update()
    {
        if (_isActive==false)
        {
            return;
        }

        //先刷新激活队列里数据请求
        int num = _listDownloading.Count;
        if (num>0)
        {
            // Walks backwards so that RemoveAt does not shift entries still to be visited.
            for (int i = num-1; i >= 0; i--)
            {
                //请求失败或超时
                if (_listDownloading[i].req.isHttpError || _listDownloading[i].req.isNetworkError)
                {
                    // On failure, the object passed is the DownloadFile itself rather than a
                    // result. callbackAction is called without a check, so callers must supply
                    // one.
                    _listDownloading[i].callbackAction(false,_listDownloading[i].name, _listDownloading[i]);
                    _listDownloading.RemoveAt(i);
                }
                //下载完成
                else if (_listDownloading[i].req.downloadHandler.isDone)
                {
                    DownloadFile df = _listDownloading[i];
                    if (df.callbackProgress != null)
                    {
                        df.callbackProgress(df.name, 1);
                    }
                    switch (df.type)
                    {
                        //图片
                        case ResType.Texture:
                            {
                                Texture2D tex = (df.req.downloadHandler as DownloadHandlerTexture).texture;
                                // Wraps the whole texture in a sprite with a centred pivot; for
                                // example, a 256x128 image gives a 256x128 rect.
                                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                                _listDownloading[i].callbackAction(true, df.name, sprite);
                            }
                            break;
                        //字节流
                        case ResType.Bytes:
                            {
                                _listDownloading[i].callbackAction(true, df.name, df.req.downloadHandler.data);
                            }
                            break;
                        default:
                            {
                                _listDownloading[i].callbackAction(true, df.name, df.req.downloadHandler.text);
                            }
                            break;
                    }//switch
                    // The request is disposed only after its data has been handed to the callback.
                    df.req.Dispose();
                    _listDownloading.RemoveAt(i);
                }
                else
                {
                    DownloadFile df = _listDownloading[i];
                    if (df.callbackProgress != null)
                    {
                        // While a request is in flight, its progress is reported every frame from
                        // downloadProgress, a value between 0 and 1.
                        df.callbackProgress(df.name, df.req.downloadProgress);
                    }
                }
            }
        }

        //激活数据请求
        if (_queueWait.Count>0)
        {
            if (_listDownloading.Count<_max)
            {
                // Only one request starts per frame. If seven are queued at once, five are running
                // after five frames and the other two wait for free slots.
                DownloadFile df = _queueWait.Dequeue();
                _listDownloading.Add(df);
                df.req.SendWebRequest();
            }
        }

        //不要一开始就判断，会无限循环停不下来
        if ((_queueWait.Count <= 0) && (_listDownloading.Count <= 0))
        {
            _isActive = false;
        }
    }
}
