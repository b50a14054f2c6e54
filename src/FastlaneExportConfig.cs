/*
 * Writes the fastlane Appfile used by the Xcode build step. It takes the free bundle id and the
 * publishing account from AppEventHandlerData and looks up that account's Apple ID and team ID in
 * the static fields below.
 */
using UnityEngine;
using System.IO;

public static class FastlaneExportConfig 
{
	/// <summary>
	/// These fields are kept in pairs per account; GetAppleIDByAccount and GetTeamIDByAccount each
	/// pick one value for the same account.
	/// </summary>
	static string appleIDAlleTro = "build.server@studio.example";
	static string appleIDWellanor = "publisher.two@mail.example";
	static string appleIDDradarel = "publisher.three@mail.example";
    static string appleIDJalvitra = "build.server@studio.example";
    static string teamIDAlletro = "TEAM_ID_PLACEHOLDER_1";
    static string teamIDWellanor = "TEAM_ID_PLACEHOLDER_2";
	static string teamIDDradarel = "TEAM_ID_PLACEHOLDER_3";
    static string teamIDJalvitra = "TEAM_ID_PLACEHOLDER_4";

	public static void WriteAppFile (bool export = false) 
	{
		string bundleID = AppEventHandlerData.Instance.bundleIdFree;

		string appleID = GetAppleIDByAccount(AppEventHandlerData.Instance.account);
		string teamID = GetTeamIDByAccount(AppEventHandlerData.Instance.account);

		// File.CreateText replaces any existing Appfile. The path is relative to the working
		// directory, which in the Unity editor is the project folder.
		StreamWriter writer = File.CreateText ("Assets/AlleTro/Postprocessor/ShellCommands/XCode/Appfile");
		// Writes one quoted fastlane setting per line. An account with no entry writes empty
		// quotes for apple_id and team_id.
		writer.WriteLine ("app_identifier \"" + bundleID + "\"");
		writer.WriteLine ("apple_id \"" + appleID + "\"");
		writer.WriteLine ("team_id \"" + teamID + "\"");
		writer.Close ();
	}

	/// <summary>
	/// Accounts other than the four checked return an empty string.
	/// </summary>
	public static string GetAppleIDByAccount (AppEventHandlerData.Account account) {
		if (account == AppEventHandlerData.Account.AlleTro)
		{
			return appleIDAlleTro;
		}
		else if (account == AppEventHandlerData.Account.Wellanor)
		{
			return appleIDWellanor;
		}
		else if (account == AppEventHandlerData.Account.Dradarel)
		{
			return appleIDDradarel;
		}
        else if (account == AppEventHandlerData.Account.JalviTra)
        {
            return appleIDJalvitra;
        }
        return string.Empty;
	}

	public static string GetTeamIDByAccount (AppEventHandlerData.Account account) {
		if (account == AppEventHandlerData.Account.AlleTro)
		{
			return teamIDAlletro;
		}
		else if (account == AppEventHandlerData.Account.Wellanor)
		{
			return teamIDWellanor;
		}
		else if (account == AppEventHandlerData.Account.Dradarel)
		{
			return teamIDDradarel;
		}
        else if (account == AppEventHandlerData.Account.JalviTra)
        {
            return teamIDJalvitra;
        }
        return string.Empty;
	}
}
