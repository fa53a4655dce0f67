using UnityEngine;

/// <summary>
/// Bonus popup (gift stage, decoy piece, ad reward): a title and the number of hints given.
/// Closing it runs Callback_OnClose, which the clear sequence waits for, then destroys it.
/// </summary>
public class StageBonusPopup : PopupBase
{
    [SerializeField]
    protected UILabel m_TitleLabel;
    [SerializeField]
    protected UILabel m_BonusCountLabel;
    [SerializeField]
    protected UIButton m_CloseButton;

    protected bool m_isClosed = false;

    void Awake()
    {
        m_CloseButton.onClick.Clear();
        EventDelegate.Add(m_CloseButton.onClick, new EventDelegate(this, "ClosePopup"));
    }

    /// <summary>
    /// data is the title text.
    /// </summary>
    public override bool PopupInitialize(object data)
    {
        m_TitleLabel.text = data == null ? string.Empty : data.ToString();
        return true;
    }

    public void SetBonusCountText(int count)
    {
        m_BonusCountLabel.text = "x " + count;
    }

    public void ClosePopup()
    {
        // A second click in the same frame must not run the close callback twice.
        if (m_isClosed)
            return;
        m_isClosed = true;

        if (Callback_OnClose != null)
        {
            Callback_OnClose();
        }
        Destroy(gameObject);
    }
}
