/*
 * On iOS and Android, starts the Heyzap SDK through Bridge, prefetches a "main-menu" interstitial
 * and a "save-me" rewarded video, and requests one AdMob ad whose unit id comes from
 * AdsManagerData for the running platform. A loaded AdMob ad is shown two seconds later unless the
 * player owns no-ads or has not finished the tutorial. A failed load falls back to a Heyzap
 * interstitial after the same delay. The static showingAd flag is shared by the instance callbacks
 * and the static ShowPromotion, so no Heyzap interstitial is requested while another ad is up.
 * Heyzap display callbacks pause audio and game time while an ad shows and restore them
 * afterwards.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using AlleTro;

public class AdsManager : MonoBehaviour {

	AdMobAds admobAds;
	/// <summary>
	/// Lets the Heyzap interstitial callbacks raise OnInitGameCenter only until the first ad closes
	/// or fails; the AdMob close handler raises it on its own and then clears this flag.
	/// </summary>
	bool firstAd = true;

	private static bool showingAd = false;

	void Awake()
	{
	}

	// Use this for initialization
	void Start () {


		if (AppEventHandler.IsiOSorAndroid)
		{

			Bridge.startHeyzapAds("YOUR_HEYZAP_PUBLISHER_ID",Bridge.FlagNoOptions);

			Bridge.setDisplayListenerHeyzapAds(Bridge.InterstitialAdDisplayListenerHeyzap);
			Bridge.setDisplayListenerHeyzapAds(Bridge.IncentivizedAdDisplayListenerHeyzap);

			Bridge.InterstitialAdDisplayListenerDelegate += InterstitialAdDisplayListener;

			Bridge.IncentivizedAdDisplayListenerDelegate += IncentivizedAdDisplayListener;

			Bridge.fetchHZInterstitialAd("main-menu");
			Bridge.fetchHZIncentivizedAd("save-me");
			// The AdMob ad is requested only here, in Start. Both the close and failed-load
			// handlers destroy it and detach these handlers, so every later ad comes from Heyzap.
			admobAds = AdMobAds.Create(Application.platform == RuntimePlatform.IPhonePlayer ? AdsManagerData.Instance.iOS_admobPremiumAdUnit : AdsManagerData.Instance.android_admobPremiumAdUnit);
			admobAds.OnAdClosed += HandleOnAdClosed;			
			admobAds.OnAdFailedToLoad += HandleOnAdFailedLoaded;
			admobAds.OnAdOpening += HandleOnAdOpened;
			admobAds.OnAdLoaded += HandleOnAdLoaded;
			admobAds.requestAdmobAd ();
		}
	}

	private void HandleOnAdLoaded(object sender, EventArgs args)
	{
		if (AppEventHandler.IsiOSorAndroid && !Database.LoadNoAds()  && Database.LoadTutorialDone())
		{			
			// Set before the delayed show so that ShowPromotion cannot open a Heyzap interstitial
			// during the two-second wait; HandleOnAdClosed clears it.
			showingAd = true;
			Invoke ("showAdMobPremium", 2.0f);
		}
	}

	private void HandleOnAdFailedLoaded(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
	{
		// Falls back to a Heyzap interstitial two seconds later, still subject to the no-ads and
		// tutorial checks in ShowPromotion.
		StartCoroutine (showPromotionDelayed ());
		admobAds.destroyAdMobAd ();
		admobAds.OnAdClosed -= HandleOnAdClosed; 
		admobAds.OnAdFailedToLoad -= HandleOnAdFailedLoaded;
		admobAds.OnAdLoaded -= HandleOnAdLoaded;
		admobAds.OnAdOpening -= HandleOnAdOpened;
	}

	private void HandleOnAdOpened(object sender, EventArgs args)
	{
		if (Database.LoadSound ())
		{
			EventManager.OnPauseAudioListener ();
		}
	}

	private void HandleOnAdClosed(object sender, EventArgs args)
	{			
		EventManager.OnInitGameCenter ();
		firstAd = false;
		showingAd = false;
		admobAds.destroyAdMobAd ();
		admobAds.OnAdClosed -= HandleOnAdClosed; 
		admobAds.OnAdFailedToLoad -= HandleOnAdFailedLoaded;
		admobAds.OnAdLoaded -= HandleOnAdLoaded;
		admobAds.OnAdOpening -= HandleOnAdOpened;
		if (Database.LoadSound ())
		{
			EventManager.OnUnpauseAudioListener ();
		}
	}

	void showAdMobPremium()
	{
		admobAds.showAdmobAd ();
	}

	private void OnApplicationDidBecomeActive()
	{
	}

	void OnDestroy()
	{
		Bridge.InterstitialAdDisplayListenerDelegate -= InterstitialAdDisplayListener;
		Bridge.IncentivizedAdDisplayListenerDelegate -= IncentivizedAdDisplayListener;
	}

	IEnumerator showPromotionDelayed()
	{
		yield return new WaitForSeconds (2.0f);
		ShowPromotion (false);
	}

	public static void ShowPromotion(bool showBeforeTutorial = false)
	{
		if (AppEventHandler.IsiOSorAndroid && !Database.LoadNoAds())
		{
			if (showBeforeTutorial || Database.LoadTutorialDone())
			{
				if (!showingAd)
				{
					// Show a Heyzap interstitial advertisement.
					Bridge.showHZInterstitialAd("main-menu");
				}
			}
		}
	}	

	public static void ShowIncentiviced()
	{
		if (Bridge.isAvailableHZIncentivizedAd("save-me"))
		{
			// The save-me timer is paused before the video opens; the rewarded callback then
			// resumes play through OnSaveMe or ends the run through OnDeadEnd.
			EventManager.OnPauseSaveMeTimer ();
			Bridge.showHZIncentivizedAd("save-me");
		}
		else
		{
			// With no video ready, a new fetch is started so that a later call may succeed, and
			// the player is asked to try again.
			Bridge.fetchHZIncentivizedAd("save-me");
			Bridge.showMessage("Video not available", "Oops, sorry but we are out of videos. Please try again later.");
		}
	}	

	private void badgeCountRequestSucceededEvent(int badgeCount)
	{
	}

	private void badgeCountRequestFailedEvent(string error)
	{
	}

	#region delegates
	private void InterstitialAdDisplayListener(string state, string tag)
	{
		if (state.Equals("show"))
		{			
			// Analytics
			Bridge.logEventGoogleAnalytics("Ads", "Show Static", tag + (Database.LoadTutorialDone() ? string.Empty : "_ftue"));

			if (Database.LoadSound ()) 
			{
				EventManager.OnPauseAudioListener ();
			}
			showingAd = true;	
			// A time scale of 0 stops FixedUpdate and scaled timers such as WaitForSeconds and
			// Invoke until hide or failed sets it back to 1.
			Time.timeScale = 0;
		}
		else if (state.Equals("hide"))
		{
			if (firstAd)
			{
				EventManager.OnInitGameCenter ();
				firstAd = false;
			}
			showingAd = false;
			if (Database.LoadSound ()) 
			{
				EventManager.OnUnpauseAudioListener ();
			}

			// Prefetches the next interstitial after one closes; the failed branch does not
			// refetch.
			Bridge.fetchHZInterstitialAd("main-menu");
			Time.timeScale = 1;
		}
		else if (state.Equals("failed"))
		{
			if (firstAd)
			{
				EventManager.OnInitGameCenter ();
				firstAd = false;
			}
			showingAd = false;
			Time.timeScale = 1;
		}
		else if (state.Equals("audio_starting"))
		{
			if (Database.LoadSound ()) 
			{
				EventManager.OnPauseAudioListener ();
			}
		}
		else if (state.Equals("audio_finished"))
		{
			if (Database.LoadSound ()) 
			{
				EventManager.OnUnpauseAudioListener ();
			}
		}
	}

	private void IncentivizedAdDisplayListener(string state, string tag)
	{
		if (state.Equals("show"))
		{
			// Analytics
			Bridge.logEventGoogleAnalytics("Ads", "Show Rewarded", tag + (Database.LoadTutorialDone() ? string.Empty : "_ftue"));

			if (Database.LoadSound ()) 
			{
				EventManager.OnPauseAudioListener ();
			}
			showingAd = true;	
			Time.timeScale = 0;
		}
		else if (state.Equals("hide"))
		{
			if (Database.LoadSound ()) 
			{
				EventManager.OnUnpauseAudioListener ();
			}
			Bridge.fetchHZIncentivizedAd("save-me");
			showingAd = false;	
			Time.timeScale = 1;
		}
		else if (state.Equals("failed"))
		{
			showingAd = false;	
			Time.timeScale = 1;
		}
		else if (state.Equals("audio_starting"))
		{
			if (Database.LoadSound ()) 
			{
				EventManager.OnPauseAudioListener ();
			}
		}
		else if (state.Equals("audio_finished"))
		{
			if (Database.LoadSound ()) 
			{
				EventManager.OnUnpauseAudioListener ();
			}
		}
		else if (state.Equals("incentivized_result_complete"))
		{
			// When Offgame is true, the save-me and the gameplay panel are skipped; time scale and
			// audio are restored in either case.
			if (!GameplayData.Offgame)
			{
				EventManager.OnSaveMe ();
				UIManager.Instance.OpenPanelGameplay ();
			}
			Time.timeScale = 1;
			if (Database.LoadSound ()) 
			{
				EventManager.OnUnpauseAudioListener ();
			}
		}
		else if (state.Equals("incentivized_result_incomplete"))
		{			
			// An unfinished rewarded video gives no save, so OnDeadEnd is raised instead.
			EventManager.OnDeadEnd ();
			Time.timeScale = 1;
			if (Database.LoadSound ()) 
			{
				EventManager.OnUnpauseAudioListener ();
			}
		}
	}
	#endregion
}
