/*
 * Fills a call-details panel for the current room. Each time the object is enabled, every field is
 * reset to the placeholder "无" and the room info is requested from the server. On success the
 * returned room data overwrites the fields and rebuilds the list of evidence video buttons. Each
 * value is written to the Text under "<key>/Value" inside the Data child.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoomCallInfo : MonoBehaviour
{
    Transform mDataTran;
    GroupSize mVideoGroup;

    /// <summary>
    /// Maps order type codes to display names; a code not listed is shown as it arrives.
    /// </summary>
    Dictionary<string, string> mOrderTypeDic = new Dictionary<string, string>
    {
        {"ZV02","保养订单" },
        { "ZV03","巡检订单" },
        { "ZV04","召请订单" } 
    };

    void Awake()
    {
        mDataTran = transform.FindInChildren("Data");
        mVideoGroup = transform.FindInChildren("VideoList").GetComponent<GroupSize>();
    }

    void OnEnable()
    {
        // Resetting first means values from an earlier room do not stay visible while the request
        // is pending or after it fails.
        InitData();
        GetRoomCallInfo();
    }

    void InitData()
    {
        SetDataValue("F_CallerName", "无");
        SetDataValue("F_OrderId", "无");
        SetDataValue("F_OrderType", "无");
        SetDataValue("F_OrderRequestTime", "无");
        SetDataValue("F_FaultModel", "无");
        SetDataValue("F_Hours", "无");
        SetDataValue("F_SupportType", "无");
        SetDataValue("F_FaultType", "无");
        SetDataValue("F_Description", "无");
    }

    void GetRoomCallInfo()
    {
        ServerManager.GetRoomInfo((bool res, object data) =>
        {
            if (res)
            {
                Debug.Log("房间信息：" + JsonUtility.ToJson(data));
                RoomInfo info = data as RoomInfo;
                UpdataRoomCallInfo(info.F_RoomData);
            }
            else
            {
                Debug.Log("房间信息请求失败：" + data.ToString());
            }
        }, DataManager.userInfo.F_RoomId);
    }

    void UpdataRoomCallInfo(RoomData data)
    {
        if (data != null)
        {   
            SetDataValue("F_CallerName", data.F_CallerName);
            SetDataValue("F_OrderId", data.F_OrderId);
            //订单类型
            if (mOrderTypeDic.ContainsKey(data.F_OrderType))
            {
                // The display name replaces the code in the RoomData object itself.
                data.F_OrderType = mOrderTypeDic[data.F_OrderType];
            }
            SetDataValue("F_OrderType", data.F_OrderType);
            SetDataValue("F_OrderRequestTime", data.F_OrderRequestTime);
            SetDataValue("F_FaultModel", data.F_FaultModel);
            SetDataValue("F_Hours", data.F_Hours);
            SetDataValue("F_SupportType",Config.GetSupportTypeById(data.F_SupportType));
            // The fault type lookup takes the support type as well as the fault type id.
            SetDataValue("F_FaultType", Config.GetFaultTypeById(data.F_SupportType, data.F_FaultType));
            SetDataValue("F_Description", data.F_CallReason);

            InitVideoList(data.F_EviVideoList);
        }
    }

    /// <summary>
    /// A key without a matching child is skipped silently, and a null or empty value is shown as
    /// "无".
    /// </summary>
    void SetDataValue(string key, string value)
    {
        var obj = mDataTran.Find(key + "/Value");
        if (obj != null)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = "无";
            }
            obj.GetComponent<Text>().text = value;
        }
    }

    /// <summary>
    /// Entries are separated by '&amp;' and each has the form "name|url"; for "A|u1&amp;B|u2" two
    /// buttons are added, while "C" or "|u3" are skipped.
    /// </summary>
    void InitVideoList(string list)
    {
        // Previously shown children are hidden before the list is rebuilt.
        mVideoGroup.HideAllChild();
        string[] videos = list.Split('&');
        foreach (var _v in videos)
        {
            string[] temp = _v.Split('|');
            if (temp.Length == 2 && !string.IsNullOrEmpty(temp[0]) && !string.IsNullOrEmpty(temp[1]))
            {
                AddVideo(temp[0], temp[1]);
            }
        }
    }

    void AddVideo(string name, string url)
    {
        GameObject item = mVideoGroup.AddChildByOrder();
        item.SetActive(true);
        item.transform.Find("Text").GetComponent<Text>().text = name;
        // Each button captures its own url and opens it in the UIViewerVideo view.
        item.GetComponent<Button>().onClick.AddListener(() =>
        {
            UIManager.Show("UIViewerVideo", url);
        });
    }
}
