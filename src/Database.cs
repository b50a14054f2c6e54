/*
 * Reads and writes the game's saved settings through Unity's PlayerPrefs, one key per setting,
 * with on/off flags stored as the ints 1 and 0. Each loader supplies its own default for a missing
 * key, so sound starts on and every unlock, tutorial, ads and connection flag starts off. Writes
 * stay in PlayerPrefs until SaveToDisk flushes them.
 */
using UnityEngine;

/// <summary>
/// Saved settings, kept in PlayerPrefs. Sound is on until it is switched off.
/// </summary>
public static class Database
{
	/// <summary>
	/// Held only in memory: unlike the other settings it is not written to PlayerPrefs, so it
	/// starts false each time the app starts.
	/// </summary>
	public static bool Buying { get; set; }

	public static void SaveToDisk ()
	{
		PlayerPrefs.Save ();
	}

	public static bool IsFirstInstalation ()
	{
		return !loadBool ("FirstInstalationDone", false);
	}

	public static void FirstInstalationDone ()
	{
		saveBool ("FirstInstalationDone", true);
	}

	public static bool LoadSound ()
	{
		return loadBool ("Sound", true);
	}

	public static void SaveSound (bool sound)
	{
		saveBool ("Sound", sound);
	}

	public static int LoadHighscore ()
	{
		return PlayerPrefs.GetInt ("Highscore", 0);
	}

	public static void SaveHighscore (int highscore)
	{
		PlayerPrefs.SetInt ("Highscore", highscore);
	}

	public static bool LoadTutorialDone ()
	{
		return loadBool ("TutorialDone", false);
	}

	public static void SaveTutorialDone (bool done)
	{
		saveBool ("TutorialDone", done);
	}

	public static bool LoadNoAds ()
	{
		return loadBool ("NoAds", false);
	}

	public static bool LoadUnlockPlayer (int player)
	{
		// Keys are built per index, so player 2 reads the key UnlockPlayer2;
		// EventManager.OnUnlockPlayer writes the same key through SaveUnlockPlayer.
		return loadBool ("UnlockPlayer" + player, false);
	}

	public static void SaveUnlockPlayer (int player, bool unlock)
	{
		saveBool ("UnlockPlayer" + player, unlock);
	}

	public static bool LoadUnlockAll ()
	{
		return loadBool ("UnlockAll", false);
	}

	public static void SaveUnlockAll (bool unlock)
	{
		saveBool ("UnlockAll", unlock);
	}

	public static bool AllPlayersBought ()
	{
		// The player count comes from the length of playerProducts, and every index from 0 up must
		// be unlocked; with an empty array the loop never runs and the method returns true.
		for (int i = 0; i < AppEventHandlerData.Instance.playerProducts.Length; i++) {
			if (!LoadUnlockPlayer (i)) {
				return false;
			}
		}
		return true;
	}

	public static bool LoadPlayerConnected ()
	{
		return loadBool ("PlayerConnected", false);
	}

	public static void SavePlayerConnected (bool connected)
	{
		saveBool ("PlayerConnected", connected);
	}

	public static int LoadPlayerConnectionAttemps ()
	{
		return PlayerPrefs.GetInt ("PlayerConnectionAttemps", 0);
	}

	public static void SavePlayerConnectionAttemps (int attemps)
	{
		PlayerPrefs.SetInt ("PlayerConnectionAttemps", attemps);
	}

	public static bool LoadShowingLeaderboard ()
	{
		return loadBool ("ShowingLeaderboard", false);
	}

	public static void SaveShowingLeaderboard (bool showing)
	{
		saveBool ("ShowingLeaderboard", showing);
	}

	public static string LoadUrlIconCrossPromotion (int icon)
	{
		return PlayerPrefs.GetString ("UrlIconCrossPromotion" + icon, string.Empty);
	}

	public static void SaveUrlIconCrossPromotion (int icon, string url)
	{
		PlayerPrefs.SetString ("UrlIconCrossPromotion" + icon, url);
	}

	public static void SaveNameIconCrossPromotion (int icon, string name)
	{
		PlayerPrefs.SetString ("NameIconCrossPromotion" + icon, name);
	}

	private static bool loadBool (string key, bool defaultValue)
	{
		// Any stored value other than 1, not just 0, reads as false; a missing key falls back to 1
		// or 0 depending on the default.
		return PlayerPrefs.GetInt (key, defaultValue ? 1 : 0) == 1;
	}

	private static void saveBool (string key, bool value)
	{
		PlayerPrefs.SetInt (key, value ? 1 : 0);
	}
}
