// Stand-in for the maker's network and storage client (Net_ST): local storage over PlayerPrefs
// (LOADTEXT/SAVETEXT, OFF_Save/OFF_Load), the inventory counters, a deterministic hash, and the
// game-server requests. With GAME_SERVER=local the requests go to GameServerStandIn; otherwise
// every request fails as not connected.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Net_ST
{
	public class QueueObj
	{
		public NetError IsError;
		public MSG_TYPE m_netType;
		public string m_msg_sand = string.Empty;
		public MSG_paser m_msg_receive = new MSG_paser();
	}

	// An answer waiting for its sender's Receive_Coroutine.
	private class Answer
	{
		public object sender;
		public MSG_TYPE request;
		public NetError error;
		public MSG_TYPE type;
		public string sand;
		public List<string> tokens;
	}

	// Keys that the game saves with OFF_Save; sent to the server at login.
	private static readonly string[] s_offKeys = { "gem", "hint", "roulette_value", "chapter_info", "stage_info", "dailyQuest_info", "achiev_info", "last_week", "death_stage" };

	private static Net_ST s_instance;

	private readonly List<Answer> m_answers = new List<Answer>();

	// The logged-in account of the server stand-in.
	internal string m_uid;

	public string m_Q_LoginMsg = string.Empty;

	public int INVEN_GEM { get; set; }

	public int INVEN_HINT { get; set; }

	public static Net_ST I
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new Net_ST();
			}
			return s_instance;
		}
	}

	public string m_LANG
	{
		get
		{
			switch (Application.systemLanguage)
			{
			case SystemLanguage.Korean:
				return "ko";
			case SystemLanguage.Japanese:
				return "ja";
			default:
				return "en";
			}
		}
	}

	//========================== Storage ===============================

	public string LOADTEXT(string key, string defaultValue = "")
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public void SAVETEXT(string key, string value)
	{
		PlayerPrefs.SetString(key, value ?? string.Empty);
	}

	// Stores each key (and on the server when logged in); "gem" and "hint" also set the counters.
	public IEnumerator OFF_Save(Dictionary<string, string> data, Action onDone = null, bool p3 = false)
	{
		if (data != null)
		{
			foreach (KeyValuePair<string, string> pair in data)
			{
				SAVETEXT("OFF_" + pair.Key, pair.Value);
				int count;
				if (pair.Key == "gem" && int.TryParse(pair.Value, out count))
				{
					INVEN_GEM = count;
				}
				if (pair.Key == "hint" && int.TryParse(pair.Value, out count))
				{
					INVEN_HINT = count;
				}
				if (IsLoggedIn())
				{
					GameServerStandIn.SetValue(m_uid, pair.Key, pair.Value);
				}
			}
		}
		if (onDone != null)
		{
			onDone();
		}
		yield break;
	}

	// Fills each key of data with what was saved (locally, else on the server), keeping the given
	// value where nothing was.
	public IEnumerator OFF_Load(Dictionary<string, string> data, Action callback, bool p3)
	{
		if (data != null)
		{
			foreach (string key in new List<string>(data.Keys))
			{
				if (PlayerPrefs.HasKey("OFF_" + key))
				{
					data[key] = PlayerPrefs.GetString("OFF_" + key, string.Empty);
				}
				else if (IsLoggedIn() && GameServerStandIn.GetValue(m_uid, key) != null)
				{
					data[key] = GameServerStandIn.GetValue(m_uid, key);
				}
			}
		}
		if (callback != null)
		{
			callback();
		}
		yield break;
	}

	// FNV-1a over the UTF-8 bytes: the same number for the same text on every run.
	public int GetHash(string text)
	{
		uint hash = 2166136261;
		foreach (byte b in System.Text.Encoding.UTF8.GetBytes(text))
		{
			hash = unchecked((hash ^ b) * 16777619);
		}
		return unchecked((int)hash);
	}

	//========================== Connection ===============================

	public bool IsConnect()
	{
		return Environment.GetEnvironmentVariable("GAME_SERVER") == "local";
	}

	private bool IsLoggedIn()
	{
		return IsConnect() && GameServerStandIn.Find(m_uid) != null;
	}

	public void Connect(bool p1, object sender)
	{
	}

	// The stand-in server pushes no alerts, so no form is kept.
	public void Regist_AlertForm(object form)
	{
	}

	public void Exit()
	{
	}

	public void ACCOUNT_Init()
	{
		m_uid = null;
		m_Q_LoginMsg = string.Empty;
		SAVETEXT("LOGIN_UID", string.Empty);
	}

	public IEnumerator QUICK_JOIN(Action<Net_Result> callback)
	{
		Net_Result result = new Net_Result();
		if (IsConnect())
		{
			SAVETEXT("LOGIN_UID", GameServerStandIn.Join());
			result.IsSuccess = true;
		}
		callback(result);
		yield break;
	}

	// Logs in with the account saved under LOGIN_UID and sends the locally saved data to it.
	public IEnumerator QUICK_LOGIN(Action<Net_Result> callback)
	{
		Net_Result result = new Net_Result();
		string uid = LOADTEXT("LOGIN_UID");
		if (IsConnect() && GameServerStandIn.Find(uid) != null)
		{
			m_uid = uid;
			m_Q_LoginMsg = "login " + uid;
			foreach (string key in s_offKeys)
			{
				if (PlayerPrefs.HasKey("OFF_" + key))
				{
					GameServerStandIn.SetValue(uid, key, PlayerPrefs.GetString("OFF_" + key, string.Empty));
				}
			}
			result.IsSuccess = true;
		}
		callback(result);
		yield break;
	}

	//========================== Requests ===============================

	private void Queue(object sender, MSG_TYPE request, string sand, NetError error, MSG_TYPE type, params string[] tokens)
	{
		if (sender == null)
		{
			return;
		}
		m_answers.Add(new Answer { sender = sender, request = request, sand = sand, error = error, type = type, tokens = new List<string>(tokens) });
		// Answers nobody waits for do not pile up.
		if (m_answers.Count > 100)
		{
			m_answers.RemoveAt(0);
		}
	}

	// Queues the failure when offline or not logged in; true when the request can go on.
	private bool Check(object sender, MSG_TYPE request, string sand, bool needLogin = true)
	{
		if (!IsConnect())
		{
			Queue(sender, request, sand, NetError.NotConnected, MSG_TYPE.NOT_CONNECTED);
			return false;
		}
		if (needLogin && !IsLoggedIn())
		{
			Queue(sender, request, sand, NetError.ServerError, MSG_TYPE.SERVER_MSG_NOT_FOUND_ID);
			return false;
		}
		return true;
	}

	// Sends an answer that nobody waits for to the sender, when it is a form.
	private void Push(object sender, MSG_TYPE type, params string[] tokens)
	{
		MonoBehaviour_Event form = sender as MonoBehaviour_Event;
		if (form != null)
		{
			form.Event(type, new MSG_paser(new List<string>(tokens)));
		}
	}

	public void Clear_Coroutine(object sender)
	{
		m_answers.RemoveAll(a => a.sender == sender);
	}

	public IEnumerator Receive_Coroutine(object sender, QueueObj result)
	{
		return Receive(sender, result, false, MSG_TYPE.NONE);
	}

	public IEnumerator Receive_Coroutine(object sender, QueueObj result, MSG_TYPE type)
	{
		return Receive(sender, result, true, type);
	}

	// Waits for the latest answer to this sender (of that request type when given), takes it and
	// drops the sender's older ones. Offline it fails at once; after 10 s it fails as a timeout.
	private IEnumerator Receive(object sender, QueueObj result, bool typed, MSG_TYPE type)
	{
		float until = Time.unscaledTime + 10f;
		while (true)
		{
			if (!IsConnect())
			{
				Clear_Coroutine(sender);
				Fill(result, new Answer { error = NetError.NotConnected, type = MSG_TYPE.NOT_CONNECTED, sand = string.Empty, tokens = new List<string>() });
				yield break;
			}
			int index = m_answers.FindLastIndex(a => a.sender == sender && (!typed || a.request == type));
			if (index >= 0)
			{
				Answer answer = m_answers[index];
				for (int i = index; i >= 0; i--)
				{
					if (m_answers[i].sender == sender)
					{
						m_answers.RemoveAt(i);
					}
				}
				Fill(result, answer);
				yield break;
			}
			if (Time.unscaledTime >= until)
			{
				Fill(result, new Answer { error = NetError.Timeout, type = MSG_TYPE.TIMEOUT, sand = string.Empty, tokens = new List<string>() });
				yield break;
			}
			yield return null;
		}
	}

	private static void Fill(QueueObj result, Answer answer)
	{
		result.IsError = answer.error;
		result.m_netType = answer.type;
		result.m_msg_sand = answer.sand;
		result.m_msg_receive = new MSG_paser(answer.tokens);
	}

	// A change of a private value on the server is kept locally too, so OFF_Load finds it.
	private void Mirror(string key, string value)
	{
		SAVETEXT("OFF_" + key, value);
	}

	public void Call_MailAdmin(object sender, string title, string body, string kind)
	{
		if (!IsLoggedIn())
		{
			Push(sender, MSG_TYPE.NOT_CONNECTED);
			return;
		}
		GameServerStandIn.AdminMail(m_uid, title, body, kind);
		Push(sender, MSG_TYPE.MAIL_ADMIN, "ok");
	}

	// Answers the server's gem and hint counts, and sets the counters from them.
	public void Call_InvenMoney(object sender)
	{
		string sand = "INVEN_MONEY";
		if (!Check(sender, MSG_TYPE.INVEN_MONEY, sand))
		{
			return;
		}
		string gem = GameServerStandIn.GetValue(m_uid, "gem") ?? string.Empty;
		string hint = GameServerStandIn.GetValue(m_uid, "hint") ?? string.Empty;
		int count;
		if (int.TryParse(gem, out count))
		{
			INVEN_GEM = count;
		}
		if (int.TryParse(hint, out count))
		{
			INVEN_HINT = count;
		}
		Queue(sender, MSG_TYPE.INVEN_MONEY, sand, NetError.None, MSG_TYPE.INVEN_MONEY, gem, hint);
	}

	public void Call_PublicValue(object sender, string key)
	{
		string sand = "PUBLIC_VALUE " + key;
		if (Check(sender, MSG_TYPE.PUBLIC_VALUE, sand, false))
		{
			Queue(sender, MSG_TYPE.PUBLIC_VALUE, sand, NetError.None, MSG_TYPE.PUBLIC_VALUE, key, GameServerStandIn.PublicValue(key));
		}
	}

	// Sign-in never authenticates, so no social account is ever found.
	public void Call_SocialLogin(object sender, string type, string id, string p3, string apkType)
	{
		string sand = "SOCIAL_LOGIN " + type + " " + id + " " + apkType;
		if (Check(sender, MSG_TYPE.SOCIAL_LOGIN, sand, false))
		{
			Queue(sender, MSG_TYPE.SOCIAL_LOGIN, sand, NetError.ServerError, MSG_TYPE.SERVER_MSG_NOT_FOUND_ID);
		}
	}

	public void Call_SocialLink(object sender, string type, string id, bool p3)
	{
		string sand = "SOCIAL_LINK " + type + " " + id;
		if (Check(sender, MSG_TYPE.SOCIAL_LINK, sand))
		{
			Queue(sender, MSG_TYPE.SOCIAL_LINK, sand, NetError.ServerError, MSG_TYPE.SERVER_MSG_NOT_FOUND_ID);
		}
	}

	public void Call_Logout(object sender)
	{
		string sand = "LOGOUT";
		if (Check(sender, MSG_TYPE.LOGOUT, sand))
		{
			m_uid = null;
			Queue(sender, MSG_TYPE.LOGOUT, sand, NetError.None, MSG_TYPE.LOGOUT, "ok");
		}
	}

	public void Call_PrivateValGet(object sender, string key)
	{
		string sand = "VALUE_GET " + key;
		if (Check(sender, MSG_TYPE.VALUE_GET, sand))
		{
			Queue(sender, MSG_TYPE.VALUE_GET, sand, NetError.None, MSG_TYPE.VALUE_GET, GameServerStandIn.GetValue(m_uid, key) ?? string.Empty);
		}
	}

	// A "nick" that another account has is refused with SERVER_MSG_ALREADY_USE_VAL.
	public void Call_PrivateValSet(object sender, string key, string value)
	{
		string sand = "VALUE_SET " + key + " " + value;
		if (!Check(sender, MSG_TYPE.VALUE_SET, sand))
		{
			return;
		}
		if (!GameServerStandIn.SetValue(m_uid, key, value))
		{
			Queue(sender, MSG_TYPE.VALUE_SET, sand, NetError.ServerError, MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL);
			return;
		}
		Mirror(key, value);
		Queue(sender, MSG_TYPE.VALUE_SET, sand, NetError.None, MSG_TYPE.VALUE_SET, value);
	}

	public void Call_PrivateValAdd(object sender, string key, int amount)
	{
		string sand = "VALUE_ADD " + key + " " + amount;
		if (Check(sender, MSG_TYPE.VALUE_ADD, sand))
		{
			string now = GameServerStandIn.AddValue(m_uid, key, amount).ToString();
			Mirror(key, now);
			Queue(sender, MSG_TYPE.VALUE_ADD, sand, NetError.None, MSG_TYPE.VALUE_ADD, now);
		}
	}

	// Draws gems: answers "<kind>", "gem", "<amount>", "<gem total>", sets INVEN_GEM and shows the
	// result to the sender's form.
	public void Call_GachaUse(object sender, string kind)
	{
		string sand = "GACHA_USE " + kind;
		if (!Check(sender, MSG_TYPE.GACHA_USE, sand))
		{
			return;
		}
		int amount = GameServerStandIn.Gacha(m_uid, kind);
		string total = GameServerStandIn.GetValue(m_uid, "gem");
		INVEN_GEM = int.Parse(total);
		Mirror("gem", total);
		Queue(sender, MSG_TYPE.GACHA_USE, sand, NetError.None, MSG_TYPE.GACHA_USE, kind, "gem", amount.ToString(), total);
		Push(sender, MSG_TYPE.GACHA_USE, kind, "gem", amount.ToString(), total);
	}

	// Answers "<rank>:<score>", "<number of ranked players>".
	public void Call_RankMy(object sender, string key, int p3, int p4)
	{
		string sand = "RANK_MY " + key;
		if (Check(sender, MSG_TYPE.RANK_MY, sand))
		{
			int[] rank = GameServerStandIn.RankMy(m_uid, key);
			Queue(sender, MSG_TYPE.RANK_MY, sand, NetError.None, MSG_TYPE.RANK_MY, rank[0] + ":" + rank[1], rank[2].ToString());
		}
	}

	// Answers the mail count, then per mail from start (up to count): id, sender, item kind, item
	// amount, time, title, body.
	public void Call_MailList(object sender, int start, int count)
	{
		string sand = "MAIL_LIST " + start + " " + count;
		if (!Check(sender, MSG_TYPE.MAIL_LIST, sand))
		{
			return;
		}
		List<GameServerStandIn.Mail> mails = GameServerStandIn.Mails(m_uid);
		List<string> tokens = new List<string> { mails.Count.ToString() };
		for (int i = start; i < mails.Count && i < start + count; i++)
		{
			tokens.AddRange(new[] { mails[i].Id, "admin", "none", "0", mails[i].Time.ToString(), mails[i].Title, mails[i].Body });
		}
		Queue(sender, MSG_TYPE.MAIL_LIST, sand, NetError.None, MSG_TYPE.MAIL_LIST, tokens.ToArray());
	}

	public void Call_MailGet(object sender, string mailId)
	{
		string sand = "MAIL_GET " + mailId;
		if (!Check(sender, MSG_TYPE.MAIL_GET, sand))
		{
			return;
		}
		GameServerStandIn.Mail mail = GameServerStandIn.Mails(m_uid).Find(m => m.Id == mailId);
		if (mail == null)
		{
			Queue(sender, MSG_TYPE.MAIL_GET, sand, NetError.ServerError, MSG_TYPE.SERVER_MSG_NOT_FOUND_ID);
			return;
		}
		Queue(sender, MSG_TYPE.MAIL_GET, sand, NetError.None, MSG_TYPE.MAIL_GET, mail.Id, mail.Title, mail.Body);
	}

	public void Call_MailDel(object sender, string mailId)
	{
		string sand = "MAIL_DEL " + mailId;
		if (!Check(sender, MSG_TYPE.MAIL_DEL, sand))
		{
			return;
		}
		if (!GameServerStandIn.DeleteMail(m_uid, mailId))
		{
			Queue(sender, MSG_TYPE.MAIL_DEL, sand, NetError.ServerError, MSG_TYPE.SERVER_MSG_NOT_FOUND_ID);
			return;
		}
		Queue(sender, MSG_TYPE.MAIL_DEL, sand, NetError.None, MSG_TYPE.MAIL_DEL, "ok");
	}
}
