using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using VideoManager;
using UnityEngine.Networking;

namespace VideoManager
{
    /// <summary>
    /// A usage record for one call session. JsonUtility does not serialise nullable types or
    /// DateTime, so those fields are dropped if this is sent with JsonUtility.
    /// </summary>
    [Serializable]
    public class UsageInfoEntity
    {
        /// <summary>
        /// 应用记录表主键
        /// </summary>
        public string F_Id;

        /// <summary>
        /// 会话发起人F_UniqueCode
        /// </summary>
        public string F_UserUniqueCode;

        /// <summary>
        /// 会话发起人姓名
        /// </summary>
        public string F_UserName;

        /// <summary>
        /// 发起人角色
        /// </summary>
        public string F_UserRole;

        /// <summary>
        /// 发起人账号
        /// </summary>
        public string F_UserAccount;

        /// <summary>
        /// 发起方公司
        /// </summary>
        public string F_UserCompany;

        /// <summary>
        /// 发起人小组表主键，以,分割
        /// </summary>
        public string F_UserTeamIds;

        /// <summary>
        /// 发起人小组名称，以,分割
        /// </summary>
        public string F_UserTeamNames;

        /// <summary>
        /// 会话专家F_UniqueCode
        /// </summary>
        public string F_ExpertUniqueCode;

        /// <summary>
        /// 会话专家姓名
        /// </summary>
        public string F_ExpertName;

        /// <summary>
        /// 专家角色
        /// </summary>
        public string F_ExpertRole;

        /// <summary>
        /// 专家账号
        /// </summary>
        public string F_ExpertAccount;

        /// <summary>
        /// 对方公司
        /// </summary>
        public string F_ExpertCompany;

        /// <summary>
        /// 专家小组表主键，以,分割
        /// </summary>
        public string F_ExpertTeamIds;

        /// <summary>
        /// 专家小组名称，以,分割
        /// </summary>
        public string F_ExpertTeamNames;

        /// <summary>
        /// 入会人数
        /// </summary>
        public int? F_InRoomNum;

        /// <summary>
        /// 发起人登录时间
        /// </summary>
        public DateTime? F_UserLoginTime;

        /// <summary>
        /// 发起人登出时间
        /// </summary>
        public DateTime? F_UserLogoutTime;

        /// <summary>
        /// 专家登录时间
        /// </summary>
        public DateTime? F_ExpertLoginTime;

        /// <summary>
        /// 专家登出时间
        /// </summary>
        public DateTime? F_ExpertLogoutTime;

        /// <summary>
        /// 会话开始时间
        /// </summary>
        public DateTime? F_StartCallTime;

        /// <summary>
        /// 会话结束时间
        /// </summary>
        public DateTime? F_EndCallTime;

        /// <summary>
        /// 会话开始到结束时长
        /// </summary>
        public int? F_CallTime;

        /// <summary>
        /// 使用时长
        /// </summary>
        public int? F_UsingTime;

        /// <summary>
        /// 呼叫类型 视频呼叫1、语音呼叫2、APP端视频3、APP端声音4、文字留言5
        /// </summary>
        public string F_CallTypeId;

        /// <summary>
        /// 收费类型主键
        /// </summary>
        public string F_AssistOrderId;

        /// <summary>
        /// 收费类型名称
        /// </summary>
        public string F_AssistOrderType;

        /// <summary>
        /// 工单类型主键
        /// </summary>
        public string F_OrderId;

        /// <summary>
        /// 工单类型名称
        /// </summary>
        public string F_OrderType;

        /// <summary>
        /// 专家服务评分
        /// </summary>
        public int? F_ExpertScore;

        /// <summary>
        /// 会话频道号
        /// </summary>
        public string F_RoomId;

        /// <summary>
        /// 评分时间
        /// </summary>
        public DateTime? F_ScoreTime;

        /// <summary>
        /// 状态 0未知 1未接通 2短时接通 3正常接通
        /// </summary>
        public int? F_Status;

        /// <summary>
        /// 录制文件路径（本地/云存储）
        /// </summary>
        public string F_VideoFilePath;

        /// <summary>
        /// 排序码
        /// </summary>
        public int F_SortCode;

        /// <summary>
        /// 有效标志
        /// </summary>
        public bool? F_EnabledMark;

        /// <summary>
        /// 描述
        /// </summary>
        public string F_Description;

        /// <summary>
        /// 删除标记
        /// </summary>
        public bool? F_DeleteMark;

        public DateTime? F_CreatorTime;

        public string F_CreatorUserId;

        public DateTime? F_LastModifyTime;

        public string F_LastModifyUserId;

        public DateTime? F_DeleteTime;

        public string F_DeleteUserId;
    }

    [Serializable]
    public class VideoFlag
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string F_Id;

        /// <summary>
        /// 录制文件路径（本地/云存储）
        /// </summary>
        public string F_VideoFilePath;
    }

    /// <summary>
    /// state is typed object, which JsonUtility does not populate. Only message and data come
    /// through from JSON.
    /// </summary>
    [Serializable]
    public class AjaxResult
    {
        public object state;
        public string message;

        public string data;


    }
    #region  视频相关类
    [Serializable]
    public class LoginBody
    {
        public string app_key;
        public string app_secret;

    }
    [Serializable]
    public class LoginResponse
    {
        public int code;
        public string message;
        public ResultToken result;
    }
    [Serializable]
    public class ResultToken
    {
        public string access_token;
    }

    /// <summary>
    /// md5检测响应体
    /// </summary>
    [Serializable]
    public class MD5CheckResponse200
    {
        public int code;
        public string result;
        public string data;//md5值

    }
    /// <summary>
    /// 该md5已经上传
    /// </summary>
    [Serializable]
    public class MD5CheckResponse202
    {
        public int code;
        public string result;
        public List<string> data;//=  File_Id
    }

    /// <summary>
    /// 过大的视频文件
    /// </summary>
    [Serializable]
    public class MD5CheckResponse201
    {
        public int code;
        public string result;
        public object data;//when code=201:为null when 202 为"File_Id" when 203:null when 200:为包含前四个字节的MD5
    }

    /// <summary>
    /// 上传文件响应体
    /// </summary>
    [Serializable]
    public class UploadFileResponse
    {
        public int code;
        public string result;
    }

    /// <summary>
    /// md5查询
    /// </summary>
    [Serializable]
    public class MD5QueryResponse
    {
        public int code;
        public string message;
        public MD5QueryResult result;

    }

    [Serializable]
    public class MD5QueryResult
    {
        public List<MD5QueryResultData> data;
        public int total;
    }

    [Serializable]
    public class MD5QueryResultData
    {
        public int id;//索引序列
        /// <summary>
        /// Stored as an int, so a size above int.MaxValue (about 2.1 GB) cannot be held here.
        /// </summary>
        public int size;//视频大小
        public int duration;//视频时长
        public int hls_status;
        public string file_id;
        public string title;
        public string user_no;
        public string company;
        public string upload_time;
    }


    [Serializable]
    public class FileListBody
    {
        public string file_id;//云录制视频文件Id
        /// <summary>
        /// -1 appears only when a specific id is queried; 1 means uploading and 2 means uploaded.
        /// </summary>
        public int upload_status;//-1错误（指定Id查询才会出现） 1上传中 2上传成功
        public int audit_status;//0待审批 1不通过 2通过 3share no audit
        /// <summary>
        /// The key is spelled "being_crerate_time", and the server-side name must match it for the
        /// field to map. The format is yyyy-MM-dd HH:mm:ss.
        /// </summary>
        public string being_crerate_time;//yyyy-MM-dd HH:mm:ss
        public string end_create_time;
        public string begin_audit_time;
        public string end_audit_time;
        public string user_no;
        public string md_code;
        /// <summary>
        /// page_no and page_size together choose which slice of the result list comes back.
        /// </summary>
        public int page_no;//索引
        public int page_size;//每页数量
    }


    #endregion

    //配置文件
    public class ConfigFile
    {
        /// <summary>
        /// 查询api url
        /// </summary>
        public string manageServerGetUrl { get; set; }
        /// <summary>
        /// 上传api url
        /// </summary>
        public string manageServerPostUrl { get; set; }
        /// <summary>
        /// api认证key
        /// </summary>
        public string manageServerAppKey { get; set; }
        /// <summary>
        /// api认证秘钥
        /// </summary>
        public string manageServerSecretKey { get; set; }
        /// <summary>
        /// 临时视频存储（oss）url
        /// </summary>
        public string videoTempServerUrl { get; set; }
        /// <summary>
        /// 临时视频存储（oss）access_key
        /// </summary>
        public string videoTempServerAccessKey { get; set; }
        /// <summary>
        /// 临时视频存储（oss）秘钥
        /// </summary>
        public string videoTempServerSecretKey { get; set; }
        /// <summary>
        /// 临时视频存储（oss）bucketname
        /// </summary>
        public string videoTempServerBucketName { get; set; }
        /// <summary>
        /// 临时视频存储（oss）bucketfile
        /// </summary>
        public string videoTempServerFilePath { get; set; }
        /// <summary>
        /// 网关调用核心系统API的URL与端口
        /// </summary>
        public string gatewayJalvoriaServerUrl { get; set; }
        /// <summary>
        /// 参考11.3.3	上传或获取录制MP4视频文件URL（录制端API）
        /// </summary>
        public string videoJalvoriaServerUrl { get; set; }
        /// <summary>
        /// 视频API的认证
        /// </summary>
        public string videoJalvoriaServerAppKey { get; set; }
        /// <summary>
        /// 视频API的认证秘钥
        /// </summary>
        public string videoJalvoriaServerSecretKey { get; set; }
        /// <summary>
        /// 参考11.3.7	保存语音转文本API
        /// </summary>
        public string mediaJalvoriaServerUrl { get; set; }
        /// <summary>
        //0视频会，1语音会，2单发视频，3单发语音，4文字留言
        /// </summary>
        public int runType { get; set; }
        /// <summary>
        //预约开始会议前几分钟
        /// </summary>
        public int timerInterval { get; set; }
        /// <summary>
        //预约开始会议时间
        /// </summary>
        public string runTimes { get; set; }
        /// <summary>
        //firstPartyCompanyName
        /// </summary>
        public string companyName { get; set; }

    }
}
