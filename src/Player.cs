/*
 * Base player behaviour, driven by event handlers and Unity callbacks. StartRunningHandler resets
 * hit, slipstream, speed and lane state. Each FixedUpdate then derives a target speed and an
 * acceleration and applies them as velocity changes, while LateUpdate detects slipstreaming and
 * expires hits. Opponent collisions and shot hits are ignored under turbo; otherwise they raise a
 * hit event, and a front hit also knocks the body back and slows it for HitDuration.
 */
using UnityEngine;
using System.Collections;

public abstract class Player : Character
{
	private BoxCollider myCollider;
	private bool ignoreSlipStream = false;
	private bool smoothingPause = false;
	private bool hitOn = false;
	private float hitTime = 0;
	private Collider lastHitCollider;
	private float lastHitTime;
	private int opponentLayer;

	protected float accelTurbo = 100;

	private void Awake()
	{		
		opponentLayer = LayerMask.NameToLayer ("Opponent");
		rb = GetComponent<Rigidbody> ();
		myCollider = GetComponent<BoxCollider>();
	}

	public override void StartRunningHandler (object sender, System.EventArgs e)
	{		
		initHit ();
		initSlipStream ();
		initSpeed ();
		initPos ();
		smoothingPause = false;
		running = true;
	}

	public override void EndRunningHandler (object sender, System.EventArgs e)
	{
		rb.velocity =  Vector3.zero;
		running = false;
	}

	/// <summary>
	/// Stops driving but keeps the velocity, so updateKinematics brakes the body through the
	/// dead-grip branch; EndRunningHandler zeroes the velocity instead.
	/// </summary>
	public void RaceTimeOutHandler (object sender, System.EventArgs e)
	{
		running = false;
	}

	public void AbortRaceTimeOutHandler (object sender, System.EventArgs e)
	{
		continueRunning ();
	}

	public void SaveMeHandler(object sender, System.EventArgs e)
	{
		continueRunning ();
	}

	public void StartTutorialHandler (object sender, System.EventArgs e)
	{
		ignoreSlipStream = true;
	}

	public void EndTutorialHandler (object sender, System.EventArgs e)
	{
		ignoreSlipStream = false;
	}

	public void StartTutorialStepHandler (object sender, StartTutorialStepEventArgs e)
	{
		// The tutorial's slipstream and turbo steps grant a combo unconditionally. They then raise
		// the slipstream item for an opponent within 20 units ahead, without recording that
		// opponent in lastHitCollider.
		if (e.Step == Tutorial.TutorialStep.SlipStream2 || e.Step == Tutorial.TutorialStep.Turbo)
		{
			onAddCombo ();

			RaycastHit hit;
			Vector3 origin = transform.position + Vector3.forward * 3f + Vector3.up * 0.5f;
			LayerMask mask = (1 << opponentLayer);
			if (Physics.Raycast (origin, Vector3.forward, out hit, 20, mask) && hit.collider != null && lastHitCollider != hit.collider)
			{
				EventManager.OnGetItemSlipSteam (hit.transform.GetInstanceID());
			}
		}
	}

	/// <summary>
	/// Shared by the timeout-abort and save-me paths; aiming at the closest lane settles the player
	/// from wherever it stopped.
	/// </summary>
	private void continueRunning()
	{
		running = true;
		newLane = closestLane ();
	}

	public void PauseHandler (object sender, PauseEventArgs e)
	{
		if (e.SmoothPause)
		{
			StartCoroutine (smoothPause ());
		}
		else
		{
			pause ();
		}
	}

	private void pause()
	{
		pauseVelocity = rb.velocity;
		pauseAngularVelocity = rb.angularVelocity;
		rb.isKinematic = true;
	}

	/// <summary>
	/// Leaves the body dynamic while updateKinematics brakes it with the pause grip. The loop waits
	/// frame by frame until speed falls to 0.1 or below, play stops, or ResumeHandler clears
	/// smoothingPause; only in the first two cases is the body then made kinematic.
	/// </summary>
	private IEnumerator smoothPause()
	{
		pauseVelocity = rb.velocity;
		pauseAngularVelocity = rb.angularVelocity;
		smoothingPause = true;
		while (smoothingPause && running && rb.velocity.magnitude > 0.1f)
		{
			yield return 0;				
		}
		if (smoothingPause)
		{
			smoothingPause = false;
			rb.isKinematic = true;
		}
	}

	public void ResumeHandler (object sender, System.EventArgs e)
	{
		StopCoroutine (smoothPause ());
		smoothingPause = false;
		rb.isKinematic = false;
		rb.velocity = pauseVelocity;
		rb.angularVelocity = pauseAngularVelocity;
	}

	protected void initPos ()
	{
		newLane = currentLane = Lane.Middle;
	}

	private void LateUpdate()
	{
		if (GameplayData.Playing && !GameplayData.Pause && running)
		{			
			updateSlipStream ();
			updateHit ();
		}
	}

	private void FixedUpdate()
	{
		if (GameplayData.Playing && !GameplayData.Pause)
		{						
			updateTargetSpeed ();
			updateAcceleration ();
			updateKinematics ();
		}
	}

	protected override void initSpeed()
	{
		accelFw = GameplayData.AccelPlayerFw;
		accelBw = GameplayData.AccelPlayerBw;
		accelChangeLaneX = 380;
		accelChangeLaneEndX = 120;
		rotCoef = 0.01f;

		targetSpeed = GameplayData.SpeedNormalPlayer;
		rb.velocity = new Vector3 (0, 0, 15);
	}

	private void updateAcceleration()
	{
		// Turbo acceleration applies only while turbo is on and not yet ending; during the ending
		// phase, updateTargetSpeed still adds the turbo speed bonus.
		if (GameplayData.IsTurboEnabled && !GameplayData.IsTurboEnding)
		{
			accelFw = accelTurbo;
		}
		else
		{
			accelFw = GameplayData.AccelPlayerFw;
		}
	}
		
	protected override void updateTargetSpeed()
	{		
		if (GameplayData.GameplayState == Gameplay.State.Racing)
		{
			targetSpeed = GameplayData.SpeedNormalPlayer;
			// HitSpeedDec is added rather than subtracted, so its sign in the data decides the
			// effect.
			if (hitOn)
				targetSpeed += GameplayData.HitSpeedDec;
			if (IsChangingLane())
				targetSpeed += draftSpeedInc;
			if (GameplayData.IsTurboEnabled)
				targetSpeed += GameplayData.TurboSpeedInc;

			// With SpeedNormalPlayer 20, twelve combos at 1 each and SpeedMaxPlayer 30, the sum 32
			// is capped to 30. With a turbo bonus of 10, the sum 42 is capped to 40. Only an upper
			// limit is applied.
			targetSpeed += GameplayData.ComboAmount * GameplayData.ComboSpeedInc;

			float target = GameplayData.IsTurboEnabled ? GameplayData.SpeedMaxPlayer + GameplayData.TurboSpeedInc : GameplayData.SpeedMaxPlayer;
			if (targetSpeed > target)
			{
				targetSpeed = target;
			}
		}
		else
		{
			targetSpeed = 0;
		}
	}

    public void ChangeLaneHandler(object sender, PlayerChangeLaneEventArgs e)
    {
        if (running)
        {  
			changeLane(e.NewLane);
        }
    }
		
	protected override void updateKinematics()
	{
		Vector3 force = Vector3.zero;

		// VelocityChange adds the force straight to velocity, ignoring mass. The grip branches
		// remove a share of the current velocity each step: a z speed of 20 with grip 5 and a 0.02
		// s step loses 2.
		if (smoothingPause)
		{
			force.x -= rb.velocity.x * gripPauseX * Time.fixedDeltaTime;
			force.z -= rb.velocity.z * gripPauseZ * Time.fixedDeltaTime;
		}
		else if (running)
		{
			updateForward(ref force);
			updateLane(ref force);
		}	
		else
		{
			force.x -= rb.velocity.x * gripDeadX * Time.fixedDeltaTime;
			force.z -= rb.velocity.z * gripDeadZ * Time.fixedDeltaTime;
		}

		rb.AddForce(force, ForceMode.VelocityChange);

		// Yaws the body toward its sideways drift: with rotCoef 0.01 and an x speed of 10, the
		// facing is (0.1, 0, 1), about 5.7 degrees off straight ahead.
		Vector3 n = new Vector3(rb.velocity.x * rotCoef, 0, 1);
		rb.MoveRotation(Quaternion.LookRotation(n));
	}

	private void initHit()
	{
		lastCollisionTime = 0;
		lastCollisionObj = null;
		hitOn = false;
		hitTime = 0;
	}

	private void OnCollisionEnter(Collision col)
	{
		if (!GameplayData.IsTurboEnabled)
		{
			// A collision is ignored only if it involves the same object as last time and falls
			// within timeIgnoreCollisionRepeated of it; any other object always counts.
			if (GameplayData.RaceTime - lastCollisionTime > timeIgnoreCollisionRepeated || col.gameObject != lastCollisionObj)
			{
				lastCollisionTime = GameplayData.RaceTime;
				lastCollisionObj = col.gameObject;
				if (col.gameObject.layer == opponentLayer)
				{
					bool frontHit = col.contacts[0].normal.z < -0.5f;
					bool leftHit = col.contacts[0].normal.x > 0;					
					// An x normal within 0.1 of zero gives no clear side, so the lane decides it:
					// the left lane counts as a left hit, the right lane as a right hit, and the
					// middle lane draws 0 or 1 at random.
					if (col.contacts[0].normal.x >= -0.1f && col.contacts[0].normal.x <= 0.1f)
					{
						if (currentLane == Lane.Left)
						{
							leftHit = true;
						}
						else if (currentLane == Lane.Right)
						{
							leftHit = false;
						}
						else
						{
							leftHit = Random.Range(0, 2) == 0;
						}
					}						
					hit(frontHit, leftHit, getContactPoint(col.contacts[0].normal), transform, 3000f, 20000f);
				}
			}
		}
	}

    public void ShotHitPlayerHandler(object sender, ShotHitPlayerEventArgs e)
    {        
        if (!GameplayData.IsTurboEnabled)
        {
            if (GameplayData.RaceTime - lastCollisionTime > timeIgnoreCollisionRepeated || e.Shot != lastCollisionObj)
            {
                lastCollisionTime = GameplayData.RaceTime;
                lastCollisionObj = e.Shot;
				hit (true, false, e.Shot.transform.position, transform, 3000f, 20000f); // shots hits front as default
            }
        }
    }
		
	private void hit(bool frontHit, bool leftHit, Vector3 contactPoint, Transform myTransform, float magnitudeX, float magnitudeZ)
	{
		EventManager.OnPlayerHit (frontHit, leftHit, contactPoint, myTransform);	
		// Non-front hits only raise the event. For a front hit, a left hit pushes toward negative
		// x and asks onNextLane for the lane in the Right input direction; a right hit does the
		// opposite.
		if (frontHit)
		{			
			hitOn = true;
			hitTime = GameplayData.RaceTime;

			float valueX = (leftHit ?  -Mathf.Abs(magnitudeX) : +Mathf.Abs(magnitudeX));
			float valueZ = -Mathf.Abs(magnitudeZ);
			rb.AddForce (valueX * Vector3.right + valueZ * Vector3.forward, ForceMode.Impulse);

			Lane nextLane = onNextLane(currentLane, (leftHit ? InputAction.Right : InputAction.Left));
			StartCoroutine(hitChangeLane(nextLane));
		}
	}

	private IEnumerator hitChangeLane(Lane nextLane)
	{
		// Waits 0.2 s of scaled time, then skips the lane change if one is already under way.
		yield return new WaitForSeconds (0.2f);
		if (nextLane != null && !IsChangingLane()) forceChangeLane (nextLane);
	}

	private void updateHit()
	{
		if (hitOn && GameplayData.RaceTime > hitTime + GameplayData.HitDuration)
		{
			hitOn = false;
			EventManager.OnPlayerHitEnded ();
		}
	}

	private Vector3 getContactPoint(Vector3 contactNormal)
	{	
		// Returns the centre of the box face on the side opposite the sign of the normal's larger
		// axis: centre (0,0,0), extents (1,1,2) and normal (0,0,-1) give (0,0,2). Equal magnitudes
		// take the z test, where a zero z returns the world origin.
		if (Mathf.Abs(contactNormal.x) > Mathf.Abs(contactNormal.z))
		{	
			if (contactNormal.x > 0)
			{	
				return myCollider.bounds.center - new Vector3(myCollider.bounds.extents.x,0,0);
			}
			else if (contactNormal.x < 0)
			{	
				return myCollider.bounds.center + new Vector3(myCollider.bounds.extents.x,0,0);
			}
		}
		else
		{
			if (contactNormal.z > 0)
			{	
				return myCollider.bounds.center - new Vector3(0,0,myCollider.bounds.extents.z);
			}
			else if (contactNormal.z < 0)
			{	
				return myCollider.bounds.center + new Vector3(0,0,myCollider.bounds.extents.z);
			}
		}
		return Vector3.zero;
	}

	private void initSlipStream()
	{
		lastHitCollider = null;
		lastHitTime = 0;
		if (!GameplayData.TutorialActive)
		{
			ignoreSlipStream = false;
		}
	}

	private void updateSlipStream()
	{		
		if (slipStreamDetected ())
			onAddCombo ();
	}

	private bool slipStreamDetected()
	{
		if (ignoreSlipStream || hitOn)
			return false;

		RaycastHit hit;
		Vector3 origin = transform.position + Vector3.forward * 3 + Vector3.up * 0.5f;
		LayerMask mask = (1<<opponentLayer);
		if (Physics.Raycast (origin, Vector3.forward, out hit, GameplayData.DistSlipsteam, mask))
		{
			// Each opponent collider counts once: the combo and slipstream item fire only when the
			// ray meets a collider other than the last one recorded.
			if (hit.collider != null && lastHitCollider != hit.collider)
			{
				lastHitCollider = hit.collider;
				lastHitTime = GameplayData.RaceTime;
				EventManager.OnGetItemSlipSteam (hit.transform.GetInstanceID());
				return true;
			}
		}
		else
		{
			// After more than 2 seconds of race time with nothing ahead, the record is cleared so
			// the same opponent can count again.
			if (GameplayData.RaceTime - lastHitTime > 2)
			{
				lastHitCollider = null;
			}
		}
		return false;
	}

	private void onAddCombo()
	{
		EventManager.OnAddCombo ();
	}
}
