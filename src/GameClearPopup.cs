/*
 * Runs the result popup shown after a stage is cleared. PopupInitialize resets the ready flag,
 * turns on the panel for the current play type, and starts one of three coroutines: normal, daily
 * quest or ranking. Each coroutine updates PlayerInfo, inventory and achievement values, then
 * hands the changed values to Net_ST.I.OFF_Save as key/value dictionaries. It then plays its panel
 * animation while a helper repositions a UITable every frame until a fixed wait ends. Normal play
 * also turns the finish time into stars, grants gems and launches flying stars that refresh the
 * roulette button. Ranking play, when connected, runs a fixed request/response sequence with the
 * server and falls back to a failure popup that returns to the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements MonoBehaviour_Event, so it supplies the Event method. The serialized fields are scene
/// references grouped by result panel: normal clear, all clear, daily quest and ranking.
/// </summary>
public class GameClearPopup : PopupBase, MonoBehaviour_Event
{
    [SerializeField]
    protected GameObject m_NormalClearObj;
    [SerializeField]
    protected MeshRenderer m_NormalBgEffect;
    [SerializeField]
    protected UILabel m_StageClearCelebrationText;
    [SerializeField]
    protected UITable m_StageClearTextTable;
    [SerializeField]
    protected UITable m_BonusTextTable;
    [SerializeField]
    protected UILabel m_BonusStarCountText;

    [SerializeField]
    protected List<Transform> m_StarList;
    [SerializeField]
    protected UILabel m_StageCount;
    [SerializeField]
    protected GameObject m_NextButton;

    [SerializeField]
    protected GameObject m_GiftRoundObj;
    
    [SerializeField]
    protected RouletteButton m_RouletteButton_Normal;
    [SerializeField]
    protected UISprite m_RouletteButtonClickFinger_Normal;

    [SerializeField]
    protected GameObject m_AllClearObj;
    [SerializeField]
    protected List<Transform> m_AllClearStarList;
    [SerializeField]
    protected UITable m_ClearRewardTable;
    [SerializeField]
    protected UILabel m_RewardValueText;
    [SerializeField]
    protected RouletteButton m_RouletteButton_AllClear;
    [SerializeField]
    protected UISprite m_RouletteButtonClickFinger_AllClear;

    /// <summary>
    /// Chosen in Clear_NormalGame between the normal and all-clear variants. FlyingStar and
    /// CheckAndPlayRouletteFingerAnimation read these two fields, so they rely on that assignment
    /// having run first.
    /// </summary>
    protected RouletteButton m_RouletteButton;
    protected UISprite m_RouletteButtonClickFinger;

    [SerializeField]
    protected GameObject m_DailyQuestClearObj;
    [SerializeField]
    protected UILabel m_DailyQuestRewardCounterText;
    [SerializeField]
    protected UILabel m_RewardItemText;

    [SerializeField]
    protected GameObject m_RankingClearObj;
    [SerializeField]
    protected UILabel m_RankStageClearCelebrationText;
    [SerializeField]
    protected UILabel m_RankingScoreText;
    [SerializeField]
    protected UITable m_myRankTable;
    [SerializeField]
    protected UILabel m_MyRankText;
    [SerializeField]
    protected UILabel m_MyScoreText;
    [SerializeField]
    protected UISprite m_ArrowObj;
    [SerializeField]
    protected string m_ArrowUpName;
    [SerializeField]
    protected string m_ArrowDownName;
   
    [SerializeField]
    protected Transform m_PopupManager;
    [SerializeField]
    protected GameObject LoadingObjTemp;

    /// <summary>
    /// Filled in Clear_NormalGame with the fourth child of each star transform, one entry per star
    /// slot, so FlyingStarStart can index it by star number.
    /// </summary>
    protected List<GameObject> m_FlyingStarList = new List<GameObject>(3);

    /// <summary>
    /// Set false on open and true only at the end of a clear coroutine. OnGoToListButton ignores
    /// presses until then.
    /// </summary>
    private bool m_status_ok;

    public GameClearPopup()
    {
        
    }

	/// <summary>
	/// The data argument is not read. The panels depend only on GameInfo.CurrentPlayGameType and
	/// GameInfo.IsFinalStage, and the method returns true on every path.
	/// </summary>
	public override bool PopupInitialize(object data)
	{
        GlobalInputManager.AppPauseCheck = false;
        m_status_ok = false;

        StartCoroutine(Net_ST.I.OFF_Save(
            new Dictionary<string, string>() { { "cs_msg", "Etd" } }));

        // 파티클 이펙트 처리
        m_NormalClearObj.SetActive(GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.NormalGame 
                                   && !GameInfo.IsFinalStage);
        m_AllClearObj.SetActive(GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.NormalGame 
                                && GameInfo.IsFinalStage);
        m_DailyQuestClearObj.SetActive(GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.DailyQuest);
        // The ranking panel stays hidden here. Clear_RankGame shows it only after its server work
        // or offline fallback completes.
        m_RankingClearObj.SetActive(false);

        // 공통 효과음 재생
        SoundManager.PlayEffectSound(SoundList.Sound_Effect_Finish);

        // 애니메이션 관련 처리 하위로 넘김.
        switch (GameInfo.CurrentPlayGameType)
        {
            case GameInfo.GamePlayType.NormalGame:
                StartCoroutine(Clear_NormalGame());
                break;
            case GameInfo.GamePlayType.DailyQuest:
                StartCoroutine(Clear_DailyQuest());
                break;
            case GameInfo.GamePlayType.Ranking:
                StartCoroutine(Clear_RankGame());
                break;
            // Any other play type starts no coroutine, so m_status_ok stays false and the list
            // button never responds.
            default:
                break;
        }
		return true;
	}

    /// <summary>
    /// Records the total stage clear count, then counts fully cleared chapters in the current
    /// chapter's class for that class's package achievement.
    /// </summary>
    private void SetAchievNormal()
    {
        ScriptPopupAchievement.SetValue_NoSendServer(ScriptPopupAchievement.AchievementType.StageClear,
                                                    PlayerInfo.AllClearCount);

        int packageCnt = 0;
        // A chapter counts when its stored clear count has reached its stage total. For example,
        // 30 of 30 counts, but 29 of 30 does not.
        foreach (var chapter in ChapterList.GetChapterByClassType(GameInfo.CurrentBaseData.ParentChapter.ChapterClass))
        {
            if (PlayerInfo.GetClearCount(chapter.Id) >= chapter.AllStageCount)
            {
                packageCnt++;
            }
        }
        // Chapter classes other than these four update no package achievement, though the stage
        // clear value above and the save below still happen.
        switch (GameInfo.CurrentBaseData.ParentChapter.ChapterClass)
        {
            case ChapterClassType.Basic:
                ScriptPopupAchievement.SetValue_NoSendServer(ScriptPopupAchievement.AchievementType.PackageClear_Basic,
                                                            packageCnt);
                break;
            case ChapterClassType.Difficult:
                ScriptPopupAchievement.SetValue_NoSendServer(ScriptPopupAchievement.AchievementType.PackageClear_Difficult,
                                                            packageCnt);
                break;
            case ChapterClassType.Expert:
                ScriptPopupAchievement.SetValue_NoSendServer(ScriptPopupAchievement.AchievementType.PackageClear_Expert,
                                                            packageCnt);
                break;
            case ChapterClassType.Challenge:
                ScriptPopupAchievement.SetValue_NoSendServer(ScriptPopupAchievement.AchievementType.PackageClear_Challenge,
                                                            packageCnt);
                break;
        }
        // All achievement values are serialized as one JSON string under "achiev_info", not just
        // the ones changed here.
        StartCoroutine(Net_ST.I.OFF_Save(
            new Dictionary<string, string>() { { "achiev_info", ScriptPopupAchievement.ToJsonString() } }));
    }

    private void SetAchievDailyQuest()
    {
        ScriptPopupAchievement.AddValue_NoSendServer(ScriptPopupAchievement.AchievementType.DailyQuestClear, 1);
        StartCoroutine(Net_ST.I.OFF_Save(
            new Dictionary<string, string>() { { "achiev_info", ScriptPopupAchievement.ToJsonString() } }));
    }

    private void SetAchievRankGame()
    {
        ScriptPopupAchievement.AddValue_NoSendServer(ScriptPopupAchievement.AchievementType.PlayRankGame, 1);
        StartCoroutine(Net_ST.I.OFF_Save(
            new Dictionary<string, string>() { { "achiev_info", ScriptPopupAchievement.ToJsonString() } }));

        // The leaderboard report is skipped when offline. On Android it also needs Google sign-in,
        // and on iPhone it needs Game Center sign-in.
        if (Net_ST.I.IsConnect() == false)
        {
            return;
        }
        // Platforms other than Android and iPhone skip the sign-in check and go straight to the
        // report.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                if (G.Platform.IsAuth(ServiceType.Google) == false)
                {
                    return;
                }
                break;
            case RuntimePlatform.IPhonePlayer:
                if (G.Platform.IsAuth(ServiceType.GameCenter) == false)
                {
                    return;
                }
                break;
        }
        G.Platform.Game.ReportLeaderboardScore("LeaderboardId", PlayerInfo.RankingSumScore);
    }

    private IEnumerator Clear_NormalGame()
    {
        // A replay is detected by comparing the stage number with the chapter's stored clear
        // count. With 9 stages cleared, replaying stage 7 gives true and playing stage 10 gives
        // false.
        bool isAlreadyCleard = PlayerInfo.GetClearCount(GameInfo.CurrentBaseData.ParentChapter.Id) >= GameInfo.CurrentStageNum;
        int chapterClearCount = PlayerInfo.GetClearCount(GameInfo.CurrentBaseData.ParentChapter.Id);
        StageTimerDataList.StageTimerData timerInfo = StageTimerDataList.GetTimerData(ChapterList.ChapterClassToString(GameInfo.CurrentBaseData.ParentChapter.ChapterClass));
        D_Int32 lastStarCount = StarReward.GetStarCount(GameInfo.CurrentBaseData.ParentChapter.Id, 
                                                                GameInfo.CurrentStageNum);
        // The star count starts at 3 and is lowered by the first threshold the finish time does
        // not exceed. With TimeCount {20, 40}, a time of 15 gives 1 star, 35 gives 2, and 50
        // matches none and keeps 3.
        D_Int32 nowStarCount = 3;
        for (int i = 0; i < timerInfo.TimeCount.Count; i++)
        {
            if (GameManager.NowTime <= timerInfo.TimeCount[i])
            {
                nowStarCount = i + 1;
                break;
            }
        }
        // The gain over the best stored stars can be negative. Stored 3 with now 1 gives -2, and
        // stored 1 with now 3 gives 2.
        D_Int32 starDiffValue = (D_Int32)(nowStarCount - lastStarCount);

        // The background effect is shown only for two or more stars.
        m_NormalBgEffect.enabled = (nowStarCount > 1);
        // 일단 비주얼 적용
        var starTSList = GameInfo.IsFinalStage ? m_AllClearStarList : m_StarList;
        m_FlyingStarList.Clear();
        // The loop count comes from m_StarList even when the all-clear list is displayed. Children
        // 0 and 2 show earned stars, child 1 shows empty slots, and child 3 is the flying star
        // collected for later.
        for (int i = 0; i < m_StarList.Count; i++)
        {
            starTSList[i].GetChild(0).gameObject.SetActive(i < nowStarCount);
            starTSList[i].GetChild(2).gameObject.SetActive(i < nowStarCount);
            starTSList[i].GetChild(1).gameObject.SetActive(i >= nowStarCount);
            m_FlyingStarList.Add(starTSList[i].GetChild(3).gameObject);
        }

        // Negative gains display as "0", so a worse replay never shows a bonus.
        m_BonusStarCountText.text = starDiffValue < 0 ? "0" : starDiffValue.ToString();

        // 날아가는 별은 숨겨두고,
        for (int i = 0; i < m_FlyingStarList.Count; i++)
        {
            m_FlyingStarList[i].SetActive(false);
        }

        m_RouletteButton = GameInfo.IsFinalStage ? m_RouletteButton_AllClear : m_RouletteButton_Normal;
        m_RouletteButtonClickFinger = GameInfo.IsFinalStage ? m_RouletteButtonClickFinger_AllClear : m_RouletteButtonClickFinger_Normal;

        // A celebration line is picked at random for every case except the first clear of a final
        // stage. A one-star result draws from its own text set.
        if (GameInfo.IsFinalStage == false || isAlreadyCleard)
        {
            if (nowStarCount == 1)
            {
                m_StageClearCelebrationText.text
                    = GlobalDefine.StageClearTexts_Star1[UnityEngine.Random.Range(0, GlobalDefine.StageClearTexts_Star1.Length)];
            }
            else
            {
                m_StageClearCelebrationText.text
                    = GlobalDefine.StageClearTexts_StarOther[UnityEngine.Random.Range(0, GlobalDefine.StageClearTexts_StarOther.Length)];
            }
        }

        // First clear only. Every stage up to the current one counts as cleared. With 7 stages
        // stored and stage 9 cleared, AllClearCount rises by 2 and the stored count becomes 9.
        if (isAlreadyCleard == false)
        {
            // 스테이지 클리어 유지값 처리
            PlayerInfo.AllClearCount += GameInfo.CurrentStageNum - chapterClearCount;
            PlayerInfo.SetClearCount(GameInfo.CurrentBaseData.ParentChapter.Id, GameInfo.CurrentStageNum);
            chapterClearCount = GameInfo.CurrentStageNum;
            if (GameInfo.IsFinalStage)
            {
                // A final stage's first clear adds the chapter clear reward to gems before the
                // save below.
                Net_ST.I.INVEN_GEM += GameInfo.CurrentBaseData.ParentChapter.ChapterClearReward;
            }

            Dictionary<string, string> _data = new Dictionary<string, string>();
            _data.Add("gem", Net_ST.I.INVEN_GEM.ToString());
            // OFF 처리 성공시 진행
            _data.Add("chapter_info", PlayerInfo.ToJsonString());
            // Waits for the save to finish before updating achievements, so the achievement totals
            // read the new clear counts.
            yield return StartCoroutine(Net_ST.I.OFF_Save(_data));
            // Achievement errors are only logged, so a failure here never stops the result
            // display.
            try
            {
                SetAchievNormal();
            } 
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        // The value is captured before adding the star gain. The button starts from the old value
        // and the flying stars count it up one by one.
        int beforeRouletteValue = PlayerInfo.RouletteValue;
        // Only an improvement on the stored stars pays out. Each extra star gives one gem and one
        // roulette point, and the new star count is stored for this stage.
        if (starDiffValue > 0)
        {
            Net_ST.I.INVEN_GEM += starDiffValue;
            StarReward.SetStarCount(GameInfo.CurrentBaseData.ParentChapter.Id, GameInfo.CurrentStageNum, nowStarCount);
            PlayerInfo.RouletteValue += starDiffValue;

            Dictionary<string, string> _data = new Dictionary<string, string>();
            _data.Add("gem", Net_ST.I.INVEN_GEM.ToString());
            _data.Add("stage_info", StarReward.ToJsonString());
            _data.Add("roulette_value", PlayerInfo.RouletteValue.ToString());
            yield return StartCoroutine(Net_ST.I.OFF_Save(_data));
        }
        // The button starts from the pre-reward value. Its click handler opens the roulette popup
        // through the popup manager.
        m_RouletteButton.InitRouletteButton(beforeRouletteValue,
                                            delegate (){
                                                STM.I.PopupRoulette(this, m_PopupManager);
                                            });

        if (GameInfo.IsFinalStage)
        {
            // Reward shown is the chapter reward on first clear plus any positive star gain. For
            // example, a reward of 10 and a gain of 2 shows 12, and a replay with no gain shows 0.
            D_Int32 rewardValue = (isAlreadyCleard ? 0 : GameInfo.CurrentBaseData.ParentChapter.ChapterClearReward) 
                                            + (int)(starDiffValue < 0 ? (D_Int32)0 : starDiffValue);
            m_RewardValueText.text = rewardValue.ToString();

            // The reward table is shown only when stars improved.
            m_ClearRewardTable.gameObject.SetActive(starDiffValue > 0);
            m_GiftRoundObj.SetActive(false);
            // Keeps the table laid out while the animation runs. The coroutine is stopped after
            // the fixed wait, since it never ends on its own.
            Coroutine reposCoroutine = StartCoroutine(Reposition_Coroutine(m_ClearRewardTable));
            m_AllClearObj.GetComponent<Animation>().Play();
            yield return new WaitForSeconds(1.0f);
            StopCoroutine(reposCoroutine);
        }
        else
        {
            m_StageCount.text = chapterClearCount + " / " + GameInfo.CurrentBaseData.ParentChapter.AllStageCount;
            m_NextButton.SetActive(GameInfo.IsFinalStage == false);
            // The gift marker appears when the next stage number is a multiple of 25 and not yet
            // cleared. For example, after stage 24 it appears if fewer than 25 stages are stored.
            m_GiftRoundObj.SetActive((GameInfo.CurrentStageNum + 1) % 25 == 0 
                                    && PlayerInfo.GetClearCount(GameInfo.CurrentBaseData.ParentChapter.Id) < GameInfo.CurrentStageNum + 1);
            if (starDiffValue <= 0)
            {
                Coroutine reposCoroutine = StartCoroutine(Reposition_Coroutine(m_StageClearTextTable));
                m_NormalClearObj.GetComponent<Animation>().Play();
                yield return new WaitForSeconds(1.3f);
                StopCoroutine(reposCoroutine);
            }
            else
            {
                Coroutine reposCoroutine1 = StartCoroutine(Reposition_Coroutine(m_StageClearTextTable));
                Coroutine reposCoroutine2 = StartCoroutine(Reposition_Coroutine(m_BonusTextTable));
                m_NormalClearObj.GetComponent<Animation>().Play();
                yield return new WaitForSeconds(1.3f);
                StopCoroutine(reposCoroutine1);
                StopCoroutine(reposCoroutine2);
            }
        }

        // 비로소 별나옴,
        if (starDiffValue > 0)
        {
            // Started without waiting, so the score send and m_status_ok below can happen before
            // the stars finish flying.
            StartCoroutine(FlyingStarStart(lastStarCount, nowStarCount, beforeRouletteValue));
        }

        // Server Send 점수 날리기
        Send_Death_Stage();

        // Set only after the saves above have been awaited.
        m_status_ok = true;
    }

    /// <summary>
    /// Launches one flying star per newly earned slot, 0.1 s apart. With 1 stored star, 3 earned
    /// and a roulette value of 5, stars 1 and 2 fly and report 6 and 7.
    /// </summary>
    private IEnumerator FlyingStarStart(int beforeCount, int nowCount, int rouletteValue)
    {
        if (beforeCount < nowCount)
        {
            for (int i = beforeCount; i < nowCount; i++)
            {
                rouletteValue++;
                StartCoroutine(FlyingStar(m_FlyingStarList[i], rouletteValue));
                // Uses unscaled time, so the stagger still advances if the time scale is zero.
                yield return new WaitForUnscaledSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// Shows the star, waits frame by frame until its animation stops, then hides it and pushes the
    /// given roulette value to the button.
    /// </summary>
    private IEnumerator FlyingStar(GameObject star, int rouletteValue)
    {
        star.SetActive(true);
        var ani = star.GetComponent<Animation>();
        ani.Play();
        while (ani.isPlaying)
        {
            yield return null;
        }

        star.SetActive(false);
        m_RouletteButton.ReloadButtonInfo(rouletteValue, true);
        CheckAndPlayRouletteFingerAnimation();
    }

    /// <summary>
    /// The pointing finger is shown only when connected and the saved roulette value has reached
    /// GlobalDefine.RouletteMaxValue. Otherwise it is hidden.
    /// </summary>
    public void CheckAndPlayRouletteFingerAnimation()
    {
        if (Net_ST.I.IsConnect() && PlayerInfo.RouletteValue >= GlobalDefine.RouletteMaxValue)
        {
            m_RouletteButtonClickFinger.gameObject.SetActive(true);
            StartCoroutine(ClickAnimationPlay());
        }
        else
        {
            m_RouletteButtonClickFinger.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Never ends on its own. It alternates two sprite names every 0.5 s until the coroutine's
    /// owner stops it.
    /// </summary>
    private IEnumerator ClickAnimationPlay()
    {
        var waitTime = new WaitForSeconds(0.5f);
        while (true)
        {
            m_RouletteButtonClickFinger.spriteName = "finger_2";
            yield return waitTime;
            m_RouletteButtonClickFinger.spriteName = "finger_1";
            yield return waitTime;
        }
    }

    /// <summary>
    /// Sends AllClearCount under "death_stage". The completion callback logs the sent pairs, for
    /// example "[SET]  [death_stage:42]".
    /// </summary>
    public void Send_Death_Stage()
    {
        // Server Send 점수 날리기
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("death_stage", PlayerInfo.AllClearCount.ToString());
        StartCoroutine(Net_ST.I.OFF_Save(_data,
                    delegate ()
                    {
                        string sendMsg = "[SET]";
                        foreach (var key in _data.Keys)
                        {
                            sendMsg = sendMsg + ("  [" + key + ":" + _data[key] + "]");
                        }
                        Debug.LogWarning(sendMsg);
                    }));
    }

    /// <summary>
    /// Calls Reposition every frame forever. Callers must stop it with the Coroutine handle
    /// returned by StartCoroutine.
    /// </summary>
    private IEnumerator Reposition_Coroutine(UITable table)
    {
        bool loopBreak = false;
        while (loopBreak == false)
        {
            table.Reposition();
            yield return null;
        }
    }

    /// <summary>
    /// Adds one clear and the current time to the quest entry and adds the reward count to hints.
    /// It then waits for the save before playing the panel animation.
    /// </summary>
    private IEnumerator Clear_DailyQuest()
    {
        // 이펙트는 별도의 처리 없습니다.
        m_DailyQuestRewardCounterText.text = GameInfo.DailyRewardCount.ToString();
        m_RewardItemText.text = GameInfo.DailyRewardCount.ToString();

        DailyQuestInfoList.GetInfo(GameInfo.DailyQuestId).ClearCount++;
        DailyQuestInfoList.GetInfo(GameInfo.DailyQuestId).LastPlayTime = DateTime.Now;
        Net_ST.I.INVEN_HINT += GameInfo.DailyRewardCount;

        // Runs before the quest save, and its own achievement save is started without waiting.
        SetAchievDailyQuest();

        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("hint", Net_ST.I.INVEN_HINT.ToString());
        _data.Add("dailyQuest_info", DailyQuestInfoList.ToJsonString());
        yield return StartCoroutine(Net_ST.I.OFF_Save(_data));
        m_DailyQuestClearObj.GetComponent<Animation>().Play();
        m_status_ok = true;
    }

    /// <summary>
    /// Computes the stage score from the finish time. Online, it reads the rank before and after
    /// adding the score, so the arrow can show the change. Offline, it banks the score for later.
    /// </summary>
    private IEnumerator Clear_RankGame()
    {
        // The loading object stays visible if any network step below exits early.
        // ShowConnectFailPopup hides it before leaving the scene.
        LoadingObjTemp.SetActive(true);
        m_RankingClearObj.GetComponent<Animation>().Stop();
        m_RankStageClearCelebrationText.text = GlobalDefine.StageClearTexts_StarOther[UnityEngine.Random.Range(0, GlobalDefine.StageClearTexts_StarOther.Length)];
        // 랭킹게임에서는 별 의미없고 점수는 있음
        RankGameStageSelectInfoList.RankGameStageSelectInfo timerInfo = RankGameStageSelectInfoList.InfoList[GameInfo.RankMapIndex];
        List<int> scoreList = timerInfo.TimeCount;
        D_Int32 scoreIndex = -1;
        scoreIndex = 0;
        // Finds the first time threshold not exceeded, or the list length if none match. With
        // TimeCount {30, 60} and a time of 45, the index is 1.
        while (scoreIndex < scoreList.Count)
        {
            if (GameManager.NowTime <= scoreList[scoreIndex])
            {
                break;
            }
            scoreIndex++;
        }
        // Clamps the index into TimeReward. With two rewards and no threshold matched, index 2
        // becomes 1, giving the last reward.
        if (scoreIndex < 0)
        {
            scoreIndex = 0;
        }
        else if (scoreIndex >= timerInfo.TimeReward.Count)
        {
            scoreIndex = timerInfo.TimeReward.Count - 1;
        }

        D_Int32 finalCalcScore = timerInfo.TimeReward[scoreIndex];

        // Online order matters: fetch the old rank, add the score, read back the weekly score, add
        // and read back the sum score, add one play, then fetch the new rank.
        if (Net_ST.I.IsConnect())
        {
            // 서버 정보 가져오기
            int lastRank = -1;
            Net_ST.QueueObj _result = new Net_ST.QueueObj();
            // 우선 내 랭킹 정보 가져오기
            Net_ST.I.Call_RankMy(this, "score_week", 0, 1);
            yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result, MSG_TYPE.RANK_MY));
            // Server Call msg Valid Check
            if (_result.IsError != 0)
            {
                Debug.LogError("네트워크 에러 GetRank : " + _result.m_netType + "[" + _result.m_msg_sand + "]");
                ShowConnectFailPopup();
                yield break;
            }
            // 서버에서 받은msg -> 문자열 분리
            try
            {
                // error체크 이므로 순서가 바껴서는 안됨!
                lastRank = int.Parse(_result.m_msg_receive.NextToken().Split(':')[0]);
                // 동점자 있으면 정답인덱스 +1
                if (lastRank > int.Parse(_result.m_msg_receive.NextToken()))
                {
                    // When the parsed rank is greater than the second token, it is raised by one
                    // before being kept as the earlier rank.
                    lastRank++;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                // -1 marks the old rank as unknown, which later hides the arrow.
                lastRank = -1;
            }

            // Private Score Change
            Net_ST.I.Call_PrivateValSet(this, "cs_msg", "a_S : " + timerInfo.TimeReward[scoreIndex] + " + " + PlayerInfo.OfflineRankScore + " / N : " + PlayerInfo.RankingScore);
            // Score banked in earlier offline games is added to this upload and then cleared, so
            // it is sent once.
            finalCalcScore += PlayerInfo.OfflineRankScore;
            Net_ST.I.Call_PrivateValAdd(this, "score_week", finalCalcScore);
            PlayerInfo.OfflineRankScore = 0;

            // 만들어지길 기다림
            _result = new Net_ST.QueueObj();
            // Reads the weekly score back, so the displayed value is the server's total rather
            // than a local sum.
            Net_ST.I.Call_PrivateValGet(this, "score_week");
            yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result, MSG_TYPE.VALUE_GET));
            // Server Call msg Valid Check
            if (_result.IsError != 0)
            {
                Debug.LogError("네트워크 에러 GetScore : " + _result.m_netType + "[" + _result.m_msg_sand + "]");
                ShowConnectFailPopup();
                yield break;
            }
            // 서버에서 받은msg -> 문자열 분리
            int beforeRankingScore = PlayerInfo.RankingScore;
            try
            {
                PlayerInfo.RankingScore = int.Parse(_result.m_msg_receive.NextToken());
                m_RankingScoreText.text = PlayerInfo.RankingScore.ToString();
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                // A response that will not parse keeps the earlier score, both stored and
                // displayed.
                PlayerInfo.RankingScore = beforeRankingScore;
                m_RankingScoreText.text = beforeRankingScore.ToString();
            }

            // The same combined score is added to the running sum total, which SetAchievRankGame
            // later reports to the leaderboard.
            Net_ST.I.Call_PrivateValAdd(this, "ranking_sumScore", finalCalcScore);
            _result = new Net_ST.QueueObj();
            Net_ST.I.Call_PrivateValGet(this, "ranking_sumScore");
            yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result, MSG_TYPE.VALUE_GET));

            // Server Call msg Valid Check
            if (_result.IsError != 0)
            {
                Debug.LogError("네트워크 에러 GetSumScore : " + _result.m_netType + "[" + _result.m_msg_sand + "]");
                ShowConnectFailPopup();
                yield break;
            }
            // 서버에서 받은msg -> 문자열 분리
            int beforeRankingSumScore = PlayerInfo.RankingSumScore;
            try
            {
                PlayerInfo.RankingSumScore = int.Parse(_result.m_msg_receive.NextToken());
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                PlayerInfo.RankingSumScore = beforeRankingSumScore;
            }

            // Server Send 도전횟수 날리기
            Net_ST.I.Call_PrivateValAdd(this, "ranking_playCount", 1);

            // 내 최종 랭킹 받아오기
            _result = new Net_ST.QueueObj();
            // The new rank is read after the score is added, so it reflects this game.
            Net_ST.I.Call_RankMy(this, "score_week", 0, 1);
            yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result, MSG_TYPE.RANK_MY));
            // Server Call msg Valid Check
            if (_result.IsError != 0)
            {
                Debug.LogError("네트워크 에러 GetRank : " + _result.m_netType + "[" + _result.m_msg_sand + "]");
                ShowConnectFailPopup();
                yield break;
            }
            // 서버에서 받은msg -> 문자열 분리
            bool rankParseFailed = false;
            try
            {
                int myRank = int.Parse(_result.m_msg_receive.NextToken().Split(':')[0]);
                m_MyRankText.text = myRank.ToString();

                if (lastRank != -1)
                {
                    if (lastRank == myRank)
                    {
                        m_ArrowObj.gameObject.SetActive(false);
                    }
                    else
                    {
                        // A smaller rank number is a better place. For example, going from 12 to 8
                        // uses the up sprite, and 8 to 12 uses the down sprite.
                        m_ArrowObj.gameObject.SetActive(true);
                        // 위로 (숫자는 내려감)
                        m_ArrowObj.spriteName = myRank < lastRank ? m_ArrowUpName : m_ArrowDownName;
                    }
                }
                else
                {
                    m_ArrowObj.gameObject.SetActive(false);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                rankParseFailed = true;
            }
            // Unlike the earlier parse failures, a bad final rank shows the failure popup and
            // stops, so the panel and m_status_ok are never set.
            if (rankParseFailed)
            {
                ShowConnectFailPopup();
                yield break;
            }
            try
            {
                // Achievement and leaderboard errors are only logged and do not block the panel.
                SetAchievRankGame();
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
        else
        {
            // Offline play banks the score for the next connected ranking clear and shows no rank
            // or arrow.
            PlayerInfo.OfflineRankScore += finalCalcScore;
            m_RankingScoreText.text = STM.I.Trans("Offline Score") + " : " + PlayerInfo.OfflineRankScore;
            m_MyRankText.text = " - ";
            m_ArrowObj.gameObject.SetActive(false);
        }
        LoadingObjTemp.SetActive(false);
        m_RankingClearObj.SetActive(true);

        m_RankingClearObj.GetComponent<Animation>().Play();
        // Repositions the rank table during the first half second of the animation, then stops.
        Coroutine reposCoroutine = StartCoroutine(Reposition_Coroutine(m_myRankTable));
        yield return new WaitForSeconds(0.5f);
        StopCoroutine(reposCoroutine);
        m_status_ok = true;
    }

    /// <summary>
    /// Shows an OK popup. Confirming it plays the eyecatch transition, hides the loading object and
    /// switches to the main menu.
    /// </summary>
    private void ShowConnectFailPopup()
    {
        STM.I.PopupOk(this, m_PopupManager
            , STM.I.Trans("서버 연결 실패"), STM.I.Trans("연결 실패")
            , new EventDelegate(delegate ()
                                {
                                    STM.I.PopupEyecatch(m_PopupManager.transform, true, delegate (){
                                        LoadingObjTemp.SetActive(false);
                                        SceneController.GetInstance().SwitchScene(SceneController.SceneList.MainMenu);
                                    });
                                }));
    }

    //========================== Button Event ===============================

    public void OnNextButton()
    {
        StartCoroutine(OnNextButton_Coroutine());
    }
    /// <summary>
    /// Shows the loading object, waits for an ad if one is due, then hands control back to
    /// GameManager with a code that depends on the play type.
    /// </summary>
    private IEnumerator OnNextButton_Coroutine()
    {
        LoadingObjTemp.SetActive(true);
        if (SceneController.GetInstance().CheckAdShow())
        {
            yield return SceneController.GetInstance().ShowAd();
        }
        
        if (GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.NormalGame)
        {
            // Map data is fetched with the stage number before it is incremented, then the number
            // is advanced for the next game.
            GameInfo.CurrentBaseData = GameInfo.CurrentChapter.GetMapData(GameInfo.CurrentStageNum);
            GameInfo.CurrentStageNum++;
            FindObjectOfType<GameManager>().GameEndPopupCallback(0);
        }
        else if (GameInfo.CurrentPlayGameType == GameInfo.GamePlayType.Ranking)
        {
            // Ranking mode loads a new stage through RankingManager before passing code 2. Daily
            // quest play falls through with no callback.
            RankingManager.LoadStage();
            FindObjectOfType<GameManager>().GameEndPopupCallback(2);
        }
    }

    public void OnRetryButton()
    {
        StartCoroutine(OnRetryButton_Coroutine());
    }

    /// <summary>
    /// Same ad check as the other buttons, then passes code 1 to GameEndPopupCallback.
    /// </summary>
    private IEnumerator OnRetryButton_Coroutine()
    {
        LoadingObjTemp.SetActive(true);
        if (SceneController.GetInstance().CheckAdShow())
        {
            yield return SceneController.GetInstance().ShowAd();
        }
        FindObjectOfType<GameManager>().GameEndPopupCallback(1);
    }

    public void OnGoToListButton()
    {
        // Presses before a clear coroutine finishes are ignored.
        if (!m_status_ok)
        {
            return;
        }
        StartCoroutine(OnGoToListButton_Coroutine());
    }

    private IEnumerator OnGoToListButton_Coroutine()
    {
        LoadingObjTemp.SetActive(true);
        if (SceneController.GetInstance().CheckAdShow())
        {
            yield return SceneController.GetInstance().ShowAd();
        }
        FindObjectOfType<GameManager>().GameEndPopupCallback(3);
    }

    /// <summary>
    /// Skips the ad check and passes code 3 straight away, with no wait on m_status_ok.
    /// </summary>
    public void DailyRewardOkButtonClicked()
    {
        LoadingObjTemp.SetActive(true);
        FindObjectOfType<GameManager>().GameEndPopupCallback(3);
    }

    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.VALUE_GET:
                break;
            default:
                break;
        }
    }
}
