/*
 * Checks that FastlaneExportConfig.WriteAppFile writes an Appfile naming the chosen account's
 * Apple ID and team, and that the billing delegates pass each response code on as sku, reason text
 * and success flag. Both tests change process-wide state: the current directory, the account on
 * the data singleton and the static callbacks. Each test restores that state in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel, and these two need that because they change
/// state shared by the whole process.
/// </summary>
[Collection ("engine")]
public class BuildJobsTests
{
	[Theory]
	[InlineData (AppEventHandlerData.Account.JalviTra, "build.server@studio.example", "TEAM_ID_PLACEHOLDER_4")]
	[InlineData (AppEventHandlerData.Account.FreeWild, "", "")]
	public void WriteAppFileWritesTheChosenAccount (AppEventHandlerData.Account account, string appleId, string teamId)
	{
		string dir = Directory.CreateTempSubdirectory ().FullName;
		string old = Environment.CurrentDirectory;
		AppEventHandlerData.Account oldAccount = AppEventHandlerData.Instance.account;
		try {
			Environment.CurrentDirectory = dir;
			Directory.CreateDirectory ("Assets/AlleTro/Postprocessor/ShellCommands/XCode");
			AppEventHandlerData.Instance.account = account;
			FastlaneExportConfig.WriteAppFile ();
			// The Appfile is read through a relative path, so it is found inside the temporary
			// directory set as current above.
			string[] lines = File.ReadAllLines ("Assets/AlleTro/Postprocessor/ShellCommands/XCode/Appfile");
			Assert.Equal (new[] {
				"app_identifier \"" + AppEventHandlerData.Instance.bundleIdFree + "\"",
				"apple_id \"" + appleId + "\"",
				"team_id \"" + teamId + "\""
			}, lines);
		} finally {
			Environment.CurrentDirectory = old;
			AppEventHandlerData.Instance.account = oldAccount;
		}
	}

	[Fact]
	public void BillingCallbacksHandOnEachResponseWithItsReason ()
	{
		Dictionary<int, string> reasons = new Dictionary<int, string> {
			{ 1, AlleTro.Bridge.BillingResponseResultUserCanceled },
			{ -1005, AlleTro.Bridge.BillingHelperUserCancelled },
			{ 3, AlleTro.Bridge.BillingResponseResultBillingUnavailable },
			{ 7, AlleTro.Bridge.BillingResponseResultItemAlreadyOwned },
			{ 4, AlleTro.Bridge.BillingResponseResultItemUnavailable },
			{ 5, AlleTro.Bridge.BillingResponseResultDeveloperError },
			{ 6, AlleTro.Bridge.BillingResponseResultError },
			{ 8, AlleTro.Bridge.BillingResponseResultItemNotOwned },
			{ 0, string.Empty }
		};
		var oldTransaction = AlleTro.Bridge.OnTransactionComplete;
		var oldConsumed = AlleTro.Bridge.OnProductConsumed;
		try {
			foreach (KeyValuePair<int, string> r in reasons) {
				List<string> got = new List<string> ();
				AlleTro.Bridge.OnTransactionComplete = (id, sku, reason, ok) => got.Add (sku + "|" + reason + "|" + ok);
				AlleTro.Bridge.OnProductConsumed = (ok, sku, reason) => got.Add (sku + "|" + reason + "|" + ok);
				AlleTro.Bridge.OnTransactionCompleteDelegate (new BillingResult (r.Key, "player_2"));
				AlleTro.Bridge.OnProductConsumedDelegate (new BillingResult (r.Key, "player_2"));
				// Only code 0 counts as success. For example, code 7 expects "player_2|" followed
				// by the item-already-owned text and "|False", while code 0 expects
				// "player_2||True".
				string expected = "player_2|" + r.Value + "|" + (r.Key == 0);
				Assert.Equal (new[] { expected, expected }, got);
			}
		} finally {
			AlleTro.Bridge.OnTransactionComplete = oldTransaction;
			AlleTro.Bridge.OnProductConsumed = oldConsumed;
		}
	}
}
