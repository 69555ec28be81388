/*
 * Keeps a list of experts who can help up to date and lets the user invite one into the room.
 * While enabled, a coroutine sends the filter fields to the server every 5 seconds.
 * UIRetrieveExpert sets those fields, and each poll reads them again, so edits take effect on the
 * next cycle. Every response rebuilds the rows through GroupSize and skips the current user. Each
 * row's call button is mapped to its UserInfo. A click sends the invitation and then raises
 * HideEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class RetrieveExpertList : MonoBehaviour
{
    /// <summary>
    /// Copied into the request on every poll by GetCondition; UIRetrieveExpert writes them when the
    /// user searches.
    /// </summary>
    public string mExpertName = "";
    public string mCompanyName = "";
    public string mDepartmentName = "";
    public string expertAreaIds = "";


    public int pageSize = 20;
    /// <summary>
    /// Sent as given; the shown code never changes it, so every poll requests page 1 of 20.
    /// </summary>
    public int pageNo = 1;

    /// <summary>
    /// Keyed by call button. A button seen again gets its UserInfo replaced rather than a second
    /// listener, so each button carries one click handler.
    /// </summary>
    private Dictionary<Button, UserInfo> mExpertDic = new Dictionary<Button, UserInfo>();

    private GroupSize mGroup;

    private void Awake()
    {
        InitData();
    }

    private void OnEnable()
    {
        // Started on every enable and stopped in OnDisable, so polling runs only while the list is
        // active.
        StartCoroutine(UpdataExpertList());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void InitData()
    {
        mGroup = GetComponent<GroupSize>();
    }

    private Dictionary<string, string> GetCondition()
    {
        var dic = new Dictionary<string, string>
        {
            { "uid", DataManager.userInfo.F_UniqueCode },
            { "companyName", mCompanyName },
            { "departmentName", mDepartmentName },
            { "expertAreaIds", expertAreaIds },
            { "expertProductIds", "" },
            { "expertProductTypeIds", "" },
            { "responsibleArea", "" },
            { "expertName", mExpertName  },

            { "pageSize", pageSize.ToString() },
            { "pageNo", pageNo.ToString()  }
        };
        return dic;
    }

    IEnumerator UpdataExpertList()
    {
        // Issues a request immediately and then one every 5 seconds until the coroutine is
        // stopped.
        while (true)
        {
            string str = "";
            // Builds a log line such as "uid=…/companyName=/…/pageNo=1/". GetCondition is called
            // again for the request, and both calls read the same fields.
            foreach (var c in GetCondition())
            {
                str += (c.Key + "=" + c.Value + "/");
            }

            Debug.Log("UpdataExpertList筛选条件:" + str);
            ServerManager.GetUserList_CanHelpOthers(GetCondition(), (bool res, object data) =>
            {
                if (res)
                {
                    // The response is a UserInfo whose otherRoleList holds the experts.
                    var userinfos = data as UserInfo;
                    Debug.Log("UpdataExpertList:" + JsonUtility.ToJson(userinfos));
                    UpdataExpertListUI(userinfos.otherRoleList);
                }
            });
            yield return new WaitForSeconds(5f);
        }
    }


    private void UpdataExpertListUI(List<UserInfo> list)
    {
        // Every row is hidden first and one is activated per returned expert, so rows from a
        // longer earlier result do not linger.
        mGroup.HideAllChild();
        foreach (var info in list)
        {
            if (info.F_UniqueCode != DataManager.userInfo.F_UniqueCode)
            {
                InitExpertUI(mGroup.AddChildByOrder().transform, info);
            }
        }
    }

    private void InitExpertUI(Transform root, UserInfo info)
    {
        root.Find("Name").GetComponent<Text>().text = info.F_UserName;
        root.Find("Describe").GetComponent<Text>().text = DataManager.GetDescOfUserInfo(info);
        // F_UserStar out of 5 sets the fill, e.g. 3 gives 0.6.
        root.Find("StarRoot").GetComponent<Image>().fillAmount = (float)info.F_UserStar / 5;
        Button callBtn = root.Find("CallBtn").GetComponent<Button>();
        Image stateImg = root.Find("LoadState/Color").GetComponent<Image>();
        callBtn.gameObject.SetActive(false);
        // F_UsingMark as an integer: 0 or below shows the offline icon, 1 shows the free icon plus
        // the call button, and anything higher shows the busy icon.
        int state = int.Parse(info.F_UsingMark);
        if (state <= 0)
        {
            stateImg.sprite = ConstData.Icon_Outline;
        }
        else if (state == 1)
        {
            callBtn.gameObject.SetActive(true);
            stateImg.sprite = ConstData.Icon_Free;
        }
        else
        {
            stateImg.sprite = ConstData.Icon_Busy;
        }

        if (!mExpertDic.ContainsKey(callBtn))
        {
            mExpertDic.Add(callBtn, info);
            // Clears any earlier listeners before adding. The lambda reads mExpertDic when
            // clicked, so later info updates for the same button are used.
            callBtn.onClick.RemoveAllListeners();
            callBtn.onClick.AddListener(() => { RetrieveExpert(callBtn); });
        }
        else
        {
            mExpertDic[callBtn] = info;
        }

        root.gameObject.SetActive(true);
    }



    //邀人进入房间
    private void RetrieveExpert(Button btn)
    {
        if (mExpertDic.ContainsKey(btn))
        {
            ServerManager.InviteIntoRoom((bool res, object data) =>
            {
                if (res)
                {
                    Alert.Show("邀请成功");
                    // On success the invited expert's UserInfo is broadcast as
                    // "RoomUser_Invitation".
                    EventCenter.DispatchEvent("RoomUser_Invitation", mExpertDic[btn]);

                }
                else
                {
                    Alert.Show("邀请失败\n" + data.ToString());
                }
            }, mExpertDic[btn].F_UniqueCode);
        }

        // Runs right after the request is sent, without waiting for the reply. The reply callback
        // still reads mExpertDic[btn] later.
        Hide();
    }


    public System.Action HideEvent;
    public void Show()
    {

    }


    public void Hide()
    {
        // UIRetrieveExpert sets this to close its panel.
        HideEvent?.Invoke();
    }



    // Update is called once per frame
    void Update()
    {

    }
}
