/*
 * Loads the rank game stage entries from the RankGame JSON the first time InfoList is read, then
 * returns the same list on every later read.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public static class RankGameStageSelectInfoList
{
	public class RankGameStageSelectInfo
	{
		public int ScorePoint = 0;
		public int MaxTime = 0;
		public string QuestClass = string.Empty;
		/// <summary>
		/// The lengths come from the JSON arrays; the initial capacity of 3 does not cap them.
		/// </summary>
		public List<int> TimeCount = new List<int>(3);
		public List<int> TimeReward = new List<int>(3);
	}

	private static List<RankGameStageSelectInfo> m_infoList = null;

	public static List<RankGameStageSelectInfo> InfoList
	{
		get
		{
			if (m_infoList == null)
			{
				LoadInfos();
			}

			return m_infoList;
		}
	}



	private static void LoadInfos()
	{
		JSONNode node = JSONNode.Parse(FileIOManager.ReadTextFile("RankGame", ".json"));

		// Entries keep the file's order.
		m_infoList = new List<RankGameStageSelectInfo>(node.Count);

		for (int i = 0; i < node.Count; i++)
		{
			JSONNode rank = node[i];

			RankGameStageSelectInfo info = new RankGameStageSelectInfo();
			info.ScorePoint = rank["ScorePoint"].AsInt;
			info.QuestClass = rank["QuestClass"].Value;
			info.MaxTime = rank["MaxTime"].AsInt;
			int cnt = rank["TimeCount"].Count;
			for (int k = 0; k < cnt; k++)
			{
				info.TimeCount.Add(rank["TimeCount"][k].AsInt);
			}

			cnt = rank["TimeReward"].Count;
			for (int k = 0; k < cnt; k++)
			{
				info.TimeReward.Add(rank["TimeReward"][k].AsInt);
			}

			m_infoList.Add(info);
		}
	}
}
