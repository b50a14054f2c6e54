/*
 * Runs the console program through Host.Run and checks the loading screen, the player selection
 * and its locks, the saving of the full edition's unlocks on leaving, and the fade into a race
 * after Play. Each test checks the output for "[error]" itself. It then reads numbers from the
 * show blocks with regular expressions, or reads back the saved PlayerPrefs file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

// The console program's jobs, each driven with typed commands (see Host).
public class StartTests
{
	/// <summary>
	/// True only for a key present with value 1; a missing key or 0 gives false.
	/// </summary>
	private static bool saved (Dictionary<string, JsonElement> prefs, string key)
	{
		return prefs.TryGetValue (key, out JsonElement v) && v.GetInt32 () == 1;
	}

	[Fact]
	public void TheGameLoadsAndOpensTheSelection ()
	{
		// The first three shows sample the bar during loading, and the fourth comes after loading
		// is over.
		string output = Host.Run ("wait 0.01\nshow\nwait 0.01\nshow\nwait 0.05\nshow\nwait 2\nshow");
		Assert.DoesNotContain ("[error]", output);
		List<string> s = Host.Shows (output);
		float[] bar = s.Take (3).Select (b => Host.Number (b, "bar LoadingBar (-?\\d+) px")).ToArray ();
		// The bar must grow at each sample and is full at 1200 px by the third, while PanelLoad is
		// still up.
		Assert.True (bar [0] > 0 && bar [0] < bar [1] && bar [1] < bar [2], "the bar grows: " + string.Join (", ", bar));
		Assert.Equal (1200, bar [2]);
		Assert.Contains ("panel PanelLoad\n", s [2]);
		Assert.DoesNotContain ("panel PanelLoad\n", s [3]);
		Assert.Contains ("panel PanelSelect\n", s [3]);
		Assert.Contains ("  button Play\n", s [3]);
		Assert.Contains ("selection player 1\n", s [3]);
	}

	[Fact]
	public void TappingRightAndLeftFocusesTheNextAndPreviousPlayer ()
	{
		string file = Host.TempPrefs ();
		var env = new Dictionary<string, string> { ["PLAYERPREFS_FILE"] = file };
		string output = Host.Run ("wait 3\nshow\ntap right\nwait 1\nshow\ntap right\nwait 1\nshow\ntap right\nwait 1\nshow\ntap left\nwait 1\nshow\nbackground", env);
		Assert.DoesNotContain ("[error]", output);
		List<string> s = Host.Shows (output);
		// Three taps to the right give 1, 2, 3, 3: the selection stops at the third player without
		// wrapping, and one tap left returns to 2.
		Assert.Equal (new float[] { 1, 2, 3, 3, 2 }, s.Select (b => Host.Number (b, "selection player (\\d+)")));
		Dictionary<string, JsonElement> saved = Host.Saved (file);
		foreach (string b in s)
		{
			// Selection numbers start at 1 and unlock keys at 0: player 2 reads UnlockPlayer1.
			int player = (int)Host.Number (b, "selection player (\\d+)") - 1;
			bool unlocked = StartTests.saved (saved, "UnlockPlayer" + player) || StartTests.saved (saved, "UnlockAll");
			// The lock sprite shows exactly when neither that player's key nor UnlockAll is saved
			// as 1.
			Assert.Equal (!unlocked, b.Contains ("  sprite Lock\n"));
		}
	}

	[Theory]
	[InlineData ("background")]
	[InlineData ("quit")]
	public void TheFullEditionsUnlocksAreSaved (string leaving)
	{
		string file = Host.TempPrefs ();
		string output = Host.Run ("wait 3\n" + leaving, new Dictionary<string, string> { ["PLAYERPREFS_FILE"] = file });
		Assert.DoesNotContain ("[error]", output);
		Dictionary<string, JsonElement> saved = Host.Saved (file);
		// Both ways of leaving must write all four unlock flags.
		Assert.All (new[] { "UnlockPlayer0", "UnlockPlayer1", "UnlockPlayer2", "UnlockAll" }, key => Assert.True (StartTests.saved (saved, key), key));
	}

	[Fact]
	public void PlayFadesOutAndStartsTheRaceOneAndAHalfSecondsLater ()
	{
		// The samples fall at 0.5, 1.4, 1.6 and 2.1 s after Play.
		string output = Host.Run ("wait 3\nclick Play\nwait 0.5\nshow\nwait 0.9\nshow\nwait 0.2\nshow\nwait 0.5\nshow");
		Assert.DoesNotContain ("[error]", output);
		List<string> s = Host.Shows (output);
		Assert.Contains ("sprite Fade\n", s [0]);
		// At 0.5 s only the fade is up, with no panel, and at 1.4 s the race hasn't started.
		Assert.DoesNotContain ("panel ", s [0]);
		Assert.DoesNotContain ("panel PanelGameplay", s [1]);
		foreach (string b in s.Skip (2))
		{
			Assert.Contains ("panel PanelGameplay\n", b);
			Assert.Contains ("player lane Middle,", b);
			Assert.True (Host.Number (b, "speed (-?[\\d.]+) m/s") > 1f, b);
			Assert.True (Host.Number (b, "camera (-?[\\d.]+) m behind") > 1f, b);
			Assert.True (Host.Number (b, "behind, (-?[\\d.]+) m up") > 1f, b);
		}
		// The 0.5 s between the last two samples must raise the speed.
		Assert.True (Host.Number (s [3], "speed (-?[\\d.]+) m/s") > Host.Number (s [2], "speed (-?[\\d.]+) m/s"), "the player speeds up");
	}
}
