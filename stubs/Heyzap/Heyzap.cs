// Stand-in for the Heyzap ads SDK (HeyzapAds, HZInterstitialAd, HZVideoAd, HZIncentivizedAd, show options):
// a fetched ad is available; showing it tells the display listener "show", and 120 frames later (the game stops
// time while an ad shows) "incentivized_result_complete" for a rewarded ad, then "hide". An ad not fetched fails.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
	public delegate void AdDisplayListener(string state, string tag);

	public class HZShowOptions
	{
		public string Tag = "default";
	}

	public class HZIncentivizedShowOptions : HZShowOptions
	{
	}

	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;
		public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 1 << 0;

		// Nothing to set up here: ads are fetched by tag, with or without automatic fetching.
		public static void Start(string publisherId, int flags)
		{
		}

		public static void ShowMediationTestSuite()
		{
			Console.WriteLine("[heyzap] mediation test suite opens");
		}
	}

	internal class AdKind
	{
		public const int ShowFrames = 120;

		private string name;
		private bool rewarded;
		private HashSet<string> fetched = new HashSet<string>();
		private AdDisplayListener listener;

		public AdKind(string name, bool rewarded)
		{
			this.name = name;
			this.rewarded = rewarded;
		}

		public void setListener(AdDisplayListener listener)
		{
			this.listener = listener;
		}

		public void fetch(string tag)
		{
			// Makes the tag available at once; no request is made and a fetch never fails.
			fetched.Add(tag ?? "default");
		}

		public bool isAvailable(string tag)
		{
			return fetched.Contains(tag ?? "default");
		}

		public void show(HZShowOptions options)
		{
			string tag = options != null && options.Tag != null ? options.Tag : "default";
			if (!fetched.Remove(tag))
			{
				tell("failed", tag);
				return;
			}
			Console.WriteLine("[heyzap] " + name + " \"" + tag + "\" shows");
			EngineHost.Covering++;
			tell("show", tag);
			// The ad always closes after a fixed 120 frames rather than when the player closes it.
			EngineHost.Later(ShowFrames, delegate
			{
				EngineHost.Covering--;
				Console.WriteLine("[heyzap] " + name + " \"" + tag + "\" closes");
				if (rewarded)
				{
					// A rewarded ad always reports completion; an incomplete result is never sent.
					tell("incentivized_result_complete", tag);
				}
				tell("hide", tag);
			});
		}

		private void tell(string state, string tag)
		{
			if (listener != null)
			{
				listener(state, tag);
			}
		}
	}

	public static class HZInterstitialAd
	{
		private static AdKind kind = new AdKind("interstitial ad", false);

		public static void Fetch(string tag)
		{
			kind.fetch(tag);
		}

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			kind.setListener(listener);
		}

		public static void ShowWithOptions(HZShowOptions options)
		{
			kind.show(options);
		}
	}

	public static class HZVideoAd
	{
		private static AdKind kind = new AdKind("video ad", false);

		public static void Fetch(string tag)
		{
			kind.fetch(tag);
		}

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			kind.setListener(listener);
		}

		public static void ShowWithOptions(HZShowOptions options)
		{
			kind.show(options);
		}
	}

	public static class HZIncentivizedAd
	{
		private static AdKind kind = new AdKind("rewarded video", true);

		public static void Fetch(string tag)
		{
			kind.fetch(tag);
		}

		public static bool IsAvailable(string tag)
		{
			return kind.isAvailable(tag);
		}

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			kind.setListener(listener);
		}

		public static void ShowWithOptions(HZShowOptions options)
		{
			kind.show(options);
		}
	}
}
