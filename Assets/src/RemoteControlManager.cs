/*
 * Exchanges collaboration commands with remote users as "key=value;key=value" text over a data
 * stream. GetMesData parses the text into MesData, and OnStreamMessage screens it through
 * CheckMessToDo and CheckSignToken. It then acts on the command type in T and passes the raw text
 * on to the file-transfer, screenshot and model handlers. The Send methods build the same format
 * and send it on mDSID, which Start creates, so sending depends on Start having run. Remote
 * drawing coordinates are scaled through per-sender dictionaries keyed by Global.Ins.RemoteUID.
 * The annotation token in mCurExpertUid is shared by the receive path, SendTouchMessage and
 * CUR_EXPERT messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 协同远端控制器
/// </summary>
public partial class RemoteControlManager : MonoBehaviour
{
	/// <summary>
	/// Decoded fields of one message; any key missing from the text keeps its default, so a message
	/// without "T=" is read as T=1 (BTN) with B=1 (ButtonCmdState.DRAW). The meaning of B, D, P and
	/// U depends on T.
	/// </summary>
	public class MesData
	{
		public float X;
		public float Y;
		public int T = 1;
		public int B = 1;
		public int D = 1;
		public int P = 1;
		public uint U = 1;
		public string F = "0.jpg";
		public string S = "0.jpg";
	}

	/// <summary>
	/// ANCTOR is 0 and EXPERT is 1; Start maps TestHome.app.mUserType 0 to ANCTOR and any other
	/// value to EXPERT.
	/// </summary>
	private enum USERTYPE
	{
		ANCTOR, EXPERT
	}

	public Text mLogText;
	public Text mMessText;

	[SerializeField] private DrawToolsManager mToolsSrc;
	[SerializeField] public CDrawLineForTouch mDrawTouSrc;
	[SerializeField] private FileTransManager mFileTranSrc;
	public ModelControl mModelConSrc;

	Vector2 mYScreen, mUScreen;
	/// <summary>
	/// Last drawn position in the sender's coordinates, one per remote uid; the base that relative
	/// ONTOUCH points are added to. With no entry the getter falls back to the local screen centre
	/// using integer division, e.g. 1080 wide gives x=540.
	/// </summary>
	private Dictionary<uint, Vector2> mLastMessPosDic = new Dictionary<uint, Vector2>();
	private Vector2 LastMessPos
	{
		get
		{
			if (mLastMessPosDic.ContainsKey(Global.Ins.RemoteUID))
			{
				return mLastMessPosDic[Global.Ins.RemoteUID];
			}
			return new Vector2(Screen.width / 2, Screen.height / 2);
		}
		set
		{
			mLastMessPosDic[Global.Ins.RemoteUID] = value;
		}
	}
	/// <summary>
	/// Screen size reported by each remote uid in a SCREEN message; senders that never reported are
	/// assumed to be 1080x1920.
	/// </summary>
	private Dictionary<uint, ScreenInfo> mUViewInfoDic = new Dictionary<uint, ScreenInfo>();
	private ScreenInfo mUViewInfo
	{
		get
		{
			if (mUViewInfoDic.ContainsKey(Global.Ins.RemoteUID))
			{
				return mUViewInfoDic[Global.Ins.RemoteUID];
			}
			return new ScreenInfo(1080, 1920);
		}
	}
	/// <summary>
	/// Local target space for remote coordinates; the real screen size, except on PAD where it is
	/// fixed at 1080x1920 to match what SendScreenInfo reports for non-phones.
	/// </summary>
	ScreenInfo mYViewInfo;

	/// <summary>
	/// Data stream every send uses; stays 0 when TestHome.app is null in Start.
	/// </summary>
	[SerializeField]
	public int mDSID = 0;

	private USERTYPE mUserType = USERTYPE.EXPERT;
	/// <summary>
	/// Uid of the expert currently holding the annotation token; 0 means nobody holds it.
	/// </summary>
	public uint mCurExpertUid = 0;

	static RemoteControlManager mRemoteControl;
	/// <summary>
	/// Set in Awake, so it holds the most recently awakened instance.
	/// </summary>
	public static RemoteControlManager Instance => mRemoteControl;
	private void Awake()
	{
		mRemoteControl = this;
	}

	/// <summary>
	/// Registers with TestHome.app and the touch drawer, then picks the user type and opens the
	/// data stream. Experts get mDrawInScreen turned off.
	/// </summary>
	void Start()
	{
		if (TestHome.app != null)
		{
			TestHome.app.SetmRCMsrc(this);
		}

		mDrawTouSrc.SetmRCMsrc(this);

		if (TestHome.app != null)
		{
			mUserType = (USERTYPE)(TestHome.app.mUserType == 0 ? 0 : 1);
			mDSID = TestHome.app.CreatDataStream();
		}

		if (mUserType == USERTYPE.EXPERT)
			mDrawTouSrc.mDrawInScreen = false;

		InitData();

		mYScreen = new Vector2(Screen.width, Screen.height);
		mUScreen = new Vector2(1080, 1920);
		mYViewInfo = new ScreenInfo(Screen.width, Screen.height);

		if (UserLoad.Ins.RunPaltform == Platform.PAD)
		{
			mYViewInfo = new ScreenInfo(1080, 1920);
		}
	}

	#region Init
	private void InitData()
	{
		mFileTranSrc.mRemoteSrc = this;
	}
	/// <summary>
	/// Positions are 1-based. Tool buttons send BTN with their position, colour buttons send DATA
	/// with a positive position and size buttons with a negative one. The receiver tells colour
	/// from size by the sign.
	/// </summary>
	private void AddSendEvent()
	{
		int i = 0;
		foreach (var obj in mToolsSrc.m_toolsBtnList)
		{
			i++;
			// A per-iteration copy is needed because capturing i itself would give every listener
			// the final count.
			int k = i;
			obj.GetComponent<Button>().onClick.AddListener(delegate
			{
				SendBtnMessage(k);
			});
		}
		i = 0;
		foreach (var obj in mToolsSrc.m_colorBtnList)
		{
			i++;
			int k = i;
			obj.GetComponent<Button>().onClick.AddListener(delegate
			{
				SendDataMessage(k);
			});
		}
		i = 0;
		foreach (var obj in mToolsSrc.m_sizeBtnList)
		{
			i++;
			int k = -i;
			obj.GetComponent<Button>().onClick.AddListener(delegate
			{
				SendDataMessage(k);
			});
		}
		mToolsSrc.m_revokeBtn.GetComponent<Button>().onClick.AddListener(delegate
		{
			SendBtnMessage(3);
		});
		mToolsSrc.m_clearBtn.GetComponent<Button>().onClick.AddListener(delegate
		{
			SendBtnMessage(4);
		});
	}
	/// <summary>
	/// Binds the remote tool menu. Main tools send the id from GetButIdByName, which is 0 for
	/// unknown names. Sub-buttons send their dictionary value negated to match the negative
	/// ButtonCmdState values: value 3 sends B=-3 (MOVE_BACK), and the receiver negates it back to
	/// SetSonBtnId(3).
	/// </summary>
	public void AddBtnRemoteEvent()
	{
		int i = 0;
		foreach (var key in Global.Ins.RemoteTMSrc.mToolsBtnDic)
		{
			int v = GetButIdByName(key.Key);
			key.Value.onClick.AddListener(delegate
			{
				SendBtnMessage(v);
			});
		}
		i = 0;
		foreach (var key in Global.Ins.RemoteTMSrc.mToolSonBtnDic)
		{
			int v = key.Value;
			key.Key.onClick.AddListener(delegate
			{
				SendBtnMessage(-v);
			});
		}
		i = 0;
		foreach (var obj in Global.Ins.RemoteTMSrc.mColorBtnList)
		{
			i++;
			int k = i;
			obj.GetComponent<Button>().onClick.AddListener(delegate
			{
				SendDataMessage(k);
			});
		}
		i = 0;
		foreach (var obj in Global.Ins.RemoteTMSrc.mSizeBtnList)
		{
			i++;
			int k = -i;
			obj.GetComponent<Button>().onClick.AddListener(delegate
			{
				SendDataMessage(k);
			});
		}
		Global.Ins.RemoteTMSrc.mRevokeBtn.GetComponent<Button>().onClick.AddListener(delegate
		{
			SendBtnMessage((int)ButtonCmdState.REVOKE);
		});
		Global.Ins.RemoteTMSrc.mClearBtn.GetComponent<Button>().onClick.AddListener(delegate
		{
			SendBtnMessage((int)ButtonCmdState.CLEAN);
		});
	}


	#endregion
	void Update()
	{
	}
	/// <summary>
	/// 根据按钮名称，获取按钮编号
	/// </summary>
	/// <param name="_name"></param>
	/// <returns></returns>
	private int GetButIdByName(string _name)
	{
		// Returns the 1-based position of the name, which lines up with ButtonCmdState: the second
		// entry gives 2 (ARROW). Any name not in the list gives 0.
		string[] strs = { "画笔", "箭头", "顺序", "对错", "旋转", "模型" };
		for (int i = 0; i < strs.Length; i++)
		{
			if (_name == strs[i])
			{
				return i + 1;
			}
		}
		return 0;
	}
	#region Stream Event
	//验证是否有指令字权限
	private bool CheckSignToken(uint uid, MesData mesData)
	{
		if (Global.Ins.mUserType == 1)
			return true;
		if (Global.Ins.IsShotsing)
			return true;
		if ((SendCmdState)mesData.T != SendCmdState.DRAW)
			return true;
		//获取签发标注指令
		if (mCurExpertUid == 0 && (DrawCmd)mesData.P == DrawCmd.ONCLICK && uid != 0)
		{
			mCurExpertUid = uid;
			SendCurSignExpert(mCurExpertUid);
			return true;
		}
		if (mCurExpertUid == uid && mCurExpertUid != 0)
		{
			if ((DrawCmd)mesData.P == DrawCmd.ONUN)
			{
				mCurExpertUid = 0;
				SendCurSignExpert(mCurExpertUid);
			}
			return true;
		}
		if (mCurExpertUid == 0)
		{
			mCurExpertUid = uid;
			return true;
		}
		if (mCurExpertUid == uid)
		{
			return true;
		}
		return false;
	}
	//验证指令是否应该处理
	private bool CheckMessToDo(uint _userId, int messType)
	{
		if (messType == (int)SendCmdState.QUIT || messType == (int)SendCmdState.CONTROLLER || messType == (int)SendCmdState.UserType)
			return true;
		if (!Global.Ins.mRemoteMatchDic.ContainsKey(_userId) && (!Global.Ins.mRemoteMatchDic.ContainsKey(Global.Ins.mUserId) || Global.Ins.mRemoteMatchDic[Global.Ins.mUserId] != _userId))
		{
			MyLog.Log("不存在指令对象");
			if (messType != (int)SendCmdState.CONTROLLER && messType != (int)SendCmdState.UserType)
			{
				return false;
			}
		}
		else if (mUserType == USERTYPE.ANCTOR && Global.Ins.mRemoteMatchDic.ContainsKey(_userId) && Global.Ins.mRemoteMatchDic[_userId] != Global.Ins.mUserId)
		{
			MyLog.Log("指令对象不匹配");
			if (messType != (int)SendCmdState.CONTROLLER && messType != (int)SendCmdState.UserType)
			{
				return false;
			}
		}
		else if (mUserType == USERTYPE.EXPERT && !Global.Ins.mRemoteMatchDic.ContainsKey(Global.Ins.mUserId))
		{
			MyLog.Log("未添加指令权限");
			if (messType != (int)SendCmdState.CONTROLLER && messType != (int)SendCmdState.UserType)
			{
				return false;
			}
		}
		else if (mUserType == USERTYPE.EXPERT && Global.Ins.mRemoteMatchDic.ContainsKey(Global.Ins.mUserId) && Global.Ins.mRemoteMatchDic[Global.Ins.mUserId] != _userId)
		{
			MyLog.Log("指令所有权不匹配");
			if (messType != (int)SendCmdState.CONTROLLER && messType != (int)SendCmdState.UserType)
			{
				return false;
			}
		}
		else
		{
			MyLog.Log("筛选指令通过");
		}
		return true;
	}

	/// <summary>
	/// Handles one incoming message end to end. Every early return below also skips the forwarding
	/// to the other handlers at the end.
	/// </summary>
	public void OnStreamMessage(uint _userId, int streamId, string data, int length)
	{
		MesData mesData = GetMesData(data);

		if ((SendCmdState)mesData.T > SendCmdState.NULL)
			MyLog.Log("收到数据" + data);

		// Must come before any read of LastMessPos or mUViewInfo so those resolve to this sender's
		// entries.
		Global.Ins.RemoteUID = _userId;
		// A false result stops processing only for DRAW, when not drawing in screen and the Global
		// user type is 1; in every other case the message goes on.
		if (!CheckMessToDo(_userId, mesData.T))
		{
			if ((SendCmdState)mesData.T == SendCmdState.DRAW && !Global.Ins.DrawTouSrc.mDrawInScreen && Global.Ins.mUserType == 1)
				return;
		}
		// Drops TIPS and tracked AR_TRACK messages when the Global user type is 1, and untracked
		// AR_TRACK when it is not.
		if ((SendCmdState)mesData.T == SendCmdState.TIPS && Global.Ins.mUserType == 1
			|| (SendCmdState)mesData.T == SendCmdState.AR_TRACK && mesData.D == (int)ARState.ARTRACKED && Global.Ins.mUserType == 1
			|| (SendCmdState)mesData.T == SendCmdState.AR_TRACK && mesData.D != (int)ARState.ARTRACKED && Global.Ins.mUserType != 1
			)
			return;
		if (!CheckSignToken(_userId, mesData))
			return;
		switch ((SendCmdState)mesData.T)
		{
			case SendCmdState.BTN:
				switch ((ButtonCmdState)mesData.B)
				{
					case ButtonCmdState.DRAW:
					case ButtonCmdState.ARROW:
					case ButtonCmdState.ORDER:
					case ButtonCmdState.BINARY:
					case ButtonCmdState.ROTATE:
					case ButtonCmdState.MODEL:
					case ButtonCmdState.DELETE:
					case ButtonCmdState.MOVE:
					case ButtonCmdState.ZWD:
					case ButtonCmdState.EXTRA:
						// Tools are 0-based locally, so B=1 (DRAW) selects tool 0.
						Global.Ins.DrawMessSrc.SetCurrentTool(mesData.B - 1);
						MyLog.Log("更改工具" + Global.Ins.DrawMessSrc.m_currentTool);
						break;
					case ButtonCmdState.MODEL_BACK:
					case ButtonCmdState.ZWD_BACK:
					case ButtonCmdState.MOVE_BACK:
					case ButtonCmdState.DELETE_BACK:
					case ButtonCmdState.BINARY_BACK:
					case ButtonCmdState.ROTATE_BACK:
					case ButtonCmdState.ORDER_BACK:
					case ButtonCmdState.MODEL_VALRABEX_ASSETS:
					case ButtonCmdState.MODEL_UPLOAD:
					case ButtonCmdState.MODEL_VALRABEX:
						// Sub-menu ids arrive negative; B=-8 selects sub-button 8.
						Global.Ins.DrawMessSrc.SetSonBtnId(-mesData.B);
						MyLog.Log("更改工具" + Global.Ins.DrawMessSrc.m_currentTool + "子菜单" + (-mesData.B));
						break;
					case ButtonCmdState.REVOKE:
						Global.Ins.DrawMessSrc.Revoke(1);
						mLogText.text += "撤销;";
						break;
					case ButtonCmdState.CLEAN:
						Global.Ins.RevokeRemoteAll(0);
						mDrawTouSrc.Revoke(0);
						mLogText.text += "清空;";
						break;
				}
				break;
			case SendCmdState.DATA://工具属性变更指令
				// D=2 selects colour id 1, D=-3 sets size 3, and D=0 changes nothing.
				if (mesData.D > 0)
				{
					Global.Ins.DrawMessSrc.m_CurrentColorId = mesData.D - 1;
				}
				else if (mesData.D < 0)
				{
					Global.Ins.DrawMessSrc.m_cxSize = -mesData.D;
				}
				break;
			case SendCmdState.DRAW://画线操作指令
				// ONTOUCH points are offsets from the previous point: last (100,200) plus (5,-3)
				// gives (105,197). Other P values are absolute and map to TOUCHTYPE P-1.
				if ((DrawCmd)mesData.P == DrawCmd.ONTOUCH)
				{
					Global.Ins.DrawMessSrc.m_touchType = CDrawLineForMessage.TOUCHTYPE.ONTOUCH;
					mesData.X += LastMessPos.x;
					mesData.Y += LastMessPos.y;
				}
				else
				{
					Global.Ins.DrawMessSrc.m_touchType = (CDrawLineForMessage.TOUCHTYPE)(mesData.P - 1);
				}
				// Scales from the sender's reported screen to the local view through the
				// ScreenInfo ratio and real-position helpers.
				Vector2 mVec = new Vector2(mYViewInfo.RealX(mUViewInfo.RatioX((int)(mesData.X))), mYViewInfo.RealY(mUViewInfo.RatioY((int)(mesData.Y))));
				mVec = AdjustDrawPosForPC(mVec);
				if (Global.Ins.IsShotsing && Global.Ins.mUserType == 0)
				{
					// Undoes the division by CamView.ViewRadio that SendTouchMessage applies while
					// a screenshot is in progress.
					mVec *= CamView.ViewRadio;
				}

				Global.Ins.DrawMessSrc.ControlByTools(mVec);
				// Stored in the sender's coordinates, not the local mVec, so the next offset adds
				// in the same space.
				LastMessPos = new Vector2((int)(mesData.X), (int)(mesData.Y));
				break;
			case SendCmdState.AR_SWITCH:
				Global.Ins.mPlayingAR = (mesData.D == 1 ? true : false);
				break;
			case SendCmdState.AR_STATE:
				// The sender must already be in mAllUserDic, added by a UserType message, or the
				// indexer throws. Users of the same type ignore each other's AR state.
				if (Global.Ins.mAllUserDic[_userId] == Global.Ins.mUserType)
					return;
				// Values 1–2 switch AR, 3–4 announce a mode change, and 5–6 report the sender's
				// current mode.
				if (mesData.D <= (int)ARState.ARCANCEL)
				{
					bool isPlaying = (mesData.D == 1 ? true : false);
					if (mUserType == USERTYPE.ANCTOR)
					{
						// The anchor switches, then replies with D+2: 1 (ARTRACKED) replies 3
						// (ANNOTATION), and 2 replies 4 (HOVER).
						Global.Ins.RemoArConSrc.SwitchAR(isPlaying, mesData.D + 1, () =>
						{
							string mData = "T=" + (int)SendCmdState.AR_STATE + ";D=" + (mesData.D + 2).ToString();
							TestHome.app.SendStreamMessage(mDSID, mData);
						});
					}
					else
					{
						Global.Ins.RemoteUIMan.SwitchARModeBtn(isPlaying);
						Global.Ins.mPlayingAR = isPlaying;
					}
				}
				else if(mesData.D <= (int)ARState.HOVER)
				{
					var announce=mesData.D==(int)ARState.ANNOTATION?
						UserLoad.mLanguage.GetLangText("对方已切换至空间标注模式"):
						UserLoad.mLanguage.GetLangText("对方已切换至激光笔模式");
					Global.Ins.FileTranMSrc.ShowTips(announce);
				}
				else if (mesData.D <= (int)ARState.CURHOVER)
				{
					// Parsed as (D == CURANNOTATION) == mPlayingAR, so nothing changes when both
					// sides are already in the same mode.
					if(mesData.D== (int)ARState.CURANNOTATION == Global.Ins.mPlayingAR)
					{
						MyLog.Log("协同对象AR模式与己一致");
						return;
					}
					Global.Ins.mPlayingAR =mesData.D== (int)ARState.CURANNOTATION;
					var announce = mesData.D == (int)ARState.CURANNOTATION ?
						UserLoad.mLanguage.GetLangText("对方当前为空间标注模式"):
						UserLoad.mLanguage.GetLangText("对方当前为激光笔模式");
					Global.Ins.FileTranMSrc.ShowTips(announce);
					Global.Ins.RemoteUIMan.SwitchARModeBtn(mesData.D == (int)ARState.CURANNOTATION);
				}
				break;
			case SendCmdState.CONTROLLER:
				MyLog.Log("收到" + _userId + "协同对象消息：" + data);
				// D=1 pairs the sender with U, D=2 removes the sender's pairing, and D=3 addressed
				// to this user calls SendAddRemoteMatch(0).
				if (mesData.D == 1)
				{
					MyLog.Log("添加协同对象。。");
					Global.Ins.AddRemoteMatch(_userId, mesData.U);
					MyLog.Log("协同对象:" + mesData.U + ",UID:" + Global.Ins.mUserId + ",用户类型:" + Global.Ins.mUserType);
					// When an anchor is chosen as a target, it answers with its AR mode and screen
					// size so the peer can scale its coordinates.
					if (mesData.U == Global.Ins.mUserId && Global.Ins.mUserType == 0)
					{
						MyLog.Log("协同对象为自己，返回当前AR模式");
						SendARState(Global.Ins.mPlayingAR);
						SendScreenInfo();
					}
				}
				else if (mesData.D == 2)
				{
					Global.Ins.DeleteRemoteMatch(_userId);
				}
				else if (mesData.D == 3)//拒绝协同对象请求
				{
					if (mesData.U == Global.Ins.mUserId)
					{
						Global.Ins.UserViewMan.SendAddRemoteMatch(0);
					}
				}
				break;
			case SendCmdState.UserType:
				Debug.Log("收到用户类型消息:" + (mesData.D == 0 ? "工人" : "专家"));
				// Records the sender's type; an anchor sender (D=0) is also paired to this user.
				Global.Ins.AddUserDic(_userId,mesData.D);
				if (mesData.D == 0)
				{
					Global.Ins.AddRemoteMatch(Global.Ins.mUserId, _userId);
				}
				Debug.Log("收到用户类型消息:" + (mesData.D == 0 ? "工人" : "专家"));
				break;
			case SendCmdState.TEXT:
				MyLog.Log("收到文字信息");
				Global.Ins.RemoteUIMan.ShowTalkForMess(mesData.F);
				break;
			case SendCmdState.CHAT:
				Debug.Log("收到文字信息");
				Global.Ins.ChatUIMan.AddChatItem(mesData.F, "远端用户");
				Global.Ins.RemoteUIMan.ShowTalkForMess(mesData.F);
				break;
			case SendCmdState.LINE:
				GetPointsFormMess(mesData.F);
				break;
			case SendCmdState.TOOLS://远端标注工具指令发送
				Global.Ins.DrawMessSrc.SetToolsInfo(mesData.B, mesData.D, mesData.P);
				// U>0 means the sender was taking a screenshot; if that sender is an anchor and no
				// screenshot is running here, one is started.
				if (!Global.Ins.IsShotsing && mesData.U > 0 && Global.Ins.mAllUserDic[_userId] == 0)
				{
					Global.Ins.ShortMSrc.DoShotsBtnEVent();
				}
				break;
			case SendCmdState.CUR_EXPERT:
				mCurExpertUid = mesData.U;
				break;
			case SendCmdState.SCREEN://收到远端屏幕信息
				MyLog.Log("收到用户屏幕信息：" + mesData.X + "," + mesData.Y);
				// AddUViewInfo keeps the first size a uid reported, so later SCREEN messages only
				// change mUScreen.
				mUScreen = new Vector2(mesData.X, mesData.Y);
				AddUViewInfo(_userId, new ScreenInfo((int)(mesData.X), (int)(mesData.Y)));
				break;
			case SendCmdState.QUIT:
				// Only the user named in U leaves the channel.
				if (mesData.U == Global.Ins.mUserId)
				{
					Global.Ins.AgoraMan.onLeaveButtonClicked();
				}
				break;
			case SendCmdState.View_TechnicalDocs: // 显示技术文档
				if (Global.Ins.mUserType == 0 && mesData.F!="")
				{
					Global.Ins.TRDataMan.SetViewActive(true, 0.3f, mesData.F);
				}
				break;
		}
		// Reached for every message that was not dropped above, whatever its type, so the other
		// handlers see the raw text too.
		mFileTranSrc.OnStreamMessage(_userId, streamId, data, length);
		Global.Ins.ShortMSrc.OnStreamMessage(_userId, streamId, data, length);
		if (mModelConSrc)
		{
			mModelConSrc.OnStreamMessage(_userId, streamId, data, length);
		}
	}
	#endregion

	#region 指令发送
	//显示数据表
	public void SendShowTRData(string id)
	{
		// The text goes into F unescaped. Because GetMesData splits on ';', a ';' in the text
		// would cut the field short.
		string str = "T=" + (int)SendCmdState.View_TechnicalDocs + ";F=" + id;
		TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, str);
	}
	//签发标注指令发送
	private void SendCurSignExpert(uint uid)
	{
		string str = "T=" + (int)SendCmdState.CUR_EXPERT + ";U=" + uid;
		TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, str);
	}
	//工具指令发送
	public void SendToolsInfo(int color, int size, int tool)
	{
		// U tells the receiver whether this side is taking a screenshot, which can start one
		// there.
		string mData = "T=" + (int)SendCmdState.TOOLS + ";B=" + color
			+ ";D=" + size + ";P=" + tool +
			";U=" + (Global.Ins.IsShotsing ? "1" : "0");
		TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, mData);
	}
	//关闭图片信息
	public void SendCloseRemoteFile(int type = 1)
	{
		string str = "T=" + (int)SendCmdState.FILE_CLOSE + ";D=" + type;
		TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, str);
		Debug.Log("发送关闭远端图片指令:" + str);
	}
	//发送协同对象请求
	public void ReqRemoteMatch(uint uid)
	{
		string mData = "T=" + (int)SendCmdState.CONTROLLER + ";D=3;U=" + uid; ;
		TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, mData);
	}

	//发送用户屏幕信息
	public void SendScreenInfo()
	{
		// Phones always report portrait order, so a landscape 2340x1080 screen sends
		// x=1080;y=2340. Other platforms report a fixed 1080x1920. The lowercase keys are accepted
		// by GetMesData.
		if (UserLoad.Ins.RunPaltform == Platform.PHONE)
		{
			if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
			{
				TestHome.app.SendStreamMessage(mDSID, "T=" + (int)SendCmdState.SCREEN + ";x=" + Screen.width + ";y=" + Screen.height);
			}
			else
			{
				TestHome.app.SendStreamMessage(mDSID, "T=" + (int)SendCmdState.SCREEN + ";x=" + Screen.height + ";y=" + Screen.width);
			}
		}
		else
			TestHome.app.SendStreamMessage(mDSID, "T=" + (int)SendCmdState.SCREEN + ";x=1080" + ";y=1920");
	}
	//发送文字信息
	public void SendTalkMess(string id)
	{
		string str = "T=" + (int)SendCmdState.TEXT + ";F=" + id;
		TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, str);
	}

	public void SendChatMessDaly(string str,float daly = 2f)
    {
		// The coroutine runs on this component, so the delayed send is lost if the component is
		// disabled or destroyed first.
		StartCoroutine(DoSendChatMessDaly(str, daly));
	}

	public IEnumerator DoSendChatMessDaly(string str, float daly = 2f)
	{
		yield return new WaitForSeconds(daly);
		Global.Ins.ChatUIMan.OnSendBtnClick(str);
	}

	public void SendChatMess(string str)
	{
		string mess = "T=" + (int)SendCmdState.CHAT + ";F=" + str;
		int res = TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, mess);
		Debug.Log("Res:" + res + "发送文字：" + str);
	}
	//发送用户类型指令
	public void SendUserType()
	{
		string str = "T=" + (int)SendCmdState.UserType + ";D=" + (mUserType == USERTYPE.EXPERT ? 1 : 0);
		TestHome.app.SendStreamMessage(mDSID, str);
		MyLog.Log("发送用户类型数据");
	}
	//同步工具指令
	public void SendToolsInfo()
	{
		// Sends the same UserType message as SendUserType.
		string str = "T=" + (int)SendCmdState.UserType + ";D=" + (mUserType == USERTYPE.EXPERT ? 1 : 0);
		TestHome.app.SendStreamMessage(mDSID, str);
		MyLog.Log("发送当前工具数据");
	}
	//发送退出房间指令
	public void SendLeaveRoomMess(uint uid)
	{
		string str = "T=" + (int)SendCmdState.QUIT + ";U=" + uid;
		TestHome.app.SendStreamMessage(mDSID, str);
		Debug.Log("退出房间:" + uid);
	}
	//发送当前AR模式状态信息
	public void SendARState(bool isPlaying)
	{
		// Sends 5 or 6, which the receiver handles in its current-mode branch of AR_STATE.
		string str = "T=" + (int)SendCmdState.AR_STATE + ";D=" + (isPlaying ? ((int)ARState.CURANNOTATION).ToString() : ((int)ARState.CURHOVER).ToString());
		MyLog.Log(TestHome.app.SendStreamMessage(Global.Ins.RemoteSrc.mDSID, str) + "发送当前AR模式信息");
	}

	//发送按钮消息
	public void SendBtnMessage(int _btnId)
	{
		string str = "T=" + (int)SendCmdState.BTN + ";B=" + _btnId;
		TestHome.app.SendStreamMessage(mDSID, str);
		MyLog.Log("发送按钮消息：" + _btnId + ";");
	}
	//发送更改文本消息
	public void SendDataMessage(int _btnId)
	{
		string str = "T=" + (int)SendCmdState.DATA + ";D=" + _btnId;
		TestHome.app.SendStreamMessage(mDSID, str);
	}
	//发送标注，画线发送消息
	public void SendTouchMessage(int _touchType, Vector3 _vec)
	{
		if (Global.Ins.IsShotsing && Global.Ins.mUserType == 0)
		{
			// The receiver multiplies by CamView.ViewRadio again.
			_vec = (Vector2)_vec / CamView.ViewRadio;
		}
		// Experts other than the token holder cannot draw. The tip shows only for touch type 1
		// (ONCLICK), so a drag does not repeat it on every point.
		if ((Global.Ins.mUserType == 1 && Global.Ins.mUserId != mCurExpertUid && mCurExpertUid != 0) == true)
		{
			if (_touchType == 1)
			{
				if (Global.Ins.mUserNameDic.ContainsKey(mCurExpertUid))
				{
					Global.Ins.FileTranMSrc.ShowTips(Global.Ins.mUserNameDic[mCurExpertUid] + "正在标注,请稍后尝试");
				}
				else
				{
					Global.Ins.FileTranMSrc.ShowTips("其他专家正在标注,请稍后尝试");
				}
			}
			return;
		}
		Debug.Log("采集坐标：" + _vec.x + ",y=" + _vec.y);
		_vec = AdjustTouchPosForPC(_vec, _touchType);
		string str;
		if (TestHome.app.mUserType == 1 == Global.Ins.DrawTouSrc.mDrawInScreen)
		{
			str = "T=" + (int)SendCmdState.DRAW + ";P=" + _touchType + ";X=" + _vec.x + ";Y=" + _vec.y;
		}
		else
		{
			Debug.Log("发送坐标：x=" + _vec.x + ",y=" + _vec.y);
			str = "T=" + (int)SendCmdState.DRAW + ";P=" + _touchType + ";X=" + _vec.x + ";Y=" + _vec.y;
		}
		if (TestHome.app != null)
		{
			TestHome.app.SendStreamMessage(mDSID, str);
		}

	}
	//更改pc位置坐标
	//pos：远端坐标，type远端问题类型
	private Vector3 AdjustTouchPosForPC(Vector3 pos, int type = 0)
	{
		// Phones send raw positions. Elsewhere, positions are mapped into a 1080x1920 reference
		// frame over the view rect, or 1920x1080 when the remote view is horizontal. Example,
		// vertical: fourSize (540,960) gives posG (0.5,0.5), so a touch 20 px right of the rect's
		// left edge becomes 40.
		if (UserLoad.Ins.RunPaltform == Platform.PHONE)
			return pos;
		var rect = Global.Ins.ConViewSize.mRect;
		Vector2 fourSize = (Screen.width * rect.rect.size / 1920);
		if (Global.Ins.RemoteViewType == ViewType.Horizontal)
			fourSize = (Screen.height * rect.rect.size / 1080);

		Vector2 posG = new Vector2(fourSize.x / 1080, fourSize.y / 1920);
		if (Global.Ins.RemoteViewType == ViewType.Horizontal)
		{
			posG = new Vector2(fourSize.x / 1920, fourSize.y / 1080);
		}

		// Treats rect.position as the view's centre, so subtracting half the size gives its
		// lower-left corner, truncated to whole pixels.
		Vector3 posStart = rect.position - new Vector3(fourSize.x / 2, fourSize.y / 2);
		posStart = new Vector3((int)(posStart.x), (int)(posStart.y), (int)(posStart.z));

		// Types 4 and above are only scaled, not shifted by the corner; SendLinePoints uses the
		// default 0, so its points are shifted.
		if (type < 4)
		{
			pos = pos - posStart;
		}
		pos = new Vector3((int)(pos.x / posG.x), (int)(pos.y / posG.y), 0);
		return pos;
	}
	//多点发送
	public void SendLinePoints(List<Vector2> _points)
	{
		// Fewer than two points sends nothing. The first point is absolute and each later one is
		// an offset from the previous: (10,20),(13,18),(13,25) becomes "10,20|3,-2|0,7".
		if (_points.Count <= 1) return;
		string mStr = "T=" + (int)SendCmdState.LINE + ";F=";
		Vector2 temPoint = Vector2.zero;
		bool isStart = true;
		foreach (var v in _points)
		{
			Vector3 _vec = v;
			if (Global.Ins.IsShotsing && Global.Ins.mUserType == 0)
			{
				_vec = v / CamView.ViewRadio;
			}
			Vector3 mVec = AdjustTouchPosForPC(_vec);
			int x = (int)(mVec.x);
			int y = (int)(mVec.y);
			if (isStart)
			{
				isStart = false;
				temPoint = new Vector2(x, y);
				mStr += x + "," + y;
			}
			else
			{
				mStr += "|" + (x - (int)temPoint.x) + "," + (y - (int)temPoint.y);
				temPoint = new Vector2(x, y);
			}
		}
		TestHome.app.SendStreamMessage(mDSID, mStr);
	}

	//解析并显示多点信息
	private void GetPointsFormMess(string str)
	{
		// Rebuilds absolute points by summing the offsets, then converts each one like a DRAW
		// point. A malformed first piece aborts; a malformed later piece is skipped, and the next
		// offset adds to the last good point. A non-integer number throws from int.Parse.
		List<Vector2> mPoints = new List<Vector2>();
		string[] pointMess = str.Split('|');
		MyLog.Log("解析出" + pointMess.Length + "个点");
		Vector2 mPoint = Vector2.zero;
		bool IsStart = true;
		foreach (string point in pointMess)
		{
			string[] mStrVP = point.Split(',');
			if (IsStart)
			{
				IsStart = false;
				if (mStrVP.Length == 2)
				{
					mPoint = new Vector2(int.Parse(mStrVP[0]), int.Parse(mStrVP[1]));
					Vector2 mV = new Vector2(mYViewInfo.RealX(mUViewInfo.RatioX((int)(mPoint.x))), mYViewInfo.RealY(mUViewInfo.RatioY((int)(mPoint.y))));

					mV = AdjustDrawPosForPC(mV);
					if (Global.Ins.IsShotsing && Global.Ins.mUserType == 0)
					{
						mV *= CamView.ViewRadio;
					}
					mPoints.Add(mV);
				}
				else
				{
					MyLog.Log("初始点解析失败：" + point);
					return;
				}
			}
			else
			{
				if (mStrVP.Length == 2)
				{
					Vector2 vector2Mess = new Vector2(int.Parse(mStrVP[0]), int.Parse(mStrVP[1]));
					mPoint = new Vector2(vector2Mess.x + (int)mPoint.x, vector2Mess.y + (int)mPoint.y);
					Vector2 mV = new Vector2(mYViewInfo.RealX(mUViewInfo.RatioX((int)(mPoint.x))), mYViewInfo.RealY(mUViewInfo.RatioY((int)(mPoint.y))));
					mV = AdjustDrawPosForPC(mV);
					if (Global.Ins.IsShotsing && Global.Ins.mUserType == 0)
					{
						mV *= CamView.ViewRadio;
					}
					mPoints.Add(mV);
				}
			}
		}
		MyLog.Log("可用点数：" + pointMess.Length);
		// Parsed as (type == 1) == mDrawInScreen: experts draw only when drawing in screen, and
		// others only when not.
		if (mPoints.Count > 1 && Global.Ins.mUserType == 1 == Global.Ins.DrawTouSrc.mDrawInScreen)
		{
			Global.Ins.DrawMessSrc.DrawALine(mPoints);
		}
		return;
	}
	/// <summary>
	/// 解析字符串消息
	/// </summary>
	/// <param name="_data"></param>
	public MesData GetMesData(string _data)
	{
		// Keys are one letter, in either case, and unknown keys are ignored. The split on '=' is
		// limited to two parts, so F and S keep any further '='. An empty piece, as after a
		// trailing ';', falls to default. A bad number throws from Parse.
		MesData mesData = new MesData();
		string[] mStrs = _data.Split(';');
		foreach (string _s in mStrs)
		{
			string[] mVals = _s.Split(new char[] { '=' }, 2);
			switch (mVals[0])
			{
				case "T":
				case "t":
					mesData.T = int.Parse(mVals[1]);
					break;
				case "B":
				case "b":
					mesData.B = int.Parse(mVals[1]);
					break;
				case "D":
				case "d":
					mesData.D = int.Parse(mVals[1]);
					break;
				case "P":
				case "p":
					mesData.P = int.Parse(mVals[1]);
					break;
				case "u":
				case "U":
					mesData.U = uint.Parse(mVals[1]);
					break;
				case "X":
				case "x":
					mesData.X = float.Parse(mVals[1]);
					break;
				case "Y":
				case "y":
					mesData.Y = float.Parse(mVals[1]);
					break;
				case "F":
				case "f":
					mesData.F = mVals[1];
					break;
				case "S":
				case "s":
					mesData.S = mVals[1];
					break;
				default:
					break;
			}
		}
		return mesData;
	}
	#endregion

	/// <summary>
	/// Only the first report per uid is stored. The last position is seeded with zero, so an
	/// ONTOUCH offset that arrives before any absolute point is added to the origin rather than the
	/// screen centre.
	/// </summary>
	private void AddUViewInfo(uint uid, ScreenInfo info)
	{
		if (!mUViewInfoDic.ContainsKey(uid))
		{
			mUViewInfoDic.Add(uid, info);
		}
		if (!mLastMessPosDic.ContainsKey(uid))
		{
			mLastMessPosDic.Add(uid, Vector2.zero);
		}
	}
	#region 信息输出
	/// <summary>
	/// Debug helper that logs a local x before and after RealX.
	/// </summary>
	public void testX(float x)
	{
		Debug.Log(x + ":" + mYViewInfo.RealX(x));
	}
	public void testY(float y)
	{
		Debug.Log(y + ":" + mYViewInfo.RealY(y));
	}

	/// <summary>
	/// Debug helper that logs the local view layout.
	/// </summary>
	public void ShowScreenInfo()
	{
		Debug.Log(Screen.width + "," + Screen.height);
		Debug.Log("w=" + mYViewInfo.Width);
		Debug.Log("h=" + mYViewInfo.Height);
		Debug.Log("StartY=" + mYViewInfo.StartY);
		Debug.Log("EndY=" + mYViewInfo.EndY);
		Debug.Log("UseY=" + mYViewInfo.UseY);
	}
	#endregion
}
//指令类型
public enum SendCmdState
{
	/// <summary>
	/// Values of the T key on the wire.
	/// </summary>
	NULL = 0,
	BTN = 1,//按钮编号
	DATA = 2,//按钮数值
	DRAW = 3,//画线
	TIPS = 6,
	AR_SWITCH = 7,
	AR_TRACK = 8,
	AR_STATE = 9,
	CONTROLLER = 12,	
	/// <summary>
	/// Implicitly 13, one after CONTROLLER.
	/// </summary>
	UserType,
	TEXT = 16,
	CHAT = 17,
	LINE = 20,
	TOOLS = 21,
	CUR_EXPERT = 22,
	SCREEN = 30,
	QUIT = 40,
	FILE_CLOSE = 14,
	View_TechnicalDocs = 50,
	MODELLOAD = 100,
	EXPERT_HELP = 60
}

/// <summary>
/// Values of the P key in DRAW messages: ONCLICK claims the annotation token, ONUN releases it, and
/// ONTOUCH carries an offset from the previous point.
/// </summary>
public enum DrawCmd
{
	ONCLICK = 1,
	ONTOUCH = 4,//发送采集指令
	ONUN = 3,//发送释放指令
}
//工具状态指令
public enum ButtonCmdState
{
	/// <summary>
	/// Positive values 1–10 are main tools, numbered consecutively, so ARROW is 2 and EXTRA is 10;
	/// the receiver subtracts 1 to get the tool index.
	/// </summary>
	DRAW = 1,
	ARROW,
	ORDER,
	BINARY,
	ROTATE,
	MODEL,
	DELETE,
	MOVE,
	ZWD,
	EXTRA,
	REVOKE = 21,
	CLEAN = 22,

	/// <summary>
	/// Negative values are sub-menu ids; the receiver negates them before SetSonBtnId.
	/// </summary>
	MODEL_BACK = -1,
	ZWD_BACK=-2,
	MOVE_BACK = -3,
	DELETE_BACK = -4,
	BINARY_BACK = -5,
	ROTATE_BACK = -6,
	ORDER_BACK = -7,

	MODEL_VALRABEX=-8,
	MODEL_UPLOAD=-9, //-9 ：上传本地
	MODEL_VALRABEX_ASSETS=-10
}

public enum ARState
{
	/// <summary>
	/// Numbered 1 to 6 in order; AR_STATE treats 1–2, 3–4 and 5–6 as three groups.
	/// </summary>
	ARTRACKED = 1, ARCANCEL, ANNOTATION, HOVER, CURANNOTATION, CURHOVER
}
