using UnityEngine;

/// <summary>
/// A page tab (chapter class or ranking list). The current tab shows its selection mark and,
/// unless ChangeText is off, its label in the enabled colour.
/// </summary>
public class ChapterTab : MonoBehaviour
{
    [SerializeField]
    protected UILabel m_Label;
    [SerializeField]
    protected GameObject m_SelectedObj;

    protected bool m_changeText = true;

    /// <summary>
    /// Whether the label colour follows the tab state. The ranking tabs turn it off.
    /// </summary>
    public bool ChangeText
    {
        get { return m_changeText; }
        set { m_changeText = value; }
    }

    public void SetText(string text)
    {
        m_Label.text = text;
    }

    public void SetActive(bool isActive, bool isLast = false)
    {
        ChangeActive(isActive, isLast);
    }

    /// <summary>
    /// Marks the tab as the current one or not. isLast is passed for the last tab of the row,
    /// which is drawn like the others.
    /// </summary>
    public void ChangeActive(bool isActive, bool isLast)
    {
        m_SelectedObj.SetActive(isActive);
        if (ChangeText)
        {
            m_Label.color = isActive ? GlobalDefine.ChapterTab_EnableColor : GlobalDefine.ChapterTab_DisableColor;
        }
    }
}
