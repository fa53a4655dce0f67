using UnityEngine;
using System;

/// <summary>
/// One daily quest on the quest page, in one of three modes: locked (too few clears), waiting
/// (cooldown after a clear, with the time left) or open. Only an open quest takes clicks.
/// </summary>
public class DailyQuestItem : MonoBehaviour
{
    [SerializeField]
    protected UILabel m_QuestNameLabel;
    [SerializeField]
    protected GameObject m_LockObj;
    [SerializeField]
    protected UILabel m_LockLabel;
    [SerializeField]
    protected GameObject m_WaitObj;
    [SerializeField]
    protected UILabel m_WaitTimeLabel;
    [SerializeField]
    protected GameObject m_OpenObj;

    protected int m_questId = -1;
    protected bool m_isWaiting = false;

    public void SetInitializeItem(int slotIndex, string questName, int questId)
    {
        m_questId = questId;
        m_QuestNameLabel.text = questName;
    }

    /// <summary>
    /// Locked: shows why (the clear count against the price).
    /// </summary>
    public void SetUnlockMode(string text)
    {
        SetMode(m_LockObj, false);
        m_LockLabel.text = text;
    }

    /// <summary>
    /// Waiting: shows the time until the quest opens again, and opens by itself when it is over.
    /// </summary>
    public void SetWaitMode()
    {
        SetMode(m_WaitObj, false);
        m_isWaiting = true;
        RefreshWaitTime();
    }

    /// <summary>
    /// Open: playable. A text replaces the quest name; null keeps it.
    /// </summary>
    public void SetNormalMode(string text)
    {
        SetMode(m_OpenObj, true);
        if (text != null)
        {
            m_QuestNameLabel.text = text;
        }
    }

    void Update()
    {
        if (m_isWaiting)
        {
            RefreshWaitTime();
        }
    }

    protected void SetMode(GameObject modeObj, bool clickable)
    {
        m_isWaiting = false;
        m_LockObj.SetActive(modeObj == m_LockObj);
        m_WaitObj.SetActive(modeObj == m_WaitObj);
        m_OpenObj.SetActive(modeObj == m_OpenObj);

        GetComponent<UIMessageEvent>().enabled = clickable;
    }

    protected void RefreshWaitTime()
    {
        TimeSpan remain = DailyQuestInfoList.GetInfo(m_questId).CanPlayTime - DateTime.Now;
        if (remain.TotalSeconds <= 0)
        {
            SetNormalMode(null);
            return;
        }

        m_WaitTimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", (int)remain.TotalHours, remain.Minutes, remain.Seconds);
    }
}
