using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

// The jobs through the outside services' stand-ins (Google Play, notifications, dialogs, billing, ads,
// cross-promotions, rating, localization), each driven with typed commands (see Host).
public class ServicesTests
{
	/// <summary>
	/// Shared by every test as the source of expected ids, names, texts, delays and thresholds.
	/// </summary>
	private static readonly AppEventHandlerData data = AppEventHandlerData.Instance;

	/// <summary>
	/// A null env becomes an empty one. PLAYERPREFS_FILE is set only when prefsJson is given, so a
	/// file a caller placed in env stays unless prefsJson overwrites it. Every test that uses this
	/// helper also fails on any "[error]" line.
	/// </summary>
	private static string run (string commands, string prefsJson = null, IDictionary<string, string> env = null)
	{
		env = env ?? new Dictionary<string, string> ();
		if (prefsJson != null)
		{
			env ["PLAYERPREFS_FILE"] = Host.TempPrefs (prefsJson);
		}
		string output = Host.Run (commands, env);
		Assert.DoesNotContain ("[error]", output);
		return output;
	}

	/// The seven notifications of the data, as the stand-in prints them.
	private static string notifications ()
	{
		// Pairs each delay with the text at the same index, so NotificationsText needs at least as
		// many entries as NotificationsTime. The same expected text serves both going to
		// background and quitting through the dialog.
		return string.Concat (data.NotificationsTime.Select ((t, i) => "[android] notification in " + t + " s \"" + data.GameName + "\": " + data.NotificationsText [i] + "\n"));
	}

	[Fact]
	public void SignInAtStartReportsTheHigherLocalHighscoreAndUnlocksTheAchievementsItReaches ()
	{
		const int highscore = 20000;
		// The saved highscore of 20000 is the local score the sign-in must report.
		string output = run ("wait 3\nshow", "{\"Highscore\":" + highscore + "}");
		// Everything printed before the show echo, that is during the start and the wait.
		string start = output.Substring (0, output.IndexOf ("> show"));
		string signedIn = "[android] google play: signed in\n";
		string report = "[android] leaderboard \"" + data.LeaderboardId + "\": score " + highscore + " submitted\n";
		Assert.Contains (signedIn, start);
		// The report must come after the sign-in, not merely somewhere in the output.
		Assert.True (start.IndexOf (report) > start.IndexOf (signedIn), "no report after the sign-in:\n" + start);
		// Exactly one submission in the whole run, so the score is reported once.
		Assert.Single (Regex.Matches (output, " submitted\n"));
		for (int i = 0; i < data.Achievements.Length; i++)
		{
			// Each achievement is unlocked exactly when 20000 reaches its points: one needing
			// 25000 must print nothing, one needing 5000 must print its line.
			Assert.Equal (highscore >= data.AchievementPoints [i], output.Contains ("[android] achievement unlocked: " + data.Achievements [i] + "\n"));
		}
		// The menu's label shows the seeded score.
		Assert.Contains ("  label Highscore \"" + highscore + "\"\n", Host.Blocks (output) [1]);
	}

	[Fact]
	public void SigningOutOfGooglePlayIsSaved ()
	{
		string file = Host.TempPrefs ();
		List<string> b = Host.Blocks (run ("wait 3\nsignout", null, new Dictionary<string, string> { ["PLAYERPREFS_FILE"] = file }));
		Assert.Equal ("signout\n[android] google play: signed out\n", b [1]);
		// The sign-out survives in the saved file as 0.
		Assert.Equal (0, Host.Saved (file) ["PlayerConnected"].GetInt32 ());
	}

	[Fact]
	public void BackgroundSchedulesTheSevenNotificationsAndForegroundCancelsThem ()
	{
		List<string> b = Host.Blocks (run ("wait 3\nbackground\nforeground"));
		// Guards the count, since the cancel line expects 7.
		Assert.Equal (7, data.NotificationsTime.Length);
		Assert.Equal ("background\n" + notifications (), b [1]);
		Assert.Equal ("foreground\n[android] notifications cancelled (7)\n", b [2]);
	}

	[Fact]
	public void BackKeyOpensTheQuitDialogNoStaysYesSchedulesTheNotificationsAndQuits ()
	{
		// Escape, no, show, escape, yes, show: the dialog must appear both times.
		List<string> b = Host.Blocks (run ("wait 3\nkey escape\nanswer no\nshow\nkey escape\nanswer yes\nshow"));
		string dialog = "[android] dialog \"Quit\": Are you sure you want to quit app? (Yes/No)\n";
		Assert.Equal ("key escape\n" + dialog, b [1]);
		Assert.Equal ("answer no\n", b [2]);
		// After "no" the selection panel is still up.
		Assert.Contains ("panel PanelSelect\n", b [3]);
		Assert.Equal ("key escape\n" + dialog, b [4]);
		Assert.Equal ("answer yes\n" + notifications (), b [5]);
		// "Yes" quits, so the final show never runs: seven commands leave six blocks.
		Assert.Equal (6, b.Count);
	}

	// Play buys only a locked player, and the full edition unlocks them all in its first frame, before any
	// input: no user reaches that purchase. NoAds is hidden in the full edition: `click NoAds hidden`.
	[Fact]
	public void BuyingNoAdsIsRefusedWithBillingUnavailableAndUnlocksNothing ()
	{
		string file = Host.TempPrefs ();
		// The click targets the hidden NoAds button directly; background makes the prefs get
		// written.
		List<string> b = Host.Blocks (run ("wait 3\nclick NoAds hidden\nwait 1\nshow\nbackground", null, new Dictionary<string, string> { ["PLAYERPREFS_FILE"] = file }));
		Assert.Equal ("click NoAds hidden\n[android] purchase \"" + data.noAdsProduct.productId + "\": billing unavailable (response 3)\n", b [1]);
		Assert.Equal ("wait 1\n", b [2]);
		// After the refusal the show lists no NoAds item and plays no buy sound.
		Assert.DoesNotContain ("NoAds", b [3]);
		Assert.DoesNotContain (" buy", Host.Audio (b [3]));
		Dictionary<string, JsonElement> saved = JsonSerializer.Deserialize<Dictionary<string, JsonElement>> (File.ReadAllText (file));
		// The key may be absent; the test passes whether it is missing or holds anything but 1.
		Assert.False (saved.TryGetValue ("NoAds", out JsonElement noAds) && noAds.GetInt32 () == 1);
	}

	// A race ends on its own when its clock runs out, in some 60 to 150 game seconds whatever the seed.
	[Fact]
	public void StartUpAndEndOfRaceInterstitialsPauseTheSoundWhileTheyShow ()
	{
		// TutorialDone lets Play start a race directly, and the 400 s wait outlasts any race, so
		// Menu is clicked after the race has ended.
		List<string> b = Host.Blocks (run ("wait 3\nshow\nwait 2\nshow\nclick Play\nwait 400\nclick Menu\nshow\nwait 2.5\nshow", "{\"TutorialDone\":1}"));
		// The start-up interstitial comes from admob, and the show right after it finds the audio
		// paused.
		Assert.Matches ("\\[admob\\] interstitial ad \"[^\"]+\" shows\n", b [0]);
		Assert.Equal ("audio paused", Host.Audio (b [1]));
		Assert.Matches ("\\[admob\\] interstitial ad \"[^\"]+\" closes\n", b [2]);
		Assert.StartsWith ("audio playing:", Host.Audio (b [3]));
		// Leaving for the menu shows the heyzap "main-menu" interstitial, which closes within 2.5
		// s and lets the music resume.
		Assert.Equal ("click Menu\n[heyzap] interstitial ad \"main-menu\" shows\n", b [6]);
		Assert.Contains ("panel PanelSelect\n", b [7]);
		Assert.Equal ("audio paused", Host.Audio (b [7]));
		Assert.Equal ("wait 2.5\n[heyzap] interstitial ad \"main-menu\" closes\n", b [8]);
		Assert.StartsWith ("audio playing:", Host.Audio (b [9]));
	}

	[Fact]
	public void CrossPromotionIconShowsTheFirstPromotionByOrder ()
	{
		// The promotions file sits beside a temporary prefs file and reaches the program through
		// CROSSPROMOTIONS_FILE.
		string promotions = Path.Combine (Path.GetDirectoryName (Host.TempPrefs ()), "Promotions.json");
		// Listed as orders 3, 1, 2, so taking the first in the list would open c; the lowest
		// order, a, must win.
		File.WriteAllText (promotions, "{\"icons\": [{\"order\": 3, \"url\": \"https://example.com/c\", \"title\": \"C\"}, " +
			"{\"order\": 1, \"url\": \"https://example.com/a\", \"title\": \"A\"}, {\"order\": 2, \"url\": \"https://example.com/b\", \"title\": \"B\"}]}");
		List<string> b = Host.Blocks (run ("wait 3\nshow\nclick CrossPromotion", null, new Dictionary<string, string> { ["CROSSPROMOTIONS_FILE"] = promotions }));
		Assert.Contains ("  button CrossPromotion\n  texture Icon\n", b [1]);
		Assert.Equal ("click CrossPromotion\n[app] open url https://example.com/a\n", b [2]);
	}

	[Fact]
	public void RateUsOpensTheRatingPage ()
	{
		// Blocks are wait, Options, RateUs, so the rating block is the third.
		List<string> b = Host.Blocks (run ("wait 3\nclick Options\nclick RateUs"));
		Assert.Equal ("click RateUs\n[unirate] rating page opens\n", b [2]);
	}

	[Fact]
	public void ChoosingALanguageSetsItAndThePopupShowsItAfterANewStartToo ()
	{
		string file = Host.TempPrefs ();
		// The same prefs file is used again by the second run below.
		List<string> b = Host.Blocks (run ("wait 3\nclick Options\nshow\nchoose Language Spanish\nshow", null, new Dictionary<string, string> { ["PLAYERPREFS_FILE"] = file }));
		Assert.Contains ("  popup Language \"English\"\n", b [2]);
		// The popup reports the choice and the language switches.
		Assert.Equal ("choose Language Spanish\n[ngui] popup \"Language\": Spanish\n[ngui] language Spanish\n", b [3]);
		Assert.Contains ("  popup Language \"Spanish\"\n", b [4]);
		// A fresh run on the same file still shows Spanish, so the choice was saved.
		Assert.Contains ("  popup Language \"Spanish\"\n", Host.Blocks (run ("wait 3\nclick Options\nshow", null, new Dictionary<string, string> { ["PLAYERPREFS_FILE"] = file })) [2]);
	}
}
