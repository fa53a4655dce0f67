/*
 * Switches between the main menu, selection and in-game screens, each with its own UI root.
 * SwitchScene activates only the roots and objects of the target screen, then calls that screen's
 * SceneInit. SwitchSceneWithEyeCatch wraps the switch in an eye-catch popup and a static loading
 * flag, and WaitEyeCatch clears the flag once the popup object is gone. The class also decides
 * when an ad may be shown, using a round counter and the last show time stored in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using LoadXml;

public sealed class SceneController : MonoBehaviour
{
    #region 씬 enum

  public enum SceneList
  {
    MainMenu,
    Selection,
    InGame
  }

  public interface ISceneHandler
  {
    void SceneInit();
  }
    #endregion

    #region Inspector 바인딩 변수
    [SerializeField]
  private UnityEngine.GameObject  m_MainSceneUIRoot;
  [SerializeField]
  private UnityEngine.GameObject  m_SelectionSceneUIRoot;
  [SerializeField]
  private UnityEngine.GameObject  m_InGameSceneUIRoot;
  
  [SerializeField]
  private SceneMain               m_MainMenuScene;
  [SerializeField]
  private UnityEngine.GameObject  m_SelectionSceneManagerParentObject;
  [SerializeField]
  private MainSceneManager m_SelectionSceneMainManager;
  [SerializeField]
  private GameManager             m_GameManager;
  [SerializeField]
  private MapCreator              m_MapCreator;

  [SerializeField]
  private GameObject              m_loadingAnimationObj;
  #endregion

  private SceneList m_currentScene;
  /// <summary>
  /// Static, so every instance shares it. It is true from the start of an eye-catch switch until
  /// WaitEyeCatch finishes.
  /// </summary>
  private static bool m_isLoading = false;
  private static SceneController m_instance;
  public SceneList CurrentScene
  {
    get { return m_currentScene; }
  }
  public static bool IsLoading
  {
    get { return m_isLoading; }
  }
    /// <summary>
    /// Makes CheckAdShow alternate: a call that returns true sets it, and the next call clears it
    /// and returns false.
    /// </summary>
    private static bool isChecked = false;
  public SceneController()
  {
    m_instance = this;
  }
  /// <summary>
  /// Returns the stored instance and searches with FindObjectOfType only when none is stored.
  /// </summary>
  public static SceneController GetInstance()
  {
    if (m_instance == null)
    {
      m_instance = FindObjectOfType<SceneController>();
    }

    return m_instance;
  }

  public void SwitchScene(SceneList to)
  {
    // Every root of the other screens is deactivated before the target's SceneInit runs.
    m_currentScene = to;

    m_MainSceneUIRoot.SetActive(to == SceneList.MainMenu);
    m_SelectionSceneUIRoot.SetActive(to == SceneList.Selection);
    m_InGameSceneUIRoot.SetActive(to == SceneList.InGame);
    
    m_SelectionSceneManagerParentObject.SetActive(to == SceneList.Selection);

    m_MapCreator.gameObject.SetActive(to == SceneList.InGame);
    m_GameManager.gameObject.SetActive(to == SceneList.InGame);
    
    switch (to)
    {
      case SceneList.MainMenu:
        m_MainMenuScene.SceneInit();
        break;
      case SceneList.Selection:
                m_SelectionSceneMainManager.SceneInit();
                break;
      case SceneList.InGame:
        m_GameManager.SceneInit();
        break;
      default:
        break;
    }
  }

  public void LoadingAniActive(bool state)
  {
    m_loadingAnimationObj.SetActive(state);
  }

  public MapCreator GetMapCreator()
  {
    return m_MapCreator;
  }

  /// <summary>
  /// Drops the request while another switch is loading. SwitchScene runs from the callback passed
  /// to PopupEyecatch, not directly here.
  /// </summary>
  public void SwitchSceneWithEyeCatch(Transform popupParent, SceneList to, System.Action endEyeCatchCallback = null, System.Action startAction = null)
  {
        if (m_isLoading == true)
        {
            return;
        }

        m_isLoading = true;

      StartCoroutine(WaitEyeCatch(STM.I.PopupEyecatch(popupParent, true, () => SwitchScene(to)), endEyeCatchCallback));
  }

  private IEnumerator WaitEyeCatch(GameObject obj, System.Action endEyeCatchCallback)
    {
        // Destroyed Unity objects compare equal to null, so this loop waits until the eye-catch
        // popup is destroyed.
        while (obj != null)
        {
            yield return null;
        }

        if (endEyeCatchCallback != null)
        {
            endEyeCatchCallback();
        }

        if (m_loadingAnimationObj.activeSelf)
        {
            LoadingAniActive(false);
        }

        m_isLoading = false;
    }

    /// <summary>
    /// Returns false when offline, and for the first Public_Ad_Round calls that reach the counter.
    /// With a round value of 2, the first call sets the counter to 2 and drops it to 1, and the
    /// second drops it to 0; only the third call checks the time. A time check returns true when no
    /// time is stored or when the stored time is more than Public_Ad_Second seconds old.
    /// </summary>
    public bool CheckAdShow()
    {
        if (Net_ST.I.IsConnect() == false)
        {
            return false;
        }

        if (blockAdCount == -1)
        {
            blockAdCount = GlobalDefine.Public_Ad_Round;
        }

        if (blockAdCount > 0)
        {
            blockAdCount--;
            return false;
        }

        if (isChecked == false)
        {
            if (PlayerPrefs.HasKey("LastAdShowTime") == false)
            {
                isChecked = true;
                return true;
            }
            else
            {
                long ticks = long.Parse(PlayerPrefs.GetString("LastAdShowTime", "0"));
                if (new System.DateTime(ticks).AddSeconds(GlobalDefine.Public_Ad_Second) < System.DateTime.Now)
                {
                    isChecked = true;
                    return true;
                }
            }

            return false;
        } else
        {
            isChecked = false;
            return false;
        }
    }

    /// <summary>
    /// -1 means the counter is not set yet; CheckAdShow loads Public_Ad_Round into it on its first
    /// online call.
    /// </summary>
    static int blockAdCount = -1;

    /// <summary>
    /// Stores the current time as tick text, which CheckAdShow parses back with long.Parse. Passing
    /// false leaves the stored time unchanged.
    /// </summary>
    public IEnumerator ShowAd(bool logPerfs = true)
    {
        if (logPerfs)
        {
            PlayerPrefs.SetString("LastAdShowTime", System.DateTime.Now.Ticks.ToString());
        }

        // The Linevungle publisher type uses a reward ad with an empty result handler; every other
        // type uses an interstitial ad.
        if(G.BuildSettings.PublisherType == PublisherType.Linevungle)
        yield return StartCoroutine(G.Ads.RewardAd.ProcessShow(result =>
        {
        }, "게임클리어팝업광고"));
        else
            yield return StartCoroutine(G.Ads.InterstitialAd.ProcessShow("게임클리어팝업광고", null));
        Debug.Log("광고Showed");
    }
}
