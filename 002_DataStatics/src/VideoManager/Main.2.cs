using System;
using UnityEngine;

namespace VideoManager
{
    public partial class Main
    {
        /// <summary>
        /// 读取配置文件: the video gateway's settings, JSON with ConfigFile's names in the ConfigPath
        /// text asset (the Resources text asset "ConfigFile" when none was assigned), as
        /// SYVideoUpload reads them; the video entries of the shipped settings file override the
        /// addresses and keys. False when the asset is missing or malformed.
        /// </summary>
        private bool GetConfigFile()
        {
            if (ConfigPath == null)
                ConfigPath = Resources.Load<TextAsset>("ConfigFile");
            if (ConfigPath == null)
                return false;
            try
            {
                _configFile = LitJson.JsonMapper.ToObject<ConfigFile>(ConfigPath.text);
            }
            catch (Exception e)
            {
                Debug.LogError("ConfigFile: " + e.Message);
                return false;
            }
            _configFile.gatewayJalvoriaServerUrl = AppSettings.Get("videoGatewayUrl", _configFile.gatewayJalvoriaServerUrl);
            _configFile.videoJalvoriaServerUrl = AppSettings.Get("videoServerUrl", _configFile.videoJalvoriaServerUrl);
            _configFile.mediaJalvoriaServerUrl = AppSettings.Get("videoMediaUrl", _configFile.mediaJalvoriaServerUrl);
            _configFile.videoJalvoriaServerAppKey = AppSettings.Get("videoAppKey", _configFile.videoJalvoriaServerAppKey);
            _configFile.videoJalvoriaServerSecretKey = AppSettings.Get("videoSecretKey", _configFile.videoJalvoriaServerSecretKey);
            return true;
        }
    }
}
