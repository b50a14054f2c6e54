/*
 * Abstract rigidbody racer that moves forward while steering between five fixed lanes. Subclasses
 * call updateForward and updateLane in a physics step to fill one velocity-change vector: z pushes
 * toward targetSpeed, and x steers toward newLane while damping sideways speed. A lane change is
 * pending while newLane differs from currentLane, and updateLane adopts newLane once the body is
 * close enough. Neighbouring lanes are asked for through an EventManager event rather than worked
 * out here.
 */
using UnityEngine;

public abstract class Character : MonoBehaviour
{
	protected Lane currentLane;
	protected Lane newLane;
	protected Rigidbody rb;
	protected bool running;
	protected float targetSpeed; // m/s

	protected float draftSpeedInc = 100f; // m/s
	protected float accelFw; // m*s^2
	protected float accelBw; // m*s^2
	protected float accelChangeLaneX; // m*s^2
	protected float accelChangeLaneEndX; // m*s^2
	protected float accelChangeLaneFactorZ = 0.2f;

	/// <summary>
	/// deltaNearLane marks where steering switches to the gentler end acceleration and where
	/// changeLane accepts a new target mid-change; deltaOnLane is the distance at which the target
	/// lane counts as reached.
	/// </summary>
	protected float deltaNearLane = 0.5f; // m
	protected float deltaOnLane = 0.2f; // m
	/// <summary>
	/// Sideways damping: each step removes velocity.x * gripLane * fixedDeltaTime, e.g. 16 * 0.02 =
	/// 32% of lateral speed at a 0.02 s step.
	/// </summary>
	protected float gripLane = 16f;
	protected float gripDeadX = 5f;
	protected float gripDeadZ = 1.5f;

	protected float gripPauseX = 15f;
	protected float gripPauseZ = 4f;

	protected float rotCoef;

	/// <summary>
	/// Together with timeIgnoreCollisionRepeated, these let subclasses skip a repeated contact from
	/// the same object within 0.1 s.
	/// </summary>
	protected float lastCollisionTime;
	protected GameObject lastCollisionObj;
	protected float timeIgnoreCollisionRepeated = 0.1f;

	public Lane CurrentLane
	{
		get{ return currentLane; }
	}
	
	public Lane NewLane
	{
		get{ return newLane; }
	}

	protected Vector3 pauseVelocity;
	protected Vector3 pauseAngularVelocity;

	/// <summary>
	/// A null result from EventManager.OnNextLane gives null, so callers must check before using
	/// the lane.
	/// </summary>
	protected Lane onNextLane(Lane current, InputAction action)
	{
		NextLaneEventArgs e = EventManager.OnNextLane(current, action);
		return (e != null) ? e.NewLane : null;
	}
	
	/// <summary>
	/// Lanes are compared left to right with a strict &lt;, so a tie keeps the left one: x = 1.75
	/// is 1.75 m from both Middle and MiddleRight and returns Middle.
	/// </summary>
	protected Lane closestLane()
	{
		Lane min = Lane.Left;
		float minDist = Mathf.Abs(rb.position.x - Lane.Left.Pos);
		
		if(Mathf.Abs(rb.position.x - Lane.MiddleLeft.Pos) < minDist)
		{
			minDist = Mathf.Abs(rb.position.x - Lane.MiddleLeft.Pos);
			min = Lane.MiddleLeft;
		}
		
		if(Mathf.Abs(rb.position.x - Lane.Middle.Pos) < minDist)
		{
			minDist = Mathf.Abs(rb.position.x - Lane.Middle.Pos);
			min = Lane.Middle;
		}
		
		if(Mathf.Abs(rb.position.x - Lane.MiddleRight.Pos) < minDist)
		{
			minDist = Mathf.Abs(rb.position.x - Lane.MiddleRight.Pos);
			min = Lane.MiddleRight;
		}
		
		if(Mathf.Abs(rb.position.x - Lane.Right.Pos) < minDist)
		{
			minDist = Mathf.Abs(rb.position.x - Lane.Right.Pos);
			min = Lane.Right;
		}
		
		return min;
	}

	/// <summary>
	/// Sets the target directly, without the mid-change check in changeLane.
	/// </summary>
	protected void forceChangeLane(Lane lane)
	{
		newLane = lane;
	}
	
	protected void changeLane(Lane lane)
	{
		float deltaX = newLane.Pos - rb.position.x;
		
		// A new target is taken only when no change is pending or the body is within deltaNearLane
		// of the current target. For a target at 3.5, x = 3.2 (0.3 off) is accepted, but x = 2
		// (1.5 off) drops the request. newLane must already be set.
		if(!IsChangingLane() || (IsChangingLane() && ((deltaX >= 0f && deltaX <= deltaNearLane) || (deltaX <= 0f && deltaX >= -deltaNearLane))))
		{
			newLane = lane;
		}
	}

	public bool IsChangingLane()
	{
		return (newLane != currentLane);
	}
	
	protected bool isChangingToLeft()
	{
		return (IsChangingLane() && newLane.Pos < currentLane.Pos);
	}

	protected bool isChangingToRight()
	{
		return (IsChangingLane() && newLane.Pos > currentLane.Pos);
	}
	
	/// <summary>
	/// Branches run from nearest to farthest. Within deltaOnLane the lane is adopted and steering
	/// stops. Beyond deltaNearLane full accelChangeLaneX applies, e.g. 200 * 0.02 = 4 m/s per step.
	/// In between, accelChangeLaneEndX applies. At exactly ±deltaOnLane no branch matches, and
	/// force.x keeps its incoming value. Friction is applied in every case.
	/// </summary>
	protected void updateLane(ref Vector3 force)
	{
		float deltaX = newLane.Pos - rb.position.x;
		bool onLane = Mathf.Abs(deltaX) < deltaOnLane;
		
		if(onLane)
		{
			currentLane = newLane;
			force.x = 0;
		}
		else if(deltaX > deltaNearLane)
		{
			force.x = accelChangeLaneX * Time.fixedDeltaTime;
		}
		else if(deltaX < -deltaNearLane)
		{
			force.x = -accelChangeLaneX * Time.fixedDeltaTime;
		}
		else if(deltaX > deltaOnLane) // Arriving Lane
		{
			force.x = accelChangeLaneEndX * Time.fixedDeltaTime;
		}
		else if(deltaX < -deltaOnLane) // Arriving Lane
		{
			force.x = -accelChangeLaneEndX * Time.fixedDeltaTime;
		}
		
		// Friction
		force.x -= rb.velocity.x * gripLane * Time.fixedDeltaTime;
	}
	
	/// <summary>
	/// At or below targetSpeed the body accelerates, at 20% strength while changing lanes. At 1 m/s
	/// or more over the target, accelBw is added unchanged, so it brakes only if negative. Between
	/// the two, force.z is left alone.
	/// </summary>
	protected void updateForward(ref Vector3 force)
	{
		if(rb.velocity.z <= targetSpeed)
		{
			float f = (IsChangingLane()) ? accelChangeLaneFactorZ : 1f;
			force.z = accelFw * f * Time.fixedDeltaTime;
		}
		else if(rb.velocity.z >= (targetSpeed + 1))
		{
			force.z = accelBw * Time.fixedDeltaTime;
		}	
	}
	
	public abstract void StartRunningHandler(object sender, System.EventArgs e);
	public abstract void EndRunningHandler(object sender, System.EventArgs e);
	
	/// <summary>
	/// Opponent calls updateTargetSpeed and then updateKinematics on each running physics step.
	/// </summary>
	protected abstract void initSpeed();
	protected abstract void updateTargetSpeed();
	protected abstract void updateKinematics();
}
