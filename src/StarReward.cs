/*
 * Stores each chapter's star results as one digit string, where character n-1 holds stage n's
 * stars. Strings are cached in a dictionary on first use and saved through Net_ST.I under a key
 * built from chapterId minus one. ToJsonString exports every non-empty string. Parse imports
 * either the per-stage list layout, which has no version field, or the whole-string layout.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;
using System.Text;


/// <summary>
/// 인트형 자리수로 값을 저장할 경우 0은 집어넣지 못하기때문에..
/// </summary>
public static class StarReward
{
	/// <summary>
	/// Cache of digit strings by storage key, filled on first access per chapter.
	/// </summary>
	static Dictionary<string, string> m_StarCountDic = new Dictionary<string, string>();

	public static int Count
	{
		get 
		{
			return m_StarCountDic.Count;
		}
	}
	public static int GetStarCount(int chapterId, int stageNum)
	{
		// Chapter 1 uses the key ClearStarCount_0.
		string key = "ClearStarCount_" + (chapterId - 1);
		string starData = string.Empty;

		if (m_StarCountDic.ContainsKey(key))
		{
			starData = m_StarCountDic[key];
		}
		else
		{
			starData = Net_ST.I.LOADTEXT(key, string.Empty);
			m_StarCountDic.Add(key, starData);
		}

		// Stages beyond the string read as 0. For data "302", stage 1 gives 3, stage 2 gives 0 and
		// stage 3 gives 2.
		if (starData.Length < stageNum)
		{
			return 0;
		}
		else
		{
			int ret=0;
			try
			{
				// Stage numbers are 1-based. A non-digit character yields -1 from GetNumericValue.
				// Stage 0 indexes position -1, and the caught exception leaves 0.
				ret = (int)char.GetNumericValue(starData[stageNum-1]);
			}
			catch(System.Exception ex)
			{
			}

			return ret;
		}
	}

	public static string GetStarCountFullData(int chapterId)
	{
		string key = "ClearStarCount_" + (chapterId - 1);
		string starData = string.Empty;

		if (m_StarCountDic.ContainsKey(key))
		{
			starData = m_StarCountDic[key];
		}
		else
		{
			starData = Net_ST.I.LOADTEXT(key, string.Empty);
			m_StarCountDic.Add(key, starData);
		}

		return starData;
	}

	public static void SetStarCount(int chapterId, int stageNum, int val)
	{
		string key = "ClearStarCount_" + (chapterId - 1);
		string starData = string.Empty;

		if (m_StarCountDic.ContainsKey(key))
		{
			starData = m_StarCountDic[key];
		}
		else
		{
			starData = Net_ST.I.LOADTEXT(key, string.Empty);
			m_StarCountDic.Add(key, string.Empty);
		}

		// Pads with '0' up to stageNum characters, then replaces the character at stageNum-1.
		// Stage 5 on "32" pads to "32000", removes the last character and inserts val 1, giving
		// "32001".
		StringBuilder newData = new StringBuilder(starData);
		if (starData.Length < stageNum)
		{
			for (int i = starData.Length; i < stageNum; i++)
			{
				newData.Append('0');
			}
		}
		
		newData.Remove(stageNum-1, 1);
		newData.Insert(stageNum - 1, val);

		starData = newData.ToString();

		Net_ST.I.SAVETEXT(key, starData);
		m_StarCountDic[key] = starData;
	}

	/// <summary>
	/// The cache is updated only if this key was already loaded; otherwise the next read loads the
	/// saved value.
	/// </summary>
	public static void SetStarCountFullData(int chapterId, string data)
	{
		string key = "ClearStarCount_" + (chapterId - 1);

		if (m_StarCountDic.ContainsKey(key))
		{
			m_StarCountDic[key] = data;
		}

		Net_ST.I.SAVETEXT(key, data);
	}

	public static string ToJsonString()
	{
		JSONNode StarCounts = JSONNode.Parse("{}");

		// The version field marks the whole-string layout that Parse reads.
		StarCounts["version"] = GlobalDefine.StageInfoDataVer;
		List<int> chapterIds = ChapterList.GetChapterIdList();
		int j = 0;

		foreach (int i in chapterIds)
		{
			string data = GetStarCountFullData(i);
			
			// Chapters with no saved stars are left out, and the index j stays contiguous.
			if(!string.IsNullOrEmpty(data))
			{
				StarCounts["StarCount"][j]["ChapterId"] = i.ToString();
				StarCounts["StarCount"][j]["Data"] = data;
				j++;
			}
		}

		return StarCounts.ToString();
	}

	public static string JsonStringForOldVersion()
	{
		JSONNode StarCounts = JSONNode.Parse("{}");

		StarCounts["version"] = GlobalDefine.StageInfoDataVer;
		List<int> chapterIds = ChapterList.GetChapterIdList();
		int cnt = chapterIds.Count;
		int j = 0;

		foreach (int i in chapterIds)
		{
			ChapterList.Chapter chapter = ChapterList.GetChapter(i);

			// Locked chapters are skipped.
			if (!chapter.IsChapterOpen) continue;

			string data = string.Empty;


			for (int k = 0; k < cnt; k++)
			{
				data += "1";
			}

			if (!string.IsNullOrEmpty(data))
			{
				StarCounts["StarCount"][j]["ChapterId"] = chapter.Id.ToString();
				StarCounts["StarCount"][j]["Data"] = data;
				j++;
			}
		}

		return StarCounts.ToString();
	}
	

	public static void Parse(JSONNode node)
	{
		//버전 처음 생겼을때 없는걸 감안!!
		if (node["version"] == null)
		{
			int count = node["StarCount"].Count;
			for (int i = 0; i < count; i++)
			{
				int chapterId = node["StarCount"][i]["ChapterId"].AsInt;

				int subCount = node["StarCount"][i]["CountList"].Count;
				for (int j = 0; j < subCount; j++)
				{
					SimpleJSON.JSONNode data = node["StarCount"][i]["CountList"][j];
					// In the old layout, each CountList entry sets one stage's digit, with Num as
					// the 1-based stage.
					SetStarCount(chapterId, data["Num"].AsInt, data["Val"].AsInt);
				}
			}
		}
		else
		{
			int count = node["StarCount"].Count;
			for (int i = 0; i < count; i++)
			{
				int chapterId = node["StarCount"][i]["ChapterId"].AsInt;

				
				SimpleJSON.JSONNode data = node["StarCount"][i]["Data"];
				// In the new layout, the whole digit string replaces the chapter's saved string.
				SetStarCountFullData(chapterId, data);
				
			}
		}
	}
}
