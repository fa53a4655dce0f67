/*
 * Plays the game end to end through the Play helper: each Fact starts the game inside
 * Isolated.Run, feeds Play.Do commands such as tap, wait, drag, release, type, back and show, and
 * then checks label text, visibility, saved prefs, logs and errors. Saves are seeded with
 * PlayerPrefs before Play.Start, so the game reads them at launch. Environment variables pick the
 * local server or a language for one body, and Isolated clears both after that body. Every body
 * ends by requiring that Play.Errors is empty.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// One test per job of shared/JOBS.md, played through the host's scene and frame loop.
public class JobTests
{
    /// <summary>
    /// Reads the gauge width out of a show dump. The greedy .* makes the capture the last width=
    /// number on the line that holds "Gauge", so "Gauge ... width=120" gives 120. When there is no
    /// match, the parse throws and the test fails.
    /// </summary>
    static int Width(string show)
    {
        return int.Parse(Regex.Match(show, @"Gauge .*width=(\d+)").Groups[1].Value);
    }

    // Job 1: start, offline and online (with the Korean terms popup first).
    [Fact]
    public void Job01_Start()
    {
        Isolated.Run(() =>
        {
            Play.Start();
            // 10000 equals four tabs of 2500 stages each, as seen in the chapter-select test: 20
            // chapters of 125 stages per tab.
            Assert.Equal("0/10000", Play.Text("ClearCount/Label_Value"));
            Assert.Equal("-", Play.Text("Rank/Label_Value"));
            Assert.Equal("0", Play.Text("Gem/Label"));
            Assert.Equal("1", Play.Text("Badge_DailyQuest/Label"));
            Assert.False(Play.Shown("Badge_Achievement"));
            Assert.Null(Play.Saved("LOGIN_UID"));
            Assert.Empty(Play.Errors);
        });
        Isolated.Run(() =>
        {
            // This is set inside the body so that the fresh load sees it. Isolated clears it
            // afterwards, so it never reaches another test.
            Environment.SetEnvironmentVariable("GAME_SERVER", "local");
            Environment.SetEnvironmentVariable("GAME_LANGUAGE", "Korean");
            PlayerPrefs.SetString("OFF_nick", "Tester");
            Play.Start();
            Assert.True(Play.Shown("UI_Main/Popups/PopupPolicy(Clone)"));
            // Until the terms popup is accepted, the main labels stay blank. Accepting and waiting
            // one frame logs in as p1 and fills them in.
            Assert.Equal("", Play.Text("ClearCount/Label_Value"));
            Play.Do("tap Button_Yes", "wait 1");
            Assert.Equal("p1", Play.Saved("LOGIN_UID"));
            Assert.Equal("0/10000", Play.Text("ClearCount/Label_Value"));
            // With the local server, a new player ranks fourth, the same place Job10 finds before
            // any score.
            Assert.Equal("4th", Play.Text("Rank/Label_Value"));
            Assert.Equal("Tester", Play.Text("Label_Nickname"));
            // Assert.Single with a value requires exactly one log line equal to it.
            Assert.Single(Play.Logs, "[Check_Social] LoadText Complete");
            Assert.Empty(Play.Errors);
        });
    }

    // Job 2: chapter select (a save with 120 clears in chapter 1).
    [Fact]
    public void Job02_ChapterSelect()
    {
        Isolated.Run(() =>
        {
            // Chapter 1 has 120 clears, and chapters 2 to 80 (Range(2, 79)) are marked -1.
            // DataVersion 2 sets this save apart from the older format in
            // Job12_OlderSaveIsRestored.
            PlayerPrefs.SetString("OFF_chapter_info", "{\"ChapterInfo\":[{\"Id\":\"1\",\"ClearCount\":120}"
                + string.Concat(Enumerable.Range(2, 79).Select(id => ",{\"Id\":\"" + id + "\",\"ClearCount\":-1}")) + "],\"AllClearCount\":120,\"DataVersion\":2}");
            Play.Start();
            Play.Do("tap Button_Play", "wait 1");
            Assert.Equal(new[] { "Basic", "Difficult", "Expert", "Challenge" }, Enumerable.Range(0, 4).Select(i => Play.Text("Tabs/Tab(Clone)[" + i + "]/Label")));
            // 120 of 2500 is the Basic tab's total: 20 chapters of 125 stages. Its first page has
            // no left arrow.
            Assert.Equal("120/2500", Play.Text("ClearCount/Table/Label_Value"));
            Assert.False(Play.Shown("Button_ChapterLeft"));
            // Chapter3 is the fourth chapter, Id 4 (ChapterN is Id N+1; see Chapter4 and Id 5 in
            // Job03). The save had it at -1, yet the test expects it shown as 0/125 and written
            // back as 0 both to Player_ClearCount_4 and to the chapter list.
            Assert.Equal("0/125", Play.Text("0/Chapter3/Normal/Label_ClearCount"));
            Assert.Equal("0", Play.Saved("Player_ClearCount_4"));
            Assert.Contains("{\"Id\":\"4\",\"ClearCount\":0}", Play.Saved("OFF_chapter_info"));
            // The locked chapters show different prices and icons: Chapter5 costs 200 with a
            // crown, Chapter4 costs 180 with a star.
            Assert.Equal("200", Play.Text("0/Chapter5/Lock/Price/Label_Price"));
            Assert.True(Play.Shown("0/Chapter5/Lock/Price/Crown"));
            Assert.Equal("180", Play.Text("0/Chapter4/Lock/Price/Label_Price"));
            Assert.True(Play.Shown("0/Chapter4/Lock/Price/Star"));

            // Challenge is the last tab, so it has no right arrow. It opens at Episode 61, after
            // the 60 chapters of the three earlier tabs, and nothing in it is cleared.
            Play.Do("tap Tab(Clone)[3]", "wait 1");
            Assert.Equal("0/2500", Play.Text("ClearCount/Table/Label_Value"));
            Assert.True(Play.Shown("Tabs/Tab(Clone)[3]/Selected"));
            Assert.False(Play.Shown("Button_ChapterRight"));
            Assert.Equal("Episode 61", Play.Text("3/Chapter0/Label_Name"));
            // Stepping left from the Challenge tab's first page selects the tab before it.
            Play.Do("tap Button_ChapterLeft", "wait 1");
            Assert.True(Play.Shown("Tabs/Tab(Clone)[2]/Selected"));
            Assert.Empty(Play.Errors);
        });
    }

    // Job 3: buy a chapter (gems from a paid shop purchase first).
    [Fact]
    public void Job03_BuyAChapter()
    {
        Isolated.Run(() =>
        {
            Play.Start();
            // Set before the shop is opened so that the purchase below succeeds, unlike the unpaid
            // one in Job13.
            BillingStandIn.Paid = true;
            Play.Do("tap Button_Play", "wait 1", "tap StarCounter/Button_Shop", "tap Item_1/Button_Buy", "tap PopupOk/Button_Ok", "tap PopupShop(Clone)/Button_Close", "wait 1");
            // The purchase raises the gems from 0 to 500.
            Assert.Equal("500", Play.Text("StarCounter/Label"));

            Play.Do("tap 0/Chapter4");
            Assert.Equal("180", Play.Text("ChapterBuyPopup/Label_Price"));
            Play.Do("tap Button_Yes", "wait 1");
            Assert.Equal("성공", Play.Text("PopupOk/Message"));
            // Buying Chapter4 takes its price from the gems: 500 - 180 = 320. The balance is both
            // shown and saved as OFF_gem, and the chapter opens at 0/125.
            Assert.Equal("320", Play.Text("StarCounter/Label"));
            Assert.Equal("0/125", Play.Text("0/Chapter4/Normal/Label_ClearCount"));
            Assert.Equal("320", Play.Saved("OFF_gem"));
            // Chapter4 is Id 5, so the purchase adds Id 5 to the chapter list with 0 clears.
            Assert.Contains("{\"Id\":\"5\",\"ClearCount\":0}", Play.Saved("OFF_chapter_info"));

            Play.Do("tap PopupOk/Button_Ok", "tap 0/Chapter19", "tap Button_Yes");
            // Chapter19 costs more than the 320 gems, so a "not enough stars" popup appears
            // instead of the purchase. Its Yes opens the shop, and the gems and the lock are
            // unchanged.
            Assert.Equal("별 부족", Play.Text("PopupYesNo/Title"));
            Play.Do("tap Button_Yes", "wait 1");
            Assert.True(Play.Shown("UI_Selection/Popups/PopupShop(Clone)"));
            Assert.Equal("320", Play.Text("StarCounter/Label"));
            Assert.True(Play.Shown("0/Chapter19/Lock"));
            Assert.Empty(Play.Errors);
        });
    }

    // Job 4: stage select.
    [Fact]
    public void Job04_StageSelect()
    {
        Isolated.Run(() =>
        {
            Play.Start();
            Play.Do("tap Button_Play", "wait 1", "tap 0/Chapter0", "wait 1");
            Assert.Equal("1", Play.Text("MapTitle/Label_ChapterId"));
            // On a new save only the first stage is playable. The 25th button of each page carries
            // a gift, and the last page's final button shows a reward of 50.
            Assert.True(Play.Shown("StageGrid/0/StageButton(Clone)[0]/Playable"));
            Assert.True(Play.Shown("StageGrid/0/StageButton(Clone)[1]/Locked"));
            Assert.True(Play.Shown("StageGrid/0/StageButton(Clone)[24]/Gift"));
            Assert.Equal("50", Play.Text("StageGrid/4/StageButton(Clone)[24]/Final/Label_Reward"));
            // 125 stages in pages of 25 give five pages, so the dots run up to index 4.
            Assert.Contains("PageDot(Clone)[4]", Play.Do("show PageDots"));
            Assert.False(Play.Shown("Button_StageLeft"));
            Play.Do("tap Button_StageRight");
            // After one step right, the second dot is the one shown with a color.
            Assert.Matches(@"PageDot\(Clone\)\[1\] .*color=", Play.Do("show PageDots"));

            Play.Do("tap Button_StageLeft", "tap StageGrid/0/StageButton(Clone)[1]", "wait 1");
            // Tapping a locked stage starts nothing.
            Assert.False(Play.Shown("UI_InGame"));
            Play.Do("tap StageGrid/0/StageButton(Clone)[0]", "wait 1");
            Assert.Equal("1 - 1", Play.Text("Label_MapId"));
            Play.Do("call GameManager GoToStageSelectScene", "wait 2");
            Assert.True(Play.Shown("StageGrid/0/StageButton(Clone)[0]/Playable"));
            // Exactly two SceneInitEnd lines are expected by now, including one from this return
            // to stage select.
            Assert.Equal(2, Play.Logs.Count(l => l == "SceneInitEnd"));
            Assert.Empty(Play.Errors);
        });
    }

    // Job 5: play a stage.
    [Fact]
    public void Job05_PlayAStage()
    {
        Isolated.Run(() =>
        {
            Play.Start();
            Play.ToStage1();
            // This first reading is the baseline that the gauge must fall below after some play.
            int gauge = Width(Play.Do("show Gauge"));

            // Piece 0 is held as the moving piece while dragged. Released after this drag, it is
            // expected back off the board, with no moved piece and no Disable_Block on the field.
            Play.Drag(0, new Vector3(0, 40));
            Assert.Contains("piece id=0", Play.Do("show MovingPiece"));
            Play.Do("release", "wait 1");
            Assert.DoesNotContain("piece id", Play.Do("show Board/MovedPieces"));
            Assert.DoesNotContain("Disable_Block", Play.Do("show Field"));

            Play.Solve(1);
            Assert.Contains("#MovedBlock", Play.Do("show Board/MovedPieces"));
            Play.Do("tap Button_UnloadAll", "wait 1");
            Assert.DoesNotContain("piece id", Play.Do("show Board/MovedPieces"));
            // The gauge has shrunk while the board was loaded and unloaded.
            Assert.True(Width(Play.Do("show Gauge")) < gauge);

            Play.Solve();
            // Four seconds give the clear popup time to appear, and the first clear of stage 1 is
            // saved.
            Play.Do("wait 4");
            Assert.True(Play.Shown("GameClearPopup/NormalClear"));
            Assert.Equal("1", Play.Saved("Player_ClearCount_1"));
            Assert.Empty(Play.Errors);
        });
    }

    // Job 6: hints.
    [Fact]
    public void Job06_Hints()
    {
        Isolated.Run(() =>
        {
            Play.Start();
            Play.ToStage1();
            Play.Do("tap Button_Hint");
            // With no hints, the hint button opens the shop instead.
            Assert.True(Play.Shown("UI_InGame/Popups/PopupShop(Clone)"));
            Play.Do("tap Button_Close", "tap Button_FreeHint");
            Assert.Equal("AD Bonus!", Play.Text("PopupBonus(Clone)/Title"));
            Play.Do("tap PopupBonus(Clone)/Button_Close", "tap PopupOk/Button_Ok");
            Assert.Equal("1", Play.Text("Button_Hint/Label_Count"));
            // The ad bonus grants one hint, which is both shown and saved.
            Assert.Equal("1", Play.Saved("OFF_hint"));

            Play.Do("tap Button_Hint", "wait 1");
            // Using the hint places a #HintBlock on the board and brings the count and the save
            // back to 0.
            Assert.Contains("#HintBlock", Play.Do("show Board/Hints"));
            Assert.Equal("0", Play.Text("Button_Hint/Label_Count"));
            Assert.Equal("0", Play.Saved("OFF_hint"));
            Assert.Empty(Play.Errors);
        });
    }

    // Job 7: clear result (first clear, then a slower replay, then the next stage).
    [Fact]
    public void Job07_ClearResult()
    {
        Isolated.Run(() =>
        {
            Play.Start();
            Play.ToStage1();
            Play.Solve();
            Play.Do("wait 4");
            // A prompt first clear earns 3 bonus stars and lights the third star (Star2). It gives
            // 3 gems and sets the roulette to 3 of 30, and stage 1's three stars are stored under
            // chapter 1.
            Assert.Equal("3", Play.Text("NormalClear/BonusText/Label_BonusStars"));
            Assert.True(Play.Shown("NormalClear/Stars/Star2/On"));
            Assert.Equal("1 / 125", Play.Text("NormalClear/Label_StageCount"));
            Assert.Equal("3/30", Play.Text("NormalClear/Button_Roulette/Label_Value"));
            Assert.Equal(("1", "1", "3", "3"), (Play.Saved("Player_ClearCount_1"), Play.Saved("Player_AllClearCount"), Play.Saved("OFF_gem"), Play.Saved("OFF_roulette_value")));
            Assert.Contains("{\"ChapterId\":\"1\",\"Data\":\"3\"}", Play.Saved("OFF_stage_info"));

            // Waiting 21 seconds before solving makes the replay slow enough to earn one star and
            // no bonus.
            Play.Do("tap GameClearPopup/Button_Retry", "wait 21");
            Play.Solve();
            Play.Do("wait 4");
            Assert.True(Play.Shown("NormalClear/Stars/Star1/On"));
            Assert.True(Play.Shown("NormalClear/Stars/Star2/Empty"));
            Assert.Equal("0", Play.Text("NormalClear/BonusText/Label_BonusStars"));
            // The replay neither raises the all-clear total nor pays gems: they stay at 1 and 3.
            Assert.Equal(("1", "3"), (Play.Saved("Player_AllClearCount"), Play.Saved("OFF_gem")));

            Play.Do("tap GameClearPopup/Button_Next", "wait 2");
            Assert.Equal("1 - 2", Play.Text("Label_MapId"));
            Assert.Empty(Play.Errors);
        });
    }

    // Job 8: daily quests.
    [Fact]
    public void Job08_DailyQuests()
    {
        Isolated.Run(() =>
        {
            Play.Start();
            Play.Do("tap Button_DailyQuest", "wait 1");
            // Quest1 needs 50 stage clears, so tapping it starts no stage.
            Assert.Equal("Clear Stage : 0/50", Play.Text("Quest1/Locked/Label"));
            Play.Do("tap Quest1", "wait 1");
            Assert.False(Play.Shown("UI_InGame"));
            Play.Do("tap Quest0", "wait 1");
            Assert.Equal("Daily Quest", Play.Text("Label_MapName"));
            Assert.Equal(ChapterClassType.Basic, GameInfo.CurrentBaseData.ParentChapter.ChapterClass);

            Play.Solve();
            Play.Do("wait 4");
            // The quest pays one hint. Quest0 then waits with a timer that starts at 03:59, just
            // under four hours.
            Assert.Equal("1", Play.Text("DailyQuestClear/Label_RewardCount"));
            Assert.Equal("1", Play.Text("Button_Hint/Label_Count"));
            Play.Do("tap DailyQuestClear/Button_Ok", "wait 1");
            Assert.StartsWith("03:59:", Play.Text("Quest0/Waiting/Label_Time"));
            Assert.Equal("1", Play.Saved("OFF_hint"));
            // The quest record for Key 1 now holds one clear.
            Assert.Contains("{\"Key\":1,\"ClearCount\":1,", Play.Saved("OFF_dailyQuest_info"));
            Play.Do("back", "wait 1");
            // Back on the main menu, the daily-quest badge that read 1 at start is gone.
            Assert.False(Play.Shown("Badge_DailyQuest"));
            Assert.Empty(Play.Errors);
        });
    }

    // Job 9: ranking, offline.
    [Fact]
    public void Job09_RankingOffline()
    {
        Isolated.Run(() =>
        {
            Play.Start();
            Play.Do("tap Button_Ranking", "wait 1");
            Assert.Equal("Offline Score : 0", Play.Text("RankingList/Rows/Row_Me"));
            Play.Do("tap Button_StartRank", "wait 1");
            Assert.Equal("Offline Score", Play.Text("Label_MapName"));
            // The third tick of the offline run is worth +30, and one clear scores 30. That score
            // is saved as OfflineRankScore and shown in the list.
            Assert.Equal("+30", Play.Text("Ticks/Tick(Clone)[2]/Label_Score"));

            Play.Solve();
            Play.Do("wait 4");
            Assert.Equal("Offline Score : 30", Play.Text("RankingClear/Label_Score"));
            Assert.Equal("30", Play.Saved("OfflineRankScore"));
            Play.Do("tap RankingClear/Button_List", "wait 1");
            Assert.Equal("Offline Score : 30", Play.Text("RankingList/Rows/Row_Me"));
            Assert.Empty(Play.Errors);
        });
    }

    // Job 10: ranking, online (nickname rules, two clears passing a rival).
    [Fact]
    public void Job10_RankingOnline()
    {
        Isolated.Run(() =>
        {
            Environment.SetEnvironmentVariable("GAME_SERVER", "local");
            Play.Start();
            // "A" is one letter, below the 2-to-8 rule. Later tries hit a banned word, then a name
            // the local server already has (Rival1), and then Tester is accepted.
            Play.Do("wait 1", "tap Button_Ranking", "type A", "tap Button_Ok", "wait 1");
            Assert.Equal("잘못된 닉네임입니다. (2~8 글자)", Play.Text("PopupOk/Message"));
            Play.Do("tap Button_Ok", "type myadmin", "tap Button_Ok", "wait 1");
            Assert.Equal("금지된 단어를 사용한 닉네임입니다.", Play.Text("PopupOk/Message"));
            Play.Do("tap Button_Ok", "type Rival1", "tap Button_Ok", "wait 1");
            Assert.Equal("중복된 닉네임입니다.", Play.Text("PopupOk/Message"));
            Play.Do("tap Button_Ok", "type Tester", "tap Button_Ok", "wait 2");
            // Tester joins fourth with 0 points.
            Assert.Equal("4. Tester 0", Play.Text("RankingList/Rows/Row_Me"));

            Play.Do("tap Button_StartRank", "wait 1");
            Play.Solve();
            Play.Do("wait 4");
            Assert.Equal(("30", "4"), (Play.Text("RankingClear/Label_Score"), Play.Text("RankingClear/MyRank/Label_Rank")));
            Play.Do("tap RankingClear/Button_Next", "wait 2");
            Play.Solve();
            Play.Do("wait 4");
            // One clear gives 30 and keeps fourth place. A second gives 60, passes one rival into
            // third, and shows an up arrow. The main menu then reads 3rd.
            Assert.Equal(("60", "3"), (Play.Text("RankingClear/Label_Score"), Play.Text("RankingClear/MyRank/Label_Rank")));
            Assert.Contains("sprite=arrow_up", Play.Do("show MyRank/Arrow"));
            Play.Do("tap RankingClear/Button_List", "wait 1");
            Assert.Equal("3. Tester 60", Play.Text("RankingList/Rows/Row_Me"));
            Play.Do("back", "wait 1");
            Assert.Equal("3rd", Play.Text("Rank/Label_Value"));
            Assert.Empty(Play.Errors);
        });
        // The reward mail of last week; its claim fails (the server is gone): the list comes back.
        Isolated.Run(() =>
        {
            Environment.SetEnvironmentVariable("GAME_SERVER", "local");
            PlayerPrefs.SetString("OFF_nick", "Tester");
            // The mail value "srv:100," appears as a reward of 100 on the ranking panel.
            GameServerStandIn.PutMail("$@#__Rank~Mail__!%&", "srv:100,");
            Play.Start();
            Play.Do("wait 1", "tap Button_Ranking", "wait 1");
            Assert.Equal("100", Play.Text("RewardPanel/Label_RewardValue"));
            // The server is cleared only after the panel has loaded, so the reward is already
            // shown when the claim is made.
            Environment.SetEnvironmentVariable("GAME_SERVER", null);
            Play.Do("tap Button_GetReward", "wait 1");
            Assert.False(Play.Shown("RankingPanel/Loading"));
            Assert.True(Play.Shown("RankingPanel/RankingList"));
            Assert.Empty(Play.Errors);
        });
    }

    // Job 11: back key and pause.
    [Fact]
    public void Job11_BackKeyAndPause()
    {
        Isolated.Run(() =>
        {
            Play.Start();
            Play.Do("tap Button_Play", "wait 1", "tap 0/Chapter0", "wait 1", "back", "wait 1");
            // Back from the stage list returns to the chapter list.
            Assert.True(Play.Shown("ChapterList"));
            Assert.False(Play.Shown("StageList"));
            Play.Do("tap 0/Chapter0", "wait 1", "tap StageGrid/0/StageButton(Clone)[0]", "wait 1");

            // The width is read right after back, in the same Do call, before any time passes.
            int gauge = Width(Play.Do("back", "show Gauge"));
            Assert.True(Play.Shown("UI_InGame/Popups/PopupGotoMain"));
            // While the go-to-main popup is open, three seconds pass without the gauge moving.
            // After No, the gauge shrinks again.
            Assert.Equal(gauge, Width(Play.Do("wait 3", "show Gauge")));
            Assert.True(Width(Play.Do("tap Button_No", "wait 1", "show Gauge")) < gauge);
            // An app pause and resume leaves the popup open.
            Play.Do("pause", "resume");
            Assert.True(Play.Shown("UI_InGame/Popups/PopupGotoMain"));
            Play.Do("tap Button_Yes", "wait 2", "tap Button_Play", "wait 1", "back", "wait 1");
            Assert.True(Play.Shown("UI_Main/Button_Play"));
            Play.Do("pause", "resume");
            // After pause and resume on the main menu, no log line may start with the coroutine
            // start failure.
            Assert.DoesNotContain(Play.Logs, l => l.StartsWith("Coroutine couldn't be started"));

            // Back on the main menu opens the exit popup, and its Ok asks the host to quit.
            Play.Do("back");
            Assert.Equal("게임 종료", Play.Text("PopupExit/Title"));
            Play.Do("tap PopupExit/Button_Ok");
            Assert.True(EngineHost.QuitRequested);
            Assert.Empty(Play.Errors);
        });
    }

    // Job 12: save and restore, across a restart.
    [Fact]
    public void Job12_ProgressSurvivesARestart()
    {
        Isolated.Run(() =>
        {
            // The first launch clears stage 1, returns to the main menu through the list, and
            // takes one free hint.
            Play.Start();
            Play.ToStage1();
            Play.Solve();
            Play.Do("wait 4", "tap GameClearPopup/Button_List", "wait 2", "back", "wait 1", "back", "wait 1", "tap Button_FreeHint", "tap PopupBonus(Clone)/Button_Close");
            Assert.Empty(Play.Errors);
        }, () =>
        {
            // The second launch restores 1 clear, 3 gems and one achievement badge. Stage 1 keeps
            // three stars (Star2), stage 2 is open, and the hint is kept.
            Play.Start();
            Assert.Equal("1/10000", Play.Text("ClearCount/Label_Value"));
            Assert.Equal("3", Play.Text("Gem/Label"));
            Assert.Equal("1", Play.Text("Badge_Achievement/Label"));
            Play.Do("tap Button_Play", "wait 1");
            Assert.Equal("1/125", Play.Text("0/Chapter0/Normal/Label_ClearCount"));
            Play.Do("tap 0/Chapter0", "wait 1");
            Assert.True(Play.Shown("StageGrid/0/StageButton(Clone)[0]/Stars/Star2"));
            Assert.True(Play.Shown("StageGrid/0/StageButton(Clone)[1]/Playable"));
            Play.Do("tap StageGrid/0/StageButton(Clone)[1]", "wait 1");
            Assert.Equal("1", Play.Text("Button_Hint/Label_Count"));
            Play.Solve();
            Play.Do("wait 4");
            // The roulette adds this clear's 3 to the 3 from the first launch: 6 of 30.
            Assert.Equal("6/30", Play.Text("NormalClear/Button_Roulette/Label_Value"));
            Assert.Empty(Play.Errors);
        });
    }

    // Job 12: a save in the older formats (no DataVersion, the old star list) is restored.
    [Fact]
    public void Job12_OlderSaveIsRestored()
    {
        Isolated.Run(() =>
        {
            PlayerPrefs.SetString("OFF_gem", "42");
            PlayerPrefs.SetString("OFF_hint", "3");
            // This older save has isOpened flags and no DataVersion. Stars come in a StarCount
            // list, with the stage number as Num and the stars as Val.
            PlayerPrefs.SetString("OFF_chapter_info", "{\"ChapterInfo\":[{\"Id\":\"1\",\"isOpened\":1,\"ClearCount\":10},"
                + "{\"Id\":\"5\",\"isOpened\":1,\"ClearCount\":0},{\"Id\":\"10\",\"isOpened\":0,\"ClearCount\":0}],\"AllClearCount\":10}");
            PlayerPrefs.SetString("OFF_stage_info", "{\"StarCount\":[{\"ChapterId\":1,\"CountList\":[{\"Num\":1,\"Val\":3},{\"Num\":2,\"Val\":2}]}]}");
            Play.Start();
            Assert.Equal("10/10000", Play.Text("ClearCount/Label_Value"));
            Assert.Equal("42", Play.Text("Gem/Label"));
            Play.Do("tap Button_Play", "wait 1");
            Assert.Equal("10/125", Play.Text("0/Chapter0/Normal/Label_ClearCount"));
            // Id 5 was opened, so Chapter4 is normal. Id 10 has isOpened 0, so Chapter9 stays
            // locked.
            Assert.True(Play.Shown("0/Chapter4/Normal"));
            Assert.True(Play.Shown("0/Chapter9/Lock"));
            Play.Do("tap 0/Chapter0", "wait 1");
            // Val 3 lights the stars up to Star2, and Val 2 only up to Star1.
            Assert.True(Play.Shown("StageGrid/0/StageButton(Clone)[0]/Stars/Star2"));
            Assert.True(Play.Shown("StageGrid/0/StageButton(Clone)[1]/Stars/Star1"));
            Assert.False(Play.Shown("StageGrid/0/StageButton(Clone)[1]/Stars/Star2"));
            // Ten clears open the eleventh stage (index 10), which plays as "1 - 11" and keeps the
            // 3 saved hints.
            Assert.True(Play.Shown("StageGrid/0/StageButton(Clone)[10]/Playable"));
            Play.Do("tap StageGrid/0/StageButton(Clone)[10]", "wait 1");
            Assert.Equal("1 - 11", Play.Text("Label_MapId"));
            Assert.Equal("3", Play.Text("Button_Hint/Label_Count"));
            Assert.Empty(Play.Errors);
        });
    }

    // Job 13: main-menu popups (shop in Japanese, an unpaid purchase, social sign-in, share).
    [Fact]
    public void Job13_MainMenuPopups()
    {
        Isolated.Run(() =>
        {
            Environment.SetEnvironmentVariable("GAME_LANGUAGE", "Japanese");
            Play.Start();
            Play.Do("tap Button_Shop", "wait 1");
            // In Japanese, prices are shown as amounts in yen.
            Assert.Equal("120 円", Play.Text("Item_0/Price"));
            Play.Do("tap Item_1/Button_Buy");
            // Without Paid set, the purchase fails: the gems stay at 0 and OFF_gem is never
            // written.
            Assert.Equal("Payment not completed", Play.Text("PopupShop(Clone)/PopupOk/Message"));
            Play.Do("tap PopupOk/Button_Ok", "tap Button_Close", "wait 1");
            Assert.Equal("0", Play.Text("Gem/Label"));
            Assert.Null(Play.Saved("OFF_gem"));

            Play.Do("tap Button_Social");
            Assert.Equal("소셜 연동에 실패했습니다.", Play.Text("UI_Main/Popups/PopupOk/Message"));
            // Social sign-in fails with a popup, and the share output contains "SHARE Block
            // Puzzle".
            Assert.Contains("SHARE Block Puzzle", Play.Do("tap PopupOk/Button_Ok", "tap Button_Share"));
            Assert.Empty(Play.Errors);
        });
    }
}
