/*
 * Drives the main menu scene: a state machine in m_UI_SATATE takes the player from policy consent
 * through social or guest login, joining and social linking to loading saved data, then waits in
 * READY_TOUCH for button presses. Update advances the early states only while m_PopupParent has no
 * children, so each popup blocks progress until it is closed; SetState chains straight through
 * states that need no popup and falls back to GET_DATA when the connection drops mid-login. Popups
 * report back through CallBack with string keys, and network replies arrive through Event or
 * through coroutines that wait on Net_ST. Button handlers act only in READY_TOUCH, and scene
 * switches park the state in WAIT_BUTTON until their completion delegate restores it.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneMain : MonoBehaviour, MonoBehaviour_Event
{
	public enum UI_STATE
	{
		CREATED,
		CHECK_POLICY,
		CHECK_NOTICE,
		CHECK_LOGIN_SOCIAL,
		CHECK_JOIN,
		CHECK_LOGIN,
		CHECK_SOCIAL,
		CHECK_OTHRTGAME,
		CHECK_ATTENDANCE,
		GET_DATA,
		CALL_GACHA_DETAIL,
		WAIT_BUTTON,
		READY_TOUCH
	}

	public enum TYPE_MEDIA
	{
		NONE,
		FACEBOOK,
		YOUTUBE
	}

	/// <summary>
	/// Current step of the main-menu flow; SetState writes it, and both Update and the button
	/// handlers read it to decide what may run.
	/// </summary>
	public UI_STATE m_UI_SATATE;

	public TYPE_MEDIA m_MEDIA;

	public static int m_GamePlayed = -1;

	public GameObject m_PopupParent;

	public GameObject m_PopupAttendance;

	public GameObject m_PopupInven;

	public GameObject m_PopupShop;

	public GameObject m_PopupCoupon;

	public GameObject m_PopupGacha;

	public GameObject m_PopupRanking;

	public GameObject m_PopupLeaveAccount;

	public GameObject m_PopupMail;

	public GameObject m_PopupBigBanner;

	public GameObject m_PopupOption;

	public GameObject m_PopupPolicy;

	public GameObject m_PopupTutorial;

	public GameObject m_PopupFiveStar;

	public GameObject m_PopupSocial;

	public GameObject m_BonusPopupPrefab;

	public GameObject m_Eyecatch;

	public GameObject m_MoneyPanel;

	public GameObject m_top_message;

	public GUITexture m_flag;

	public UILabel m_nickname;

	public UILabel m_stage_now;

	public UILabel m_rank_now;

	public GameObject m_Gem;

	public FbNativeAdCoverNgui FbNativeAdCover;

	public GameObject m_Media_FB;

	public GameObject m_Media_YT;

	public AF_SPRITE_ANI m_RewardBox_Time;

	public AF_SPRITE_ANI m_RewardBox_Per;

	/// <summary>
	/// Connection state seen on the previous frame, so Update can spot the offline-to-online edge.
	/// </summary>
	private bool m_lastConnectState;

	private bool isUpdated;

	[SerializeField]
	private BackgroundObj m_backgroundObj;

	[SerializeField]
	private GameObject m_dailyQuestCounter;

	[SerializeField]
	private GameObject m_achiCounter;

	[SerializeField]
	private UITable m_StageClearCountTable;

	[SerializeField]
	private UITable m_RankTextTable;

	[SerializeField]
	private GameObject m_fbAdObj;

	[SerializeField]
	private GameObject m_vungAdObj;

	private UISprite m_mainTitleObj;

	/// <summary>
	/// Static so the background colour cycle carries on across reloads of this scene instead of
	/// restarting.
	/// </summary>
	public static float m_BackgroundCountTime;

	public static int m_BackgroundIndex;

	/// <summary>
	/// Static flag so the menu music starts once per application run, not on every return to this
	/// scene.
	/// </summary>
	private static bool playBGM;

	private Coroutine m_setClearCountCoroutine;

	private Coroutine DailyQuestChecker;

	/// <summary>
	/// Static guard so the weekly reward check runs at most once per application run.
	/// </summary>
	private static bool checkedOnce;

	private static Dictionary<string, int> ve;

	/// <summary>
	/// Starts at -1 so the first Update always writes the rank label from STD.I.PLAYING_RANK.
	/// </summary>
	private int m_rank = -1;

	private void Start()
	{
		// G.Init and the network connection come first because SceneInit and the later states read
		// Net_ST values such as the language and connection state.
		G.Init();
		Net_ST.I.Connect(true, this);
		Net_ST.I.Regist_AlertForm(this);
		STD.I.m_isView_MainPolicy = VIEW_STATE.NONE;
		// Both objects are looked up by their scene names; m_RewardBox_Time is overwritten here
		// even if it was set in the inspector.
		m_mainTitleObj = GameObject.Find("Ani_타이틀").GetComponent<UISprite>();
		m_RewardBox_Time = GameObject.Find("Button_무료상자_시간제").GetComponent<AF_SPRITE_ANI>();
		m_stage_now.text = STD.I.PLAYING_STAGE;
		// Random.Range with ints excludes the upper bound, so the starting background is one of 0
		// to 3.
		m_BackgroundIndex = UnityEngine.Random.Range(0, 4);
		m_backgroundObj.InitializeBackground(0);
		if (!playBGM)
		{
			playBGM = true;
			PlayBGM();
		}
		SceneInit();
	}

	private void OnDisable()
	{
		Debug.Log("[SceneMain] Disabled");
	}

	private void OnEnable()
	{
		Debug.Log("[SceneMain] Enabled");
	}

	public void SceneInit()
	{
		// The IndexOf check keeps the suffix from being appended twice when SceneInit runs again
		// on an already-switched sprite.
		if (Net_ST.I.m_LANG == "ja" && m_mainTitleObj.spriteName.IndexOf("_jp") == -1)
		{
			m_mainTitleObj.spriteName += "_jp";
			m_mainTitleObj.MakePixelPerfect();
		}
		// Resetting to CREATED makes the next Update (with no popup open) restart the flow at
		// CHECK_POLICY.
		m_UI_SATATE = UI_STATE.CREATED;
		STM.I.PopupEyecatch(m_PopupParent.transform, false, null);
		// Setting the selection indices to -1 makes the selection scene start with no chapter or
		// stage page remembered.
		SelectSceneInfo.CurrentChapterPageIndex = -1;
		SelectSceneInfo.CurrentStagePageIndex = -1;
		SelectSceneInfo.CurrentChapterId = -1;
	}

	protected void PlayBGM()
	{
		List<SoundList> list = new List<SoundList>
		{
			SoundList.Sound_BGM_MainScene_01,
			SoundList.Sound_BGM_MainScene_02
		};
		// A coin flip decides which of the two tracks plays first; the playlist then continues
		// with the other.
		if (UnityEngine.Random.Range(0, 2) == 0)
		{
			list.Reverse();
		}
		SoundManager.PlayBGMs(list);
	}

	/// <summary>
	/// Any running count coroutine is stopped first so two of them never fight over the label and
	/// the table layout.
	/// </summary>
	public void SetClearCount(int count)
	{
		if (m_setClearCountCoroutine != null)
		{
			StopCoroutine(m_setClearCountCoroutine);
		}
		m_setClearCountCoroutine = StartCoroutine(SetClearCountCoroutine(count));
	}

	private IEnumerator SetClearCountCoroutine(int count)
	{
		// The label shows progress out of a fixed 10000, e.g. 37 becomes "37/10000".
		m_stage_now.text = count + "/10000";
		float now = 0f;
		float target = 0.5f;
		// The table is repositioned every frame for about half a second so the layout settles
		// after the label text changes width.
		while (now <= target)
		{
			now += Time.deltaTime;
			m_StageClearCountTable.Reposition();
			yield return null;
		}
		m_setClearCountCoroutine = null;
	}

	public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
	{
		switch (_msg_type)
		{
		case MSG_TYPE.MAIL_ADMIN:
		{
			string mailResult = _msg.NextToken();
			if (mailResult == "ok")
			{
				STM.I.PopupOk(this, m_PopupParent.transform, "문의메일 발송성공", "빠른시일내 답변 드리겠습니다.");
			}
			else
			{
				STM.I.PopupOk(this, m_PopupParent.transform, "메일발송 실패", "서버에 문의 메일이 설정되어있지 않습니다.");
			}
			break;
		}
		case MSG_TYPE.SERVER_MSG_NOT_FOUND_ID:
		case MSG_TYPE.SERVER_MSG_LOG_OUT_FIRST:
		case MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL:
			break;
		// Rewinding then replaying the tween makes the banner slide in from its start even if an
		// earlier alert is still animating.
		case MSG_TYPE.SERVER_ALERT:
			m_top_message.GetComponent<TweenPosition>().PlayForward();
			m_top_message.GetComponent<TweenPosition>().ResetToBeginning();
			m_top_message.GetComponent<TweenPosition>().Play();
			m_top_message.transform.Find("Label").GetComponent<UILabel>().text = _msg.NextToken();
			break;
		default:
			// Every message not handled here goes to STM's shared handler, which owns generic
			// error popups.
			STM.I.Default_Event(this, m_PopupParent.transform, _msg_type, _msg);
			break;
		}
	}

	public void CallBack(string _type)
	{
		Debug.Log("CallBack: " + _type);
		// Popups hand back "key" or "key|payload"; only the part before the first '|' selects the
		// case.
		if (string.IsNullOrEmpty(_type))
		{
			return;
		}
		switch (_type.Split('|')[0])
		{
		case "ok_별점평가":
			Application.OpenURL(G.BuildSettings.PatchUrl_GOOGLE);
			break;
		case "ok_추천게임창닫음":
			STD.I.m_isView_MainOthergame = VIEW_STATE.OPENED;
			break;
		case "ok_튜토리얼종료":
			SelectSceneInfo.CurrentSelectType = SelectSceneInfo.SelectType.SelectChapterStage;
			SceneController.GetInstance().LoadingAniActive(true);
			// The state is set back to READY_TOUCH only once the scene switch reports completion.
			SceneController.GetInstance().SwitchSceneWithEyeCatch(m_PopupParent.transform, SceneController.SceneList.Selection, delegate
			{
				SetState(UI_STATE.READY_TOUCH);
			});
			break;
		case "ok_게임종료":
			Net_ST.I.Exit();
			Application.Quit();
			break;
		case "ok_게임종료취소":
			break;
		case "ok_로고로이동":
			SceneManager.LoadScene("CiScene");
			break;
		case "ok_탈퇴한다":
			Make_Popup(m_PopupLeaveAccount);
			break;
		case "ok_문의한다":
			break;
		case "ok_건의한다":
		{
			// The payload is everything after the first '|', e.g. "ok_건의한다|hello" gives "hello";
			// with no '|' IndexOf returns -1 and the whole string is used.
			string s = _type.Substring(_type.IndexOf('|') + 1);
			Debug.Log("내용전달 : " + s);
			Net_ST.I.Call_MailAdmin(this, "건의합니다", s, "신고");
			break;
		}
		case "ok_닉네임변경":
		{
			string s = _type.Substring(_type.IndexOf('|') + 1);
			// The new nickname is validated and stored first; the ranking scene opens only if that
			// succeeds.
			StartCoroutine(SetNickName_Coroutine(s, delegate
			{
				GotoRankingScene();
			}));
			break;
		}
		case "ok_닉네임입력":
			STM.I.PopupText(this, m_PopupParent.transform, "CallBack", "ok_닉네임변경", STM.I.Trans("닉네임 설정"), string.Empty, STM.I.Trans("닉네임 설정") + STM.I.Trans("(2~8 글자)"), false);
			break;
		case "ok_약관동의":
			STD.I.m_isView_MainPolicy = VIEW_STATE.OPENED;
			STD.I.MAINMENU_POLICY = true;
			break;
		case "ok_약관거부":
			// Refusal resets the policy view to NONE and shows a popup whose OK goes back to the
			// logo scene.
			STM.I.PopupOk(this, m_PopupParent.transform, "게임진행 안내", "약관 동의가 필요합니다.\r\n게임을 종료합니다.", "CallBack", "ok_로고로이동");
			STD.I.m_isView_MainPolicy = VIEW_STATE.NONE;
			break;
		case "ok_전면팝업종료":
			STD.I.m_isView_MainNotice = VIEW_STATE.OPENED;
			break;
		case "ok_출석보상팝업종료":
			// Stores today's date so the attendance reward is tied to the day it was closed.
			Net_ST.I.SAVETEXT("ATTENDANCE_DATE", DateTime.Now.Date.ToString());
			STD.I.m_isView_MainAttendance = VIEW_STATE.OPENED;
			break;
		case "ok_내부오퍼월팝업종료":
			STD.I.m_isView_MainOthergame = VIEW_STATE.OPENED;
			break;
		case "ok_소셜로그인시도":
			SetState(UI_STATE.CHECK_LOGIN_SOCIAL);
			break;
		}
	}

	private void SetState(UI_STATE _satate)
	{
		// The state is written before Check_Online, which may itself call SetState(GET_DATA) when
		// offline; the comparison below then detects that the nested call has already taken over
		// and stops this one.
		m_UI_SATATE = _satate;
		Check_Online();
		if (m_UI_SATATE != _satate)
		{
			return;
		}
		// Debug builds show each state change as a toast.
		if (Debug.isDebugBuild)
		{
			STM.I.ShowToast(m_UI_SATATE.ToString(), string.Empty);
		}
		switch (m_UI_SATATE)
		{
		// CHECK_NOTICE, CHECK_OTHRTGAME and CHECK_ATTENDANCE pass straight to the next state here,
		// so Update never sees them on this path.
		case UI_STATE.CHECK_NOTICE:
			SetState(UI_STATE.CHECK_LOGIN_SOCIAL);
			break;
		case UI_STATE.CHECK_LOGIN_SOCIAL:
			StartCoroutine(Check_Login_Social());
			break;
		case UI_STATE.CHECK_JOIN:
			// A successful join moves on to logging in; a failed join skips to loading whatever
			// data is stored locally.
			StartCoroutine(Net_ST.I.QUICK_JOIN(delegate(Net_Result result)
			{
				SetState(result.IsSuccess ? UI_STATE.CHECK_LOGIN : UI_STATE.GET_DATA);
			}));
			break;
		case UI_STATE.CHECK_LOGIN:
			StartCoroutine(Check_Login());
			break;
		case UI_STATE.CHECK_SOCIAL:
			StartCoroutine(Check_Social());
			break;
		case UI_STATE.CHECK_OTHRTGAME:
			SetState(UI_STATE.CHECK_ATTENDANCE);
			break;
		case UI_STATE.CHECK_ATTENDANCE:
			SetState(UI_STATE.GET_DATA);
			break;
		// Of the named states only GET_DATA reaches this branch, since every other one has its own
		// case.
		default:
			if (m_UI_SATATE == UI_STATE.GET_DATA)
			{
				G.Ads.BannerAd.Start();
				// Counters, rank and weekly reward are started only after the saved data has
				// loaded, because they read PlayerInfo, the nickname and the gem count it fills
				// in.
				Show_OffLine_GET(delegate
				{
					SetClearCount(PlayerInfo.AllClearCount);
					StartCoroutine(DailyQuestCounterSet());
					StartCoroutine(WeekAttendCheck());
					StartCoroutine(RankCounterSet());
					SetState(UI_STATE.READY_TOUCH);
				});
				StartCoroutine(Get_AdShow_Value());
				// The rating request is shown once: after 10 clears, and the saved flag stops it
				// from appearing again.
				if (PlayerInfo.AllClearCount >= 10 && Net_ST.I.LOADTEXT("GIVE_ME_FIVE_STAR", "false") == "false")
				{
					STM.I.PopupYesNo(this, m_PopupParent.transform, "별점 평가", "고객님의 따듯한 평가는\n저희에게 큰 응원이됩니다.", "CallBack", "ok_별점평가");
					Net_ST.I.SAVETEXT("GIVE_ME_FIVE_STAR", "true");
				}
			}
			break;
		case UI_STATE.CREATED:
		case UI_STATE.CHECK_POLICY:
		case UI_STATE.READY_TOUCH:
		case UI_STATE.CALL_GACHA_DETAIL:
		case UI_STATE.WAIT_BUTTON:
			break;
		}
	}

	private void Check_Online()
	{
		// Only the login-related states between CHECK_POLICY and GET_DATA are cut short when
		// offline; e.g. losing the connection during CHECK_SOCIAL jumps straight to GET_DATA.
		if (m_UI_SATATE > UI_STATE.CHECK_POLICY && m_UI_SATATE < UI_STATE.GET_DATA && !Net_ST.I.IsConnect())
		{
			if (Debug.isDebugBuild)
			{
				STM.I.ShowToast("[오프라인 감지] GET_DATA 상태로 변환", string.Empty);
			}
			SetState(UI_STATE.GET_DATA);
		}
	}

	private void Update()
	{
		bool flag = Net_ST.I.IsConnect();
		// Reconnecting while idle either reruns the login chain when no login message is held, or
		// just refreshes the inventory money.
		if (flag && !m_lastConnectState && m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			if (string.IsNullOrEmpty(Net_ST.I.m_Q_LoginMsg))
			{
				// The new state is recorded before SetState so the next frame does not see the
				// same offline-to-online edge again.
				m_lastConnectState = flag;
				SetState(UI_STATE.CHECK_LOGIN_SOCIAL);
				return;
			}
			Net_ST.I.Call_InvenMoney(null);
		}
		m_lastConnectState = flag;
		MakeBackGroundColorLoop(m_backgroundObj);
		if (m_rank != STD.I.PLAYING_RANK)
		{
			m_rank_now.text = RankOrdinal(m_rank = STD.I.PLAYING_RANK);
		}
		// While any popup is open, the flow below does not advance and the back key is not
		// handled.
		if (m_PopupParent.transform.childCount != 0)
		{
			return;
		}
		switch (m_UI_SATATE)
		{
		case UI_STATE.CREATED:
			SetState(UI_STATE.CHECK_POLICY);
			break;
		case UI_STATE.CHECK_POLICY:
			Show_Policy();
			break;
		case UI_STATE.CHECK_NOTICE:
			Show_BigBanner();
			break;
		case UI_STATE.CHECK_OTHRTGAME:
			Show_Othergame();
			break;
		case UI_STATE.CHECK_ATTENDANCE:
			Show_Attendence();
			break;
		case UI_STATE.CALL_GACHA_DETAIL:
			SetState(UI_STATE.READY_TOUCH);
			break;
		}
		// The loop only lists open popups in debug builds; the exit prompt needs an empty popup
		// parent.
		if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
		{
			for (int i = 0; i < m_PopupParent.transform.childCount; i++)
			{
				if (Debug.isDebugBuild)
				{
					STM.I.ShowToast(i + " : " + m_PopupParent.transform.GetChild(i).name, string.Empty);
				}
			}
			if (m_PopupParent.transform.childCount == 0)
			{
				STM.I.PopupExit(this, m_PopupParent.transform, "게임 종료", "게임을 종료 하시겠습니까?", "CallBack", "ok_게임종료", "CallBack", "ok_게임종료취소", ScriptPopupExit.POPUP_TYPE.EXIT);
			}
		}
		if (STD.I.m_myNick != m_nickname.text)
		{
			// The label is disabled and re-enabled around the text change so it is redrawn with
			// the new nickname.
			m_nickname.enabled = false;
			m_nickname.text = STD.I.m_myNick;
			m_nickname.enabled = true;
		}
	}

	private IEnumerator Get_AdShow_Value()
	{
		Net_ST.QueueObj _result = new Net_ST.QueueObj();
		Net_ST.I.Call_PublicValue(this, "banner_time");
		// Waits for the PUBLIC_VALUE reply from the server before reading anything from _result.
		yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result, MSG_TYPE.PUBLIC_VALUE));
		try
		{
			if (_result.IsError == NetError.None && _result.m_msg_receive.NextToken().Equals("banner_time"))
			{
				// The value is expected as "round:seconds", e.g. "3:60" gives Public_Ad_Round 3
				// and Public_Ad_Second 60; a bad format lands in the catch and the old values
				// stay.
				string[] array = _result.m_msg_receive.NextToken().Split(':');
				GlobalDefine.Public_Ad_Round = int.Parse(array[0]);
				GlobalDefine.Public_Ad_Second = int.Parse(array[1]);
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Ad : " + ex.Message);
		}
	}

	/// <summary>
	/// Cycles through four backgrounds, 5 seconds each; the blend factor is elapsed time times 0.2,
	/// so it runs from 0 to 1, e.g. 2.5 s into index 3 blends halfway from 3 to 0.
	/// </summary>
	public static void MakeBackGroundColorLoop(BackgroundObj obj)
	{
		m_BackgroundCountTime += Time.deltaTime;
		if (m_BackgroundCountTime >= 5f)
		{
			// Subtracting rather than zeroing keeps the overshoot, so frame timing does not drift
			// the cycle.
			m_BackgroundCountTime -= 5f;
			m_BackgroundIndex++;
			if (m_BackgroundIndex >= 4)
			{
				m_BackgroundIndex -= 4;
			}
		}
		obj.ChangeValueBackground(m_BackgroundIndex, (m_BackgroundIndex + 1 < 4) ? (m_BackgroundIndex + 1) : 0, m_BackgroundCountTime * 0.2f);
	}

	private IEnumerator Check_Login_Social()
	{
		string _s_type = Net_ST.I.LOADTEXT("SOCIAL_TYPE");
		string _s_id = Net_ST.I.LOADTEXT("SOCIAL_ID");
		// With no stored social type, a stored guest UID takes priority and sends the flow to
		// guest login instead of signing in to the platform.
		if (string.IsNullOrEmpty(_s_type))
		{
			string text = Net_ST.I.LOADTEXT("LOGIN_UID");
			if (!string.IsNullOrEmpty(text))
			{
				Debug.LogWarning("Check_Login_Social 진행중에 소셜이 빈값이라 조인하려했지만 게스트계정이발견되어 로그인으로 이동");
				SetState(UI_STATE.CHECK_LOGIN);
				yield break;
			}
			switch (Application.platform)
			{
			case RuntimePlatform.Android:
				if (!G.Platform.IsAuth(ServiceType.Google))
				{
					yield return StartCoroutine(ProcessStartAuth(ServiceType.Google, delegate(AuthResult result)
					{
						Debug.Log("구글 로그인:" + result.IsSuccess);
					}));
				}
				if (G.Platform.IsAuth(ServiceType.Google))
				{
					SocialInfo googleInfo = new SocialInfo();
					yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.Google, googleInfo));
					// A platform ID that differs from the stored one replaces it; the save is
					// skipped when the ID came back empty.
					if (_s_id != googleInfo.Id)
					{
						_s_type = "google";
						_s_id = googleInfo.Id;
						if (!string.IsNullOrEmpty(_s_type) && !string.IsNullOrEmpty(_s_id))
						{
							Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
							Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
						}
					}
				}
				break;
			case RuntimePlatform.IPhonePlayer:
				if (!G.Platform.IsAuth(ServiceType.GameCenter))
				{
					yield return StartCoroutine(ProcessStartAuth(ServiceType.GameCenter, delegate(AuthResult result)
					{
						Debug.Log("게임센터 로그인:" + result.IsSuccess);
					}));
				}
				if (G.Platform.IsAuth(ServiceType.GameCenter))
				{
					SocialInfo gameCenterInfo = new SocialInfo();
					yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.GameCenter, gameCenterInfo));
					if (_s_id != gameCenterInfo.Id)
					{
						_s_type = "gamecenter";
						_s_id = gameCenterInfo.Id;
						if (!string.IsNullOrEmpty(_s_type) && !string.IsNullOrEmpty(_s_id))
						{
							Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
							Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
						}
					}
				}
				break;
			}
		}
		// Still no social type (sign-in failed or unsupported platform), so guest login is used.
		if (string.IsNullOrEmpty(_s_type))
		{
			SetState(UI_STATE.CHECK_LOGIN);
			yield break;
		}
		string _apkType = string.Empty;
		switch (Application.platform)
		{
		case RuntimePlatform.Android:
			_apkType = "android_free";
			break;
		case RuntimePlatform.IPhonePlayer:
			_apkType = "ios_free";
			break;
		default:
			_apkType = "pc_web";
			break;
		}
		Net_ST.QueueObj _result = new Net_ST.QueueObj();
		ScriptNet _sender = new ScriptNet();
		Net_ST.I.Call_SocialLogin(_sender, _s_type, _s_id, string.Empty, _apkType);
		yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
		// A social account unknown to the server clears the stored social data and falls back to
		// guest login; any other error shows a popup whose OK restarts from the logo scene.
		if (_result.IsError != 0)
		{
			if (_result.m_netType == MSG_TYPE.SERVER_MSG_NOT_FOUND_ID)
			{
				if (Debug.isDebugBuild)
				{
					STM.I.ShowToast("네트워크 에러 Check_Login  - 소셜정보가 있지만 서버에는 없으므로 소셜정보를지운다", string.Empty);
				}
				Net_ST.I.SAVETEXT("SOCIAL_TYPE", string.Empty);
				Net_ST.I.SAVETEXT("SOCIAL_ID", string.Empty);
				// Check_Login is started directly rather than through SetState, so the state stays
				// CHECK_LOGIN_SOCIAL until Check_Login itself calls SetState.
				StartCoroutine(Check_Login());
			}
			else
			{
				Debug.LogError("네트워크 에러 Check_Login_2: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
				STM.I.Default_Event(this, m_PopupParent.transform, _result.m_netType, _result.m_msg_receive);
				STM.I.PopupOk(this, m_PopupParent.transform, "소셜 로그인 실패", "게임을 재시작 합니다.", "CallBack", "ok_로고로이동");
			}
			yield break;
		}
		Debug.Log("로그인 - " + _result.m_msg_receive.GetText());
		// The reply is read by position: four tokens are skipped before the nickname and six more
		// before the new-mail value.
		_result.m_msg_receive.Skip(4);
		STD.I.m_myNick = _result.m_msg_receive.NextToken();
		_result.m_msg_receive.Skip(6);
		STD.I.m_myNewMail = _result.m_msg_receive.NextToken();
		// A non-empty nickname is also written to offline storage before moving on.
		if (!string.IsNullOrEmpty(STD.I.m_myNick))
		{
			Dictionary<string, string> _data = new Dictionary<string, string>();
			_data.Add("nick", STD.I.m_myNick);
			yield return StartCoroutine(Net_ST.I.OFF_Save(_data, null, false));
		}
		SetState(UI_STATE.CHECK_OTHRTGAME);
	}

	private IEnumerator Check_Login()
	{
		bool isLoginFailed = false;
		// The flag is needed because the delegate cannot end this coroutine; without it a failed
		// login would go on to load data after already switching to CHECK_JOIN.
		yield return StartCoroutine(Net_ST.I.QUICK_LOGIN(delegate(Net_Result result)
		{
			if (!result.IsSuccess)
			{
				isLoginFailed = true;
				SetState(UI_STATE.CHECK_JOIN);
			}
		}));
		if (isLoginFailed)
		{
			yield break;
		}
		// Saved data is loaded after a successful login, and the social check starts only once
		// that load reports completion.
		StartCoroutine(Net_ST.I.OFF_Load(null, delegate
		{
			SetState(UI_STATE.CHECK_SOCIAL);
		}, false));
		yield break;
	}

	private IEnumerator Check_Social()
	{
		Debug.Log("[Check_Social] Enter in Func");
		string s_type = Net_ST.I.LOADTEXT("SOCIAL_TYPE");
		string s_id = Net_ST.I.LOADTEXT("SOCIAL_ID");
		Debug.Log("[Check_Social] LoadText Complete");
		SocialInfo info = new SocialInfo();
		bool is_LinkNow = false;
		Debug.Log("[Check_Social] Enter in Func");
		switch (Application.platform)
		{
		case RuntimePlatform.Android:
			Debug.Log("[Check_Social] Case Android");
			if (!G.Platform.IsAuth(ServiceType.Google))
			{
				yield return StartCoroutine(ProcessStartAuth(ServiceType.Google, delegate(AuthResult result)
				{
					Debug.Log("구글 로그인:" + result.IsSuccess);
				}));
			}
			if (G.Platform.IsAuth(ServiceType.Google))
			{
				yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.Google, info));
				// A link is attempted only when the platform account differs from the stored one.
				if (s_id != info.Id)
				{
					is_LinkNow = true;
					s_type = "google";
					s_id = info.Id;
				}
			}
			break;
		case RuntimePlatform.IPhonePlayer:
			Debug.Log("[Check_Social] Case iOS");
			if (!G.Platform.IsAuth(ServiceType.GameCenter))
			{
				Debug.Log("[Check_Social] Auth : GameCenter");
				yield return StartCoroutine(ProcessStartAuth(ServiceType.GameCenter, delegate(AuthResult result)
				{
					Debug.Log("[Check_Social] Login Success");
					Debug.Log("구글 로그인:" + result.IsSuccess);
				}));
			}
			if (G.Platform.IsAuth(ServiceType.GameCenter))
			{
				Debug.Log("[Check_Social] Get SocialInfo");
				yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.GameCenter, info));
				if (s_id != info.Id)
				{
					is_LinkNow = true;
					s_type = "gamecenter";
					s_id = info.Id;
				}
			}
			break;
		}
		if (is_LinkNow)
		{
			Net_ST.QueueObj _result = new Net_ST.QueueObj();
			ScriptNet _sender = new ScriptNet();
			Net_ST.I.Call_SocialLink(_sender, s_type, s_id, false);
			yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
			if (_result.IsError != 0)
			{
				// The platform account already belongs to another game account: this session logs
				// out, account data is reset, the platform identity is stored, and the popup's OK
				// restarts the flow at CHECK_LOGIN_SOCIAL to log in as that account.
				if (_result.m_netType == MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL)
				{
					Net_ST.I.Call_Logout(_sender);
					yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
					if (_result.IsError == NetError.None)
					{
						Net_ST.I.ACCOUNT_Init();
						Net_ST.I.Call_Logout(this);
						if (!string.IsNullOrEmpty(s_type) && !string.IsNullOrEmpty(s_id))
						{
							Net_ST.I.SAVETEXT("SOCIAL_TYPE", s_type);
							Net_ST.I.SAVETEXT("SOCIAL_ID", s_id);
						}
						STM.I.PopupOk(this, m_PopupParent.transform, "데이터 동기화", "[" + s_type + "]\r\n" + info.Name, "CallBack", "ok_소셜로그인시도");
						// Only this path leaves without reaching CHECK_OTHRTGAME; a failed logout
						// falls through and continues normally.
						yield break;
					}
				}
				else
				{
					Debug.LogError("네트워크 에러 Check_Social: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
					STM.I.Default_Event(this, m_PopupParent.transform, _result.m_netType, _result.m_msg_receive);
				}
			}
			else
			{
				string rl = _result.m_msg_receive.NextToken();
				if (rl == "ok")
				{
					if (!string.IsNullOrEmpty(s_type) && !string.IsNullOrEmpty(s_id))
					{
						Net_ST.I.SAVETEXT("SOCIAL_TYPE", s_type);
						Net_ST.I.SAVETEXT("SOCIAL_ID", s_id);
					}
				}
				else
				{
					Debug.Log("소셜 연결 실패:" + rl);
				}
			}
		}
		SetState(UI_STATE.CHECK_OTHRTGAME);
	}

	private IEnumerator ProcessStartAuth(ServiceType serviceType, Action<AuthResult> completeAction = null)
	{
		AuthResult authResult = new AuthResult();
		yield return StartCoroutine(G.Platform.ProcessAuth(serviceType, authResult));
		// The caller receives the result after the platform authentication finishes; a null action
		// is allowed.
		completeAction?.Invoke(authResult);
	}

	private IEnumerator Call_NickFind()
	{
		if (Net_ST.I.IsConnect())
		{
			Net_ST.QueueObj _result = new Net_ST.QueueObj();
			ScriptNet _sender = new ScriptNet();
			Net_ST.I.Call_PrivateValGet(_sender, "nick");
			yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
			if (_result.IsError != 0)
			{
				Debug.LogError("네트워크 에러 Check_PrivateVal_FOR_TEST: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
				STM.I.Default_Event(this, m_PopupParent.transform, _result.m_netType, _result.m_msg_receive);
				yield break;
			}
			string txt = _result.m_msg_receive.NextToken();
			STM.I.PopupYesNo(this, m_PopupParent.transform, "개인변수[닉] 작업 요령", "현재 닉네임 : [" + txt + "]?\n닉네임을 변경할까요?", "CallBack", "ok_닉네임변경_입력");
		}
	}

	private IEnumerator Call_NickChange(string _nick)
	{
		Debug.Log("변경할 닉네임 : " + _nick);
		Net_ST.QueueObj _result = new Net_ST.QueueObj();
		ScriptNet _sender = new ScriptNet();
		Net_ST.I.Call_PrivateValSet(_sender, "nick", _nick);
		yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
		if (_result.IsError != 0)
		{
			Debug.LogError("네트워크 에러 Check_PrivateVal_FOR_TEST: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
			STM.I.Default_Event(this, m_PopupParent.transform, _result.m_netType, _result.m_msg_receive);
			yield break;
		}
		STD.I.m_myNick = _nick;
		Debug.Log("변경한 닉네임 : " + _nick);
		STM.I.PopupOk(this, m_PopupParent.transform, "닉네임 변경 완료", "[" + _nick + "]");
		Dictionary<string, string> _data = new Dictionary<string, string>();
		_data.Add("nick", STD.I.m_myNick);
		StartCoroutine(Net_ST.I.OFF_Load(_data, delegate
		{
			string text = "[닉네임이 제대로 저장되었나, 확인해보세요]";
			// Builds a log line listing every saved pair, e.g. "  [nick:Tom]".
			foreach (string key in _data.Keys)
			{
				string str = text;
				text = str + "  [" + key + ":" + _data[key] + "]";
			}
			Debug.LogWarning(text);
		}, false));
	}

	public void Show_Policy()
	{
		switch (STD.I.m_isView_MainPolicy)
		{
		case VIEW_STATE.NONE:
		{
			// The policy popup is shown only on Korean-language systems that have not yet agreed;
			// all others skip straight to CHECK_NOTICE.
			if (Application.systemLanguage != SystemLanguage.Korean || STD.I.MAINMENU_POLICY)
			{
				SetState(UI_STATE.CHECK_NOTICE);
				break;
			}
			Make_Popup(m_PopupPolicy).GetComponent<ScriptPopupPolicy>().Init_Callback(this, "CallBack", "ok_약관동의", "ok_약관거부");
			// SHOWING has no case, so Update keeps calling this without effect until the policy
			// callback sets OPENED or NONE.
			STD.I.m_isView_MainPolicy = VIEW_STATE.SHOWING;
			break;
		}
		case VIEW_STATE.OPENED:
			SetState(UI_STATE.CHECK_NOTICE);
			break;
		}
	}

	public void Show_BigBanner()
	{
		switch (STD.I.m_isView_MainNotice)
		{
		case VIEW_STATE.NONE:
			Make_Popup(m_PopupBigBanner).GetComponent<ScriptPopupBannerBig>().Init_Callback(this, "CallBack", "ok_전면팝업종료");
			STD.I.m_isView_MainNotice = VIEW_STATE.SHOWING;
			break;
		case VIEW_STATE.OPENED:
			SetState(UI_STATE.CHECK_LOGIN_SOCIAL);
			break;
		}
	}

	public void Show_Tutorial()
	{
		// SetState(WAIT_BUTTON) comes first so no other button runs while the scene switch is
		// under way.
		if (m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			SetState(UI_STATE.WAIT_BUTTON);
			CallBack("ok_튜토리얼종료");
			Net_ST.I.SAVETEXT("TUTORIAL_VIEW", "true");
		}
	}

	public void Show_FiveStar()
	{
		// A stored counter (default "5") is incremented on each call; e.g. the first call turns 5
		// into 6, which resets to "0", and the popup then appears when the counter next reaches 5,
		// the sixth call.
		string text = Net_ST.I.LOADTEXT("FIVE_STAR_VIEW", "5");
		if (text == "end")
		{
			CallBack("ok_별점평가종료");
			return;
		}
		int result = 0;
		if (int.TryParse(text, out result))
		{
			Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", (++result).ToString());
			if (result == 5)
			{
				Make_Popup(m_PopupFiveStar).GetComponent<ScriptPopupFiveStar>().Init_Callback(this, "CallBack", "ok_별점평가종료");
				return;
			}
			if (result > 5)
			{
				Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "0");
			}
		}
		else
		{
			// A stored value that is neither numeric nor "end" is replaced with "end", which stops
			// the popup for good.
			Net_ST.I.SAVETEXT("FIVE_STAR_VIEW", "end");
		}
		CallBack("ok_별점평가종료");
	}

	public void GotoDailyQuest()
	{
		if (m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			SetState(UI_STATE.WAIT_BUTTON);
			SelectSceneInfo.CurrentSelectType = SelectSceneInfo.SelectType.DailyQuest;
			SceneController.GetInstance().SwitchSceneWithEyeCatch(m_PopupParent.transform, SceneController.SceneList.Selection, delegate
			{
				SetState(UI_STATE.READY_TOUCH);
			});
		}
	}

	public void Show_Othergame()
	{
		switch (STD.I.m_isView_MainOthergame)
		{
		case VIEW_STATE.NONE:
			// For this publisher type the popup is skipped; in both branches the view state
			// becomes SHOWING, so this case runs once.
			if (G.BuildSettings.PublisherType == PublisherType.Norlavik)
			{
				Debug.Log("게임게이트버전에선전면팝업이스킵된다");
				SetState(UI_STATE.CHECK_ATTENDANCE);
			}
			else
			{
				Show_Othergame_Must();
			}
			STD.I.m_isView_MainOthergame = VIEW_STATE.SHOWING;
			break;
		case VIEW_STATE.OPENED:
			SetState(UI_STATE.CHECK_ATTENDANCE);
			break;
		}
	}

	public void Show_Othergame_Must()
	{
		STM.I.PopupExit(this, m_PopupParent.transform, "Featured Game", "---", "CallBack", "ok_추천게임창닫음", "CallBack", "ok_추천게임창닫음", ScriptPopupExit.POPUP_TYPE.OTHERS);
	}

	public void Show_Attendence()
	{
		switch (STD.I.m_isView_MainAttendance)
		{
		case VIEW_STATE.NONE:
			// No popup is shown; NONE is turned into OPENED, and the next Update with no popup
			// open moves on to GET_DATA.
			STD.I.m_isView_MainAttendance = VIEW_STATE.OPENED;
			break;
		case VIEW_STATE.OPENED:
			SetState(UI_STATE.GET_DATA);
			break;
		}
	}

	public void Show_Mail()
	{
		if (m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			Make_Popup(m_PopupMail);
		}
	}

	public void Show_Inven()
	{
		if (m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			Make_Popup(m_PopupInven);
		}
	}

	public void Show_Coupon()
	{
		if (m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			Make_Popup(m_PopupCoupon);
		}
	}

	public void Show_Shop()
	{
		if (m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			Make_Popup(m_PopupShop).GetComponent<ScriptPopupShopLite>().Link_Label(m_Gem);
		}
	}

	public void Show_Option()
	{
		if (m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			Make_Popup(m_PopupOption);
		}
	}

	public void Show_Message()
	{
		Device.ShareText(STM.I.Trans(G.BuildSettings.ProductName), STM.I.Trans("남녀노소 누구나 즐거운 게임!") + "\r\n" + STM.I.Trans("10,000개의 무료 퍼즐이 당신의 두뇌를 아름답게합니다!") + "\r\n" + G.BuildSettings.ShareLink);
	}

	public void Show_Gacha_Per()
	{
		// A reward box is usable only when its animation ID is 40009.
		if (m_UI_SATATE == UI_STATE.READY_TOUCH && !(m_RewardBox_Time == null) && m_RewardBox_Per.GetAnimationID() == 40009)
		{
			Make_Popup(m_PopupGacha).GetComponent<ScriptPopupGacha>().Init("동영상 뽑기 (바꿔줄것)", "normal");
		}
	}

	public void Show_Gacha_Time()
	{
		if (m_UI_SATATE != UI_STATE.READY_TOUCH || m_RewardBox_Time == null || m_RewardBox_Time.GetAnimationID() != 40009)
		{
			return;
		}
		// In the Windows editor the ad is skipped and the reward request is sent directly; note
		// the loading popup is not destroyed on that path.
		GameObject _loading = STM.I.PopupLoading(base.transform);
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			StartCoroutine(Dec_Heart2_AD());
			return;
		}
		Debug.Log("OnRewardVideoAdButtonClicked");
		StartCoroutine(G.Ads.RewardAd.ProcessShow(delegate(RewardAdResult result)
		{
			// The loading popup is removed before either result popup is shown.
			UnityEngine.Object.Destroy(_loading);
			if (result.IsSuccess)
			{
				STM.I.PopupReward(this, m_PopupParent.transform, STM.I.Trans("광고 보상"), false, 30);
				// The ad view is counted for achievements locally, and the whole achievement state
				// is then saved as JSON.
				ScriptPopupAchievement.AddValue_NoSendServer(ScriptPopupAchievement.AchievementType.SeeAds, 1);
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add("achiev_info", ScriptPopupAchievement.ToJsonString());
				StartCoroutine(Net_ST.I.OFF_Save(dictionary, null, false));
				StartCoroutine(Dec_Heart2_AD());
			}
			else
			{
				STM.I.PopupOk(this, m_PopupParent.transform, STM.I.Trans("광고 보상"), STM.I.Trans("리워드 동영상 광고") + "\r\n" + STM.I.Trans("실패"));
			}
		}, "동영상 광고 - 무료상자 Time"));
	}

	private IEnumerator Dec_Heart2_AD()
	{
		Net_ST.QueueObj _result = new Net_ST.QueueObj();
		ScriptNet _sender = new ScriptNet();
		// Pending coroutines registered with Net_ST for this object are cleared before the
		// request, so a stale reply is not taken as this one's.
		Net_ST.I.Clear_Coroutine(this);
		Net_ST.I.Call_PrivateValAdd(_sender, "heart2", -1);
		yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
		if (_result.IsError != 0)
		{
			Debug.LogError("네트워크 에러 Dec_Heart2: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
			STM.I.Default_Event(this, base.transform, _result.m_netType, _result.m_msg_receive);
		}
		else
		{
			// Only after heart2 has been reduced by one are 30 gems added and the inventory money
			// reloaded.
			Net_ST.I.Call_PrivateValAdd(this, "gem", 30);
			Net_ST.I.Call_InvenMoney(this);
		}
	}

	public void Show_Gacha()
	{
		if (m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			OpenGacha();
		}
	}

	public void Show_Ranking()
	{
		if (m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			// Online players without a nickname are asked for one first; the ranking scene opens
			// after it is set.
			if (Net_ST.I.IsConnect() && string.IsNullOrEmpty(STD.I.m_myNick))
			{
				CallBack("ok_닉네임입력");
			}
			else
			{
				GotoRankingScene();
			}
		}
	}

	public void Show_AchiPopup()
	{
		if (m_UI_SATATE == UI_STATE.READY_TOUCH)
		{
			StartCoroutine(WaitCloseAchiPopup(STM.I.PopupAchievement(this, m_PopupParent.transform)));
		}
	}

	private IEnumerator WaitCloseAchiPopup(GameObject popup)
	{
		// Compares with Unity's null, which is true once the popup has been destroyed, so the
		// counter refreshes right after it closes.
		while (popup != null)
		{
			yield return null;
		}
		AchiCounterSet();
	}

	private IEnumerator SetNickName_Coroutine(string nick, Action callback)
	{
		Debug.Log("변경할 닉네임 : " + nick);
		// Accepts 2 to 8 characters: "A" and a nine-character name are rejected and the input
		// popup opens again.
		if (nick.Length < 2 || 8 < nick.Length)
		{
			STM.I.PopupOk(this, m_PopupParent.transform, STM.I.Trans("닉네임 설정"), STM.I.Trans("잘못된 닉네임입니다. (2~8 글자)"), "CallBack", "ok_닉네임입력");
			yield break;
		}
		if (NickNameChecker.badNameCheck(nick))
		{
			STM.I.PopupOk(this, m_PopupParent.transform, STM.I.Trans("닉네임 설정"), STM.I.Trans("금지된 단어를 사용한 닉네임입니다."), "CallBack", "ok_닉네임입력");
			yield break;
		}
		Net_ST.QueueObj _result = new Net_ST.QueueObj();
		ScriptNet _sender = new ScriptNet();
		Net_ST.I.Call_PrivateValSet(_sender, "nick", nick);
		yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
		if (_result.IsError != 0)
		{
			// A duplicate nickname asks again; any other server error returns to READY_TOUCH
			// without calling callback.
			if (_result.m_netType == MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL)
			{
				STM.I.PopupOk(this, m_PopupParent.transform, STM.I.Trans("닉네임 설정"), STM.I.Trans("중복된 닉네임입니다."), "CallBack", "ok_닉네임입력");
				yield break;
			}
			Debug.LogWarning("네트워크 에러 Check_PrivateVal_SetNick: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
			SetState(UI_STATE.READY_TOUCH);
		}
		else
		{
			STD.I.m_myNick = nick;
			Debug.Log("변경한 닉네임 : " + nick);
			callback?.Invoke();
		}
	}

	protected void GotoRankingScene()
	{
		// WAIT_BUTTON blocks the other buttons until the scene switch completes and restores
		// READY_TOUCH.
		SetState(UI_STATE.WAIT_BUTTON);
		SelectSceneInfo.CurrentSelectType = SelectSceneInfo.SelectType.Ranking;
		SceneController.GetInstance().SwitchSceneWithEyeCatch(m_PopupParent.transform, SceneController.SceneList.Selection, delegate
		{
			SetState(UI_STATE.READY_TOUCH);
		});
	}

	public void Show_Social()
	{
		Debug.Log("소셜 팝업창 호출");
		GameObject loading = STM.I.PopupLoading(base.transform);
		// The loading popup is destroyed on every path, whether or not authentication was needed.
		if (G.Platform.IsAuth(G.Platform.GameType))
		{
			Make_Popup(m_PopupSocial);
			UnityEngine.Object.Destroy(loading);
		}
		else
		{
			StartCoroutine(ProcessStartAuth(G.Platform.GameType, delegate(AuthResult result)
			{
				Debug.Log(G.Platform.GameType.ToString() + " 로그인:" + result.IsSuccess);
				UnityEngine.Object.Destroy(loading);
				if (result.IsSuccess)
				{
					Make_Popup(m_PopupSocial);
				}
				else if (result.IsGameCenterFail)
				{
					STM.I.PopupOk(this, m_PopupParent.transform, "연결 실패", "Game Center 로그인을 해주세요.");
				}
				else
				{
					STM.I.PopupOk(this, m_PopupParent.transform, "연결 실패", "소셜 연동에 실패했습니다.");
				}
			}));
		}
	}

	public void Show_Back()
	{
		if (m_PopupParent.transform.childCount == 0)
		{
			STM.I.PopupExit(this, m_PopupParent.transform, "게임 종료", "게임을 종료 하시겠습니까?", "CallBack", "ok_게임종료", "CallBack", "ok_게임종료취소", ScriptPopupExit.POPUP_TYPE.EXIT);
		}
	}

	public void Show_Test()
	{
		SceneManager.LoadScene("MainTestScene");
	}

	public void Show_OffLine_GET(Action callback = null)
	{
		// Each key has a default that OFF_Load can overwrite; keys with null or empty values are
		// skipped when parsing.
		Dictionary<string, string> _data = new Dictionary<string, string>();
		_data.Add("nick", string.Empty);
		_data.Add("gem", "0");
		_data.Add("hint", "0");
		_data.Add("roulette_value", "0");
		_data.Add("chapter_info", null);
		_data.Add("stage_info", null);
		_data.Add("dailyQuest_info", null);
		_data.Add("achiev_info", null);
		StartCoroutine(Net_ST.I.OFF_Load(_data, delegate
		{
			STD.I.m_myNick = _data["nick"];
			string text = _data["gem"];
			if (!string.IsNullOrEmpty(text))
			{
				Net_ST.I.INVEN_GEM = int.Parse(text);
			}
			text = _data["hint"];
			if (!string.IsNullOrEmpty(text))
			{
				Net_ST.I.INVEN_HINT = int.Parse(text);
			}
			text = _data["roulette_value"];
			if (!string.IsNullOrEmpty(text))
			{
				PlayerInfo.RouletteValue = int.Parse(text);
			}
			text = _data["chapter_info"];
			if (!string.IsNullOrEmpty(text))
			{
				PlayerInfo.Parse(JSONNode.Parse(text));
			}
			text = _data["dailyQuest_info"];
			if (!string.IsNullOrEmpty(text))
			{
				DailyQuestInfoList.Parse(JSONNode.Parse(text));
			}
			text = _data["achiev_info"];
			if (!string.IsNullOrEmpty(text))
			{
				ScriptPopupAchievement.Parse(JSONNode.Parse(text));
			}
			text = _data["stage_info"];
			if (!string.IsNullOrEmpty(text))
			{
				StarReward.Parse(JSONNode.Parse(text));
			}
			// Achievements are rechecked after all data is parsed, since they depend on the stage
			// and chapter data loaded above.
			ScriptPopupAchievement.ReloadCheckAchievements(this);
			AchiCounterSet();
			callback?.Invoke();
		}, false));
	}

	public void Show_BigBanner_reset()
	{
		// Clearing the stored off-time makes the big banner eligible to show again.
		Net_ST.I.SAVETEXT("BIG_BANNER_OFFTIME", string.Empty);
	}

	public void Show_LeaveAccount()
	{
		STM.I.PopupYesNo(this, m_PopupParent.transform, "안내", "계정 탈퇴를 진행하시겠습니까?\n탈퇴를 결정하신 이후 철회는 불가능합니다.", "CallBack", "ok_탈퇴한다");
	}

	public void Show_SandMail()
	{
		STM.I.PopupText(this, m_PopupParent.transform, "CallBack", "ok_건의한다", "신고및 건의", "이런점이 불만 입니다.", "신고및 건의사항을 적어주세요", true);
	}

	public void Click_FaceBook()
	{
		switch (G.BuildSettings.PublisherType)
		{
		default:
			Application.OpenURL("https://www.facebook.com/SamplePublisherPage");
			break;
		case PublisherType.Lanlarel:
			Application.OpenURL("https://www.facebook.com/OtherPublisherPage");
			break;
		case PublisherType.Pelnono:
		case PublisherType.Norlavik:
		case PublisherType.Linevungle:
			Application.OpenURL("https://www.facebook.com/SamplePublisherPage");
			break;
		}
	}

	public void Click_Youtube()
	{
		switch (G.BuildSettings.PublisherType)
		{
		default:
			Application.OpenURL("https://www.youtube.com/channel/SAMPLE_CHANNEL_A");
			break;
		case PublisherType.Lanlarel:
			Application.OpenURL("https://www.youtube.com/channel/SAMPLE_CHANNEL_B");
			break;
		case PublisherType.Pelnono:
		case PublisherType.Norlavik:
		case PublisherType.Linevungle:
			Application.OpenURL("https://www.youtube.com/channel/SAMPLE_CHANNEL_A");
			break;
		}
	}

	public void Click_Media()
	{
		// The first click only picks a random channel; each later click opens the current one and
		// switches to the other, e.g. FACEBOOK opens its link and becomes YOUTUBE.
		switch (m_MEDIA)
		{
		case TYPE_MEDIA.NONE:
			m_MEDIA = ((UnityEngine.Random.Range(0, 2) != 0) ? TYPE_MEDIA.YOUTUBE : TYPE_MEDIA.FACEBOOK);
			break;
		case TYPE_MEDIA.FACEBOOK:
			Application.OpenURL(G.BuildSettings.LinkUrl_Media_FACEBOOK);
			m_MEDIA = TYPE_MEDIA.YOUTUBE;
			break;
		case TYPE_MEDIA.YOUTUBE:
			Application.OpenURL(G.BuildSettings.LinkUrl_Media_YOUTUBE);
			m_MEDIA = TYPE_MEDIA.FACEBOOK;
			break;
		}
		m_Media_FB.SetActive(m_MEDIA == TYPE_MEDIA.FACEBOOK);
		m_Media_YT.SetActive(m_MEDIA == TYPE_MEDIA.YOUTUBE);
	}

	private GameObject Make_Popup(GameObject _Prefab, bool _isMust = false)
	{
		// Returns null without creating anything while another popup is open, unless _isMust is
		// true; debug builds list the open popups as toasts.
		if (!_isMust && m_PopupParent.transform.childCount != 0)
		{
			for (int i = 0; i < m_PopupParent.transform.childCount; i++)
			{
				if (Debug.isDebugBuild)
				{
					STM.I.ShowToast(i + " : " + m_PopupParent.transform.GetChild(i).name, string.Empty);
				}
			}
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate(_Prefab);
		gameObject.SetActive(true);
		// Parenting under m_PopupParent is what blocks the Update flow and the back key until the
		// popup is removed.
		gameObject.transform.parent = m_PopupParent.transform;
		gameObject.transform.localScale = m_PopupParent.transform.localScale;
		return gameObject;
	}

	private void OnDestroy()
	{
		AF_STM.I.Resource_Clear();
	}

	private IEnumerator DailyQuestCounterSet()
	{
		WaitForSeconds wait = new WaitForSeconds(1f);
		while (true)
		{
			int canCount = 0;
			int dateCount = 0;
			int clearCount = PlayerInfo.AllClearCount;
			DateTime now = DateTime.Now;
			TimeSpan minTime = TimeSpan.MaxValue;
			// Four daily quests, numbered 1 to 4, are checked every second; a quest counts when
			// the clear count meets its OpenPrice and its CanPlayTime has passed.
			for (int i = 1; i <= 4; i++)
			{
				DailyQuestInfoList.DailyQuestInfo infoAt = DailyQuestInfoList.GetInfo(i);
				if (clearCount >= infoAt.OpenPrice && now > infoAt.CanPlayTime)
				{
					canCount++;
					continue;
				}
				if (!(clearCount >= infoAt.OpenPrice) || !(now <= infoAt.CanPlayTime))
				{
					continue;
				}
				TimeSpan timeSpan = infoAt.CanPlayTime - now;
				if (timeSpan < minTime)
				{
					minTime = timeSpan;
					dateCount++;
				}
			}
			m_dailyQuestCounter.transform.GetChild(0).GetComponent<UILabel>().text = canCount.ToString();
			// The badge shows the number of playable quests and is hidden when it is zero.
			m_dailyQuestCounter.SetActive(canCount > 0);
			yield return wait;
		}
	}

	private void AchiCounterSet()
	{
		// The badge shows the achievement clear count and is hidden when it is zero.
		int clearCount = ScriptPopupAchievement.GetClearCount();
		m_achiCounter.transform.GetChild(0).GetComponent<UILabel>().text = clearCount.ToString();
		m_achiCounter.SetActive(clearCount > 0);
	}

	private IEnumerator WeekAttendCheck()
	{
		if (checkedOnce)
		{
			yield break;
		}
		checkedOnce = true;
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("last_week", "0");
		StartCoroutine(Net_ST.I.OFF_Load(data, delegate
		{
			long result = 0L;
			try
			{
				// A missing or unparsable value leaves 0, which DateTime reads as its minimum, so
				// it counts as already expired.
				result = long.Parse(data["last_week"]);
			}
			catch (Exception)
			{
			}
			DateTime dateTime = new DateTime(result);
			DateTime dateTime2 = DateTime.Now;
			if (dateTime <= dateTime2)
			{
				// Finds the next Saturday 12:30: from Saturday 13:00 it jumps a week ahead, from
				// Saturday 12:00 it stays on that day, and from Wednesday it steps forward to
				// Saturday.
				if (dateTime2.DayOfWeek == DayOfWeek.Saturday && (dateTime2.Hour > 12 || (dateTime2.Hour == 12 && dateTime2.Minute >= 30)))
				{
					dateTime2 = dateTime2.AddDays(7.0);
				}
				else
				{
					while (dateTime2.DayOfWeek != DayOfWeek.Saturday)
					{
						dateTime2 = dateTime2.AddDays(1.0);
					}
				}
				DateTime dateTime3 = new DateTime(dateTime2.Year, dateTime2.Month, dateTime2.Day, 12, 30, 0);
				// A first run (no stored deadline) only records the next deadline; later runs past
				// the deadline also add Public_Push_Reward gems and show a reward popup once the
				// save is done.
				if (result <= 0)
				{
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					dictionary.Add("last_week", dateTime3.Ticks.ToString());
					StartCoroutine(Net_ST.I.OFF_Save(dictionary, null, false));
				}
				else
				{
					Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
					dictionary2.Add("last_week", dateTime3.Ticks.ToString());
					dictionary2.Add("gem", (Net_ST.I.INVEN_GEM + GlobalDefine.Public_Push_Reward).ToString());
					dictionary2.Add("cs_msg", "RGR : " + dateTime3.Ticks + " / g : " + Net_ST.I.INVEN_GEM + " -> " + (Net_ST.I.INVEN_GEM + GlobalDefine.Public_Push_Reward) + " / v : " + GlobalDefine.Public_Push_Reward);
					StartCoroutine(Net_ST.I.OFF_Save(dictionary2, delegate
					{
						STM.I.PopupOk(this, m_PopupParent.transform, STM.I.Trans("보상 받기"), GlobalDefine.Public_Push_Reward + "★");
					}, false));
				}
			}
		}, false));
	}

	// The rank with its ordinal suffix: 1st, 2nd, 3rd, 4th, 11th, 12th, 13th, 21st, ...
	private static string RankOrdinal(int num)
	{
		// Numbers ending in 10 to 19 take "th", e.g. 112 gives 112 % 100 = 12, 12 / 10 = 1, so
		// "112th".
		if (num % 100 / 10 == 1)
		{
			return num + "th";
		}
		switch (num % 10)
		{
		case 1:
			return num + "st";
		case 2:
			return num + "nd";
		case 3:
			return num + "rd";
		default:
			return num + "th";
		}
	}

	private IEnumerator RankCounterSet()
	{
		// Offline, or with no nickname, the rank label shows "-".
		if (!Net_ST.I.IsConnect())
		{
			m_rank_now.text = "-";
			// Waiting one frame before Reposition lets the label take its new size first.
			yield return null;
			m_RankTextTable.Reposition();
			yield break;
		}
		if (string.IsNullOrEmpty(STD.I.m_myNick))
		{
			m_rank_now.text = "-";
			yield return null;
			m_RankTextTable.Reposition();
			yield break;
		}
		Net_ST.QueueObj _result = new Net_ST.QueueObj();
		// Requests this player's own weekly score rank; the first field of the reply before ':' is
		// the rank.
		Net_ST.I.Call_RankMy(this, "score_week", 0, 1);
		yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result, MSG_TYPE.RANK_MY));
		if (_result.IsError != 0)
		{
			m_rank_now.text = "-";
			yield return null;
			m_RankTextTable.Reposition();
		}
		else
		{
			string s = _result.m_msg_receive.NextToken();
			try
			{
				int num = int.Parse(s.Split(':')[0]);
				switch (num)
				{
				case 1:
					m_rank_now.text = "1st";
					break;
				case 2:
					m_rank_now.text = "2nd";
					break;
				case 3:
					m_rank_now.text = "3rd";
					break;
				default:
					m_rank_now.text = RankOrdinal(num);
					break;
				}
			}
			catch (Exception)
			{
				// A reply that does not parse also shows "-".
				m_rank_now.text = "-";
			}
			yield return null;
			m_RankTextTable.Reposition();
		}
	}

	public void FreeItemButtonClick()
	{
		if (m_UI_SATATE != UI_STATE.READY_TOUCH)
		{
			return;
		}
		// The loading popup goes under m_PopupParent, so the bonus popup is forced with _isMust to
		// appear beside it.
		GameObject _loading = STM.I.PopupLoading(m_PopupParent.transform);
		StartCoroutine(G.Ads.RewardAd.ProcessShow(delegate(RewardAdResult result)
		{
			UnityEngine.Object.Destroy(_loading);
			if (result.IsSuccess)
			{
				GameObject gameObject = Make_Popup(m_BonusPopupPrefab, true);
				gameObject.SetActive(true);
				StageBonusPopup component = gameObject.GetComponent<StageBonusPopup>();
				component.PopupInitialize("AD Bonus!");
				component.SetBonusCountText(1);
				SoundManager.PlayEffectSound(SoundList.Sound_Effect_Finish, false);
				// One hint is added locally and saved with the achievement JSON in one offline
				// save.
				Net_ST.I.INVEN_HINT++;
				ScriptPopupAchievement.AddValue_NoSendServer(ScriptPopupAchievement.AchievementType.SeeAds, 1);
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add("achiev_info", ScriptPopupAchievement.ToJsonString());
				dictionary.Add("hint", Net_ST.I.INVEN_HINT.ToString());
				StartCoroutine(Net_ST.I.OFF_Save(dictionary, null, false));
			}
			else
			{
				STM.I.PopupOk(this, m_PopupParent.transform, STM.I.Trans("광고 보상"), STM.I.Trans("리워드 동영상 광고") + "\r\n" + STM.I.Trans("실패"));
			}
		}, "메인화면 무료 힌트 아이템 획득 버튼"));
	}

	public void OpenGacha()
	{
		if (m_UI_SATATE != UI_STATE.READY_TOUCH)
		{
			return;
		}
		// In the Windows editor the ad is skipped and the gacha is run directly.
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			StartCoroutine(Dec_Heart2());
			return;
		}
		GameObject _loading = STM.I.PopupLoading(m_PopupParent.transform);
		StartCoroutine(G.Ads.RewardAd.ProcessShow(delegate(RewardAdResult result)
		{
			UnityEngine.Object.Destroy(_loading);
			if (result.IsSuccess)
			{
				StartCoroutine(Dec_Heart2());
			}
			else
			{
				STM.I.PopupOk(this, m_PopupParent.transform, STM.I.Trans("광고 보상"), STM.I.Trans("리워드 동영상 광고") + "\r\n" + STM.I.Trans("실패"));
			}
		}, "동영상 광고 - 무료상자"));
	}

	private IEnumerator Dec_Heart2()
	{
		Net_ST.QueueObj _result = new Net_ST.QueueObj();
		Net_ST.I.Clear_Coroutine(this);
		// heart2 is reduced by one first; the gacha runs only if the server accepts that change.
		Net_ST.I.Call_PrivateValAdd(this, "heart2", -1);
		yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result));
		if (_result.IsError != 0)
		{
			Debug.LogWarning("네트워크 에러 Dec_Heart2: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
			STM.I.Default_Event(this, m_PopupParent.transform, _result.m_netType, _result.m_msg_receive);
			yield break;
		}
		Net_ST.I.Call_InvenMoney(null);
		Net_ST.I.Call_GachaUse(this, "normal");
		// CALL_GACHA_DETAIL holds the buttons until Update finds no popup open and sets
		// READY_TOUCH again.
		SetState(UI_STATE.CALL_GACHA_DETAIL);
	}
}
