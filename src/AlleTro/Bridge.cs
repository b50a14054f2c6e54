/*
 * Gives game code one static API for Android billing, Google Play sign-in and leaderboards,
 * notifications, sharing, native dialogs and Heyzap ads, and forwards each call to the matching
 * native plugin singleton. Results travel the other way. addEventListener hooks one of the handler
 * methods near the end of the class onto a plugin event. That handler turns the plugin's result
 * object into plain bools, strings and ints and raises one of the public static Action fields the
 * game subscribes to. A listener therefore has to be added before the result of the call that
 * triggers it arrives, for example before loadStore or initGameCenterManager reports back.
 */
using UnityEngine;
using System;

namespace AlleTro
{
	public class Bridge : MonoBehaviour
    {
        /// <summary>
        /// App Event IDs
        /// 
        /// They will be used as the name of the events when they are
        /// communicated to the listeners.
        /// </summary>
        public const string ApplicationDidBecomeActive = "APPLICATION_DID_BECOME_ACTIVE";
        public const string ApplicationDidEnterBackground = "APPLICATION_DID_ENTER_BACKGROUND";
        public const string ApplicationWillResignActive = "APPLICATION_WILL_RESIGN_ACTIVE";
        /// <summary>
        /// Of the app event IDs, only the two GameCenter IDs, PlayerDisconnected and
        /// PackageInstalled are matched by addEventListener. The application-state and notification
        /// IDs fall to its default branch and subscribe nothing.
        /// </summary>
        public const string PlayerDisconnected = "PLAYER_DISCONNECTED";
        public const string PackageInstalled = "PACKAGE_INSTALLED";
        public const string GameCenterPlayerAuthenticated = "GAME_CENTER_PLAYER_AUTHENTICATED";
        public const string GameCenterLeaderboardScoreLoaded = "GAME_CENTER_LEADERBOARD_SCORE_LOADED";
        public const string DeviceTokenRecieved = "DEVICE_TOKEN_RECEIVED";
        public const string RemoteNotificationReceived = "REMOTE_NOTIFICATION_RECEIVED";
        /// <summary>
        /// iAP Transaction IDs
        /// 
        /// They will be used as the name of the events when they are
        /// communicated to the listeners.
        /// </summary>
        public const string Purchased = "Purchased";
        public const string Deferred = "Deferred";
        public const string Failed = "Failed";
        public const string Restored = "Restored";

        public const string SKErrorUnknown = "SKErrorUnknown";
        public const string SKErrorClientInvalid = "SKErrorClientInvalid";
        public const string SKErrorPaymentInvalid = "SKErrorPaymentInvalid";
        public const string SKErrorStoreProductNotAvailable = "SKErrorStoreProductNotAvailable";
        public const string SKErrorPaymentNotAllowed = "SKErrorPaymentNotAllowed";
        public const string SKErrorPaymentCancelled = "SKErrorPaymentCancelled";

        /// <summary>
        /// Billing event IDs accepted by addEventListener and removeEventListener; each one maps to
        /// a single AndroidInAppPurchaseManager event.
        /// </summary>
        public const string BillingSetupFinished = "ON_BILLING_SETUP_FINISHED";
        public const string RetrieveProductFinished = "ON_RETRIEVE_PRODUC_FINISHED";
        public const string ProductConsumed = "ON_PRODUCT_CONSUMED";
        public const string ProductPurchased = "ON_PRODUCT_PURCHASED";

        /// <summary>
        /// Result-code strings sent as the code argument of OnTransactionComplete and
        /// OnProductConsumed. The two delegates near the end of the class choose them from the
        /// numeric billing response.
        /// </summary>
        public const string BillingResponseResultUserCanceled = "BILLING_RESPONSE_RESULT_USER_CANCELED";
        public const string BillingHelperUserCancelled = "BILLINGHELPERR_USER_CANCELLED";
        public const string BillingResponseResultBillingUnavailable = "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE";
        public const string BillingResponseResultItemAlreadyOwned = "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED";
        public const string BillingResponseResultItemUnavailable = "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE";
        public const string BillingResponseResultDeveloperError = "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR";
        public const string BillingResponseResultError = "BILLING_RESPONSE_RESULT_ERROR";
        public const string BillingResponseResultItemNotOwned = "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED";

        /// <summary>
        /// Flag names for startHeyzapAds; each selects the Heyzap start flag of the same name.
        /// </summary>
        public const string FlagDisableAutomaticFetching = "FLAG_DISABLE_AUTOMATIC_FETCHING";
        public const string FlagNoOptions = "FLAG_NO_OPTIONS";

        /// <summary>
        /// Tags for setDisplayListenerHeyzapAds; each chooses which ad type's display listener gets
        /// installed.
        /// </summary>
        public const string InterstitialAdDisplayListenerHeyzap = "InterstitialAdDisplayListener";
        public const string VideoAdDisplayListenerHeyzap = "VideoAdDisplayListener";
        public const string IncentivizedAdDisplayListenerHeyzap = "IncentivizedAdDisplayListener";

        /// <summary>
        /// Event handlers
        /// 
        /// They will be raised by Android native events.
        /// </summary>
        public static Action<string, string, string, bool> OnTransactionComplete = delegate(string a,string b,string c,bool d){};
        /// <summary>
        /// Each handler starts as an empty delegate, so the OnXDelegate methods below can raise it
        /// before any game code has subscribed without a null check. Game code attaches handlers
        /// with +=.
        /// </summary>
        public static Action<bool> OnStoreKitInitComplete = delegate(bool a){};
        public static Action<bool> OnRestoreComplete = delegate(bool a){};
        public static Action<bool> OnGameCenterAuth = delegate(bool a){};
	    public static Action<bool,int> OnScoreLoaded = delegate(bool a,int b){};
		public static Action OnApplicationDidBecomeActive = delegate{};
        public static Action OnApplicationDidEnterBackground = delegate{};
        public static Action OnApplicationWillResignActive = delegate{};
		public static Action OnPlayerDisconnected = delegate{};
        public static Action<bool> OnBillingConnected = delegate(bool a) {};
        public static Action<bool> OnRetrieveProductFinished = delegate(bool a) {};
        public static Action<bool,string,string> OnProductConsumed = delegate(bool a,string b,string c) {};
        public static Action<string, bool> OnPackageInstalled = delegate (string a, bool b){};

        public static Action OnProductViewDismissed = delegate() {};
        public static Action OnShowMoreAppFailed = delegate() {};

        public static Action<byte[], string> OnTokenReceived = delegate(byte[] a,string b){};

        /// <summary>
        /// These are declared as events, unlike the fields above, so code outside the class can
        /// only add or remove handlers and cannot invoke or replace them.
        /// </summary>
        public static event Action<int> badgeCountRequestSucceededEventPlayhaven = delegate(int a){};
        public static event Action<string> badgeCountRequestFailedEventPlayhaven = delegate(string a){};
        public static event Action<string, string> contentDismissedEventPlayhaven = delegate(string a, string b){};
        public static event Action<string, string> contentRequestFailedEventPlayhaven = delegate(string a, string b){};

        /// <summary>
        /// Raised by the three Heyzap display listener methods at the end of the class, with the
        /// state and tag that Heyzap reports.
        /// </summary>
        public static event Action<string, string> InterstitialAdDisplayListenerDelegate = delegate(string a,string b){};
        public static event Action<string, string> VideoAdDisplayListenerDelegate = delegate(string a, string b) { };
        public static event Action<string, string> IncentivizedAdDisplayListenerDelegate = delegate(string a, string b) { };

        /// <summary>
        /// Invokable API functions
        /// </summary>
        public static void SubscribeInAppPurchases(){
        }

        public static void suscribeToListeners(){
        }

        /// <summary>
        /// Subscribes the matching handler method below to its native plugin event; unknown ids do
        /// nothing. Calling it twice with the same id adds the handler twice, so the public Action
        /// then fires twice per event. The billing-setup and product-retrieval handlers unsubscribe
        /// themselves after their first callback, so those two ids must be added again before each
        /// later setup or retrieval.
        /// </summary>
        public static void addEventListener(string id)
        {
            switch (id)
            {
            case GameCenterPlayerAuthenticated:
                GooglePlayConnection.ActionConnectionResultReceived += OnGameCenterAuthDelegate;
                break;
            case GameCenterLeaderboardScoreLoaded:
                GooglePlayManager.ActionScoresListLoaded += OnScoreLoadedDelegate;
                break;
            case PlayerDisconnected:
                GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnectedDelegate;
                    break;
                case BillingSetupFinished:
                    AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnectedDelegate;
                    break;
			case RetrieveProductFinished:
					AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinishedDelegate;
                    break;
                case ProductConsumed:
                    AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumedDelegate;
                    break;
                case ProductPurchased:
                    AndroidInAppPurchaseManager.ActionProductPurchased += OnTransactionCompleteDelegate;
                    break;
                case PackageInstalled:
                    AndroidNativeUtility.OnPackageCheckResult += checkPackageInstalled;
                    break;
            default:
                break;
            }
        }
        /// <summary>
        /// Mirrors addEventListener case by case. Each call removes one subscription of the same
        /// handler, so every add needs its own remove.
        /// </summary>
        public static void removeEventListener(string eventID)
        {
            switch (eventID)
            {
            case Bridge.GameCenterPlayerAuthenticated:
                GooglePlayConnection.ActionConnectionResultReceived -= OnGameCenterAuthDelegate;
                break;
            case Bridge.GameCenterLeaderboardScoreLoaded:
                GooglePlayManager.ActionScoresListLoaded -= OnScoreLoadedDelegate;
                break;
            case Bridge.PlayerDisconnected:
                GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnectedDelegate;
                    break;
                case Bridge.BillingSetupFinished:
                    AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnectedDelegate;
                    break;
			case RetrieveProductFinished:
					AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinishedDelegate;
                    break;
                case ProductConsumed:
                    AndroidInAppPurchaseManager.ActionProductConsumed -= OnProductConsumedDelegate;
                    break;
                case ProductPurchased:
                    AndroidInAppPurchaseManager.ActionProductPurchased -= OnTransactionCompleteDelegate;
                    break;
                case PackageInstalled:
                    AndroidNativeUtility.OnPackageCheckResult -= checkPackageInstalled;
                    break;
            default:
                break;
            }
        }

		/// <summary>
		/// Starts Google Play sign-in. The outcome reaches OnGameCenterAuth only if
		/// GameCenterPlayerAuthenticated was added as a listener first.
		/// </summary>
		public static void initGameCenterManager(){
			GooglePlayConnection.Instance.Connect();
		}
        
    /// <summary>
    /// Starts billing setup. Completion reaches OnBillingConnected once, through the self-removing
    /// OnBillingConnectedDelegate, if BillingSetupFinished is being listened for.
    /// </summary>
    public static void loadStore()
    {
        AndroidInAppPurchaseManager.Instance.LoadStore();
    }

    public static void addProduct (string packId)
    {
        AndroidInAppPurchaseManager.Instance.AddProduct(packId);
    }

    /// <summary>
    /// The outcome comes back through OnTransactionCompleteDelegate and OnTransactionComplete when
    /// ProductPurchased is being listened for.
    /// </summary>
    public static void buyProduct (string productId)
    {
        AndroidInAppPurchaseManager.Instance.Purchase(productId);
    }

    // Android doesn't have a specific way for restoring purchases.
    public static void restorePurchases(){
    }

    /// <summary>
    /// Looks the product up in the purchase manager's inventory. Returns an empty string instead of
    /// null when the inventory has no details for that id.
    /// </summary>
    public static String getProductLocalizedPrice (string productId)
    {
        GoogleProductTemplate androidProduct = AndroidInAppPurchaseManager.Instance.Inventory.GetProductDetails(productId);
        if (androidProduct != null)
        {
            return androidProduct.LocalizedPrice;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Returns a platform-neutral copy of the details, or null when the inventory has none. The
    /// null check keeps ProductTemplate.Cast from dereferencing a missing product.
    /// </summary>
    public static ProductTemplate GetProductById(string productId)
    {
        GoogleProductTemplate androidProduct = AndroidInAppPurchaseManager.Instance.Inventory.GetProductDetails(productId);
        return androidProduct != null ? ProductTemplate.Cast(androidProduct) : null;
    }

    /// <summary>
    /// Completion is reported once through OnRetrieveProductFinished, provided
    /// RetrieveProductFinished was added as a listener before this call's result arrives.
    /// </summary>
    public static void RetrieveProducDetails()
    {
        AndroidInAppPurchaseManager.Instance.RetrieveProducDetails();
    }

    public static bool IsProductPurchased(string packId)
    {
        return AndroidInAppPurchaseManager.Instance.Inventory.IsProductPurchased(packId);
    }

    /// <summary>
    /// The result reaches OnProductConsumed when ProductConsumed is being listened for; that
    /// handler stays subscribed across calls.
    /// </summary>
    public static void Consume(string packId)
    {
        AndroidInAppPurchaseManager.Instance.Consume(packId);
    }
		
    /// <summary>
    /// The answer comes back through checkPackageInstalled and OnPackageInstalled only if
    /// PackageInstalled was added as a listener.
    /// </summary>
    public static void CheckIsPackageInstalled(string packageId) {
        AndroidNativeUtility.Instance.CheckIsPackageInstalled (packageId);
    }

        // Android doesn't have a specific way for registering for notifications.
        public static void RequestNotificationPermissions()
        {
        }

        public static void CancelAllLocalNotifications()
        {
            AndroidNotificationManager.Instance.CancelAllLocalNotifications();
        }

        // Android doesn't let you set the badges for an installed application.
        public static void ApplicationIconBadgeNumber(int badges)
		{
		}

    public static void ScheduleNotification(int time, string message, bool sound, int badges)
            {
                // The notification title is always the game name from AppEventHandlerData; the
                // message and time go straight to the notification manager.
                AndroidNotificationManager.Instance.ScheduleLocalNotification(AppEventHandlerData.Instance.GameName, message, time);
    }

    // Android doesn't need to register for remote notifications.
    public static void RegisterForRemoteNotifications()
    {
    }

    public static void showMessage(string title, string message)
    {
        // The native message object is dropped, so the caller cannot learn when the box closes;
        // Message.Create returns an object that reports that.
        AndroidMessage.Create(title, message);
    }

    public static void loadCurrentPlayerScore(string leaderboardId)
    {
        // Asks for one all-time, global, player-centered score. OnScoreLoadedDelegate then reads
        // the player's entry from that same all-time global slice when
        // GameCenterLeaderboardScoreLoaded is being listened for.
        GooglePlayManager.Instance.LoadPlayerCenteredScores(leaderboardId, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL, 1);
    }

    public static void reportScore(long score, string leaderboardId)
    {
        // The arguments are reordered into the plugin's leaderboard-first order.
        GooglePlayManager.Instance.SubmitScoreById(leaderboardId, score);
    }

    public static void showLeaderboard(string leaderboardId)
    {
        GooglePlayManager.Instance.ShowLeaderBoardById(leaderboardId);
    }

    public static void showLeaderboards()
    {
        GooglePlayManager.Instance.ShowLeaderBoardsUI();
    }

    public static void openUrl(string url)
    {
        Application.OpenURL(url);
    }

    public static void sendMail(string subject, string email)
    {
        // The subject and email arguments become SendMail's third and fourth arguments, with empty
        // strings before them and null after.
        AndroidSocialGate.SendMail(string.Empty,string.Empty,subject,email,null);
    }

    public static void startShareIntent(string caption, string message)
    {
        AndroidSocialGate.StartShareIntent(caption, message, string.Empty);
    }

    public static void viewStoreProduct(string id)
    {
        // The id is opened as a URL, so callers must pass a full store link rather than a bare
        // product id.
        Application.OpenURL(id);
    }

        public static void EnableImmersiveMode() 
        {
            ImmersiveMode.instance.EnableImmersiveMode();    
        }

    public static void UnlockAchievement(string id)
    {
        GooglePlayManager.Instance.UnlockAchievement(id);
    }

    private static void startSessionGoogleAnalytics() 
        {
        }
    
    public static void EnableAdvertisingIdCollection (bool mode) {}

        public static void StopSessionGoogleAnalytics()
        {
    }

    public static void logEventGoogleAnalytics(string eventCategory, string eventAction) 
    {
    }
    
    public static void logEventGoogleAnalytics(string eventCategory, string eventAction, string eventLabel) 
    {
    }

    public static void logEventGoogleAnalytics(string eventCategory, string eventAction, string eventLabel, int eventValue) 
    {
    }

    public static void logSoftCurrencyPurchase(string category, string action, string label)
    {
    }

    public static void logRealMoneyPurchase(string productId, int quantity, string affiliation, string localizedPrice)
    {
    }
        
        public static void logScreenGoogleAnalytics(string title) 
    {
    }
    
    public static string UserId {
        // Always an empty string on this platform.
        get { return string.Empty;}
    }
        
    private static double secondsFromUnixStartUntillNow()
    {
        return 0;
    }

    private static void sendPendingEvents()
    {
    }

        public static void startHeyzapAds(string ID, string flag)
        {
            // Passes ID to Heyzap with the SDK flag that matches flag. Any value other than the
            // two flag constants misses both cases, and Heyzap is not started.
            switch (flag)
            {
                case FlagDisableAutomaticFetching:
                    Heyzap.HeyzapAds.Start(ID, Heyzap.HeyzapAds.FLAG_DISABLE_AUTOMATIC_FETCHING);
                    break;
                case FlagNoOptions:
                    Heyzap.HeyzapAds.Start(ID, Heyzap.HeyzapAds.FLAG_NO_OPTIONS);
                    break;
            }
        }

        public static void setDisplayListenerHeyzapAds(string tag)
        {
            // Installs one of the three forwarding methods at the end of the class as the display
            // listener for that ad type, so later state changes reach the matching ...Delegate
            // event. Unknown tags install nothing.
            switch (tag)
            {
                case InterstitialAdDisplayListenerHeyzap:
                    Heyzap.HZInterstitialAd.SetDisplayListener(InterstitialAdDisplayListener);
                    break;
                case VideoAdDisplayListenerHeyzap:
                    Heyzap.HZVideoAd.SetDisplayListener(VideoAdDisplayListener);
                    break;
                case IncentivizedAdDisplayListenerHeyzap:
                    Heyzap.HZIncentivizedAd.SetDisplayListener(IncentivizedAdDisplayListener);
                    break;
            }
        }
        
        public static void showMediationTestSuiteHeyzapAds()
        {
            Heyzap.HeyzapAds.ShowMediationTestSuite();
        }

        public static void showHZInterstitialAd(string tag)
        {
            Heyzap.HZInterstitialAd.ShowWithOptions(new Heyzap.HZShowOptions()
                { Tag = tag });
        }

        public static void showHZIncentivizedAd(string tag)
        {
            Heyzap.HZIncentivizedAd.ShowWithOptions(new Heyzap.HZIncentivizedShowOptions()
                { Tag = tag });
        }

        public static void showHZVideoAd(string tag)
        {
            Heyzap.HZVideoAd.ShowWithOptions(new Heyzap.HZShowOptions()
                { Tag = tag });
        }

        public static void fetchHZInterstitialAd(string adID)
        {
            Heyzap.HZInterstitialAd.Fetch(adID);
        }

        public static void fetchHZIncentivizedAd(string tag)
        {
            Heyzap.HZIncentivizedAd.Fetch(tag);
        }

        public static void fetchHZVideoAd(string tag)
        {
            Heyzap.HZVideoAd.Fetch(tag);
        }

        public static bool isAvailableHZIncentivizedAd(string tag)
        {
            return Heyzap.HZIncentivizedAd.IsAvailable(tag);
        }

        /* 
         * Conversions from native objects to common objects
         */

        // What to do when the authentication is done, emitting an App Event
        public static void OnGameCenterAuthDelegate(GooglePlayConnectionResult result)
        {
            OnGameCenterAuth.Invoke(result.IsSuccess);
        }

        // What to do when the scores are loaded, emitting an App Event
        public static void OnScoreLoadedDelegate(GP_LeaderboardResult result)
        {
            // Both the leaderboard and the player's entry can be missing. With no leaderboard the
            // handler raises (false, 0). With no entry it keeps the result's success flag but
            // sends 0, so a successful load where the player has no score yields (true, 0).
            GPLeaderBoard board = result.Leaderboard;
            if(board != null){
                GPScore score = board.GetCurrentPlayerScore(
                    GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
                if(score != null){
                // Cast to int because OnScoreLoaded carries an int score.
                OnScoreLoaded(result.isSuccess,(int)score.score);
                }else{
                OnScoreLoaded(result.isSuccess,0);
                }
            }else{
                OnScoreLoaded(false,0);
            }
        }

        // What to do when the player is disconnected, emitting an App Event
        public static void OnPlayerDisconnectedDelegate()
        {
            OnPlayerDisconnected();
        }

        // What to do when billing is connected, emitting an App Event
        public static void OnBillingConnectedDelegate(BillingResult result)
        {
			// Unsubscribes before raising, so this handler serves a single billing setup;
			// addEventListener(BillingSetupFinished) must be called again to hear a later one.
			AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnectedDelegate;
            OnBillingConnected(result.isSuccess);
        }

        public static void OnRetriveProductsFinishedDelegate(BillingResult result)
        {
			// Also one-shot: the handler removes itself, so each retrieval that should be reported
			// needs a fresh addEventListener(RetrieveProductFinished).
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinishedDelegate;
            OnRetrieveProductFinished(result.isSuccess);
        }

        // What to do when a transaction is complete, emitting an App Event
        public static void OnTransactionCompleteDelegate(BillingResult result)
        {
            // Maps the numeric response to a result-code string. The first argument is always
            // empty and the second is the purchase's SKU. For example, response 7 raises ("", SKU,
            // BillingResponseResultItemAlreadyOwned, isSuccess). Codes not listed, including 0,
            // send an empty code string.
            switch (result.response)
            {
                case 1:
                    OnTransactionComplete(string.Empty, result.purchase.SKU, BillingResponseResultUserCanceled, result.isSuccess);
                    break;
                case -1005:
                    OnTransactionComplete(string.Empty, result.purchase.SKU, BillingHelperUserCancelled, result.isSuccess);
                    break;
                case 3:
                    OnTransactionComplete(string.Empty, result.purchase.SKU, BillingResponseResultBillingUnavailable, result.isSuccess);
                    break;
                case 7:
                    OnTransactionComplete(string.Empty, result.purchase.SKU, BillingResponseResultItemAlreadyOwned, result.isSuccess);
                    break;
                case 4:
                    OnTransactionComplete(string.Empty, result.purchase.SKU, BillingResponseResultItemUnavailable, result.isSuccess);
                    break;
                case 5:
                    OnTransactionComplete(string.Empty, result.purchase.SKU, BillingResponseResultDeveloperError, result.isSuccess);
                    break;
                case 6:
                    OnTransactionComplete(string.Empty, result.purchase.SKU, BillingResponseResultError, result.isSuccess);
                    break;
                case 8:
                    OnTransactionComplete(string.Empty, result.purchase.SKU, BillingResponseResultItemNotOwned, result.isSuccess);
                    break;
                default:
                    OnTransactionComplete(string.Empty, result.purchase.SKU, string.Empty, result.isSuccess);
                    break;
            }
        }

        public static void OnProductConsumedDelegate(BillingResult result)
        {
            // Same code mapping as OnTransactionCompleteDelegate, except that the success flag
            // comes first and there is no leading empty string.
            switch (result.response)
            {
                case 1:
                    OnProductConsumed(result.isSuccess, result.purchase.SKU, BillingResponseResultUserCanceled);
                    break;
                case -1005:
                    OnProductConsumed(result.isSuccess, result.purchase.SKU, BillingHelperUserCancelled);
                    break;
                case 3:
                    OnProductConsumed(result.isSuccess, result.purchase.SKU, BillingResponseResultBillingUnavailable);
                    break;
                case 7:
                    OnProductConsumed(result.isSuccess, result.purchase.SKU, BillingResponseResultItemAlreadyOwned);
                    break;
                case 4:
                    OnProductConsumed(result.isSuccess, result.purchase.SKU, BillingResponseResultItemUnavailable);
                    break;
                case 5:
                    OnProductConsumed(result.isSuccess, result.purchase.SKU, BillingResponseResultDeveloperError);
                    break;
                case 6:
                    OnProductConsumed(result.isSuccess, result.purchase.SKU, BillingResponseResultError);
                    break;
                case 8:
                    OnProductConsumed(result.isSuccess, result.purchase.SKU, BillingResponseResultItemNotOwned);
                    break;
                default:
                    OnProductConsumed(result.isSuccess, result.purchase.SKU, string.Empty);
                    break;
            }
        }

        public static void checkPackageInstalled(AN_PackageCheckResult result) {
            // A null result is dropped without raising OnPackageInstalled.
            if(result != null) {
                OnPackageInstalled(result.packageName, result.IsSucceeded);
            }
        }

        public static void InterstitialAdDisplayListener(string state, string tag)
        {
            // Forwards Heyzap's state and tag to the public event. setDisplayListenerHeyzapAds
            // installs this method; the video and incentivized methods below work the same way.
            InterstitialAdDisplayListenerDelegate(state, tag);
        }

        public static void VideoAdDisplayListener(string state, string tag)
        {
            VideoAdDisplayListenerDelegate(state, tag);
        }

        public static void IncentivizedAdDisplayListener(string state, string tag)
        {
            IncentivizedAdDisplayListenerDelegate(state, tag);
        }

        public static bool IsStoreLoaded
        {
            get
            {
                // True once the purchase manager has loaded its inventory. The price and product
                // lookups above read that inventory.
                return AndroidInAppPurchaseManager.Instance.IsInventoryLoaded;
            }
        }

        public static bool IsPlayerConnected
        {
            get
            {
                // Only STATE_CONNECTED counts; every other connection state reads as false.
                return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
            }
        }

        public static bool IsConnected
        {
            get
            {
                // Reports the purchase manager's billing connection. This is separate from the
                // Google Play player connection checked by IsPlayerConnected.
                return AndroidInAppPurchaseManager.Instance.IsConnected;
            }
        }
    }
}
