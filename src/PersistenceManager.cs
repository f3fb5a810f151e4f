/*
 * Static helpers that keep level progress in PlayerPrefs, turning scene build indices into stored
 * level numbers shifted down by 3 and back again. The last started level is read only when the
 * saved build version equals buildVersion. Otherwise the last played level is used in its place.
 * Setting the last started level also records the current build version, so the two calls keep
 * each other in step.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PersistenceManager : MonoBehaviour
{
	/// <summary>
	/// GetLastStartedLevel compares this value with the saved lastSaveBuildVersion, and any
	/// mismatch makes it ignore the stored start level.
	/// </summary>
	static int buildVersion = 9; // 5 - one day staros, 6 - two days staros 7 - 14 lvl hack, 8 - 12 lvl hack, 9 - 1 level hack
	
	public static void UpdateLastSaveBuildVersion()
	{
		PlayerPrefs.SetInt( "lastSaveBuildVersion", buildVersion );
	}
	public static int GetLastSaveBuildVersion()
	{
		// Returns -42 when no version has been saved, so an empty save never matches buildVersion.
		return PlayerPrefs.GetInt( "lastSaveBuildVersion", -42);
	}

	public static void UnlockNextLevel( int actLevelId ) // levelId in playerPrefs (-3 = yet nonexist actLevelId in build)
	{
		// The stored count only grows: finishing build index 5 gives 5-3+1 = 3, which is kept
		// unless a larger count is already saved.
		PlayerPrefs.SetInt( "numLevelsFinished", Mathf.Max( actLevelId-3+1, PlayerPrefs.GetInt( "numLevelsFinished" ) ) );
	}
	
	public static void UnlockNextLevel()
	{
		UnlockNextLevel(Application.loadedLevel);
	}
	
	public static int GetNumLevelsFinished()
	{
		// Capped at levelCount-3, so a count saved by a build with more levels can't go beyond
		// this build's range.
		return Mathf.Min( PlayerPrefs.GetInt( "numLevelsFinished" ), Application.levelCount-3 );
	}

	public static bool UnlockNextLoadingScreen( int actLevelId ) // this doesn't work since old save has updated value
	{
		PlayerPrefs.SetInt( "maxUnlockedLoadingScreen", Mathf.Max( actLevelId-3+1, PlayerPrefs.GetInt( "maxUnlockedLoadingScreen" ) ) );
		return false;
	}
	
	public static int GetMaxLoadingScreenIdFromOne()
	{
		// Defaults to 1 when nothing is saved and is capped at 27.
		return Mathf.Min( PlayerPrefs.GetInt( "maxUnlockedLoadingScreen", 1 ), 27 );
	}
	
	public static void SetLastStartedLevel_buildId( int levelIdInBuild ) // dev only
	{
		if( levelIdInBuild >= 0 )
			SetLastPlayedLevel_buildId( levelIdInBuild );
		
		UpdateLastSaveBuildVersion();
		// Indices of 0 or more are stored shifted by 3, while negative values are stored unchanged
		// as markers; for example, 7 is stored as 4 and -1 stays -1.
		PlayerPrefs.SetInt( "lastStartedLevel", levelIdInBuild >= 0 ? levelIdInBuild-3 : levelIdInBuild );
	}

	public static int GetLastStartedLevel_buildId()
	{
		int tmp = GetLastStartedLevel();
		return tmp >= 0 ? tmp+3 : tmp;
	}

	public static int GetLastStartedLevel()
	{
		if( GetLastSaveBuildVersion() != buildVersion )
			return GetLastPlayedLevel();
		else
		{
			int tmp = PlayerPrefs.GetInt( "lastStartedLevel", -1 );
			// A stored level outside this build's range is treated as none (-1).
			if( tmp >= Application.levelCount-3 )
				tmp = -1;
			return tmp;
		}
	}

	public static void SetLastPlayedLevel_buildId( int levelIdInBuild )
	{
		PlayerPrefs.SetInt( "lastPlayedLevel", levelIdInBuild-3 );
	}
	public static int GetLastPlayedLevel_buildId()
	{
		return GetLastPlayedLevel()+3;
	}
	public static int GetLastPlayedLevel()
	{
		return PlayerPrefs.GetInt( "lastPlayedLevel", 0 );
	}
}
