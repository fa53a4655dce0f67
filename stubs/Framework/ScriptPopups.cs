// Stand-in for the maker's popup scripts that the game's popup prefabs carry: the eye-catch,
// policy, big banner, five-star rating, gacha and exit popups. Init_Callback adds the buttons
// (PopupButton children) that call the target's method by name, then close the popup.
using System.Collections;
using UnityEngine;

// The transition cover made by STM.PopupEyecatch; SetPause(true) holds it until SetPause(false).
public class ScriptPopupEyeCatch : MonoBehaviour
{
	public bool m_isPause;

	public void SetPause(bool pause)
	{
		m_isPause = pause;
	}
}

// Terms popup: "Button_Yes" agrees (agreeParam), "Button_No" refuses (refuseParam).
public class ScriptPopupPolicy : MonoBehaviour
{
	public void Init_Callback(MonoBehaviour target, string funcName, string agreeParam, string refuseParam)
	{
		FrameworkUi.AddLabel(transform, "Title", "Terms of service");
		FrameworkUi.AddButton(gameObject, "Button_Yes", "Agree", target, funcName, agreeParam);
		FrameworkUi.AddButton(gameObject, "Button_No", "Refuse", target, funcName, refuseParam);
	}
}

// Notice banner: "Button_Ok" closes it.
public class ScriptPopupBannerBig : MonoBehaviour
{
	public void Init_Callback(MonoBehaviour target, string funcName, string param)
	{
		FrameworkUi.AddLabel(transform, "Title", "Notice");
		FrameworkUi.AddButton(gameObject, "Button_Ok", "OK", target, funcName, param);
	}
}

// Rating request: "Button_Ok" opens the store page, "Button_Cancel" does not; both call back.
public class ScriptPopupFiveStar : MonoBehaviour
{
	public void Init_Callback(MonoBehaviour target, string funcName, string param)
	{
		FrameworkUi.AddLabel(transform, "Title", "Rate us");
		FrameworkUi.AddButton(gameObject, "Button_Ok", "Rate", target, funcName, param).m_action = () => Application.OpenURL(G.BuildSettings.PatchUrl_GOOGLE);
		FrameworkUi.AddButton(gameObject, "Button_Cancel", "Later", target, funcName, param);
	}
}

// Gacha popup: "Button_Ok" watches an ad, then draws on the server and shows the result in
// "Message"; "Button_Cancel" closes it.
public class ScriptPopupGacha : MonoBehaviour
{
	private string m_kind;
	private UILabel m_message;

	public void Init(string title, string kind)
	{
		m_kind = kind;
		FrameworkUi.AddLabel(transform, "Title", title);
		m_message = FrameworkUi.AddLabel(transform, "Message", string.Empty);
		PopupButton draw = FrameworkUi.AddButton(gameObject, "Button_Ok", "Draw", null, null, null);
		draw.m_popup = null;
		draw.m_action = () => StartCoroutine(G.Ads.RewardAd.ProcessShow(result => StartCoroutine(Draw()), "gacha"));
		FrameworkUi.AddButton(gameObject, "Button_Cancel", "Close", null, null, null);
	}

	private IEnumerator Draw()
	{
		Net_ST.QueueObj result = new Net_ST.QueueObj();
		ScriptNet sender = new ScriptNet();
		Net_ST.I.Call_GachaUse(sender, m_kind);
		yield return StartCoroutine(Net_ST.I.Receive_Coroutine(sender, result, MSG_TYPE.GACHA_USE));
		if (result.IsError != NetError.None)
		{
			m_message.text = result.m_netType.ToString();
			yield break;
		}
		result.m_msg_receive.Skip(1);
		m_message.text = result.m_msg_receive.NextToken() + " +" + result.m_msg_receive.NextToken();
	}
}

// Exit popup made by STM.PopupExit.
public class ScriptPopupExit : MonoBehaviour
{
	public enum POPUP_TYPE
	{
		EXIT,
		OTHERS
	}

	public POPUP_TYPE m_type;
}
