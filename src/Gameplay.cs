/*
 * Runs one race from the StartRace event to EndRace, keeping its shared results in GameplayData.
 * Each frame while playing and not paused it advances the race time, sums driven and bonus meters,
 * counts down the clock and expires combo and turbo. The state goes from Racing to TimeOut when
 * the clock hits 0, back to Racing on a checkpoint or save me, to Dead once the timed-out player
 * is nearly still, to End on DeadEnd and to None on EndRace.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The race rules: clock and checkpoints, distance and bonus meters, slipstream combo, turbo,
/// time out, save me and the end of the race.
/// </summary>
public class Gameplay : MonoBehaviour
{
	public enum State
	{
		None,
		Racing,
		TimeOut,
		Dead,
		End
	}

	/// <summary>
	/// Handed to RaceDead as the save me countdown in seconds.
	/// </summary>
	public float saveMeDuration = 5f; // secs
	/// <summary>
	/// Speed below which a timed-out player counts as stopped and the race turns Dead.
	/// </summary>
	public float speedStopped = 1f; // m/s

	private List<float> checkpointTimes;
	private int checkpointInd;
	private int turbosToEnable;
	private float turboDuration;
	private float comboDuration;
	private float addMetersTurbo;
	private float addMetersExplosion;
	private float addMetersCombo;
	private float addTimeSaveMe;

	/// <summary>
	/// Player z from the previous frame; each frame adds only the change since then, so driving
	/// backwards lowers drivenMeters.
	/// </summary>
	private float lastPlayerZ;
	private float drivenMeters;
	private float bonusMeters;
	/// <summary>
	/// RaceTime values when the turbo started and the last combo came; expiry is measured from
	/// them.
	/// </summary>
	private float turboTime;
	private float comboTime;

	private void OnEnable ()
	{
		addListeners ();
	}

	private void OnDisable ()
	{
		removeListeners ();
	}

	private void addListeners ()
	{
		EventManager.StartRace += startRaceHandler;
		EventManager.AddCombo += addComboHandler;
		EventManager.TakeTurbo += takeTurboHandler;
		EventManager.OpponentExplosion += opponentExplosionHandler;
		EventManager.CheckpointCrossing += checkpointCrossingHandler;
		EventManager.SaveMe += saveMeHandler;
		EventManager.DeadEnd += deadEndHandler;
		EventManager.EndRace += endRaceHandler;
	}

	private void removeListeners ()
	{
		EventManager.StartRace -= startRaceHandler;
		EventManager.AddCombo -= addComboHandler;
		EventManager.TakeTurbo -= takeTurboHandler;
		EventManager.OpponentExplosion -= opponentExplosionHandler;
		EventManager.CheckpointCrossing -= checkpointCrossingHandler;
		EventManager.SaveMe -= saveMeHandler;
		EventManager.DeadEnd -= deadEndHandler;
		EventManager.EndRace -= endRaceHandler;
	}

	private void startRaceHandler (object sender, StartRaceEventArgs e)
	{
		checkpointTimes = e.CheckpointTimes;
		turbosToEnable = e.TurbosToEnable;
		turboDuration = e.TurboDuration;
		comboDuration = e.ComboDuration;
		addMetersTurbo = e.AddMetersTurbo;
		addMetersExplosion = e.AddMetersExplosion;
		addMetersCombo = e.AddMetersCombo;
		addTimeSaveMe = e.AddTimeSaveMe;

		checkpointInd = 0;
		// Needs at least one checkpoint time: entry 0 is the starting clock, and later entries are
		// added at each crossing.
		GameplayData.TimeLeft = checkpointTimes [0];
		GameplayData.RaceTime = 0;
		GameplayData.TotalMeters = 0;
		GameplayData.ComboAmount = 0;
		GameplayData.TurbosTaken = 0;
		GameplayData.IsTurboEnabled = false;
		GameplayData.IsTurboEnding = false;
		GameplayData.GameplayState = State.Racing;
		GameplayData.Offgame = false;
		GameplayData.Playing = true;

		// e.Player is the object setGameplayData put into GameplayData.Player, which updateMeters
		// reads, so the first frame counts no jump from a previous race's position.
		lastPlayerZ = e.Player.transform.position.z;
		drivenMeters = 0;
		bonusMeters = 0;

		if (!Database.LoadTutorialDone ()) {
			EventManager.OnStartTutorial ();
		}
	}

	private void Update ()
	{
		// Order matters: the clock runs before updateStopped, so a time out found this frame can
		// turn Dead in the same frame if the player is already slow.
		if (GameplayData.Playing && !GameplayData.Pause) {
			GameplayData.RaceTime += Time.deltaTime;
			updateMeters ();
			updateClock ();
			updateCombo ();
			updateTurbo ();
			updateStopped ();
		}
	}

	private void updateMeters ()
	{
		float z = GameplayData.Player.transform.position.z;
		if (!GameplayData.TutorialActive) {
			// During the tutorial the position still updates, so distance driven then is skipped
			// rather than counted later.
			drivenMeters += z - lastPlayerZ;
		}
		lastPlayerZ = z;
		GameplayData.TotalMeters = drivenMeters + bonusMeters;
	}

	private void updateClock ()
	{
		if (GameplayData.GameplayState == State.Racing && !GameplayData.TutorialActive) {
			GameplayData.TimeLeft -= Time.deltaTime;
			if (GameplayData.TimeLeft <= 0) {
				GameplayData.TimeLeft = 0;
				GameplayData.GameplayState = State.TimeOut;
				EventManager.OnRaceTimeOut ();
			}
		}
	}

	private void updateCombo ()
	{
		// Example: with comboDuration 3 and the last combo at RaceTime 10, the combo resets on the
		// first frame past 13; each new combo pushes that back.
		if (GameplayData.ComboAmount > 0 && GameplayData.RaceTime - comboTime > comboDuration) {
			GameplayData.ComboAmount = 0;
			EventManager.OnDisableSlipSteam ();
		}
	}

	private void updateTurbo ()
	{
		if (GameplayData.IsTurboEnabled) {
			float elapsed = GameplayData.RaceTime - turboTime;
			// With turboDuration 5 started at 20, IsTurboEnding turns true after 24 and the turbo
			// shuts off after 25, clearing the pickup count.
			GameplayData.IsTurboEnding = elapsed > turboDuration - 1f;
			if (elapsed > turboDuration) {
				GameplayData.IsTurboEnabled = false;
				GameplayData.IsTurboEnding = false;
				GameplayData.TurbosTaken = 0;
				EventManager.OnDisableTurbo ();
			}
		}
	}

	private void updateStopped ()
	{
		if (GameplayData.GameplayState == State.TimeOut && GameplayData.Player.GetComponent<Rigidbody> ().velocity.magnitude < speedStopped) {
			GameplayData.GameplayState = State.Dead;
			EventManager.OnRaceDead (saveMeDuration);
		}
	}

	private void addBonus (float meters)
	{
		if (!GameplayData.TutorialActive) {
			bonusMeters += meters;
		}
	}

	private void addComboHandler (object sender, EventArgs e)
	{
		GameplayData.ComboAmount++;
		comboTime = GameplayData.RaceTime;
		if (GameplayData.ComboAmount == 1) {
			EventManager.OnEnableSlipSteam ();
		}
		addBonus (addMetersCombo);
		EventManager.OnAddComboMeters (addMetersCombo);
	}

	private void takeTurboHandler (object sender, TakeTurboEventArgs e)
	{
		// Pickups during an active turbo are ignored; with turbosToEnable 3 the third pickup
		// starts it.
		if (!GameplayData.IsTurboEnabled) {
			GameplayData.TurbosTaken++;
			if (GameplayData.TurbosTaken >= turbosToEnable) {
				GameplayData.IsTurboEnabled = true;
				turboTime = GameplayData.RaceTime;
				EventManager.OnEnableTurbo ();
				addBonus (addMetersTurbo);
				EventManager.OnAddTurboMeters (addMetersTurbo);
			}
		}
	}

	private void opponentExplosionHandler (object sender, OpponentExplosionEventArgs e)
	{
		if (e.OtherIsPlayer) {
			addBonus (addMetersExplosion);
			EventManager.OnAddExplosionMeters (addMetersExplosion);
		}
	}

	private void checkpointCrossingHandler (object sender, EventArgs e)
	{
		// Clamped to the last entry, so with times 30, 20, 10 crossings add 20, then 10, then 10
		// for every later one.
		checkpointInd = Mathf.Min (checkpointInd + 1, checkpointTimes.Count - 1);
		GameplayData.TimeLeft += checkpointTimes [checkpointInd];
		if (GameplayData.GameplayState == State.TimeOut) {
			GameplayData.GameplayState = State.Racing;
			EventManager.OnAbortRaceTimeOut ();
		}
	}

	private void saveMeHandler (object sender, EventArgs e)
	{
		GameplayData.TimeLeft += addTimeSaveMe;
		GameplayData.GameplayState = State.Racing;
		EventManager.OnUnSuspend ();
	}

	private void deadEndHandler (object sender, EventArgs e)
	{
		GameplayData.GameplayState = State.End;
		GameplayData.Playing = false;
		// The cast drops the fraction, so 1234.7 meters is saved as 1234, and only a new best is
		// flushed to disk.
		if (GameplayData.TotalMeters > Database.LoadHighscore ()) {
			Database.SaveHighscore ((int)GameplayData.TotalMeters);
			Database.SaveToDisk ();
		}
	}

	private void endRaceHandler (object sender, EventArgs e)
	{
		// Unlike DeadEnd this leaves the highscore alone and clears the flags that make Update
		// run.
		GameplayData.GameplayState = State.None;
		GameplayData.Playing = false;
		GameplayData.Offgame = true;
		GameplayData.ComboAmount = 0;
		GameplayData.IsTurboEnabled = false;
		GameplayData.IsTurboEnding = false;
	}
}
