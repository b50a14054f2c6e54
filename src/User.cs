/*
 * Provides one shared user id, read from PlayerPrefs or, when none is stored, created after asking
 * Parse whether this build is a registered development version. The constructor reads the stored
 * id. If it is empty, an async query runs, and its continuation sets "Test" for a development
 * build or a new GUID otherwise, marking the id unsaved. Id stays empty until then, and
 * SaveIdIfNeeded must be called afterwards to persist it.
 */
using UnityEngine;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Parse;

public class User {
	private string id;
	private bool idSaved;
	private Action<Task<IEnumerable<ParseObject>>> versionsInDevelopmentReceivedEventHandler;

	private User (string id){
		this.id = id;
		idSaved = true;
		fetchUserId ();
	}
	
	private static User currentUser = null;
	
	public static User Generate () {
		if (currentUser == null) {
			currentUser = new User (string.Empty);
		}
		return currentUser;
	}
	
	public string Id {
		get {
			return id;
		}
	}
	
	public void SaveIdIfNeeded () {
		if (idSaved == false) {
			PlayerPrefs.SetString ("UserId", id);
			PlayerPrefs.Save ();
		}
	}

	private void fetchUserId () {
		string userId = PlayerPrefs.GetString ("UserId", string.Empty);
		this.id = userId;
		
		if (string.IsNullOrEmpty (userId)) {
			generateUserId ();
		}
	}

	private void generateUserId () {
		string bundleVersionKey = "androidVersion";
		versionsInDevelopmentReceivedEventHandler += onVersionsInDevelopmentReceived;
		
		ParseQuery<ParseObject> query = ParseObject.GetQuery ("DevelopmentVersion")
			.WhereEqualTo(bundleVersionKey, AppEventHandlerData.Instance.BundleVersion)
			.WhereEqualTo("bundleId", AppEventHandlerData.Instance.BundleId);
		query.FindAsync ().ContinueWith (versionsInDevelopmentReceivedEventHandler);
	}

	private void onVersionsInDevelopmentReceived (Task<IEnumerable<ParseObject>> completedQuery) {
		IEnumerable<ParseObject> versionsInDevelopment = null;
		// A faulted or cancelled query makes Result throw. That case is treated like no match and
		// produces a GUID.
		try {
			versionsInDevelopment = completedQuery.Result;
		} catch (Exception) {
			versionsInDevelopment = null;
		}
		
		// Currently, only a single id can be used for all dev app version and multiple ids disntinction.
		// However, it could be store in the server the allowed ids and easily change/add id. 
		this.id = versionsInDevelopment != null && currentVersionIsOnDevelopment (versionsInDevelopment) ? "Test" : System.Guid.NewGuid ().ToString ();
		idSaved = false;
	}

	/// <summary>
	/// Returns true on the first element, so a single matching row is enough to mark the build as
	/// in development.
	/// </summary>
	private bool currentVersionIsOnDevelopment (IEnumerable<ParseObject> versionsInDevelopment) {
		foreach (ParseObject versionInDevelopment in versionsInDevelopment) {
			return true;
		}
		return false;
	}
}
