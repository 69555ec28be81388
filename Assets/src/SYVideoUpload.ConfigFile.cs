public partial class SYVideoUpload
{
    /// <summary>
    /// 读取配置文件: the video gateway's ConfigFile, read as VideoManager.Main reads it. False when it
    /// cannot be read.
    /// </summary>
    bool GetConfigFile()
    {
        _configFile = VideoManager.Main.ReadConfigFile(ref ConfigPath);
        return _configFile != null;
    }
}
