/*
 * Connects the app's lifecycle to a native bridge. On wake it subscribes to bridge and game events
 * and makes a capped number of attempts to sign in to the leaderboard service. In Start it clears
 * notifications and unlocks every player product. A successful sign-in loads the player's score,
 * which is merged with the locally saved highscore, reported back when the local one is higher,
 * and used to unlock achievements. Pausing or confirming quit schedules local notifications from
 * the shared data asset, and resuming clears them.
 */
using UnityEngine;
using AlleTro;

using System;

public class AppEventHandler : MonoBehaviour
{
	private static bool enterBackground = false;
	private static bool isiOSorAndroid = false;

	/// <summary>
	/// Limit on saved sign-in attempts; once the count reaches it, initialization only runs again
	/// if the player is recorded as connected.
	/// </summary>
	private int maxConnectionAttemps = 3;

	public static bool IsiOSorAndroid { get { return isiOSorAndroid; } }
	public static bool EnterBackground { get { return enterBackground; } }

	private void Awake ()
	{
		isiOSorAndroid = (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android);

		// Both init routines run on every platform; the platform flag only guards the notification
		// calls in Start and in the quit dialog.
		InitIOS ();
		InitAndroid ();
		EventManager.InitGameCenter += initGameCenterHandler;
	}

	private void InitIOS ()
	{

	}

	private void InitAndroid ()
	{
		Bridge.EnableImmersiveMode ();

		//	 Listen to "player disconnected" event
		Bridge.addEventListener (Bridge.PlayerDisconnected);
		Bridge.OnPlayerDisconnected += OnPlayerDisconnected;

		Bridge.addEventListener (Bridge.GameCenterPlayerAuthenticated);
		Bridge.addEventListener (Bridge.GameCenterLeaderboardScoreLoaded);
		Bridge.OnGameCenterAuth += OnGameCenterAuth;
		Bridge.OnScoreLoaded += OnScoreLoaded;

		EventManager.EndRace += endRaceHandler;

		initGameCenter ();
	}

	private void initGameCenterHandler (object sender, System.EventArgs e)
	{			
		initGameCenter ();
	}

	private void initGameCenter ()
	{
		// A player who is already connected goes through the success path at once, but the attempt
		// counter below still advances.
		if (Bridge.IsPlayerConnected) {
			OnGameCenterAuth (true);
		}

		int lastAttemps = Database.LoadPlayerConnectionAttemps ();
		// Example with the limit of 3 and no saved connection: stored counts 0, 1 and 2 each start
		// sign-in and become 1, 2 and 3, and at 3 no further attempt is made. A saved connection
		// bypasses the limit while the count keeps rising.
		if (Database.LoadPlayerConnected () || lastAttemps < maxConnectionAttemps) {			
			lastAttemps++;
			Database.SavePlayerConnectionAttemps (lastAttemps);
			Database.SaveToDisk ();

			Bridge.initGameCenterManager ();
		}
	}

	private void initPurchases ()
	{
	}

	private void Start ()
	{
		initPurchases ();

		if (isiOSorAndroid) {
			Bridge.RequestNotificationPermissions ();
			Bridge.CancelAllLocalNotifications ();
			Bridge.ApplicationIconBadgeNumber (0);
		}

		// Products flagged free are unlocked first, then the remaining ones, and OnUnlockAll is
		// raised after every index has been passed.
		for (int i = 0; i < AppEventHandlerData.Instance.playerProducts.Length; i++) {
			if (AppEventHandlerData.Instance.playerProducts [i].free) {
				EventManager.OnUnlockPlayer (i);
			}
		}

		for (int i = 0; i < AppEventHandlerData.Instance.playerProducts.Length; i++) {
			if (!AppEventHandlerData.Instance.playerProducts [i].free) {
				EventManager.OnUnlockPlayer (i);
			}
		}

		EventManager.OnUnlockAll ();
	}

	private void OnApplicationPause (bool paused)
	{
		// Progress is written to disk before notifications are scheduled; the resume branch below
		// clears them again.
		if (paused) {
			Database.SaveToDisk ();
			for (int i = 0; i < AppEventHandlerData.Instance.NotificationsTime.Length; i++) {
				// Times and texts are paired by index, so NotificationsText must be at least as
				// long as NotificationsTime.
				Bridge.ScheduleNotification (AppEventHandlerData.Instance.NotificationsTime [i], AppEventHandlerData.Instance.NotificationsText [i], true, 1);
			}
		} else {
			Bridge.CancelAllLocalNotifications ();
			Bridge.ApplicationIconBadgeNumber (0);
		}
	}

	private void OnApplicationDidEnterBackground ()
	{
	}

	private void OnApplicationWillResignActive ()
	{
	}

	private void OnApplicationQuit ()
	{
		Database.SaveToDisk ();
	}

	private void OnDestroy ()
	{
		// Detaches from the static event sources so they stop calling into this destroyed
		// component.
		Bridge.OnPlayerDisconnected -= OnPlayerDisconnected;
		Bridge.OnGameCenterAuth -= OnGameCenterAuth;
		Bridge.OnScoreLoaded -= OnScoreLoaded;
		EventManager.EndRace -= endRaceHandler;
		EventManager.InitGameCenter -= initGameCenterHandler;
	}

	private void Update ()
	{
		// In Unity the Android back button reports as Escape, so it also opens this quit
		// confirmation.
		if (Input.GetKeyUp (KeyCode.Escape)) {
			Dialog dialog = Dialog.Create ("Quit", "Are you sure you want to quit app?", "Yes", "No");
			dialog.OnComplete += OnQuitDialogComplete;
		}
	}

	private void OnQuitDialogComplete (bool result)
	{
		if (result) {
			if (isiOSorAndroid) {
				for (int i = 0; i < AppEventHandlerData.Instance.NotificationsTime.Length; i++) {
					Bridge.ScheduleNotification (AppEventHandlerData.Instance.NotificationsTime [i], AppEventHandlerData.Instance.NotificationsText [i], true, 1);
				}
			}
			Application.Quit ();
		}
	}

	public static bool IsPlayerGameCenterAuthenticated ()
	{
		return Database.LoadPlayerConnected ();
	}

	private void endRaceHandler (object sender, EventArgs e)
	{
		AdsManager.ShowPromotion (false);
	}

	private void OnGameCenterAuth (bool resultIsSucceeded)
	{
		// A leaderboard request saved earlier is honoured once after sign-in and then cleared; the
		// current score is loaded on every success.
		if (resultIsSucceeded) {
			Database.SavePlayerConnected (true);
			if (Database.LoadShowingLeaderboard ()) {
				Database.SaveShowingLeaderboard (false);
				Bridge.showLeaderboard (AppEventHandlerData.Instance.LeaderboardId);
			}
			Bridge.loadCurrentPlayerScore (AppEventHandlerData.Instance.LeaderboardId);
		}
	}

	private void OnScoreLoaded (bool resultIsSucceeded, int loadedScore)
	{
		if (resultIsSucceeded) {			
			// Example: local 20000, loaded 12000: nothing is saved, 20000 is reported, and the
			// 5000 and 15000 achievements unlock. Loaded 35000: it becomes the local highscore and
			// updates the UI, no report follows, and the achievements up to 30000 unlock.
			if (loadedScore > Database.LoadHighscore ()) {
				Database.SaveHighscore (loadedScore);
				Database.SaveToDisk ();

				EventManager.OnUpdateUIHighscore ();
			}
			if (Database.LoadHighscore () > 0) {
				if (Database.LoadHighscore () > loadedScore) {					
					Bridge.reportScore (Database.LoadHighscore (), AppEventHandlerData.Instance.LeaderboardId);
				}
			}

			for (int i = 0; i < AppEventHandlerData.Instance.AchievementPoints.Length; i++) {							
				if (Database.LoadHighscore () >= AppEventHandlerData.Instance.AchievementPoints [i]) {					
					Bridge.UnlockAchievement (AppEventHandlerData.Instance.Achievements [i]);
				}
			}
		}
	}

	private void OnPlayerDisconnected ()
	{			
		Database.SavePlayerConnected (false);
		Database.SaveToDisk ();
	}
}
