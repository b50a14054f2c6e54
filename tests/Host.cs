using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Runs the console program (Start.dll, built beside the tests) as a process of its own, so that each run
/// starts from clean static state: the commands go to its standard input, the whole output comes back.
/// Each run gets a new temporary working folder and, unless env names one, its own saved-settings file.
/// </summary>
public static class Host
{
	/// A new temporary saved-settings file path, holding json when given.
	public static string TempPrefs (string json = null)
	{
		string path = Path.Combine (Directory.CreateTempSubdirectory ("prefs").FullName, "PlayerPrefs.json");
		if (json != null)
		{
			File.WriteAllText (path, json);
		}
		return path;
	}

	public static string Run (string commands, IDictionary<string, string> env = null, params string[] args)
	{
		var start = new ProcessStartInfo (Environment.GetEnvironmentVariable ("DOTNET_HOST_PATH") ?? "dotnet")
		{
			WorkingDirectory = Directory.CreateTempSubdirectory ("start").FullName,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true
		};
		start.ArgumentList.Add (Path.Combine (AppContext.BaseDirectory, "Start.dll"));
		foreach (string arg in args)
		{
			start.ArgumentList.Add (arg);
		}
		start.Environment ["PLAYERPREFS_FILE"] = TempPrefs ();
		foreach (KeyValuePair<string, string> pair in env ?? new Dictionary<string, string> ())
		{
			start.Environment [pair.Key] = pair.Value;
		}
		using (Process process = Process.Start (start))
		{
			var output = new System.Threading.Tasks.Task<string>[] { process.StandardOutput.ReadToEndAsync (), process.StandardError.ReadToEndAsync () };
			process.StandardInput.Write (commands.Replace ("\r", string.Empty) + "\n");
			process.StandardInput.Close ();
			if (!process.WaitForExit (60000))
			{
				process.Kill (true);
				throw new TimeoutException ("the program did not end within 60 s");
			}
			return output [0].Result + output [1].Result;
		}
	}

	/// Each command with what it printed, in order.
	public static List<string> Blocks (string output)
	{
		return Regex.Split (output, "^> ", RegexOptions.Multiline).Skip (1).ToList ();
	}

	/// What each `show` printed, in order.
	public static List<string> Shows (string output)
	{
		return Blocks (output).Where (b => b.StartsWith ("show\n")).ToList ();
	}

	/// The number that the pattern's group matches in the text.
	public static float Number (string text, string pattern)
	{
		Match m = Regex.Match (text, pattern);
		Assert.True (m.Success, "no \"" + pattern + "\" in:\n" + text);
		return float.Parse (m.Groups [1].Value, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// The saved-settings file.
	public static Dictionary<string, JsonElement> Saved (string file)
	{
		return JsonSerializer.Deserialize<Dictionary<string, JsonElement>> (File.ReadAllText (file));
	}

	/// The last line of a `show`: what the speaker plays.
	public static string Audio (string block)
	{
		return block.TrimEnd ().Split ('\n').Last ();
	}
}
