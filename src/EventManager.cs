/*
 * Lets game components signal one another without holding references: a publisher calls a raiser,
 * and each subscribed handler runs synchronously, in subscription order, before the raiser
 * returns. The sender argument is null in every raise, so handlers learn what happened only from
 * the args. OnAskForFreeObj, OnNextLane and OnSpawnFreeObj return their args so the caller can
 * read fields a handler filled in. OnStartRace copies race settings into GameplayData before
 * raising, and OnUnlockAll and OnUnlockPlayer record the unlock through Database first, so
 * handlers already see the new state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The game's events. For each event X: the delegate XEventHandler, the event X and OnX, which builds
/// the args and raises it.
/// </summary>
public static class EventManager
{
	public delegate void AbortRaceTimeOutEventHandler (object sender, EventArgs e);
	/// <summary>
	/// Static events hold references to their subscribers for the life of the app; Gameplay
	/// subscribes in OnEnable and unsubscribes in OnDisable so the lists follow live components.
	/// </summary>
	public static event AbortRaceTimeOutEventHandler AbortRaceTimeOut;

	/// <summary>
	/// Gameplay raises this when a checkpoint is crossed during TimeOut, after putting the state
	/// back to Racing.
	/// </summary>
	public static void OnAbortRaceTimeOut ()
	{
		// With no subscribers the null-conditional call does nothing, so raising an event nobody
		// listens to is not an error.
		AbortRaceTimeOut?.Invoke (null, EventArgs.Empty);
	}

	public delegate void AddComboEventHandler (object sender, EventArgs e);
	public static event AddComboEventHandler AddCombo;

	/// <summary>
	/// Gameplay's handler raises EnableSlipSteam on the first combo and AddComboMeters on each one,
	/// so those events run nested inside this raise.
	/// </summary>
	public static void OnAddCombo ()
	{
		AddCombo?.Invoke (null, EventArgs.Empty);
	}

	public delegate void AddComboMetersEventHandler (object sender, AddComboMetersEventArgs e);
	public static event AddComboMetersEventHandler AddComboMeters;

	/// <summary>
	/// Score is the configured combo bonus; Gameplay raises this even while the tutorial is active,
	/// when addBonus adds nothing to the total.
	/// </summary>
	public static void OnAddComboMeters (float score)
	{
		AddComboMetersEventArgs e = new AddComboMetersEventArgs { Score = score };
		AddComboMeters?.Invoke (null, e);
	}

	public delegate void AddExplosionMetersEventHandler (object sender, AddExplosionMetersEventArgs e);
	public static event AddExplosionMetersEventHandler AddExplosionMeters;

	/// <summary>
	/// Gameplay raises this only for explosions whose OtherIsPlayer flag is true.
	/// </summary>
	public static void OnAddExplosionMeters (float score)
	{
		AddExplosionMetersEventArgs e = new AddExplosionMetersEventArgs { Score = score };
		AddExplosionMeters?.Invoke (null, e);
	}

	public delegate void AddTurboMetersEventHandler (object sender, AddTurboMetersEventArgs e);
	public static event AddTurboMetersEventHandler AddTurboMeters;

	/// <summary>
	/// Raised once per turbo activation, when the pickup count reaches the race's threshold, not on
	/// each pickup.
	/// </summary>
	public static void OnAddTurboMeters (float score)
	{
		AddTurboMetersEventArgs e = new AddTurboMetersEventArgs { Score = score };
		AddTurboMeters?.Invoke (null, e);
	}

	public delegate void AskForFreeObjEventHandler (object sender, AskForFreeObjEventArgs e);
	public static event AskForFreeObjEventHandler AskForFreeObj;

	/// <summary>
	/// Returns the args after every handler has run; a handler supplies the object by setting Obj,
	/// the last writer wins when several do, and with no handler Obj stays at its default.
	/// </summary>
	public static AskForFreeObjEventArgs OnAskForFreeObj (PoolObjType type)
	{
		AskForFreeObjEventArgs e = new AskForFreeObjEventArgs { Type = type };
		AskForFreeObj?.Invoke (null, e);
		return e;
	}

	public delegate void CheckpointCrossingEventHandler (object sender, EventArgs e);
	public static event CheckpointCrossingEventHandler CheckpointCrossing;

	/// <summary>
	/// Gameplay answers by moving to the next checkpoint time and adding it to TimeLeft.
	/// </summary>
	public static void OnCheckpointCrossing ()
	{
		CheckpointCrossing?.Invoke (null, EventArgs.Empty);
	}

	public delegate void ClickToPlayEventHandler (object sender, EventArgs e);
	public static event ClickToPlayEventHandler ClickToPlay;

	public static void OnClickToPlay ()
	{
		ClickToPlay?.Invoke (null, EventArgs.Empty);
	}

	public delegate void DeadEndEventHandler (object sender, EventArgs e);
	public static event DeadEndEventHandler DeadEnd;

	/// <summary>
	/// Gameplay's handler sets the End state, stops play and stores the distance if it beats the
	/// saved highscore.
	/// </summary>
	public static void OnDeadEnd ()
	{
		DeadEnd?.Invoke (null, EventArgs.Empty);
	}

	public delegate void DisableSlipSteamEventHandler (object sender, EventArgs e);
	public static event DisableSlipSteamEventHandler DisableSlipSteam;

	/// <summary>
	/// Gameplay raises this when the combo window passes with no new combo, after ComboAmount drops
	/// to 0.
	/// </summary>
	public static void OnDisableSlipSteam ()
	{
		DisableSlipSteam?.Invoke (null, EventArgs.Empty);
	}

	public delegate void DisableTurboEventHandler (object sender, EventArgs e);
	public static event DisableTurboEventHandler DisableTurbo;

	/// <summary>
	/// Raised by Gameplay when the turbo time runs out, after the turbo flags and pickup count are
	/// cleared.
	/// </summary>
	public static void OnDisableTurbo ()
	{
		DisableTurbo?.Invoke (null, EventArgs.Empty);
	}

	public delegate void EnableSlipSteamEventHandler (object sender, EventArgs e);
	public static event EnableSlipSteamEventHandler EnableSlipSteam;

	/// <summary>
	/// Raised only when ComboAmount goes from 0 to 1, not for later combos in the same chain.
	/// </summary>
	public static void OnEnableSlipSteam ()
	{
		EnableSlipSteam?.Invoke (null, EventArgs.Empty);
	}

	public delegate void EnableTurboEventHandler (object sender, EventArgs e);
	public static event EnableTurboEventHandler EnableTurbo;

	/// <summary>
	/// Raised after IsTurboEnabled is set and before the turbo bonus meters are added.
	/// </summary>
	public static void OnEnableTurbo ()
	{
		EnableTurbo?.Invoke (null, EventArgs.Empty);
	}

	public delegate void EndRaceEventHandler (object sender, EventArgs e);
	public static event EndRaceEventHandler EndRace;

	/// <summary>
	/// Gameplay resets its state to None and clears combo and turbo flags here, without touching
	/// the highscore.
	/// </summary>
	public static void OnEndRace ()
	{
		EndRace?.Invoke (null, EventArgs.Empty);
	}

	public delegate void EndScoreCountingEventHandler (object sender, EventArgs e);
	public static event EndScoreCountingEventHandler EndScoreCounting;

	public static void OnEndScoreCounting ()
	{
		EndScoreCounting?.Invoke (null, EventArgs.Empty);
	}

	public delegate void EndTutorialEventHandler (object sender, EventArgs e);
	public static event EndTutorialEventHandler EndTutorial;

	public static void OnEndTutorial ()
	{
		EndTutorial?.Invoke (null, EventArgs.Empty);
	}

	public delegate void FocusPlayerEventHandler (object sender, FocusPlayerEventArgs e);
	public static event FocusPlayerEventHandler FocusPlayer;

	public static void OnFocusPlayer (int focusedPlayer)
	{
		FocusPlayerEventArgs e = new FocusPlayerEventArgs { FocusedPlayer = focusedPlayer };
		FocusPlayer?.Invoke (null, e);
	}

	public delegate void GetItemSlipSteamEventHandler (object sender, GetItemSlipSteamEventArgs e);
	public static event GetItemSlipSteamEventHandler GetItemSlipSteam;

	public static void OnGetItemSlipSteam (int enemyID)
	{
		GetItemSlipSteamEventArgs e = new GetItemSlipSteamEventArgs { EnemyID = enemyID };
		GetItemSlipSteam?.Invoke (null, e);
	}

	public delegate void InitGameCenterEventHandler (object sender, EventArgs e);
	public static event InitGameCenterEventHandler InitGameCenter;

	public static void OnInitGameCenter ()
	{
		InitGameCenter?.Invoke (null, EventArgs.Empty);
	}

	public delegate void LoadingEventHandler (object sender, LoadingEventArgs e);
	public static event LoadingEventHandler Loading;

	public static void OnLoading (float progress)
	{
		LoadingEventArgs e = new LoadingEventArgs { Progress = progress };
		Loading?.Invoke (null, e);
	}

	public delegate void LoadingEndedEventHandler (object sender, EventArgs e);
	public static event LoadingEndedEventHandler LoadingEnded;

	public static void OnLoadingEnded ()
	{
		LoadingEnded?.Invoke (null, EventArgs.Empty);
	}

	public delegate void NextLaneEventHandler (object sender, NextLaneEventArgs e);
	public static event NextLaneEventHandler NextLane;

	/// <summary>
	/// The caller reads NewLane from the returned args; the raiser sets only CurrentLane and
	/// Action, so NewLane stays at its default unless a handler writes it.
	/// </summary>
	public static NextLaneEventArgs OnNextLane (Lane currentLane, InputAction action)
	{
		NextLaneEventArgs e = new NextLaneEventArgs { CurrentLane = currentLane, Action = action };
		NextLane?.Invoke (null, e);
		return e;
	}

	public delegate void NoAdsEventHandler (object sender, EventArgs e);
	public static event NoAdsEventHandler NoAds;

	public delegate void OpponentExplosionEventHandler (object sender, OpponentExplosionEventArgs e);
	public static event OpponentExplosionEventHandler OpponentExplosion;

	/// <summary>
	/// OtherIsPlayer decides the payout: Gameplay adds explosion bonus meters only when it is true.
	/// </summary>
	public static void OnOpponentExplosion (Transform myTransform, bool otherIsPlayer)
	{
		OpponentExplosionEventArgs e = new OpponentExplosionEventArgs { MyTransform = myTransform, OtherIsPlayer = otherIsPlayer };
		OpponentExplosion?.Invoke (null, e);
	}

	public delegate void OpponentHitEventHandler (object sender, OpponentHitEventArgs e);
	public static event OpponentHitEventHandler OpponentHit;

	public static void OnOpponentHit (bool backHit, Vector3 contactPoint, Transform myTransform)
	{
		OpponentHitEventArgs e = new OpponentHitEventArgs { BackHit = backHit, ContactPoint = contactPoint, MyTransform = myTransform };
		OpponentHit?.Invoke (null, e);
	}

	public delegate void OpponentRandomChangeLaneEventHandler (object sender, OpponentRandomChangeLaneEventArgs e);
	public static event OpponentRandomChangeLaneEventHandler OpponentRandomChangeLane;

	public static void OnOpponentRandomChangeLane (Lane newLane)
	{
		OpponentRandomChangeLaneEventArgs e = new OpponentRandomChangeLaneEventArgs { NewLane = newLane };
		OpponentRandomChangeLane?.Invoke (null, e);
	}

	public delegate void OpponentShotEventHandler (object sender, OpponentShotEventArgs e);
	public static event OpponentShotEventHandler OpponentShot;

	public static void OnOpponentShot (Transform shotParent)
	{
		OpponentShotEventArgs e = new OpponentShotEventArgs { ShotParent = shotParent };
		OpponentShot?.Invoke (null, e);
	}

	public delegate void PauseEventHandler (object sender, PauseEventArgs e);
	public static event PauseEventHandler Pause;

	public static void OnPause (bool smoothPause)
	{
		PauseEventArgs e = new PauseEventArgs { SmoothPause = smoothPause };
		Pause?.Invoke (null, e);
	}

	public delegate void PauseAudioListenerEventHandler (object sender, EventArgs e);
	public static event PauseAudioListenerEventHandler PauseAudioListener;

	public static void OnPauseAudioListener ()
	{
		PauseAudioListener?.Invoke (null, EventArgs.Empty);
	}

	public delegate void PauseSaveMeTimerEventHandler (object sender, EventArgs e);
	public static event PauseSaveMeTimerEventHandler PauseSaveMeTimer;

	public static void OnPauseSaveMeTimer ()
	{
		PauseSaveMeTimer?.Invoke (null, EventArgs.Empty);
	}

	public delegate void PlayerChangeLaneEventHandler (object sender, PlayerChangeLaneEventArgs e);
	public static event PlayerChangeLaneEventHandler PlayerChangeLane;

	public static void OnPlayerChangeLane (Lane newLane)
	{
		PlayerChangeLaneEventArgs e = new PlayerChangeLaneEventArgs { NewLane = newLane };
		PlayerChangeLane?.Invoke (null, e);
	}

	public delegate void PlayerHitEventHandler (object sender, PlayerHitEventArgs e);
	public static event PlayerHitEventHandler PlayerHit;

	public static void OnPlayerHit (bool frontHit, bool leftHit, Vector3 contactPoint, Transform myTransform)
	{
		PlayerHitEventArgs e = new PlayerHitEventArgs { FrontHit = frontHit, LeftHit = leftHit, ContactPoint = contactPoint, MyTransform = myTransform };
		PlayerHit?.Invoke (null, e);
	}

	public delegate void PlayerHitEndedEventHandler (object sender, EventArgs e);
	public static event PlayerHitEndedEventHandler PlayerHitEnded;

	public static void OnPlayerHitEnded ()
	{
		PlayerHitEnded?.Invoke (null, EventArgs.Empty);
	}

	public delegate void PlayerInputKeyEventHandler (object sender, PlayerInputKeyEventArgs e);
	public static event PlayerInputKeyEventHandler PlayerInputKey;

	public static void OnPlayerInputKey (InputAction inputAction)
	{
		PlayerInputKeyEventArgs e = new PlayerInputKeyEventArgs { InputAction = inputAction };
		PlayerInputKey?.Invoke (null, e);
	}

	public delegate void RaceDeadEventHandler (object sender, RaceDeadEventArgs e);
	public static event RaceDeadEventHandler RaceDead;

	/// <summary>
	/// Gameplay passes its saveMeDuration here, 5 seconds by default, once the timed-out player has
	/// slowed below speedStopped.
	/// </summary>
	public static void OnRaceDead (float cowntDown)
	{
		RaceDeadEventArgs e = new RaceDeadEventArgs { CowntDown = cowntDown };
		RaceDead?.Invoke (null, e);
	}

	public delegate void RaceTimeOutEventHandler (object sender, EventArgs e);
	public static event RaceTimeOutEventHandler RaceTimeOut;

	/// <summary>
	/// Raised once per time out, with GameplayData.TimeLeft already clamped to 0 and the state set
	/// to TimeOut.
	/// </summary>
	public static void OnRaceTimeOut ()
	{
		RaceTimeOut?.Invoke (null, EventArgs.Empty);
	}

	public delegate void ReleaseObjEventHandler (object sender, ReleaseObjEventArgs e);
	public static event ReleaseObjEventHandler ReleaseObj;

	/// <summary>
	/// Hands the object to whoever listens; it returns nothing, so the caller does not learn
	/// whether a handler took it.
	/// </summary>
	public static void OnReleaseObj (PoolObj obj)
	{
		ReleaseObjEventArgs e = new ReleaseObjEventArgs { Obj = obj };
		ReleaseObj?.Invoke (null, e);
	}

	public delegate void ResumeEventHandler (object sender, EventArgs e);
	public static event ResumeEventHandler Resume;

	public static void OnResume ()
	{
		Resume?.Invoke (null, EventArgs.Empty);
	}

	public delegate void SaveMeEventHandler (object sender, EventArgs e);
	public static event SaveMeEventHandler SaveMe;

	/// <summary>
	/// Gameplay adds the race's save me time to the clock, returns to Racing and raises UnSuspend
	/// from inside this call.
	/// </summary>
	public static void OnSaveMe ()
	{
		SaveMe?.Invoke (null, EventArgs.Empty);
	}

	public delegate void SelectToPlayEventHandler (object sender, SelectToPlayEventArgs e);
	public static event SelectToPlayEventHandler SelectToPlay;

	public static void OnSelectToPlay (int selectedPlayer, float waitTime)
	{
		SelectToPlayEventArgs e = new SelectToPlayEventArgs { SelectedPlayer = selectedPlayer, WaitTime = waitTime };
		SelectToPlay?.Invoke (null, e);
	}

	public delegate void SelectionInputKeyEventHandler (object sender, SelectionInputKeyEventArgs e);
	public static event SelectionInputKeyEventHandler SelectionInputKey;

	public static void OnSelectionInputKey (InputAction inputAction)
	{
		SelectionInputKeyEventArgs e = new SelectionInputKeyEventArgs { InputAction = inputAction };
		SelectionInputKey?.Invoke (null, e);
	}

	public delegate void ShotHitPlayerEventHandler (object sender, ShotHitPlayerEventArgs e);
	public static event ShotHitPlayerEventHandler ShotHitPlayer;

	public static void OnShotHitPlayer (GameObject shot)
	{
		ShotHitPlayerEventArgs e = new ShotHitPlayerEventArgs { Shot = shot };
		ShotHitPlayer?.Invoke (null, e);
	}

	public delegate void SpawnFreeObjEventHandler (object sender, SpawnFreeObjEventArgs e);
	public static event SpawnFreeObjEventHandler SpawnFreeObj;

	/// <summary>
	/// Sets only Obj; LaneIni in the returned args holds whatever a handler wrote, or its default.
	/// </summary>
	public static SpawnFreeObjEventArgs OnSpawnFreeObj (PoolObj obj)
	{
		SpawnFreeObjEventArgs e = new SpawnFreeObjEventArgs { Obj = obj };
		SpawnFreeObj?.Invoke (null, e);
		return e;
	}

	public delegate void SpawnItemEventHandler (object sender, EventArgs e);
	public static event SpawnItemEventHandler SpawnItem;

	public static void OnSpawnItem ()
	{
		SpawnItem?.Invoke (null, EventArgs.Empty);
	}

	public delegate void SpawnOpponentEventHandler (object sender, SpawnOpponentEventArgs e);
	public static event SpawnOpponentEventHandler SpawnOpponent;

	public static void OnSpawnOpponent (Lane laneIni)
	{
		SpawnOpponentEventArgs e = new SpawnOpponentEventArgs { LaneIni = laneIni };
		SpawnOpponent?.Invoke (null, e);
	}

	public delegate void StartRaceEventHandler (object sender, StartRaceEventArgs e);
	public static event StartRaceEventHandler StartRace;

	/// <summary>
	/// Most parameters are floats, so swapping two at a call site still compiles; the initializer
	/// below pairs each with its property by name.
	/// </summary>
	public static void OnStartRace (Player player, int playerInd, List<float> checkpointTimes, float speedPlayer, float speedPlayerMax, float speedTraffic, int turbosToEnable, float turboSpeedInc, float turboDuration, float comboSpeedInc, float comboDuration, float hitSpeedDec, float hitDuration, ThemeId themeIni, float themeChangeTimeMin, float themeChangeTimeMax, float accelPlayerFw, float accelPlayerBw, float accelOpponentFw, float accelOpponentBw, float addMetersTurbo, float addTimeSaveMe, float addMetersExplosion, float addMetersCombo, GameDirection direction, GameShots shots, float distSlipsteam)
	{
		StartRaceEventArgs e = new StartRaceEventArgs { Player = player, PlayerInd = playerInd, CheckpointTimes = checkpointTimes, SpeedPlayer = speedPlayer, SpeedPlayerMax = speedPlayerMax, SpeedTraffic = speedTraffic, TurbosToEnable = turbosToEnable, TurboSpeedInc = turboSpeedInc, TurboDuration = turboDuration, ComboSpeedInc = comboSpeedInc, ComboDuration = comboDuration, HitSpeedDec = hitSpeedDec, HitDuration = hitDuration, ThemeIni = themeIni, ThemeChangeTimeMin = themeChangeTimeMin, ThemeChangeTimeMax = themeChangeTimeMax, AccelPlayerFw = accelPlayerFw, AccelPlayerBw = accelPlayerBw, AccelOpponentFw = accelOpponentFw, AccelOpponentBw = accelOpponentBw, AddMetersTurbo = addMetersTurbo, AddTimeSaveMe = addTimeSaveMe, AddMetersExplosion = addMetersExplosion, AddMetersCombo = addMetersCombo, Direction = direction, Shots = shots, DistSlipsteam = distSlipsteam };
		// Runs before the invoke so handlers, including Gameplay's, can already read the new
		// values from GameplayData.
		setGameplayData (e);
		StartRace?.Invoke (null, e);
	}

	public delegate void StartTutorialEventHandler (object sender, EventArgs e);
	public static event StartTutorialEventHandler StartTutorial;

	/// <summary>
	/// Gameplay raises this inside its StartRace handler when Database says the tutorial is not
	/// done yet.
	/// </summary>
	public static void OnStartTutorial ()
	{
		StartTutorial?.Invoke (null, EventArgs.Empty);
	}

	public delegate void StartTutorialStateEventHandler (object sender, StartTutorialStateEventArgs e);
	public static event StartTutorialStateEventHandler StartTutorialState;

	public static void OnStartTutorialState (Tutorial.TutorialState state)
	{
		StartTutorialStateEventArgs e = new StartTutorialStateEventArgs { State = state };
		StartTutorialState?.Invoke (null, e);
	}

	public delegate void StartTutorialStepEventHandler (object sender, StartTutorialStepEventArgs e);
	public static event StartTutorialStepEventHandler StartTutorialStep;

	public static void OnStartTutorialStep (Tutorial.TutorialStep step)
	{
		StartTutorialStepEventArgs e = new StartTutorialStepEventArgs { Step = step };
		StartTutorialStep?.Invoke (null, e);
	}

	public delegate void SwitchSoundEventHandler (object sender, EventArgs e);
	public static event SwitchSoundEventHandler SwitchSound;

	public static void OnSwitchSound ()
	{
		SwitchSound?.Invoke (null, EventArgs.Empty);
	}

	public delegate void TakeTurboEventHandler (object sender, TakeTurboEventArgs e);
	public static event TakeTurboEventHandler TakeTurbo;

	public static void OnTakeTurbo (GameObject turbo)
	{
		TakeTurboEventArgs e = new TakeTurboEventArgs { Turbo = turbo };
		TakeTurbo?.Invoke (null, e);
	}

	public delegate void TutorialCowntDownEventHandler (object sender, TutorialCowntDownEventArgs e);
	public static event TutorialCowntDownEventHandler TutorialCowntDown;

	public static void OnTutorialCowntDown (float cowntDown)
	{
		TutorialCowntDownEventArgs e = new TutorialCowntDownEventArgs { CowntDown = cowntDown };
		TutorialCowntDown?.Invoke (null, e);
	}

	public delegate void UnSuspendEventHandler (object sender, EventArgs e);
	public static event UnSuspendEventHandler UnSuspend;

	/// <summary>
	/// Raised by Gameplay at the end of its SaveMe handler, after time is added and Racing resumes.
	/// </summary>
	public static void OnUnSuspend ()
	{
		UnSuspend?.Invoke (null, EventArgs.Empty);
	}

	public delegate void UnlockAllEventHandler (object sender, EventArgs e);
	public static event UnlockAllEventHandler UnlockAll;

	public static void OnUnlockAll ()
	{
		// Saved before invoking, so a handler that calls Database.LoadUnlockAll already gets true.
		Database.SaveUnlockAll (true);
		UnlockAll?.Invoke (null, EventArgs.Empty);
	}

	public delegate void UnlockPlayerEventHandler (object sender, UnlockPlayerEventArgs e);
	public static event UnlockPlayerEventHandler UnlockPlayer;

	public static void OnUnlockPlayer (int unlockedPlayer)
	{
		// The flag is stored under UnlockPlayer plus the index before handlers run, so
		// Database.AllPlayersBought already counts this player.
		Database.SaveUnlockPlayer (unlockedPlayer, true);
		UnlockPlayerEventArgs e = new UnlockPlayerEventArgs { UnlockedPlayer = unlockedPlayer };
		UnlockPlayer?.Invoke (null, e);
	}

	public delegate void UnpauseAudioListenerEventHandler (object sender, EventArgs e);
	public static event UnpauseAudioListenerEventHandler UnpauseAudioListener;

	public static void OnUnpauseAudioListener ()
	{
		UnpauseAudioListener?.Invoke (null, EventArgs.Empty);
	}

	public delegate void UpdateUIHighscoreEventHandler (object sender, EventArgs e);
	public static event UpdateUIHighscoreEventHandler UpdateUIHighscore;

	public static void OnUpdateUIHighscore ()
	{
		UpdateUIHighscore?.Invoke (null, EventArgs.Empty);
	}

	/// <summary>
	/// Copies only the settings other code reads from GameplayData; checkpoint times, turbo and
	/// combo durations, bonus meters and save me time reach listeners only through the args, which
	/// Gameplay keeps in its own fields.
	/// </summary>
	private static void setGameplayData (StartRaceEventArgs e)
	{
		GameplayData.Player = e.Player;
		GameplayData.PlayerInd = e.PlayerInd;
		GameplayData.SpeedNormalPlayer = e.SpeedPlayer;
		GameplayData.SpeedMaxPlayer = e.SpeedPlayerMax;
		GameplayData.SpeedIniTraffic = e.SpeedTraffic;
		GameplayData.TurboSpeedInc = e.TurboSpeedInc;
		GameplayData.ComboSpeedInc = e.ComboSpeedInc;
		GameplayData.HitSpeedDec = e.HitSpeedDec;
		GameplayData.HitDuration = e.HitDuration;
		GameplayData.AccelPlayerFw = e.AccelPlayerFw;
		GameplayData.AccelPlayerBw = e.AccelPlayerBw;
		GameplayData.AccelOpponentFw = e.AccelOpponentFw;
		GameplayData.AccelOpponentBw = e.AccelOpponentBw;
		GameplayData.Direction = e.Direction;
		// Any value other than GameShots.On, including Off, yields no shot objects.
		GameplayData.Shots = (e.Shots == GameShots.On) ? CharacterShotObjects.Bananas : CharacterShotObjects.None;
		GameplayData.DistSlipsteam = e.DistSlipsteam;
	}
}

/// <summary>
/// The three Score args classes are separate types, so each bonus event has its own handler
/// signature.
/// </summary>
public class AddComboMetersEventArgs : EventArgs
{
	public float Score { get; set; }
}

public class AddExplosionMetersEventArgs : EventArgs
{
	public float Score { get; set; }
}

public class AddTurboMetersEventArgs : EventArgs
{
	public float Score { get; set; }
}

public class AskForFreeObjEventArgs : EventArgs
{
	public PoolObjType Type { get; set; }
	/// <summary>
	/// Left unset by the raiser; filled by a handler and read by the caller from the returned args.
	/// </summary>
	public PoolObj Obj { get; set; }
}

public class FocusPlayerEventArgs : EventArgs
{
	public int FocusedPlayer { get; set; }
}

public class GetItemSlipSteamEventArgs : EventArgs
{
	public int EnemyID { get; set; }
}

public class LoadingEventArgs : EventArgs
{
	public float Progress { get; set; }
}

public class NextLaneEventArgs : EventArgs
{
	public Lane CurrentLane { get; set; }
	public InputAction Action { get; set; }
	/// <summary>
	/// Output field: written by a NextLane handler, read from the args OnNextLane returns.
	/// </summary>
	public Lane NewLane { get; set; }
}

public class OpponentExplosionEventArgs : EventArgs
{
	public Transform MyTransform { get; set; }
	public bool OtherIsPlayer { get; set; }
}

public class OpponentHitEventArgs : EventArgs
{
	public bool BackHit { get; set; }
	public Vector3 ContactPoint { get; set; }
	public Transform MyTransform { get; set; }
}

/// <summary>
/// OnOpponentRandomChangeLane sets only NewLane and returns nothing, so Done is visible only to the
/// handlers that share this args object.
/// </summary>
public class OpponentRandomChangeLaneEventArgs : EventArgs
{
	public Lane NewLane { get; set; }
	public bool Done { get; set; }
}

public class OpponentShotEventArgs : EventArgs
{
	public Transform ShotParent { get; set; }
}

public class PauseEventArgs : EventArgs
{
	public bool SmoothPause { get; set; }
}

public class PlayerChangeLaneEventArgs : EventArgs
{
	public Lane NewLane { get; set; }
}

public class PlayerHitEventArgs : EventArgs
{
	public bool FrontHit { get; set; }
	public bool LeftHit { get; set; }
	public Vector3 ContactPoint { get; set; }
	public Transform MyTransform { get; set; }
}

public class PlayerInputKeyEventArgs : EventArgs
{
	public InputAction InputAction { get; set; }
}

/// <summary>
/// CowntDown is the save me window in seconds, taken from Gameplay.saveMeDuration.
/// </summary>
public class RaceDeadEventArgs : EventArgs
{
	public float CowntDown { get; set; }
}

public class ReleaseObjEventArgs : EventArgs
{
	public PoolObj Obj { get; set; }
}

public class SelectToPlayEventArgs : EventArgs
{
	public int SelectedPlayer { get; set; }
	public float WaitTime { get; set; }
}

public class SelectionInputKeyEventArgs : EventArgs
{
	public InputAction InputAction { get; set; }
}

public class ShotHitPlayerEventArgs : EventArgs
{
	public GameObject Shot { get; set; }
}

public class SpawnFreeObjEventArgs : EventArgs
{
	public PoolObj Obj { get; set; }
	public Lane LaneIni { get; set; }
}

public class SpawnOpponentEventArgs : EventArgs
{
	public Lane LaneIni { get; set; }
}

/// <summary>
/// Carries every race setting in one object; setGameplayData mirrors part of it into GameplayData
/// before the event goes out.
/// </summary>
public class StartRaceEventArgs : EventArgs
{
	public Player Player { get; set; }
	public int PlayerInd { get; set; }
	/// <summary>
	/// Gameplay reads entry 0 as the starting time, so the list needs at least one entry.
	/// </summary>
	public List<float> CheckpointTimes { get; set; }
	public float SpeedPlayer { get; set; }
	public float SpeedPlayerMax { get; set; }
	public float SpeedTraffic { get; set; }
	/// <summary>
	/// Number of turbo pickups needed before the turbo switches on.
	/// </summary>
	public int TurbosToEnable { get; set; }
	public float TurboSpeedInc { get; set; }
	public float TurboDuration { get; set; }
	public float ComboSpeedInc { get; set; }
	public float ComboDuration { get; set; }
	public float HitSpeedDec { get; set; }
	public float HitDuration { get; set; }
	public ThemeId ThemeIni { get; set; }
	public float ThemeChangeTimeMin { get; set; }
	public float ThemeChangeTimeMax { get; set; }
	public float AccelPlayerFw { get; set; }
	public float AccelPlayerBw { get; set; }
	public float AccelOpponentFw { get; set; }
	public float AccelOpponentBw { get; set; }
	public float AddMetersTurbo { get; set; }
	/// <summary>
	/// Seconds added to the race clock when the player uses save me.
	/// </summary>
	public float AddTimeSaveMe { get; set; }
	public float AddMetersExplosion { get; set; }
	public float AddMetersCombo { get; set; }
	public GameDirection Direction { get; set; }
	/// <summary>
	/// Not stored as given: GameplayData.Shots receives the matching CharacterShotObjects value
	/// instead.
	/// </summary>
	public GameShots Shots { get; set; }
	public float DistSlipsteam { get; set; }
}

public class StartTutorialStateEventArgs : EventArgs
{
	public Tutorial.TutorialState State { get; set; }
}

public class StartTutorialStepEventArgs : EventArgs
{
	public Tutorial.TutorialStep Step { get; set; }
}

public class TakeTurboEventArgs : EventArgs
{
	public GameObject Turbo { get; set; }
}

public class TutorialCowntDownEventArgs : EventArgs
{
	public float CowntDown { get; set; }
}

public class UnlockPlayerEventArgs : EventArgs
{
	public int UnlockedPlayer { get; set; }
}
