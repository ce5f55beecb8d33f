using System.Collections.Generic;

/// <summary>
/// The game's record of each achievement's progress, 0 to 1, by name
/// </summary>
public class AchievementManager
{
	public enum EAchievementNames
	{
		SilverBullet,
	}
	
	static public Dictionary<string, double> Progress = new Dictionary<string, double>();
	
	static public void SteamSetOfflineProgress(string AchievementName, double NewProgress)
	{
		Progress[AchievementName] = NewProgress;
	}
	
	static public void UpdateAchievementProgress(EAchievementNames Achievement, double NewProgress)
	{
		SteamSetOfflineProgress(Achievement.ToString(), NewProgress);
	}
}
