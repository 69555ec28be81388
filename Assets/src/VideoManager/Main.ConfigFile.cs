using System;
using UnityEngine;

namespace VideoManager
{
    public partial class Main
    {
        /// <summary>
        /// 读取配置文件: the video gateway's settings in the ConfigPath text asset.
        /// </summary>
        private bool GetConfigFile()
        {
            _configFile = ReadConfigFile(ref ConfigPath);
            return _configFile != null;
        }

        /// <summary>
        /// The video gateway's settings, JSON with ConfigFile's names in the text asset (the Resources
        /// text asset "ConfigFile" when none was assigned); the video entries of the shipped settings
        /// file override the addresses and keys. Null when the asset is missing or malformed.
        /// </summary>
        public static ConfigFile ReadConfigFile(ref TextAsset configPath)
        {
            if (configPath == null)
                configPath = Resources.Load<TextAsset>("ConfigFile");
            if (configPath == null)
                return null;
            ConfigFile config;
            try
            {
                config = LitJson.JsonMapper.ToObject<ConfigFile>(configPath.text);
            }
            catch (Exception e)
            {
                Debug.LogError("ConfigFile: " + e.Message);
                return null;
            }
            config.gatewayJalvoriaServerUrl = AppSettings.Get("videoGatewayUrl", config.gatewayJalvoriaServerUrl);
            config.videoJalvoriaServerUrl = AppSettings.Get("videoServerUrl", config.videoJalvoriaServerUrl);
            config.mediaJalvoriaServerUrl = AppSettings.Get("videoMediaUrl", config.mediaJalvoriaServerUrl);
            config.videoJalvoriaServerAppKey = AppSettings.Get("videoAppKey", config.videoJalvoriaServerAppKey);
            config.videoJalvoriaServerSecretKey = AppSettings.Get("videoSecretKey", config.videoJalvoriaServerSecretKey);
            return config;
        }
    }
}
