using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps each leaderboard's table of rows as Steam sent them
/// </summary>
public class HighScore : MonoBehaviour
{
	public class Row
	{
		public int GlobalRank;
		public string EntryName;
		public int Score;
	}
	
	public static HighScore Instance = null;
	
	// Tables by leaderboard, rows by RequestIndex; downloads become tables once they end.
	public Dictionary<int, SortedDictionary<int, Row>> Tables = new Dictionary<int, SortedDictionary<int, Row>>();
	private Dictionary<int, SortedDictionary<int, Row>> Downloads = new Dictionary<int, SortedDictionary<int, Row>>();
	
	public void Awake()
	{
		Instance = this;
	}
	
	public void GotScore(int LeaderboardID, int RequestIndex, int GlobalRank, string EntryName, int Score)
	{
		if (!Downloads.ContainsKey(LeaderboardID))
		{
			Downloads[LeaderboardID] = new SortedDictionary<int, Row>();
		}
		Downloads[LeaderboardID][RequestIndex] = new Row { GlobalRank = GlobalRank, EntryName = EntryName, Score = Score };
	}
	
	public void GotLastScore(int LeaderboardID)
	{
		// A download that sent no rows gives an empty table.
		Tables[LeaderboardID] = Downloads.ContainsKey(LeaderboardID) ? Downloads[LeaderboardID] : new SortedDictionary<int, Row>();
		Downloads.Remove(LeaderboardID);
	}
}
