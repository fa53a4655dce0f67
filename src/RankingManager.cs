/*
 * Runs the ranking panel of the selection screen: it shows the weekly or total ranking, collects a
 * pending ranking reward delivered by mail, and starts a ranking game. Initialisation branches on
 * the connection state; when online it runs CheckReward, which either shows the reward panel for
 * the marked mail or falls through to GotoRankingPopup. GetReward_Coroutine grants the reward,
 * deletes the mail and refreshes the weekly score, then returns to the ranking view. Server
 * requests go through Net_ST, with replies gathered in QueueObj instances, and tempLoadingObj is
 * shown while these coroutines run. State shared across the steps lives in m_rewardMailId,
 * m_rewardValue and PlayerInfo's score fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RankingManager : MainSceneManager.SubSceneManagerBase, MonoBehaviour_Event
{
    /// <summary>
    /// The values double as tab indices. CreateTab registers the Week tab with 0 and the Sum tab
    /// with 1, and OnTabClicked casts the index back.
    /// </summary>
    public enum RankingType
    {
        Week,
        Sum
    }

    [SerializeField]
    protected GameObject m_RankingPanel;
    /// <summary>
    /// These are shown only while Net_ST reports a connection; m_OfflineObjects get the opposite
    /// state. SetRankingPanel sets both lists.
    /// </summary>
    [SerializeField]
    protected List<GameObject> m_OnlineObjects = new List<GameObject>();
    [SerializeField]
    protected List<GameObject> m_OfflineObjects = new List<GameObject>();

    [SerializeField]
    protected GameObject m_RewardPanel;
    [SerializeField]
    protected UILabel m_RankingRewardText;
    [SerializeField]
    protected UILabel m_RankingRewardVal;

    [SerializeField]
    private GameObject m_chapterTabPrefab;

    [SerializeField]
    private GameObject m_chapterTabLinePrefab;

    [SerializeField]
    private Transform m_chapterTabTable;

    [SerializeField]
    protected Transform m_PopupParent;

    [SerializeField]
    private GameObject tempLoadingObj;

    /// <summary>
    /// Mail id last read by CheckReward; GetReward_Coroutine deletes this mail. When it is empty
    /// there is nothing to claim.
    /// </summary>
    private string m_rewardMailId = string.Empty;
    /// <summary>
    /// Gem amount parsed from the reward mail. -1 marks no reward, and GetReward_Coroutine grants
    /// the amount only when it is above zero.
    /// </summary>
    private int m_rewardValue = -1;

    /// <summary>
    /// Starts as Week, the enum's first value, until a tab is clicked.
    /// </summary>
    RankingType m_currentShowType;
    private MainSceneManager m_mainSceneManager;

    void Start()
    {
        CreateTab();
    }

    /// <summary>
    /// Builds the children in the order tab, line, tab, so the tabs sit at child indices 0 and 2;
    /// OnTabClicked relies on this spacing. The Weekly tab starts active and reports 0, and the
    /// Best tab starts inactive and reports 1.
    /// </summary>
    protected void CreateTab()
    {
        ChapterTab tab = Instantiate(m_chapterTabPrefab, m_chapterTabTable, false).GetComponent<ChapterTab>();
        tab.SetText(STM.I.Trans("Weekly"));
        tab.ChangeText = false;
        tab.SetActive(true);
        tab.GetComponent<UIMessageEvent>().SetFunc(0, this.OnTabClicked);

        Instantiate(m_chapterTabLinePrefab, m_chapterTabTable, false);

        tab = Instantiate(m_chapterTabPrefab, m_chapterTabTable, false).GetComponent<ChapterTab>();
        tab.SetText(STM.I.Trans("Best"));
        tab.ChangeText = false;
        tab.SetActive(false);
        tab.GetComponent<UIMessageEvent>().SetFunc(1, this.OnTabClicked);

        m_chapterTabTable.GetComponent<UITable>().Reposition();
    }

    public void OnTabClicked(int idx)
    {
        m_currentShowType = (RankingType)idx;
        int childCount = m_chapterTabTable.childCount;

        int activeIdx = 0;

        // Steps by two to skip the line separator. activeIdx counts tabs, so with Sum selected
        // child 0 is deactivated and child 2 is activated.
        for (int i = 0; i < childCount; i += 2)
        {
            m_chapterTabTable.GetChild(i).GetComponent<ChapterTab>().ChangeActive((m_currentShowType == (RankingType)activeIdx), (m_currentShowType == (RankingType)activeIdx));
            activeIdx++;
        }

        SetRankingPanel(true);
    }

    public override void InitializeManager(MainSceneManager mainScene, System.Action initCallback)
    {
        m_mainSceneManager = mainScene;

        // Offline: the offline ranking view is shown directly, with no reward check.
        if (Net_ST.I.IsConnect() == false)
        {
            SetRankingPanel(true);
            tempLoadingObj.SetActive(false);
            if (initCallback != null)
            {
                initCallback.Invoke();
            }
        }
        else
        {
            // Online without a nickname: initialisation is finished first, then the manager leaves
            // for the main menu.
            if (string.IsNullOrEmpty(STD.I.m_myNick) == true)
            {
                if (initCallback != null)
                {
                    initCallback.Invoke();
                }

                mainScene.GotoMainPage();
                return;
            } 

            StartCoroutine(CheckReward(initCallback));
        }
    }

    protected void SetRankingPanel(bool isShowRankingPanel)
    {
        // The ranking panel and the reward panel are never active together.
        m_RankingPanel.SetActive(isShowRankingPanel);
        m_RewardPanel.SetActive(!isShowRankingPanel);

        bool isServerConnect = Net_ST.I.IsConnect();

        for (int i = 0; i < m_OnlineObjects.Count; i++)
        {
            m_OnlineObjects[i].SetActive(isServerConnect);
        }
        for (int i = 0; i < m_OfflineObjects.Count; i++)
        {
            m_OfflineObjects[i].SetActive(!isServerConnect);
        }

        if (isShowRankingPanel == true)
        {
            // Only the ranking view is refreshed here; the reward panel is filled by CheckReward.
            ShowRankingPanel(m_currentShowType);
        }
    }

    protected void ShowRankingPanel(RankingType type)
    {
        // Offline ranking always uses InitOffline and SetMode(false), whichever tab is selected.
        if (Net_ST.I.IsConnect() == false)
        {
            m_RankingPanel.GetComponent<ScriptPopupRanking>().InitOffline();
            m_RankingPanel.GetComponent<ScriptPopupRanking>().SetMode(false);
            return;
        }

        switch (type)
        {
            case RankingType.Week:
                // The weekly view reads the score_week key with SetMode(true); the total view
                // reads ranking_sumScore with SetMode(false).
                m_RankingPanel.GetComponent<ScriptPopupRanking>().Init("score_week");
                m_RankingPanel.GetComponent<ScriptPopupRanking>().SetMode(true);
                break;
            case RankingType.Sum:
                m_RankingPanel.GetComponent<ScriptPopupRanking>().Init("ranking_sumScore");
                m_RankingPanel.GetComponent<ScriptPopupRanking>().SetMode(false);
                break;
        }
    }
    
    /// <summary>
    /// Each pass reads the first mail of the list. An ordinary mail is fetched and deleted, and the
    /// loop repeats. A mail whose title equals the fixed marker string holds the reward and ends
    /// the coroutine with the reward panel shown. A network error, an empty mailbox, an empty id or
    /// a parse failure leaves the loop, clears m_rewardValue and loads the ranking view instead.
    /// initCallback is invoked on every exit.
    /// </summary>
    private IEnumerator CheckReward(System.Action initCallback)
    {
        tempLoadingObj.SetActive(true);

        while (true)
        {
            Net_ST.QueueObj _result = new Net_ST.QueueObj();
            Net_ST.I.Call_MailList(this, 0, 1);
            yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result, MSG_TYPE.MAIL_LIST));
            if (_result.IsError != MSG_COMMON_ERROR.NONE)
            {
                Debug.LogError("네트워크 에러 mList : " + _result.m_netType + "[" + _result.m_msg_sand + "]");
                break;
            }
            // The reply is read as tokens in this order: the total mail count, the first mail's
            // id, four skipped tokens, the title, and then the body used in the reward branch.
            int mail_allCount = int.Parse(_result.m_msg_receive.NextToken());
            if (mail_allCount <= 0)
            {
                break;
            }

            m_rewardMailId = _result.m_msg_receive.NextToken();
            if (string.IsNullOrEmpty(m_rewardMailId) == true)
            {
                break;
            }

            _result.m_msg_receive.Skip(4);
            string title = _result.m_msg_receive.NextToken();
            // 수신된 메일 먼저 지우기
            if (title != "$@#__Rank~Mail__!%&")
            {
                _result = new Net_ST.QueueObj();
                Net_ST.I.Call_MailGet(this, m_rewardMailId);
                yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result));
                if (_result.IsError != MSG_COMMON_ERROR.NONE)
                {
                    Debug.LogError("네트워크 에러 mGet : " + _result.m_netType + "[" + _result.m_msg_sand + "]");
                    break;
                }
                _result = new Net_ST.QueueObj();
                Net_ST.I.Call_MailDel(this, m_rewardMailId);
                yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result));
                if (_result.IsError != MSG_COMMON_ERROR.NONE)
                {
                    Debug.LogError("네트워크 에러 mList : " + _result.m_netType + "[" + _result.m_msg_sand + "]");
                    break;
                }
            }
            else
            {
                try
                {
                    string serverName = string.Empty;

                    // The body is a comma-separated list of name:value entries. After stray commas
                    // are trimmed, the list is reversed and the first non-empty entry is used, so
                    // the last entry in the mail wins. For example, ',a:10,b:25,' gives a:10 and
                    // b:25, and m_rewardValue becomes 25.
                    foreach (var r in _result.m_msg_receive.NextToken().Trim().Trim(',').Split(',').Reverse())
                    {
                        if (string.IsNullOrEmpty(r) == true)
                        {
                            continue;
                        }

                        Debug.Log(r.Trim());
                        serverName = r.Trim().Split(':')[0];
                        // A missing ':' or a non-numeric value throws here. The catch below logs
                        // it, and the coroutine falls back to the ranking view.
                        m_rewardValue = int.Parse(r.Trim().Split(':')[1]);

                        Debug.Log("ser : " + serverName + "|" + m_rewardValue);
                        break;
                    }

                    // 보상값이 500, 400, 300, ... 10, 5 이므로 등수 유추가 가능
                    string rank = string.Empty;
                    // An amount outside the listed values leaves rank empty, so the label ends
                    // with 'Rank : ' and nothing after it. For example, an amount of 45 shows
                    // No.7.
                    switch (m_rewardValue)
                    {
                        case 500:
                            rank = "No.1";
                            break;
                        case 400:
                            rank = "No.2";
                            break;
                        case 300:
                            rank = "No.3";
                            break;
                        case 200:
                            rank = "No.4";
                            break;
                        case 100:
                            rank = "No.5";
                            break;
                        case 50:
                            rank = "No.6";
                            break;
                        case 45:
                            rank = "No.7";
                            break;
                        case 40:
                            rank = "No.8";
                            break;
                        case 35:
                            rank = "No.9";
                            break;
                        case 30:
                            rank = "No.10";
                            break;
                        case 25:
                            rank = "In 11nd~10%";
                            break;
                        case 20:
                            rank = "In 11~30%";
                            break;
                        case 15:
                            rank = "In 31~50%";
                            break;
                        case 10:
                            rank = "In 51~70%";
                            break;
                        case 5:
                            rank = "In 70~100%";
                            break;
                        default:
                            break;
                    }
                    
                    m_RankingRewardText.text = STM.I.Trans("지난 랭킹 게임") + "\n\n" + "Score : " + PlayerInfo.RankingScore + "\nRank : " + rank;
                    m_RankingRewardVal.text = m_rewardValue.ToString();

                    // Shows the reward panel; the claim itself waits for GetRewardButtonClicked.
                    SetRankingPanel(false);

                    tempLoadingObj.SetActive(false);

                    if (initCallback != null)
                    {
                        initCallback.Invoke();
                    }

                    yield break;
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e.Message);
                }
                break;
            }
        }

        // Reaching this point means no reward will be shown, so the amount is cleared before the
        // ranking view loads.
        m_rewardValue = -1;

        GotoRankingPopup();
        tempLoadingObj.SetActive(false);

        if (initCallback != null)
        {
            initCallback.Invoke();
        }
    }

    public void GetRewardButtonClicked()
    {
        tempLoadingObj.SetActive(true);
        StartCoroutine(GetReward_Coroutine());
    }

    /// <summary>
    /// Runs three server steps in order: add the reward as gems, delete the reward mail, then read
    /// score_week. Each step is retried until it succeeds, and its eleventh failure aborts to the
    /// ranking view. The mail is deleted only after the gem grant succeeds, and the local gem count
    /// rises only on that success.
    /// </summary>
    private IEnumerator GetReward_Coroutine()
    {
        // No reward mail was recorded, so there is nothing to claim.
        if (string.IsNullOrEmpty(m_rewardMailId) == true)
        {
            GotoRankingPopup();
            tempLoadingObj.SetActive(false);
            yield break;
        }

        bool isBreakLoop = false;
        int breakCount = 0;

        Net_ST.QueueObj _result = new Net_ST.QueueObj();
        
        // 보상이 있을 경우, 수령처리

        if (m_rewardValue > 0)
        {
            _result = new Net_ST.QueueObj();
            while (isBreakLoop == false)
            {
                Net_ST.I.Call_PrivateValAdd(this, "gem", m_rewardValue);
                yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result));
                if (_result.IsError != MSG_COMMON_ERROR.NONE)
                {
                    Debug.LogError("네트워크 에러 pvAdd : " + _result.m_netType + "[" + _result.m_msg_sand + "]");
                    breakCount++;
                    if (breakCount > 10)
                    {
                        GotoRankingPopup();
                        tempLoadingObj.SetActive(false);
                        yield break;
                    }
                }
                else
                {
                    Net_ST.I.INVEN_GEM += m_rewardValue;
                    isBreakLoop = true;
                    // Cleared so that a later call cannot add the same amount a second time.
                    m_rewardValue = -1;
                }
            }

            // The loop flag and failure count are reset so the mail-deletion loop starts with its
            // own retry budget.
            isBreakLoop = false;
            breakCount = 0;
        }
        
        _result = new Net_ST.QueueObj();
        while (isBreakLoop == false)
        {
            Net_ST.I.Call_MailDel(this, m_rewardMailId);
            yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result));
            if (_result.IsError != MSG_COMMON_ERROR.NONE)
            {
                Debug.LogError("네트워크 에러 mGet : " + _result.m_netType + "[" + _result.m_msg_sand + "]");
                breakCount++;
                if (breakCount > 10)
                {
                    GotoRankingPopup();
                    tempLoadingObj.SetActive(false);
                    yield break;
                }
            }
            else
            {
                isBreakLoop = true;
            }
        }

        isBreakLoop = false;
        breakCount = 0;



        
        _result = new Net_ST.QueueObj();
        while (isBreakLoop == false)
        {
            Net_ST.I.Call_PrivateValGet(this, "score_week");
            yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result));
            if (_result.IsError != MSG_COMMON_ERROR.NONE)
            {
                Debug.LogError("네트워크 에러 mGet : " + _result.m_netType + "[" + _result.m_msg_sand + "]");
                breakCount++;
                if (breakCount > 10)
                {
                    GotoRankingPopup();
                    tempLoadingObj.SetActive(false);
                    yield break;
                }
            }
            else
            {
                string result = _result.m_msg_receive.NextToken();
                if (string.IsNullOrEmpty(result) == false)
                {
                    PlayerInfo.RankingScore = int.Parse(result);
                }
                else
                {
                    // An empty reply counts as a weekly score of zero here, while LoadRankingScore
                    // keeps the previous value in that case.
                    PlayerInfo.RankingScore = 0;
                }

                isBreakLoop = true;
            }
        }
        
        // Records the claim in the achievements locally, then saves the achievement data in a
        // separate coroutine that this one does not wait for.
        ScriptPopupAchievement.AddValue_NoSendServer(ScriptPopupAchievement.AchievementType.GetRankReward, 1);
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("achiev_info", ScriptPopupAchievement.ToJsonString());
        StartCoroutine(Net_ST.I.OFF_Save(_data, null, false));
        

        GotoRankingPopup();
        tempLoadingObj.SetActive(false);
    }

    public void GotoRankingPopup()
    {
        StartCoroutine(LoadRankingScore());
    }

    /// <summary>
    /// First pushes any pending offline ranking score to the server, then reads the current weekly
    /// score and shows the ranking panel.
    /// </summary>
    IEnumerator LoadRankingScore()
    {
        tempLoadingObj.SetActive(true);

        if (PlayerInfo.OfflineRankScore > 0)
        {
            // 오프라인 값의 경우 , cs_msg 로 문의처리를 해놓는다 저장의견
            // inbox는 갔는진 모르겠지만 그만큼 확인하기 어려우니까 -
            Net_ST.I.Call_PrivateValSet(this, "cs_msg", "sAD_Of : " + PlayerInfo.OfflineRankScore);
            // The total-score add runs only after the weekly add succeeds. OfflineRankScore is
            // cleared only when the error check below finds no error, so a failed push is tried
            // again on the next call.
            Net_ST.QueueObj resQue = new Net_ST.QueueObj();

            Net_ST.I.Call_PrivateValAdd(this, "score_week", PlayerInfo.OfflineRankScore);
            yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, resQue, MSG_TYPE.VALUE_ADD));
            if (resQue.IsError == MSG_COMMON_ERROR.NONE)
            {
                Net_ST.I.Call_PrivateValAdd(this, "ranking_sumScore", PlayerInfo.OfflineRankScore);
                yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, resQue, MSG_TYPE.VALUE_ADD));
            }
            if (resQue.IsError != MSG_COMMON_ERROR.NONE)
            {
                Debug.LogError("네트워크 에러 sAD : " + resQue.m_netType + "[" + resQue.m_msg_sand + "]");
            }
            else
            {
                PlayerInfo.OfflineRankScore = 0;
            }
        }


        Net_ST.QueueObj _result = new Net_ST.QueueObj();
        Net_ST.I.Call_PrivateValGet(this, "score_week");
        yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, _result, MSG_TYPE.VALUE_GET));
        if (_result.IsError != MSG_COMMON_ERROR.NONE)
        {
            Debug.LogError("네트워크 에러 sG : " + _result.m_netType + "[" + _result.m_msg_sand + "]");
        }

        // The token is read even after an error has been logged; an empty value leaves
        // PlayerInfo.RankingScore unchanged.
        string result = _result.m_msg_receive.NextToken();
        if (string.IsNullOrEmpty(result) == false)
        {
            PlayerInfo.RankingScore = int.Parse(result);
        }
        
        SetRankingPanel(true);

        tempLoadingObj.SetActive(false);
    }

    /// <summary>
    /// Implements MonoBehaviour_Event; it only logs the message type.
    /// </summary>
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        Debug.Log("CallBack: " + _msg_type);
    }

    public void StartGameButtonClicked()
    {
        StartCoroutine(StartRankGame());
    }

    IEnumerator StartRankGame()
    {
        LoadStage();

        SceneController.GetInstance().SwitchSceneWithEyeCatch(m_PopupParent, SceneController.SceneList.InGame);
        yield break;
    }

    /// <summary>
    /// Picks the ranking stage by walking InfoList and subtracting each entry's ScorePoint while
    /// the score still covers it; after the last entry the walk wraps to index 0. The online score
    /// is used when connected, and the offline score otherwise. For ScorePoints 100, 200 and 300
    /// with a score of 350: 350 minus 100 leaves 250, 250 minus 200 leaves 50, and 50 is below 300,
    /// so index 2 is chosen.
    /// </summary>
    public static void LoadStage()
    {
        int currentScore = Net_ST.I.IsConnect() ? PlayerInfo.RankingScore : PlayerInfo.OfflineRankScore;

        int idx = 0;

        while (true)
        {
            if (currentScore >= RankGameStageSelectInfoList.InfoList[idx].ScorePoint)
            {
                currentScore -= RankGameStageSelectInfoList.InfoList[idx].ScorePoint;
                idx++;
                if (idx >= RankGameStageSelectInfoList.InfoList.Count)
                {
                    idx = 0;
                }
            }
            else
            {
                break;
            }
        }

        GameInfo.CurrentPlayGameType = GameInfo.GamePlayType.Ranking;
        GameInfo.RankingStageClass = RankGameStageSelectInfoList.InfoList[idx].QuestClass;
        GameInfo.RankMapIndex = idx;
        // Fills GameInfo's base data and stage number with a random map of the chosen stage's
        // class.
        ChapterList.GetRandomMapDataByClassType(ChapterList.StringToChapterClass(GameInfo.RankingStageClass), out GameInfo.CurrentBaseData, out GameInfo.CurrentStageNum);
    }
    
    public override void GoBackButtonClicked()
    {
        m_mainSceneManager.GotoMainPage();
    }

    public void OpenLeaderBoardButtonClicked()
    {
        G.Platform.Game.ShowLeaderboardUi(GlobalDefine.LeaderBoard_Google);
    }

    public override void OpenStarShop()
    {
        m_mainSceneManager.OpenShopPopup();
    }

    /// <summary>
    /// Always consumes the back key by leaving for the main menu.
    /// </summary>
    public override bool OnBackKey()
    {
        GoBackButtonClicked();
        return true;
    }
}
