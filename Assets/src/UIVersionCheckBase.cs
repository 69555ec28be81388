using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// 平台类型
/// </summary>
public class AppType
{
    /// <summary>
    /// 安卓
    /// </summary>
    public const string Android = "001";
    /// <summary>
    /// 4D-i内部系统
    /// </summary>
    public const string Evi = "003";
    /// <summary>
    /// 个人客户端
    /// </summary>
    public const string PC = "004";
    /// <summary>
    /// IOS
    /// </summary>
    public const string IOS = "005";
}

public class UIVersionCheckBase : UIBase
{
    private GameObject _goPanelDownloading;
    private Slider _slider;
    private Text _textLoadState;

    private string _appType;
    private string _path;
    AppUpdateInfo _info;

    private void Awake()
    {
        _goPanelDownloading = transform.FindInChildren("PanelDownloading").gameObject;

        _slider = transform.FindInChildren("Slider").GetComponent<Slider>();
        _textLoadState = transform.FindInChildren("LoadState").GetComponent<Text>();
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);

        DataManager.isFirstStart = true;

        CheckAppVersion();
    }

    public override void Hide()
    {
        base.Hide();
        DataManager.isFirstStart = false;
    }

    /// <summary>
    /// 检查App版本，如果有新版本，则更新App
    /// </summary>
    void CheckAppVersion()
    {
        _goPanelDownloading.SetActive(false);

        System.Action actionTips = () =>
        {
            Tips.Show("检查版本");
#if UNITY_ANDROID
            _appType = AppType.Android;
#else
            _appType = AppType.PC;
#endif
            ServerManager.GetUpdateInfo(_appType,HandlerCheckVersion);

        };
        Tips.Show("检查版本",2, actionTips);
    }    
    
    void HandlerCheckVersion(bool succ, object obj)
    {
        Tips.Hide();
        if (succ)
        {
            _info = obj as AppUpdateInfo;
            _path = _info.F_AppUrl.Replace('\\','/');

            if (_info.F_ForceUpdate == 0)
            {
                System.Action action = () =>
                {
                    Hide();
                    EventCenter.DispatchEvent("VersionCheck_Complete", null);
                    return;
                };
                Tips.Show("已经是最新版本",2, action);
            }
            else if(_info.F_ForceUpdate == 1)
            {
                System.Action<object> action1 = (object obj1) =>
                {
                    if(_appType == AppType.IOS)
                    {
                        Application.OpenURL(_info.F_AppUrl);
                        Hide();
                    }
                    else
                    {
                        StartCoroutine(DowanloadApp(_path));
                    }
                };
                System.Action action2 = () =>
                {
                    Hide();
                    EventCenter.DispatchEvent("VersionCheck_Complete", null);
                    return;
                };
                Confirm.Show($"检测到新版本，是否下载安装?{"\n"}{_info.F_AppInfo}", action1, null, action2, "下载", "取消");
            }else if (_info.F_ForceUpdate == 2)
            {
                System.Action<object> action1 = (object obj1) =>
                {
                    if (_appType == AppType.IOS)
                    {
                        Application.OpenURL(_info.F_AppUrl);
                        Tips.Show("升级到新版才能正常使用");
                    }
                    else
                    {
                        StartCoroutine(DowanloadApp(_path));
                    }
                    
                };
                System.Action action2 = () =>
                {
                    Application.Quit();
                    return;
                };
                Confirm.Show($"当前版本已过期，下载新版才能继续使用?{"\n"}{_info.F_AppInfo}", action1, null, action2, "下载", "退出");
            }
            else
            {
                Alert.Show("服务器升级信息错误");
            }
        }
        else
        {
            Alert.Show("获取版本信息失败" + obj , () =>
            {
                CheckAppVersion();
            });
        }
    }

    /// <summary>
    /// 比较版本
    /// </summary>
    /// <param name="version">本地</param>
    /// <param name="target">服务器</param>
    /// <returns>0：版本一致，1：本地版本高于服务器版本，-1：低于服务器版本</returns>
    private int CompareVersion(string version, string target)
    {
        string[] cur = version.Split('.');
        string[] min = target.Split('.');

        var result = 0;
        for (var i = 0; i < cur.Length; i++)
        {
            if (min.Length - 1 < i)
            {
                result = 1;
                break;
            }
            else
            {
                var countA = int.Parse(cur[i]);
                var countB = int.Parse(min[i]);
                if (countA != countB)
                {
                    result = countA > countB ? 1 : -1;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 下载App
    /// </summary>
    /// <param name="path">url地址</param>
    /// <returns></returns>
    private IEnumerator DowanloadApp(string path)
    {
        _goPanelDownloading.SetActive(true);
        //下载
        _slider.value = 0;
        _textLoadState.text = "正在下载(0%)";

        using (UnityWebRequest req = UnityWebRequest.Get(path))
        {
            req.SendWebRequest();
            while (!req.isDone)
            {
                yield return 0;
                _slider.value = req.downloadProgress;
                _textLoadState.text = "正在下载(" + (int)(_slider.value * 100) + "%)";
            }
            if (req.isNetworkError || req.isHttpError)
            {
                _slider.value = 0;
                _textLoadState.text = "下载失败";
                Alert.Show("下载文件失败", () =>
                {
                    CheckAppVersion();
                });
            }
            else
            {
                _slider.value = 1;
                _textLoadState.text = "下载完成";


                if (_appType == AppType.Android)
                {
                    var path1 = Path.Combine(CreateCachePath("ApkCache"), "ar.apk");
                    if (Directory.Exists(path1))
                    {
                        File.Delete(path1);
                    }
                    File.WriteAllBytes(path1, req.downloadHandler.data);
                    PushManager.InstallApp(path1);
                }
                else if(_appType == AppType.PC)
                {
                    var dataPath = Application.dataPath;
                    var firstIndex = dataPath.LastIndexOf('/');
                    var exePath = dataPath.Substring(0, firstIndex);
                    var name = exePath + "/安装包_" + _info.F_AppVersion + ".zip";

                    if (Directory.Exists(name))
                    {
                        File.Delete(name);
                    }
                    File.WriteAllBytes(name, req.downloadHandler.data);
                    string fileDir = exePath.Replace('/', '\\');
                    System.Diagnostics.Process.Start("explorer.exe", fileDir);
                    if(_info.F_ForceUpdate == 2)
                    {
                        Tips.Show("此版本已过期，请用新版登录");
                    }
                    Hide();
                }
                

            }
        }




    }

    private string CreateCachePath(string _folderName)
    {
        var PathBase = Application.persistentDataPath;
        var ImagesPathChild = Path.Combine(PathBase, _folderName);
        if (!Directory.Exists(ImagesPathChild))
        {
            Directory.CreateDirectory(ImagesPathChild);
        }
        return ImagesPathChild;
    }
}
