/*
 * Keeps a list of users invited by scanning a code, keyed by F_UniqueCode, until they appear in
 * the room. Adding an invitee, a user-join event or enabling the object redraws the list, and each
 * redraw also requests the room info. A returned room member whose code matches an invitee is
 * dropped from the list, which triggers one more redraw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RoomInvitationList : MonoBehaviour
{
    GroupManager mGroup;
    Dictionary<string, UserInfo> mInvitationDic = new Dictionary<string, UserInfo>();//通过扫码获取的用户

    void Awake()
    {
        InitData();
        EventCenter.AddEventListener("Agora_OnUserJoin", UpdataInvitationList);
        EventCenter.AddEventListener("RoomUser_Invitation", AddInvitationUser);
    }

    private void OnDestroy()
    {
        EventCenter.RemoveEventListener("Agora_OnUserJoin", UpdataInvitationList);
        EventCenter.RemoveEventListener("RoomUser_Invitation", AddInvitationUser);
    }

    void OnEnable()
    {
        UpdataInvitationList(null);
    }

    void InitData()
    {
        mInvitationDic.Clear();
        mGroup = GetComponentInChildren<GroupManager>();
    }

    void GetUserList(object obj)
    {
       ServerManager.GetRoomInfo((bool res,object data)=> 
        {
            if (res)
            {
                Debug.Log("房间信息："+JsonUtility.ToJson(data));
                RoomInfo info = data as RoomInfo;
                // Union merges the user and expert lists and drops entries that are equal by the
                // type's equality.
                List<ExpertRoleInfo> tempList = info.F_UserList.Union(info.F_ExpertList).ToList();
                CheckInvitationList(tempList);
            }
            else
            {
                Debug.Log("房间信息请求失败："+data.ToString());
            }
        }, DataManager.userInfo.F_RoomId);
    }

    void CheckInvitationList(List<ExpertRoleInfo> info)
    {
        bool anyRemoved = false;
        foreach (ExpertRoleInfo _i in info)
        {
            if (mInvitationDic.ContainsKey(_i.F_UniqueCode))
            {
                mInvitationDic.Remove(_i.F_UniqueCode);
                // An invitee is now in the room, so the list needs redrawing.
                anyRemoved = true;
            }
        }

        // Only a removal redraws, and each redraw requests the room info again, so the cycle ends
        // once a response removes nothing.
        if (anyRemoved)
        {
            UpdataInvitationList(null);
        }
    }

    //增加邀请用户
    void AddInvitationUser(object obj)
    {
        // Null input or a missing unique code is ignored; for a duplicate code the first entry is
        // kept, but the list is still redrawn.
        if (obj == null)
            return;
        UserInfo user = obj as UserInfo;
        if (string.IsNullOrEmpty(user.F_UniqueCode))
            return;
        if (!mInvitationDic.ContainsKey(user.F_UniqueCode))
        {
            mInvitationDic.Add(user.F_UniqueCode, user);
        }
        UpdataInvitationList(null);
    }

    void UpdataInvitationList(object obj)
    {
        mGroup.HideAllChild();

        foreach (var item in mInvitationDic)
        {
            Transform child = mGroup.AddChildByOrder().transform;
            child.gameObject.SetActive(true);
            UserInfo info = item.Value;

            child.Find("Name").GetComponent<Text>().text = info.F_UserName;
            child.Find("Describe").GetComponent<Text>().text = DataManager.GetDescOfUserInfo(info);
            // A star rating from 0 to 5 maps to a fill from 0 to 1, so 3 stars give 0.6.
            child.Find("StarRoot").GetComponent<Image>().fillAmount = info.F_UserStar / 5f;
            Image state = child.Find("LoadState/Color").GetComponent<Image>();

            // A usingMark of 0 or less shows offline, 1 shows free and anything higher shows busy;
            // non-numeric text makes int.Parse throw.
            int usingMark = int.Parse(info.F_UsingMark);
            if (usingMark <= 0)
            {
                state.sprite = ConstData.Icon_Outline;
            }
            else if (usingMark == 1)
            {
                state.sprite = ConstData.Icon_Free;
            }
            else
            {
                state.sprite = ConstData.Icon_Busy;
            }
            child.gameObject.SetActive(true);
        }

        // Every redraw sends a room info request, so the list is checked against the room after
        // each change.
        GetUserList(null);
    }
}
