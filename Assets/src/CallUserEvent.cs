/*
 * Clicking the attached Button starts a call to the user held in UserId and UserName through the
 * assigned PubRoomManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CallUserEvent : MonoBehaviour
{
    public string UserId = "";
    public string UserName = "";
    public PubRoomManager mPRMan;
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(CallUser);
        gameObject.AddComponent<EventTrigger>();
    }
    void CallUser()
    {
        // Acts only when mPRMan has no JoinRoomEvent set. It then asks UserLoad whether the
        // session is live, and only if so sets callCount to 2, copies the callee's id and name
        // into the room manager, and calls CheckCallState.
        if(mPRMan.JoinRoomEvent==null){
            UserLoad.Ins.SendLiveMess((bool live)=>{
                if(!live)return;
                Debug.Log("32211呼叫用户"+UserId);
                ServerMessManager.Ins.callCount = 2;//呼叫
                mPRMan.mCallId = UserId;
                mPRMan.mCallname = UserName;
                mPRMan.CheckCallState();
            });
        }
    }
    public void OnClick()
    {
        Debug.Log("32211点击测试");
    }
    void Update() { }
}
