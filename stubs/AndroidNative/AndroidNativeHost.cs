// Host side of the Android Native stand-in (no counterpart in the package): what the console host and the tests
// use to play the phone's part - answer the open pop-up, list installed packages, read notifications, scores
// and achievements.
using System.Collections.Generic;

public static class AndroidNativeHost
{
	public class Notification
	{
		public readonly string Title;
		public readonly string Message;
		public readonly int Seconds;

		public Notification(string title, string message, int seconds)
		{
			Title = title;
			Message = message;
			Seconds = seconds;
		}
	}

	internal static List<AndroidPopUp> openPopUps = new List<AndroidPopUp>();
	internal static List<Notification> notifications = new List<Notification>();

	// Packages the phone has installed (empty by default), read when a package check answers.
	public static List<string> InstalledPackages = new List<string>();

	// Local notifications scheduled and not cancelled, oldest first.
	public static IReadOnlyList<Notification> Notifications
	{
		get { return notifications; }
	}

	// Best score submitted per leaderboard id.
	public static IReadOnlyDictionary<string, long> BestScores
	{
		get { return GooglePlayManager.bestScores; }
	}

	// Achievement ids unlocked.
	public static IReadOnlyCollection<string> Achievements
	{
		get { return GooglePlayManager.achievements; }
	}

	// Whether a dialog or message is open.
	public static bool IsPopUpOpen
	{
		get { return openPopUps.Count > 0; }
	}

	// Closes the newest open dialog (YES or NO) or message (either answer), firing its completion;
	// returns false when none is open.
	public static bool Answer(bool yes)
	{
		if (openPopUps.Count == 0)
		{
			return false;
		}
		AndroidPopUp popUp = openPopUps[openPopUps.Count - 1];
		openPopUps.RemoveAt(openPopUps.Count - 1);
		popUp.close(yes);
		return true;
	}

	// The player signs out of Google Play (fires ActionPlayerDisconnected when signed in).
	public static void SignOut()
	{
		GooglePlayConnection.disconnect();
	}

	// Forgets everything kept so far (pop-ups, notifications, scores, achievements, sign-in, store, packages).
	public static void Reset()
	{
		openPopUps.Clear();
		notifications.Clear();
		GooglePlayManager.bestScores.Clear();
		GooglePlayManager.achievements.Clear();
		GooglePlayConnection.state = GPConnectionState.STATE_DISCONNECTED;
		AndroidInAppPurchaseManager.reset();
		InstalledPackages = new List<string>();
	}
}
