using UnityEngine;

/// <summary>
/// Sets the translated text on the UILabel of its object whenever it is enabled. The key is the
/// serialized one, or else the label's text when first enabled. Public so that a caller can
/// re-apply the text (after a language change or a page switch).
/// </summary>
public class NGUILabelAutoReseter : MonoBehaviour
{
    [SerializeField]
    protected string m_Key;

    public void OnEnable()
    {
        UILabel label = GetComponent<UILabel>();
        if (string.IsNullOrEmpty(m_Key))
        {
            m_Key = label.text;
        }

        if (string.IsNullOrEmpty(m_Key) == false)
        {
            label.text = STM.I.Trans(m_Key);
        }
    }
}
