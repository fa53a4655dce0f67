// Stand-in for the popup parts of the maker's UI framework: the popup button (calls the
// target's method by name with the popup's string, then closes the popup), label and button
// helpers, and the framework object that counts the eye-catch frames.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

// A popup button: OnClick (the click NGUI sends) closes the popup, then runs the EventDelegate
// or action, or calls m_target's method m_funcName with m_funcParam (+ "|" + the typed text when
// m_input is set).
public class PopupButton : MonoBehaviour
{
	public GameObject m_popup;
	public MonoBehaviour m_target;
	public string m_funcName;
	public string m_funcParam;
	public EventDelegate m_onClick;
	public Action m_action;
	public UIInput m_input;

	public void OnClick()
	{
		string param = m_funcParam;
		if (m_input != null)
		{
			param = param + "|" + m_input.value;
		}
		if (m_popup != null)
		{
			// Taken from its parent at once, so the caller sees the parent empty in the callback.
			m_popup.transform.parent = null;
			m_popup.SetActive(false);
			UnityEngine.Object.Destroy(m_popup);
		}
		if (m_onClick != null)
		{
			m_onClick.Execute();
		}
		if (m_action != null)
		{
			m_action();
		}
		if (m_target != null && !string.IsNullOrEmpty(m_funcName))
		{
			FrameworkUi.CallByName(m_target, m_funcName, param);
		}
	}
}

// The framework's own object: runs the eye-catch frames.
public class FrameworkRunner : MonoBehaviour
{
}

public static class FrameworkUi
{
	private static FrameworkRunner s_runner;

	public static MonoBehaviour Runner
	{
		get
		{
			if (s_runner == null)
			{
				GameObject go = new GameObject("FrameworkRunner");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_runner = go.AddComponent<FrameworkRunner>();
			}
			return s_runner;
		}
	}

	public static UILabel AddLabel(Transform parent, string name, string text)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		UILabel label = go.AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	// A button child of popup showing caption; it closes popup when clicked.
	public static PopupButton AddButton(GameObject popup, string name, string caption, MonoBehaviour target, string funcName, string funcParam)
	{
		UILabel label = AddLabel(popup.transform, name, caption);
		PopupButton button = label.gameObject.AddComponent<PopupButton>();
		button.m_popup = popup;
		button.m_target = target;
		button.m_funcName = funcName;
		button.m_funcParam = funcParam;
		return button;
	}

	// Calls target's method funcName (public or not) with param, or with nothing when it takes none.
	public static void CallByName(MonoBehaviour target, string funcName, string param)
	{
		MethodInfo method = target.GetType().GetMethod(funcName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (method == null)
		{
			Debug.LogWarning("No method " + funcName + " on " + target.GetType().Name);
			return;
		}
		try
		{
			method.Invoke(target, method.GetParameters().Length == 0 ? null : new object[] { param });
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}
}

// Stand-in for the framework's money label: shows the gem count on its UILabel.
public class GemCounter : MonoBehaviour
{
	void Update()
	{
		GetComponent<UILabel>().text = Net_ST.I.INVEN_GEM.ToString();
	}
}
