/*
 * Tests the static Steamworks calls one scenario at a time. Each test calls Init with small name
 * tables, then either calls PollForUpdates or invokes the private Update through reflection. The
 * tests then check stat values, AchievementManager progress and HighScore tables. They expect a
 * stat to read -1 until a poll has fetched it.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Steamworks and the plugin keep their state for the whole run, so each test has its own ids.
public class SteamworksTests
{
	/// <summary>
	/// This shared empty table stands for whichever kind of name a test does not use, with a count
	/// of 0 given to Init.
	/// </summary>
	static Dictionary<int, string> None = new Dictionary<int, string>();
	
	static Dictionary<int, string> Names(int ID, string Name)
	{
		return new Dictionary<int, string> { { ID, Name } };
	}
	
	// The only test that runs frames, so its first frame is the run's first
	[Fact]
	public void UpdatePollsAtOnceThenAfterTwoSeconds()
	{
		Steamworks Steam = new Steamworks();
		MethodInfo Update = typeof(Steamworks).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
		// Stat 21 has an empty name, and reading it is expected to throw KeyNotFoundException.
		Steamworks.Init(0, 2, 0, None, new Dictionary<int, string> { { 20, "Polled" }, { 21, "" } }, None);
		Time.deltaTime = 0.1f;
		Update.Invoke(Steam, null);
		Assert.Equal(0, Steamworks.CurrentStatValue(20));
		Assert.Throws<KeyNotFoundException>(() => Steamworks.CurrentStatValue(21));
		
		Steamworks.Init(0, 1, 0, None, Names(22, "Later"), None);
		// 1.5 s is under two seconds, so stat 22 still reads -1. Adding 1.0 s brings the total to
		// 2.5 s, and it then reads 0.
		Time.deltaTime = 1.5f;
		Update.Invoke(Steam, null);
		Assert.Equal(-1, Steamworks.CurrentStatValue(22));
		Time.deltaTime = 1.0f;
		Update.Invoke(Steam, null);
		Assert.Equal(0, Steamworks.CurrentStatValue(22));
	}
	
	[Fact]
	public void IncrementAchievementUnlocksAtTheGoal()
	{
		int SilverBullet = (int)AchievementManager.EAchievementNames.SilverBullet;
		Steamworks.Init(1, 1, 0, Names(SilverBullet, "Sharpshooter"), Names(30, "Shots"), None);
		Steamworks.PollForUpdates();
		// One step of two is expected to store 0.5 under the enum's name. Reaching the goal stores
		// 1.0 under the Steam name, Sharpshooter.
		Steamworks.IncrementAchievement(SilverBullet, 30, 2);
		Steamworks.PollForUpdates();
		Assert.Equal(0.5d, AchievementManager.Progress["SilverBullet"]);
		Assert.False(AchievementManager.Progress.ContainsKey("Sharpshooter"));
		
		Steamworks.IncrementAchievement(SilverBullet, 30, 2);
		Steamworks.PollForUpdates();
		Assert.Equal(1.0d, AchievementManager.Progress["Sharpshooter"]);
	}
	
	[Fact]
	public void SilverBulletKeepsLowerRunsLocal()
	{
		int SilverBullet = (int)EStatNames.SilverBullet;
		Steamworks.Init(0, 1, 0, None, Names(SilverBullet, "SilverBullet"), None);
		// The stat is raised to 5 and the private field is cleared. After a new Init and a poll,
		// the stat reads -1 and the field holds 5 again.
		FieldInfo Highest = typeof(Steamworks).GetField("SilverBulletHighest", BindingFlags.NonPublic | BindingFlags.Static);
		Steamworks.SetStatValue(SilverBullet, 4);
		Steamworks.IncrementStat(SilverBullet);
		Highest.SetValue(null, 0);
		Steamworks.Init(0, 1, 0, None, Names(SilverBullet, "SilverBullet"), None);
		Steamworks.PollForUpdates();
		Assert.Equal(-1, Steamworks.CurrentStatValue(SilverBullet));
		Assert.Equal(5, Highest.GetValue(null));
		
		AchievementManager.SteamSetOfflineProgress("SilverBullet", 0.5d);
		Steamworks.IncrementStat(SilverBullet);
		// With progress preset to 0.5, an increment is expected to read 0 and leave that progress
		// alone. Setting the stat to 0 clears it.
		Assert.Equal(0, Steamworks.CurrentStatValue(SilverBullet));
		Assert.Equal(0.5d, AchievementManager.Progress["SilverBullet"]);
		Steamworks.SetStatValue(SilverBullet, 0);
		Assert.Equal(0.0d, AchievementManager.Progress["SilverBullet"]);
	}
	
	[Fact]
	public void OfflineSetStatValueLeavesTheValue()
	{
		Steamworks.Init(0, 1, 0, None, Names(40, "Offline"), None);
		// With Steam off, setting a stat is expected to leave it at -1.
		Steamworks.bUsingSteam = false;
		Steamworks.SetStatValue(40, 7);
		Assert.Equal(-1, Steamworks.CurrentStatValue(40));
	}
	
	[Fact]
	public void LeaderboardsKeepTheBestScore()
	{
		new HighScore().Awake();
		Steamworks.Init(0, 0, 2, None, None, new Dictionary<int, string> { { 50, "Best" }, { 51, "Empty" } });
		// After scores of 30 and then 20 are reported, the test expects a single row at rank 1
		// with 30. Board 51 gets no scores and should come back as an empty table.
		Steamworks.ReportScore(50, 30);
		Steamworks.ReportScore(50, 20);
		Steamworks.GetLeaderboardScores(50, 10);
		Steamworks.GetLeaderboardScores(51, 10);
		Steamworks.PollForUpdates();
		HighScore.Row Row = Assert.Single(HighScore.Instance.Tables[50].Values);
		Assert.Equal(1, Row.GlobalRank);
		Assert.Equal(30, Row.Score);
		Assert.Empty(HighScore.Instance.Tables[51]);
	}
	
	[Fact]
	public void ResetStatsReadsZeroAfterAPoll()
	{
		Steamworks.Init(0, 1, 0, None, Names(60, "Reset"), None);
		// The stat is set to 9, then ResetStats runs, and after a poll it is expected to read 0.
		Steamworks.SetStatValue(60, 9);
		Steamworks.ResetStats(false);
		Steamworks.PollForUpdates();
		Assert.Equal(0, Steamworks.CurrentStatValue(60));
	}
}
