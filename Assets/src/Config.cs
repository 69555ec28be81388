using System.Collections.Generic;

/// <summary>
/// 配置: polling intervals (seconds) and the code tables of support type, fault type, fault level
/// and handling result (code -> name). The Get*Id methods map a shown name back to its code; an
/// unknown name or code gives "".
/// </summary>
public static class Config
{
    public static float Time_HeartBeat = 5;
    public static float Time_HeartBeat_Timeout = 30;
    public static float Time_Get_ExpertList_HeartBeat = 3;
    public static float Time_Get_PreemptUserList_HeartBeat = 3;

    public static string Str_PhoneCall_Tip = "即将调用手机拨打电话，可能产生通话费用，是否继续使用？";

    public static Dictionary<string, string> dicSupportType = new Dictionary<string, string>()
    {
        { "001", "技术支持" },
        { "002", "服务支持" },
    };

    /// <summary>
    /// Fault types by support type code.
    /// </summary>
    static Dictionary<string, Dictionary<string, string>> dicFaultType = new Dictionary<string, Dictionary<string, string>>()
    {
        { "001", new Dictionary<string, string>() { { "001", "发动机故障" }, { "002", "液压系统故障" }, { "003", "电气系统故障" }, { "004", "其他故障" } } },
        { "002", new Dictionary<string, string>() { { "001", "操作指导" }, { "002", "保养咨询" }, { "003", "配件咨询" } } },
    };

    public static Dictionary<string, string> dicFaultLevel = new Dictionary<string, string>()
    {
        { "1", "一般" },
        { "2", "严重" },
        { "3", "紧急" },
    };

    public static Dictionary<string, string> dicResult = new Dictionary<string, string>()
    {
        { "1", "已解决" },
        { "2", "未解决" },
        { "3", "需现场服务" },
    };

    /// <summary>
    /// 设备信息: the app type code the server knows this client by (AppType).
    /// </summary>
    public static string GetDeviceInfo()
    {
#if UNITY_ANDROID
        return AppType.Android;
#else
        return AppType.PC;
#endif
    }

    /// <summary>
    /// The fault types of a support type given by its name; empty for an unknown name.
    /// </summary>
    public static Dictionary<string, string> GetFaultTypeDic(string supportTypeName)
    {
        Dictionary<string, string> dic;
        if (dicFaultType.TryGetValue(GetSupportTypeId(supportTypeName), out dic))
        {
            return dic;
        }
        return new Dictionary<string, string>();
    }

    public static string GetSupportTypeId(string name)
    {
        return GetId(dicSupportType, name);
    }

    public static string GetSupportTypeById(string id)
    {
        return GetName(dicSupportType, id);
    }

    public static string GetFaultTypeId(string supportCode, string name)
    {
        Dictionary<string, string> dic;
        return supportCode != null && dicFaultType.TryGetValue(supportCode, out dic) ? GetId(dic, name) : "";
    }

    public static string GetFaultTypeById(string supportType, string id)
    {
        Dictionary<string, string> dic;
        return supportType != null && dicFaultType.TryGetValue(supportType, out dic) ? GetName(dic, id) : "";
    }

    public static string GetFaultLevelId(string name)
    {
        return GetId(dicFaultLevel, name);
    }

    public static string GetFaultLevelById(string id)
    {
        return GetName(dicFaultLevel, id);
    }

    public static string GetResultId(string name)
    {
        return GetId(dicResult, name);
    }

    public static string GetResultById(string id)
    {
        return GetName(dicResult, id);
    }

    static string GetId(Dictionary<string, string> dic, string name)
    {
        foreach (KeyValuePair<string, string> pair in dic)
        {
            if (pair.Value == name)
            {
                return pair.Key;
            }
        }
        return "";
    }

    static string GetName(Dictionary<string, string> dic, string id)
    {
        string name;
        return id != null && dic.TryGetValue(id, out name) ? name : "";
    }
}
