/*
 * Runs a race for the chosen car. A select event stores the car's index, and after the event's
 * delay the component activates that car's gameplay object, moves its listeners from the previous
 * race's car to it, places it at its start position, and raises the start-race event with tuning
 * from CoreConfig. Ending a race deactivates the car again. The Player components are cached into
 * CoreConfig's player list in Start, which relies on CoreConfig's Awake having already set its
 * shared instance.
 */
using UnityEngine;
using System;

public sealed class Core: MonoBehaviour
{
	/// <summary>
	/// Both indexes use -1 for none. selectedPlayer is the car for the coming race; lastRacePlayer
	/// is the one whose Player currently holds event subscriptions.
	/// </summary>
	private int selectedPlayer = -1;
	private int lastRacePlayer = -1;

	private void Start ()
	{
		Application.targetFrameRate = 60;
		// The tick count is cast down to int, so only its low 32 bits seed the generator.
		UnityEngine.Random.seed = (int)DateTime.Now.Ticks;

		initPlayers ();
		// All gameplay objects start inactive; onStartRace turns on only the selected one.
		disableAllGameplayPlayers ();
	}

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
		EventManager.SelectToPlay += selectToPlayHandler;
		EventManager.EndRace += endRaceHandler;
	}

	private void removeListeners ()
	{		
		EventManager.SelectToPlay -= selectToPlayHandler;
		EventManager.EndRace -= endRaceHandler;
	}

	private void initPlayers ()
	{
		for (int i = 0; i < CoreConfig.Instance.players.Count; i++) {
			CoreConfig.PlayerData playerData = CoreConfig.Instance.players [i];
			playerData.Player = playerData.playerGameplay.GetComponent<Player> ();
		}
	}

	private void onStartRace ()
	{		
		if (isPlayerSelected ()) {
			enableSelectedPlayer ();
			// Listeners are moved before the start event is raised so that the selected car's
			// StartRunningHandler receives it.
			updatePlayerListeners ();

			setPlayersIniPosRace ();			
						
			EventManager.OnStartRace (getSelectedPlayer (), selectedPlayer, CoreConfig.Instance.checkpointTimes, 
				CoreConfig.Instance.players [selectedPlayer].speedPlayer, CoreConfig.Instance.players [selectedPlayer].speedPlayerMax, CoreConfig.Instance.speedTraffic, 
				CoreConfig.Instance.turbosToEnable, 
				CoreConfig.Instance.players [selectedPlayer].turboSpeedInc, CoreConfig.Instance.players [selectedPlayer].turboDuration, 
				CoreConfig.Instance.players [selectedPlayer].comboSpeedInc, CoreConfig.Instance.players [selectedPlayer].comboDuration, 
				CoreConfig.Instance.players [selectedPlayer].hitSpeedDec, CoreConfig.Instance.players [selectedPlayer].hitDuration, 
				CoreConfig.Instance.themeIni, CoreConfig.Instance.themeChangeTimeMin, CoreConfig.Instance.themeChangeTimeMax,
				CoreConfig.Instance.accelPlayerFw, CoreConfig.Instance.accelPlayerBw, CoreConfig.Instance.accelOpponentFw, CoreConfig.Instance.accelOpponentBw, 
				CoreConfig.Instance.addMetersTurbo, CoreConfig.Instance.addTimeSaveMe, CoreConfig.Instance.addMetersExplosion, CoreConfig.Instance.addMetersCombo, 
				CoreConfig.Instance.gameDirection,
				CoreConfig.Instance.gameShots,
				CoreConfig.Instance.distSlipsteam);
		}
	}

	private void updatePlayerListeners ()
	{
		// Example: a first race with car 2 only adds listeners to car 2, and a next race with car
		// 0 removes car 2's listeners and adds car 0's. Picking the same car again removes and
		// then re-adds them, leaving one subscription per event.
		if (lastRacePlayerExists ()) {
			removePlayerListeners (getLastRacePlayer ());
		}

		addPlayerListeners (getSelectedPlayer ());
		lastRacePlayer = selectedPlayer;
	}

	private void addPlayerListeners (Player player)
	{
		EventManager.StartRace += player.StartRunningHandler;
		EventManager.EndRace += player.EndRunningHandler;
		EventManager.RaceTimeOut += player.RaceTimeOutHandler;
		EventManager.AbortRaceTimeOut += player.AbortRaceTimeOutHandler;
		EventManager.SaveMe += player.SaveMeHandler;
		EventManager.PlayerChangeLane += player.ChangeLaneHandler;
		EventManager.Pause += player.PauseHandler;
		EventManager.Resume += player.ResumeHandler;
		EventManager.StartTutorialStep += player.StartTutorialStepHandler;
		EventManager.StartTutorial += player.StartTutorialHandler;
		EventManager.EndTutorial += player.EndTutorialHandler;
		EventManager.ShotHitPlayer += player.ShotHitPlayerHandler;
	}

	/// <summary>
	/// Must mirror addPlayerListeners exactly, or a previous car keeps reacting to race events.
	/// </summary>
	private void removePlayerListeners (Player player)
	{
		EventManager.StartRace -= player.StartRunningHandler;
		EventManager.EndRace -= player.EndRunningHandler;
		EventManager.RaceTimeOut -= player.RaceTimeOutHandler;
		EventManager.AbortRaceTimeOut -= player.AbortRaceTimeOutHandler;
		EventManager.SaveMe -= player.SaveMeHandler;
		EventManager.PlayerChangeLane -= player.ChangeLaneHandler;
		EventManager.Pause -= player.PauseHandler;
		EventManager.Resume -= player.ResumeHandler;
		EventManager.StartTutorialStep -= player.StartTutorialStepHandler;
		EventManager.StartTutorial -= player.StartTutorialHandler;
		EventManager.EndTutorial -= player.EndTutorialHandler;
		EventManager.ShotHitPlayer -= player.ShotHitPlayerHandler;
	}

	private void setPlayersIniPosRace ()
	{
		CoreConfig.Instance.players [selectedPlayer].playerGameplay.transform.position = CoreConfig.Instance.players [selectedPlayer].iniGameplayPosition;
	}

	private void disableAllGameplayPlayers ()
	{
		for (int i = 0; i < CoreConfig.Instance.players.Count; i++) {
			CoreConfig.Instance.players [i].playerGameplay.SetActive (false);
		}
	}

	private void enableSelectedPlayer ()
	{
		CoreConfig.Instance.players [selectedPlayer].playerGameplay.SetActive (true);
	}

	private void disableSelectedPlayer ()
	{
		CoreConfig.Instance.players [selectedPlayer].playerGameplay.SetActive (false);
	}

	private void selectToPlayHandler (object sender, SelectToPlayEventArgs e)
	{
		selectedPlayer = e.SelectedPlayer;

		// Invoke finds the method by its name string, so renaming onStartRace stops races from
		// starting without a compile error.
		Invoke ("onStartRace", e.WaitTime);
	}

	private void endRaceHandler (object sender, System.EventArgs e)
	{
		disableSelectedPlayer ();
	}

	private Player getSelectedPlayer ()
	{
		// Returns null for -1 or for any index beyond the player list.
		if (selectedPlayer >= 0 && selectedPlayer < CoreConfig.Instance.players.Count) {
			return CoreConfig.Instance.players [selectedPlayer].Player;
		}
		return null;
	}

	private Player getLastRacePlayer ()
	{
		if (lastRacePlayer >= 0 && lastRacePlayer < CoreConfig.Instance.players.Count) {
			return CoreConfig.Instance.players [lastRacePlayer].Player;
		}
		return null;

	}

	private bool isPlayerSelected ()
	{
		// Only -1 counts as no selection; a stored index outside the list still passes this check.
		return selectedPlayer != -1;
	}

	private bool lastRacePlayerExists ()
	{
		return lastRacePlayer != -1;
	}
}
