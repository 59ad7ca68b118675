// Stand-in for the online stats and player-name service, which can't be had here and isn't rebuilt:
// each report is only logged, and the player's name is the one stored under the pref playerName.
using UnityEngine;

public static class statReporter
{
	public static void stat_carSelect(int carNum)
	{
		Debug.Log("STAT carSelect " + carNum);
	}

	public static void stat_trackSelect(int level)
	{
		Debug.Log("STAT trackSelect " + level);
	}

	public static void stat_lapTime(int lapTime, int track)
	{
		Debug.Log("STAT lapTime " + lapTime + " track " + track);
	}

	public static void stat_finishedPlace(int place, int track)
	{
		Debug.Log("STAT finishedPlace " + place + " track " + track);
	}

	public static string server_getPlayerName()
	{
		return PlayerPrefs.GetString("playerName");
	}
}
