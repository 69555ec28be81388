/*
 * Loads a model in a coroutine. The file is downloaded into a local cache only if it is not
 * already there, then read from disk with TriLib. The result is left in LoadModel, which each call
 * overwrites, and OnLoadFinish runs after it is set.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using TriLib;

/// <summary>
/// 模型下载: downloads a model file once (kept under persistentDataPath/Models), loads it with
/// TriLib and hands it over through LoadModel and OnLoadFinish.
/// </summary>
public class MyAssetDownloader : MonoBehaviour
{
    [HideInInspector]
    public GameObject LoadModel;
    public Action OnLoadFinish;

    /// <summary>
    /// _showProgress logs the download progress each frame.
    /// </summary>
    public void OnLoad(string url, bool _showProgress)
    {
        StartCoroutine(DoLoad(url, _showProgress));
    }

    IEnumerator DoLoad(string url, bool _showProgress)
    {
        string dir = Path.Combine(Application.persistentDataPath, "Models");
        string path = Path.Combine(dir, Path.GetFileName(url.Split('?')[0]));
        if (!File.Exists(path))
        {
            using (UnityWebRequest req = UnityWebRequest.Get(url))
            {
                UnityWebRequestAsyncOperation op = req.SendWebRequest();
                while (!op.isDone)
                {
                    if (_showProgress)
                        MyLog.Log("模型下载进度：" + req.downloadProgress);
                    yield return null;
                }
                // On a failed download nothing is written and OnLoadFinish is not called, so a
                // later call tries the download again.
                if (req.isNetworkError || req.isHttpError)
                {
                    MyLog.Log("模型下载失败：" + req.error);
                    yield break;
                }
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(path, req.downloadHandler.data);
            }
        }
        using (var assetLoader = new AssetLoader())
        {
            LoadModel = assetLoader.LoadFromFile(path, null, null, null, null);
        }
        if (LoadModel == null)
        {
            MyLog.Log("模型加载失败：" + path);
            yield break;
        }
        if (OnLoadFinish != null)
            OnLoadFinish();
    }
}
