/*
 * Main writes the --set arguments into the scene's CoreConfig before activation and runs one
 * frame. It then loops: it echoes each non-blank line, dispatches it through run, and prints any
 * exception without stopping. run first asks covered whether the app state blocks the command. It
 * then maps each verb to an EngineHost or AndroidNativeHost call, usually followed by one Frame.
 * show prints the visible UI, then either race objects relative to the player or the selected
 * player, then the audio state. The scene and the background flag persist between commands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The console program: plays the phone's part. It builds the scene, sets CoreConfig's hidden fields from
/// `--set FIELD=VALUE`, activates the scene once, then reads typed commands from standard input until `quit`,
/// the end of input or Application.Quit. The game advances only in `wait` and in the one frame after an input.
/// </summary>
internal static class Launcher
{
	/// <summary>
	/// Used to parse --set values and wait durations and to format output, so "1.5" means the same
	/// under any host locale.
	/// </summary>
	private static readonly CultureInfo inv = CultureInfo.InvariantCulture;
	private static Scene scene;
	/// <summary>
	/// Set by background and cleared by foreground. While it is set, covered rejects every command
	/// except foreground and show.
	/// </summary>
	private static bool background;

	public static int Main (string[] args)
	{
		scene = new Scene ();
		for (int i = 0; i < args.Length; i++)
		{
			// A --set with no argument after it is reported as an unknown option. ++i consumes the
			// assignment so it is not read as an option.
			string error = args [i] == "--set" && i + 1 < args.Length ? setField (args [++i]) : "unknown option " + args [i];
			if (error != null)
			{
				Console.Error.WriteLine (error);
				Console.Error.WriteLine ("usage: Start [--set FIELD=VALUE]...  (commands on standard input)");
				// Exit code 2 on the first bad argument, before anything is activated.
				return 2;
			}
		}
		// Activation comes after every --set, so components wake with the final config.
		scene.Root.SetActive (true);
		EngineHost.Frame ();

		string line;
		while (!EngineHost.QuitRequested && (line = Console.In.ReadLine ()) != null)
		{
			line = line.Trim ();
			if (line.Length == 0)
			{
				continue;
			}
			Console.WriteLine ("> " + line);
			if (line == "quit")
			{
				break;
			}
			try
			{
				run (line);
			}
			catch (Exception e)
			{
				Console.WriteLine ("[error] " + e);
			}
		}
		if (!EngineHost.QuitRequested)
		{
			// `quit` and the end of input end the app as the quit dialog's Yes does.
			Application.Quit ();
		}
		return 0;
	}

	private static string setField (string assignment)
	{
		// eq > 0 rejects both a missing '=' and an empty field name. GetField(string) finds only
		// public fields.
		int eq = assignment.IndexOf ('=');
		FieldInfo field = eq > 0 ? typeof (CoreConfig).GetField (assignment.Substring (0, eq)) : null;
		if (field == null)
		{
			return "--set: no CoreConfig field in \"" + assignment + "\"";
		}
		string value = assignment.Substring (eq + 1);
		try
		{
			// Enum values match a name regardless of letter case. First throws when no name
			// matches, and the catch below reports it. Other types convert with the invariant
			// culture, so "2.5" becomes 2.5 for a float field.
			field.SetValue (scene.Config, field.FieldType.IsEnum ? Enum.Parse (field.FieldType, Enum.GetNames (field.FieldType).First (n => n.Equals (value, StringComparison.OrdinalIgnoreCase))) : Convert.ChangeType (value, field.FieldType, inv));
			return null;
		}
		catch (Exception)
		{
			return "--set: bad value for " + field.Name + ": " + value;
		}
	}

	private static void run (string line)
	{
		// Split on whitespace into at most three parts, so a third word keeps its inner spaces (a
		// choose item such as "Two Words").
		string[] words = line.Split ((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
		string arg = words.Length > 1 ? words [1] : string.Empty;
		string cover = covered (words [0]);
		if (cover != null)
		{
			Console.WriteLine (cover);
			return;
		}
		switch (words [0])
		{
		case "tap":
			if (arg != "left" && arg != "right")
			{
				Console.WriteLine ("tap left|right");
				return;
			}
			// A touch at a quarter or three quarters of the screen width, at mid-height, lands in
			// the left or right half.
			EngineHost.Touch (TouchPhase.Began, new Vector2 (Screen.width * (arg == "left" ? 0.25f : 0.75f), Screen.height * 0.5f));
			EngineHost.Frame ();
			break;
		case "click":
			bool hidden = words.Length > 2 && words [2] == "hidden";
			GameObject target = find (arg, hidden);
			if (target == null)
			{
				Console.WriteLine ("no " + (hidden ? string.Empty : "active ") + arg);
				return;
			}
			if (target.activeInHierarchy)
			{
				target.SendMessage ("OnClick");
			}
			else
			{
				// `click NAME hidden`: a button the edition hides (SendMessage skips inactive objects), OnClick called directly.
				foreach (MonoBehaviour mb in target.GetComponentsInChildren<MonoBehaviour> (true).Where (c => c.transform == target.transform))
				{
					// Each component on the target itself, not on its children, gets OnClick by
					// reflection, public or not. Components without OnClick are skipped by ?.
					mb.GetType ().GetMethod ("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (mb, null);
				}
			}
			EngineHost.Frame ();
			break;
		case "choose":
			UIPopupList popup = find (arg)?.GetComponent<UIPopupList> ();
			// A false from Choose means the item was not found, and the message then names the
			// missing item.
			if (popup == null || words.Length < 3 || !popup.Choose (words [2]))
			{
				Console.WriteLine (popup == null ? "no active popup " + arg : "no item \"" + (words.Length < 3 ? "" : words [2]) + "\" in " + arg);
				return;
			}
			EngineHost.Frame ();
			break;
		case "key":
			if (arg != "escape")
			{
				Console.WriteLine ("key escape");
				return;
			}
			EngineHost.KeyUp (KeyCode.Escape);
			EngineHost.Frame ();
			break;
		case "answer":
			// Answer returns false when no dialog is open. The message separates a bad word from
			// no open dialog.
			if ((arg != "yes" && arg != "no") || !AndroidNativeHost.Answer (arg == "yes"))
			{
				Console.WriteLine (arg == "yes" || arg == "no" ? "no dialog open" : "answer yes|no");
				return;
			}
			EngineHost.Frame ();
			break;
		case "background":
			// No frame runs after the pause. The app stays frozen until foreground.
			EngineHost.ApplicationPause (true);
			background = true;
			break;
		case "foreground":
			background = false;
			// Unpauses, then runs one frame so the app can react to the resume.
			EngineHost.ApplicationPause (false);
			EngineHost.Frame ();
			break;
		case "signout":
			AndroidNativeHost.SignOut ();
			EngineHost.Frame ();
			break;
		case "wait":
			// Negative or unparsable durations are rejected. 0 is accepted and passed to Run.
			if (!float.TryParse (arg, NumberStyles.Float, inv, out float seconds) || seconds < 0)
			{
				Console.WriteLine ("wait SECONDS");
				return;
			}
			EngineHost.Run (seconds);
			break;
		case "show":
			show ();
			break;
		default:
			Console.WriteLine ("unknown command; commands: tap left|right, click NAME, choose NAME ITEM, key escape, answer yes|no, background, foreground, signout, wait SECONDS, show, quit");
			break;
		}
	}

	/// Why the command reaches nothing: the app is in the background (no frames, no input), or an ad, a video or
	/// the loading panel covers the screen (no tap or click); null when it runs.
	private static string covered (string command)
	{
		// Background blocks everything except foreground and show, and this is checked before any
		// cover.
		if (background && command != "foreground" && command != "show")
		{
			return "the app is in the background";
		}
		if (command != "tap" && command != "click" && command != "choose")
		{
			return null;
		}
		// Panels[0] is PanelLoad because panel() adds panels in build order. Any positive Covering
		// count blocks taps, clicks and choices.
		return EngineHost.Covering > 0 ? "an ad covers the screen" : scene.Panels [0].activeInHierarchy ? "the loading panel covers the screen" : null;
	}

	/// The active UI object of that name (or, with hidden, also an inactive one).
	private static GameObject find (string name, bool hidden = false)
	{
		// With hidden false, inactive objects are skipped. When names repeat, such as the two
		// Shadow sprites, the first in hierarchy order wins.
		return scene.UiRoot.GetComponentsInChildren<Transform> (hidden).FirstOrDefault (t => t.name == name)?.gameObject;
	}

	//-- show --------------------------------------------------------

	private static void show ()
	{
		// Only direct children of the UI root are taken. Panels print with their active
		// descendants indented, and other top-level objects such as Fade print as single widgets.
		foreach (Transform top in scene.UiRoot.GetComponentsInChildren<Transform> (false).Where (t => t.parent == scene.UiRoot.transform))
		{
			if (!scene.Panels.Contains (top.gameObject))
			{
				widget (top, string.Empty);
				continue;
			}
			Console.WriteLine ("panel " + top.name);
			foreach (Transform t in top.GetComponentsInChildren<Transform> (false).Where (t => t != top))
			{
				widget (t, "  ");
			}
		}
		// During a race this prints the player line, the camera offset, then traffic, shots and
		// turbos, each sorted by Z.
		if (GameplayData.Playing && GameplayData.Player != null)
		{
			Transform player = GameplayData.Player.transform;
			Transform cam = scene.MainCamera.transform;
			Console.WriteLine (string.Format (inv, "player lane {0}, distance {1} m, speed {2:0.0} m/s", lane (player.position.x), (int)GameplayData.TotalMeters, GameplayData.Player.GetComponent<Rigidbody> ().velocity.z));
			Console.WriteLine (string.Format (inv, "camera {0:0.0} m behind, {1:0.0} m up", player.position.z - cam.position.z, cam.position.y - player.position.y));
			var traffic = new List<Transform> ();
			var shots = new List<Transform> ();
			var turbos = new List<Transform> ();
			foreach (GameObject root in EngineHost.Roots)
			{
				// Pooled objects are searched among the host's roots, and inactive ones are
				// skipped.
				Opponent opponent = root.activeInHierarchy ? root.GetComponent<Opponent> () : null;
				if (opponent != null)
				{
					traffic.Add (opponent.transform);
				}
				else if (root.activeInHierarchy && root.GetComponent<ShotTrigger> () != null)
				{
					shots.Add (root.transform);
				}
				else if (root.activeInHierarchy && root.GetComponent<TurboTrigger> () != null)
				{
					turbos.Add (root.transform);
				}
			}
			foreach (Transform t in traffic.OrderBy (t => t.position.z))
			{
				// Active indicator children, found by tag, are appended, for example " indicator
				// left". They are built inactive.
				string lit = string.Concat (t.GetComponentsInChildren<Transform> (false).Where (c => c.tag == "IndicatorLeft" || c.tag == "IndicatorRight").Select (c => c.tag == "IndicatorLeft" ? " indicator left" : " indicator right"));
				Console.WriteLine ("traffic " + place (t, player) + lit);
			}
			foreach (Transform t in shots.OrderBy (t => t.position.z))
			{
				Console.WriteLine ("shot " + place (t, player));
			}
			foreach (Transform t in turbos.OrderBy (t => t.position.z))
			{
				Console.WriteLine ("turbo " + place (t, player));
			}
		}
		else if (GameplayData.Offgame && scene.Panels [1].activeInHierarchy && !scene.Panels [0].activeInHierarchy)
		{
			List<CoreConfig.PlayerData> players = scene.Config.players;
			float x = scene.MainCamera.transform.position.x;
			int facing = Enumerable.Range (0, players.Count).OrderBy (i => Math.Abs (players [i].playerSelection.transform.position.x - x)).First ();
			Console.WriteLine ("selection player " + (facing + 1));
		}
		// Inactive sources are included in the search, but only playing ones are printed.
		AudioSource[] sources = scene.Root.GetComponentInChildren<SoundManager> ().GetComponentsInChildren<AudioSource> (true);
		Console.WriteLine (AudioListener.pause ? "audio paused" : "audio playing:" + string.Concat (sources.Where (s => s.isPlaying).Select (s => " " + s.name)));
	}

	private static void widget (Transform t, string indent)
	{
		GameObject go = t.gameObject;
		string kind = null, text = null;
		// Disabled widgets are not printed.
		if (go.GetComponent<UIWidget> () != null && !go.GetComponent<UIWidget> ().enabled)
		{
			return;
		}
		// The checks run in order: popup first, then label, then button. The Language sprite with
		// its popup list prints as a popup.
		if (go.GetComponent<UIPopupList> () != null)
		{
			kind = "popup";
			text = go.GetComponent<UIPopupList> ().value;
		}
		else if (go.GetComponent<UILabel> () != null)
		{
			kind = "label";
			text = go.GetComponent<UILabel> ().text;
		}
		else if (go.GetComponentsInChildren<MonoBehaviour> (false).Any (c => c.transform == t && c.GetType ().GetMethod ("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null))
		{
			kind = "button";
		}
		else if (go.GetComponent<UIPanel> () != null)
		{
			UIPanel bar = go.GetComponent<UIPanel> ();
			// Width comes from the anchors, so the loading bar prints 1240 − 40 = 1200 px.
			Console.WriteLine (indent + "bar " + t.name + " " + (bar.rightAnchor.absolute - bar.leftAnchor.absolute) + " px");
			return;
		}
		else if (go.GetComponent<UITexture> () != null)
		{
			kind = "texture";
		}
		else if (go.GetComponent<UISprite> () != null)
		{
			kind = "sprite";
		}
		if (kind != null)
		{
			Console.WriteLine (indent + kind + " " + t.name + (text == null ? string.Empty : " \"" + text + "\""));
		}
	}

	/// The object's lane and how far ahead of the player it is: `Middle +52 m`.
	private static string place (Transform t, Transform player)
	{
		// Offset rounded to whole metres with an explicit sign: 51.6 ahead prints +52, and 0.4
		// prints 0.
		return lane (t.position.x) + " " + ((int)Math.Round (t.position.z - player.position.z)).ToString ("+0;-0;0", inv) + " m";
	}

	private static string lane (float x)
	{
		var lanes = new[] { (Lane.Left, "Left"), (Lane.MiddleLeft, "MiddleLeft"), (Lane.Middle, "Middle"), (Lane.MiddleRight, "MiddleRight"), (Lane.Right, "Right") };
		// Picks the nearest lane by x. The stable sort gives a tie to the earlier entry in this
		// list.
		return lanes.OrderBy (l => Math.Abs (l.Item1.Pos - x)).First ().Item2;
	}
}
