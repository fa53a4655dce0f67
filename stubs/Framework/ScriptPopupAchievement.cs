// Stand-in for the maker's achievement popup script: a value per achievement type, saved and
// restored as JSON ("achiev_info"), and the count of reached goals for the main-menu badge.
// StageClear has one goal per GlobalDefine.Achi_StageClear_* count; every other type has goal 1.
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ScriptPopupAchievement : MonoBehaviour
{
	public enum AchievementType
	{
		StageClear,
		PackageClear_Basic,
		PackageClear_Difficult,
		PackageClear_Expert,
		PackageClear_Challenge,
		DailyQuestClear,
		PlayRankGame,
		GetRankReward,
		SeeAds,
		UseHintItem
	}

	private static readonly Dictionary<AchievementType, int> s_values = new Dictionary<AchievementType, int>();

	public static int GetValue(AchievementType type)
	{
		int value;
		s_values.TryGetValue(type, out value);
		return value;
	}

	public static void AddValue_NoSendServer(AchievementType type, int amount = 1)
	{
		s_values[type] = GetValue(type) + amount;
	}

	public static void SetValue_NoSendServer(AchievementType type, int value)
	{
		s_values[type] = value;
	}

	// {"version":"1","<type>":"<value>",...}
	public static string ToJsonString()
	{
		JSONNode node = JSONNode.Parse("{}");
		node["version"] = GlobalDefine.AchiDataVer;
		foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
		{
			node[type.ToString()] = GetValue(type).ToString();
		}
		return node.ToString();
	}

	public static void Parse(JSONNode node)
	{
		s_values.Clear();
		foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
		{
			if (node[type.ToString()] != null)
			{
				s_values[type] = node[type.ToString()].AsInt;
			}
		}
	}

	// Saves from before achievements existed: the stage-clear value is at least the clear count.
	public static void ReloadCheckAchievements(MonoBehaviour caller)
	{
		s_values[AchievementType.StageClear] = Math.Max(GetValue(AchievementType.StageClear), PlayerInfo.AllClearCount);
	}

	// Each achievement's goal: the StageClear counts of GlobalDefine ("..._100" -> 100), else 1.
	private static List<KeyValuePair<AchievementType, int>> Goals()
	{
		List<KeyValuePair<AchievementType, int>> goals = new List<KeyValuePair<AchievementType, int>>();
		foreach (string id in new[] { GlobalDefine.Achi_StageClear_100, GlobalDefine.Achi_StageClear_1000, GlobalDefine.Achi_StageClear_2000, GlobalDefine.Achi_StageClear_3000, GlobalDefine.Achi_StageClear_5000 })
		{
			goals.Add(new KeyValuePair<AchievementType, int>(AchievementType.StageClear, int.Parse(id.Substring(id.LastIndexOf('_') + 1))));
		}
		foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
		{
			if (type != AchievementType.StageClear)
			{
				goals.Add(new KeyValuePair<AchievementType, int>(type, 1));
			}
		}
		return goals;
	}

	// The number of achievements whose goal is reached.
	public static int GetClearCount()
	{
		return Goals().FindAll(g => GetValue(g.Key) >= g.Value).Count;
	}

	// One line per achievement: "<type>_<goal> <value>/<goal>".
	public static List<string> GetLines()
	{
		return Goals().ConvertAll(g => g.Key + "_" + g.Value + " " + GetValue(g.Key) + "/" + g.Value);
	}
}
