/*
 * Hosts the selection screen and routes its input to one of three sub-managers, chosen by
 * SelectSceneInfo.CurrentSelectType: chapter and stage select, daily quest, or ranking.
 * SceneController calls SceneInit on entry. SceneInit shows the matching panel, lets that
 * sub-manager initialise, and registers the back-key and app-resume handlers. The back key, the
 * back button and the shop button are forwarded to the active sub-manager. Leaving for the main
 * menu goes through SceneController's eye-catch transition, and blockButton stays set until that
 * transition ends. Popups are parented under m_PopupParent, and its child count also decides
 * whether the back key may open the leave confirmation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainSceneManager : MonoBehaviour, SceneController.ISceneHandler
{

    public BackgroundObj m_BackGroundObject;

    /// <summary>
    /// Contract that lets this class forward calls without knowing which panel is active;
    /// RankingManager derives from it. InitializeManager receives this manager so the sub-manager
    /// can call back into GotoMainPage or OpenShopPopup, and RankingManager invokes initCallback on
    /// each of its setup paths.
    /// </summary>
    public abstract class SubSceneManagerBase : MonoBehaviour
    {
        public abstract void InitializeManager(MainSceneManager mainScene, System.Action initCallback);

        public abstract void GoBackButtonClicked();

        public abstract void OpenStarShop();

        /// <summary>
        /// Returns true when the sub-manager handled the back key itself, which stops
        /// OnBackKeyClicked from opening the leave popup.
        /// </summary>
        public abstract bool OnBackKey();
    }

    [SerializeField]
    private GameObject m_SelectPanel;
    [SerializeField]
    private SelectSceneManager m_SelectSceneManager;

    [SerializeField]
    private GameObject m_DailyQuestPanel;
    [SerializeField]
    private DailyQuestManager m_DailyQuestManager;

    [SerializeField]
    private GameObject m_RankingPanel;
    [SerializeField]
    private RankingManager m_RankingManager;

    [SerializeField]
    private GameObject m_PopupParent;

    [SerializeField]
    private GameObject m_ShopPopupPrefab;

    [SerializeField]
    private UILabel m_starCountText;
    [SerializeField]
    private GameObject m_ClearCountObj;
    [SerializeField]
    private GameObject m_StarCounter;

    /// <summary>
    /// Set by GotoMainPage and cleared only by the eye-catch end callback, so DoBackButton ignores
    /// clicks during the transition.
    /// </summary>
    private bool blockButton = false;

    /// <summary>
    /// Non-null while ShowAd is running; OnAppPause checks it so a second coroutine is not started.
    /// </summary>
    protected Coroutine m_pauseAdShowCoroutine;

    void Start()
    {
        m_BackGroundObject.InitializeBackground(0);
    }

    public void SceneInit()
    {
        InitScreen(() => 
        {
            Debug.Log("SceneInitEnd");
        });

        // All back-key listeners are removed first, so after SceneInit this handler is the only
        // one.
        GlobalInputManager.BackKeyEvent.RemoveAllListeners();
        GlobalInputManager.BackKeyEvent.AddListener(this.OnBackKeyClicked);

        // Removing before adding keeps a single registration even when SceneInit runs again
        // without OnDisable in between.
        GlobalInputManager.AppResumeEvent.RemoveListener(OnAppPause);
        GlobalInputManager.AppResumeEvent.AddListener(OnAppPause);

        STM.I.PopupEyecatch(m_PopupParent.transform);
    }

    // The resume listener is given up while the selection is off or gone; SceneInit adds it again.
    void OnDisable()
    {
        GlobalInputManager.AppResumeEvent.RemoveListener(OnAppPause);
    }

    protected void OnBackKeyClicked()
    {
        bool result = false;

        // The back key does nothing unless SceneController reports the selection scene as current.
        if (SceneController.GetInstance().CurrentScene != SceneController.SceneList.Selection)
        {
            return;
        }

        switch (SelectSceneInfo.CurrentSelectType)
        {
            case SelectSceneInfo.SelectType.SelectChapterStage:
                result = m_SelectSceneManager.OnBackKey();
                break;
            case SelectSceneInfo.SelectType.DailyQuest:
                result = m_DailyQuestManager.OnBackKey();
                break;
            case SelectSceneInfo.SelectType.Ranking:
                result = m_RankingManager.OnBackKey();
                break;
        }

        // The active sub-manager consumed the key. RankingManager.OnBackKey always returns true,
        // so in ranking mode the confirmation popup is never reached.
        if (result == true)
        {
            return;
        }

        // Any child of the popup parent counts as an open popup and blocks a new one. Otherwise a
        // confirmation popup is built whose reply goes to CallBack by method name, carrying the
        // same type string that CallBack matches.
        if (m_PopupParent.transform.childCount != 0)
        { return; } else
        { GameObject popup = STM.I.PopupGotoMain(this, m_PopupParent.transform, STM.I.Trans("메인화면"), STM.I.Trans("게임 초기화면으로 이동합니다."), "CallBack", "ok_메인화면"); popup.transform.parent = m_PopupParent.transform; }
    }

    protected void OnAppPause()
    {
        // Further resume events while ShowAd is pending start nothing new.
        if (m_pauseAdShowCoroutine == null)
        {
            m_pauseAdShowCoroutine = StartCoroutine(ShowAd());
        }
    }

    /// <summary>
    /// Waits one frame and logs, then clears the handle so the next resume can start it again.
    /// </summary>
    protected IEnumerator ShowAd()
    {
        yield return null;
        Debug.Log("광고Showed");
        m_pauseAdShowCoroutine = null;
    }

    void Update()
    {
        // The gem count is copied to the label every frame, so changes such as a granted ranking
        // reward appear without an explicit refresh.
        m_starCountText.text = Net_ST.I.INVEN_GEM.ToString();

        switch (SelectSceneInfo.CurrentSelectType)
        {
            case SelectSceneInfo.SelectType.DailyQuest:
            case SelectSceneInfo.SelectType.Ranking:
            case SelectSceneInfo.SelectType.SelectChapterStage:
                SceneMain.MakeBackGroundColorLoop(m_BackGroundObject);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only the text before the first '|' selects the action, so the confirm string followed by
    /// '|extra' still switches to the main menu. Unknown types are logged and otherwise ignored.
    /// </summary>
    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);
        string[] strs = _type.Split('|');

        switch (strs[0])
        {
            case "ok_메인화면":
                SceneController.GetInstance().SwitchSceneWithEyeCatch(m_PopupParent.transform, SceneController.SceneList.MainMenu);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// When the type is one of the three, exactly one panel is active. The clear count shows only
    /// in chapter select, and the star counter is hidden only in ranking. If the type matches no
    /// case, no manager is initialised and initCallback is never called.
    /// </summary>
    public void InitScreen(System.Action initCallback)
    {
        m_ClearCountObj.SetActive(SelectSceneInfo.CurrentSelectType == SelectSceneInfo.SelectType.SelectChapterStage);

        m_SelectPanel.SetActive(SelectSceneInfo.CurrentSelectType == SelectSceneInfo.SelectType.SelectChapterStage);
        m_DailyQuestPanel.SetActive(SelectSceneInfo.CurrentSelectType == SelectSceneInfo.SelectType.DailyQuest);
        m_RankingPanel.SetActive(SelectSceneInfo.CurrentSelectType == SelectSceneInfo.SelectType.Ranking);

        m_StarCounter.SetActive(SelectSceneInfo.CurrentSelectType != SelectSceneInfo.SelectType.Ranking);
        
        switch (SelectSceneInfo.CurrentSelectType)
        {
            case SelectSceneInfo.SelectType.SelectChapterStage:
                m_SelectSceneManager.InitializeManager(this, initCallback);
                break;
            case SelectSceneInfo.SelectType.DailyQuest:
                m_DailyQuestManager.InitializeManager(this, initCallback);
                break;
            case SelectSceneInfo.SelectType.Ranking:
                m_RankingManager.InitializeManager(this, initCallback);
                break;
        }
    }

    /// <summary>
    /// Ignored while the transition started by GotoMainPage is running.
    /// </summary>
    public void DoBackButton()
    {
        if (blockButton == true)
        { return; }

        switch (SelectSceneInfo.CurrentSelectType)
        {
            case SelectSceneInfo.SelectType.SelectChapterStage:
                m_SelectSceneManager.GoBackButtonClicked();
                break;
            case SelectSceneInfo.SelectType.DailyQuest:
                m_DailyQuestManager.GoBackButtonClicked();
                break;
            case SelectSceneInfo.SelectType.Ranking:
                m_RankingManager.GoBackButtonClicked();
                break;
        }
    }

    public void GotoMainPage()
    {
        blockButton = true;
        SceneController.GetInstance().SwitchSceneWithEyeCatch(m_PopupParent.transform, SceneController.SceneList.MainMenu, endEyeCatchCallback: () => { blockButton = false; });
    }
    


    public void OpenShopClicked()
    {
        switch (SelectSceneInfo.CurrentSelectType)
        {
            case SelectSceneInfo.SelectType.SelectChapterStage:
                m_SelectSceneManager.OpenStarShop();
                break;
            case SelectSceneInfo.SelectType.DailyQuest:
                m_DailyQuestManager.OpenStarShop();
                break;
            case SelectSceneInfo.SelectType.Ranking:
                m_RankingManager.OpenStarShop();
                break;
        }
    }

    public void OpenShopPopup()
    {
        Make_Popup(m_ShopPopupPrefab);
    }

    /// <summary>
    /// Instantiates the prefab under the popup parent without keeping its world position, activates
    /// it, and copies the parent's local scale onto the new popup.
    /// </summary>
    GameObject Make_Popup(GameObject _Prefab)
    {
        GameObject t_obj = Instantiate(_Prefab, m_PopupParent.transform, false);
        t_obj.SetActive(true);
        t_obj.transform.localScale = m_PopupParent.transform.localScale;
        return t_obj;
    }

}
