using System;
using System.Collections.Generic;

//标准检测上传数据
[Serializable]
public class UploadStandardCheckEntity
{
    public string checkStandardId;//检测标准id
    public string userUniqueCode;//用户唯一编号
    public string checkCode;//检测编码
    public string checkSerialNo;//检测编号
    public string checkName;//检测名称
    public string checkDeviceNo;//检测设备号
    public string checkTime;//检测时间，时间戳
    public string stepStatus;//检测结果
    public string stepExceptionReasons;//本步骤异常原因
}

//一线数据
[Serializable]
public class UserStatus
{
    public int totalExpertCount;//总专家数
    public int totalUserCount;//总客户数
    /// <summary>
    /// Derived rather than stored: with 20 experts in total and 12 online this gives 8. It can turn
    /// negative if the server sends an online count above the total.
    /// </summary>
    public int outlineExpertCount { get { return totalExpertCount - onlineExpertCount; } }//离线专家数
    public int onlineExpertCount;//在线专家数
    public int outlineUserCount { get { return totalUserCount - onlineUserCount; } }//离线客户数
    public int onlineUserCount;//在线客户数
    public int busyExpertCount;//忙碌专家数
    public int busyUserCount;//未呼通客户数
}

[Serializable]
public class RoomInfo
{
    public List<ExpertRoleInfo> F_UserList = new List<ExpertRoleInfo>();
    public List<ExpertRoleInfo> F_ExpertList = new List<ExpertRoleInfo>();

    public RoomData F_RoomData = new RoomData();
    /// <summary>
    /// Read straight from F_RoomData, so it throws if F_RoomData is set to null.
    /// </summary>
    public string F_RoomId { get { return F_RoomData.F_RoomId; } }  //房间ID

}

[Serializable]
public class RoomData
{
    public string F_RoomId = "";           //房间ID
    public string F_CallerName = "";       //发起人姓名
    public List<ExpertRoleInfo> F_ParticipantList = new List<ExpertRoleInfo>();         //房间成员

    #region 订单相关
    public string F_OrderId = "";          //工单ID
    public string F_OrderType = "";        //工单类型
    public string F_FaultModel = "";       //机种型号
    public string F_Hours = "";            //小时数
    public string F_SupportType = "";      //服务类型
    public string F_FaultType = "";        //服务类型子类
    public string F_EviVideoList = "";    //应援视频列表
    public string F_OrderRequestTime = ""; //订单申请时间
    public string F_Description = "";      //问题描述
    public string F_CallReason = "";       //发起原因
    #endregion
}

[Serializable]
public class ExpertRoleInfo
{
    public string F_Id = "";                //用户信息ID
    public List<string> listTeamId = new List<string>();
    public List<string> listTeamName = new List<string>();
    public string F_UserRole = "";          //用户角色
    public string F_UserAccount = "";       //真实账号
    public string F_UserName = "";          //姓名
    public string F_AgoraId = "";           //声网账号
    public string F_MobilePhone = "";       //手机
    public string F_Email = "";             //Email
    public string F_UserCompany = "";       //公司
    public int F_IdleTime;                  //空闲计时
    public int F_WaitTime;                  //等待计时

    public string F_UniqueCode = "";        //用户唯一编码
    public string F_UserUniqueCode = "";    //用户唯一编码
    public string F_UserHeaderUrl = "";     //头像地址
    /// <summary>
    /// A byte here, while UserInfo.F_UsingMark is a string compared against "1" to "7".
    /// </summary>
    public byte F_UsingMark;                //几种状态标记
    public string F_EndCallTime = "";       //结束呼叫的时间
    public string F_RoomId = "";
    public string F_AskerAccount = "";      //工单发起人账号
    public string F_WaitUserAccount = "";    //被发起人账号
}

//远程支持数据概览
[Serializable]
public class OverExpertData
{
    /// <summary>
    /// Counts here are floats, while OverEngineerData keeps the same kinds of values as ints.
    /// </summary>
    public float todayOrderCount;//今日我接诊的工单数
    public int todayPreemptCount;//今日我抢单数
    public float todayServiceTime;//今日我的服务时长
    public float weekOrderCount;//本周我接诊的工单数
    public int weekPreemptCount;//本周我抢单数
    public float weekServiceTime;//本周我的服务时长
}

//售后远程数据概览
[Serializable]
public class OverEngineerData
{
    public int todaySupportCount;//今日我接诊的工单数
    public int todayPreemptCount;//今日我抢单数
    public int todayServedTime;//今日我的服务时长
    public int weekSupportCount;//本周我接诊的工单数
    public int weekPreemptCount;//本周我抢单数
    public int weekServedTime;//本周我的服务时长
}

[Serializable]
public class BarData
{
    public List<KeyValueClass> list;
}

[Serializable]
public class KeyValueClass
{
    public string Key;
    public string Value;
}

//操作指导对象
[Serializable]
class StandardCheck
{
    public string F_Id;							      //归属检测
    public string F_CheckSerialNo;                    //归属代号  新增
    public string F_CheckCode;						 //检测代号
    public string F_CheckName;						 //检测名称
    public string F_CheckImagePath;					 //封面
    public int F_CheckStepCount;					 //检测的步骤数

}

//操作指导对象
[Serializable]
class StandardCheckStep
{
    public string F_Id;					//ID
    public string F_StepText;			//步骤描述
    public string F_StepImagePath;      //相关图片路径    
    public int F_StepNum;				//步骤序号
}

//操作指导结果
[Serializable]
public class StandardCheckResultEntity
{
    public string F_Id;					//ID
    public string F_CheckStandardId;	//GUID
    public string F_UniqueCode;			//检测人
    public string F_CheckCode;			//检测代号
    public string F_CheckSerialNo;		//归属代号  新增
    public string F_CheckName;			//检测名称
    public string F_StepImagePaths;		//步骤相关图片
    public string F_CheckDeviceNo;		//设备号
    public string F_CheckTime;			//检测时间
    public string F_StepStatus;			//检测步骤完成情况  （正常 异常 不涉及）
    public string F_StepExceptionReasons;//本步骤异常原因
    public int F_SortCode;              //排序码
    public string F_DeleteMark;			//删除标记
    public string F_EnabledMark;        //启用标记
    public string F_Description;        //项目描述
    public string F_CreatorTime;        //创建时间
    public string F_CreatorUserId;      //创建人Code
    public string F_LastModifyTime;     //最后修改时间
    public string F_LastModifyUserId;   //最后修改人Code
    public string F_DeleteTime;         //删除时间
    public string F_DeleteUserId;       //删除人Code
}

[Serializable]
public class CallRecordsEntity
{
    public List<UsageInfoEntity> assistInfoList;
}
//呼叫记录对象
[Serializable]
public class UsageInfoEntity
{
    public string F_Id;                    //ID
    public string F_ActiveUniqueCode;      //发起方编号
    public string F_ActiveName;            //发起方姓名
    public string F_ActiveRole;            //发起方角色
    public string F_ActiveAccount;         //发起方账号
    public string F_ActiveCompany;         //发起方公司
    public string F_ActiveDepartment;      //发起方部门
    public string F_ActiveTeamIds;         //发起方小组id
    public string F_ActiveTeamNames;       //发起方小组名称
    public string F_ActiveHeaderUrl;       //发起方头像地址
    public string F_ActiveDeviceType;      //发起方设备
    public string F_ActiveVersion;         //发起方版本
    public string F_ActiveMobilePhone;         //发起方电话
    public string F_PassiveUniqueCode;     //被发起方编号
    public string F_PassiveName;           //被发起方姓名
    public string F_PassiveRole;           //被发起方角色
    public string F_PassiveAccount;        //被发起方账号
    public string F_PassiveCompany;        //被发起方公司
    public string F_PassiveDepartment;     //被发起方部门
    public string F_PassiveTeamIds;        //被发起方小组id
    public string F_PassiveTeamNames;      //被发起方小组名称
    public string F_PassiveHeaderUrl;      //被发起方头像地址
    public string F_PassiveDeviceType;     //被发起方设备
    public string F_PassiveMobilePhone;         //被发起方电话
    public string F_PassiveVersion;        //被发起方版本
    public string F_ParticipantData;       //房间成员数据
    public string F_StartTalkTime;         //通话开始时间
    public string F_EndTalkTime;           //通话挂断时间
    public int F_CallTime;                 //通话时长
    public string F_CallTypeId;            //呼叫类型id
    public string F_CallReason;            //发起原因
    public string F_AssistOrderId;         //应援工单id
    public string F_AssistOrderType;       //应援工单类型
    public string F_OrderId;               //工单ID
    public string F_OrderType;             //工单类型
    public string F_OrderCreateTime;       //工单完成时间
    public string F_OrderRequestTime;      //工单申请时间
    public double F_ExpertScore;           //专家评分
    public string F_RoomId;                //房间Id
    public string F_ScoreTime;             //评分时间
    public int F_Status;                   //通话状态
    public string F_VideoFilePath;         //视频存储地址
    public int F_VideoImageFlag;           //是否抠图
    public string F_VideoFileAlias;        //视频别名
    public string F_VideoFileTransferPath; //视频传输路径
    public string F_VideoFileTransferId;   //视频传输ID
    public string F_Hours;                 //机构小时数
    public string F_SupportType;           //服务类型
    public string F_FaultType;             //服务类型子类
    public string F_FaultModel;            //机种型号
    public string F_FaultLevel;            //故障等级
    public string F_FaultProcessResult;    //处理结果
    public string F_EviVideoList;//应援视频列表
    public int F_StatisticsFlag;           //统计标记，流程完成后标记为1
    public int F_SortCode;                 //排序码
    public bool F_DeleteMark;              //删除标记
    public bool F_EnabledMark;             //启用标记
    public string F_Description;           //项目描述
    public string F_CreatorTime;           //创建时间
    public string F_CreatorUserId;         //创建人
    public string F_LastModifyTime;        //最后修改时间
    public string F_LastModifyUserId;      //最后修改人
    public string F_DeleteTime;            //删除时间
    public string F_DeleteUserId;          //删除人
    public List<AssistParticipant> F_AssistParticipantList;
}

[Serializable]
public class AssistParticipant
{
    public string F_Id;                 //ID
    public string F_AssistId;           //应援ID
    public string F_UserUniqueCode;     //用户编号
    public string F_UserName;           //用户姓名
    public string F_UserRole;           //用户角色
    public string F_UserCompany;        //用户公司
    public string F_UserHeaderUrl;      //用户头像
    public string F_UserDepartment;     //用户部门
    public string F_UserDeviceType;     //用户设备
    public string F_UserVersion;        //用户版本
    public string F_Score;              //评分分数
    public string F_ScoreTime;          //评分时间
    public string F_StartTalkTime;      //通话时间
    public string F_EndTalkTime;            //通话时间
    public string F_SortCode;           //排序码
    public string F_DeleteMark;         //删除标记
    public string F_EnabledMark;        //启用标记
    public string F_Description;        //项目描述
    public string F_CreatorTime;        //创建时间
    public string F_CreatorUserId;      //创建人
    public string F_LastModifyTime;     //最后修改时间
    public string F_LastModifyUserId;   //最后修改人
    public string F_DeleteTime;         //删除时间
    public string F_DeleteUserId;       //删除人
    public string F_MobilePhone;        //电话
}

//用户信息实体
[Serializable]
public class UserInfo
{
    public string F_Id;                         //ID
    public string F_UniqueCode;                 //唯一编码
    public string F_UserAccount;                //用户账户
    public string F_UserName;                   //用户姓名
    public string F_NickName;                   //用户昵称
    public string F_UserRole;                   //用户角色
    public string F_UserPassword;               //用户密码
    public string F_UserSecretkey;              //密钥
    public string F_UserHeaderUrl;              //头像地址
    public string F_MobilePhone;                //手机号码
    public string F_Email;                      //电子邮件
    public string F_UserCompany;                //所属公司
    public string F_UserDepartment;             //所属部门
    public float F_UserScore;                   //用户积分
    public int F_UserStar;                      //用户星级
    public string F_UserMedal;                  //用户勋章
    public string F_UserSkillLevel;             //技能等级
    public string F_UserExpertiseAreas;         //专长地区
    public string F_UserExpertiseProducts;      //专长产品
    public string F_UserExpertiseProductTypes;  //专长产品类
    public int F_UserStatus;                    //用户状态
    public bool F_EnabledMark;                  //启用标记

    public string F_QuestionInfo;               //问题描述
    public string F_OrderId;                    //工单ID
    public string F_OrderType;                  //工单类型
    public string F_UsingMark;                  //使用标记

    public string F_AskerAccount;               //操作指导发起方账号
    public string F_WaitAccount;                //操作指导等待方账号
    public string F_AskerName;                  //操作指导发起方姓名
    public string F_WaitName;                   //操作指导等待方姓名
    public string F_AskerHeaderUrl;             //操作指导发起方头像
    public string F_WaitHeaderUrl;              //操作指导等待方头像
    public string F_AskerCompany;                  //操作指导发起方公司
    public string F_AskerDepartment;                  //操作指导发起方部门

    /// <summary>
    /// Starts empty, so when a reply leaves these lists out, the dispatched events carry an empty
    /// list rather than null.
    /// </summary>
    public List<UserInfo> otherRoleList = new List<UserInfo>();  //巡诊、并线用户列表

    public List<UserInfo> searchUserList = new List<UserInfo>();  //答疑搜索用户列表

    public UserStatus userCountData = new UserStatus(); //巡诊用户数量概览

    public string F_RoomId;                  //当前所在房间

    public string F_UserToken;               //令牌

    public int F_SortCode;

    public string F_Description;
    public bool F_DeleteMark;

    public string F_CreatorTime;
    public string F_CreatorUserId;

    public string F_LastModifyTime;
    public string F_LastModifyUserId;

    public string F_DeleteTime;
    public string F_DeleteUserId;

    //更新包版本查询
    public string F_AppTypeCode;
    public string F_AppVersion;
}

//请求返回数据类型 new
public class RequestDataJalvoria<T>
{
    public int status;  //状态码
    public int result;    //结果状态码
    public int dataResult;    //结果状态码
    public string message;  //请求主体
    public T data;      //请求实体
}

//请求返回数据类型
public class RequestData<T>
{
    public int status;  //状态码
    public int result;    //结果状态码
    public string message;  //请求主体
    public T data;      //请求实体
}

[Serializable]
public class ChatData
{
    public Answer answer;
    public Answer notice;
}
[Serializable]
public class Answer
{
    public string type;
    public string subType;
    public string value;
    public List<string> data;
    public string intention;
}
/* json
{
            "answer": {
                "type": "text",
                "subType": "text",
                "value": "好，我进去图片区域",
                "data": [
                ],
                "intention": "intent_686"
            }
}
*/
//扫描返回值
[Serializable]
public class ScanData
{
    public string productType;//产品型号
    public string materialName;//设备实物名称
    public string factory;//生产厂家
    public string materialCode;//设备编码（巡检单上的编码）
    public string time;//设备保质期
    public string productflowcode;//序列号
    public string message;//提示信息
    /// <summary>
    /// An empty value means the product may have been sold and needs a sync before the data is
    /// current.
    /// </summary>
    public string updatetime;//最近同步时间，如果为空，则产品可能销售出去，需要yonyou同步
}

[Serializable]
public class TokenData
{
    public string accessToken;
    public string refreshToken;
    public string userCode;
}
[Serializable]
class CosInfoData
{
    public string tmpSecretId;
    public string tmpSecretKey;
    public string sessionToken;
    public string region;
    public string bucketName;
    public string videoBasePath;
}

[Serializable]
public class JalvoriaUserInfo
{
    public List<AreasDTO> areasList;//地区
    public List<UserRoleDTO> roleDetailList = new List<UserRoleDTO>();//角色信息
    public string badgeName;//徽章名称
    public string divisionId;//板块Id
    public string gradeName;//等级名称
    public string headIco;//头像地址
    public int isExpert;//是否专家  0--客户  1--专家
    public string mobile;//手机号码
    public string nickName;//昵称
    public string orgId;//角色ID
    public string realName;//姓名
    public string jalvoriaOrgPath;//角色路径
    public string userRange;//适用范围
    public int userStar;//等级星级
    public string userUniquecode;//用户统一编码
}

[Serializable]
public class UserRoleDTO
{
    public int roleId;//角色id
    public string roleName;//角色名称
    public int groupId;//团队id
    public string groupName;//团队名称
    public int roleGroupId;
}

[Serializable]
public class JalvoriaCreateTime
{
    public float data;
    public float day;
    public float hours;
    public float minutes;
    public float month;
    public float nanos;
    public float seconds;
    public float time;
    public float timezoneOffset;
    public float year;
}

[Serializable]
public class orderVideoListData{
    public string video;
    public ulong createTime;
}

//工单
[Serializable]
public class OrderDTO
{
    public string realNameCaller;  //联系人
    public string headIcoCaller;   //联系人头像
    public string mobileCaller;    //联系人手机
    public string srvNo;           //工单号标识  新迭代以后合并显示成工单和巡检
    public string processType;     //工单状态
    public string processTypeDesc;    //工单状态描述
    public string callSerialno;    //工单序列号
    public string callReason;      //原因描述
    public string callAddress;     //作业地点
    public string status;          //当前状态
    public string statusTxt;       //当前状态描述
    public ulong createTime;       //创建时间
    public string requestTime;     //申请时间
    public int orderClass;         //工单类型
    public string state;           //工单状态
    public int isCopy;             //是否复制
    public string srvNoCopy;       //工单号
    public ulong navigationTime;   //导航时间
    public ulong arrivalTime;      //到达时间
    public string totaltime;       //总时长
    public string productId;      //产品类型ID
    public string productName;      //机器型号
    public string machineTypeCode;      //机器型号
    public string machineTypeName;      //机器型号
    public List<orderVideoListData> orderVideoList;
}

//地域实体类
[Serializable]
public class AreasDTO
{
    public string areasId;          //地域标识Id
    public string areasName;        //地域标识名称
}
//机种实体类
[Serializable]
public class ProductDTO
{
    public string productId;     //机种Id
    public string productName; //机种名称
    public List<ProductTypeDTO> arExpertProductTypeList;
}
//机种类型实体类
[Serializable]
public class ProductTypeDTO
{
    public string productTypeId;     //机种类型Id
    public string productTypeName; //机种类型名称
}

//板块实体类
[Serializable]
public class JalvoriaDivisionDTO
{
    public string divisionId;        //板块Id
    public string divisionName;        //板块名称
}
[Serializable]
public class JalvoriaOrgDefDTO
{
    /// <summary>
    /// Joined with no separator, so a parent "A" and a name "B" give "AB"; a null part is treated
    /// as empty by string concatenation.
    /// </summary>
    public string orgName { get { return fatherName + orgText; } }     //部门完整名称
    public string fatherId;     //父级部门id
    public string fatherName;   //父级部门名字
    public string orgId;        //部门id
    public string orgText;      //区域名称
    public string remark;       //备注
}
[Serializable]
public class OrgDefDTO
{
    public string divisionId;//板块ID 
    public string fatherName;//父级
    public string orgId;//部门ID 
    public string orgText;//名称
}
//实时数据实体类
[Serializable]
public class RTDataDTO
{
    public bool onlineState = true;       //是否在线

    public string serialno = "";       //设备编码 ---删字段

    public int alarmCode1; //报警代码1
    public int alarmCode2;//报警代码2
    public int alarmCode3;//报警代码3
    public int alarmCode4;//报警代码4
    public int alarmCode5;//报警代码5
    public int alarmCodeBits;//报警状态位
    /// <summary>
    /// Scaled integers: the unit in each comment gives the step, so a battery reading of 245 at
    /// 0.1V is 24.5 V.
    /// </summary>
    public int auxiliaryPumpPressure;//辅助泵进油压力(0.1MPa)
    public int batteryVoltage;//电池电压(0.1V)
    public int coolingWaterTemperature;//冷却水温度(0.1℃)
    public int currentSystemTime;//采集时刻系统时间
    public int drillDownDepth;//下钻深度(cm)
    public int drillingDepth;//入钻深度(cm)
    public int engineSpeed;//发动机转速(r/min)
    public int errorCodeBits;//故障状态位
    public int errorDealState;//故障处理状态
    public int fuelFlow;//燃油流量(0.1L/h)
    public int fuelLevel;//燃油液位(0.1%)
    public int gear;//档位
    public int hydraulicOilTemperature;//油箱油温(0.1%)
    public int instantFuelConsumption;//瞬时油耗(0.1L/h)
    /// <summary>
    /// Stored in tenths of an arc second, so 1296000 is 36 degrees.
    /// </summary>
    public int latitude;//纬度(0.1″)
    public int lockLevel;//锁机级别
    public int lockTimeLeft;//锁机还剩时间(min)
    public int longitude;//经度(0.1″)
    public int mainHoistSpeed;//主卷扬转速(r/min)
    public int mainRollTension;//主卷扬牵引力(daN)
    public int powerHeadSpeed;//动力头转速(r/min)
    public int powerHeadSpeed1;//动力头扭矩(daN.m)
    public int pressurizedPressureMonitor;//加压压力监控(MPa)
    public int receiveTime;//参考同步卫星时刻
    public int satellitesCount;//卫星数量(个)
    public int signalQuality;//信号质量
    public int sysErrorCode;//系统错误码
    public int totalWorktime;//总工作时间(min)
    public int wordAlarmCode;//操作提示预警代码
    public int worktime;//工作时间(min)
}

#region OldClassOfServerData

//聊天记录实体类
[Serializable]
public class ChatContent
{
    public string F_Id = "";                //ID
    public string F_RoomId = "";            //房间ID
    public string F_SrcUniqueCode = "";     //发送人唯一编码
    public string F_SrcRoleType = "";       //发送人角色类型
    public string F_DestUniqueCode = "";    //接收人唯一编码
    public string F_DestRoleType = "";      //接收人角色类型
    public string F_ActionTime;             //时间
    public string F_ActionType = "";        //活动类型
    public string F_TextSummary = "";       //文本摘要
    public string F_FileId = "";            //文件ID
    public string F_TextContent = "";       //文本数据
}

//评价信息实体类
[Serializable]
public class EvaluationInfo
{
    public string RoomID;           //房间ID
    public string FID;           //发起人ID
    public int score;           //评分
    public UserInfo Personal;   //评价者项目实体类
    public List<ExpertRoleInfo> ParticipantList = new List<ExpertRoleInfo>();//评价者角色实体类
}

public class RemoteVideoState
{
    public uint Uid;

    public agora_gaming_rtc.REMOTE_VIDEO_STATE VideoState;
    public agora_gaming_rtc.REMOTE_VIDEO_STATE_REASON VideoStateReson;

    public int Elapsed;
}

public class UserMuteVideo
{
    public uint Uid;
    public bool MuteVideo;
}

#endregion

[Serializable]
internal class UploadFileRequestInfo
{
    public string flag;
    public string materialName;
    public string materialPath;
    public string message;
}

public class RoomTips
{
    public RoomTipsType Type;
    public string Content;
    public bool Active;

    /// <summary>
    /// Active defaults to true, so a tip is shown unless the caller passes false.
    /// </summary>
    public RoomTips(RoomTipsType _type, string _text, bool active = true)
    {
        Type = _type;
        Content = _text;
        Active = active;
    }
}

[Serializable]
public class ExpertScore
{
    public string expertUniqueCode;
    public int star;
    public string description;
}

[Serializable]
public class SearchConditionInfo
{
    public string supportType;
    public string supportTypeSon;
    public string machineType;
    public string machineTypeName;
    public string hoursNum;
    public string questionDes;
}
