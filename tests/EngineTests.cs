using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// The game's own scripts on the engine stand-in, each in a small scene built here.
[Collection ("engine")]
public class EngineTests : IDisposable
{
	/// <summary>
	/// Set only by startRace, so Dispose knows which handlers to unsubscribe; stays null in tests
	/// that race no player.
	/// </summary>
	private Player player;

	public EngineTests ()
	{
		// xUnit builds a new instance per test, so every test starts from an empty host.
		EngineHost.Reset ();
	}

	public void Dispose ()
	{
		// EventManager's events are static: without removing these, a later test's StartRace or
		// lane change would also reach this test's player.
		if (player != null)
		{
			EventManager.StartRace -= player.StartRunningHandler;
			EventManager.EndRace -= player.EndRunningHandler;
			EventManager.PlayerChangeLane -= player.ChangeLaneHandler;
		}
		// Puts back the GameplayData flags startRace changed, so later tests start offgame.
		EngineHost.Reset ();
		GameplayData.Playing = false;
		GameplayData.Offgame = true;
		GameplayData.GameplayState = Gameplay.State.None;
	}

	[Fact]
	public void PlayerReachesTheLaneItIsToldToChangeTo ()
	{
		Player p = startRace ();
		EventManager.OnPlayerChangeLane (Lane.MiddleRight);
		EngineHost.Run (3f);
		// MiddleRight is expected to sit near x = 3.5 after three seconds.
		Assert.InRange (p.transform.position.x, 3.3f, 3.7f);
		Assert.Same (Lane.MiddleRight, p.CurrentLane);
	}

	[Fact]
	public void PlayerRunningIntoTheBackOfAnOpponentIsHitInFrontAndSlowsDown ()
	{
		Rigidbody rb = startRace ().GetComponent<Rigidbody> ();
		// The boxes are 4.5 m long, so the player at z = 0 and the opponent at z = 12 start 7.5 m
		// apart, bumper to bumper.
		opponent (12f);
		PlayerHitEventArgs hit = null;
		// Keeps only the first hit, since later bumps may raise it again.
		EventManager.PlayerHitEventHandler onHit = (s, e) => hit = hit ?? e;
		EventManager.PlayerHit += onHit;
		float before = 0f;
		// Stops at the hit frame, so before holds the forward speed from the frame before the hit;
		// gives up after 300 frames.
		for (int i = 0; i < 300 && hit == null; i++)
		{
			before = rb.velocity.z;
			EngineHost.Frame ();
		}
		// Lets the hit's slowdown show in the velocity before the check.
		EngineHost.Run (0.2f);
		EventManager.PlayerHit -= onHit;
		Assert.NotNull (hit);
		Assert.True (hit.FrontHit);
		Assert.True (rb.velocity.z < before - 5f, "speed " + rb.velocity.z + " was " + before);
	}

	[Fact]
	public void PlayerCloseBehindAnOpponentTakesItsSlipstream ()
	{
		startRace ();
		GameObject op = opponent (9f);
		int combos = 0;
		var enemies = new List<int> ();
		EventManager.AddComboEventHandler onCombo = (s, e) => combos++;
		EventManager.GetItemSlipSteamEventHandler onItem = (s, e) => enemies.Add (e.EnemyID);
		EventManager.AddCombo += onCombo;
		EventManager.GetItemSlipSteam += onItem;
		EngineHost.Run (0.1f);
		EventManager.AddCombo -= onCombo;
		EventManager.GetItemSlipSteam -= onItem;
		Assert.True (combos > 0);
		// Exactly one item event, naming the opponent by its root transform's instance id.
		Assert.Equal (new[] { op.transform.GetInstanceID () }, enemies);
	}

	[Fact]
	public void AnOpponentStuckAgainstAnythingForASecondExplodesOnce ()
	{
		startRace ();
		GameObject op = opponent (20f);
		var wall = new GameObject ("Wall");
		// The wall spans z 22.25 to 26.75 and the opponent's box ends at 22.25, so they touch from
		// the start; 10 m wide covers the lanes.
		wall.transform.position = new Vector3 (0f, 0f, 24.5f);
		wall.AddComponent<BoxCollider> ().size = new Vector3 (10f, 5f, 4.5f);
		int explosions = 0;
		EventManager.OpponentExplosionEventHandler onExplosion = (s, e) => explosions++;
		EventManager.OpponentExplosion += onExplosion;
		GameplayData.RaceTime = 5f;
		EngineHost.Run (1f);
		EventManager.OpponentExplosion -= onExplosion;
		// One second of contact gives one explosion, not one per frame, and the exploded car's
		// collider is turned off.
		Assert.Equal (1, explosions);
		Assert.False (op.GetComponent<BoxCollider> ().enabled);
	}

	[Fact]
	public void TheSelectionCameraComesInSlowlyFromAfarToThePlayerInFocus ()
	{
		var focused = new GameObject ("Selection");
		var core = new GameObject ("Core");
		// Inactive while players is set, so CoreConfig wakes with the list in place.
		core.SetActive (false);
		core.AddComponent<CoreConfig> ().players = new List<CoreConfig.PlayerData> { new CoreConfig.PlayerData { playerSelection = focused } };
		core.SetActive (true);
		var go = new GameObject ("Main Camera");
		go.SetActive (false);
		go.AddComponent<Camera> ();
		CameraSelection selection = go.AddComponent<CameraSelection> ();
		selection.iniPosFromPlayerLand = new Vector3 (0f, 6f, -20f);
		selection.posFromPlayerLand = new Vector3 (0f, 2f, -7f);
		go.SetActive (true);
		// One frame lets the camera's start-up code run before the events arrive.
		EngineHost.Frame ();
		EventManager.OnLoadingEnded ();
		EventManager.OnFocusPlayer (0);
		EngineHost.Run (1f);
		float distance = Vector3.Distance (go.transform.position, selection.posFromPlayerLand);
		// The camera starts about 13.6 m away (6 up, 20 back against 2 up, 7 back), so after one
		// second it has not covered most of that.
		Assert.True (distance > 3f, "camera " + distance + " m from its resting place after 1 s");
		EngineHost.Run (5f);
		Assert.InRange (Vector3.Distance (go.transform.position, selection.posFromPlayerLand), 0f, 1.5f);
	}

	[Fact]
	public void PoolManagerFillsItsPoolsWithInactiveCopiesAndReportsLoading ()
	{
		var progress = new List<float> ();
		EventManager.LoadingEventHandler onLoading = (s, e) => progress.Add (e.Progress);
		EventManager.Loading += onLoading;
		var go = new GameObject ("Pools");
		go.SetActive (false);
		PoolManager pools = go.AddComponent<PoolManager> ();
		pools.poolList = new List<PoolManager.PoolData> { pool (PoolObjType.Opponent, "Car", 3), pool (PoolObjType.Turbo, "Turbo", 2) };
		go.SetActive (true);
		EngineHost.Run (0.1f);
		EventManager.Loading -= onLoading;
		// The last progress report is 1, to three decimal places.
		Assert.Equal (1f, progress [progress.Count - 1], 3);
		var names = new List<string> ();
		foreach (GameObject root in EngineHost.Roots)
		{
			// Only pooled copies are named Type[index]_Prefab; the prefab objects themselves, also
			// roots, are skipped.
			if (root.name.Contains ("]_"))
			{
				Assert.False (root.activeSelf);
				names.Add (root.name);
			}
		}
		// Copies come out in pool order, then by index, one per amount.
		Assert.Equal (new[] { "Opponent[0]_Car", "Opponent[1]_Car", "Opponent[2]_Car", "Turbo[0]_Turbo", "Turbo[1]_Turbo" }, names);
	}

	[Fact]
	public void TheSlowMotionOfATimeOutEndsWhenThePlayerRunsAgain ()
	{
		var go = new GameObject ("Model");
		go.SetActive (false);
		Animation anim = go.AddComponent<Animation> ();
		foreach (string clip in new[] { "Run", "SlipSteam", "Hit", "Turbo", "TimeOut", "Dead" })
		{
			anim.AddClip (clip, 1f);
		}
		go.AddComponent<PlayerLegacyAnimation> ().anim = anim;
		go.SetActive (true);
		// Time-out, then abort half a second later; after three more seconds Run must play again
		// at normal speed.
		EventManager.OnRaceTimeOut ();
		EngineHost.Run (0.5f);
		EventManager.OnAbortRaceTimeOut ();
		EngineHost.Run (3f);
		Assert.True (anim.IsPlaying ("Run"));
		Assert.Equal (1f, anim ["Run"].speed);
	}

	[Fact]
	public void AFrontHitPlaysTheHitStateForItsOwnLength ()
	{
		GameplayData.GameplayState = Gameplay.State.Racing;
		var go = new GameObject ("Model");
		go.SetActive (false);
		Animator anim = go.AddComponent<Animator> ();
		foreach (string state in new[] { "run", "slipSteam", "hit", "turbo", "timeOut", "dead" })
		{
			// Hit lasts 0.5 s and every other state 2 s, so the checks at 0.3 s and 0.7 s tell
			// whether the hit ends by its own length.
			anim.AddState (state, state == "hit" ? 0.5f : 2f);
		}
		go.AddComponent<PlayerMecanimAnimation> ().anim = anim;
		go.SetActive (true);
		EngineHost.Frame ();
		EventManager.OnPlayerHit (true, false, Vector3.zero, go.transform);
		EngineHost.Run (0.3f);
		Assert.True (anim.GetBool ("hit"));
		EngineHost.Run (0.4f);
		Assert.False (anim.GetBool ("hit"));
		Assert.True (anim.GetBool ("run"));
	}

	// The player, subscribed as Core does, in a race started with CoreConfig's default values.
	private Player startRace ()
	{
		GameObject go = car ("Player", "Player", 0f);
		player = go.AddComponent<PlayerVehicle> ();
		go.SetActive (true);
		EventManager.StartRace += player.StartRunningHandler;
		EventManager.EndRace += player.EndRunningHandler;
		EventManager.PlayerChangeLane += player.ChangeLaneHandler;
		// One checkpoint time of 30 in the list.
		EventManager.OnStartRace (player, 0, new List<float> { 30f }, 50f, 100f, 15f, 3, 40f, 10f, 4f, 2f, -10f, 0.5f, default (ThemeId),
			20f, 30f, 20f, -50f, 20f, -40f, 100f, 10f, 10f, 10f, GameDirection.Forward, GameShots.Off, 10f);
		// What Gameplay sets when the race starts (its tutorial and clock are not part of these scenes).
		GameplayData.Playing = true;
		GameplayData.Pause = false;
		GameplayData.Offgame = false;
		GameplayData.TutorialActive = false;
		GameplayData.IsTurboEnabled = false;
		GameplayData.ComboAmount = 0;
		GameplayData.RaceTime = 0f;
		GameplayData.GameplayState = Gameplay.State.Racing;
		return player;
	}

	// A running opponent in the middle lane, with the children Opponent and OpponentVehicle look for.
	private static GameObject opponent (float z)
	{
		GameObject go = car ("Opponent", "Opponent", z);
		child (go, "Model", "Untagged");
		GameObject item = child (go, "ItemSlipsteam", "Untagged");
		Animation anim = item.AddComponent<Animation> ();
		anim.AddClip ("ItemSlipsteam_GameDirectionFW", 1f);
		anim.AddClip ("ItemSlipsteam_GameDirectionBW", 1f);
		item.AddComponent<Renderer> ().sharedMaterial = new Material ();
		item.AddComponent<ItemSlipsteam> ();
		child (go, "IndicatorLeft", "IndicatorLeft");
		child (go, "IndicatorRight", "IndicatorRight");
		go.AddComponent<OpponentVehicle> ();
		go.SetActive (true);
		// Raised after activation, so the active opponent receives the spawn in the middle lane.
		EventManager.OnSpawnOpponent (Lane.Middle);
		return go;
	}

	// A road car, built inactive so that the caller can finish it before it wakes.
	private static GameObject car (string name, string layer, float z)
	{
		var go = new GameObject (name);
		go.SetActive (false);
		// The layer is looked up by name, so the Player and Opponent layers must exist in the
		// host.
		go.layer = LayerMask.NameToLayer (layer);
		go.transform.position = new Vector3 (0f, 0f, z);
		Rigidbody rb = go.AddComponent<Rigidbody> ();
		rb.mass = 1000f;
		// The car slides only in x and z and never tips, so collisions stay on the road plane.
		rb.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
		BoxCollider box = go.AddComponent<BoxCollider> ();
		box.size = new Vector3 (2f, 1.5f, 4.5f);
		// Lifting the box half its height puts the car's base at y = 0.
		box.center = new Vector3 (0f, 0.75f, 0f);
		return go;
	}

	private static GameObject child (GameObject parent, string name, string tag)
	{
		var go = new GameObject (name);
		go.tag = tag;
		// False keeps the local position at zero, so the child sits at its parent's origin.
		go.transform.SetParent (parent.transform, false);
		return go;
	}

	private static PoolManager.PoolData pool (PoolObjType type, string prefab, int amount)
	{
		var data = new PoolManager.PoolData { type = type, prefabs = new List<PoolManager.PoolData.PrefabData> () };
		// Each pool gets one prefab, a new active root object whose name becomes the copies'
		// suffix.
		data.prefabs.Add (new PoolManager.PoolData.PrefabData { prefab = new GameObject (prefab), amount = amount });
		return data;
	}
}
