/*
 * Round-trips the save formats of PlayerInfo, StarReward and DailyQuestInfoList through
 * SimpleJSON. Each test writes with ToJsonString or hand-written JSON, changes the values in
 * memory, then parses and checks that the saved values come back. The old chapter format without
 * DataVersion and the legacy CountList star format are checked next to the current ones.
 */
using System;
using SimpleJSON;
using Xunit;

public class SaveRulesTests
{
    // The current chapter_info restores the clear counts by Id, locked ones too, and the total as their sum; a chapter it does not hold keeps its own count.
    [Fact]
    public void PlayerInfoRestoresTheCurrentFormat()
    {
        Isolated.Run(() =>
        {
            // 30 + 7 gives the saved total 37, and the current format writes DataVersion 2 with no
            // isOpened.
            PlayerInfo.SetClearCount(1, 30);
            PlayerInfo.SetClearCount(21, 7);
            string saved = PlayerInfo.ToJsonString();
            JSONNode node = JSONNode.Parse(saved);
            Assert.Equal(2, node["DataVersion"].AsInt);
            Assert.Equal(37, node["AllClearCount"].AsInt);
            Assert.True(node["ChapterInfo"][0]["isOpened"] == null);

            // The values in memory are changed and the file's total is raised to 99, so Parse has
            // to restore the file's values.
            PlayerInfo.SetClearCount(1, 0);
            PlayerInfo.SetClearCount(4, 3);
            PlayerInfo.SetClearCount(21, -1);
            PlayerInfo.AllClearCount = 3;
            node["AllClearCount"].AsInt = 99;
            PlayerInfo.Parse(node);

            // Chapter 4 goes back to -1 because the file holds it locked, and the total is back to
            // 37, the sum of the counts, not the 99 in the file.
            Assert.Equal(30, PlayerInfo.GetClearCount(1));
            Assert.Equal(-1, PlayerInfo.GetClearCount(4));
            Assert.Equal(-1, PlayerInfo.GetClearCount(5));
            Assert.Equal(7, PlayerInfo.GetClearCount(21));
            Assert.Equal(37, PlayerInfo.AllClearCount);

            // The file lists chapters 21 and 1 in reverse order, so entries are matched by Id; the
            // total 40 is also 31 + 9.
            PlayerInfo.Parse(JSONNode.Parse("{\"ChapterInfo\":[{\"Id\":\"21\",\"ClearCount\":9},{\"Id\":\"1\",\"ClearCount\":31}],\"AllClearCount\":40,\"DataVersion\":2}"));
            Assert.Equal(31, PlayerInfo.GetClearCount(1));
            Assert.Equal(9, PlayerInfo.GetClearCount(21));
            Assert.Equal(-1, PlayerInfo.GetClearCount(4));
            Assert.Equal(40, PlayerInfo.AllClearCount);
        });
    }

    // A save without DataVersion keeps ids and isOpened (0 locks), recounts the total, and keeps the old chapter table and format.
    [Fact]
    public void PlayerInfoRestoresTheOldFormat()
    {
        Isolated.Run(() =>
        {
            PlayerInfo.Parse(JSONNode.Parse("{\"ChapterInfo\":[{\"Id\":\"3\",\"isOpened\":1,\"ClearCount\":12},"
                + "{\"Id\":\"1\",\"isOpened\":1,\"ClearCount\":5},{\"Id\":\"6\",\"isOpened\":0,\"ClearCount\":4}],\"AllClearCount\":50}"));

            // Without DataVersion the version reads 0; chapter 6 with isOpened 0 reads -1 despite
            // 4 clears, and the total is 12 + 5 = 17 rather than the stored 50.
            Assert.Equal(0, PlayerInfo.DataVersion);
            Assert.Equal(12, PlayerInfo.GetClearCount(3));
            Assert.Equal(5, PlayerInfo.GetClearCount(1));
            Assert.Equal(-1, PlayerInfo.GetClearCount(6));
            Assert.Equal(17, PlayerInfo.AllClearCount);
            Assert.Equal(40, ChapterList.GetChapterCount());

            // Writing again keeps version 0 and the isOpened field in the old table's positions.
            JSONNode again = JSONNode.Parse(PlayerInfo.ToJsonString());
            Assert.Equal(0, again["DataVersion"].AsInt);
            Assert.Equal(1, again["ChapterInfo"][2]["isOpened"].AsInt);
            Assert.Equal(0, again["ChapterInfo"][5]["isOpened"].AsInt);
        });
    }

    // stage_info keeps one digit per stage per chapter; the legacy CountList form restores into the same digits.
    [Fact]
    public void StarRewardRestoresBothFormats()
    {
        Isolated.Run(() =>
        {
            // Each Num/Val pair of the legacy form sets the star count of stage Num; stages not
            // listed read 0.
            StarReward.Parse(JSONNode.Parse("{\"StarCount\":[{\"ChapterId\":2,\"CountList\":[{\"Num\":1,\"Val\":3},{\"Num\":4,\"Val\":2}]}]}"));
            Assert.Equal(3, StarReward.GetStarCount(2, 1));
            Assert.Equal(0, StarReward.GetStarCount(2, 2));
            Assert.Equal(2, StarReward.GetStarCount(2, 4));
            Assert.Equal(0, StarReward.GetStarCount(2, 5));
            StarReward.SetStarCount(7, 2, 1);

            JSONNode saved = JSONNode.Parse(StarReward.ToJsonString());
            Assert.Equal("1", saved["version"].Value);
            Assert.Equal(2, saved["StarCount"].Count);
            Assert.Equal("2", saved["StarCount"][0]["ChapterId"].Value);
            // Digit n is stage n's stars, up to the highest stage set: chapter 2 gives 3002 and
            // chapter 7, with only stage 2 at 1, gives 01.
            Assert.Equal("3002", saved["StarCount"][0]["Data"].Value);
            Assert.Equal("01", saved["StarCount"][1]["Data"].Value);

            // Changes made after the save are overwritten when it is parsed back.
            StarReward.SetStarCount(2, 4, 1);
            StarReward.SetStarCount(7, 2, 3);
            StarReward.Parse(saved);
            Assert.Equal(2, StarReward.GetStarCount(2, 4));
            Assert.Equal(1, StarReward.GetStarCount(7, 2));
        });
    }

    // dailyQuest_info restores each quest's clear count and last play time; unknown keys are skipped.
    [Fact]
    public void DailyQuestInfoRestores()
    {
        Isolated.Run(() =>
        {
            DateTime played = new DateTime(2024, 5, 6, 7, 8, 9);
            DailyQuestInfoList.GetInfo(2).ClearCount = 4;
            DailyQuestInfoList.GetInfo(2).LastPlayTime = played;
            JSONNode saved = JSONNode.Parse(DailyQuestInfoList.ToJsonString());
            // All four quests are written, including those never played.
            Assert.Equal(4, saved["QuestInfos"].Count);

            DailyQuestInfoList.GetInfo(2).ClearCount = 0;
            DailyQuestInfoList.GetInfo(2).LastPlayTime = DateTime.Now;
            // Index 4 lies past the four saved quests, so these writes add a fifth entry with Key
            // 9 and ClearCount 1.
            saved["QuestInfos"][4]["Key"].AsInt = 9;
            saved["QuestInfos"][4]["ClearCount"].AsInt = 1;
            DailyQuestInfoList.Parse(saved);

            Assert.Equal(4, DailyQuestInfoList.GetInfo(2).ClearCount);
            Assert.Equal(played, DailyQuestInfoList.GetInfo(2).LastPlayTime);
            // Quest 1 was never played, so its last play time restores as DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, DailyQuestInfoList.GetInfo(1).LastPlayTime);
            // The entry keyed 9 is skipped, so no quest 9 appears.
            Assert.Null(DailyQuestInfoList.GetInfo(9));
        });
    }
}
