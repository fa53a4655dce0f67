/*
 * Drives a two-level picker: a paged grid of chapters grouped by class, and a paged grid of stages
 * for the chosen chapter. InitializeManager reads the static SelectSceneInfo indices to decide
 * which grid to build, runs the matching coroutine and then centers a page. Both builders reuse
 * page objects, buttons and banners cached by earlier runs. Each builder installs an onCenter
 * handler that parses the centered page's object name into the shared page index and then
 * refreshes arrows, tabs or page dots. Clicks flow into SelectSceneInfo and GameInfo, and then
 * into a stage rebuild, a scene switch or a purchase popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI.Extensions;
using System.Linq;
using System;
using PELNORO;
using PELNORO.SM;

/// <summary>
/// 선택창 관리 매니저
/// </summary>
public class SelectSceneManager : MainSceneManager.SubSceneManagerBase, MonoBehaviour_Event
{
    //챕터 존재 개수 계산
    private static int ChapterCount
    { get { return (PlayerInfo.DataVersion == 0) ? 10 : 20; } }
    //한 챕터당 스테이지 개수
    public static readonly int PageStageCount = 25;

    /// <summary>
    /// Holds the clear-count label. It is shown when the chapter grid is built and hidden when the
    /// stage grid is built, and Update repositions it every frame while chapters are shown.
    /// </summary>
    [SerializeField] private UITable m_ClearCountTextTable;
    /// <summary>
    /// Shows "cleared/total" text written by SetClearCountText, or the overall count over 10000 at
    /// start-up.
    /// </summary>
    [SerializeField] private UILabel m_ClearCountText;
    #region 상단 챕터이름 표시부 오브젝트
    /// <summary>
    /// Repositioned after the chapter name labels change in OnChapterClicked so the title row lays
    /// out again.
    /// </summary>
    [SerializeField] private UITable m_MapTitleTable;
    #endregion

    #region 배너 프리팹
    /// <summary>
    /// Instantiated once per full chapter page and once per full stage page. On stage pages it goes
    /// inside the middle fake button.
    /// </summary>
    [SerializeField] private GameObject m_GridBannerPrefab;
    #endregion

    #region 그리드 오브젝트
    [SerializeField]
    private GameObject m_chapterGridPrefab, m_chapterGridItemPrefab;
    /// <summary>
    /// New stage pages and button slots are created from these only when the grid lacks enough
    /// children, so they persist across chapters.
    /// </summary>
    [SerializeField]
    private GameObject m_stageGridPrefab, m_stageGridItemPrefab;
    /// <summary>
    /// Five of these form one banner row per full stage page.
    /// </summary>
    [SerializeField]
    private GameObject m_fakeStageBtnPrefab;

    /// <summary>
    /// Each child is a chapter page whose name must parse as its index. Child 0 is a scroll view
    /// whose child 0 is a table of ChapterButtons, and child 1 is a drag area. The parent holds the
    /// outer scroll view.
    /// </summary>
    [SerializeField]
    private UnityEngine.Transform m_chapterGridTF;
    /// <summary>
    /// Each child is a stage page named by its index, and child 1 holds the table of StageButtons
    /// plus the banner row.
    /// </summary>
    [SerializeField]
    private UnityEngine.Transform m_stageGridTF;

    /// <summary>
    /// Exactly one of this and m_stageListObj is active, as set by SetChapter_StageSelectScreen.
    /// </summary>
    [SerializeField]
    private GameObject m_chapterListObj;
    [SerializeField]
    private GameObject m_stageListObj;
    #endregion

    #region 보조버튼 오브젝트
    /// <summary>
    /// The arrow buttons are shown only when a page exists on that side of the current one.
    /// </summary>
    [SerializeField]
    private GameObject m_chapterLeftArrowBtn;
    [SerializeField]
    private GameObject m_chapterRightArrowBtn;

    [SerializeField]
    private GameObject m_stageLeftArrowBtn;
    [SerializeField]
    private GameObject m_stageRightArrowBtn;

    /// <summary>
    /// Children alternate tab and separator line, so tab k is child 2k.
    /// ActiveChapterSideArrowButtons depends on that layout.
    /// </summary>
    [SerializeField]
    private UITable m_chapterTabTable;
    /// <summary>
    /// Gets one dot per stage page, created together with the page.
    /// </summary>
    [SerializeField]
    private UIGrid m_stagePageDotGrid;
    #endregion

    #region 프리팹
    [SerializeField]
    private GameObject m_pageDotObjPrefab;
    #endregion

    #region 탭
    [SerializeField]
    private GameObject m_chapterTabPrefab;
    [SerializeField]
    private GameObject m_chapterTabLinePrefab;
    /// <summary>
    /// Counts the tabs created so far. It is never reset, so rebuilding the chapter grid adds no
    /// tabs.
    /// </summary>
    private int tabCount = 0;
    #endregion

    #region 그 외 오브젝트들
    /// <summary>
    /// Shows the chapter name up to its first space, and m_selectedChapterId shows the rest.
    /// </summary>
    [SerializeField]
    private UILabel m_selectedChapterText;

    [SerializeField]
    private UILabel m_selectedChapterId;

    /// <summary>
    /// Loading overlay, shown while a grid is built and left on when a stage starts.
    /// </summary>
    [SerializeField]
    private GameObject m_loadingObj;

    /// <summary>
    /// Parent for popups. OnBackKey acts only while it has no children.
    /// </summary>
    [SerializeField]
    private UnityEngine.Transform m_popupParent;

    [SerializeField]
    private GameObject m_shopPopup;

    [SerializeField]
    private UIScrollView m_subScrollObject;
    #endregion
    /// <summary>
    /// Hidden when the network is connected but the player has no nickname.
    /// </summary>
    [SerializeField]
    private GameObject m_gotoRankButton;
    /// <summary>
    /// Tells which grid is on screen. GoBackButtonClicked and Update branch on it.
    /// </summary>
    private SelectStatusType m_nowSelectType;
    private MainSceneManager m_mainSceneManager;
    /// <summary>
    /// Chapter buttons cached by page index, filled on the first build and reused afterwards.
    /// ActiveChapterSideArrowButtons refreshes the list of the centered page.
    /// </summary>
    private Dictionary<int, List<ChapterButton>> m_chapterButtonList = new Dictionary<int, List<ChapterButton>>();
    /// <summary>
    /// One banner per chapter page, indexed by page.
    /// </summary>
    private List<Transform> m_chapterBannerList = new List<Transform>();
    /// <summary>
    /// Per stage page, the five fake buttons of its banner row. Entry 2 carries the banner as its
    /// first child.
    /// </summary>
    private List<List<Transform>> m_stageBannerObjList = new List<List<Transform>>();

    /// <summary>
    /// Lets the chapter onCenter handler skip repeat notifications for the page already handled.
    /// </summary>
    private GameObject m_lastCenteredChapterObj = null;
    public enum SelectStatusType
    {
        ChapterSelect = 0,
        StageSelect,
    }

    /// <summary>
    /// Set to the most recently initialized instance in InitializeManager.
    /// </summary>
    public static SelectSceneManager fucxk;
    /// <summary>
    /// The stage grid is resumed only when both the chapter id and the stage page index are set,
    /// that is, not -1. Otherwise the chapter grid is built. initCallback runs when the build
    /// coroutine ends, while centering may still be waiting for its scroll view.
    /// </summary>
    public override void InitializeManager(MainSceneManager mainScene, System.Action initCallback)
    {
        fucxk = this;
        m_mainSceneManager = mainScene;
        // The overall total is fixed at 10000 here and in SetClearCountText case -1.
        m_ClearCountText.text = PlayerInfo.AllClearCount + "/10000";
        m_gotoRankButton.SetActive(true);
        if (Net_ST.I.IsConnect() && string.IsNullOrEmpty(STD.I.m_myNick))
            m_gotoRankButton.SetActive(false);

        if (SelectSceneInfo.CurrentChapterId != -1 
            && SelectSceneInfo.CurrentStagePageIndex != -1)
        {
            m_nowSelectType = SelectStatusType.StageSelect;
            StartCoroutine(InitStageButtonList(() => 
            {
                SetChapter_StageSelectScreen(false);
                // InitStageButtonList overwrites CurrentStagePageIndex from the clear count before
                // this callback runs, so the page centered here comes from that value and not from
                // the stored one.
                StartCoroutine(WaitInitAndSetCenter(m_stageGridTF.GetComponent<UICenterOnChild>(), m_stageGridTF.GetChild(SelectSceneInfo.CurrentStagePageIndex)));
                ActiveStageSideArrowButtons();

                if (initCallback != null)
                {
                    initCallback();
                }
            }));
        }
        else
        {
            m_nowSelectType = SelectStatusType.ChapterSelect;
            StartCoroutine(InitChapterButtonList(() =>
            {
                SetChapter_StageSelectScreen(true);
                // InitChapterButtonList turns an index of -1 into 0 before the callback, so
                // GetChild always receives a valid page.
                StartCoroutine(WaitInitAndSetCenter(m_chapterGridTF.GetComponent<UICenterOnChild>(), m_chapterGridTF.GetChild(SelectSceneInfo.CurrentChapterPageIndex)));
                ActiveChapterSideArrowButtons();

                if (initCallback != null)
                {
                    initCallback();
                }
            }));
        }
    }
    #region 챕터 리스트 초기화

    /// <summary>
    /// 챕터 버튼 리스트를 초기화한다.
    /// </summary>
    /// <param name="callback">초기화가 끝나고 불릴 콜백</param>
    /// <returns></returns>
    private IEnumerator InitChapterButtonList(Action callback)
    {
        m_loadingObj.SetActive(true);

        // Chapters are laid out in ascending id order, ChapterCount to a page.
        List<int> chapterIdList = ChapterList.GetChapterIdList();
        chapterIdList.Sort();

        int chapterCount = chapterIdList.Count;
        // Skips a frame so the loading overlay is drawn before the heavy work.
        yield return null;

        // firstGridCount is the page index and secondGridCount is the slot within the page. Both
        // advance together as chapters are placed.
        int firstGridCount = 0; // 첫번째 그리드 갯수 수정할 변수
        int secondGridCount = 0; // 두번째 그리드 갯수 수정할 변수
        // A value of -1 means no chapter on this page is unfinished yet. The value is reset for
        // each page.
        int lastUncleardChapterIndex = -1; // 이 챕터를 플레이하지 아마 한 유저를 위해 마지막 클리어 챕터 인덱스를 가진다.

        for (int i = 0; i < chapterCount; i++)
        {
            // A new tab is made only while tabCount is at or below the current group index.
            // tabCount lives as long as this manager and its tab table, so later rebuilds (going
            // back from stage select) do not create duplicate tabs.
            if (tabCount <= firstGridCount)
            {
                // A separator goes before every tab but the first, which produces the alternating
                // tab and line children.
                if (firstGridCount > 0)
                {
                    var tabTemp = Instantiate(m_chapterTabLinePrefab, m_chapterTabTable.transform, false);
                }

                var tabInstance = Instantiate(m_chapterTabPrefab, m_chapterTabTable.transform, false).GetComponent<ChapterTab>();
                // Drops the first six characters of the class name, so that name must be at least
                // six characters long or Remove throws.
                tabInstance.SetText(ChapterList.ChapterClassToString(ChapterList.GetChapter(chapterIdList[i]).ChapterClass).Remove(0, 6));
                tabInstance.SetActive(firstGridCount == 0, true);
                // The tab's event passes its page index to ChapterTabClicked.
                tabInstance.GetComponent<UIMessageEvent>().SetFunc(firstGridCount, ChapterTabClicked);
                tabCount++;
            }

            // Chapter pages are not instantiated here, so m_chapterGridTF must already have a
            // child for every page.
            Transform firstTransform = m_chapterGridTF.GetChild(firstGridCount);
            ChapterButton temp = null;

            // A cached button is used when one exists for this slot. Otherwise the button is taken
            // from the page's table and added to the cache, so later builds do not look up
            // children that the banner has shifted.
            if (m_chapterButtonList.ContainsKey(firstGridCount))
            {
                if (secondGridCount < m_chapterButtonList[firstGridCount].Count)
                    temp = m_chapterButtonList[firstGridCount][secondGridCount];
            }
            else
            {
                m_chapterButtonList.Add(firstGridCount, new List<ChapterButton>());
            }
            if (temp == null)
            {
                temp = firstTransform.GetChild(0).GetChild(0).GetChild(secondGridCount).GetComponent<ChapterButton>();
                m_chapterButtonList[firstGridCount].Add(temp);
            }

            temp.InitializeChapterButton(chapterIdList[i], OnChapterClicked, chapterIdList[i], m_subScrollObject);
            temp.gameObject.SetActive(true);

            // Dragging a button scrolls both the page's own scroll view and the outer page scroll
            // view.
            UIDragScrollView tempDragScroll = temp.GetComponent<UIDragScrollView>();
            tempDragScroll.scrollBoth = true;
            tempDragScroll.scrollView = firstTransform.GetChild(0).GetComponent<UIScrollView>();
            tempDragScroll.subScrollView = m_chapterGridTF.parent.GetComponent<UIScrollView>();

            // Records the slot of the first chapter on the page whose clear count is below its
            // stage count.
            if(lastUncleardChapterIndex == -1)
            {
                int currentCleardStageCount = PlayerInfo.GetClearCount(chapterIdList[i]);
                if(currentCleardStageCount < ChapterList.GetChapter(chapterIdList[i]).AllStageCount)
                {
                    lastUncleardChapterIndex = secondGridCount;
                }
            }

            secondGridCount++;

            // When a page fills, its banner is placed and the counters move to the next page. For
            // example, with ChapterCount 10 and 25 chapters, pages 0 and 1 fill and get banners,
            // while page 2 holds five chapters and gets none. Three tabs are made.
            if (secondGridCount >= ChapterCount)
            {
                // When every chapter on the page is fully cleared, the banner goes first.
                if(lastUncleardChapterIndex == -1)
                {
                    lastUncleardChapterIndex = 0;
                }

                // The banner is created on the first build and reused later. The sibling index
                // puts it before the first unfinished chapter, so with slots 0 to 3 cleared and
                // slot 4 not cleared it lands at index 4.
                Transform bannerTemp = null;
                if(m_chapterBannerList.Count <= firstGridCount)
                {
                    bannerTemp = Instantiate(m_GridBannerPrefab, firstTransform.GetChild(0).GetChild(0), false).transform;
                    m_chapterBannerList.Add(bannerTemp);
                }
                else
                {
                    bannerTemp = m_chapterBannerList[firstGridCount];
                }

                if(bannerTemp != null)
                    bannerTemp.SetSiblingIndex(lastUncleardChapterIndex);

                secondGridCount = 0;
                lastUncleardChapterIndex = -1;
                firstGridCount++;
            }

            // firstTransform still points at the page just filled even after firstGridCount
            // advances, so this setup and Reposition apply to that page on every pass.
            UIDragScrollView tempScroll = firstTransform.GetChild(1).GetComponent<UIDragScrollView>();
            tempScroll.scrollBoth = true;
            tempScroll.scrollView = firstTransform.GetChild(0).GetComponent<UIScrollView>();
            tempScroll.subScrollView = m_chapterGridTF.parent.GetComponent<UIScrollView>();
            firstTransform.GetChild(0).GetChild(0).GetComponent<UITable>().Reposition();
        }
        // Waits a frame after activating buttons before the grid and tab table reposition.
        yield return null;
        m_chapterGridTF.GetComponent<UIGrid>().Reposition();
        m_chapterTabTable.Reposition();
        m_ClearCountTextTable.gameObject.SetActive(true);
        if (SelectSceneInfo.CurrentChapterPageIndex == -1)
            SelectSceneInfo.CurrentChapterPageIndex = 0;
        ActiveChapterSideArrowButtons();

        // This handler replaces the one of the previous rebuild. The last-centered check makes
        // repeat calls for the same object return early.
        m_chapterGridTF.GetComponent<UICenterOnChild>().onCenter = (GameObject centeredObject) =>
        {
            // 같은 객체가 들어오는거면 그냥 리턴
            if (m_lastCenteredChapterObj == centeredObject)
                return;
            m_lastCenteredChapterObj = centeredObject;

            // The page object's name must be an integer. TryParse writes straight into the shared
            // index and leaves 0 on failure.
            if (Int32.TryParse(centeredObject.name, out SelectSceneInfo.CurrentChapterPageIndex) == true)
            {
                ActiveChapterSideArrowButtons();
            }
            else
            {
                Debug.LogError("currentPageError!");
            }
        };

        yield return null;
        // Forces a collection after the build while the loading overlay is still up.
        System.GC.Collect();
        m_loadingObj.SetActive(false);
        if (callback != null)
            callback();
    }

    /// <summary>
    /// 객체 리포지션이 완료된 후 해당 위치로 센터 설정
    /// </summary>
    /// <param name="targetScript">적용시킬 센터 스크립트</param>
    /// <param name="targetObj">센터로 설정될 객체</param>
    /// <returns></returns>
    private IEnumerator WaitInitAndSetCenter(UICenterOnChild targetScript, Transform targetObj)
    {
        // Polls each frame until the center script has its scroll view, because CenterOn needs
        // one.
        while (!targetScript.HasScrollView)
        {
            yield return null;
        }
        targetScript.CenterOn(targetObj);
    }

    /// <summary>
    /// 챕터 선택 스크린의 화살표 버튼 활성화 / 비활성화
    /// </summary>
    public void ActiveChapterSideArrowButtons()
    {
        // For example, with three chapter pages and index 2, only the left arrow shows.
        m_chapterLeftArrowBtn.SetActive(SelectSceneInfo.CurrentChapterPageIndex > 0);
        m_chapterRightArrowBtn.SetActive(SelectSceneInfo.CurrentChapterPageIndex < m_chapterGridTF.childCount - 1);

        if(m_chapterButtonList.ContainsKey(SelectSceneInfo.CurrentChapterPageIndex))
        {
            m_chapterButtonList[SelectSceneInfo.CurrentChapterPageIndex].ForEach((button) =>
            {
                button.RefreshString();
            });
        }

        // The page index doubles as the class index, mapped to class types in SetClearCountText.
        SetClearCountText(SelectSceneInfo.CurrentChapterPageIndex);

        // Stops any fade still running so that two fades do not both write the background index.
        if (m_changeBGCoroutine != null)
            StopCoroutine(m_changeBGCoroutine);
        m_changeBGCoroutine = StartCoroutine(ChangeBackGround(SelectSceneInfo.CurrentChapterPageIndex));

        // 탭 버튼 초기화
        var tabTransform = m_chapterTabTable.transform;
        int tabChildCount = tabTransform.childCount;
        int actualTabIndex = 0;
        // Steps by two to skip separator lines, while actualTabIndex counts tabs only. With three
        // tabs there are five children, i takes 0, 2 and 4, and only the tab at 4 is flagged as
        // last.
        for (int i = 0; i < tabChildCount; i += 2, actualTabIndex++)
        {
            tabTransform.GetChild(i).GetComponent<ChapterTab>().ChangeActive(actualTabIndex == SelectSceneInfo.CurrentChapterPageIndex, i + 1 == tabChildCount);
        }
    }

    /// <summary>
    /// -1 gives the overall count over 10000. Values 0 to 3 sum the clear counts and stage counts
    /// of one chapter class, with negative clear counts adding nothing. Any other value prints 0/0.
    /// </summary>
    public void SetClearCountText(int classNum = -1)
    {
        int clearCount = 0, allCount = 0;

        switch (classNum)
        {
            case -1:
                clearCount = PlayerInfo.AllClearCount;
                allCount = 10000;
                break;
            case 0:
                foreach (ChapterList.Chapter chapterData in ChapterList.GetChapterByClassType(ChapterClassType.Basic))
                {
                    var tempCount = PlayerInfo.GetClearCount(chapterData.Id);
                    clearCount += tempCount >= 0 ? tempCount : 0;
                    allCount += chapterData.AllStageCount;
                }
                break;
            case 1:
                foreach (ChapterList.Chapter chapterData in ChapterList.GetChapterByClassType(ChapterClassType.Difficult))
                {
                    var tempCount = PlayerInfo.GetClearCount(chapterData.Id);
                    clearCount += tempCount >= 0 ? tempCount : 0;
                    allCount += chapterData.AllStageCount;
                }
                break;
            case 2:
                foreach (ChapterList.Chapter chapterData in ChapterList.GetChapterByClassType(ChapterClassType.Expert))
                {
                    var tempCount = PlayerInfo.GetClearCount(chapterData.Id);
                    clearCount += tempCount >= 0 ? tempCount : 0;
                    allCount += chapterData.AllStageCount;
                }
                break;
            case 3:
                foreach (ChapterList.Chapter chapterData in ChapterList.GetChapterByClassType(ChapterClassType.Challenge))
                {
                    var tempCount = PlayerInfo.GetClearCount(chapterData.Id);
                    clearCount += tempCount >= 0 ? tempCount : 0;
                    allCount += chapterData.AllStageCount;
                }
                break;
        }
        m_ClearCountText.text = clearCount + "/" + allCount;
    }
    #endregion

    #region 스테이지 버튼 리스트 초기화
    /// <summary>
    /// 스테이지 버튼 리스트를 정리해주는 함수
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    private IEnumerator InitStageButtonList(Action callback)
    {
        m_loadingObj.SetActive(true);
        ChapterList.Chapter chapterInfo = ChapterList.GetChapter(SelectSceneInfo.CurrentChapterId);
        // The stage at zero-based index i is cleared when i is less than this value and playable
        // when i equals it.
        int clearCount = PlayerInfo.GetClearCount(SelectSceneInfo.CurrentChapterId);

        int firstGridIndex = 0; // 첫번째 그리드 갯수 수정할 변수
        int secondGridIndex = 0; // 두번째 그리드 갯수 수정할 변수

        // 찾아낸 인덱스는 도넛 계산을 하므로 클리어카운트를 5로 나눠줌
        // 이 값은 도넛이 들어갈 인덱스에 저장.
        int bannerInsertItemIndex = (clearCount + 1) % PageStageCount / 5;

        // 모든 배너객체를 안들어가게 빼 놓는다...
        for (int i = 0; i < m_stageBannerObjList.Count; i++)
        {
            var targetObj = m_stageBannerObjList[i][2].GetChild(0);
            targetObj.gameObject.SetActive(false);

            for (int j = 0; j < 5; j++)
            {
                m_stageBannerObjList[i][j].SetParent(null, true);
            }
        }



        for (int i = 0; i < chapterInfo.AllStageCount; i++)
        {
            // Pages are created lazily and named by index for the onCenter parse, each with its
            // page dot.
            if (m_stageGridTF.childCount <= firstGridIndex)
            {
                var go = Instantiate(m_stageGridPrefab, m_stageGridTF, false);

                go.name = firstGridIndex.ToString();
                Instantiate(m_pageDotObjPrefab, m_stagePageDotGrid.transform, false);
            }

            var firstTransform = m_stageGridTF.GetChild(firstGridIndex);
            if (firstTransform.GetChild(1).childCount <= secondGridIndex)
            {
                var stageGridItemInstance = Instantiate(m_stageGridItemPrefab, firstTransform.GetChild(1), false);
            }
            var targetButtonScript = firstTransform.GetChild(1).GetChild(secondGridIndex).GetComponent<StageButton>();

            var stageState = StageButton.StageOpenState.Locked;
            var stageType = StageButton.StageType.Normal;

            if (i < clearCount)
            {
                stageState = StageButton.StageOpenState.Cleard;
            }
            // 현재 넣어지는 인덱스가 클리어한 스테이지 + 1인덱스와 동일할 경우
            else if (i == clearCount)
            {
                stageState = StageButton.StageOpenState.Normal;
            }

            // 현재 스테이지가 마지막 스테이지일 경우
            if (i + 1 == chapterInfo.AllStageCount)
            {
                stageType = StageButton.StageType.Final;
            }
            else if ((i + 1) % PageStageCount == 0)
            {
                stageType = StageButton.StageType.Gift;
            }

            // The button shows the one-based stage number and passes the zero-based index to
            // OnStageClicked.
            targetButtonScript.InitializeStageButton(SelectSceneInfo.CurrentChapterId
                , i + 1, stageState, stageType, OnStageClicked, i);

            // 마지막 클리어 스테이지일 경우 보상 표시
            if (stageType == StageButton.StageType.Final)
            {
                targetButtonScript.SetStageRewardText(chapterInfo.ChapterClearReward);
            }

            // 인덱스 추가
            secondGridIndex++;

            // Only full pages receive a banner row. The row is built once per page, with its
            // banner hidden until layout finishes.
            if (secondGridIndex >= PageStageCount)
            {
                if(m_stageBannerObjList.Count <= firstGridIndex)
                {
                    List<Transform> fakeStageObject = new List<Transform>();
                    for (int j = 0; j < 5; j++)
                    {
                        fakeStageObject.Add(Instantiate(m_fakeStageBtnPrefab, firstTransform.GetChild(1), false).transform);
                    }
                    var bannerTemp = Instantiate(m_GridBannerPrefab, fakeStageObject[2], false).GetComponent<WidgetMoreGameAd>();
                    bannerTemp.gameObject.SetActive(false);

                    m_stageBannerObjList.Add(fakeStageObject);
                }
                    

                // Each fake button is inserted at the same sibling index, so the five end up in
                // reverse order. The middle one, which holds the banner, stays in the center.
                for (int k = 0; k < 5; k++)
                {
                    var targetTemp = m_stageBannerObjList[firstGridIndex][k];
                    targetTemp.SetParent(firstTransform.GetChild(1), true);
                    targetTemp.SetSiblingIndex(bannerInsertItemIndex * 5);
                }


                secondGridIndex = 0;
                firstGridIndex++;
            }
        }


        yield return null;
        m_stageGridTF.GetComponent<UIGrid>().Reposition();
        m_stagePageDotGrid.Reposition();
        // The chapter clear-count table is hidden while stages are shown.
        m_ClearCountTextTable.gameObject.SetActive(false);
        ActiveStageSideArrowButtons();

        m_stageGridTF.GetComponent<UICenterOnChild>().BlockStartReposition();
        m_stageGridTF.GetComponent<UICenterOnChild>().onCenter = (GameObject centeredObject) =>
        {
            // Parses the page name into the shared stage page index in the same way as the chapter
            // handler, with 0 on failure.
            if (Int32.TryParse(centeredObject.name, out SelectSceneInfo.CurrentStagePageIndex) == true)
            {
                ActiveStageSideArrowButtons();
            }
            else
            {
                Debug.LogError("currentPageError!");
            }
        };

        yield return null;
        System.GC.Collect();
        m_loadingObj.SetActive(false);
        // Centers on the page holding the next stage. This uses GameInfo.CurrentChapter, so it
        // must match CurrentChapterId. A clear count of 30 gives page 1, and a count of 125 gives
        // 5, which is then lowered to 4.
        SelectSceneInfo.CurrentStagePageIndex = PlayerInfo.GetClearCount(GameInfo.CurrentChapter.Id) / PageStageCount;
        // 클리어 카운트의 몫이 갯수는 아님..이므로 다시 한번확인.
        if (PlayerInfo.GetClearCount(GameInfo.CurrentChapter.Id) >= PageStageCount * 5)
            SelectSceneInfo.CurrentStagePageIndex--;
        // The callback runs before the final layout frame below.
        if (callback != null)
            callback();

        // 바로 레이아웃 재정렬이 되지 않으므로, 한프레임 Skip
        yield return null;
        // Runs after one more frame so the tables lay out with the reinserted rows before the
        // banners appear.
        for (int i = 0; i < m_stageBannerObjList.Count; i++)
        {
            m_stageGridTF.GetChild(i).GetChild(1).GetComponent<UITable>().Reposition();
            var targetObj = m_stageBannerObjList[i][2].GetChild(0);
            targetObj.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 스테이지 선택 스크린의 화살표 버튼 활성화 / 비활성화
    /// </summary>
    public void ActiveStageSideArrowButtons()
    {
        // Also recolors the page dots so that only the current page's dot uses the active color.
        m_stageLeftArrowBtn.SetActive(SelectSceneInfo.CurrentStagePageIndex > 0);
        m_stageRightArrowBtn.SetActive(SelectSceneInfo.CurrentStagePageIndex < m_stageGridTF.childCount - 1);

        Transform pageDotRootTransform = m_stagePageDotGrid.transform;
        int pagedotCount = pageDotRootTransform.childCount;
        for (int i = 0; i < pagedotCount; i++)
        {
            pageDotRootTransform.GetChild(i).GetComponent<UISprite>().color =
                i == SelectSceneInfo.CurrentStagePageIndex
                ? GlobalDefine.PageDot_Active
                : GlobalDefine.PageDot_Deactive;
        }
    }
    #endregion

    #region 챕터 선택 스크린 설정
    /// <summary>
    /// 화면상에 챕터 선택이 먼저인지, 스테이지 선택이 먼저인지를 설정
    /// </summary>
    /// <param name="isSelectingChapter"></param>
    public void SetChapter_StageSelectScreen(bool isSelectingChapter)
    {
        // Toggles exactly one of the two grids.
        m_chapterListObj.SetActive(isSelectingChapter);
        m_stageListObj.SetActive(!isSelectingChapter);
    }
    #endregion

    #region 버튼 클릭시 델리게이트
    /// <summary>
    /// 챕터 버튼을 클릭했을 시 호출될 메서드
    /// </summary>
    /// <param name="btn">클릭된 챕터 버튼의 인스턴스</param>
    public void OnChapterClicked(ChapterButton btn)
    {
        // m_Index holds the chapter id that InitStageButtonList and the purchase flow use.
        ChapterList.Chapter currentinfo = ChapterList.GetChapter(btn.m_Index);

        if (currentinfo.IsChapterOpen)
        {
            SelectSceneInfo.CurrentChapterId = btn.m_Index;
            GameInfo.CurrentChapter = currentinfo;
            m_nowSelectType = SelectStatusType.StageSelect;

            var chapterNameTokens = currentinfo.ChapterName;
            // ChapterName must contain a space, or Substring receives a length of -1 and throws.
            // For "A B C", the labels show "A" and "B C".
            var chapterName = chapterNameTokens.Substring(0, chapterNameTokens.IndexOf(" "));
            m_selectedChapterText.text = chapterName;
            m_selectedChapterText.gameObject.SetActive(true);
            m_MapTitleTable.Reposition();

            // ["에피소드 n", "단계명"] 형식으로 챕터 이름 저장
            if (chapterNameTokens.Length >= chapterNameTokens.IndexOf(" ") + 1)
            {
                var chapterGroup = chapterNameTokens.Substring(chapterNameTokens.IndexOf(" ") + 1);
                m_selectedChapterId.text = chapterGroup;
                m_selectedChapterId.gameObject.SetActive(true);
            }

            // Builds the stage grid, then centers using the same clear-count rule as
            // InitStageButtonList.
            StartCoroutine(InitStageButtonList(() =>
            {
                SetChapter_StageSelectScreen(false);
                SelectSceneInfo.CurrentStagePageIndex = PlayerInfo.GetClearCount(currentinfo.Id) / PageStageCount;
                // 클리어 카운트의 몫이 갯수는 아님..이므로 다시 한번확인.
                if (PlayerInfo.GetClearCount(currentinfo.Id) >= PageStageCount * 5)
                    SelectSceneInfo.CurrentStagePageIndex--;
                StartCoroutine(WaitInitAndSetCenter(m_stageGridTF.GetComponent<UICenterOnChild>(), m_stageGridTF.GetChild(SelectSceneInfo.CurrentStagePageIndex)));
            }));
        }
        else
        {
            // A locked chapter offers a purchase only when OpenType is 2. Other locked chapters
            // ignore the click.
            if (currentinfo.OpenType == 2)
            {
                ChapterBuyPopup.OpenChapterBuyPopup(this.m_popupParent, currentinfo.ChapterName, currentinfo.OpenPrice, (result) =>
                {
                    if (result == true)
                    {
                        // The gem balance is checked again after confirmation. The reduced balance
                        // and the serialized player info are saved together, and the success popup
                        // shows from the save callback.
                        if (Net_ST.I.INVEN_GEM >= currentinfo.OpenPrice)
                        {
                            m_loadingObj.SetActive(true);
                            PlayerInfo.SetClearCount(btn.m_Index, 0);

                            Dictionary<string, string> saveDict = new Dictionary<string, string>();
                            saveDict.Add("gem", (Net_ST.I.INVEN_GEM - currentinfo.OpenPrice).ToString());
                            saveDict.Add("chapter_info", PlayerInfo.ToJsonString());
                            StartCoroutine(Net_ST.I.OFF_Save(saveDict, () =>
                            {
                                STM.I.PopupOk(this, this.m_popupParent.transform, STM.I.Trans("패키지 구매"), STM.I.Trans("성공"), null, null);
                            }, false));

                            // The button updates and the overlay hides right after the save
                            // coroutine starts, not after it finishes.
                            btn.UpdateButton(btn.m_Index);
                            m_loadingObj.SetActive(false);
                        }
                        else
                        {
                            // Choosing yes sends the listed key to CallBack, which opens the shop
                            // popup.
                            STM.I.PopupYesNo(this, this.m_popupParent.transform, STM.I.Trans("별 부족"), STM.I.Trans("상점으로 이동하시겠습니까?"), "CallBack", "ok_상점이동", null, null);
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// 스테이지 버튼을 클릭했을 시 호출될 메서드
    /// </summary>
    /// <param name="param">클릭한 스테이지 인덱스</param>
    public void OnStageClicked(int param)
    {
        // param is zero-based. Any index up to the clear count is allowed, meaning the cleared
        // stages and the next one. With a clear count of 3, indices 0 to 3 play, and index 3 is
        // stage number 4.
        if (param <= PlayerInfo.GetClearCount(GameInfo.CurrentChapter.Id))
        {
            m_loadingObj.SetActive(true);

            GameInfo.CurrentPlayGameType = GameInfo.GamePlayType.NormalGame;
            GameInfo.CurrentStageNum = param + 1;
            GameInfo.CurrentBaseData = GameInfo.CurrentChapter.GetMapData(param);

            SceneController.GetInstance().SwitchSceneWithEyeCatch(this.m_popupParent, SceneController.SceneList.InGame);
        }
    }

    public void LeftArrowClicked()
    {
        ArrowClicked(true);
    }

    public void RightArrowClicked()
    {
        ArrowClicked(false);
    }

    /// <summary>
    /// A chapter id of -1 means the chapter grid is active, so the chapter page index moves.
    /// Otherwise the stage page index moves. Both stay within the grid's page count.
    /// </summary>
    public void ArrowClicked(bool isLeft)
    {
        if (SelectSceneInfo.CurrentChapterId == -1)
        {
            if (isLeft == true && SelectSceneInfo.CurrentChapterPageIndex > 0)
            {
                SelectSceneInfo.CurrentChapterPageIndex--;
            }
            else if (isLeft == false && SelectSceneInfo.CurrentChapterPageIndex < m_chapterGridTF.childCount - 1)
            {
                SelectSceneInfo.CurrentChapterPageIndex++;
            }
        }
        else
        {
            if (isLeft == true && SelectSceneInfo.CurrentStagePageIndex > 0)
            {
                SelectSceneInfo.CurrentStagePageIndex--;
            }
            else if (isLeft == false && SelectSceneInfo.CurrentStagePageIndex < m_stageGridTF.childCount - 1)
            {
                SelectSceneInfo.CurrentStagePageIndex++;
            }
        }

        // Passing -1 centers on the index just updated. The onCenter handler then parses the same
        // index again.
        SetCenterOn(SelectSceneInfo.CurrentChapterId == -1, -1);
    }

    /// <summary>
    /// An index of -1 keeps the stored page. Any other value replaces it before centering.
    /// </summary>
    protected void SetCenterOn(bool isSetChapter, int index)
    {
        if (isSetChapter == true)
        {
            if (index != -1)
                SelectSceneInfo.CurrentChapterPageIndex = index;
            m_chapterGridTF.GetComponent<UICenterOnChild>().CenterOn(m_chapterGridTF.GetChild(SelectSceneInfo.CurrentChapterPageIndex));
        }
        else
        {
            if (index != -1)
                SelectSceneInfo.CurrentStagePageIndex = index;
            m_stageGridTF.GetComponent<UICenterOnChild>().CenterOn(m_stageGridTF.GetChild(SelectSceneInfo.CurrentStagePageIndex));
        }
    }

    /// <summary>
    /// The tab's index equals its chapter page index.
    /// </summary>
    public void ChapterTabClicked(int index)
    {
        SetCenterOn(true, index);
    }

    /// <summary>
    /// 뒤로가기 버튼이 클릭되었을 때 호출될 메서드
    /// </summary>
    public override void GoBackButtonClicked()
    {
        // Clearing the chapter id puts the arrows back in chapter mode. m_nowSelectType changes
        // only when the rebuild finishes, so Update stays in stage mode until then.
        if (m_nowSelectType == SelectStatusType.StageSelect)
        {
            SelectSceneInfo.CurrentChapterId = -1;
            StartCoroutine(InitChapterButtonList(() =>
            {
                m_nowSelectType = SelectStatusType.ChapterSelect;
                SetChapter_StageSelectScreen(true);
            }));
        }
        else
        {
            m_mainSceneManager.GotoMainPage();
        }
    }
    #endregion

    #region 로딩 오브젝트 바깥에서 지울때
    /// <summary>
    /// 外部 메인씬에서 Load객체를 제거하기 위한 함수
    /// </summary>
    public void StopLoading()
    {
        m_loadingObj.SetActive(false);
    }
    #endregion

    #region 업데이트
    private void Update()
    {
        // Runs only while the selection scene is on the chapter and stage picker.
        if (SelectSceneInfo.CurrentSelectType != SelectSceneInfo.SelectType.SelectChapterStage)
            return;

        // In stage select, the background index comes from the chapter id. With ChapterCount 10,
        // id 13 gives 12 / 10 = 1.
        if (m_nowSelectType == SelectStatusType.ChapterSelect)
        {
            m_ClearCountTextTable.Reposition();
        }
        else if (m_nowSelectType == SelectStatusType.StageSelect)
        {
            // The chapter's class (ids start at 1, ChapterCount a class) selects the background.
            // This is set every frame while in stage select.
            m_mainSceneManager.m_BackGroundObject.SetBackground((SelectSceneInfo.CurrentChapterId - 1) / ChapterCount);
        }
    }

    #endregion

    private Coroutine m_changeBGCoroutine = null;
    /// <summary>
    /// 배경 변경 코루틴
    /// </summary>
    /// <param name="idx"></param>
    /// <returns></returns>
    private IEnumerator ChangeBackGround(int idx)
    {
        // The new index is stored at once, so a fade started later blends from this target.
        int lastBGIdx = SceneMain.m_BackgroundIndex;
        SceneMain.m_BackgroundIndex = idx;
        float nowTime = 0f;
        float targetTime = .33f;// 다 흘러가는 시간
        // Blends over 0.33 seconds with ratio nowTime / targetTime, so after 0.11 seconds the
        // blend is one third. The loop exits before reaching 1, and SetBackground below finishes
        // the change.
        while (nowTime < targetTime)
        {
            nowTime += Time.deltaTime;
            if (nowTime >= targetTime)
            {
                break;
            }
            m_mainSceneManager.m_BackGroundObject.ChangeValueBackground(lastBGIdx, idx, nowTime / targetTime);
            yield return null;
        }
        m_mainSceneManager.m_BackGroundObject.SetBackground(SceneMain.m_BackgroundIndex);
        // Clearing the handle lets ActiveChapterSideArrowButtons know no fade is running.
        m_changeBGCoroutine = null;
    }
    /// <summary>
    /// 월드랭킹 게임으로 넘어가는 함수
    /// </summary>
    public void GoToRankGame()
    {
        // Resetting all three indices to -1 makes the picker start on page 0 of the chapter grid
        // when it is opened again.
        SelectSceneInfo.CurrentChapterPageIndex = -1;
        SelectSceneInfo.CurrentChapterId = -1;
        SelectSceneInfo.CurrentStagePageIndex = -1;
        SelectSceneInfo.CurrentSelectType = SelectSceneInfo.SelectType.Ranking;
        
        SceneController.GetInstance().SwitchSceneWithEyeCatch(this.m_popupParent, SceneController.SceneList.Selection);
    }

    public override void OpenStarShop()
    {
        m_mainSceneManager.OpenShopPopup();
    }

    /// <summary>
    /// Always reports the key as handled. It goes back only when no popup is open under
    /// m_popupParent.
    /// </summary>
    public override bool OnBackKey()
    {
        if (this.m_popupParent.childCount <= 0)
        {
            this.GoBackButtonClicked();
        }

        return true;
    }

    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);
        // Only the part before the first '|' is matched, and only the shop key is handled.
        switch (_type.Split('|')[0])
        {
            case "ok_상점이동":
                Make_Popup(m_shopPopup, false);
                break;
        }
    }

    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {

    }

    /// <summary>
    /// Setting parent keeps the world position. The popup then copies the local scale of the popup
    /// parent.
    /// </summary>
    private GameObject Make_Popup(GameObject _Prefab, bool _isMust = false)
    {
        GameObject _object = GameObject.Instantiate(_Prefab) as GameObject;
        _object.SetActive(true);
        _object.transform.parent = this.m_popupParent.transform;
        _object.transform.localScale = this.m_popupParent.transform.localScale;
        return _object;
    }
}
