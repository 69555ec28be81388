/*
 * Forwards UI button clicks to the TestHome component on the GameController object and to the
 * shared TestHome.app engine for joining, leaving, camera, audio, data-stream messages and logout;
 * each frame it also starts screen sharing while the app's share flag is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ButtonHandler : MonoBehaviour
{
	bool mCoiceState = true;
	int mDSID = 3305;
	// Use this for initialization
	void Start()
	{

	}

	public void onButtonClicked(Button button)
	{
		GameObject controller = GameObject.Find("GameController");
		if (controller != null)
		{
			TestHome testHome = controller.GetComponent<TestHome>();
			if (testHome == null)
			{
				Debug.LogError("Missing game controller...");
				return;
			}
			// Buttons are told apart by name: JoinButton passes 1 and CreatButton passes 0 to the
			// same join handler.
			if (button.name == "JoinButton")
				testHome.onJoinButtonClicked(1);
			else if (button.name == "CreatButton")
				testHome.onJoinButtonClicked(0);
			else if (button.name == "LeaveButton")
				testHome.onLeaveButtonClicked();
		}
	}

	public void SwitchCam()
	{
		TestHome.app.mRtcEngine.SwitchCamera();
	}
	public void SwitchVoice()
	{
		// Starts true, so the first call disables audio.
		mCoiceState = !mCoiceState;
		if (mCoiceState)
		{
			TestHome.app.mRtcEngine.EnableAudio();
		}
		else
		{
			TestHome.app.mRtcEngine.DisableAudio();
		}
	}

	public void CreatDS(Text _text)
	{
		// Until this runs, messages go to the initial id 3305.
		mDSID = TestHome.app.CreatDataStream();
		_text.text += "数据流ID:"+mDSID+"\n";
	}
	public void SendStreamMessage(Text _text)
	{
		int _r = TestHome.app.SendStreamMessage(mDSID, _text.text);
		string _isSuccess = _r >= 0 ?  "成功" : "失败";
		Text _mText = GameObject.Find("StreamMessageText").GetComponent<Text>();
		_mText.text += "\n"+"ID="+_r+"DSID="+mDSID+"发送消息"+_isSuccess+":"+_text.text;
	}

	private void Update() {
		if(TestHome.app!=null&&TestHome.app.mCanShareScreen)
		{
			TestHome.app.shareScreen();
		}
	}

	public void QuitApp()
	{
		TestHome _testHome = GameObject.Find("GameController").GetComponent<TestHome>();
		_testHome.Logout();
	}
}
