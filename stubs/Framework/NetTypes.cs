// Stand-in for the message types of the maker's in-house network client: the form interface,
// the message kinds, the error codes and the response token reader.
using System.Collections.Generic;

// A form that the network client can push messages to (SceneMain, RankingManager, ...).
public interface MonoBehaviour_Event
{
	void Event(MSG_TYPE _msg_type, MSG_paser _msg);
}

// Kinds of requests and answers of the game server.
public enum MSG_TYPE
{
	NONE,
	NOT_CONNECTED,
	TIMEOUT,
	QUICK_JOIN,
	QUICK_LOGIN,
	SOCIAL_LOGIN,
	SOCIAL_LINK,
	LOGOUT,
	VALUE_GET,
	VALUE_SET,
	VALUE_ADD,
	PUBLIC_VALUE,
	RANK_MY,
	MAIL_LIST,
	MAIL_GET,
	MAIL_DEL,
	MAIL_ADMIN,
	GACHA_USE,
	INVEN_MONEY,
	SERVER_ALERT,
	SERVER_MSG_NOT_FOUND_ID,
	SERVER_MSG_LOG_OUT_FIRST,
	SERVER_MSG_ALREADY_USE_VAL
}

// Error of an answer; 0 is success.
public enum NetError
{
	None = 0,
	NotConnected,
	ServerError,
	Timeout
}

public static class MSG_COMMON_ERROR
{
	public const NetError NONE = NetError.None;
}

// Reads the tokens of an answer in order.
public class MSG_paser
{
	private readonly List<string> m_tokens;
	private int m_index;

	public MSG_paser()
	{
		m_tokens = new List<string>();
	}

	public MSG_paser(List<string> tokens)
	{
		m_tokens = tokens ?? new List<string>();
	}

	// The next token; empty past the end.
	public string NextToken()
	{
		if (m_index >= m_tokens.Count)
		{
			return string.Empty;
		}
		return m_tokens[m_index++];
	}

	public void Skip(int count)
	{
		m_index += count;
	}

	public string GetText()
	{
		return string.Join("|", m_tokens);
	}

	public override string ToString()
	{
		return GetText();
	}
}

// Result of QUICK_JOIN / QUICK_LOGIN.
public class Net_Result
{
	public bool IsSuccess;
}

// A throw-away sender identity for requests.
public class ScriptNet
{
}
