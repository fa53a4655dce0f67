// Stand-in for small outside helpers: sharing (Device), the nickname word filter
// (NickNameChecker), the framework's sprite animation (AF_SPRITE_ANI), the ad widgets
// (FbNativeAdCoverNgui, WidgetMoreGameAd: empty), the int wrapper (D_Int32) and a yield
// instruction in unscaled time (WaitForUnscaledSeconds).
using System;
using UnityEngine;

public static class Device
{
	// Prints what the share sheet would send.
	public static void ShareText(string subject, string text)
	{
		Console.WriteLine("SHARE " + subject + " " + text.Replace("\r", "").Replace("\n", " "));
	}
}

public static class NickNameChecker
{
	private static readonly string[] s_banned = { "admin", "운영자", "fuck", "shit" };

	// True when the nick contains a banned word.
	public static bool badNameCheck(string nick)
	{
		string lower = nick.ToLowerInvariant();
		foreach (string word in s_banned)
		{
			if (lower.Contains(word))
			{
				return true;
			}
		}
		return false;
	}
}

public class AF_SPRITE_ANI : MonoBehaviour
{
	// 40009 is the animation the game waits for before a free box opens.
	public int m_AnimationID = 40009;

	public int GetAnimationID()
	{
		return m_AnimationID;
	}
}

public class FbNativeAdCoverNgui : MonoBehaviour
{
}

public class WidgetMoreGameAd : MonoBehaviour
{
}

public struct D_Int32
{
	private int m_value;

	public static implicit operator D_Int32(int value)
	{
		return new D_Int32 { m_value = value };
	}

	public static implicit operator int(D_Int32 value)
	{
		return value.m_value;
	}

	public override string ToString()
	{
		return m_value.ToString();
	}
}

public class WaitForUnscaledSeconds : CustomYieldInstruction
{
	private readonly float m_end;

	public WaitForUnscaledSeconds(float seconds)
	{
		m_end = Time.unscaledTime + seconds;
	}

	public override bool keepWaiting
	{
		get { return Time.unscaledTime < m_end; }
	}
}
