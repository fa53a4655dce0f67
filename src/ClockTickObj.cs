using UnityEngine;

/// <summary>
/// A mark on the timer gauge. The mark of the current time section is lit; in ranking games the
/// mark also shows the score of its section.
/// </summary>
public class ClockTickObj : MonoBehaviour
{
    static readonly Color EnableColor = Color.yellow;
    static readonly Color DisableColor = Color.white;

    [SerializeField]
    protected UISprite m_TickSprite;
    [SerializeField]
    protected UILabel m_ScoreLabel;

    /// <summary>
    /// Shows the mark at its place. The gauge starts full, in the last section, so the last mark
    /// starts lit.
    /// </summary>
    public void Init(bool isTextType, Vector2 localPos, bool isLast)
    {
        gameObject.SetActive(true);
        transform.localPosition = localPos;

        m_ScoreLabel.gameObject.SetActive(isTextType);
        if (!isTextType)
        {
            m_ScoreLabel.text = string.Empty;
        }

        SetEnable(isLast);
    }

    public void SetText(string text)
    {
        m_ScoreLabel.text = text;
    }

    public void SetEnable(bool enable)
    {
        m_TickSprite.color = enable ? EnableColor : DisableColor;
    }
}
