using System;
using LitJson;
using UnityEngine;

public partial class SYVideoUpload
{
    /// <summary>
    /// 读取配置文件: the video gateway's ConfigFile, JSON in the text asset ConfigPath (the
    /// Resources text asset "ConfigFile" when none was assigned). False when it cannot be read.
    /// </summary>
    bool GetConfigFile()
    {
        if (ConfigPath == null)
        {
            ConfigPath = Resources.Load<TextAsset>("ConfigFile");
        }
        if (ConfigPath == null)
        {
            return false;
        }
        try
        {
            _configFile = JsonMapper.ToObject<VideoManager.ConfigFile>(ConfigPath.text);
        }
        catch (Exception e)
        {
            Debug.LogError("ConfigFile: " + e.Message);
            return false;
        }
        // As in VideoManager.Main: the shipped settings file overrides the addresses and keys.
        _configFile.gatewayJalvoriaServerUrl = AppSettings.Get("videoGatewayUrl", _configFile.gatewayJalvoriaServerUrl);
        _configFile.videoJalvoriaServerUrl = AppSettings.Get("videoServerUrl", _configFile.videoJalvoriaServerUrl);
        _configFile.mediaJalvoriaServerUrl = AppSettings.Get("videoMediaUrl", _configFile.mediaJalvoriaServerUrl);
        _configFile.videoJalvoriaServerAppKey = AppSettings.Get("videoAppKey", _configFile.videoJalvoriaServerAppKey);
        _configFile.videoJalvoriaServerSecretKey = AppSettings.Get("videoSecretKey", _configFile.videoJalvoriaServerSecretKey);
        return true;
    }
}
