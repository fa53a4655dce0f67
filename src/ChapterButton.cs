/*
 * A chapter-select button: InitializeChapterButton fills the name and size labels from
 * ChapterList, stores the click callback and index, hooks the click and the parent scroll view,
 * then calls UpdateButton. UpdateButton decides whether the chapter is open, unlocking and saving
 * it when its rule is met, and toggles the normal, clear and locked visuals. A click passes this
 * button to the stored callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChapterButton : MonoBehaviour
{
	[SerializeField] GameObject m_NormalObject;
	[SerializeField] GameObject m_ClearObject;
	[SerializeField] GameObject m_LockObject;

	[SerializeField] UISprite m_Background;
	[SerializeField] UILabel m_ChapterName;
	[SerializeField] UILabel m_ChapterExplain;
	[SerializeField] UILabel m_ChapterClearCount;
	[SerializeField] UITable m_PriceTable;
	[SerializeField] GameObject m_CrownImg;
	[SerializeField] GameObject m_StarImg;
	[SerializeField] UILabel m_OpenPriceText;

	[SerializeField] List<NGUILabelAutoReseter> m_LabelRefreshList;
	/// <summary>
	/// Stays -1 until InitializeChapterButton sets it from callbackIndexParam.
	/// </summary>
	[SerializeField] int m_index = -1;
	public int m_Index { get { return m_index; } }

	Action<ChapterButton> m_callback;
	[SerializeField] bool m_IsOpened = false;

	public void Update()
	{
	}


	public void InitializeChapterButton(int chapterId, Action<ChapterButton> callback, int callbackIndexParam ,UIScrollView sub)
	{
		var chapter = ChapterList.GetChapter(chapterId);

		// ChapterName must contain a space, or IndexOf returns -1 and Substring throws; "Chapter
		// 3" gives a translated "Chapter" plus "3".
		string chapterName = chapter.ChapterName.Substring(0, chapter.ChapterName.IndexOf(" "));
		string chapterNumber = chapter.ChapterName.Substring(chapter.ChapterName.IndexOf(" ") + 1);

		m_ChapterName.text = STM.I.Trans(chapterName) + " " + chapterNumber;

		m_ChapterExplain.text = STM.I.Trans("Size") + " " + chapter.MinMapSize + " ∼ " + chapter.MaxMapSize;

		UpdateButton(chapterId);

		m_callback = callback;
		m_index = callbackIndexParam;

		// Clearing first keeps a re-initialized button from firing ChapterButtonClick more than
		// once.
		GetComponent<UIButton>().onClick.Clear();
		EventDelegate.Add(GetComponent<UIButton>().onClick, new EventDelegate(this, "ChapterButtonClick"));


		GetComponent<UIDragScrollView>().subScrollView = sub;
	}

	public void UpdateButton(int chapterId)
	{
		var chapter = ChapterList.GetChapter(chapterId);
		var chapterIsOpened = chapter.IsChapterOpen;

		// An OpenType 1 chapter unlocks once the total clear count reaches its price, e.g. 30
		// clears against a price of 30.
		if (chapterIsOpened == false &&
		    chapter.OpenType == 1 &&
		    PlayerInfo.AllClearCount >= chapter.OpenPrice)
			// 골드로 오픈하는 챕터일때 조건 만족시
		{
			PlayerInfo.SetClearCount(chapterId, 0);
			chapterIsOpened = true;

			var serverPostDatas = new Dictionary<string, string>();
			serverPostDatas.Add("chapter_info", PlayerInfo.ToJsonString());
			// 골드로 개방하는 챕터때 기본 자동 저장
			GameObject.FindObjectOfType<SceneController>().StartCoroutine(Net_ST.I.OFF_Save(serverPostDatas, null, false));
		}
		// An OpenType 0 chapter is always open; the first time it is shown, its clear count is set
		// to 0 and saved.
		if (chapterIsOpened == true || chapter.OpenType == 0)
		{
			if (chapterIsOpened == false)
			{
				PlayerInfo.SetClearCount(chapterId, 0);
				chapterIsOpened = true;

				var serverPostDatas = new Dictionary<string, string>();
				serverPostDatas.Add("chapter_info", PlayerInfo.ToJsonString());

				// 챕터 개방한거 자동 저장
				GameObject.FindObjectOfType<SceneController>().StartCoroutine(Net_ST.I.OFF_Save(serverPostDatas, null, false));
			}

			// 열린 챕터
			m_ChapterClearCount.text = PlayerInfo.GetClearCount(chapterId) + "/" + chapter.AllStageCount;

			if (PlayerInfo.GetClearCount(chapterId) >= chapter.AllStageCount)
			{
				// 클리어 한 챕터
				m_Background.color = GlobalDefine.ChapterColor_Cleared;
			}
			else
			{
				// 미클리어 챕터
				m_Background.color = GlobalDefine.ChapterColor_Opened;
			}
		}
		else
		{
			// 잠긴 챕터
			m_CrownImg.SetActive(chapter.OpenType == 1);
			// Type 1 shows a crown and type 2 a star next to the price; Reposition re-lays out the
			// table after these changes.
			m_StarImg.SetActive(chapter.OpenType == 2);
			m_OpenPriceText.text = chapter.OpenPrice.ToString();
			m_PriceTable.Reposition();
		}

		m_NormalObject.SetActive(chapterIsOpened);
		// Uses the stored clear count, not the opened flag.
		m_ClearObject.SetActive(PlayerInfo.GetClearCount(chapterId) >= chapter.AllStageCount);
		m_LockObject.SetActive(!chapterIsOpened);
	}

	public void ChapterButtonClick()
	{
		if (m_callback != null)
		{
			m_callback(this);
		}
	}

	public void RefreshString()
	{
		// Calling OnEnable on each resetter lets its label refresh its text.
		m_LabelRefreshList.ForEach(reseter =>
		{
			reseter.OnEnable();
		});
	}
}
