/*
 * Tests User.Generate against a Parse data file named by PARSE_DATA_FILE, in the "engine"
 * collection so xUnit never runs them in parallel with each other. A saved id is kept; with none,
 * a development version matching the bundle gives "Test" and another version gives a new GUID,
 * either one saved as UserId.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection ("engine")]
public class UserTests
{
	private static string generate (string savedId, string developmentVersion)
	{
		// Clears the cached static user so Generate builds a new one.
		typeof (User).GetField ("currentUser", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, null);
		PlayerPrefs.SetString ("UserId", savedId);
		string data = Path.GetTempFileName ();
		File.WriteAllText (data, "{\"DevelopmentVersion\": [{\"androidVersion\": \"" + developmentVersion + "\", \"bundleId\": \"" + AppEventHandlerData.Instance.BundleId + "\"}]}");
		Environment.SetEnvironmentVariable ("PARSE_DATA_FILE", data);
		User user = User.Generate ();
		// The answer sets the id, then marks it unsaved: wait for both, or SaveIdIfNeeded may run between the two.
		FieldInfo idSaved = typeof (User).GetField ("idSaved", BindingFlags.NonPublic | BindingFlags.Instance);
		// Waits only when no id was saved, for at most 200 × 10 ms = 2 s.
		for (int i = 0; i < 200 && savedId == string.Empty && (bool)idSaved.GetValue (user); i++) {
			Thread.Sleep (10);
		}
		user.SaveIdIfNeeded ();
		// Cleared so later tests see no data file.
		Environment.SetEnvironmentVariable ("PARSE_DATA_FILE", null);
		return user.Id;
	}

	[Fact]
	public void GenerateKeepsASavedId ()
	{
		Assert.Equal ("saved-id", generate ("saved-id", AppEventHandlerData.Instance.BundleVersion));
	}

	[Fact]
	public void GenerateAsksParseAndSavesTheNewId ()
	{
		Assert.Equal ("Test", generate (string.Empty, AppEventHandlerData.Instance.BundleVersion));
		Assert.Equal ("Test", PlayerPrefs.GetString ("UserId", string.Empty));

		string id = generate (string.Empty, "0.0.1");
		Assert.True (Guid.TryParse (id, out _));
		Assert.Equal (id, PlayerPrefs.GetString ("UserId", string.Empty));
	}
}
