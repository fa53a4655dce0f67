/*
 * Drives progression rules through the game's own components. Part builds the host scene once,
 * hides the main menu, shows the in-game tree and then finds components by type, while Field reads
 * private fields by reflection. Clear sets the play type and GameManager's static remaining time,
 * opens GameClearPopup, runs 90 frames and fails on any logged script exception. Saved reads
 * stored JSON back under the OFF_ prefix, so each test checks both memory and what was written.
 * The tests cover chapter unlocking, stars and rewards, daily quest cooldowns, ranking stage
 * choice and ad pacing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class ProgressRulesTests
{
    /// <summary>
    /// Shared by all tests; nothing here clears this list, so once any exception is logged, every
    /// later Clear fails its Empty assert.
    /// </summary>
    static readonly List<string> s_exceptions = new List<string>();
    static bool s_built;

    // The host's scene (objects wired as the game expects), main menu off, in-game UI on; the first T anywhere in it.
    static T Part<T>() where T : Component
    {
        // The flag is set before the nested Part calls below, so those calls skip the build and go
        // straight to the search.
        if (!s_built)
        {
            s_built = true;
            Application.logMessageReceived += (text, trace, type) => { if (type == LogType.Exception) s_exceptions.Add(text + trace); };
            Scene.Build();
            Part<SceneMain>().gameObject.SetActive(false);
            Transform inGame = Part<GameClearPopup>().transform;
            // Climbing from the popup to its root activates the whole in-game tree, not just the
            // popup.
            while (inGame.parent != null)
                inGame = inGame.parent;
            inGame.gameObject.SetActive(true);
        }
        foreach (GameObject root in EngineHost.Roots)
        {
            // Passing true also finds inactive objects, which the hidden panels need; roots are
            // tried in EngineHost order and the first match wins.
            T[] found = root.GetComponentsInChildren<T>(true);
            if (found.Length > 0)
                return found[0];
        }
        throw new InvalidOperationException("no " + typeof(T).Name);
    }

    static object Field(object target, string name)
    {
        // GetField returns null for an unknown name, so a wrong or renamed field shows up as a
        // NullReferenceException here.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    // The clear popup as GameManager opens it after a full board, with timeLeft seconds left on the timer.
    static void Clear(GameInfo.GamePlayType type, float timeLeft)
    {
        GameInfo.CurrentPlayGameType = type;
        // m_nowTime is private and static, so it is set by reflection to stand for the seconds
        // left on the timer.
        typeof(GameManager).GetField("m_nowTime", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, timeLeft);
        GameClearPopup popup = Part<GameClearPopup>();
        popup.gameObject.SetActive(true);
        popup.PopupInitialize(null);
        // Ninety frames give the popup's frame-driven work time to finish before the popup is
        // hidden again.
        for (int i = 0; i < 90; i++)
            EngineHost.Frame();
        popup.gameObject.SetActive(false);
        Assert.Empty(s_exceptions);
    }

    static void ClearStage(int chapterId, int stage, float timeLeft)
    {
        // The segment is looked up with stage - 1, while CurrentStageNum keeps the stage number
        // itself.
        GameInfo.CurrentBaseData = ChapterList.GetChapter(chapterId).GetMapData(stage - 1);
        GameInfo.CurrentStageNum = stage;
        Clear(GameInfo.GamePlayType.NormalGame, timeLeft);
    }

    static JSONNode Saved(string key)
    {
        return JSONNode.Parse(Net_ST.I.LOADTEXT("OFF_" + key));
    }

    // OpenType 0 is open, 1 opens once the total clears reach its price (on first read, and on the chapter button, saved), 2 stays locked.
    [Fact]
    public void ChapterOpensByOpenType()
    {
        Isolated.Run(() =>
        {
            // A count of 0 means open with no clears, -1 means locked; chapters 4 and 5 start
            // locked, and chapter 21 is open at 100 total clears while chapter 6 stays locked.
            Assert.Equal(0, PlayerInfo.GetClearCount(1));
            Assert.Equal(-1, PlayerInfo.GetClearCount(4));
            Assert.Equal(-1, PlayerInfo.GetClearCount(5));
            PlayerInfo.AllClearCount = 100;
            Assert.Equal(0, PlayerInfo.GetClearCount(21));
            Assert.Equal(-1, PlayerInfo.GetClearCount(6));

            ChapterButton button = Part<ChapterButton>();
            PlayerInfo.AllClearCount = 120;
            // At 120 total clears, refreshing the button for chapter 4 opens it, shows its normal
            // look and saves ClearCount 0 in the fourth chapter entry.
            button.UpdateButton(4);
            Assert.Equal(0, PlayerInfo.GetClearCount(4));
            Assert.Equal(0, Saved("chapter_info")["ChapterInfo"][3]["ClearCount"].AsInt);
            Assert.True(((GameObject)Field(button, "m_NormalObject")).activeSelf);

            PlayerInfo.AllClearCount = 1000;
            // Even at 1000 clears chapter 5 stays locked, with the star image and the lock shown.
            button.UpdateButton(5);
            Assert.Equal(-1, PlayerInfo.GetClearCount(5));
            Assert.True(((GameObject)Field(button, "m_StarImg")).activeSelf);
            Assert.True(((GameObject)Field(button, "m_LockObject")).activeSelf);
        });
    }

    // Stars from the time left (Basic thresholds 20/40/60 s, 3 when slower than all); a first clear raises and saves the counts; new stars give gems, star record and roulette; the final stage gives the chapter reward.
    [Fact]
    public void StarsAndFirstClears()
    {
        Isolated.Run(() =>
        {
            // With 70 s left, faster than every threshold, the first clear gives 3 stars, 3 gems
            // and a roulette value of 3.
            ClearStage(1, 1, 70);
            Assert.Equal(1, PlayerInfo.GetClearCount(1));
            Assert.Equal(1, PlayerInfo.AllClearCount);
            Assert.Equal(3, StarReward.GetStarCount(1, 1));
            Assert.Equal(3, Net_ST.I.INVEN_GEM);
            Assert.Equal(3, PlayerInfo.RouletteValue);

            // A replay with 20 s left adds no clear, keeps the 3-star record and gives no gems.
            ClearStage(1, 1, 20);
            Assert.Equal(1, PlayerInfo.AllClearCount);
            Assert.Equal(3, StarReward.GetStarCount(1, 1));
            Assert.Equal(3, Net_ST.I.INVEN_GEM);

            // With 40 s left: 2 stars and 2 more gems make 5, the saved total is 2, and the
            // chapter's star digits read 3 then 2.
            ClearStage(1, 2, 40);
            Assert.Equal(2, PlayerInfo.GetClearCount(1));
            Assert.Equal(2, StarReward.GetStarCount(1, 2));
            Assert.Equal(5, Net_ST.I.INVEN_GEM);
            Assert.Equal(2, Saved("chapter_info")["AllClearCount"].AsInt);
            Assert.Equal("32", Saved("stage_info")["StarCount"][0]["Data"].Value);
            Assert.Equal("5", Net_ST.I.LOADTEXT("OFF_roulette_value"));

            // With 10 s left, slower than all thresholds, 1 star brings the gems to 6.
            ClearStage(1, 3, 10);
            Assert.Equal(1, StarReward.GetStarCount(1, 3));
            Assert.Equal(6, Net_ST.I.INVEN_GEM);

            // Chapter 2's final stage 125 adds the 50-gem chapter reward to the 3 star gems; the
            // total 128 is the earlier 3 plus 125, and a slower replay gives nothing more.
            PlayerInfo.SetClearCount(2, 124);
            ClearStage(2, 125, 70);
            Assert.Equal(125, PlayerInfo.GetClearCount(2));
            Assert.Equal(128, PlayerInfo.AllClearCount);
            Assert.Equal(6 + 50 + 3, Net_ST.I.INVEN_GEM);
            ClearStage(2, 125, 10);
            Assert.Equal(6 + 50 + 3, Net_ST.I.INVEN_GEM);
        });
    }

    // A quest is locked below its price (even in cooldown), waits CountTime hours after its last play, else is open; a clear gives hints, starts the cooldown and saves.
    [Fact]
    public void DailyQuestCooldown()
    {
        Isolated.Run(() =>
        {
            PlayerInfo.AllClearCount = 60;
            // At 60 total clears, quest 1, played 3.9 hours ago, still waits, and quest 2, played
            // 8.1 hours ago, is open. Quest 3, though played just now, shows Lock, as does quest
            // 4.
            DailyQuestInfoList.GetInfo(1).LastPlayTime = DateTime.Now.AddHours(-3.9);
            DailyQuestInfoList.GetInfo(2).LastPlayTime = DateTime.Now.AddHours(-8.1);
            DailyQuestInfoList.GetInfo(3).LastPlayTime = DateTime.Now;
            DailyQuestManager manager = Part<DailyQuestManager>();
            manager.InitializeManager(null, null);
            Assert.Equal("Wait Open Lock Lock", Modes(manager));

            GameInfo.DailyQuestId = 2;
            GameInfo.DailyRewardCount = 2;
            // Clearing quest 2 with a reward count of 2 gives 2 hints, raises its clear count,
            // saves it in the second entry and starts its cooldown.
            Clear(GameInfo.GamePlayType.DailyQuest, 0);
            Assert.Equal(2, Net_ST.I.INVEN_HINT);
            Assert.Equal(1, DailyQuestInfoList.GetInfo(2).ClearCount);
            Assert.Equal(1, Saved("dailyQuest_info")["QuestInfos"][1]["ClearCount"].AsInt);
            manager.InitializeManager(null, null);
            Assert.Equal("Wait Wait Lock Lock", Modes(manager));
        });
    }

    static string Modes(DailyQuestManager manager)
    {
        var modes = new List<string>();
        foreach (GameObject slot in (List<GameObject>)Field(manager, "m_DailyQuestObjList"))
        {
            DailyQuestItem item = slot.GetComponent<DailyQuestItem>();
            // Each slot adds whichever of its Lock, Wait and Open objects are active, so the
            // joined string also checks that exactly one is shown per slot.
            foreach (string mode in new[] { "Lock", "Wait", "Open" })
                if (((GameObject)Field(item, "m_" + mode + "Obj")).activeSelf)
                    modes.Add(mode);
        }
        return string.Join(" ", modes);
    }

    // The ranking stage steps through the RankGame rows (100, 200, 400, 800 points), wrapping round; offline from the offline score, online from the ranking score.
    [Fact]
    public void RankingStageFromScore()
    {
        Isolated.Run(() =>
        {
            var seen = new List<string>();
            // Rows of 100, 200, 400 and 800 points end at 100, 300, 700 and 1500, so 0 and 99 give
            // 0, 100 and 299 give 1, 300 gives 2, 700 and 1499 give 3. After that 1500 wraps to 0
            // and 1600 to 1.
            foreach (int score in new[] { 0, 99, 100, 299, 300, 700, 1499, 1500, 1600 })
            {
                PlayerInfo.OfflineRankScore = score;
                RankingManager.LoadStage();
                Assert.Equal(GameInfo.GamePlayType.Ranking, GameInfo.CurrentPlayGameType);
                Assert.Equal(GameInfo.RankingStageClass, ChapterList.ChapterClassToString(GameInfo.CurrentBaseData.ParentChapter.ChapterClass));
                Assert.InRange(GameInfo.CurrentStageNum, 0, GameInfo.CurrentBaseData.ParentChapter.AllStageCount - 1);
                seen.Add(GameInfo.RankMapIndex.ToString());
            }
            Assert.Equal("0 0 1 1 2 3 3 0 1", string.Join(" ", seen));

            // With GAME_SERVER set, RankingScore 300 is used instead, which lands on row 2, the
            // Class_Expert stage.
            Environment.SetEnvironmentVariable("GAME_SERVER", "local");
            PlayerInfo.RankingScore = 300;
            RankingManager.LoadStage();
            Assert.Equal(2, GameInfo.RankMapIndex);
            Assert.Equal("Class_Expert", GameInfo.RankingStageClass);
        });
    }

    // Offline never; online the first Public_Ad_Round rounds are free, then never two rounds running, and not within Public_Ad_Second of the last ad.
    [Fact]
    public void AdPacing()
    {
        Isolated.Run(() =>
        {
            SceneController controller = new GameObject("SceneController").AddComponent<SceneController>();
            var answers = new List<bool>();
            // Offline, all four checks answer false.
            for (int i = 0; i < 4; i++)
                answers.Add(controller.CheckAdShow());
            Environment.SetEnvironmentVariable("GAME_SERVER", "local");
            // Online, the free first rounds answer false, then an ad comes every other round.
            for (int i = 0; i < 6; i++)
                answers.Add(controller.CheckAdShow());
            // Right after an ad, three checks answer false; backdating LastAdShowTime by 121 s
            // makes the next one true.
            controller.StartCoroutine(controller.ShowAd(true));
            for (int i = 0; i < 3; i++)
                answers.Add(controller.CheckAdShow());
            PlayerPrefs.SetString("LastAdShowTime", DateTime.Now.AddSeconds(-121).Ticks.ToString());
            answers.Add(controller.CheckAdShow());
            Assert.Equal("FFFF" + "FFFTFT" + "FFF" + "T", string.Concat(answers.ConvertAll(a => a ? "T" : "F")));
        });
    }
}
