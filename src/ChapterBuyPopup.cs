using UnityEngine;
using System;

/// <summary>
/// Asks whether to buy a locked chapter for its star price. The popup builds itself under the
/// given parent; yes and no report true and false, then the popup closes.
/// </summary>
public class ChapterBuyPopup : MonoBehaviour
{
    protected Action<bool> m_onResult;
    protected bool m_isAnswered = false;

    public static ChapterBuyPopup OpenChapterBuyPopup(Transform parent, string chapterName, int price, Action<bool> onResult)
    {
        GameObject popupObj = new GameObject("ChapterBuyPopup");
        popupObj.transform.SetParent(parent, false);

        ChapterBuyPopup popup = popupObj.AddComponent<ChapterBuyPopup>();
        popup.m_onResult = onResult;

        CreateLabel(popupObj.transform, "Label_Title", chapterName);
        CreateLabel(popupObj.transform, "Label_Price", price.ToString());

        CreateButton(popupObj.transform, "Button_Yes", 1, popup.OnButtonClicked);
        CreateButton(popupObj.transform, "Button_No", 0, popup.OnButtonClicked);

        return popup;
    }

    static void CreateLabel(Transform parent, string name, string text)
    {
        GameObject labelObj = new GameObject(name);
        labelObj.transform.SetParent(parent, false);
        labelObj.AddComponent<UILabel>().text = text;
    }

    static void CreateButton(Transform parent, string name, int param, Action<int> onClick)
    {
        GameObject buttonObj = new GameObject(name);
        buttonObj.transform.SetParent(parent, false);
        buttonObj.AddComponent<UIMessageEvent>().SetFunc(param, onClick);
    }

    /// <summary>
    /// 1 is yes, 0 is no.
    /// </summary>
    protected void OnButtonClicked(int param)
    {
        Answer(param == 1);
    }

    protected void Answer(bool result)
    {
        if (m_isAnswered)
            return;
        m_isAnswered = true;

        Destroy(gameObject);
        if (m_onResult != null)
        {
            m_onResult(result);
        }
    }
}
