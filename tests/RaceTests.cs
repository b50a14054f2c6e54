using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The race rules and the spawner: each job driven through the console program (see Host), then the rules'
// branches in a small scene of their own. The game seeds Random from the clock: every check holds for any seed.
[Collection ("engine")]
public class RaceTests : IDisposable
{
	private static readonly string[] lanes = { "Left", "MiddleLeft", "Middle", "MiddleRight", "Right" };
	private const string play = "wait 4.5\nclick Play\nwait 2\n"; // the race has run for half a second
	private const string tutorialDone = "{\"TutorialDone\":1}";

	/// What one `show` printed.
	private sealed class Show
	{
		public readonly string Text, Lane;
		public readonly int Distance;
		public readonly float Speed;
		public readonly List<(int Lane, int Ahead, string Lit)> Traffic = new (), Shots = new ();

		public Show (string text)
		{
			Text = text;
			Match p = Regex.Match (text, @"^player lane (\w+), distance (-?\d+) m, speed (-?[\d.]+) m/s", RegexOptions.Multiline);
			if (p.Success)
			{
				Lane = p.Groups [1].Value;
				Distance = int.Parse (p.Groups [2].Value);
				Speed = float.Parse (p.Groups [3].Value, CultureInfo.InvariantCulture);
			}
			foreach (Match m in Regex.Matches (text, @"^(traffic|shot) (\w+) ([+-]?\d+) m(?: indicator (\w+))?", RegexOptions.Multiline))
			{
				(m.Groups [1].Value == "shot" ? Shots : Traffic).Add ((Array.IndexOf (lanes, m.Groups [2].Value), int.Parse (m.Groups [3].Value), m.Groups [4].Value));
			}
		}

		public int LaneIndex => Array.IndexOf (lanes, Lane);

		public string Label (string name)
		{
			Match m = Regex.Match (Text, "label " + name + " \"([^\"]*)\"");
			return m.Success ? m.Groups [1].Value : null;
		}

		public bool Has (string text) => Text.Contains (text);

		public string Audio => Regex.Match (Text, "^audio.*$", RegexOptions.Multiline).Value + " ";
	}

	private static string run (string commands, string prefs, params string[] args)
	{
		return Host.Run (commands, new Dictionary<string, string> { ["PLAYERPREFS_FILE"] = prefs ?? Host.TempPrefs (tutorialDone) }, args);
	}

	private static List<Show> shows (string output)
	{
		return Host.Shows (output).Select (b => new Show (b)).ToList ();
	}

	private static string every (float seconds, int count)
	{
		return string.Concat (Enumerable.Repeat ("wait " + seconds.ToString (CultureInfo.InvariantCulture) + "\nshow\n", count));
	}

	// No exception in game code; in the tutorial only the one Unity logs too (ItemSlipsteam.GetItem on an inactive item).
	private static void noErrors (string output, bool tutorial = false)
	{
		string[] errors = output.Split ('\n').Where (l => l.StartsWith ("[error]")).ToArray ();
		Assert.True (errors.All (e => tutorial && e.Contains ("'ItemSlipsteam' is inactive")), string.Join ("\n", errors));
	}

	//-- The jobs, run as a user runs them ---------------------------------------------------------

	[Fact]
	public void TapsSteerThePlayerOneLaneAtATimeUpToTheEdge ()
	{
		// Within the first two seconds no car is near enough to bump the player.
		string output = run (play + "show\n" + string.Concat ("left left left right right right".Split (' ').Select (side => "tap " + side + "\nwait 0.25\nshow\n")), null);
		noErrors (output);
		Assert.Equal (new[] { "Middle", "MiddleLeft", "Left", "Left", "MiddleLeft", "Middle", "MiddleRight" }, shows (output).Select (s => s.Lane));
	}

	[Fact]
	public void TrafficAheadSignalsItsLaneChangesAndIsBumpedOrBlownUp ()
	{
		string output = run (play + every (0.25f, 240), null);
		noErrors (output);
		List<Show> s = shows (output);
		// A lit indicator, then within 4 s a car in a lane on that side where that car can be (closing in at most 25 m a show).
		bool signalled = Enumerable.Range (0, s.Count).Any (i => s [i].Traffic.Where (t => t.Lit != "").Any (t =>
			s.Skip (i + 1).Take (16).Select ((b, k) => (b, k + 1)).Any (x => x.b.Traffic.Any (u =>
				(t.Lit == "left" ? u.Lane < t.Lane : u.Lane > t.Lane) && u.Ahead <= t.Ahead + 5 && u.Ahead >= t.Ahead - 25 * x.Item2 - 5))));
		Assert.True (signalled, "no car moved to the side its indicator showed");
		Assert.Matches (" (hitFront|hitSide|explosion) ", s.Last ().Audio);
	}

	[Fact]
	public void CatchingASlipstreamCountsAComboUntilNoneFollowsFor2Seconds ()
	{
		string output = run (play + every (0.25f, 240), null);
		noErrors (output);
		List<Show> s = shows (output);
		int i = s.FindIndex (b => b.Label ("Combo") != null);
		Assert.True (i > 0, "no combo in a minute");
		Assert.Matches ("^x[1-9]$", s [i + 1].Label ("Combo")); // the label's text is set a frame after its group shows
		Assert.Equal ("COMBO +10", s [i].Label ("AddScore"));
		Assert.True (s [i].Distance >= s [i - 1].Distance + 10, "the combo's meters: " + s [i - 1].Distance + " -> " + s [i].Distance);
		int end = s.FindIndex (i, b => b.Label ("Combo") == null);
		Assert.True (end > 0 && (end - i) * 0.25f >= 2f, "the combo shows for at least 2 s, then goes: " + i + " .. " + end);
	}

	[Fact]
	public void ThreeTurboItemsStartATurboThatEndsTenSecondsLater ()
	{
		// Only the first race's tutorial puts the items in the player's lane: its prompts are followed, then its
		// turbo step (input blocked) runs into them.
		string output = run ("wait 3\nclick Play\nwait 8\ntap left\nwait 8\ntap right\nwait 8\ntap left\nwait 8\ntap right\n" + every (0.5f, 60), Host.TempPrefs ());
		noErrors (output, true);
		List<Show> s = shows (output);
		int on = s.FindIndex (b => b.Has ("sprite TurboBar"));
		Assert.True (on > 0, "no turbo");
		int[] taken = s.Take (on).Select (b => b.Label ("Turbos")).Where (t => t != null).Distinct ().Select (int.Parse).ToArray ();
		// counting up to 2 (two items may be taken between two shows)
		Assert.True (taken.Last () is > 0 and < 3 && taken.SequenceEqual (taken.Order ()), string.Join (", ", taken));
		Assert.Equal ("3", s [on].Label ("Turbos"));
		int off = s.FindIndex (on, b => !b.Has ("sprite TurboBar"));
		Assert.True (off > 0, "the turbo does not end");
		Assert.True (s.Skip (on).Take (off - on).Max (b => b.Speed) > 80f, "no turbo speed");
		Assert.InRange ((off - on) * 0.5f, 9.5f, 10.5f);
		// counting anew (the tutorial's items may still be ahead); the label follows a frame after the bar
		Assert.InRange (int.Parse (s [off + 1].Label ("Turbos")), 0, 1);
	}

	[Fact]
	public void CrossingACheckpointAddsTimeToTheClock ()
	{
		// Traffic faster than the player keeps out of its way: the first gate, 1000 m on, comes 20.5 s into the race.
		string output = run (play + "wait 18.5\n" + every (0.5f, 8), null, "--set", "speedTraffic=60");
		noErrors (output);
		List<Show> s = shows (output);
		int[] time = s.Select (b => int.Parse (b.Label ("Time"))).ToArray ();
		int i = Enumerable.Range (1, s.Count - 1).FirstOrDefault (k => time [k] > time [k - 1]);
		Assert.True (i > 0, "the clock only goes down: " + string.Join (" ", time));
		Assert.InRange (time [i] - time [i - 1], 19, 20);
		Assert.DoesNotContain (" checkpoint ", s [i - 1].Audio);
		Assert.Contains (" checkpoint ", s [i].Audio);
		Assert.True (time.Last () < time [i], "the clock runs on");
	}

	[Fact]
	public void RunningOutOfTimeEndsInTheSaveMePanelUnlessACheckpointIsCrossedCoasting ()
	{
		// With the road to itself (traffic faster than it) the player's run is the same every time: the clock runs
		// out 100 s in, 8 m before the fifth gate, which it crosses coasting; then 115 s in, far from the sixth.
		string output = run (play + "wait 99.4\n" + every (0.05f, 12) + "wait 14\n" + every (0.5f, 14), null, "--set", "speedTraffic=60");
		noErrors (output);
		List<Show> s = shows (output);
		int coast = s.FindIndex (b => b.Label ("Time") == "0");
		Assert.True (coast > 0 && coast < 12, "no time out 100 s in");
		Assert.True (s [coast].Speed < s [coast - 1].Speed, "the player coasts");
		int on = s.FindIndex (coast, b => int.Parse (b.Label ("Time")) > 10);
		Assert.True (on > 0 && on < 12, "no checkpoint crossed coasting");
		Assert.True (s [12].Speed > 45f && s.Take (13).All (b => !b.Has ("panel PanelSaveMe")), "the race carries on");
		int dead = s.FindIndex (b => b.Has ("panel PanelSaveMe"));
		Assert.True (dead > 12, "no save-me panel");
		Assert.True (s [dead].Has ("  button SaveMe\n") && s [dead].Label ("SaveMeTimer") != null && s [dead].Speed < 1f, s [dead].Text);
		Assert.True (s.Skip (12).Take (dead - 12).Any (b => b.Label ("Time") == "0" && b.Speed > 1f), "the player coasts to a stop first");
	}

	[Fact]
	public void AFrontHitSlowsThePlayerAndBumpsItALane ()
	{
		string output = run (play + every (0.25f, 240), null);
		noErrors (output);
		List<Show> s = shows (output);
		int i = s.FindIndex (b => b.Audio.Contains (" hitPlayerFront "));
		Assert.True (i > 0, "no front hit in a minute");
		Assert.True (s [i].Speed < s [i - 1].Speed - 10f, "speed " + s [i - 1].Speed + " -> " + s [i].Speed);
		string moved = s.Skip (i).Take (5).Select (b => b.Lane).FirstOrDefault (l => l != s [i - 1].Lane);
		Assert.True (moved != null && Math.Abs (Array.IndexOf (lanes, moved) - s [i - 1].LaneIndex) == 1, s [i - 1].Lane + " -> " + moved);
	}

	[Fact]
	public void TheFirstRaceRunsTheTutorialToItsEndAndSavesItDone ()
	{
		string file = Host.TempPrefs ();
		string output = run ("wait 3\nclick Play\nwait 8\nshow\ntap right\nwait 0.5\nshow\ntap left\nwait 8\nshow\ntap right\nwait 8\nshow\n"
			+ "tap right\nwait 8\nshow\ntap right\nwait 1\nshow\ntap left\nwait 0.5\nshow\n" + every (1f, 25), file);
		noErrors (output, true);
		List<Show> s = shows (output);
		// Each step stops the player behind a car and waits, showing which side to tap; a tap to the other side does nothing.
		Assert.True (s.Take (5).All (b => b.Speed < 1f && b.Label ("Time") == null && b.Label ("Distance") == null), "paused, clock and distance hidden");
		Assert.True (s [0].Has ("sprite LeftHand") && !s [0].Has ("sprite RightHand") && s [0].Lane == "Middle");
		Assert.Equal ("Middle", s [1].Lane);
		Assert.True (s [2].Has ("sprite RightHand") && !s [2].Has ("sprite LeftHand") && s [2].Lane == "MiddleLeft");
		Assert.True (s [3].Has ("sprite LeftHand") && s [3].Has ("sprite RightHand") && s [4].Has ("sprite LeftHand") && s [4].Has ("sprite RightHand"));
		// The turbo step: no hands, and a tap moves nothing (a lane change then is a bump: the player was hit, slowed).
		Assert.True (!s [5].Has ("Hand") && !s [5].Has ("sprite TurboBar"));
		Assert.True (s [6].Lane == s [5].Lane || Math.Min (s [5].Speed, s [6].Speed) < 45f, s [5].Lane + " -> " + s [6].Lane);
		int turbo = s.FindIndex (b => b.Has ("sprite TurboBar"));
		int end = s.FindIndex (b => b.Label ("Time") != null);
		Assert.True (turbo > 5 && end > turbo, "the turbo starts, then the tutorial ends");
		Assert.Contains (s.Skip (turbo).Take (end - turbo), b => b.Label ("CowntDown") != null);
		Assert.True (s [end].Label ("Distance") != null && s [end].Has ("sprite Score"));
		Assert.Equal (1, JsonSerializer.Deserialize<Dictionary<string, JsonElement>> (File.ReadAllText (file)) ["TutorialDone"].GetInt32 ());
	}

	[Fact]
	public void WithShotsOnOpponentsShotsHitThePlayer ()
	{
		// Traffic faster than the player and a long slipstream: weaving between two lanes keeps a combo going (a
		// combo makes the traffic shoot) and mostly shots are left in the player's way.
		string weave = string.Concat (Enumerable.Range (0, 40).Select (i => "tap " + (i % 2 == 0 ? "left" : "right") + "\n" + every (0.25f, 4)));
		string output = run (play + weave, null, "--set", "gameShots=On", "--set", "speedTraffic=110", "--set", "distSlipsteam_GameDirectionFW=150");
		noErrors (output);
		List<Show> s = shows (output);
		// A shot just ahead in the player's lane, no car in reach, and a quarter of a second later the player slowed.
		bool hit = Enumerable.Range (0, s.Count - 1).Any (i =>
		{
			Show a = s [i];
			float reach = a.Speed * 0.25f + 3f;
			return a.Shots.Any (t => t.Lane == a.LaneIndex && t.Ahead >= 0 && t.Ahead <= reach)
				&& !a.Traffic.Any (t => Math.Abs (t.Lane - a.LaneIndex) <= 1 && t.Ahead >= -5 && t.Ahead <= reach + 7)
				&& s [i + 1].Speed <= a.Speed - 10f;
		});
		Assert.True (hit, "no shot hit the player");
	}

	[Fact]
	public void TheBackwardAndStaticDirectionsRaceToo ()
	{
		foreach (string direction in new[] { "Backward", "Static" })
		{
			string output = run (play + "wait 1.5\n" + every (0.5f, 32), null, "--set", "gameDirection=" + direction);
			noErrors (output);
			Assert.DoesNotContain (" indicator ", output); // only forward traffic changes lanes
			List<Show> s = shows (output);
			Assert.True (s.Max (b => b.Distance) > 100 && int.Parse (s.Last ().Label ("Time")) < 25, s.Last ().Text);
			// While the player drives on unhit (speeding up at most 20 m/s²), a car ahead closes in by the player's own
			// way (static) or by more (backward: it comes towards the player); a blown-up car may drift either way.
			var own = new List<float> ();
			for (int i = 1; i < s.Count; i++)
			{
				Show a = s [i - 1], b = s [i];
				float way = (a.Speed + b.Speed) / 4f;
				foreach (var t in a.Traffic.Where (t => a.Speed > 0f && b.Speed >= a.Speed && b.Speed <= a.Speed + 11f && t.Ahead > 60 && t.Ahead < 100))
				{
					int[] near = b.Traffic.Where (u => u.Lane == t.Lane && u.Ahead <= t.Ahead - way + 2).Select (u => u.Ahead).ToArray ();
					if (near.Length > 0)
					{
						own.Add (t.Ahead - way - near.Max ());
					}
				}
			}
			Assert.True (own.Count > 0, direction + ": no car watched");
			float median = own.OrderBy (o => o).ElementAt (own.Count / 2);
			Assert.True (direction == "Static" ? Math.Abs (median) <= 1.5f : median >= 3f, direction + ": cars came " + string.Join (", ", own) + " m themselves");
		}
	}

	//-- The rules' branches: Gameplay and a player held by hand, the events raised as their senders do ----

	private readonly List<string> raised = new ();
	private readonly List<(EventInfo Event, Delegate Handler)> listening = new ();
	private Rigidbody player;

	private sealed class Ear
	{
		public string Name;
		public List<string> Log;

		public void Hear (object sender, EventArgs e)
		{
			object value = e.GetType ().GetProperties ().FirstOrDefault (p => p.Name == "Score" || p.Name == "CowntDown")?.GetValue (e);
			Log.Add (Name + (value == null ? string.Empty : " " + value));
		}
	}

	public RaceTests ()
	{
		EngineHost.Reset ();
	}

	public void Dispose ()
	{
		foreach (var l in listening)
		{
			l.Event.RemoveEventHandler (null, l.Handler);
		}
		EngineHost.Reset ();
		PlayerPrefs.DeleteKey ("TutorialDone");
		PlayerPrefs.DeleteKey ("Highscore");
		GameplayData.Playing = false;
		GameplayData.Offgame = true;
		GameplayData.GameplayState = Gameplay.State.None;
		GameplayData.TutorialActive = false;
		GameplayData.IsTurboEnabled = false;
		GameplayData.ComboAmount = 0;
	}

	private void listen (params string[] names)
	{
		foreach (string name in names)
		{
			EventInfo ev = typeof (EventManager).GetEvent (name);
			Delegate handler = Delegate.CreateDelegate (ev.EventHandlerType, new Ear { Name = name, Log = raised }, typeof (Ear).GetMethod ("Hear"));
			ev.AddEventHandler (null, handler);
			listening.Add ((ev, handler));
		}
	}

	// Gameplay and a player that stays where it is put, then the race started (turbo after 3 items for 10 s,
	// combos for 2 s, bonus meters: turbo 100, explosion 25, combo 10; save me adds 7 s).
	private void race (bool tutorialDone, params float[] checkpoints)
	{
		Database.SaveTutorialDone (tutorialDone);
		var go = new GameObject ("Player");
		go.SetActive (false);
		player = go.AddComponent<Rigidbody> ();
		player.isKinematic = true;
		go.AddComponent<BoxCollider> ();
		go.AddComponent<PlayerVehicle> ();
		var game = new GameObject ("Game");
		game.SetActive (false);
		game.AddComponent<Gameplay> ();
		go.SetActive (true);
		game.SetActive (true);
		start (checkpoints);
	}

	private void start (params float[] checkpoints)
	{
		player.position = Vector3.zero;
		EventManager.OnStartRace (player.GetComponent<Player> (), 0, new List<float> (checkpoints), 50f, 100f, 15f, 3, 40f, 10f, 4f, 2f, -10f, 0.5f,
			default (ThemeId), 20f, 30f, 20f, -50f, 20f, -40f, 100f, 7f, 25f, 10f, GameDirection.Forward, GameShots.Off, 10f);
	}

	[Fact]
	public void TheClockRunsOutACheckpointWhileCoastingCarriesOnAndAStopOffersSaveMe ()
	{
		listen ("RaceTimeOut", "AbortRaceTimeOut", "RaceDead", "UnSuspend");
		race (true, 2f, 3f, 1f);
		player.velocity = new Vector3 (0f, 0f, 20f);
		EngineHost.Run (1.9f);
		EventManager.OnCheckpointCrossing ();
		EventManager.OnCheckpointCrossing ();
		EventManager.OnCheckpointCrossing (); // the last time repeats
		Assert.InRange (GameplayData.TimeLeft, 5.05f, 5.15f);
		EngineHost.Run (5.2f);
		Assert.Equal (new[] { "RaceTimeOut" }, raised);
		Assert.Equal (Gameplay.State.TimeOut, GameplayData.GameplayState);
		Assert.Equal (0f, GameplayData.TimeLeft);
		EventManager.OnCheckpointCrossing (); // coasting
		Assert.Equal (Gameplay.State.Racing, GameplayData.GameplayState);
		Assert.Equal (1f, GameplayData.TimeLeft);
		EngineHost.Run (1.1f);
		player.velocity = new Vector3 (0f, 0f, 0.5f); // stopped
		EngineHost.Frame ();
		Assert.Equal (new[] { "RaceTimeOut", "AbortRaceTimeOut", "RaceTimeOut", "RaceDead 5" }, raised);
		Assert.Equal (Gameplay.State.Dead, GameplayData.GameplayState);
		EventManager.OnSaveMe ();
		Assert.Equal (Gameplay.State.Racing, GameplayData.GameplayState);
		Assert.Equal (7f, GameplayData.TimeLeft);
		Assert.Equal ("UnSuspend", raised.Last ());
	}

	[Fact]
	public void CombosExplosionsAndTurbosAddBonusMetersAndWearOff ()
	{
		listen ("EnableSlipSteam", "DisableSlipSteam", "AddComboMeters", "AddExplosionMeters", "EnableTurbo", "DisableTurbo", "AddTurboMeters");
		race (true, 60f);
		EventManager.OnAddCombo ();
		EngineHost.Run (1.5f);
		EventManager.OnAddCombo ();
		EngineHost.Run (1.9f);
		Assert.Equal (2, GameplayData.ComboAmount);
		EngineHost.Run (0.2f);
		Assert.Equal (0, GameplayData.ComboAmount);
		EventManager.OnOpponentExplosion (player.transform, true);
		EventManager.OnOpponentExplosion (player.transform, false); // two cars ran into each other
		var item = new GameObject ("Turbo");
		for (int i = 0; i < 4; i++) // the fourth, taken in the turbo, counts for nothing
		{
			EventManager.OnTakeTurbo (item);
			Assert.Equal (i >= 2, GameplayData.IsTurboEnabled);
		}
		Assert.Equal (3, GameplayData.TurbosTaken);
		EngineHost.Run (8.9f);
		Assert.False (GameplayData.IsTurboEnding);
		EngineHost.Run (0.2f);
		Assert.True (GameplayData.IsTurboEnding && GameplayData.IsTurboEnabled);
		EngineHost.Run (1f);
		Assert.False (GameplayData.IsTurboEnabled || GameplayData.IsTurboEnding);
		Assert.Equal (0, GameplayData.TurbosTaken);
		Assert.Equal (new[] { "EnableSlipSteam", "AddComboMeters 10", "AddComboMeters 10", "DisableSlipSteam", "AddExplosionMeters 25", "EnableTurbo", "AddTurboMeters 100", "DisableTurbo" }, raised);
		Assert.Equal (145f, GameplayData.TotalMeters);
	}

	[Fact]
	public void TheDistanceIsHowFarThePlayerGotAndTheTutorialHoldsClockAndMeters ()
	{
		listen ("StartTutorial");
		race (false, 30f);
		Assert.Equal (new[] { "StartTutorial" }, raised);
		GameplayData.TutorialActive = true; // as Tutorial does on StartTutorial
		player.position = new Vector3 (0f, 0f, 100f);
		EventManager.OnAddCombo ();
		EngineHost.Run (1f);
		Assert.Equal (0f, GameplayData.TotalMeters);
		Assert.Equal (30f, GameplayData.TimeLeft);
		GameplayData.TutorialActive = false;
		player.position = new Vector3 (0f, 0f, 150f);
		EngineHost.Frame ();
		Assert.Equal (50f, GameplayData.TotalMeters);
		player.position = new Vector3 (0f, 0f, 130f); // knocked back by a hit
		EngineHost.Frame ();
		Assert.Equal (30f, GameplayData.TotalMeters);
		Assert.True (GameplayData.TimeLeft < 30f);
	}

	[Fact]
	public void TheRaceEndsSavingOnlyABeatenHighscoreThenGoesBackOffgame ()
	{
		string before = Environment.GetEnvironmentVariable ("PLAYERPREFS_FILE");
		Environment.SetEnvironmentVariable ("PLAYERPREFS_FILE", Host.TempPrefs ());
		try
		{
			Database.SaveHighscore (120);
			race (true, 30f);
			foreach (int meters in new[] { 100, 150 })
			{
				player.position = new Vector3 (0f, 0f, meters);
				EngineHost.Frame ();
				EventManager.OnDeadEnd ();
				Assert.Equal (Gameplay.State.End, GameplayData.GameplayState);
				Assert.False (GameplayData.Playing);
				Assert.Equal (Math.Max (120, meters), Database.LoadHighscore ());
				start (30f);
			}
			Assert.Equal (150, JsonSerializer.Deserialize<Dictionary<string, JsonElement>> (File.ReadAllText (Environment.GetEnvironmentVariable ("PLAYERPREFS_FILE"))) ["Highscore"].GetInt32 ());
			EventManager.OnEndRace ();
			Assert.True (GameplayData.Offgame && !GameplayData.Playing && GameplayData.GameplayState == Gameplay.State.None);
		}
		finally
		{
			Environment.SetEnvironmentVariable ("PLAYERPREFS_FILE", before);
		}
	}
}
