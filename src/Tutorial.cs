/*
 * Runs a five-step tutorial as a step and state machine, driven by Update and player input events.
 * Each step begins in BlockInput. While racing, Update casts a ray forward from the player; once a
 * new opponent is within the step's stop distance, it switches to a waiting state and pauses the
 * game. The expected left or right input resumes play and moves to the next step at the end of the
 * frame. The turbo step instead waits for turbo, then runs a timed ending with a countdown, after
 * which completion is saved and the tutorial ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour {
	public enum TutorialStep {
		None = -1,
		Left,
		Right,
		SlipStream1,
		SlipStream2,
		Turbo
	};

	public enum TutorialState {
		None = -1,
		BlockInput,
		WaitInputLeft,
		WaitInputRight,
		WaitInputLeftOrRight,
		FreeInput,
		Out
	};

	/// <summary>
	/// Stop distances in world units for each game direction, chosen once in Start. Far distances
	/// apply to the Left and Right steps and near ones to the slipstream steps. Slow values apply
	/// when the player index is 0 or 1.
	/// </summary>
	[Header("Game Direction Forward")]
	public float distFarStop_PlayerSlow_GameDirectionFW			= 27f;
	public float distFarStop_PlayerFast_GameDirectionFW			= 32f;
	public float distNearStop_PlayerSlow_GameDirectionFW		= 17f;
	public float distNearStop_PlayerFast_GameDirectionFW		= 22f;
	[Header("Game Direction Backward")]
    [Space(20)]
	public float distFarStop_PlayerSlow_GameDirectionBW			= 37f;
	public float distFarStop_PlayerFast_GameDirectionBW			= 42f;
	public float distNearStop_PlayerSlow_GameDirectionBW		= 27f;
    public float distNearStop_PlayerFast_GameDirectionBW        = 32f;
	[Header("Game Direction Static")]
    [Space(20)]
    public float distFarStop_PlayerSlow_GameDirectionST			= 32f;
    public float distFarStop_PlayerFast_GameDirectionST			= 37f;
    public float distNearStop_PlayerSlow_GameDirectionST		= 23f;
    public float distNearStop_PlayerFast_GameDirectionST		= 27f;
    
    TutorialStep step               = TutorialStep.None;
	TutorialState state             = TutorialState.None;

	float distFarStop_PlayerSlow;
	float distFarStop_PlayerFast;
	float distNearStop_PlayerSlow;
	float distNearStop_PlayerFast;
	int opponentLayer;
	/// <summary>
	/// Instance id of the last opponent the ray stopped on, so one opponent triggers at most one
	/// pause.
	/// </summary>
	int lastOpponentID;
	/// <summary>
	/// Seconds of free play in the turbo step before the tutorial ends; the countdown event fires
	/// when the last two seconds begin.
	/// </summary>
	float endingDuration            = 5f;
	float endingCountDownDuration   = 2f;
	float startEndingT;
	bool countDown;

	BoxCollider playerCol;

	void OnEnable () {
		opponentLayer			= LayerMask.NameToLayer("Opponent");
		addListeners();
	}

	// Use this for initialization
	void Start () {
		// If the configured direction matches none of the three, all four active distances stay
		// zero.
		if(CoreConfig.Instance.gameDirection == GameDirection.Forward){
			this.distFarStop_PlayerSlow					= distFarStop_PlayerSlow_GameDirectionFW;
			this.distFarStop_PlayerFast					= distFarStop_PlayerFast_GameDirectionFW;
			this.distNearStop_PlayerSlow				= distNearStop_PlayerSlow_GameDirectionFW;
			this.distNearStop_PlayerFast				= distNearStop_PlayerFast_GameDirectionFW;
		}else if(CoreConfig.Instance.gameDirection == GameDirection.Backward){
			this.distFarStop_PlayerSlow					= distFarStop_PlayerSlow_GameDirectionBW;
			this.distFarStop_PlayerFast					= distFarStop_PlayerFast_GameDirectionBW;
			this.distNearStop_PlayerSlow				= distNearStop_PlayerSlow_GameDirectionBW;
			this.distNearStop_PlayerFast				= distNearStop_PlayerFast_GameDirectionBW;
		}else if(CoreConfig.Instance.gameDirection == GameDirection.Static){
			this.distFarStop_PlayerSlow					= distFarStop_PlayerSlow_GameDirectionST;
			this.distFarStop_PlayerFast					= distFarStop_PlayerFast_GameDirectionST;
			this.distNearStop_PlayerSlow				= distNearStop_PlayerSlow_GameDirectionST;
			this.distNearStop_PlayerFast				= distNearStop_PlayerFast_GameDirectionST;
		}
	}

	void OnDisable () {
		removeListeners();
	}

	// Event Listeners
	void addListeners () {
		EventManager.StartTutorial 						+= startTutorialHandler;
		EventManager.PlayerInputKey						+= playerInputKeyHandler;
	}
	void removeListeners () {
		EventManager.StartTutorial 						-= startTutorialHandler;
		EventManager.PlayerInputKey						-= playerInputKeyHandler;
	}
	void startTutorialHandler (object sender, EventArgs e){
		startTutorial();
	}
	void playerInputKeyHandler (object sender, PlayerInputKeyEventArgs e){

		// Input is accepted only in a waiting state and only for the expected direction; in
		// BlockInput or FreeInput it is ignored here.
		if( (state == TutorialState.WaitInputLeft && e.InputAction == InputAction.Left) || 
		    (state == TutorialState.WaitInputRight && e.InputAction == InputAction.Right) ||
		    (state == TutorialState.WaitInputLeftOrRight && (e.InputAction == InputAction.Right || e.InputAction == InputAction.Left ) )) 
		{
			EventManager.OnResume();
			StartCoroutine( setNextStep() );
		}
	}

	void startTutorial () {
		GameplayData.TutorialActive = true;
		setStepLeft();
		// reachedOpponent relies on this collider, which is fetched in the same call that sets
		// TutorialActive, the flag that gates Update.
		playerCol	= GameplayData.Player.transform.GetComponent<BoxCollider>();
	}
	void endTutorial () {
		GameplayData.TutorialActive = false;
		GameplayData.TutorialStep = TutorialStep.None;
		Database.SaveTutorialDone(true);
		Database.SaveToDisk();
		step = TutorialStep.None;
		state = TutorialState.None;
		EventManager.OnEndTutorial();
	}

	bool reachedOpponent () {
		float stopDistance			= 0f;

		if(step == TutorialStep.Left || step == TutorialStep.Right) {
			// Player indices 0 and 1 use the slow distances, all others the fast ones; e.g. index
			// 2 on the Left step in the forward direction stops at 32.
			stopDistance			= (GameplayData.PlayerInd == 0 || GameplayData.PlayerInd == 1) ? distFarStop_PlayerSlow : distFarStop_PlayerFast;
		}
		else if(step == TutorialStep.SlipStream1 || step == TutorialStep.SlipStream2) {
			stopDistance			= (GameplayData.PlayerInd == 0 || GameplayData.PlayerInd == 1) ? distNearStop_PlayerSlow : distNearStop_PlayerFast;
		}
		else {
			stopDistance			= (GameplayData.PlayerInd == 0 || GameplayData.PlayerInd == 1) ? distNearStop_PlayerSlow : distNearStop_PlayerFast;
		}

		RaycastHit hit;
		// The ray starts at the player's position, moved forward by the box's center z plus twice
		// its depth and up 0.5; with center z 0 and depth 2 it starts 4 units ahead, beyond the
		// box.
		Vector3 rayOrigin			= GameplayData.Player.transform.position + Vector3.forward * ( playerCol.center.z + playerCol.size.z * 2f ) + Vector3.up*0.5f;
		LayerMask mask				= (1<<opponentLayer);
		// A hit on the same collider as last time is ignored, so a step pauses only once per
		// opponent even while it stays in range.
		if( Physics.Raycast( rayOrigin, Vector3.forward, out hit, stopDistance, mask ) && lastOpponentID != hit.collider.GetInstanceID()  )
		{
			lastOpponentID			= hit.collider.GetInstanceID();

			Debug.Log(GameplayData.Player.transform.position + " " + hit.collider.gameObject.transform.position);
			return true;
		}
		return false;
	}

	// Update is called once per frame
	void Update () {
		if(GameplayData.GameplayState == Gameplay.State.Racing && GameplayData.TutorialActive){
			updateTutorial();
		}
	}

	void updateTutorial () {
		if(step == TutorialStep.Left){
			updateStepLeft();
		}else if(step == TutorialStep.Right){
			updateStepRight();
		}else if(step == TutorialStep.SlipStream1){
			updateStepSlipStream1();
		}else if(step == TutorialStep.SlipStream2){
			updateStepSlipStream2();
		}else if(step == TutorialStep.Turbo){
			updateTurbo();
		}
	}

	void updateStepLeft () {
		// Each trigger fires only from BlockInput, so the pause and state event happen once; the
		// state then waits until matching input arrives.
		if(state == TutorialState.BlockInput && reachedOpponent()) {
			state					= TutorialState.WaitInputLeft;
			EventManager.OnStartTutorialState(state);
			EventManager.OnPause(true);
		}
	}
	void updateStepRight () {
		if(state == TutorialState.BlockInput && reachedOpponent()) {
			state					= TutorialState.WaitInputRight;
			EventManager.OnStartTutorialState(state);
			EventManager.OnPause(true);
		}
	}
	void updateStepSlipStream1 () {
		if(state == TutorialState.BlockInput && reachedOpponent()) {
			state					= TutorialState.WaitInputLeftOrRight;
			EventManager.OnStartTutorialState(state);
			EventManager.OnPause(true);
		}
	}
	void updateStepSlipStream2 () {
		if(state == TutorialState.BlockInput && reachedOpponent()) {
			state					= TutorialState.WaitInputLeftOrRight;
			EventManager.OnStartTutorialState(state);
			EventManager.OnPause(true);
		}
	}
	void updateTurbo () {
		// The turbo step has no raycast; it waits for turbo to be enabled, then starts the ending
		// timer.
		if(state == TutorialState.BlockInput && GameplayData.IsTurboEnabled) {
			state					= TutorialState.FreeInput;
			EventManager.OnStartTutorialState(state);
			startEndingT			= Time.time;
		}
		else if(state == TutorialState.FreeInput) {
			// With the defaults, the countdown event fires after 3 seconds of free play and the
			// tutorial ends after 5.
			if(Time.time-startEndingT > endingDuration) {
				StartCoroutine( setNextStep() );
			}
			else if(Time.time-startEndingT > endingDuration-endingCountDownDuration && !countDown) {
				EventManager.OnTutorialCowntDown(endingCountDownDuration);
				countDown			= true;
			}
		}
	}

	IEnumerator setNextStep () {
		// Deferring the change lets the rest of this frame finish with the old step before the
		// next step's events are raised.
		yield return new WaitForEndOfFrame();
		if(step == TutorialStep.Left){
			setStepRight();
		}else if(step == TutorialStep.Right){
			setStepSlipStream1();
		}else if(step == TutorialStep.SlipStream1){
			setStepSlipStream2();
		}else if(step == TutorialStep.SlipStream2){
			setStepTurbo();
		}else if(step == TutorialStep.Turbo){
			endTutorial();
		}
	}
	void setStepLeft () {
		// Each step setter runs the same sequence: log an analytics event, set the step and
		// BlockInput, announce both, then publish the step to GameplayData, which ItemSlipsteam
		// reads.
		AlleTro.Bridge.logEventGoogleAnalytics("Tutorial", "Step1", "Start_ftue");
		step                    = TutorialStep.Left;
		state                   = TutorialState.BlockInput;
		EventManager.OnStartTutorialStep(step);
		EventManager.OnStartTutorialState(state);
		GameplayData.TutorialStep = step;
	}
	void setStepRight () {
		AlleTro.Bridge.logEventGoogleAnalytics("Tutorial", "Step2", "_");
		step                    = TutorialStep.Right;
		state                   = TutorialState.BlockInput;
		EventManager.OnStartTutorialStep(step);
		EventManager.OnStartTutorialState(state);
		GameplayData.TutorialStep = step;
	}
	void setStepSlipStream1 () {
		AlleTro.Bridge.logEventGoogleAnalytics("Tutorial", "Step3", "_");
		step                    = TutorialStep.SlipStream1;
		state                   = TutorialState.BlockInput;
		EventManager.OnStartTutorialStep(step);
		EventManager.OnStartTutorialState(state);
		GameplayData.TutorialStep = step;
	}
	void setStepSlipStream2 () {
		AlleTro.Bridge.logEventGoogleAnalytics("Tutorial", "Step4", "_");
		step                    = TutorialStep.SlipStream2;
		state                   = TutorialState.BlockInput;
		EventManager.OnStartTutorialStep(step);
		EventManager.OnStartTutorialState(state);
		GameplayData.TutorialStep = step;
	}
	void setStepTurbo () {
		AlleTro.Bridge.logEventGoogleAnalytics("Tutorial", "Step5", "_");
		step                    = TutorialStep.Turbo;
		state                   = TutorialState.BlockInput;
		EventManager.OnStartTutorialStep(step);
		EventManager.OnStartTutorialState(state);
		GameplayData.TutorialStep = step;
	}
}
