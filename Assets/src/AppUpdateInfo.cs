using System;

//app更新信息
[Serializable]
public class AppUpdateInfo
{
    public string F_Id;                 //ID
    public string F_AppName;            //应用名称
    public string F_AppTypeCode;        //应用类型
    public string F_AppVersion;         //应用型本
    public string F_AppInfo;            //描述
    public string F_AppUrl;             //应用地址
    /// <summary>
    /// An int here, while AppInfo holds the same field as a bool, so each type only fits a reply
    /// that sends that form.
    /// </summary>
    public int F_ForceUpdate;           //强制更新
    public int F_SortCode;              //排序
    public bool F_DeleteMark;           //删除标记
    public bool F_EnabledMark;          //启用标记
    public string F_Description;        //项目描述
    public string F_CreatorTime;        //创建时间
    public string F_CreatorUserId;      //创建人
    public string F_LastModifyTime;     //最后修改时间
    public string F_LastModifyUserId;   //最后修改人
    public string F_DeleteTime;         //删除时间
    public string F_DeleteUserId;       //删除人
}

//app信息
[Serializable]
public class AppInfo
{
    public string F_Id;                 //ID
    public string F_AppName;            //应用名称
    public string F_AppTypeCode;        //应用类型
    public string F_AppVersion;         //应用型本
    public string F_AppInfo;            //描述
    public string F_AppUrl;             //应用地址
    /// <summary>
    /// A bool here, unlike the int in AppUpdateInfo; both describe the same app record.
    /// </summary>
    public bool F_ForceUpdate;           //强制更新
    public int F_SortCode;              //排序
    public bool F_DeleteMark;           //删除标记
    public bool F_EnabledMark;          //启用标记
    public string F_Description;        //项目描述
    public string F_CreatorTime;        //创建时间
    public string F_CreatorUserId;      //创建人
    public string F_LastModifyTime;     //最后修改时间
    public string F_LastModifyUserId;   //最后修改人
    public string F_DeleteTime;         //删除时间
    public string F_DeleteUserId;       //删除人
}
