using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The four background images (one per chapter class, in page order). One is shown at a time,
/// or two while blending from one to the next.
/// </summary>
public class BackgroundObj : MonoBehaviour
{
    [SerializeField]
    protected List<UIWidget> m_BackgroundList;

    public void InitializeBackground(int index)
    {
        SetBackground(index);
    }

    /// <summary>
    /// Shows only the background at index.
    /// </summary>
    public void SetBackground(int index)
    {
        for (int i = 0; i < m_BackgroundList.Count; i++)
        {
            SetAlpha(i, i == index ? 1f : 0f);
        }
    }

    /// <summary>
    /// Blends from one background to another: at 0 only 'from' shows, at 1 only 'to'.
    /// </summary>
    public void ChangeValueBackground(int from, int to, float value)
    {
        if (from == to)
        {
            SetBackground(to);
            return;
        }

        for (int i = 0; i < m_BackgroundList.Count; i++)
        {
            if (i == from)
                SetAlpha(i, 1f - value);
            else if (i == to)
                SetAlpha(i, value);
            else
                SetAlpha(i, 0f);
        }
    }

    void SetAlpha(int index, float alpha)
    {
        UIWidget background = m_BackgroundList[index];
        background.alpha = alpha;
        // A fully transparent background is switched off.
        background.gameObject.SetActive(alpha > 0f);
    }
}
