/*
 * Loads daily quest definitions from the QuestGame JSON once, in the static constructor, and keeps
 * them by Id. Clear counts and last play times are not held in memory. Each access reads or writes
 * them through Net_ST.I, under keys built from QuestClass and Id. ToJsonString and Parse carry
 * those two values out to, and back from, a JSON object with a QuestInfos array.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

using LitJson;
using SimpleJSON;

public static class DailyQuestInfoList
{
	public class DailyQuestInfo
	{
		public int Id = -1;
		public string QuestName = string.Empty;
		public string QuestClass = string.Empty;
		public int OpenPrice = 0;

		public int MinBlock = 0;
		public int MaxBlock = 0;
		/// <summary>
		/// The key uses QuestClass rather than Id, so quests with the same class share one stored
		/// count.
		/// </summary>
		public int ClearCount
		{
			get
			{
				return int.Parse(Net_ST.I.LOADTEXT("DailyQuest_" + QuestClass + "_ClearCount", "0"));
			}
			set
			{
				Net_ST.I.SAVETEXT("DailyQuest_" + QuestClass + "_ClearCount", value.ToString());
			}
		}

		public int CountTime = 0;

		/// <summary>
		/// When nothing is stored, the fallback is DateTime.MinValue, which puts CanPlayTime far in
		/// the past. The yyyy-MM-dd HH:mm:ss format drops sub-second parts.
		/// </summary>
		public DateTime LastPlayTime
		{
			get
			{
				return DateTime.ParseExact(Net_ST.I.LOADTEXT("DailyQuest_" + Id + "_LastTime", DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss")), "yyyy-MM-dd HH:mm:ss", null);
			}
			set
			{
				Net_ST.I.SAVETEXT("DailyQuest_" + Id + "_LastTime", value.ToString("yyyy-MM-dd HH:mm:ss"));
			}
		}

		/// <summary>
		/// CountTime counts hours: a last play at 10:00 with CountTime 24 gives 10:00 the next day.
		/// </summary>
		public DateTime CanPlayTime
		{
			get
			{
				return LastPlayTime.AddHours(CountTime);
			}
		}
	}

	private static Dictionary<int, DailyQuestInfo> _dailyQuestInfoDic;

	static DailyQuestInfoList()
	{
		if(_dailyQuestInfoDic==null)
		{
			LoadInfos();
		}
	}

	public static DailyQuestInfo GetInfo(int infoId)
	{
		// Returns null for an Id not loaded from the file.
		if (!_dailyQuestInfoDic.ContainsKey(infoId)) return null;
		return _dailyQuestInfoDic[infoId];
	}

	private static void LoadInfos()
	{
		JSONNode node = JSONNode.Parse(FileIOManager.ReadTextFile("QuestGame", ".json"));
		_dailyQuestInfoDic = new Dictionary<int, DailyQuestInfo>(node.Count);

		for (int i = 0; i < node.Count; i++)
		{
			DailyQuestInfo info = new DailyQuestInfo();

			info.Id = node[i]["Id"].AsInt;
			info.QuestName = node[i]["QuestName"].Value;
			info.QuestClass = node[i]["QuestClass"].Value;
			info.OpenPrice = node[i]["OpenPrice"].AsInt;
			info.MinBlock = node[i]["MinBlock"].AsInt;
			info.MaxBlock = node[i]["MaxBlock"].AsInt;
			info.CountTime = node[i]["CountTime"].AsInt;

			// Dictionary.Add throws on a repeated Id, so Ids in the file must be unique.
			_dailyQuestInfoDic.Add(node[i]["Id"].AsInt, info);
		}
	}

	public static string ToJsonString()
	{
		JSONNode save = JSONNode.Parse("{}");

		List<int> dicKeys = _dailyQuestInfoDic.Keys.ToList();

		for (int i = 0; i < dicKeys.Count; i++)
		{
			// Output index i always pairs with dicKeys[i], and both values are read live from
			// storage.
			save["QuestInfos"][i]["Key"].AsInt = dicKeys[i];
			save["QuestInfos"][i]["ClearCount"].AsInt = _dailyQuestInfoDic[dicKeys[i]].ClearCount;
			save["QuestInfos"][i]["LastTime"] = _dailyQuestInfoDic[dicKeys[i]].LastPlayTime.ToString("yyyy-MM-dd HH:mm:ss");
		}

		return save.ToString();
	}

	public static void Parse(JSONNode node)
	{
		int lineCount = node["QuestInfos"].Count;

		for (int i = 0; i < lineCount; i++)
		{
			int key = node["QuestInfos"][i]["Key"].AsInt;


			// Saved entries whose key no longer exists in the quest file are logged and skipped.
			if (!_dailyQuestInfoDic.ContainsKey(key))
			{ 
				Debug.LogError("Has No Key!! Ingored.");
				continue;
			}

			_dailyQuestInfoDic[key].ClearCount = node["QuestInfos"][i]["ClearCount"].AsInt;
			// LastTime must use the same format ToJsonString writes, or ParseExact throws.
			_dailyQuestInfoDic[key].LastPlayTime = DateTime.ParseExact(node["QuestInfos"][i]["LastTime"].Value, "yyyy-MM-dd HH:mm:ss", null);
		}
	}
}
