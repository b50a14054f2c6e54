// Stand-in for Android Native's Google Play services (GooglePlayConnection, GooglePlayManager and their results):
// sign-in succeeds a frame later; leaderboards keep the best score submitted per board in memory; submitted
// scores and achievements are recorded and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GPConnectionState
{
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED
}

public enum GPBoardTimeSpan
{
	ALL_TIME
}

public enum GPCollectionType
{
	GLOBAL
}

public class GooglePlayConnectionResult
{
	public bool IsSuccess;
}

public class GooglePlayConnection
{
	private static GooglePlayConnection instance;

	public static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };
	public static event Action ActionPlayerDisconnected = delegate { };

	public static GooglePlayConnection Instance
	{
		get { return instance ?? (instance = new GooglePlayConnection()); }
	}

	/// <summary>
	/// Sign-in never fails here and shows no account prompt: one frame later the state is connected
	/// and success is reported.
	/// </summary>
	public void Connect()
	{
		if (state != GPConnectionState.STATE_DISCONNECTED)
		{
			return;
		}
		state = GPConnectionState.STATE_CONNECTING;
		EngineHost.Later(1, delegate
		{
			state = GPConnectionState.STATE_CONNECTED;
			Console.WriteLine("[android] google play: signed in");
			ActionConnectionResultReceived(new GooglePlayConnectionResult { IsSuccess = true });
		});
	}

	internal static void disconnect()
	{
		if (state == GPConnectionState.STATE_CONNECTED)
		{
			state = GPConnectionState.STATE_DISCONNECTED;
			Console.WriteLine("[android] google play: signed out");
			ActionPlayerDisconnected();
		}
	}
}

public class GPScore
{
	public long score;
}

public class GPLeaderBoard
{
	public string Id;
	private long best;

	public GPLeaderBoard(string id, long best)
	{
		Id = id;
		this.best = best;
	}

	/// <summary>
	/// Time span and collection are ignored; the score is the in-memory best, 0 for a board with no
	/// submission.
	/// </summary>
	public GPScore GetCurrentPlayerScore(GPBoardTimeSpan timeSpan, GPCollectionType collection)
	{
		return new GPScore { score = best };
	}
}

public class GP_LeaderboardResult
{
	public bool isSuccess;
	public GPLeaderBoard Leaderboard;
}

public class GooglePlayManager
{
	private static GooglePlayManager instance;

	internal static Dictionary<string, long> bestScores = new Dictionary<string, long>();
	internal static HashSet<string> achievements = new HashSet<string>();

	public static event Action<GP_LeaderboardResult> ActionScoresListLoaded = delegate { };

	public static GooglePlayManager Instance
	{
		get { return instance ?? (instance = new GooglePlayManager()); }
	}

	private static bool connected
	{
		get { return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED; }
	}

	public void SubmitScoreById(string leaderboardId, long score)
	{
		if (!connected)
		{
			return;
		}
		Console.WriteLine("[android] leaderboard \"" + leaderboardId + "\": score " + score + " submitted");
		if (score > bestOf(leaderboardId))
		{
			bestScores[leaderboardId] = score;
		}
	}

	/// <summary>
	/// maxResults is ignored; a connected result holds just the player's best kept in memory.
	/// </summary>
	public void LoadPlayerCenteredScores(string leaderboardId, GPBoardTimeSpan timeSpan, GPCollectionType collection, int maxResults)
	{
		EngineHost.Later(1, delegate
		{
			GP_LeaderboardResult result = new GP_LeaderboardResult { isSuccess = connected };
			if (connected)
			{
				result.Leaderboard = new GPLeaderBoard(leaderboardId, bestOf(leaderboardId));
			}
			ActionScoresListLoaded(result);
		});
	}

	public void ShowLeaderBoardById(string leaderboardId)
	{
		if (connected)
		{
			Console.WriteLine("[android] leaderboard \"" + leaderboardId + "\": best score " + bestOf(leaderboardId));
		}
	}

	public void ShowLeaderBoardsUI()
	{
		if (connected)
		{
			List<string> boards = new List<string>();
			foreach (KeyValuePair<string, long> board in bestScores)
			{
				boards.Add("\"" + board.Key + "\" " + board.Value);
			}
			Console.WriteLine("[android] leaderboards: " + (boards.Count > 0 ? string.Join(", ", boards) : "none"));
		}
	}

	public void UnlockAchievement(string achievementId)
	{
		if (connected && achievements.Add(achievementId))
		{
			Console.WriteLine("[android] achievement unlocked: " + achievementId);
		}
	}

	private static long bestOf(string leaderboardId)
	{
		long best;
		return bestScores.TryGetValue(leaderboardId, out best) ? best : 0;
	}
}
