/*
 * Keeps a call-waiting overlay up while a call is being set up, and checks with the server every
 * two seconds whether the room still exists. Awake creates the overlay from Resources. Start wires
 * its quit button to TestHome's leave handler, shows that button after five seconds, and starts
 * the polling. Polling stops and the overlay is destroyed once TestHome reports at least one call.
 * If the server's using mark shows the room is gone, the code presses the quit button itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SYCheckRoomOnStart : MonoBehaviour
{
    Transform CanvasRoot;
    Button QiutBtn;

    void Awake()
    {
        // The overlay is created in Awake so that Start can look up QuitBtn in it.
        CanvasRoot = Instantiate(Resources.Load<GameObject>("UI/CallWaitCanvas")).transform;
    }

    // Start is called before the first frame update
    void Start()
    {
        QiutBtn = CanvasRoot.Find("QuitBtn").GetComponent<Button>();
        QiutBtn.onClick.AddListener(TestHome.Ins.onLeaveButtonClicked);
        StartCoroutine(ShowQuitBtn(5));
        // The first poll runs 0.5 s after Start, then one runs every 2 s until OnCallFinsh removes
        // this component.
        InvokeRepeating("CallWait", 0.5f, 2);
    }

    IEnumerator ShowQuitBtn(float daly)
    {
        yield return new WaitForSeconds(daly);
        QiutBtn.gameObject.SetActive(true);
    }

    //普通用户：用来判断专家是否接受呼叫，接受了就标志为通话中，之后可以直接进入流程
    //专家：判断是否有人呼叫，结束呼叫
    void CallWait()
    {
        if (TestHome.app.mCallCount > 0)
        {
            OnCallFinsh();
            return;
        }


        if (SYLoadManager.Ins.Role == SYLoadManager.RoleType.User)
        {
            // A plain user asks for a single page of one entry, and the response data is read as a
            // single UserInfo whose F_UsingMark is checked.
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("companyName", SYLoadManager.Ins.MainUserInfo.F_UserCompany);
            data.Add("teamId", "");
            data.Add("userUniqueCode", SYLoadManager.Ins.MainUserInfo.F_UniqueCode);
            data.Add("expertAreaIds", "");
            data.Add("expertProductIds", "");
            data.Add("expertProductTypeIds", "");
            data.Add("pageSize", "1");
            data.Add("pageNo", "1");
            ServerMessManager.Ins.UserWaiting(data, (info) =>
            {
                Debug.Log("专家列表：" + info.data);
                // A failed state or an empty data string skips this tick, and the next poll tries
                // again.
                if (info.state != "success" || string.IsNullOrEmpty(info.data)) return;
                UserInfo expertData = JsonUtility.FromJson<UserInfo>(info.data);
                if (expertData == null || string.IsNullOrEmpty(expertData.F_UsingMark)) return;
                CheckUseingMask(expertData.F_UsingMark);
            });
        }
        else
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("companyName", SYLoadManager.Ins.MainUserInfo.F_UserCompany);
            data.Add("teamId", "");
            // An expert polls by its own unique code and checks its own using mark.
            data.Add("expertUniqueCode", SYLoadManager.Ins.MainUserInfo.F_UniqueCode);
            ServerMessManager.Ins.ExpertWaiting(data, (info) =>
            {
                if (info.state == "success" && !string.IsNullOrEmpty(info.data))
                {
                    UserInfo myDt = JsonUtility.FromJson<UserInfo>(info.data);
                    if (myDt == null || string.IsNullOrEmpty(myDt.F_UsingMark)) return;
                    CheckUseingMask(myDt.F_UsingMark);
                }
            });
        }
    }
    void CheckUseingMask(string mask)
    {
        // Any using mark other than "4" or "7" (both in a room) is taken as the room being gone.
        // Leaving goes through the quit button so the same handler runs as for a manual exit.
        if (mask != "4" && mask != "7")
        {
            QiutBtn.onClick.Invoke();
            UIManagerOld.Ins.ShowTips("通话结束：房间已解散", 3);
        }
    }

    /// <summary>
    /// Removes both the overlay and this component, which ends the repeating CallWait.
    /// </summary>
    void OnCallFinsh()
    {
        Destroy(CanvasRoot.gameObject);
        Destroy(this);
    }
}
