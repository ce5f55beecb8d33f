/* Stand-in for the native plugin SteamworksPlugin and for Steam behind it: one local player's
   stats, achievements and leaderboard scores, kept in memory for the life of the process.
   Polls call back into class Steamworks through Mono's embedding API, which the mono
   executable exports. */
#include <stdlib.h>
#include <string.h>

void *mono_assembly_get_image(void *);
void mono_assembly_foreach(void (*)(void *, void *), void *);
void *mono_class_from_name(void *, const char *, const char *);
void *mono_class_get_method_from_name(void *, const char *, int);
void *mono_runtime_invoke(void *, void *, void **, void **);
void *mono_domain_get(void);
void *mono_string_new(void *, const char *);

#define MAX 64
#define CHECK(ID) if ((unsigned)(ID) >= MAX) return

enum { ACHIEVEMENT, STAT, LEADERBOARD };
static char *Names[3][MAX];
static int Running, Stats[MAX], StatPending[MAX], Unlocked[MAX], UnlockPending[MAX];
static int Best[MAX], HasScore[MAX], Asked[MAX], ScoresToLookup[MAX];
static void *Steamworks;

static void FindSteamworks(void *Assembly, void *UserData)
{
	if (!Steamworks)
		Steamworks = mono_class_from_name(mono_assembly_get_image(Assembly), "", "Steamworks");
}

static void Call(const char *Name, int Count, void **Args)
{
	if (!Steamworks)
		mono_assembly_foreach(FindSteamworks, NULL);
	mono_runtime_invoke(mono_class_get_method_from_name(Steamworks, Name, Count), NULL, Args, NULL);
}

static void Track(int Kind, int ID, const char *Name)
{
	CHECK(ID);
	free(Names[Kind][ID]);
	Names[Kind][ID] = strdup(Name);
	if (Kind == STAT)
		StatPending[ID] = 1;
}

int UnitySteamInit(int AchievementCount, int StatCount, int LeaderboardCount) { return Running = 1; }
void UnitySteamShutdown(void) { Running = 0; }
void UnitySteamTrackAchievementID(int ID, const char *Name) { Track(ACHIEVEMENT, ID, Name); }
void UnitySteamTrackStatID(int ID, const char *Name) { Track(STAT, ID, Name); }
void UnitySteamTrackLeaderboardID(int ID, const char *Name) { Track(LEADERBOARD, ID, Name); }

void UnitySteamSetStatValue(int ID, int Value)
{
	CHECK(ID);
	Stats[ID] = Value;
}

void UnitySteamUnlockAchievement(int ID)
{
	CHECK(ID);
	if (Names[ACHIEVEMENT][ID] && !Unlocked[ID])
		Unlocked[ID] = UnlockPending[ID] = 1;
}

void UnitySteamResetStats(int AndAchievements)
{
	for (int ID = 0; ID < MAX; ID++)
	{
		Stats[ID] = 0;
		StatPending[ID] = Names[STAT][ID] != NULL;
		if (AndAchievements)
			Unlocked[ID] = UnlockPending[ID] = 0;
	}
}

void UnitySteamReportScore(int ID, int Score)
{
	CHECK(ID);
	if (!HasScore[ID] || Score > Best[ID])
		Best[ID] = Score;
	HasScore[ID] = 1;
}

void UnitySteamGetLeaderboardScores(int ID, int TotalScoresToLookup)
{
	CHECK(ID);
	Asked[ID] = 1;
	ScoresToLookup[ID] = TotalScoresToLookup;
}

void UnitySteamPollForUpdates(void)
{
	const char *User = getenv("USER") ? getenv("USER") : "Player";
	int Rank = 1;
	for (int ID = 0; Running && ID < MAX; ID++)
	{
		if (StatPending[ID])
			Call("StatUpdatedCallback", 2, (void *[]){ &ID, &Stats[ID] });
		if (UnlockPending[ID])
			Call("AchievementUnlockedCallback", 1, (void *[]){ mono_string_new(mono_domain_get(), Names[ACHIEVEMENT][ID]) });
		StatPending[ID] = UnlockPending[ID] = 0;
		if (!Asked[ID])
			continue;
		Asked[ID] = 0;
		/* The local player's own entry is the only one on the board. */
		for (int Index = 0; Index < HasScore[ID] && Index < ScoresToLookup[ID]; Index++)
			Call("ScoreReceivedCallback", 5, (void *[]){ &ID, &Index, mono_string_new(mono_domain_get(), User), &Best[ID], &Rank });
		Call("LastScoreUpdatedCallback", 1, (void *[]){ &ID });
	}
}
