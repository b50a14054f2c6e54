// Stand-in for the cross-promotions package (CrossPromotionsController, Promotions, IconPromotion): the current
// promotions come from a local JSON file instead of the server, a frame after they are asked for.
// The file is {"icons": [{"order": 1, "url": "...", "title": "..."}, ...]}; its path is the environment variable
// CROSSPROMOTIONS_FILE, by default CrossPromotions/Promotions.json beside the program. Icons are blank textures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public class IconPromotion
{
	public int order;
	public string url;
	public string title;
	public Texture2D icon;
}

public class Promotions
{
	private List<object> promotions;

	public Promotions(List<object> promotions)
	{
		this.promotions = promotions;
	}

	public bool IsValidPromotion<T>() where T : class
	{
		return promotions.OfType<T>().Any();
	}

	public List<T> GetPromotionList<T>() where T : class
	{
		return promotions.OfType<T>().ToList();
	}
}

public class CrossPromotionsController : MonoBehaviour
{
	public const int IconSize = 128;

	public static CrossPromotionsController instance;

	// Host member: the game name Initialize was given.
	public string GameName { get; private set; }

	void Awake()
	{
		instance = this;
	}

	public void Initialize(string gameName)
	{
		instance = this;
		GameName = gameName;
	}

	// Answers a frame later: the promotions of the file, or null when it cannot be read.
	public void GetCurrentPromotion(Action<Promotions> callback)
	{
		EngineHost.Later(1, delegate
		{
			Promotions promotions;
			try
			{
				promotions = read();
			}
			catch (Exception e)
			{
				Debug.Log("Cross promotions not read: " + e.Message);
				promotions = null;
			}
			callback(promotions);
		});
	}

	private static Promotions read()
	{
		string path = Environment.GetEnvironmentVariable("CROSSPROMOTIONS_FILE");
		if (string.IsNullOrEmpty(path))
		{
			path = Path.Combine(AppContext.BaseDirectory, "CrossPromotions", "Promotions.json");
		}
		List<object> found = new List<object>();
		using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
		{
			JsonElement icons;
			if (document.RootElement.TryGetProperty("icons", out icons))
			{
				foreach (JsonElement item in icons.EnumerateArray())
				{
					found.Add(new IconPromotion
					{
						order = item.TryGetProperty("order", out JsonElement order) ? order.GetInt32() : 0,
						url = item.TryGetProperty("url", out JsonElement url) ? url.GetString() : string.Empty,
						title = item.TryGetProperty("title", out JsonElement title) ? title.GetString() : string.Empty,
						icon = new Texture2D(IconSize, IconSize)
					});
				}
			}
		}
		return new Promotions(found);
	}
}
