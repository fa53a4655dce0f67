// Stand-in for the maker's ranking list script on the ranking panel: Init shows the weekly
// ("score_week") or best ("ranking_sumScore") list of the game-server stand-in, InitOffline the
// offline score. Rows are UILabels under a child "Rows": "Row_1".. (up to 10, "<rank>. <nick>
// <score>") and "Row_Me"; "Mode" shows "Weekly" or "Best".
using System.Collections.Generic;
using UnityEngine;

public class ScriptPopupRanking : MonoBehaviour
{
	private Transform NewRows()
	{
		Transform old = transform.Find("Rows");
		if (old != null)
		{
			old.parent = null;
			Destroy(old.gameObject);
		}
		GameObject rows = new GameObject("Rows");
		rows.transform.SetParent(transform, false);
		return rows.transform;
	}

	public void Init(string rankKey)
	{
		Transform rows = NewRows();
		string uid = Net_ST.I.m_uid;
		if (GameServerStandIn.Find(uid) == null)
		{
			FrameworkUi.AddLabel(rows, "Row_Me", "-");
			return;
		}
		List<KeyValuePair<string, KeyValuePair<string, int>>> list = GameServerStandIn.RankList(rankKey);
		for (int i = 0; i < list.Count && i < 10; i++)
		{
			FrameworkUi.AddLabel(rows, "Row_" + (i + 1), (i + 1) + ". " + list[i].Value.Key + " " + list[i].Value.Value);
		}
		int[] my = GameServerStandIn.RankMy(uid, rankKey);
		FrameworkUi.AddLabel(rows, "Row_Me", my[0] + ". " + STD.I.m_myNick + " " + my[1]);
	}

	public void InitOffline()
	{
		Transform rows = NewRows();
		FrameworkUi.AddLabel(rows, "Row_Me", "Offline Score : " + PlayerInfo.OfflineRankScore);
	}

	public void SetMode(bool isWeekly)
	{
		Transform mode = transform.Find("Mode");
		UILabel label = mode != null ? mode.GetComponent<UILabel>() : FrameworkUi.AddLabel(transform, "Mode", string.Empty);
		label.text = isWeekly ? "Weekly" : "Best";
	}
}
