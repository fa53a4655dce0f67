using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A stage on the stage page: its number, its state (cleared with its stars, playable, locked)
/// and its type (gift every 25th stage, final with the chapter reward). A click reports the
/// stage's parameter; the handler decides whether the stage may start.
/// </summary>
public class StageButton : MonoBehaviour
{
    public enum StageOpenState
    {
        Locked,
        Cleard,
        Normal,
    }

    public enum StageType
    {
        Normal,
        Gift,
        Final,
    }

    [SerializeField]
    protected UILabel m_StageNumberLabel;
    [SerializeField]
    protected GameObject m_LockedObj;
    [SerializeField]
    protected GameObject m_ClearedObj;
    [SerializeField]
    protected GameObject m_NormalObj;
    [SerializeField]
    protected List<GameObject> m_StarList;
    [SerializeField]
    protected GameObject m_GiftObj;
    [SerializeField]
    protected GameObject m_FinalObj;
    [SerializeField]
    protected UILabel m_RewardLabel;

    protected Action<int> m_callback;
    protected int m_callbackParam = -1;

    public void InitializeStageButton(int chapterId, int stageNumber, StageOpenState openState, StageType stageType, Action<int> callback, int callbackParam)
    {
        m_callback = callback;
        m_callbackParam = callbackParam;

        m_StageNumberLabel.text = stageNumber.ToString();

        m_LockedObj.SetActive(openState == StageOpenState.Locked);
        m_ClearedObj.SetActive(openState == StageOpenState.Cleard);
        m_NormalObj.SetActive(openState == StageOpenState.Normal);

        // A cleared stage shows the stars it was cleared with.
        int starCount = openState == StageOpenState.Cleard ? StarReward.GetStarCount(chapterId, stageNumber) : 0;
        for (int i = 0; i < m_StarList.Count; i++)
        {
            m_StarList[i].SetActive(i < starCount);
        }

        m_GiftObj.SetActive(stageType == StageType.Gift);
        m_FinalObj.SetActive(stageType == StageType.Final);
    }

    /// <summary>
    /// The gems the final stage gives for clearing the chapter.
    /// </summary>
    public void SetStageRewardText(int reward)
    {
        m_RewardLabel.text = reward.ToString();
    }

    /// <summary>
    /// NGUI click message.
    /// </summary>
    public void OnClick()
    {
        if (m_callback != null)
        {
            m_callback(m_callbackParam);
        }
    }
}
