/*
 * Keeps player progress. Per-chapter clear counts are cached in a dictionary and mirrored into
 * Net_ST.I storage, while the other counters read and write storage on every access. A clear count
 * of -1 means locked: GetClearCount loads a count on first request and, if it is locked, may
 * unlock it from the chapter's OpenType and OpenPrice against AllClearCount. ToJsonString and
 * Parse move the counts to and from JSON, recomputing AllClearCount as the sum of the positive
 * per-chapter counts. DataVersion selects the JSON layout and, through ChapterList's static
 * constructor, which chapter file is read.
 */
using UnityEngine;

using System.Collections.Generic;

using SimpleJSON;
using System;

public static class PlayerInfo
{
	/// <summary>
	/// 처음에 데이터 읽을때만 사용할 것.
	/// </summary>
	private static Dictionary<int, int> ChapterClearCount = new Dictionary<int,int>();

	/// <summary>
	/// -1 은 잠금 상태
	/// </summary>
	public static int GetClearCount(int id)
	{
		// On the first request for an id, the count is loaded, possibly unlocked, then cached and
		// saved through SetClearCount; later requests read only the cache.
		if (!ChapterClearCount.ContainsKey(id))
		{
			int loadCount=-1;
			try
			{
				// A stored text that int.Parse rejects becomes -1.
				loadCount = int.Parse(Net_ST.I.LOADTEXT("Player_ClearCount_" + id, "-1"));
			}
			catch(Exception ex)
			{
				loadCount = -1;
			}

			if (loadCount < 0)
			{
				// OpenType 0 chapters start open. OpenType 1 opens once AllClearCount reaches
				// OpenPrice, so 30 total clears against a price of 30 unlocks. Any other type
				// stays at -1. The id must belong to a loaded chapter, because GetChapter returns
				// null otherwise.
				if (ChapterList.GetChapter(id).OpenType == 0)
				{
					loadCount = 0;
				}
				else if(ChapterList.GetChapter(id).OpenType == 1)
				{
					if(AllClearCount >= ChapterList.GetChapter(id).OpenPrice)
					{
						loadCount = 0;
					}
				}
			}

			SetClearCount(id,loadCount);
		}

		return ChapterClearCount[id];
	}

	/// <summary>
	/// Cache and storage are updated together, so later GetClearCount calls for this id skip the
	/// unlock check.
	/// </summary>
	public static void SetClearCount(int id, int value)
	{
		if (!ChapterClearCount.ContainsKey(id))
		{
			ChapterClearCount.Add(id, value);
		}
		else
		{
			ChapterClearCount[id] = value;
		}

		Net_ST.I.SAVETEXT("Player_ClearCount_" + id, value.ToString());
	}

	/// <summary>
	/// Not cached: every get parses the stored text again.
	/// </summary>
	public static int AllClearCount
	{
		set
		{
			Net_ST.I.SAVETEXT("Player_AllClearCount", value.ToString());
		}
		get
		{
			return int.Parse(Net_ST.I.LOADTEXT("Player_AllClearCount", "0"));
		}
	}

	public static int RankingScore
	{
		set
		{
			Net_ST.I.SAVETEXT("Player_RankingScore", value.ToString());
		}
		get
		{
			return int.Parse(Net_ST.I.LOADTEXT("Player_RankingScore", "0"));
		}
	}

	public static int RankingSumScore
	{
		set
		{
			Net_ST.I.SAVETEXT("Player_RankingSumScore", value.ToString());
		}
		get
		{
			return int.Parse(Net_ST.I.LOADTEXT("Player_RankingSumScore", "0"));
		}
	}

	public static int RankPlayCount
	{
		set
		{
			Net_ST.I.SAVETEXT("Player_RankPlayCount", value.ToString());
		}
		get
		{
			return int.Parse(Net_ST.I.LOADTEXT("Player_RankPlayCount", "0"));
		}
	}

	public static string ToJsonString()
	{
		JSONNode playerInfo = JSONNode.Parse("{}");

		// Only counts of zero or more are added, so locked chapters at -1 contribute nothing.
		int tempClearCount = 0;
		List<int> chapterIds = ChapterList.GetChapterIdList();
		int idCount = chapterIds.Count;

		// Version 0 also writes an isOpened flag per chapter; later versions rely on -1 in
		// ClearCount alone.
		if (DataVersion == 0)
		{
			for (int i = 0; i < idCount; i++)
			{
				ChapterList.Chapter tempChapter = ChapterList.GetChapter(chapterIds[i]);
				playerInfo["ChapterInfo"][i]["Id"] = tempChapter.Id.ToString();

				JSONNode tempNode = playerInfo["ChapterInfo"][i];

				tempNode["isOpened"].AsInt = tempChapter.IsChapterOpen ? 1 : 0;
				// GetClearCount may unlock and save chapters here, comparing against the
				// AllClearCount stored before it is rewritten below.
				int count = GetClearCount(tempChapter.Id);
				tempNode["ClearCount"].AsInt = count;

				if (count >= 0) tempClearCount += count;
			}
		}
		else
		{
			for (int i = 0; i < idCount; i++)
			{
				ChapterList.Chapter tempChapter = ChapterList.GetChapter(chapterIds[i]);
				playerInfo["ChapterInfo"][i]["Id"] = tempChapter.Id.ToString();

				JSONNode tempNode = playerInfo["ChapterInfo"][i];

				int count = GetClearCount(tempChapter.Id);
				tempNode["ClearCount"].AsInt = count;

				if (count >= 0) tempClearCount += count;
			}
		}

		if (AllClearCount != tempClearCount)
		{
			AllClearCount = tempClearCount;
		}

		playerInfo["AllClearCount"].AsInt = tempClearCount;

		// Version 0 is saved as 0; any other version is saved as GlobalDefine.DataVersionCurrent.
		playerInfo["DataVersion"].AsInt = DataVersion == 0 ? 0 : GlobalDefine.DataVersionCurrent;

		return playerInfo.ToString();
	}

	public static void Parse(JSONNode node)
	{
		//버전 처음 생겼을때 없는걸 감안!!
		if(node["DataVersion"] == null)
		{
			DataVersion = 0;
		}
		else
		{
			DataVersion = node["DataVersion"].AsInt;
		}

		//옛날 버전일때
		if (DataVersion <= 1)
		{
			// For versions 0 and 1, an isOpened field that is present and not 1 overrides
			// ClearCount with -1.
			int chapterCount = node["ChapterInfo"].Count;
			int calcClearCount = 0;
			for (int i = 0; i < chapterCount; i++)
			{
				int clearCount = node["ChapterInfo"][i]["ClearCount"].AsInt;

				if (node["ChapterInfo"][i]["isOpened"] != null)
				{
					bool isOpened = node["ChapterInfo"][i]["isOpened"].AsInt == 1 ? true : false;
					if (!isOpened)
					{
						clearCount = -1;
					}
				}

				SetClearCount(node["ChapterInfo"][i]["Id"].AsInt, clearCount);
				// The saved AllClearCount is replaced whenever it differs from the sum of positive
				// saved counts.
				calcClearCount += (clearCount > 0 ? clearCount : 0);
			}
			AllClearCount = node["AllClearCount"].AsInt;

			if (AllClearCount != calcClearCount)
			{
				AllClearCount = calcClearCount;
			}
		}
		else
		{
			int chapterCount = node["ChapterInfo"].Count;
			int calcClearCount = 0;

			// Each entry names its chapter by Id, so the order does not matter, and a chapter the
			// save does not hold keeps the count GetClearCount gives it.
			for (int i = 0; i < chapterCount; i++)
			{
				int clearCount = node["ChapterInfo"][i]["ClearCount"].AsInt;
				SetClearCount(node["ChapterInfo"][i]["Id"].AsInt, clearCount);
				calcClearCount += (clearCount > 0 ? clearCount : 0);
			}

			AllClearCount = node["AllClearCount"].AsInt;

			if (AllClearCount != calcClearCount)
			{
				AllClearCount = calcClearCount;
			}
		}
	}

	/// <summary>
	/// 추후 복귀시 지급하기 위한 보상 점수 저장.
	/// </summary>
	public static int OfflineRankScore
	{
		set
		{
			Net_ST.I.SAVETEXT("OfflineRankScore", value.ToString());
		}
		get
		{
			return int.Parse(Net_ST.I.LOADTEXT("OfflineRankScore", "0"));
		}
	}

	public static int RouletteValue
	{
		set
		{
			// Clamped to 0..GlobalDefine.RouletteMaxValue before saving; the getter returns
			// whatever is stored.
			if (value < 0) value = 0;
			else if (value > GlobalDefine.RouletteMaxValue) value = GlobalDefine.RouletteMaxValue;
			Net_ST.I.SAVETEXT("RouletteValue", value.ToString());
		}
		get
		{
			return int.Parse(Net_ST.I.LOADTEXT("RouletteValue", "0"));
		}
	}

	public static int DataVersion
	{
		get
		{
			return m_dataVer;
		}
		set
		{
			m_dataVer=value;
		}
	}
	/// <summary>
	/// Stays 2 until Parse reads a save, which is also the version ChapterList sees if touched
	/// before that.
	/// </summary>
	static int m_dataVer = 2;
}
