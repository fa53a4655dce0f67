// Stand-in for the maker's UI framework (STM): translation (none: keys come back as they are),
// the language index, the back key, and the popups. Each popup is a GameObject under the given
// parent, named after its kind ("PopupOk", "PopupYesNo", ...), with UILabel children "Title" and
// "Message" and button children ("Button_Ok", "Button_Yes", "Button_No", "Button_Cancel") whose
// PopupButton calls the target's method by name with the given string, then closes the popup.
using System;
using System.Collections;
using UnityEngine;

public class STM
{
	private static STM s_instance;

	public static STM I
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new STM();
			}
			return s_instance;
		}
	}

	// No translation table exists: the key is the text.
	public string Trans(string key)
	{
		return key;
	}

	// 0 Korean, 2 Japanese, 1 any other language.
	public int Lang_X
	{
		get
		{
			switch (Application.systemLanguage)
			{
			case SystemLanguage.Korean:
				return 0;
			case SystemLanguage.Japanese:
				return 2;
			default:
				return 1;
			}
		}
	}

	public bool Is_PRESS_BACK(MonoBehaviour caller)
	{
		return Input.GetKeyDown(KeyCode.Escape);
	}

	public void ShowToast(string msg, string p2)
	{
		Console.WriteLine("TOAST " + msg);
	}

	//========================== Popups ===============================

	// A popup object under parent, with a UIPanel and the Title and Message labels.
	private static GameObject MakePopup(string name, Transform parent, string title, string msg)
	{
		GameObject popup = new GameObject(name);
		popup.transform.SetParent(parent, false);
		popup.AddComponent<UIPanel>();
		if (title != null)
		{
			FrameworkUi.AddLabel(popup.transform, "Title", title);
		}
		if (msg != null)
		{
			FrameworkUi.AddLabel(popup.transform, "Message", msg);
		}
		return popup;
	}

	public GameObject PopupOk(MonoBehaviour target, Transform parent, string title, string msg, string funcName = null, string funcParam = null)
	{
		GameObject popup = MakePopup("PopupOk", parent, title, msg);
		FrameworkUi.AddButton(popup, "Button_Ok", "OK", target, funcName, funcParam);
		return popup;
	}

	public GameObject PopupOk(MonoBehaviour target, Transform parent, string title, string msg, EventDelegate onOk)
	{
		GameObject popup = MakePopup("PopupOk", parent, title, msg);
		FrameworkUi.AddButton(popup, "Button_Ok", "OK", null, null, null).m_onClick = onOk;
		return popup;
	}

	public GameObject PopupYesNo(MonoBehaviour target, Transform parent, string title, string msg, string funcName, string funcParam, string noFuncName = null, string noFuncParam = null)
	{
		GameObject popup = MakePopup("PopupYesNo", parent, title, msg);
		FrameworkUi.AddButton(popup, "Button_Yes", "Yes", target, funcName, funcParam);
		FrameworkUi.AddButton(popup, "Button_No", "No", target, noFuncName, noFuncParam);
		return popup;
	}

	// The Input child holds the typed text (starting with text); OK calls funcName with
	// funcParam + "|" + the typed text. The last parameter is not used.
	public GameObject PopupText(MonoBehaviour target, Transform parent, string funcName, string funcParam, string title, string text, string hint, bool p8)
	{
		GameObject popup = MakePopup("PopupText", parent, title, hint);
		GameObject input = new GameObject("Input");
		input.transform.SetParent(popup.transform, false);
		UIInput uiInput = input.AddComponent<UIInput>();
		uiInput.value = text ?? string.Empty;
		FrameworkUi.AddButton(popup, "Button_Ok", "OK", target, funcName, funcParam).m_input = uiInput;
		FrameworkUi.AddButton(popup, "Button_Cancel", "Cancel", null, null, null);
		return popup;
	}

	public GameObject PopupExit(MonoBehaviour target, Transform parent, string title, string msg, string okFuncName, string okFuncParam, string cancelFuncName, string cancelFuncParam, ScriptPopupExit.POPUP_TYPE type)
	{
		GameObject popup = MakePopup("PopupExit", parent, title, msg);
		popup.AddComponent<ScriptPopupExit>().m_type = type;
		FrameworkUi.AddButton(popup, "Button_Ok", "OK", target, okFuncName, okFuncParam);
		FrameworkUi.AddButton(popup, "Button_Cancel", "Cancel", target, cancelFuncName, cancelFuncParam);
		return popup;
	}

	public GameObject PopupGotoMain(MonoBehaviour target, Transform parent, string title, string msg, string funcName, string funcParam)
	{
		GameObject popup = MakePopup("PopupGotoMain", parent, title, msg);
		FrameworkUi.AddButton(popup, "Button_Yes", "Yes", target, funcName, funcParam);
		FrameworkUi.AddButton(popup, "Button_No", "No", null, null, null);
		return popup;
	}

	// No buttons: the caller destroys it.
	public GameObject PopupLoading(Transform parent)
	{
		return MakePopup("PopupLoading", parent, null, "Loading");
	}

	public GameObject PopupReward(MonoBehaviour target, Transform parent, string title, bool p4, int amount)
	{
		GameObject popup = MakePopup("PopupReward", parent, title, amount.ToString());
		FrameworkUi.AddButton(popup, "Button_Ok", "OK", null, null, null);
		return popup;
	}

	public GameObject PopupRoulette(MonoBehaviour target, Transform parent)
	{
		GameObject popup = MakePopup("PopupRoulette", parent, "Roulette", PlayerInfo.RouletteValue + "/" + GlobalDefine.RouletteMaxValue);
		FrameworkUi.AddButton(popup, "Button_Ok", "OK", null, null, null);
		return popup;
	}

	// One label per achievement ("<name> <value>/<goal>"), and a Button_Ok that closes it.
	public GameObject PopupAchievement(MonoBehaviour target, Transform parent)
	{
		GameObject popup = MakePopup("PopupAchievement", parent, "Achievement", ScriptPopupAchievement.GetClearCount().ToString());
		foreach (string line in ScriptPopupAchievement.GetLines())
		{
			FrameworkUi.AddLabel(popup.transform, "Row_" + line.Split(' ')[0], line);
		}
		FrameworkUi.AddButton(popup, "Button_Ok", "OK", null, null, null);
		return popup;
	}

	// Shows what a network message says: a gacha result, otherwise the error.
	public void Default_Event(MonoBehaviour target, Transform parent, MSG_TYPE type, MSG_paser msg)
	{
		if (type == MSG_TYPE.GACHA_USE)
		{
			msg.Skip(1);
			string kind = msg.NextToken();
			PopupOk(target, parent, "Gacha", kind + " +" + msg.NextToken());
			return;
		}
		PopupOk(target, parent, "Network", type + " " + msg.GetText());
	}

	// A cover under parent: after a few frames it runs onCovered, then after a few more (and not
	// while ScriptPopupEyeCatch.SetPause(true) holds it) it destroys itself. The frames are counted
	// by a framework object, so the cover ends even when the scene under it is switched off.
	public GameObject PopupEyecatch(Transform parent, bool p2 = false, Action onCovered = null)
	{
		GameObject popup = MakePopup("PopupEyecatch", parent, null, null);
		ScriptPopupEyeCatch eyeCatch = popup.AddComponent<ScriptPopupEyeCatch>();
		FrameworkUi.Runner.StartCoroutine(EyecatchRoutine(popup, eyeCatch, onCovered));
		return popup;
	}

	private static IEnumerator EyecatchRoutine(GameObject popup, ScriptPopupEyeCatch eyeCatch, Action onCovered)
	{
		for (int i = 0; i < 3; i++)
		{
			yield return null;
		}
		if (popup == null)
		{
			yield break;
		}
		if (onCovered != null)
		{
			try
			{
				onCovered();
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}
		int frames = 0;
		while (popup != null && (frames < 3 || eyeCatch.m_isPause))
		{
			frames++;
			yield return null;
		}
		if (popup != null)
		{
			UnityEngine.Object.Destroy(popup);
		}
	}
}
