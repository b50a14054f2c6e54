/*
 * Holds the app's store, leaderboard, notification and achievement settings in one asset, read
 * through a lazily loaded shared instance. When no asset named AppEventHandlerData is found in a
 * Resources folder, a fresh instance with these field defaults is used. The public getters return
 * the Android variants of the per-store values.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "AppEventHandlerData", menuName = "Template/AppEventHandlerData", order = 1)]
[ExecuteInEditMode]
public class AppEventHandlerData : ScriptableObject
{
	public enum Account
	{
		None,
		AlleTro,
		Wellanor,
		Dradarel,
		FreeWild,
		JalviTra
	}

	[System.Serializable]
	public class ProductData
	{
		public string productId;
		public string analytic;
	}

	[System.Serializable]
	public class PlayerData : ProductData
	{
		public bool free;
	}

	public Account account = Account.Wellanor;

	public string bundleVersionFree = "1.0.0";
	public string bundleVersionFull = "1.0.0";
	public string bundleVersionAndroid = "1.0.0";

	public string bundleIdFree = "com.Car.Speed.Racing.CSR";
	public string bundleIdFull = "com.Car.Speed.Racing.CSR";
	public string bundleIdAndroid = "com.Car.Speed.Racing.CSR";

	public string gameNameFree = "Car Speed Racing";
	public string gameNameFull = "Car Speed Racing";
	public string gameNameAndroid = "Car Speed Racing";

	public string codeGame = string.Empty;

	public string leaderboardIdFree = "gc.topspeedrunnerfree.wellanorgames.com";
	public string leaderboardIdFull = "gc.topspeedrunnerfree.wellanorgames.com";
	public string leaderboardIdAndroid = "gc.topspeedrunnerfree.wellanorgames.com";

	public int bundleVersionCodeAndroid;

	public string BundleVersion {
		get {			
			return bundleVersionAndroid;
		}
	}

	public string BundleId {
		get {			
			return bundleIdAndroid;
		}
	}

	public string GameName {
		get {			
			return gameNameAndroid;			
		}
	}

	public string LeaderboardId {
		get {									
			return leaderboardIdAndroid;
		}
	}

	public int[] NotificationsTime {
		get {
			return notificationsTime;
		}
	}

	public string[] NotificationsText {
		get {
			return notificationsText;
		}
	}

	public PlayerData[] playerProducts;
	public ProductData unlockAllProduct;
	public ProductData noAdsProduct;

	public Texture2D[] dummyIconsCrossPromotion;


	/// <summary>
	/// Achievements and AchievementPoints are paired by index: a highscore at or above
	/// AchievementPoints[i] unlocks Achievements[i], so the name array must be at least as long as
	/// the thresholds.
	/// </summary>
	public string[] Achievements = new string[] {"achievement_slow", "achievement_regular", "achievement_fast", "achievement_faster", "achievement_the_fastest"};
	public int[] AchievementPoints = new int[] {5000, 15000, 30000, 45000, 60000 };

	/// <summary>
	/// Paired by index with notificationsText; both hold seven entries and are scheduled together
	/// when the app pauses or when the player confirms quitting.
	/// </summary>
	private int[] notificationsTime = new int[]{60 * 60 * 48, 60 * 60 * 24 * 5, 60 * 60 * 24 * 7, 60 * 60 * 24 * 15, 2074000, 60 * 60 * 24 * 30, 60 * 60 * 24 * 60};
	private string[] notificationsText = new string[]{"This is crazy! What is going on?", "What?! Someone just beat your high score!", "WOOOW! There is some heavy competition, Can you handle it?!", "OMG! How did you do that?! Show me your skills!", "How is this possible?! Check out!", "Hey! Its time to play!", "OMG?! Someone just beat your high score!"};

	private static AppEventHandlerData instance = null;
	public static AppEventHandlerData Instance {
		get {
			// The Resources lookup runs only while the cached reference is null, so later calls
			// reuse the first object found or created.
			if (instance == null) {
				instance = Resources.Load ("AppEventHandlerData") as AppEventHandlerData;

				if (instance == null) {
					instance = ScriptableObject.CreateInstance<AppEventHandlerData> ();
				}
			}

			return instance;
		}
	}

	/// <summary>
	/// Private, so no other code can build it with new; instances come from the asset or from
	/// CreateInstance.
	/// </summary>
	private AppEventHandlerData ()
	{
	}
}
