/*
 * Event-driven opponent racer built on Character. A SpawnOpponent event starts it once, setting
 * its lanes, rigidbody constraints for the game direction, and speed, shot and hit state. While
 * running, FixedUpdate handles shots, a random-lane state machine, the slipstream item, target
 * speed and forces, in that order. Random lane offers are taken only by an opponent 80–160 m ahead
 * of the player, which waits 1.2 s before moving. Player or opponent collisions shove it back,
 * knock it sideways a lane, or explode it, which ends running. Pause freezes the body at once or
 * after a damped slowdown.
 */
using UnityEngine;
using System.Collections;

public abstract class Opponent : Character
{
	private Transform modelRoot;
	private Transform shotParticleParent;

	private int playerLayer;
	private int opponentLayer;

	private BoxCollider myCollider;

	private bool smoothingPause;

	private RandomLaneState randomLaneState;
	private Lane nextRandomLane;
	private float randomLaneT;
	private float prepareRandomLaneT = 1.2f; // secs
	private float minDistRandomLane = 80f; // m
	private float maxDistRandomLane = 160f; // m

	private ItemSlipsteam itemSlipsteam;

	private bool canShoot;
	private float lastShotTime;
	private float timeBetweenShots = 2f;
	private float delayShotsSlipsteam = 1f;

	private bool initialized;

	/// <summary>
	/// Runs its body only once, on the first OnEnable, so component and layer lookups are done
	/// before any event can reach the handlers.
	/// </summary>
	private void init()
	{
		if(!initialized)
		{
			initialized = true;

			modelRoot = transform.Find("Model");
			shotParticleParent = findShotParticleParent();
			myCollider = GetComponent<BoxCollider>();
			rb = GetComponent<Rigidbody>();
			playerLayer = LayerMask.NameToLayer("Player");
			opponentLayer = LayerMask.NameToLayer("Opponent");
			itemSlipsteam = transform.GetComponentInChildren<ItemSlipsteam>();

		}
	}

	private Transform findShotParticleParent()
	{
		// Passing true includes inactive children. The first Transform tagged "Shot" in hierarchy
		// order wins, and null is returned if none is found.
		Transform[] childs = transform.GetComponentsInChildren<Transform>(true);

		foreach(Transform child in childs)
		{
			if(child.tag == "Shot")
			{
				return child;
			}
		}

		return null;
	}
	
	#region MonoBehaviour
	void OnEnable()
	{
		init();
			
		// Re-enabling undoes the collider switch-off done by deadExplosion.
		myCollider.enabled = true;
		rb.useGravity = false;
		
		// Subscribed again on every enable because StartRunningHandler removes itself after the
		// first spawn.
		EventManager.SpawnOpponent += StartRunningHandler;
		EventManager.EndRace += EndRunningHandler;
		EventManager.OpponentRandomChangeLane += opponentRandomChangeLaneHandler;
		EventManager.Pause += pauseHandler;
		EventManager.Resume += resumeHandler;
		EventManager.GetItemSlipSteam += getItemSlipsteamHandler;
		EventManager.PlayerHit += playerHitHandler;
		EventManager.PlayerHitEnded += playerHitEndedHandler;
		EventManager.EnableTurbo += enableTurboHandler;
		EventManager.DisableTurbo += disableTurboHandler;	
		EventManager.EnableSlipSteam += enableSlipSteamHandler;	
	}
	
	void OnDisable()
	{
		EventManager.SpawnOpponent -= StartRunningHandler;
		EventManager.EndRace -= EndRunningHandler;
		EventManager.OpponentRandomChangeLane -= opponentRandomChangeLaneHandler;
		EventManager.Pause -= pauseHandler;
		EventManager.Resume -= resumeHandler;
		EventManager.GetItemSlipSteam -= getItemSlipsteamHandler;
		EventManager.PlayerHit -= playerHitHandler;
		EventManager.PlayerHitEnded -= playerHitEndedHandler;
		EventManager.EnableTurbo -= enableTurboHandler;
		EventManager.DisableTurbo -= disableTurboHandler;	
		EventManager.EnableSlipSteam -= enableSlipSteamHandler;	
	}
	
	void FixedUpdate()
	{
		// Everything is gated on running, so after an explosion or EndRace the body is no longer
		// driven.
		if(GameplayData.Playing && !GameplayData.Pause && running)
		{
			updateShots();
			// updateRandomLane runs before updateTargetSpeed, so a change started this step
			// already raises the target speed used by updateKinematics.
			updateRandomLane();
			updateItemSlipsteam();
			updateTargetSpeed();
			updateKinematics();
		}
	}
	#endregion

	#region Shots
	private void initShots()
	{
		// Turbo disables shooting. Otherwise 5 of the 10 possible values pass, a 50% chance.
		canShoot = (GameplayData.IsTurboEnabled) ? false : (Random.Range(0, 10) < 5);
		// Backdating by three quarters of the interval makes the first shot possible 0.5 s after
		// start, with a 2 s interval.
		lastShotTime = GameplayData.RaceTime - 3f * timeBetweenShots / 4f;
	}
	#endregion
	
	#region Speed & Position & Kinematic
	protected override void initSpeed()
	{
		accelFw = GameplayData.AccelOpponentFw;
		accelBw = GameplayData.AccelOpponentBw;
		accelChangeLaneX = 200;
		accelChangeLaneEndX = 50;
		rotCoef = 0.005f;
		
		targetSpeed = GameplayData.SpeedIniTraffic;
		// Each spawn starts at rest and reaches targetSpeed through updateForward.
		rb.velocity = Vector3.zero;
	}

	/// <summary>
	/// Recomputed every step from the shared traffic speed. While a lane change is pending, the
	/// target is raised by draftSpeedInc so that the forward push stays on, although updateForward
	/// scales it down during the change.
	/// </summary>
	protected override void updateTargetSpeed()
	{
		targetSpeed = GameplayData.SpeedIniTraffic;

		if(IsChangingLane())
		{
			targetSpeed += draftSpeedInc;
		}
	}
	#endregion

	#region Pause
	private void pauseHandler(object sender, PauseEventArgs e)
	{
		// Both paths save the velocities first, and resumeHandler restores these pre-pause values.
		if(e.SmoothPause)
		{
			StartCoroutine(smoothPause());
		}
		else
		{
			pause();
		}
	}
	
	private void pause()
	{
		pauseVelocity = rb.velocity;
		pauseAngularVelocity = rb.angularVelocity;
		
		rb.isKinematic = true;
	}
	
	/// <summary>
	/// Yields every frame until speed falls to 0.1 m/s or running ends, then makes the body
	/// kinematic. If resumeHandler clears smoothingPause first, the loop exits without freezing the
	/// body.
	/// </summary>
	private IEnumerator smoothPause()
	{
		pauseVelocity = rb.velocity;
		pauseAngularVelocity = rb.angularVelocity;
		
		smoothingPause = true;
		
		while(smoothingPause && running && (rb.velocity.magnitude > 0.1f))
		{
			yield return 0;
		}
		
		if(smoothingPause)
		{
			smoothingPause = false;
			rb.isKinematic = true;
		}
	}
	
	private void resumeHandler(object sender, System.EventArgs e)
	{
		StopCoroutine(smoothPause());
		// Clearing the flag is what stops a pending smoothPause from freezing the body after
		// resume.
		smoothingPause = false;
		
		rb.isKinematic = false;
		rb.velocity = pauseVelocity;
		rb.angularVelocity = pauseAngularVelocity;
	}
	#endregion
	
	protected override void updateKinematics()
	{
		Vector3 force = Vector3.zero;
		
		// During a smooth pause, driving forces are replaced by damping: with gripPauseZ 4 at a
		// 0.02 s step, 8% of forward speed is removed per step.
		if(smoothingPause)
		{
			force.x -= rb.velocity.x * gripPauseX * Time.fixedDeltaTime;
			force.z -= rb.velocity.z * gripPauseZ * Time.fixedDeltaTime;
		}
		else
		{
			updateForward(ref force);
			updateLane(ref force);
		}
		
		// VelocityChange ignores mass, so the values built above are speed changes in m/s per
		// step.
		rb.AddForce(force, ForceMode.VelocityChange);
		
		// Yaws toward sideways motion: vx = 10 m/s gives direction (0.05, 0, 1), about 2.9°.
		Vector3 dir = new Vector3(rb.velocity.x * rotCoef, 0, 1);
		rb.MoveRotation(Quaternion.LookRotation(dir));
	}
	
	#region Coroutines
	/// <summary>
	/// Unfreezes every axis and waits a frame before applying the explosion and forward push. It
	/// then disables the collider and stops running, so FixedUpdate no longer steers the body.
	/// </summary>
	private IEnumerator deadExplosion(float explosionForce, Vector3 explosionPosition, float explosionRadius, 
	                                  float upwardsModifier, float forwardForce)
	{
		rb.constraints = RigidbodyConstraints.None;
		
		yield return 0;
		
		rb.AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 
		                     upwardsModifier, ForceMode.VelocityChange);
		rb.AddForce(Vector3.forward * forwardForce, ForceMode.VelocityChange);
		myCollider.enabled = false;
		
		EndRunning();
	}
	#endregion

	public override void EndRunningHandler(object sender, System.EventArgs e)
	{
		EndRunning();
	}

	public void EndRunning()
	{
		running = false;
	}

	/// <summary>
	/// None moves to Preparing in startRandomLane, to Moving when changeLane is called after
	/// prepareRandomLaneT, and back to None once no lane change is pending.
	/// </summary>
	private enum RandomLaneState
	{
		None,
		Preparing,
		Moving
	}

	public override void StartRunningHandler(object sender, System.EventArgs e)
	{
		// Unsubscribing makes each enable respond to only one spawn event.
		EventManager.SpawnOpponent -= StartRunningHandler;

		SpawnOpponentEventArgs newEvent = e as SpawnOpponentEventArgs;

		if(newEvent != null)
		{
			// Both lanes start equal, so no change is pending. Args that are not
			// SpawnOpponentEventArgs fall back to the middle lane.
			newLane = currentLane = newEvent.LaneIni;
		}
		else
		{
			newLane = currentLane = Lane.Middle;
		}
		
		rb.isKinematic = false;

		// Forward and Backward lock height and rotation, and Backward turns the model 180°. Static
		// also locks X and Z, so forces cannot move the body.
		if(GameplayData.Direction == GameDirection.Forward)
		{
			modelRoot.rotation = Quaternion.Euler(0f, 0f, 0f);
			rb.constraints = RigidbodyConstraints.FreezePositionY |
							 RigidbodyConstraints.FreezeRotationX |
							 RigidbodyConstraints.FreezeRotationY |
							 RigidbodyConstraints.FreezeRotationZ;
		}
		else if(GameplayData.Direction == GameDirection.Backward)
		{
			modelRoot.rotation = Quaternion.Euler(0f, 180f, 0f);
			rb.constraints = RigidbodyConstraints.FreezePositionY |
					RigidbodyConstraints.FreezeRotationX |
					RigidbodyConstraints.FreezeRotationY |
					RigidbodyConstraints.FreezeRotationZ;
		}
		else if(GameplayData.Direction == GameDirection.Static)
		{
			modelRoot.rotation = Quaternion.Euler(0f, 0f, 0f);
			rb.constraints = RigidbodyConstraints.FreezePositionX |
				RigidbodyConstraints.FreezePositionY |
				RigidbodyConstraints.FreezePositionZ |
					RigidbodyConstraints.FreezeRotationX |
					RigidbodyConstraints.FreezeRotationY |
					RigidbodyConstraints.FreezeRotationZ;
		}

		// Drops any random change left over from a previous run.
		randomLaneState = RandomLaneState.None;

		itemSlipsteam.StartItem();

		// initSpeed writes rb.velocity, which relies on rb having been found in init.
		initHit();
		initSpeed();
		initShots();
		
		smoothingPause = false;
		running = true;
	}

	private void opponentRandomChangeLaneHandler(object sender, OpponentRandomChangeLaneEventArgs e)
	{
		// Accepted only when no offer has been taken yet, no change is pending, and the lane
		// differs. The opponent must also be strictly between 80 and 160 m ahead of the player in
		// z. Setting Done makes later handlers skip the offer.
		if(!e.Done && !IsChangingLane() && e.NewLane != currentLane)
		{
			if(transform.position.z - GameplayData.Player.transform.position.z > minDistRandomLane)
			{
				if(transform.position.z - GameplayData.Player.transform.position.z < maxDistRandomLane)
				{
					startRandomLane(e.NewLane);
					e.Done = true;
				}
			}
		}
	}

	private void startRandomLane(Lane targetLane)
	{
		// Only Forward starts a change. In other directions nothing happens, although the caller
		// has already marked the offer Done.
		if(GameplayData.Direction == GameDirection.Forward)
		{
			randomLaneState = RandomLaneState.Preparing;
			randomLaneT = GameplayData.RaceTime;
			nextRandomLane = targetLane;
		}
	}

	private void updateShots()
	{
		// Fires only in Bananas mode, while canShoot is set, with a positive combo, and more than
		// timeBetweenShots after the last shot.
		if((GameplayData.Shots == CharacterShotObjects.Bananas) && canShoot && (GameplayData.ComboAmount > 0)
		   && (GameplayData.RaceTime - lastShotTime > timeBetweenShots))
		{
			lastShotTime = GameplayData.RaceTime;
			EventManager.OnOpponentShot(shotParticleParent);
		}
	}

	private void enableSlipSteamHandler (object sender, System.EventArgs e)
	{
		// Moving the shot time into the future delays the next shot: with delay 1 s and interval 2
		// s, no shot comes for 3 s.
		lastShotTime = GameplayData.RaceTime + delayShotsSlipsteam;
	}

	private void updateRandomLane()
	{
		if(randomLaneState == RandomLaneState.Preparing)
		{
			// After 1.2 s the move starts. If changeLane leaves no change pending, the next step
			// returns the state to None.
			if(GameplayData.RaceTime - randomLaneT > prepareRandomLaneT)
			{
				randomLaneState = RandomLaneState.Moving;
				changeLane(nextRandomLane);
			}
		}
		else if(randomLaneState == RandomLaneState.Moving)
		{
			if(!IsChangingLane())
			{
				randomLaneState = RandomLaneState.None;
			}
		}
	}

	protected bool isChangingToRandomLane()
	{
		return (randomLaneState != RandomLaneState.None);
	}
	
	/// <summary>
	/// Also true during Preparing, before the body has started moving.
	/// </summary>
	protected bool isRandomChangeToLeft()
	{
		return (isChangingToRandomLane() && nextRandomLane.Pos < currentLane.Pos);
	}
	
	protected bool isRandomChangeToRight()
	{
		return (isChangingToRandomLane() && nextRandomLane.Pos > currentLane.Pos);
	}

	#region Slipsteam
	private void getItemSlipsteamHandler(object sender, GetItemSlipSteamEventArgs e)
	{
		// Only the opponent whose instance ID matches takes the item.
		if(e.EnemyID == transform.GetInstanceID())
		{
			itemSlipsteam.GetItem();
		}
	}
	
	private void updateItemSlipsteam()
	{
		itemSlipsteam.UpdateItem();
	}
	#endregion

	#region PlayerHit
	private void playerHitHandler(object sender, PlayerHitEventArgs e)
	{
		if(e.FrontHit)
		{
			// A front hit switches the item material off until PlayerHitEnded restores it.
			itemSlipsteam.UpdateMaterial(false);
		}
	}
	
	private void playerHitEndedHandler(object sender, System.EventArgs e)
	{
		itemSlipsteam.UpdateMaterial(true);
	}
	#endregion

	#region Turbo
	private void enableTurboHandler(object sender, System.EventArgs e)
	{
		itemSlipsteam.DisableObj();
		// Only initShots at the next spawn sets canShoot again, so disabling turbo does not
		// restore shooting.
		canShoot = false;
	}
	
	private void disableTurboHandler(object sender, System.EventArgs e)
	{
		itemSlipsteam.EnableObj();
		itemSlipsteam.UpdateMaterial(true);
	}
	#endregion

	#region Collider Events
	void initHit()
	{
		lastCollisionTime = 0f;
		lastCollisionObj = null;
	}
	
	void OnCollisionEnter(Collision col)
	{
		bool otherIsPlayer = (col.gameObject.layer == playerLayer);
		bool otherIsOpponent = (col.gameObject.layer == opponentLayer);
		
		if(otherIsPlayer || otherIsOpponent)
		{
			// A contact is skipped only when it is both within 0.1 s of the last one and from the
			// same object.
			bool timeIsValid = (GameplayData.RaceTime - lastCollisionTime > timeIgnoreCollisionRepeated);
			GameObject colObj = col.gameObject;		
			
			if(timeIsValid || (colObj != lastCollisionObj))
			{
				lastCollisionTime = GameplayData.RaceTime;
				lastCollisionObj = colObj;

				//Hit Direction
				bool leftHit = col.contacts[0].normal.x > 0f;
				bool backHit = col.contacts[0].normal.z > .5f;

				// For a nearly straight-on normal (|x| ≤ 0.1), the side comes from the lane. Edge
				// lanes pick the side that hit() does not treat as a push outward, and middle
				// lanes flip a coin.
				if(col.contacts[0].normal.x <= .1f && col.contacts[0].normal.x >= -.1f)
				{
					if(currentLane == Lane.Left)
					{
						leftHit = true;
					}
					else if(currentLane == Lane.Right)
					{
						leftHit = false;
					}
					else
					{
						leftHit = UnityEngine.Random.Range(0, 2) == 0;
					}
				}

				hit(leftHit, backHit, otherIsPlayer, getContactPoint(col.contacts[0].normal), transform);
			}
		}
	}

	void OnCollisionStay(Collision col)
	{
		bool otherIsPlayer = (col.gameObject.layer == playerLayer);
		// A contact still held more than 1 s (10 × 0.1 s) after the last recorded collision
		// explodes the opponent. Updating lastCollisionTime stops this from repeating every frame
		// until deadExplosion ends running.
		if(running && GameplayData.RaceTime - lastCollisionTime > timeIgnoreCollisionRepeated * 10f)
		{
			lastCollisionTime = GameplayData.RaceTime;
			EventManager.OnOpponentExplosion(transform, otherIsPlayer);
			
			StartCoroutine(deadExplosion(30f, rb.position + transform.forward, 5f, 1f, 60f));
		}
	}

	private void hit(bool leftHit, bool backHit, bool otherIsPlayer, Vector3 contactPoint, Transform myTransform)
	{
		// Explodes when turbo is on, or when an edge-lane opponent is pushed outward (on Left and
		// not hit from the left, on Right and hit from the left). The blast origin sits one unit
		// ahead and offset toward the hit side, or to a random side for back hits.
		if(GameplayData.IsTurboEnabled || 
		   ((currentLane == Lane.Left && !leftHit) || (currentLane == Lane.Right && leftHit)))
		{
			Vector3 position = rb.position + transform.forward;
			
			if(backHit)
			{
				position += (UnityEngine.Random.Range(0, 2) == 0) ? transform.right : -transform.right;
			}
			else
			{
				position += (leftHit) ? -transform.right : transform.right;
			}
			
			EventManager.OnOpponentExplosion(myTransform, otherIsPlayer);
			
			StartCoroutine(deadExplosion(30f, position, 5f, 1f, 60f));
		}
		else if(backHit)
		{
			EventManager.OnOpponentHit(backHit, contactPoint, myTransform);
			
			hitBack(leftHit, otherIsPlayer);
		}
		else
		{
			EventManager.OnOpponentHit(backHit, contactPoint, myTransform);
			
			hitSide(leftHit);
		}
	}

	private void hitBack(bool leftHit, bool otherIsPlayer)
	{
		float xRand = (leftHit) ? 1000f : -1000f;
		// A player hitting from behind on the left gives an impulse of (1000, 0, 3000); another
		// opponent gives (1000, 0, 1000).
		float zRand = (otherIsPlayer) ? 3000f : 1000f;
		
		rb.AddForce(xRand * Vector3.right + zRand * Vector3.forward, ForceMode.Impulse);
	}

	private void hitSide(bool leftHit)
	{
		// Knocks the body 2000 sideways away from the hit and 1000 backward, then asks for the
		// neighbouring lane on the far side. changeLane may still refuse it if a change is already
		// under way.
		float xRand = (leftHit) ? 2000f : -2000f;
		
		rb.AddForce(xRand * Vector3.right + -1000f * Vector3.forward, ForceMode.Impulse);
		
		Lane newLane = onNextLane(currentLane, (leftHit) ? InputAction.Right : InputAction.Left);
		
		if(newLane != null)
		{
			changeLane(newLane);
		}
	}

	/// <summary>
	/// The dominant axis of the normal selects a face of this collider's bounds, e.g. (0.8, 0, 0.2)
	/// gives the min-x face centre. A zero normal returns Vector3.zero.
	/// </summary>
	private Vector3 getContactPoint(Vector3 contactNormal)
	{
		if(Mathf.Abs(contactNormal.x) > Mathf.Abs(contactNormal.z))
		{
			if(contactNormal.x > 0f)
			{
				return myCollider.bounds.center - new Vector3(myCollider.bounds.extents.x, 0f, 0f);
			}
			else if(contactNormal.x < 0f)
			{
				return myCollider.bounds.center + new Vector3(myCollider.bounds.extents.x, 0f, 0f);
			}
		}
		else
		{
			if(contactNormal.z > 0f)
			{
				return myCollider.bounds.center - new Vector3(0f, 0f, myCollider.bounds.extents.z);
			}
			else if(contactNormal.z < 0f)
			{
				return myCollider.bounds.center + new Vector3(0f, 0f, myCollider.bounds.extents.z);
			}
		}
		
		return Vector3.zero;
	}
	#endregion
}
