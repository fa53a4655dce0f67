/*
 * Loads stage timer settings from the StageTimer JSON on the first lookup and returns the first
 * entry whose QuestClass matches exactly.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;


public static class StageTimerDataList
{
	public class StageTimerData
	{
		public string QuestClass = string.Empty;
		public int MaxTime = 0;
		public List<int> TimeCount = new List<int>(3);
	}

	private static List<StageTimerData> m_infoList = null;

	public static StageTimerData GetTimerData(string chapterClass)
	{
		if (m_infoList==null)
		{
			LoadInfos();
		}

		StageTimerData data = null;
		try
		{
			// First throws when nothing matches; the empty catch turns that into a null return, so
			// callers must handle null.
			data = m_infoList.First(x => string.Compare(x.QuestClass, chapterClass) == 0);
		}
		catch(System.Exception ex)
		{
		}

		return data;
	}

	private static void LoadInfos()
	{
		JSONNode node = JSONNode.Parse(FileIOManager.ReadTextFile("StageTimer", ".json"));

		m_infoList = new List<StageTimerData>(node.Count);

		for (int i = 0; i < node.Count; i++)
		{
			JSONNode data = node[i];

			StageTimerData info = new StageTimerData();
			info.QuestClass = data["QuestClass"].Value;
			info.MaxTime = data["MaxTime"].AsInt;
			int cnt = data["TimeCount"].Count;
			for (int k = 0; k < cnt; k++)
			{
				info.TimeCount.Add(data["TimeCount"][k].AsInt);
			}

			m_infoList.Add(info);
		}
	}
}
