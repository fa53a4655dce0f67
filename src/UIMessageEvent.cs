using UnityEngine;
using System;

/// <summary>
/// Click handler that calls a function with a fixed parameter (a tab index, a quest slot...).
/// A disabled handler ignores clicks.
/// </summary>
public class UIMessageEvent : MonoBehaviour
{
    protected int m_param;
    protected Action<int> m_func;

    public void SetFunc(int param, Action<int> func)
    {
        m_param = param;
        m_func = func;
    }

    /// <summary>
    /// NGUI click message.
    /// </summary>
    public void OnClick()
    {
        if (enabled == false || m_func == null)
            return;

        m_func(m_param);
    }
}
