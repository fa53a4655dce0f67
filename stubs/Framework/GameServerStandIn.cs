// Stand-in for the maker's game server: a plain in-process store reached by Net_ST when
// GAME_SERVER=local. Accounts, private values, public values, weekly ranks, mailboxes, gacha and
// money. Its state is kept in "server.txt" under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public class GameServerStandIn
{
	public class Mail
	{
		public string Id = string.Empty;
		public string Title = string.Empty;
		public string Body = string.Empty;
		public long Time;
	}

	public class Account
	{
		public Dictionary<string, string> Values = new Dictionary<string, string>();
		public List<Mail> Mails = new List<Mail>();
	}

	public class State
	{
		public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
		public List<Mail> PendingMails = new List<Mail>();
		public List<string> AdminMails = new List<string>();
		public int NextUid = 1;
		public int NextMailId = 1;
	}

	private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
	private static State s_state;
	private static string s_path;
	private static readonly System.Random s_random = new System.Random();

	// The state of the server whose file lies in the current data folder.
	private static State Data
	{
		get
		{
			string path = Path.Combine(Application.persistentDataPath, "server.txt");
			if (s_state == null || s_path != path)
			{
				s_path = path;
				s_state = File.Exists(path) ? JsonSerializer.Deserialize<State>(File.ReadAllText(path), s_json) : NewState();
			}
			return s_state;
		}
	}

	// A new server holds three rival players with weekly and best scores.
	private static State NewState()
	{
		State state = new State();
		string[] nicks = { "Rival1", "Rival2", "Rival3" };
		int[] week = { 300, 150, 50 };
		int[] best = { 1500, 800, 200 };
		for (int i = 0; i < nicks.Length; i++)
		{
			Account rival = new Account();
			rival.Values["nick"] = nicks[i];
			rival.Values["score_week"] = week[i].ToString();
			rival.Values["ranking_sumScore"] = best[i].ToString();
			state.Accounts["rival" + (i + 1)] = rival;
		}
		return state;
	}

	private static void Save()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(s_path));
		File.WriteAllText(s_path, JsonSerializer.Serialize(s_state, s_json));
	}

	// Test hook: puts a mail in this player's mailbox (the logged-in account, else the one saved
	// under LOGIN_UID); with no account yet, the next account that joins gets it.
	public static void PutMail(string title, string body)
	{
		State data = Data;
		Mail mail = new Mail { Id = "m" + data.NextMailId++, Title = title, Body = body, Time = DateTime.Now.Ticks };
		string uid = Net_ST.I.m_uid;
		if (string.IsNullOrEmpty(uid))
		{
			uid = PlayerPrefs.GetString("LOGIN_UID", string.Empty);
		}
		Account account = Find(uid);
		if (account != null)
		{
			account.Mails.Add(mail);
		}
		else
		{
			data.PendingMails.Add(mail);
		}
		Save();
	}

	public static Account Find(string uid)
	{
		Account account;
		if (string.IsNullOrEmpty(uid) || !Data.Accounts.TryGetValue(uid, out account))
		{
			return null;
		}
		return account;
	}

	public static string Join()
	{
		State data = Data;
		string uid = "p" + data.NextUid++;
		Account account = new Account();
		account.Mails.AddRange(data.PendingMails);
		data.PendingMails.Clear();
		data.Accounts[uid] = account;
		Save();
		return uid;
	}

	public static string GetValue(string uid, string key)
	{
		string value;
		return Find(uid).Values.TryGetValue(key, out value) ? value : null;
	}

	// False when the key is "nick" and another account has that nick.
	public static bool SetValue(string uid, string key, string value)
	{
		if (key == "nick" && Data.Accounts.Any(a => a.Key != uid && a.Value.Values.ContainsKey("nick") && a.Value.Values["nick"] == value))
		{
			return false;
		}
		Find(uid).Values[key] = value ?? string.Empty;
		Save();
		return true;
	}

	public static int AddValue(string uid, string key, int amount)
	{
		int now;
		int.TryParse(GetValue(uid, key), out now);
		now += amount;
		Find(uid).Values[key] = now.ToString();
		Save();
		return now;
	}

	public static string PublicValue(string key)
	{
		return key == "banner_time" ? "3:120" : string.Empty;
	}

	// Accounts with a value for the key, best first: (uid, nick, score).
	public static List<KeyValuePair<string, KeyValuePair<string, int>>> RankList(string key)
	{
		List<KeyValuePair<string, KeyValuePair<string, int>>> list = new List<KeyValuePair<string, KeyValuePair<string, int>>>();
		foreach (KeyValuePair<string, Account> pair in Data.Accounts)
		{
			string value;
			int score;
			if (pair.Value.Values.TryGetValue(key, out value) && int.TryParse(value, out score))
			{
				string nick;
				pair.Value.Values.TryGetValue("nick", out nick);
				list.Add(new KeyValuePair<string, KeyValuePair<string, int>>(pair.Key, new KeyValuePair<string, int>(nick ?? "-", score)));
			}
		}
		return list.OrderByDescending(e => e.Value.Value).ToList();
	}

	// This player's rank (1 + players with a higher score), score, and the number of ranked players.
	public static int[] RankMy(string uid, string key)
	{
		int score;
		int.TryParse(GetValue(uid, key), out score);
		List<KeyValuePair<string, KeyValuePair<string, int>>> list = RankList(key);
		int higher = list.Count(e => e.Key != uid && e.Value.Value > score);
		int count = list.Count(e => e.Key != uid) + 1;
		return new[] { higher + 1, score, count };
	}

	public static List<Mail> Mails(string uid)
	{
		return Find(uid).Mails;
	}

	public static bool DeleteMail(string uid, string mailId)
	{
		bool removed = Find(uid).Mails.RemoveAll(m => m.Id == mailId) > 0;
		Save();
		return removed;
	}

	public static void AdminMail(string uid, string title, string body, string kind)
	{
		Data.AdminMails.Add(uid + "|" + kind + "|" + title + "|" + body);
		Save();
	}

	// A gacha draw: some gems, added to the account's "gem".
	public static int Gacha(string uid, string kind)
	{
		int[] rewards = { 5, 10, 20, 30, 50 };
		int amount = rewards[s_random.Next(rewards.Length)];
		AddValue(uid, "gem", amount);
		return amount;
	}
}
