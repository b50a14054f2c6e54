/*
 * Holds the race tuning in the scene. On Awake it resolves the mode-dependent values into the
 * fields other code reads: the selection position for the environment, each car's speed, the
 * opponent accelerations, the slipstream distance and the checkpoint list. The shared instance is
 * set in the same Awake, so readers such as Core must run after it. The game mode fields are
 * hidden from the Inspector and are read as they stand when Awake runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoreConfig : MonoBehaviour
{
	[System.Serializable]
	public class PlayerData
	{
		public GameObject playerSelection;
		public GameObject playerGameplay;
		/// <summary>
		/// Filled from one of the speedPlayer_ variants in Awake; any serialized value is replaced
		/// whenever shots are on or the direction is one of the three handled.
		/// </summary>
		[HideInInspector]
		public float speedPlayer;

		/// <summary>
		/// Not serialized; filled at runtime with the Player component of playerGameplay.
		/// </summary>
		private Player player;

		public Vector3 iniSelectionPositionLand = new Vector3 (0.0f, -10000f, -16.0f);
		public Vector3 iniSelectionPositionAir = new Vector3 (0.0f, -10000f, -16.0f);
		[HideInInspector]
		public Vector3 iniSelectionPosition = new Vector3 (0.0f, -10000f, -16.0f);
		public Vector3 iniGameplayPosition = new Vector3 (0.0f, 0.0f, -16.0f);

		public float speedPlayer_GameDirectionFW = 50.0f;
		public float speedPlayer_GameDirectionBW = 50.0f;
		public float speedPlayer_GameDirectionST = 50.0f;
		public float speedPlayer_GameShots = 50.0f;

		public float speedPlayerMax = 100.0f;
		public float turboSpeedInc = 40.0f;
		public float turboDuration = 10.0f;
		public float comboSpeedInc = 4.0f;
		public float comboDuration = 2.0f;
		public float hitSpeedDec = -10.0f;
		public float hitDuration = 0.5f;

		public Player Player {
			get {
				return player;
			}
			set {
				player = value;
			}
		}
	}

	[HideInInspector]
	public GameDirection gameDirection;

	[HideInInspector]
	public GameEnvironment gameEnvironment;

	[HideInInspector]
	public GameDaytime gameDaytime;

	[HideInInspector]
	public GameCategory playersCategory;

	[HideInInspector]
	public GameAnimation playersAnimation;

	[HideInInspector]
	public GameShots gameShots = GameShots.Off;

	public List<PlayerData> players;

	[Space (10)]
	public float accelPlayerFw = 20.0f;
	public float accelPlayerBw = -50.0f;

	[Space (10)]
	public float accelOpponentFw_GameDirectionFW = 20.0f;
	public float accelOpponentBw_GameDirectionFW = -40.0f;

	public float accelOpponentFw_GameDirectionBW = -7.0f;
	public float accelOpponentBw_GameDirectionBW = -150.0f;

	[Space (10)]
	public float speedTraffic = 15.0f;

	public int turbosToEnable = 3;

	public float themeChangeTimeMin = 20.0f;
	public float themeChangeTimeMax = 30.0f;

	[Space (10)]
	public float addMetersTurbo = 100.0f;
	public float addMetersExplosion = 10.0f;
	public float addMetersCombo = 10.0f;

	[Space (10)]
	public float addTimeSaveMe = 10.0f;

	[Space (10)]
	public float distSlipsteam_GameDirectionFW = 10.0f;
	public float distSlipsteam_GameDirectionBW = 15.0f;

	[Space (10)]
	public ThemeId themeIni;

	[Space (10)]
	public List<float> checkpointTimes_ShotsOn;
	public List<float> checkpointTimes_ShotsOff;

	[HideInInspector]
	public List<float> checkpointTimes;

	private static CoreConfig instance = null;
	public static CoreConfig Instance { get { return instance; } }

	/// <summary>
	/// These active values are overwritten in Awake for each of the three handled directions; with
	/// any other direction they keep their serialized values.
	/// </summary>
	[HideInInspector]
	public float accelOpponentFw;
	public float accelOpponentBw;

	public float distSlipsteam;

	[HideInInspector]
	void Awake ()
	{
		instance = this;

		initPlayers ();
		initOpponents ();
		initCheckpoints ();
		initSlipsteam ();
	}

	private void initPlayers ()
	{
		for (int i = 0; i < players.Count; i++) {
			// Environments other than Land and Air leave iniSelectionPosition at its default.
			if (gameEnvironment == GameEnvironment.Land) {
				players [i].iniSelectionPosition = players [i].iniSelectionPositionLand;
			} else if (gameEnvironment == GameEnvironment.Air) {
				players [i].iniSelectionPosition = players [i].iniSelectionPositionAir;
			}

			// Shots being on takes precedence over direction. Example: direction Backward with
			// shots Off gives speedPlayer_GameDirectionBW, while shots On gives
			// speedPlayer_GameShots for any direction.
			if (gameShots == GameShots.On) {
				players [i].speedPlayer = players [i].speedPlayer_GameShots;
			} else if (gameDirection == GameDirection.Forward) {
				players [i].speedPlayer = players [i].speedPlayer_GameDirectionFW;
			} else if (gameDirection == GameDirection.Backward) {
				players [i].speedPlayer = players [i].speedPlayer_GameDirectionBW;
			} else if (gameDirection == GameDirection.Static) {
				players [i].speedPlayer = players [i].speedPlayer_GameDirectionST;
			}
		}
	}

	private void initOpponents ()
	{
		if (gameDirection == GameDirection.Forward) {
			accelOpponentFw = accelOpponentFw_GameDirectionFW;
			accelOpponentBw = accelOpponentBw_GameDirectionFW;
		} else if (gameDirection == GameDirection.Backward) {
			accelOpponentFw = accelOpponentFw_GameDirectionBW;
			accelOpponentBw = accelOpponentBw_GameDirectionBW;
		} else if (gameDirection == GameDirection.Static) {
			// A static direction zeroes both opponent accelerations instead of reading a tuned
			// pair.
			accelOpponentFw = 0f;
			accelOpponentBw = 0f;
		}
	}

	private void initCheckpoints ()
	{
		if (gameShots == GameShots.On) {
			// The assignment shares the list reference, so later edits to checkpointTimes also
			// change the chosen source list.
			checkpointTimes = checkpointTimes_ShotsOn;
		} else {
			checkpointTimes = checkpointTimes_ShotsOff;
		}
	}

	private void initSlipsteam ()
	{
		if (gameDirection == GameDirection.Forward) {
			distSlipsteam = distSlipsteam_GameDirectionFW;
		} else if (gameDirection == GameDirection.Backward) {
			distSlipsteam = distSlipsteam_GameDirectionBW;
		} else if (gameDirection == GameDirection.Static) {
			// The static direction uses the forward distance, since no separate static value
			// exists.
			distSlipsteam = distSlipsteam_GameDirectionFW;
		}
	}
}
