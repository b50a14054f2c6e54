// Stand-in for NGUI's Localization: the known languages are the columns after the first in the header row of
// Resources/Localization.csv beside the program; the current language is the one kept in PlayerPrefs (key
// Language), else the first, and setting one keeps it there.
using System;
using System.IO;
using System.Linq;

public static class Localization
{
	private static string[] languages;
	private static bool loaded;
	private static string current;

	public static string[] knownLanguages
	{
		get
		{
			if (!loaded)
			{
				languages = readHeader(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.csv"));
				loaded = true;
			}
			return languages;
		}
	}

	public static string language
	{
		get
		{
			if (current == null && knownLanguages != null && knownLanguages.Length > 0)
			{
				current = UnityEngine.PlayerPrefs.GetString("Language", knownLanguages[0]);
			}
			return current;
		}
		set
		{
			current = value;
			UnityEngine.PlayerPrefs.SetString("Language", value);
			Console.WriteLine("[ngui] language " + value);
		}
	}

	private static string[] readHeader(string path)
	{
		if (!File.Exists(path))
		{
			return null;
		}
		string header = File.ReadLines(path).FirstOrDefault();
		if (header == null)
		{
			return null;
		}
		return header.Split(',').Skip(1).Select(column => column.Trim().Trim('"')).Where(column => column.Length > 0).ToArray();
	}
}
