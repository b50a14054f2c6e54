/*
 * Static properties that the race components and UI read and write directly, with no events or
 * locking, so each value is whatever its last writer set. At load the defaults put the game
 * outside a race, with no gameplay state and no tutorial step.
 */
using UnityEngine;

/// <summary>
/// The state of the race, read everywhere. The values that Core passes with StartRace are set by
/// EventManager.OnStartRace before any subscriber runs; Gameplay keeps the rest.
/// </summary>
public static class GameplayData
{
	/// <summary>
	/// Spawner reads this every frame while Playing is true and Pause is false, so it must be set
	/// before Playing turns true.
	/// </summary>
	public static Player Player { get; set; }
	public static int PlayerInd { get; set; }

	public static float SpeedNormalPlayer { get; set; }
	public static float SpeedMaxPlayer { get; set; }
	public static float SpeedIniTraffic { get; set; }
	public static float TurboSpeedInc { get; set; }
	public static float ComboSpeedInc { get; set; }
	public static float HitSpeedDec { get; set; }
	public static float HitDuration { get; set; }
	public static float AccelPlayerFw { get; set; }
	public static float AccelPlayerBw { get; set; }
	public static float AccelOpponentFw { get; set; }
	public static float AccelOpponentBw { get; set; }
	public static GameDirection Direction { get; set; }
	public static CharacterShotObjects Shots { get; set; }
	public static float DistSlipsteam { get; set; }

	/// <summary>
	/// Starts true. The score panel reads it to decide whether to count, and the launcher's show
	/// reads it for the selection view.
	/// </summary>
	public static bool Offgame { get; set; } = true;
	public static bool Playing { get; set; }
	public static bool Pause { get; set; }
	public static Gameplay.State GameplayState { get; set; } = Gameplay.State.None;
	public static float RaceTime { get; set; }
	public static float TotalMeters { get; set; }
	public static float TimeLeft { get; set; }
	public static int TurbosTaken { get; set; }
	public static int ComboAmount { get; set; }
	public static bool IsTurboEnabled { get; set; }
	public static bool IsTurboEnding { get; set; }

	public static bool TutorialActive { get; set; }
	public static Tutorial.TutorialStep TutorialStep { get; set; } = Tutorial.TutorialStep.None;
}
