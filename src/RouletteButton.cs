using UnityEngine;
using System;

/// <summary>
/// The roulette button of the clear popup: the roulette points against the full meter, and a
/// mark once the meter is full. A click opens the roulette.
/// </summary>
public class RouletteButton : MonoBehaviour
{
    [SerializeField]
    protected UILabel m_ValueLabel;
    [SerializeField]
    protected GameObject m_FullObj;

    protected Action m_onClick;

    public void InitRouletteButton(int value, Action onClick)
    {
        m_onClick = onClick;
        ReloadButtonInfo(value, false);
    }

    /// <summary>
    /// Shows the points. starAdded is true when a flying star has just added its point.
    /// </summary>
    public void ReloadButtonInfo(int value, bool starAdded)
    {
        int shownValue = value > GlobalDefine.RouletteMaxValue ? GlobalDefine.RouletteMaxValue : value;
        m_ValueLabel.text = shownValue + "/" + GlobalDefine.RouletteMaxValue;
        m_FullObj.SetActive(value >= GlobalDefine.RouletteMaxValue);
    }

    /// <summary>
    /// NGUI click message.
    /// </summary>
    public void OnClick()
    {
        if (m_onClick != null)
        {
            m_onClick();
        }
    }
}
