// Stand-in for the maker's shared-state singleton (STD), its view states, and its resource
// manager (AF_STM).
public enum VIEW_STATE
{
	NONE,
	SHOWING,
	OPENED
}

public class STD
{
	private static STD s_instance;

	public static STD I
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new STD();
			}
			return s_instance;
		}
	}

	public VIEW_STATE m_isView_MainPolicy;
	public VIEW_STATE m_isView_MainNotice;
	public VIEW_STATE m_isView_MainOthergame;
	public VIEW_STATE m_isView_MainAttendance;
	public bool MAINMENU_POLICY;
	public string PLAYING_STAGE = string.Empty;
	public int PLAYING_RANK = -1;
	public string m_myNick = string.Empty;
	public string m_myNewMail = string.Empty;
}

public class AF_STM
{
	private static AF_STM s_instance;

	public static AF_STM I
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new AF_STM();
			}
			return s_instance;
		}
	}

	// Nothing is cached here.
	public void Resource_Clear()
	{
	}
}
