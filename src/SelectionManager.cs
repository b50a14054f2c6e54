/*
 * Runs the character-selection screen between races. It scrolls a looping row of scenery blocks
 * and moves each player's selection model back and forth along Z, with the focused model stepping
 * less far forward than the others. Start builds the blocks and the per-player move state, resets
 * positions and focuses player 0. Each FixedUpdate, while GameplayData.Offgame is set, scrolls the
 * blocks and runs three passes over the players: start moves, lerp toward targets, stop arrivals.
 * Events move the focus left or right, send the focused model forward on click-to-play, hide the
 * models at race start and reset everything at race end.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SelectionManager : MonoBehaviour 
{
    /// <summary>
    /// Move state for one player, indexed in step with CoreConfig.Instance.players. speed ramps
    /// toward targetSpeed and is used as a lerp factor, not as units per second.
    /// </summary>
    private sealed class PlayerMoves
	{
		public bool isMoving;
		public bool isMovingForward;
		public Vector3 targetPos;
		public float targetSpeed;
		public float speed;

		public PlayerMoves()
		{
			Reset();
		}

		public void Reset()
		{
			isMoving = false;
			isMovingForward = true;
			targetPos = Vector3.zero;
			targetSpeed = 0;
			speed = 0;
		}
	}
	
	private List<PlayerMoves> playersMoves;
	private int focusedPlayer;
	private float focusedTime;

	public GameObject selectionScenaryLand;
	public List<GameObject> selectionBlocksLand;
	public GameObject selectionScenaryAir;
	public List<GameObject> selectionBlocksAir;
	private List<GameObject> selectionBlocks;
	private float blockLength = 100f;
	private float blockMinZ;
	private float blockMaxZ;
	private float blockLowDist = -0.05f;

	private bool selectedToPlay = false;

	private void Start () 
	{
		// initPlayers must run before reset, because setPlayersIniPos calls Reset on each
		// playersMoves entry.
		initBlocks();
		initPlayers();
		reset();
		focusOnPlayer(0);
	}
	
	private void FixedUpdate () 
	{
		if (GameplayData.Offgame)
		{
			updateBlocks();
			updatePlayers();
		}
	}

	 private void OnEnable() 
	 {
		addListeners();
	}
	
	private void OnDisable() 
	{
		removeListeners();
	}
	
	private void addListeners()
	{
		EventManager.StartRace += startRaceHandler;
		EventManager.EndRace += endRunningHandler;
		EventManager.SelectionInputKey += selectionInputKeyHandler;
		EventManager.ClickToPlay += clickToPlayHandler;
	}
	
	private void removeListeners()
	{
		EventManager.StartRace -= startRaceHandler;
		EventManager.EndRace -= endRunningHandler;
		EventManager.SelectionInputKey -= selectionInputKeyHandler;
		EventManager.ClickToPlay -= clickToPlayHandler;
	}

	private void reset()
	{
		selectedToPlay = false;
		enableSelectionPlayers();
		setBlocksIniPos();
		setPlayersIniPos();
	}

	private void startRaceHandler(object sender, System.EventArgs e)
	{
		disableSelectionPlayers();
	}

	private void endRunningHandler(object sender, System.EventArgs e)
	{
		reset();
		focusOnPlayer(focusedPlayer);
		
		// Pads the 1-based index to two digits, so focusedPlayer 0 logs "MainMenu_Player01" and 11
		// logs "MainMenu_Player12".
		AlleTro.Bridge.logScreenGoogleAnalytics("MainMenu_Player" + ((focusedPlayer+1 < 10) ? "0" : string.Empty) + (focusedPlayer+1));
	}

	private void selectionInputKeyHandler(object sender, SelectionInputKeyEventArgs e)
	{
		// After click-to-play, left and right are ignored until endRunningHandler resets
		// selectedToPlay.
		if (!selectedToPlay)
		{
			if (e.InputAction == InputAction.Left)
			{
				focusOnPlayer(focusedPlayer-1);
			}
			else if (e.InputAction == InputAction.Right)
			{
				focusOnPlayer(focusedPlayer+1);
			}
			
			AlleTro.Bridge.logScreenGoogleAnalytics("MainMenu_Player" + ((focusedPlayer+1 < 10) ? "0" : string.Empty) + (focusedPlayer+1));
		}
	}

	private void focusOnPlayer(int playerInd)
	{
		// An out-of-range index leaves the focus unchanged, so pressing left on player 0 keeps
		// player 0, though the caller still logs the screen.
		if (playerInd >= 0 && playerInd < playersMoves.Count)
		{
			focusedPlayer = playerInd;
			focusedTime = Time.time;
			EventManager.OnFocusPlayer(focusedPlayer);
		}
	}

	private void clickToPlayHandler(object sender, System.EventArgs e)
	{
		selectToPlay();
	}

	private void selectToPlay()
	{
		selectedToPlay = true;

		EventManager.OnSelectToPlay(focusedPlayer, 1.5f);
		// The new target is the current target pushed 30 further along Z, starting from speed 0.
		// Because this is an active forward move, wantsToMove returns false for the focused player
		// until the move ends.
		setMove(focusedPlayer, true, playersMoves[focusedPlayer].targetPos + new Vector3(0, 0, 30f), 10f, 0f);
	}

	private void initBlocks()
	{
		if (CoreConfig.Instance.gameEnvironment == GameEnvironment.Land)
		{
			selectionScenaryLand.SetActive(true);
			selectionScenaryAir.SetActive(false);
			selectionBlocks = selectionBlocksLand;
		}
		else if (CoreConfig.Instance.gameEnvironment == GameEnvironment.Air)
		{
			selectionScenaryLand.SetActive(false);
			selectionScenaryAir.SetActive(true);
			selectionBlocks = selectionBlocksAir;
		}

		// Blocks sit from three lengths behind the origin. With 5 blocks, blockMinZ is -300,
		// blockMaxZ is 200 and the loop spans 500.
		blockMinZ = -3 * blockLength;
		blockMaxZ = blockMinZ + selectionBlocks.Count * blockLength;
	}

	private void setBlocksIniPos()
	{
		float blockPosZ = blockMinZ;
		for (int n = 0 ; n < selectionBlocks.Count ; n++)
		{
			selectionBlocks[n].transform.localPosition = new Vector3(0f, blockLowDist, blockPosZ);
			blockPosZ += blockLength;
		}
	}

	private void updateBlocks()
	{
		for (int n = 0 ; n < selectionBlocks.Count ; n++)
		{
			// Each block moves 20 units per second toward -Z. A block that passes blockMinZ jumps
			// forward by the full span, for example from -300.4 to 199.6, which keeps the row
			// seamless.
			selectionBlocks[n].transform.localPosition -= new Vector3(0, 0, 20f*Time.fixedDeltaTime);
			if (selectionBlocks[n].transform.localPosition.z < blockMinZ)
			{
				selectionBlocks[n].transform.localPosition += new Vector3(0f, 0f, blockMaxZ-blockMinZ);
			}
		}
	}

	private void enableSelectionPlayers()
	{
		for (int n = 0; n < CoreConfig.Instance.players.Count; n++)
		{
			CoreConfig.Instance.players[n].playerSelection.SetActive(true);
		}
	}
	
	private void disableSelectionPlayers()
	{
		for (int n = 0; n < CoreConfig.Instance.players.Count; n++)
		{
			CoreConfig.Instance.players[n].playerSelection.SetActive(false);
		}
	}
	
	private void initPlayers()
	{
		playersMoves = new List<PlayerMoves>(CoreConfig.Instance.players.Count);
		for (int n = 0 ; n < CoreConfig.Instance.players.Count ; n++)
		{
			playersMoves.Add(new PlayerMoves());
		}
	}
	
	private void setPlayersIniPos()
	{
		for (int n = 0; n < CoreConfig.Instance.players.Count; n++)
		{
			CoreConfig.Instance.players[n].playerSelection.transform.position = CoreConfig.Instance.players[n].iniSelectionPosition;
			CoreConfig.Instance.players[n].playerSelection.transform.rotation = Quaternion.identity;
			playersMoves[n].Reset();
		}
	}
	
	private void updatePlayers()
	{
		// Starting moves comes first, so a new move is lerped in the same step. Ending comes last,
		// so arrivals are seen right after the position update.
		startingPlayerMoves();
		updatePlayerMoves();
		endingPlayerMoves();
	}
	
	private void startingPlayerMoves()
	{
		for (int n = 0; n < playersMoves.Count; n++)
		{
			if (wantsToMove(n))
			{
				// Each new move reverses the last direction. Forward targets sit 3.5 ahead of
				// iniSelectionPosition for the focused player and 8 ahead for the others; backward
				// targets sit 0.1 behind.
				bool moveForward = !playersMoves[n].isMovingForward;
				setMove(n, moveForward, moveTo(n,
				                               (moveForward ? ((n == focusedPlayer) ? 3.5f : 8f) : -0.1f)),
				        moveTargetSpeed(moveForward),
				        0);
			}
		}
	}
	
	private void updatePlayerMoves()
	{
		for (int n = 0; n < playersMoves.Count; n++)
		{
			if (playersMoves[n].isMoving)
			{
				updateSpeed(n);
				Transform playerTransform = CoreConfig.Instance.players[n].playerSelection.transform;
				// The model covers speed * fixedDeltaTime of the remaining gap each step. It
				// closes in on the target without ever landing on it exactly, which is why
				// reachedDestiny uses a 0.2 tolerance.
				playerTransform.position = Vector3.Lerp(playerTransform.position,
				                                        playersMoves[n].targetPos, 
				                                        playersMoves[n].speed * Time.fixedDeltaTime);
			}
		}
	}
	
	private void endingPlayerMoves()
	{
		for (int n = 0 ; n < playersMoves.Count ; n++)
		{
			if (playersMoves[n].isMoving && reachedDestiny(n))
			{
				playersMoves[n].isMoving = false;
			}
		}
	}

	private bool wantsToMove(int nPlayer)
	{
		// Unfocused players start a new move as soon as they stop. The focused player waits 0.5 s
		// after gaining focus, then turns any backward or stopped model forward, but never
		// interrupts a forward move that is still running.
		return ((nPlayer != focusedPlayer && !playersMoves[nPlayer].isMoving)
		        || (nPlayer == focusedPlayer && Time.time - focusedTime > 0.5f
		        && (!playersMoves[nPlayer].isMovingForward || !playersMoves[nPlayer].isMoving)));
	}

	private void setMove(int nPlayer, bool forward, Vector3 targetPos, float targetSpeed, float speed)
	{
		playersMoves[nPlayer].isMoving = true;
		playersMoves[nPlayer].isMovingForward = forward;
		playersMoves[nPlayer].targetPos = targetPos;
		playersMoves[nPlayer].targetSpeed = targetSpeed;
		playersMoves[nPlayer].speed = speed;
	}

	private Vector3 moveTo(int nPlayer, float dist)
	{
		return CoreConfig.Instance.players[nPlayer].iniSelectionPosition + new Vector3(0, 0, dist);
	}

	private float moveTargetSpeed(bool forward)
	{
		// Forward moves get a random target speed between 5 and 6. Backward moves use a slow 0.3.
		return forward ? Random.Range(5f, 6f) : 0.3f;
	}

	private void updateSpeed(int nPlayer)
	{
		// Speed rises by 0.01 per fixed step until it reaches the target, so a target of 5.5 takes
		// about 550 steps. After that, once the model is near its destination, speed falls by 0.05
		// per step going forward or 0.001 going back, and never drops below 0.1.
		if (playersMoves[nPlayer].speed < playersMoves[nPlayer].targetSpeed)
		{
			playersMoves[nPlayer].speed += 0.01f;
		}
		else if (nearDestiny(nPlayer))
		{
			float iniSpeed = 0.1f;
			if (playersMoves[nPlayer].speed > iniSpeed)
			{
				if (playersMoves[nPlayer].isMovingForward)
				{
					playersMoves[nPlayer].speed -= 0.05f;
				}
				else
				{
					playersMoves[nPlayer].speed -= 0.001f;
				}
			}
			else
			{
				playersMoves[nPlayer].speed = iniSpeed;
			}
		}
	}

	private bool reachedDestiny(int nPlayer)
	{
		return Vector3.Distance(CoreConfig.Instance.players[nPlayer].playerSelection.transform.position,
		                        playersMoves[nPlayer].targetPos) < 0.2f;
	}

	private bool nearDestiny(int nPlayer)
	{
		// The braking radius is 2 units for forward moves and 0.5 for backward ones.
		return Vector3.Distance(CoreConfig.Instance.players[nPlayer].playerSelection.transform.position,
		                        playersMoves[nPlayer].targetPos) < ((playersMoves[nPlayer].isMovingForward) ? 2f : 0.5f );
	}
}
