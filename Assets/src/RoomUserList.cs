/*
 * Keeps the UI list of room members in step with the server. Joining the channel, a user joining
 * or leaving, and each enable all fetch room info through ServerManager.GetRoomInfo, merge users
 * and experts, and rebuild the rows from GroupManager. While any member has no Agora id, a poll
 * that repeats every 3 seconds fetches the list again. Each row's leave button and voice toggle
 * read the row's current id from mLeaveBtnIdDic, so a reused row keeps its first listeners while
 * its id is updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RoomUserList : MonoBehaviour
{
    private Sprite mPhoneIcon;
    /// <summary>
    /// Maps each row's leave button to the Agora id of the member now shown in that row. Clearing
    /// it on disable makes the next rebuild bind the listeners again.
    /// </summary>
    Dictionary<Button, string> mLeaveBtnIdDic = new Dictionary<Button, string>();
    private GroupManager mGroup;
    /// <summary>
    /// Set when any member has no Agora id yet. GetUserListAgain fetches again only while this is
    /// true.
    /// </summary>
    private bool mIsNeedUpdate;

    void Awake ()
    {
        InitData();
        EventCenter.AddEventListener(ConstMsg.Agora_OnJoinChannelSuccess, GetUserList);
        EventCenter.AddEventListener(ConstMsg.Agora_OnUserJoin, GetUserList);
        EventCenter.AddEventListener(ConstMsg.Agora_OnUserLeave, GetUserList);
        Debug.Log("OnAwake(RoomUserList)");
    }

    void OnDestroy()
    {
        EventCenter.RemoveEventListener(ConstMsg.Agora_OnJoinChannelSuccess, GetUserList);
        EventCenter.RemoveEventListener(ConstMsg.Agora_OnUserJoin, GetUserList);
        EventCenter.RemoveEventListener(ConstMsg.Agora_OnUserLeave, GetUserList);
    }

    private void OnEnable()
    {
        // The first poll comes after 3 seconds, then one every 3 seconds.
        InvokeRepeating("GetUserListAgain",3,3);
        GetUserList(null);
    }

    private void OnDisable()
    {
        CancelInvoke("GetUserListAgain");
        mLeaveBtnIdDic.Clear();
    }

    private void InitData()
    {
        mGroup = GetComponent<GroupManager>();
    }

    /// <summary>
    /// 获取房间人员信息
    /// </summary>
    private void GetUserList(object obj)
    {
        ServerManager.GetRoomInfo((res, data) =>
        {
            if (res)
            {
                Debug.Log("房间信息1：" + JsonUtility.ToJson(data));
                //根据请求数据绘制用户列表UI
                RoomInfo info = data as RoomInfo;
                // Union puts users first, then experts, and drops entries that the element type's
                // default equality treats as equal.
                var list = info.F_UserList.Union(info.F_ExpertList).ToList();
                DataManager.EvaluationInfo.ParticipantList = info.F_RoomData.F_ParticipantList;
                Debug.Log("房间信息2" + JsonUtility.ToJson(DataManager.EvaluationInfo.ParticipantList));
                UpdateUserList(list);
            }
            else
                Debug.Log("房间信息请求失败：" + data.ToString());

        }, DataManager.userInfo.F_RoomId);
    }
    
    void AddUserName(uint uid, string name)
    {
        if (!RoomUserManager.UserNameDic.ContainsKey(uid))
            RoomUserManager.UserNameDic.Add(uid, name);
        else
            RoomUserManager.UserNameDic[uid] = name;
    }

    /// <summary>
    /// 更新用户列表
    /// </summary>
    private void UpdateUserList(List<ExpertRoleInfo> list)
    {
        // Cleared before the loop; any row without an id sets it again.
        mIsNeedUpdate = false;
        // Hides every row before the loop adds one back for each member.
        mGroup.HideAllChild();
        foreach (ExpertRoleInfo item in list)
        {
            GameObject ObChild = mGroup.AddChildByOrder();
            ObChild.SetActive(true);

            Text userName = ObChild.transform.Find("Name").GetComponent<Text>();
            Image userIcon = ObChild.transform.Find("Icon/Image").GetComponent<Image>();
            userName.text = item.F_UserName;
            // Shows the frame's own sprite until LoadHeadIco replaces it with the loaded image.
            userIcon.sprite = ObChild.transform.Find("Icon").GetComponent<Image>().sprite;
            LoadHeadIco(item.F_UserHeaderUrl, ObChild.transform.Find("Icon/Image").GetComponent<Image>());

            if (string.IsNullOrEmpty(item.F_AgoraId))
                mIsNeedUpdate = true;

            Button btn = ObChild.transform.Find("LeaveBtn").GetComponent<Button>();
            BtnLikeToggle LikeToggle = ObChild.transform.Find("Voice").GetComponent<BtnLikeToggle>();
            if (!mLeaveBtnIdDic.ContainsKey(btn))
            {
                //按钮添加监听
                mLeaveBtnIdDic.Add(btn, item.F_AgoraId);
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() =>
                {
                    AgoraStreamMsg.GetInstance().SendLeaveRoomMess(mLeaveBtnIdDic[btn]);
                });

                LikeToggle.OnValueChange = (ison) =>
                {                  
                    Debug.Log((ison ? "关闭" : "开启")+ ObChild.transform.Find("Name").GetComponent<Text>().text + "声音");
                    // Passes the inverse of the toggle state, for the id currently mapped to this
                    // row's button.
                    AgoraManager.GetInstance().SetRemoteAudioStreams(!ison, uint.Parse(mLeaveBtnIdDic[btn]));
                };
            }
            else
            {
                // A row seen before keeps its listeners, and only the id they read is replaced.
                mLeaveBtnIdDic[btn] = item.F_AgoraId;
            }

            // An id that fails to parse is swallowed, so that member just gets no name entry.
            try
            {
                if(!string.IsNullOrEmpty(item.F_AgoraId))
                    AddUserName(uint.Parse(item.F_AgoraId), item.F_UserName);

            }
            catch (Exception)
            {
                //Ignore..
            }

        }

    }

    void LoadHeadIco(string url, Image img)
    {
        // Cancels any pending load of the same url before it starts another, since rebuilds can
        // repeat every few seconds.
        ResLoadManager.StopLoadRes(url);
        ResLoadManager.LoadRes(url,(res,info)=> {
            if (res)
                img.sprite = info as Sprite;
        },ResType.Texture);
    }

    private void GetUserListAgain()
    {
        // Does nothing while the object is inactive or while every member already has an id.
        if (!gameObject.activeInHierarchy || !mIsNeedUpdate)
            return;
        GetUserList(null);
    }
}
