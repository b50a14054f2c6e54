/*
 * Drives a Mecanim Animator from PlayerAnimation hooks, keeping one of its bool parameters set at
 * a time. Each state change stops any slow-motion coroutine, clears the bool recorded in
 * lastCondition, then sets the new bool and records it. A hit returns to run after the hit state's
 * length, time-out starts a slowdown, and pause and resume freeze and restore the Animator speed.
 * Every hook does nothing when anim is null.
 */
using UnityEngine;
using System.Collections;

public class PlayerMecanimAnimation : PlayerAnimation
{
	public Animator anim;

	private const string runCondition = "run";
	private const string slipSteamCondition = "slipSteam";
	private const string hitCondition = "hit";
	private const string turboCondition = "turbo";
	private const string timeOutCondition = "timeOut";
	private const string deadCondition = "dead";

	/// <summary>
	/// Empty means no bool of this class is currently set.
	/// </summary>
	private string lastCondition = string.Empty;

	/// <summary>
	/// Only timeOut assigns this, so resetSlowMotion restores speed 1 only after a time-out
	/// slowdown.
	/// </summary>
	private Coroutine coroutine;
	private float resumeSpeed = 1f;

	#region Coroutines
	/// <summary>
	/// Subtracts deltaSpeed every frame until speed is at or below endSpeed. While speed is 0
	/// (paused), the loop keeps waiting without subtracting. From 3 to 0.5 in steps of 0.02 this
	/// takes about 125 frames.
	/// </summary>
	private IEnumerator slowMotion(float iniSpeed, float endSpeed, float deltaSpeed)
	{
		anim.speed = iniSpeed;
		
		while(anim.speed > endSpeed || anim.speed == 0)
		{
			if(anim.speed != 0) anim.speed -= deltaSpeed;	
			
			yield return 0;
		}
	}
	#endregion

	private void setLastCondition(string condition)
	{
		lastCondition = condition;
	}

	private void resetCondition()
	{
		if(lastCondition != string.Empty)
		{
			anim.SetBool(lastCondition, false);
			lastCondition = string.Empty;
		}
	}

	private void resetSlowMotion()
	{
		if(coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
			
			anim.speed = 1f;
		}	
	}

	#region Animations
	protected override void run(bool fade)
	{
		if(anim != null)
		{
			resetSlowMotion();
			resetCondition();
			
			anim.SetBool(runCondition, true);
			setLastCondition(runCondition);
		}
	}
	
	protected override void enableSlipSteam()
	{
		if(anim != null)
		{
			resetSlowMotion();
			resetCondition();
			
			anim.SetBool(slipSteamCondition, true);
			setLastCondition(slipSteamCondition);
		}
	}
	
	protected override void disableSlipSteam()
	{
		// This hook, enableHit and disableHit act only while the gameplay state is Racing.
		if(anim != null && GameplayData.GameplayState == Gameplay.State.Racing)
		{
			resetSlowMotion();
			resetCondition();
			
			anim.SetBool(runCondition, true);
			setLastCondition(runCondition);
		}
	}
	
	protected override void enableHit()
	{
		if(anim != null && GameplayData.GameplayState == Gameplay.State.Racing)
		{
			resetSlowMotion();
			resetCondition();
			
			anim.SetBool(hitCondition, true);
			setLastCondition(hitCondition);
			
			StartCoroutine(disableHitAfterHitState());
		}
	}

	private IEnumerator disableHitAfterHitState()
	{
		// The hit bool takes effect at the Animator's next update, so the hit state is read a frame later.
		yield return 0;
		// During a transition the incoming state's length is used, otherwise the current state's.
		// disableHit is then invoked by name after that many seconds.
		Invoke("disableHit", anim.IsInTransition(0) ? anim.GetNextAnimatorStateInfo(0).length : anim.GetCurrentAnimatorStateInfo(0).length);
	}
	
	protected override void disableHit()
	{
		if(anim != null && GameplayData.GameplayState == Gameplay.State.Racing)
		{
			resetSlowMotion();
			resetCondition();
			
			anim.SetBool(runCondition, true);
			setLastCondition(runCondition);
		}
	}
	
	protected override void enableTurbo()
	{
		if(anim != null)
		{
			resetSlowMotion();
			resetCondition();
			
			anim.SetBool(turboCondition, true);
			setLastCondition(turboCondition);
		}
	}
	
	protected override void disableTurbo()
	{
		if(anim != null)
		{
			resetSlowMotion();
			resetCondition();
			
			anim.SetBool(runCondition, true);
			setLastCondition(runCondition);
		}
	}
	
	protected override void timeOut()
	{
		if(anim != null)
		{
			resetSlowMotion();
			resetCondition();
			
			anim.SetBool(timeOutCondition, true);
			setLastCondition(timeOutCondition);

			// The handle is kept so the next state change can stop the slowdown and reset speed to
			// 1.
			coroutine = StartCoroutine(slowMotion(3f, 0.5f, 0.02f));
		}
	}
	
	protected override void dead()
	{
		if(anim != null)
		{
			resetSlowMotion();
			resetCondition();
			
			anim.SetBool(deadCondition, true);
			setLastCondition(deadCondition);
		}
	}

	protected override void pause()
	{
		if(anim != null)
		{
			// The saved speed may be a slow-motion value, and resume restores it exactly. Speed 0
			// also keeps slowMotion waiting.
			resumeSpeed = anim.speed;	
			anim.speed = 0;
		}
	}

	protected override void resume()
	{
		if(anim != null)
		{
			anim.speed = resumeSpeed;
		}
	}
	#endregion
}
