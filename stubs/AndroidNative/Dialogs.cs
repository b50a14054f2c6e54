// Stand-in for Android Native's pop-ups (AndroidDialog, AndroidMessage, AndroidDialogResult): each one is printed
// and stays open until the host answers it (AndroidNativeHost.Answer); the newest open one is answered first.
using System;

public enum AndroidDialogResult
{
	YES,
	NO
}

public abstract class AndroidPopUp
{
	internal abstract void close(bool yes);

	protected void open(string line)
	{
		Console.WriteLine(line);
		AndroidNativeHost.openPopUps.Add(this);
	}
}

public class AndroidDialog : AndroidPopUp
{
	public event Action<AndroidDialogResult> ActionComplete = delegate { };

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		AndroidDialog dialog = new AndroidDialog();
		dialog.open("[android] dialog \"" + title + "\": " + message + " (" + yes + "/" + no + ")");
		return dialog;
	}

	internal override void close(bool yes)
	{
		ActionComplete(yes ? AndroidDialogResult.YES : AndroidDialogResult.NO);
	}
}

public class AndroidMessage : AndroidPopUp
{
	public event Action OnComplete = delegate { };

	public static AndroidMessage Create(string title, string message)
	{
		return Create(title, message, "Ok");
	}

	public static AndroidMessage Create(string title, string message, string ok)
	{
		AndroidMessage shown = new AndroidMessage();
		shown.open("[android] message \"" + title + "\": " + message + " (" + ok + ")");
		return shown;
	}

	internal override void close(bool yes)
	{
		OnComplete();
	}
}
