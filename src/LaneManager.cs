/*
 * Answers lane questions and times random opponent lane changes, all through EventManager events
 * while enabled. Player key input becomes the neighbouring lane of the player's target lane and is
 * published as a player lane change. NextLane requests are answered in place, and spawned free
 * objects get a random lane. During unpaused play, each frame may publish a random lane for
 * opponents, timed from the last such change and restarted at race start.
 */
using UnityEngine;

public sealed class LaneManager : MonoBehaviour
{
	public bool opponentChangeLane = true;
	public float opponentChangeLaneTimeMin = 3f;
	public float opponentChangeLaneTimeMax = 5f;
	/// <summary>
	/// Chance out of 1000, rolled every frame once the minimum wait has passed: 5 gives 0.5% per
	/// frame, so the real rate depends on frame rate.
	/// </summary>
	[Range(0, 1000)]
	[SerializeField]
	private int opponentChangeLaneOdds = 5;

	/// <summary>
	/// RaceTime of the last published opponent lane change; StartRace resets it to 0.
	/// </summary>
	private float opponentChangeLaneTime;

	#region Unity
	void OnEnable()
	{
		addListeners();
	}
	
	void OnDisable()
	{
		removeListeners();
	}
	
	void Update()
	{
		if(GameplayData.Playing && !GameplayData.Pause)
		{
			if(opponentChangeLane)
			{
				opponentRandomChangeLane();
			}
		}
	}
	#endregion

	#region Listeners
	private void addListeners()
	{
		EventManager.PlayerInputKey += playerInputKeyHandler;
		EventManager.SpawnFreeObj += spawnFreeObjHandler;
		EventManager.StartRace += startRaceHandler;
		EventManager.NextLane += nextLaneHandler;
	}
	
	private void removeListeners()
	{
		EventManager.PlayerInputKey -= playerInputKeyHandler;
		EventManager.SpawnFreeObj -= spawnFreeObjHandler;
		EventManager.StartRace -= startRaceHandler;
		EventManager.NextLane -= nextLaneHandler;
	}
	
	private void startRaceHandler(object sender, StartRaceEventArgs e)
	{
		opponentChangeLaneTime = 0f;
	}
	
	private void playerInputKeyHandler(object sender, PlayerInputKeyEventArgs e)
	{
		// Steps from the player's target lane rather than its current lane, so a second press
		// during a change moves one lane past the target.
		onPlayerChangeLane(nextLane(GameplayData.Player.NewLane, e.InputAction));
	}
	#endregion

	private void onPlayerChangeLane(Lane newLane)
	{
		EventManager.OnPlayerChangeLane(newLane);
	}
		
	#region Free Objs
	private void spawnFreeObjHandler(object sender, SpawnFreeObjEventArgs e)
	{
		e.LaneIni = chooseLane();
	}
	#endregion

	#region Next Lane
	/// <summary>
	/// Actions other than Left and Right return the lane unchanged, and the edges clamp: Left
	/// pressed on Lane.Left stays Left. A lane matching none of the five also comes back unchanged.
	/// </summary>
	private Lane nextLane(Lane currentLane, InputAction action)
	{
		if(action != InputAction.Left && action != InputAction.Right)
		{
			return currentLane;
		}
		
		Lane newLane = currentLane;
			
		if(currentLane == Lane.Left)
		{
			newLane = (action == InputAction.Left) ? Lane.Left : Lane.MiddleLeft;
		}
		else if(currentLane == Lane.MiddleLeft)
		{
			newLane = (action == InputAction.Left) ? Lane.Left : Lane.Middle;
		}
		else if(currentLane == Lane.Middle)
		{
			newLane = (action == InputAction.Left) ? Lane.MiddleLeft : Lane.MiddleRight;
		}
		else if(currentLane == Lane.MiddleRight)
		{
			newLane = (action == InputAction.Left) ? Lane.Middle : Lane.Right;
		}
		else if(currentLane == Lane.Right)
		{
			newLane = (action == InputAction.Left) ? Lane.MiddleRight : Lane.Right;
		}
		
		return newLane;
	}
	
	public Lane chooseLane()
	{
		// The int overload of Random.Range excludes its upper bound, so rand is 0 to 4 and each
		// lane is equally likely.
		int rand = Random.Range(0, 5);
		
		switch(rand)
		{
		case 0:
			return Lane.Left;
		case 1:
			return Lane.MiddleLeft;
		case 2:
			return Lane.Middle;
		case 3:
			return Lane.MiddleRight;
		case 4:
			return Lane.Right;
		}
		
		return Lane.Middle;
	}
	#endregion

	/// <summary>
	/// With the defaults (min 3, max 5), nothing happens for 3 s after the last change. From 3 to 5
	/// s, each frame has a 5/1000 chance. After 5 s, the change fires on the next frame. The
	/// timestamp is updated whether or not any opponent takes the lane.
	/// </summary>
	private void opponentRandomChangeLane()
	{
		bool maxTime = (GameplayData.RaceTime - opponentChangeLaneTime > opponentChangeLaneTimeMax);
		bool minTime = (GameplayData.RaceTime - opponentChangeLaneTime > opponentChangeLaneTimeMin);
		bool percOdds = (Random.Range(0, 1000) < opponentChangeLaneOdds);

		if(maxTime || (minTime && percOdds))
		{
			onOpponentRandomChangeLane(chooseLane());
			opponentChangeLaneTime = GameplayData.RaceTime;
		}
	}
	
	private void onOpponentRandomChangeLane(Lane lane)
	{
		EventManager.OnOpponentRandomChangeLane(lane);
	}

	#region Next Lane
	private void nextLaneHandler(object sender, NextLaneEventArgs e)
	{
		e.NewLane = nextLane(e.CurrentLane, e.Action);
	}
	#endregion
}
