/*
 * Sets up four daily quest entries from their quest info and the player's clear count. When one is
 * clicked, it shows a loading object, writes the chosen quest into GameInfo and switches to the
 * in-game scene. The back button and back key both return to the main page.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class DailyQuestManager : MainSceneManager.SubSceneManagerBase {

	[SerializeField]
	private GameObject tempLoadingObj;

	[SerializeField]
	private Transform m_PopupParent;

	[SerializeField]
	private List<GameObject> m_DailyQuestObjList =
        new List<GameObject> ();

	MainSceneManager m_mainSceneManager;
    public override void InitializeManager(MainSceneManager mainScene, Action initCallback) {
        tempLoadingObj.SetActive(false);

    	m_mainSceneManager = mainScene;

    	// Needs at least four list entries, each with DailyQuestItem and UIMessageEvent; entry i
    	// maps to quest info id i + 1.
    	for (int i = 0; i < 4; ++i) {
    	
    		DailyQuestItem item = m_DailyQuestObjList [i].GetComponent<DailyQuestItem> ();

            DailyQuestInfoList.DailyQuestInfo temp = DailyQuestInfoList.GetInfo(i + 1);

    		item.SetInitializeItem (i, temp.QuestName, i + 1);



            // The lock check runs first, so with OpenPrice 5 and AllClearCount 3 the entry shows
            // the translated label plus " : 3/5", even if its play time has passed.
            if (PlayerInfo.AllClearCount < temp.OpenPrice)
            {
                item.SetUnlockMode (STM.I.Trans("Clear Stage") + " : " + PlayerInfo.AllClearCount + "/" + temp.OpenPrice);
            }
            else if (temp.CanPlayTime > DateTime.Now)
            {
                item.SetWaitMode ();
            }
            else
            {
                item.SetNormalMode (null);
            }

            // The click handler receives i, and DoQuest turns it back into quest id i + 1.
            item.GetComponent<UIMessageEvent>().SetFunc(i, DailyQuestClicked);
    	}

        if (initCallback != null)
        {
            initCallback();
        }

    }
    

    /// <summary>
    /// 퀘스트 선택 버튼 클릭시
    /// </summary>
    /// <param name="index">인덱스.</param>
    public void DailyQuestClicked (int index) {
        StartCoroutine(DoQuest(index));
    }
    IEnumerator DoQuest(int index)
    {
        tempLoadingObj.SetActive(true);
        // Waiting one frame lets the loading object appear before the map lookup and scene switch
        // run.
        yield return null;

        DailyQuestInfoList.DailyQuestInfo temp = DailyQuestInfoList.GetInfo(index + 1);
        GameInfo.CurrentPlayGameType = GameInfo.GamePlayType.DailyQuest;

        GameInfo.DailyRewardCount = index+1;
        ChapterList.GetRandomMapDataByClassType( ChapterList.StringToChapterClass(temp.QuestClass) , out GameInfo.CurrentBaseData, out GameInfo.CurrentStageNum);

        GameInfo.DailyQuestId = index + 1;
        SceneController.GetInstance().SwitchSceneWithEyeCatch(m_PopupParent.transform, SceneController.SceneList.InGame, null, null);
    }


    /// <summary>
    /// Goes the back button clicked.
    /// </summary>
    public override void GoBackButtonClicked () {
		m_mainSceneManager.GotoMainPage ();
	}

	public override void OpenStarShop () {

		m_mainSceneManager.OpenShopPopup ();
	}
    /// <summary>
    /// Returning true reports the back key as handled.
    /// </summary>
    public override bool OnBackKey()
    {
        GoBackButtonClicked();
        return true;
    }
}
