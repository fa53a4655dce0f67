/*
 * Remembers the selection screen's mode and its chapter and page positions; -1 is the starting
 * value.
 */
using UnityEngine;

public static class SelectSceneInfo
{
	public enum SelectType
	{
		SelectChapterStage,
		DailyQuest,
		Ranking,
	}

	public static SelectType CurrentSelectType;
	public static int CurrentChapterPageIndex=-1;
	public static int CurrentChapterId = -1;
	public static int CurrentStagePageIndex = -1;
}
