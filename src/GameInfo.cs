/*
 * Holds the current play mode and the selected chapter, stage and quest or ranking choice as
 * static fields that other code sets and reads.
 */
using UnityEngine;

public static class GameInfo 
{
	public enum GamePlayType
	{
		None = 0,
		NormalGame = 1,
		DailyQuest = 2,
		Ranking = 3,
	}

	public static GamePlayType CurrentPlayGameType = GamePlayType.None;

	public static ChapterList.Chapter CurrentChapter = null;
	public static ChapterList.ChapterMapData CurrentBaseData = null;
	public static int CurrentStageNum = 0;
	public static StageInfo CurrentMapData = null;

	public static bool IsFinalStage
	{
		get
		{
			// Requires CurrentBaseData to be set. With 25 stages in the chapter, a CurrentStageNum
			// of 25 or more counts as final.
			return CurrentStageNum >= CurrentBaseData.ParentChapter.AllStageCount;
		}
	}
	public static int DailyRewardCount = 0;

	public static int DailyQuestId = -1;

	public static string RankingStageClass = string.Empty;
	public static int RankMapIndex = -1;
}
