/*
 * Bridges the game to a native Steam plugin through P/Invoke. Init registers achievement, stat and
 * leaderboard IDs with the plugin. Gameplay then calls IncrementAchievement, IncrementStat or
 * SetStatValue, which keep a local cache of stat values in step with what is sent to Steam. One
 * MonoBehaviour survives scene loads, polls the plugin every two seconds while Steam is in use,
 * and shuts it down when destroyed. Static callback methods pass results into the cache,
 * AchievementManager and HighScore. The SilverBullet stat is the exception: the value sent to
 * Steam only rises, tracked in SilverBulletHighest, while the cache may hold a lower running
 * count.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Steamworks Wrapper
/// </summary>
public class Steamworks : MonoBehaviour
{
	[DllImport("SteamworksPlugin")] private static extern bool UnitySteamInit(int AchievementCount, int StatCount, int LeaderboardCount);
	[DllImport("SteamworksPlugin")] private static extern void UnitySteamShutdown();
	[DllImport("SteamworksPlugin")] private static extern void UnitySteamTrackAchievementID(int AchievementID, string AchievementName);
	[DllImport("SteamworksPlugin")] private static extern void UnitySteamTrackStatID(int StatID, string StatName);
	[DllImport("SteamworksPlugin")] private static extern void UnitySteamSetStatValue(int StatID, int Value);
	[DllImport("SteamworksPlugin")] private static extern void UnitySteamUnlockAchievement(int AchID);
	[DllImport("SteamworksPlugin")] private static extern void UnitySteamPollForUpdates();
	[DllImport("SteamworksPlugin")] private static extern void UnitySteamResetStats(bool bAndAchievements);
	[DllImport("SteamworksPlugin")] private static extern void UnitySteamTrackLeaderboardID(int LeaderboardID, string LeaderboardName);
	[DllImport("SteamworksPlugin")] private static extern void UnitySteamReportScore(int LeaderboardID, int Score);
	[DllImport("SteamworksPlugin")] private static extern void UnitySteamGetLeaderboardScores(int LeaderboardID, int TotalScoresToLookup);
	
	public static bool bUsingSteam = false;
	public static bool bWantsSteam = true;
	public static Steamworks Instance = null;
	static bool bInitializedStats = false;
	
	/// <summary>
	/// Cache of stat values keyed by stat ID. Only IDs registered in Init with a non-empty name get
	/// entries, so reading or incrementing any other ID throws KeyNotFoundException.
	/// </summary>
	static private Dictionary<int, int> StatValues = new Dictionary<int, int>();
	/// <summary>
	/// Starts negative so the first Update with Steam in use polls at once.
	/// </summary>
	static private float SteamPollTimer = -1.0f;
	/// <summary>
	/// Highest SilverBullet value sent or reported; SetStatValue sends SilverBullet only when it
	/// exceeds this.
	/// </summary>
	static private int SilverBulletHighest = 0;

	// Use this for initialization

	public void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(this);
	}
	
	static public bool Init(int AchievementCount, int StatCount, int LeaderboardCount, Dictionary<int, string> AchievementIDs, Dictionary<int, string> StatIDsAndNames, Dictionary<int, string> LeaderboardIDsAndNames)
	{
		// The registrations below run whether or not init succeeded; on failure bUsingSteam stays
		// false, so SetStatValue and Update do nothing.
		bUsingSteam = UnitySteamInit(AchievementCount, StatCount, LeaderboardCount);
		
		//tell Steam code about our achievements
		foreach (KeyValuePair<int, string> KeyValue in AchievementIDs)
		{
			UnitySteamTrackAchievementID(KeyValue.Key, KeyValue.Value);
		}
		
		//tell Steam code about our stats
		foreach (KeyValuePair<int, string> KeyValue in StatIDsAndNames)
		{
			if (KeyValue.Value != string.Empty)
			{
				UnitySteamTrackStatID(KeyValue.Key, KeyValue.Value);
				// An increment before the real value arrives turns -1 into 0.
				StatValues[KeyValue.Key] = -1;	//put these in a dummy value so we know to load them once "BeginGame" and "DownloadStats" are done
			}
		}
		
		//tell Steam code about our leaderboards
		foreach (KeyValuePair<int, string> KeyValue in LeaderboardIDsAndNames)
		{
			UnitySteamTrackLeaderboardID(KeyValue.Key, KeyValue.Value);
		}
			
		return bUsingSteam;
	}
	
	static public int CurrentStatValue(int StatID)
	{		
		return StatValues[StatID];
	}
	
	static public void IncrementStat(int StatID)
	{
		int newValue = StatValues[StatID] + 1;
		bool needsset = true;
		
		// With SilverBulletHighest 5 and cached 2, newValue 3 only updates the cache. With cached
		// 5, newValue 6 goes through SetStatValue, which sends 6, and the high mark becomes 6.
		if (StatID == (int)EStatNames.SilverBullet)
		{
			//if it is not a new high, keep our higher value (this is the exception to the rule)
			if (newValue < SilverBulletHighest)
			{
				needsset = false;
				StatValues[StatID] = newValue;
			}
			else
			{
				SetStatValue(StatID, newValue);
				SilverBulletHighest = newValue;
				needsset = false;
			}
		}
		
		if (needsset)
		{
			SetStatValue(StatID, newValue);
		}
	}
	
	static public void SetStatValue(int StatID, int NewValue)
	{
		// Without Steam even the cache is left unchanged, so increments made then are lost.
		if (bUsingSteam)
		{
			if (StatID != (int)EStatNames.SilverBullet || NewValue > SilverBulletHighest)
			{
				UnitySteamSetStatValue(StatID, NewValue);
			}
			
			//if we are resetting silver bullet, reset the offline achievement too
			if (StatID == (int)EStatNames.SilverBullet && NewValue == 0)
			{
				// Reset happens only with a new value of exactly 0.
				AchievementManager.SteamSetOfflineProgress("SilverBullet", 0.0d);
			}
				
			StatValues[StatID] = NewValue;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{		
		if (bUsingSteam)
		{
			SteamPollTimer -= Time.deltaTime;
			if (SteamPollTimer < 0.0f)
			{
				UnitySteamPollForUpdates();
				// Polls again after two seconds of frame time.
				SteamPollTimer = 2.0f;
			}
		}
	}
	
	public void OnDestroy()
	{
		UnitySteamShutdown();
	}
	
	static public void UnlockAchievement(int AchievementID)
	{
		UnitySteamUnlockAchievement(AchievementID);
	}
	
	static public void IncrementAchievement(int AchievementID, int StatID, int Goal)
	{
		// None means no stat backs the achievement, so the call does nothing.
		if (StatID != (int)EStatNames.None)
		{
			IncrementStat(StatID);
			
			if (CurrentStatValue(StatID) >= Goal)
			{
				UnlockAchievement(AchievementID);
			}
			
			// Progress is a fraction of the goal, e.g. 3 of 10 gives 0.3; it can pass 1 once the
			// goal is exceeded.
			AchievementManager.UpdateAchievementProgress((AchievementManager.EAchievementNames)AchievementID, (double)CurrentStatValue(StatID) / Goal);
		}
	}
	
	static public void PollForUpdates()
	{
		UnitySteamPollForUpdates();
	}
	
	static public void ResetStats(bool bAndAchievements)
	{
		UnitySteamResetStats(bAndAchievements);
	}
	
	//callbacks
	static public void AchievementUnlockedCallback(string AchievementName)
	{
		AchievementManager.SteamSetOfflineProgress(AchievementName, 1.0d);
	}
	
	static public void StatUpdatedCallback(int StatID, int NewValue)
	{
		// SilverBullet values from the plugin never overwrite the cache; they can only raise the
		// high mark.
		if (StatID != (int)EStatNames.SilverBullet)
		{
			StatValues[StatID] = NewValue;
		}
		//if it is not a new high, keep our higher value (this is the exception to the rule)
		if (StatID == (int)EStatNames.SilverBullet && NewValue > SilverBulletHighest)
		{
			SilverBulletHighest = NewValue;
		}
	}
	
	static public void ReportScore(int LeaderboardID, int Score)
	{
		UnitySteamReportScore(LeaderboardID, Score);
	}
	
	static public void GetLeaderboardScores(int LeaderboardID, int TotalScoresToLookup)
	{
		UnitySteamGetLeaderboardScores(LeaderboardID, TotalScoresToLookup);
	}
	
	static public void LastScoreUpdatedCallback(int LeaderboardID)
	{
		// Needs HighScore.Instance to be set before leaderboard results arrive.
		HighScore.Instance.GotLastScore(LeaderboardID);
	}
	
	static public void ScoreReceivedCallback(int LeaderboardID, int RequestIndex, string EntryName, int Score, int GlobalRank)
	{
		// HighScore.GotScore takes the global rank before the entry name, so the arguments are
		// reordered here.
		HighScore.Instance.GotScore(LeaderboardID, RequestIndex, GlobalRank, EntryName, Score);
	}
}
