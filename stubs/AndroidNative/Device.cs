// Stand-in for Android Native's device services (AndroidNotificationManager, AndroidNativeUtility with
// AN_PackageCheckResult, AndroidSocialGate, ImmersiveMode): local notifications are kept in a list, package
// checks answer from the host's list of installed packages, sharing and mail are printed.
using System;
using UnityEngine;

public class AndroidNotificationManager
{
	private static AndroidNotificationManager instance;

	public static AndroidNotificationManager Instance
	{
		get { return instance ?? (instance = new AndroidNotificationManager()); }
	}

	/// <summary>
	/// Only records and prints the notification; nothing appears on a device after the delay.
	/// </summary>
	public void ScheduleLocalNotification(string title, string message, int seconds)
	{
		AndroidNativeHost.notifications.Add(new AndroidNativeHost.Notification(title, message, seconds));
		Console.WriteLine("[android] notification in " + seconds + " s \"" + title + "\": " + message);
	}

	public void CancelAllLocalNotifications()
	{
		Console.WriteLine("[android] notifications cancelled (" + AndroidNativeHost.notifications.Count + ")");
		AndroidNativeHost.notifications.Clear();
	}
}

public class AN_PackageCheckResult
{
	public string packageName;
	public bool IsSucceeded;
}

public class AndroidNativeUtility
{
	private static AndroidNativeUtility instance;

	public static event Action<AN_PackageCheckResult> OnPackageCheckResult = delegate { };

	public static AndroidNativeUtility Instance
	{
		get { return instance ?? (instance = new AndroidNativeUtility()); }
	}

	/// <summary>
	/// Answers one frame later from AndroidNativeHost.InstalledPackages instead of asking the
	/// device.
	/// </summary>
	public void CheckIsPackageInstalled(string packageName)
	{
		EngineHost.Later(1, delegate
		{
			bool installed = AndroidNativeHost.InstalledPackages.Contains(packageName);
			OnPackageCheckResult(new AN_PackageCheckResult { packageName = packageName, IsSucceeded = installed });
		});
	}
}

public static class AndroidSocialGate
{
	/// <summary>
	/// Only prints; chooser title and image are ignored, and no mail app opens.
	/// </summary>
	public static void SendMail(string chooserTitle, string body, string subject, string recipients, Texture2D image)
	{
		Console.WriteLine("[android] mail to " + recipients + " \"" + subject + "\"" + (string.IsNullOrEmpty(body) ? string.Empty : ": " + body));
	}

	public static void StartShareIntent(string caption, string message, string packageNamePattern)
	{
		Console.WriteLine("[android] share \"" + caption + "\": " + message);
	}
}

public class ImmersiveMode
{
	public static readonly ImmersiveMode instance = new ImmersiveMode();

	// Host member: whether immersive mode was turned on.
	public bool Enabled { get; private set; }

	public void EnableImmersiveMode()
	{
		if (!Enabled)
		{
			Enabled = true;
			Console.WriteLine("[android] immersive mode on");
		}
	}
}
