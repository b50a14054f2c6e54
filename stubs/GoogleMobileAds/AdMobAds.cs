// Stand-in for the Google Mobile Ads (AdMob) interstitial as the game wraps it (AdMobAds, and
// GoogleMobileAds.Api.AdFailedToLoadEventArgs): a request loads a frame later when an ad unit id is set, else
// fails to load; showing a loaded ad opens it, and it closes 120 frames later.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}
}

public class AdMobAds
{
	public const int ShowFrames = 120;

	private string adUnitId;
	private bool loaded;

	public event EventHandler<EventArgs> OnAdLoaded;
	public event EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs> OnAdFailedToLoad;
	public event EventHandler<EventArgs> OnAdOpening;
	public event EventHandler<EventArgs> OnAdClosed;

	public static AdMobAds Create(string adUnitId)
	{
		return new AdMobAds { adUnitId = adUnitId };
	}

	public void requestAdmobAd()
	{
		EngineHost.Later(1, delegate
		{
			if (string.IsNullOrEmpty(adUnitId))
			{
				OnAdFailedToLoad?.Invoke(this, new GoogleMobileAds.Api.AdFailedToLoadEventArgs { Message = "No ad unit id set" });
				return;
			}
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		});
	}

	public void showAdmobAd()
	{
		if (!loaded)
		{
			return;
		}
		loaded = false;
		Console.WriteLine("[admob] interstitial ad \"" + adUnitId + "\" shows");
		EngineHost.Covering++;
		OnAdOpening?.Invoke(this, EventArgs.Empty);
		EngineHost.Later(ShowFrames, delegate
		{
			EngineHost.Covering--;
			Console.WriteLine("[admob] interstitial ad \"" + adUnitId + "\" closes");
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		});
	}

	public void destroyAdMobAd()
	{
		loaded = false;
	}
}
