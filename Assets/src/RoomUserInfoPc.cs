/*
 * In Awake, fills the panel's Name and Account texts with F_UserName and F_NickName from
 * DataManager.userInfo, and makes the Logout button send Agora_AllUserIsLeave. Update is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomUserInfoPc : MonoBehaviour {

	void Awake ()
    {
        InitData();
	}

    private void InitData()
    {
        Text Name = transform.Find("Name").GetComponent<Text>();
        Text Account = transform.Find("Account").GetComponent<Text>();
        Button mLogout = transform.Find("Logout").GetComponent<Button>();

        Name.text = DataManager.userInfo.F_UserName;
        Account.text = DataManager.userInfo.F_NickName;

        mLogout.onClick.AddListener(Logout);
    }

    private void Logout()
    {
        EventCenter.DispatchEvent(ConstMsg.Agora_AllUserIsLeave);
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
