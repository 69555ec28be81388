/*
 * A long-lived controller for the video calling flow. The first instance survives scene loads and
 * destroys later copies. It joins a shared hall channel, leaves the hall to join a private channel
 * after a short delay, and on leaving tears the call down and loads the next scene by platform.
 * The call and hall objects are static and created only when null, so each is reused until it is
 * set back to null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using io.agora.rtc.demo;


public class TestHome : MonoBehaviour {

	public static TestHelloUnityVideo app = null;
	public static PubChannel hall = null;
	private ArrayList permissionList = new ArrayList ();
	string LoadSceneName = "UserLoad";
	string HomeSceneName = "MenuScene";
	string PlaySceneName = "ChannelScene";
	string mChannelName = "";
	static TestHome mHome;

	public static TestHome Ins {
		get { return mHome;}

	}

	[SerializeField]
	private string AppID = "your_appid";

	private void Awake()
	{
		// Later copies destroy themselves, so only the first instance handles calls.
		if (mHome != null)
		{
			Destroy(this.gameObject);
		}
		else
		{
			mHome = this;
			permissionList.Add (Permission.Microphone);
			permissionList.Add (Permission.Camera);
			StartCoroutine(CheckPermissions());
			DontDestroyOnLoad(this.gameObject);
			// Keeps the screen on for the whole session.
			Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
		}
	}


	void Start () {
		CheckAppId ();
	}

	void CheckAppId(){
		
	}
 
	IEnumerator CheckPermissions() {
		yield return 0;  
	}
  
	public void onJoinButtonClicked(int userType = 1)
	{
		if (app == null)
		{
			// The call object is created and its engine loaded only once; later joins reuse it
			// with its first user type.
			app = new TestHelloUnityVideo();
			app.loadEngine(AppID);
			app.mUserType = userType;
			app.mChannelName = mChannelName;
		}

		app.join(mChannelName);
		SceneManager.LoadScene(PlaySceneName, LoadSceneMode.Single);
	}
 
	public void onLeaveButtonClicked()
	{
		if (app != null) {
			Global.Ins.ShortMSrc.StopShotsAuto(app.mCallCount);
			Global.Ins.ChatUIMan.OnSendBtnClick(UserLoad.UserName + "退出通话");
			var roomId = app.mChannelName;
			ServerMessManager.Ins.LeaveRoom(roomId);
			app.leave ();  
			app.unloadEngine ();
			app = null;
			if (SYLoadManager.Ins.RunPaltform == Platform.PHONE) //手机端退出
            {
				Debug.Log("切换为竖屏111");
				Screen.orientation = ScreenOrientation.Portrait;
				Debug.Log("切换为竖屏222");
				// Waits a few frames after the portrait switch before loading the menu.
				StartCoroutine(LeaveSceneEvent(5, roomId));
			}
            else//PC端退出
            {
				SYLoadManager.Ins.LoadScene(MyScene.UserListScene,null);
				Destroy(this.gameObject);
			}
		}
	}

	private IEnumerator LeaveSceneEvent(int dalyFm, string roomId)
    {
		var frame = 0;
		Debug.Log("退出房间：" + roomId);
		yield return new WaitUntil(() =>
		   {
			   // WaitUntil evaluates this once per frame, so with dalyFm 5 the wait ends on the
			   // sixth evaluation.
			   return ++frame > dalyFm;
		   });
		SYLoadManager.Ins.LoadScene(MyScene.MenuScene, () =>
        {
			Debug.Log("切换到主菜单场景");
			// For users, fills the expert scoring panel with the waiting expert's details and the
			// room id, then shows it.
			if (SYLoadManager.Ins.Role== SYLoadManager.RoleType.User)
            {
				AssistanceUIManager.Ins.mexpScoreMan.ExpertName = SYLoadManager.Ins.MainUserInfo.F_WaitName;
				AssistanceUIManager.Ins.mexpScoreMan.ExpertAcc = SYLoadManager.Ins.MainUserInfo.F_WaitAccount;
				AssistanceUIManager.Ins.mexpScoreMan.ExpertHeadIco = SYLoadManager.Ins.MainUserInfo.F_WaitHeaderUrl;
				AssistanceUIManager.Ins.mexpScoreMan.AssistOrderId = roomId;
				AssistanceUIManager.Ins.mexpScoreMan.SetViewActive(true);
				Debug.Log("专家评分，协助单号：" + AssistanceUIManager.Ins.mexpScoreMan.AssistOrderId);
			}
			
		});
		Destroy(this.gameObject);
	}
  
	public void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
	{
		if(scene.name == PlaySceneName){
			SceneManager.sceneLoaded -= OnLevelFinishedLoading;
		}
	}
  
 
 
	private void OnApplicationPause(bool paused)
	{
		if (app != null)
		{
			app.EnableVideo(paused);
		}
	}
 
	private void OnApplicationQuit()
	{
		if (app != null)
		{
			app.unloadEngine();
		}
		if (hall != null)
		{
			hall.unloadEngine();
		}
	}
  

	public void JoinPubChannel(){
		MyLog.Log("即将加入大厅");
		UserLoad.UsldState = UserLoad.UserLoadState.ONLOAD;
		UserLoad.Ins.mLogoutEvent = Logout;
		if (hall == null) {
			hall = new PubChannel();
			hall.loadEngine(AppID);
			hall.mChannelName = UserLoad.CompanyId;
		}
		// The channel name is the company id, so all users of one company share the hall.
		hall.join (hall.mChannelName);

		GameObject.Find ("Canvas").GetComponent<PubChannelManager> ().OnCreateChannelFinish ();
	}

	public void LeavePubChannel(){
		if (hall != null) {
			hall.leave ();
			hall.unloadEngine ();
			hall = null;
		}
	}


	public void JoinPriChannel(uint _id, int _userType){
		if (hall != null) {
			// The hall channel is left and its engine unloaded before the private call is set up.
			hall.leave ();
			hall.unloadEngine ();
			hall = null;
		}
		mChannelName = _id.ToString();
		UserLoad.UsldState = UserLoad.UserLoadState.ONCALL;
		UserLoad.Ins.SendLiveMessByCode((int)LIVEOPTYPE.LIVE_ALLOW_TALK);
		// Logging out during a call first leaves it. On phone, StopAllCoroutines then also stops
		// the LeaveSceneEvent that was just started, leaving Logout to load the UserLoad scene.
		UserLoad.Ins.mLogoutEvent = () => { onLeaveButtonClicked(); StopAllCoroutines(); Logout(); };
		if (_userType == 0) {
			// Invoke finds the method by name, so renaming joincha0 or joincha1 breaks the join.
			Invoke("joincha0", 0.1f);
		} else {
			Invoke("joincha1", 0.1f);
		}
	}

	public void JoinMeetRoom(string _id, int _userType)
	{
		mChannelName = _id;
		UserLoad.UsldState = UserLoad.UserLoadState.ONCALL;
		UserLoad.Ins.SendLiveMessByCode((int)LIVEOPTYPE.LIVE_ALLOW_TALK);
		UserLoad.Ins.mLogoutEvent = () => { onLeaveButtonClicked(); StopAllCoroutines(); Logout(); };
		if (_userType == 0)
		{
			Invoke("joincha0", 0.1f);
		}
		else
		{
			Invoke("joincha1", 0.1f);
		}
	}

	void joincha0(){
		onJoinButtonClicked (0);
	}
	void joincha1(){
		onJoinButtonClicked (1);
	}


	public void Logout(){
		UserLoad.UsldState = UserLoad.UserLoadState.FREE;
		UserLoad.Ins.SendLiveMessByCode((int)LIVEOPTYPE.LIVE_CANCEL_TALK);
		SceneManager.LoadScene ("UserLoad", LoadSceneMode.Single);
		// Subscribed after the load request; SceneLoadCallBack unsubscribes itself, so it acts
		// only once.
		SceneManager.sceneLoaded += SceneLoadCallBack;
	}

	private IEnumerator DoLogout(){
		yield break;
	}

	private void SceneLoadCallBack(Scene scene, LoadSceneMode sceneType){
		SceneManager.sceneLoaded -= SceneLoadCallBack;
	}

}
