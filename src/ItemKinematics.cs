/*
 * Moves this object along world Z at the traffic speed during a race, using mode flags that event
 * handlers set and LateUpdate reads. A spawn event starts constant motion. End of race stops it at
 * once. A race time-out slows it to zero. Save-me or an aborted time-out speeds it back up to the
 * initial speed, after which it runs normally again. Nothing moves unless the game is playing, not
 * paused, and the direction is not static.
 */
using UnityEngine;
using System;

public sealed class ItemKinematics : MonoBehaviour {
	
	bool smoothStopping;
	bool smoothResuming;
	bool running;
	float speed;

	void OnEnable () {
		EventManager.SpawnItem					+= startRunningHandler;
		EventManager.EndRace					+= endRunningHandler;
    	EventManager.RaceTimeOut                += raceTimeOutHandler;
    	EventManager.AbortRaceTimeOut           += abortRaceTimeOutHandler;
    	EventManager.SaveMe                     += saveMeHandler;
	}

	void OnDisable () {
		EventManager.SpawnItem					-= startRunningHandler;
		EventManager.EndRace					-= endRunningHandler;
    	EventManager.RaceTimeOut                -= raceTimeOutHandler;
    	EventManager.AbortRaceTimeOut           -= abortRaceTimeOutHandler;
    	EventManager.SaveMe                     -= saveMeHandler;
	}


	void startRunningHandler (object sender, EventArgs e) {
		// Unsubscribing here means later spawn events are ignored until OnEnable subscribes again.
		EventManager.SpawnItem					-= startRunningHandler;
		initSpeed();
		smoothStopping							= false;
		smoothResuming							= false;

		running									= true;

	}
	void endRunningHandler (object sender, EventArgs e) {
		smoothStopping							= false;
		smoothResuming							= false;

		running									= false;
	}
	void raceTimeOutHandler (object sender, EventArgs e) {
		smoothStopping							= true;
		smoothResuming							= false;

		running									= false;
	}
	public void saveMeHandler (object sender, EventArgs e) {
		smoothResuming							= true;
	}
	public void abortRaceTimeOutHandler (object sender, EventArgs e) {
		smoothResuming							= true;
	}




	// Update is called once per frame
	void LateUpdate ()
	{ 
		// If save-me arrives while stopping, the stopping branch wins until speed hits zero and
		// clears its flag, then resuming takes over.
		if(GameplayData.Direction != GameDirection.Static){
			if(GameplayData.Playing && !GameplayData.Pause && running){
				updatePos ();
			} else if(GameplayData.Playing && !GameplayData.Pause && smoothStopping){
				updateSmoothStopping ();
			} else if(GameplayData.Playing && !GameplayData.Pause && smoothResuming){
				updateSmoothResuming ();

			}
		}
	}


	void updatePos ()
	{
		Vector3 newPos		= transform.position;
		newPos				= updateForwardPos(newPos);
		transform.position	= newPos;
	}
	Vector3 updateForwardPos (Vector3 currentPos)
	{
		return currentPos + ( new Vector3(0f, 0f, (speed*Time.deltaTime) ) );
	}


	void initSpeed ()
	{
		speed		= GameplayData.SpeedIniTraffic;
	}

	void updateSmoothStopping () {

		// The step is 0.3 per frame, not scaled by deltaTime; from a speed of 12 it reaches zero
		// after 40 frames.
		speed -= 0.3f;
		if (speed <= 0f) {
			speed 				= 0f;
			smoothStopping 		= false;
		}
		transform.position	= updateForwardPos(transform.position);
	}
	void updateSmoothResuming () {

		speed += 0.3f;
		if (speed >= GameplayData.SpeedIniTraffic) {
			speed 				= GameplayData.SpeedIniTraffic;
			smoothResuming 		= false;
	    	running				= true;
		}
		transform.position	= updateForwardPos(transform.position);

	}
}
