/*
 * Loads the chapter table from JSON once, in the static constructor, and keeps it in a dictionary
 * keyed by chapter id. Each JSON row holds both chapter fields and map fields. The first row for
 * an id creates the Chapter, and every row, including that first one, appends one ChapterMapData
 * to its chapter in file order. A chapter's stages are numbered across its map data in that order,
 * and GetMapData turns a chapter-wide stage index into the entry that covers it. Chapter class
 * names are converted to and from ChapterClassType for the JSON.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;



public static class ChapterList
{
	public class Chapter
	{
		public int Id = -1;
		public ChapterClassType ChapterClass = ChapterClassType.None;
		public string ChapterName = string.Empty;
		public int ChapterClearReward = 0;
		public int OpenType = 0;
		public int OpenPrice = 0;

		public List<ChapterMapData> MapData = new List<ChapterMapData>();
		/// <summary>
		/// Sums MaxStage over all map entries; entries of 10 and 15 stages give 25.
		/// </summary>
		public int AllStageCount
		{
			get
			{
				return MapData.Select(x => x.MaxStage).Sum();
			}
		}
		public int MinMapSize
		{
			get
			{
				return MapData.Select(x => x.MinBlock).Min();
			}
		}
		public int MaxMapSize
		{
			get 
			{
				return MapData.Select(x=>x.MaxBlock).Max();
			}
		}

		/// <summary>
		/// A clear count of -1 marks a locked chapter. The first query goes through
		/// PlayerInfo.GetClearCount, which may unlock the chapter and save the result.
		/// </summary>
		public bool IsChapterOpen
		{
			get
			{
				return PlayerInfo.GetClearCount(Id)>=0;
			}
		}

		/// <summary>
		/// index에 해당하는 MapData 찾아줌.
		/// </summary>
		public ChapterMapData GetMapData(int index)
		{
			int mapDataCount = MapData.Count;
			if (mapDataCount <= 0)
			{
				Debug.LogError("??? 맵데이터가 음슴");
				return null;
			}

			// Subtracts each entry's MaxStage until the index falls inside one. With entries of 10
			// and 15, index 12 skips the first (12 >= 10), becomes 2, and returns the second
			// entry.
			for (int i = 0; i < mapDataCount; i++)
			{
				if (index < MapData[i].MaxStage)
				{
					return MapData[i];
				}
				index -= MapData[i].MaxStage;
			}

			// An index at or past the chapter's total stage count falls back to the last entry.
			return MapData.Last();
		}

		/// <summary>
		/// Reads only the chapter-level fields; the same row's map fields are read by
		/// ChapterMapData.Deserialize.
		/// </summary>
		public void Deserialize(JSONNode node)
		{
			Id = node["Id"].AsInt;
			// An unrecognised class string becomes ChapterClassType.None.
			ChapterClass = ChapterList.StringToChapterClass(node["ChapterClass"].Value);
			ChapterName = node["ChapterName"].Value;
			ChapterClearReward = node["ChapterClearReward"].AsInt;
			OpenType = node["OpenType"].AsInt;
			OpenPrice = node["OpenPrice"].AsInt;
		}
	}

	/// <summary>
	/// One run of consecutive stages within a chapter, with the block, piece, size, fake-piece and
	/// blank-block settings used for that run.
	/// </summary>
	public class ChapterMapData
	{
		public ChapterList.Chapter ParentChapter;
		public int MaxStage;
		public int MinBlock;
		public int MaxBlock;
		public int MinCenterSize=0;

		public int MapMaxWidth=0;
		public int MapMaxHeight=0;

		public int MinPiece = 0;
		public int MaxPiece = 0;

		public int FakePieceStage = -1;
		public float FakePiecePercent = float.NaN;
		public int FakePieceMaxBlock = 0;

		public int BlankBlockStage = -1;
		public int BlankBlockMaxCount = 0;
		public float BlankBlockPercent = float.NaN;

		public void Deserialize(JSONNode node)
		{
			MaxStage = node["MaxStage"].AsInt;
			MinBlock = node["MinBlock"].AsInt;
			MaxBlock = node["MaxBlock"].AsInt;
			MinCenterSize = node["MinCenterSize"].AsInt;
			MapMaxWidth = node["SizeRow"].AsInt;//모바일때문에 행열이 뒤바낌.
			MapMaxHeight = node["SizeColumn"].AsInt;
			MinPiece = node["MinPiece"].AsInt;
			MaxPiece = node["MaxPiece"].AsInt;
			FakePieceStage = node["FakePieceStage"].AsInt;
			FakePieceMaxBlock = node["FakePieceMaxBlock"].AsInt;
			FakePiecePercent = node["FakePiecePercent"].AsFloat;
			BlankBlockStage = node["BlankBlockStage"].AsInt;
			BlankBlockMaxCount = node["BlankBlockMaxNumber"].AsInt;
			BlankBlockPercent = node["BlankBlockPercent"].AsFloat;
		}
	}

	private static Dictionary<int, Chapter> m_chapterList;

	/// <summary>
	/// This is the inverse of StringToChapterClass; None gives an empty string.
	/// </summary>
	public static string ChapterClassToString(ChapterClassType _class)
	{
		switch(_class)
		{

		case ChapterClassType.Basic:
			return "Class_Basic";
		case ChapterClassType.Expert:
			return "Class_Expert";
		case ChapterClassType.Difficult:
			return "Class_Difficult";
		case ChapterClassType.Challenge:
			return "Class_Challenge";
		}
		return string.Empty;
	}

	public static ChapterClassType StringToChapterClass(string _class)
	{
		switch (_class)
		{

		case "Class_Basic":
			return ChapterClassType.Basic;
		case "Class_Expert":
			return ChapterClassType.Expert;
		case "Class_Difficult":
			return ChapterClassType.Difficult;
		case "Class_Challenge":
			return ChapterClassType.Challenge;
		}
		return ChapterClassType.None;
	}

	/// <summary>
	/// The file is chosen from PlayerInfo.DataVersion at the moment ChapterList is first touched,
	/// and it is not reread if DataVersion changes later. Version 0 reads Chapter; any other
	/// version reads ChapterNew.
	/// </summary>
	static ChapterList()
	{
		if(m_chapterList==null)
		{
			string fileName = string.Empty;
			if (PlayerInfo.DataVersion == 0)
			{
				fileName = "Chapter";
			}
			else
			{
				fileName = "ChapterNew";
			}

			
			JSONNode allChapterInfo = JSONNode.Parse(FileIOManager.ReadTextFile(fileName, ".json"));

			int chapterLine = allChapterInfo.Count;
			
			m_chapterList = new Dictionary<int, Chapter>(chapterLine);

			for (int i = 0; i < chapterLine; i++)
			{
				JSONNode data = allChapterInfo[i];
				
				Chapter newChapter = new Chapter();
				newChapter.Deserialize(data);

				// Every row is deserialized as a Chapter only to learn its Id. For a repeated id,
				// that object is discarded and only its map data is kept, so the first row's
				// chapter fields win.
				if (m_chapterList.ContainsKey(newChapter.Id))
				{
					Chapter parentChapter = m_chapterList[newChapter.Id];
					ChapterMapData newMapData = new ChapterMapData();
					newMapData.Deserialize(data);

					// ParentChapter lets GameInfo.IsFinalStage reach the chapter's total stage
					// count from a map entry.
					newMapData.ParentChapter = parentChapter;
					parentChapter.MapData.Add(newMapData);
				}
				else
				{
					ChapterMapData newMapData = new ChapterMapData();
					newMapData.Deserialize(data);

					newMapData.ParentChapter = newChapter;
					newChapter.MapData.Add(newMapData);

					m_chapterList.Add(newChapter.Id, newChapter);
				}
			}
		}
	}

	public static Chapter GetChapter(int id)
	{
		if (m_chapterList.ContainsKey(id))
		{
			return m_chapterList[id];
		}

		return null;
	}

	public static List<int> GetChapterIdList()
	{
		return m_chapterList.Keys.ToList();
	}

	public static int GetChapterCount()
	{
		return m_chapterList.Count;
	}

	/// <summary>
	/// Picks a chapter of the class at random, then a zero-based stage below AllStageCount, since
	/// the int Random.Range excludes its upper bound. At least one chapter of the class must exist.
	/// </summary>
	public static void GetRandomMapDataByClassType(ChapterClassType _class, out ChapterMapData mapData, out int stageNum)
	{
		List<Chapter> chapters = GetChapterByClassType(_class);
		Chapter selectChapter = chapters[UnityEngine.Random.Range(0, chapters.Count)];
		stageNum = UnityEngine.Random.Range(0, selectChapter.AllStageCount);
		mapData = selectChapter.GetMapData(stageNum);
	}

	public static List<Chapter> GetChapterByClassType(ChapterClassType _class)
	{
		return m_chapterList.Values.Where(data => { return data.ChapterClass == _class; }).ToList();
	}
}
