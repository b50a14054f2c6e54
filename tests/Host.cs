using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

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
}
