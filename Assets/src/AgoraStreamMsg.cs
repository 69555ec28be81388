/*
 * Encodes and decodes the short text messages sent over the Agora data stream. Each Send method
 * builds semicolon-separated key=value pairs, in which the T key selects the message kind, and
 * passes them to AgoraManager.SendStreamMessage; some also raise local EventCenter events.
 * Incoming text goes through OnStreamMessage, which parses it into a MesData with GetMesData,
 * stamps the sender id, and dispatches it as "AgoraMess_" followed by the T value, so listeners
 * subscribe per message type. Access goes through a static instance set in Awake, so the last
 * component to awaken wins and GetInstance returns null before any has awoken.
 */
using System;
using UnityEngine;

/// <summary>
/// Defaults apply to keys that a message leaves out: T, B, D, P and U default to 1, X and Y to 0, F
/// and S to "0.jpg". userId is not parsed but set by the code that receives or sends the message,
/// with 0 marking a locally sent one.
/// </summary>
[Serializable]
public class MesData
{
    public uint userId;
    public int T = 1;
    public int B = 1;
    public int D = 1;
    public int P = 1;
    public uint U = 1;
    public float X = 0;
    public float Y = 0;
    public string F = "0.jpg";
    public string S = "0.jpg";
}

public class AgoraStreamMsg : MonoBehaviour
{
    private static AgoraStreamMsg _instance;
    /// <summary>
    /// Only shown in the tip text built by SendUserType.
    /// </summary>
    public uint mUid;
    //-----------------------------外部方法-----------------------------------------
    //获取实例
    public static AgoraStreamMsg GetInstance()
    {
        return _instance;
    }
    //-----------------------------------------------------------------------------
    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// 发送截图请求
    /// </summary>
    public void SendShotsRequest(int type)
    {
        // For example, type 2 produces "T=8;D=2".
        string strData = "T=8;D=" + type;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
    }
    /// <summary>
    /// 发送倒计时截图请求
    /// </summary>
    public void SendCountShotsRequest(int type)
    {
        // Same T=8 as SendShotsRequest, but D is fixed at 0 and the type travels in B.
        string strData = "T=8;D=0;B=" + type;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
    }
    /// <summary>
    /// 发送截图指令
    /// </summary>
    public void SendShotsCommand(int type)
    {
        string strData = "T=6;D=" + type;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
    }
    /// <summary>
    /// 切换AR模式
    /// </summary>
    /// <param name="isAR"></param>
    public void SendChangeARMode(bool isAR, bool Sup = true)
    {
        // isAR true gives D=1 and false gives D=2; Sup = false overrides both with D=3.
        string strData = "T=9;D=" + (isAR ? "1" : "2");
        if (!Sup)
        {
            strData = "T=9;D=3";
        }
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
    }
    public void SendShowTRData(string id)
    {
        string strData = "T=50;F=" + id;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
        // The file-type event is raised whatever SendStreamMessage returned.
        EventCenter.DispatchEvent("Agora_SendFileType", "4");
    }

    /// <summary>
    /// 发送当前专家标签
    /// </summary>
    private void SendCurSignExpert(uint uid)
    {
        string strData = "T=22;U=" + uid;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
    }
    /// <summary>
    /// 发送画线消息
    /// </summary>
    /// <param name="lineInfo">Line info.</param>
    public void SendLinePoints(string lineInfo)
    {
        // The line info is placed after F= without escaping.
        string strData = "T=20;F=" + lineInfo;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
    }
    /// <summary>
    /// 发送Arrow的相关属性
    /// </summary>
    /// <param name="color">Color.</param>
    /// <param name="size">Size.</param>
    /// <param name="tool">Tool.</param>
    public void SendToolsInfo(int color, int size, int tool)
    {
        // For example, color 3, size 2 and tool 1 while a screenshot is in progress give
        // "T=21;B=3;D=2;P=1;U=1".
        string strData = "T=21;B=" + color + ";D=" + size + ";P=" + tool + ";U=" + (Global.Ins.IsShotsing ? "1" : "0");
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
    }
    /// <summary>
    /// 发送关闭图片指令
    /// </summary>
    /// <param name="type">0：关闭；1：以3D方式查看</param>
    public void SendCloseRemoteFile(int type = 1)
    {
        string strData = "T=14;D=" + type;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
        Debug.Log("发送关闭远端图片指令:" + strData);
    }
    /// <summary>
    /// 发送图片信息
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void SendImage(string id)
    {
        // The same text is also parsed back and dispatched locally with userId 0, but only when
        // the send result is non-negative, so local listeners see the message as peers do. The
        // file-type event fires before that check either way. S is "002" here and "005" in
        // SendPdf.
        string strData = "T=11;S=002;F=" + id;
        int res = AgoraManager.GetInstance().SendStreamMessage(strData, true);
        EventCenter.DispatchEvent("Agora_SendFileType", "1");
        if (res >= 0)
        {
            MesData mobj = GetMesData(strData);
            mobj.userId = 0;
            EventCenter.DispatchEvent("AgoraMess_" + mobj.T, mobj);
        }
    }
    /// <summary>
    /// 发送PDF源文件
    /// </summary>
    /// <param name="id"></param>
    public void SendPdf(string id)
    {
        string strData = "T=11;S=005;F=" + id;
        int res = AgoraManager.GetInstance().SendStreamMessage(strData, true);
        EventCenter.DispatchEvent("Agora_SendFileType", "3");
        if (res >= 0)
        {
            MesData mobj = GetMesData(strData);
            mobj.userId = 0;
            EventCenter.DispatchEvent("AgoraMess_" + mobj.T, mobj);
        }
    }
    /// <summary>
    /// 请求远端的模型数据
    /// </summary>
    /// <param name="uid"></param>
    public void ReqRemoteMatch(uint uid)
    {
        string strData = "T=12;D=3;U=" + uid;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
    }
    /// <summary>
    /// 发送端屏信息
    /// </summary>
    public void SendScreenInfo()
    {
        // On a phone, x is the side that is the width in portrait: a landscape 2400×1080 screen
        // sends "T=30;x=1080;y=2400". Other platforms always send 1080×1920. The lowercase keys
        // are accepted because the parser matches both cases.
        if (DataManager.runPlatform == Platform.PHONE)
        {
            if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            {
                AgoraManager.GetInstance().SendStreamMessage("T=30;x=" + Screen.width + ";y=" + Screen.height, true);
            }
            else
            {
                AgoraManager.GetInstance().SendStreamMessage("T=30;x=" + Screen.height + ";y=" + Screen.width, true);
            }
        }
        else
        {
            AgoraManager.GetInstance().SendStreamMessage("T=30;x=1080;y=1920", true);
        }
    }
    /// <summary>
    /// 发送说话相关的信息
    /// </summary>
    /// <param name="id"></param>

    public void SendTalkMess(string id)
    {
        string strData = "T=16;F=" + id;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
        EventCenter.DispatchEvent("Agora_SendFileType", "2");
    }
    /// <summary>
    /// 发送文字聊天
    /// </summary>
    public void SendChatMess(string str)
    {
        // Because GetMesData splits on ';' before '=', a ';' inside str cuts the text off at the
        // receiver, while an '=' inside it survives.
        string strData = "T=17;F=" + str;
        int res = AgoraManager.GetInstance().SendStreamMessage(strData, true);
        Debug.Log("Res:" + res + "发送文字：" + str);
    }
    /// <summary>
    /// 获取用户的身份信息
    /// </summary>
    /// <param name="uid"></param>
    public void SendGetUserType(uint uid)
    {
        string strData = "T=31;U=" + uid;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
        Debug.Log("请求用户(" + uid + ")角色信息");
    }
    /// <summary>
    /// 发送身份
    /// </summary>
    public void SendUserType(bool showTips = false)
    {
        // Sends D=1 when DataManager.isExpert is set. The result is always logged; when showTips
        // is set, a negative result shows a tip with the error code and mUid, and any other result
        // shows mUid alone.
        string strData = "T=13;D=" + (DataManager.isExpert ? 1 : 0);
        int res = AgoraManager.GetInstance().SendStreamMessage(strData, false);
        Debug.LogError("@@SendUserType=" + res);
        if (!showTips)
        {
            return;
        }
        if (res < 0)
        {
            EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.VideoSource, "本机发送失败" + res + "(" + mUid + ")", true));
        }
        else
        {
            EventCenter.DispatchEvent("RoomTips_ShowTips", new RoomTips(RoomTipsType.VideoSource, "本机(" + mUid + ")", true));
        }
    }

    public void SendToolsInfo()
    {
        // Sends the same T=13 identity message as SendUserType, but takes the flag from the user
        // role compared with DataDef.USERROLE_EXPERT.
        string strData = "T=13;D=" + (DataManager.userInfo.F_UserRole == DataDef.USERROLE_EXPERT ? 1 : 0);
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
    }

    /// <summary>
    /// 发送离开房间的消息
    /// </summary>
    /// <param name="uid"></param>
    public void SendLeaveRoomMess(string uid)
    {
        string strData = "T=40;U=" + uid;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
        Debug.Log("退出房间:" + uid);
    }
    /// <summary>
    /// 当前是否在播放
    /// </summary>
    public void SendARState(bool isPlaying)
    {
        // Shares T=9 with SendChangeARMode, so receivers tell the two apart by D: 5 for playing
        // and 6 for not, against 1 to 3 there.
        string strData = "T=9;D=" + (isPlaying ? "5" : "6");
        int tRes = AgoraManager.GetInstance().SendStreamMessage(strData, true);
        MyLog.Log(tRes + "发送当前AR模式信息");
    }
    /// <summary>
    /// 发送按钮信息
    /// </summary>
    /// <param name="_btnId">按钮ID</param>
    public void SendBtnMessage(int _btnId)
    {
        string strData = "T=1;B=" + _btnId;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
        MyLog.Log("发送按钮消息：" + _btnId + ";");
    }
    /// <summary>
    /// 发送Data消息
    /// </summary>
    /// <param name="_btnId"></param>
    public void SendDataMessage(int _btnId)
    {
        string strData = "T=2;D=" + _btnId;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
    }
    /// <summary>
    /// 发送画线消息
    /// </summary>
    /// <param name="_touchType"></param>
    /// <param name="_vec"></param>
    public void SendTouchMessage(int _touchType, Vector3 _vec)
    {
        // Only x and y are sent, and z is dropped; for example, touch type 1 at (12.5, 40) gives
        // "T=3;P=1;X=12.5;Y=40".
        string strData = "T=3;P=" + _touchType + ";X=" + _vec.x + ";Y=" + _vec.y;
        AgoraManager.GetInstance().SendStreamMessage(strData, true);
    }

    /// <summary>
    /// 收到数据
    /// </summary>
    /// <param name="_userId"></param>
    /// <param name="streamId"></param>
    /// <param name="data"></param>
    /// <param name="length"></param>
    public void OnStreamMessage(uint _userId, int streamId, string data, int length)
    {
        // "T=17;F=hi" is dispatched as event "AgoraMess_17"; a message with no parsable T goes out
        // as "AgoraMess_1" because of the default.
        MesData mobj = GetMesData(data);
        mobj.userId = _userId;
        EventCenter.DispatchEvent("AgoraMess_" + mobj.T, mobj);
    }
    /// <summary>
    /// 网络发生错误
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="streamID"></param>
    /// <param name="code"></param>
    /// <param name="missed"></param>
    /// <param name="cached"></param>
    private void OnStreamMessageError(uint userId, int streamID, int code, int missed, int cached)
    {
        Alert.Show("数据流消息发生错误：" + userId);
    }

    private MesData GetMesData(string _data)
    {
        MesData msg = new MesData();
        // Pairs without '=' are skipped, and a repeated key keeps its last value. A numeric value
        // that fails to parse keeps the default. "F=a=b" yields F="a=b".
        string[] sArray = _data.Split(new char[1] { ';' });
        foreach (string str in sArray)
        {
            string[] sArr2 = str.Split(new char[1] { '=' }, 2);
            if (sArr2.Length < 2)
            {
                continue;
            }
            // Keys match only as the exact single letter in upper or lower case; unknown keys are
            // ignored, and a key with surrounding spaces such as " T" does not match.
            // "T=30;x=1080;y=1920" yields T=30, X=1080 and Y=1920, with every other field left at
            // its default.
            switch (sArr2[0])
            {
                case "T":
                case "t":
                    if (int.TryParse(sArr2[1], out int tValue))
                    {
                        msg.T = tValue;
                    }
                    break;
                case "B":
                case "b":
                    if (int.TryParse(sArr2[1], out int bValue))
                    {
                        msg.B = bValue;
                    }
                    break;
                case "D":
                case "d":
                    if (int.TryParse(sArr2[1], out int dValue))
                    {
                        msg.D = dValue;
                    }
                    break;
                case "P":
                case "p":
                    if (int.TryParse(sArr2[1], out int pValue))
                    {
                        msg.P = pValue;
                    }
                    break;
                case "u":
                case "U":
                    if (uint.TryParse(sArr2[1], out uint uValue))
                    {
                        msg.U = uValue;
                    }
                    break;
                case "X":
                case "x":
                    if (float.TryParse(sArr2[1], out float xValue))
                    {
                        msg.X = xValue;
                    }
                    break;
                case "Y":
                case "y":
                    if (float.TryParse(sArr2[1], out float yValue))
                    {
                        msg.Y = yValue;
                    }
                    break;
                case "F":
                case "f":
                    // F and S are taken verbatim, so "F=" sets F to an empty string instead of
                    // keeping "0.jpg".
                    msg.F = sArr2[1];
                    break;
                case "S":
                case "s":
                    msg.S = sArr2[1];
                    break;
            }
        }
        return msg;
    }
}
