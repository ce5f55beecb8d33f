/*
 * Runs the game's scripts without Unity. It creates a Steamworks object and a HighScore, passes
 * Init tables of achievement, stat and leaderboard names, then drives frames by calling the
 * private Update through reflection. Between two batches of frames it unlocks and increments
 * achievements, reports scores and requests two leaderboards. It then prints the stat values, the
 * achievement progress and the leaderboard rows.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Plays Unity's part: creates the scripts, runs their frames and makes the game's calls
/// </summary>
static class Program
{
	static Steamworks Steam = new Steamworks();
	/// <summary>
	/// Update is only found as a non-public instance method, so it is called through reflection the
	/// way Unity would call it.
	/// </summary>
	static MethodInfo Update = typeof(Steamworks).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
	
	// More than two seconds of game time, so the plugin is polled
	static void RunFrames()
	{
		// 50 frames of 0.05 s each make 2.5 s of game time.
		for (int Frame = 0; Frame < 50; Frame++)
		{
			Time.deltaTime = 0.05f;
			Update.Invoke(Steam, null);
		}
	}
	
	static void Main()
	{
		int SilverBullet = (int)AchievementManager.EAchievementNames.SilverBullet;
		Steam.Awake();
		// Awake sets HighScore.Instance, which the leaderboard loop at the end reads.
		new HighScore().Awake();
		// The three leading numbers match the entry counts of the tables that follow: 2
		// achievements, 3 stats and 2 leaderboards.
		Steamworks.Init(2, 3, 2,
			new Dictionary<int, string> { { SilverBullet, "SilverBullet" }, { 1, "Survivor" } },
			new Dictionary<int, string> { { (int)EStatNames.None, "" }, { (int)EStatNames.SilverBullet, "SilverBullet" }, { 2, "Shots" } },
			new Dictionary<int, string> { { 0, "Daily" }, { 1, "AllTime" } });
		RunFrames();
		// Shots is stat id 2, which is also the stat id passed to IncrementAchievement, so the
		// loop ends once that stat reads 3.
		while (Steamworks.CurrentStatValue(2) < 3)
		{
			Steamworks.IncrementAchievement(SilverBullet, 2, 3);
		}
		Steamworks.UnlockAchievement(1);
		Steamworks.ReportScore(0, 120);
		Steamworks.ReportScore(0, 90);
		Steamworks.ReportScore(1, 75);
		Steamworks.GetLeaderboardScores(0, 10);
		Steamworks.GetLeaderboardScores(1, 10);
		// The reports and download requests above are followed by another 2.5 s of frames before
		// anything is printed.
		RunFrames();
		
		Console.WriteLine("SilverBullet stat: " + Steamworks.CurrentStatValue((int)EStatNames.SilverBullet) + ", Shots stat: " + Steamworks.CurrentStatValue(2));
		foreach (KeyValuePair<string, double> Progress in AchievementManager.Progress)
		{
			Console.WriteLine("Achievement " + Progress.Key + ": " + Progress.Value);
		}
		foreach (KeyValuePair<int, SortedDictionary<int, HighScore.Row>> Table in HighScore.Instance.Tables)
		{
			foreach (HighScore.Row Row in Table.Value.Values)
			{
				Console.WriteLine("Leaderboard " + Table.Key + ": #" + Row.GlobalRank + " " + Row.EntryName + " " + Row.Score);
			}
		}
		Steam.OnDestroy();
	}
}
