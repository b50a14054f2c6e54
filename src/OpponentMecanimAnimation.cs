/*
 * Drives an opponent through an Animator using the bool parameters run and hit, keeping at most
 * one of them true: each switch clears the last one set before setting the new one. Pausing zeroes
 * Animator.speed and resuming restores the saved value.
 */
using UnityEngine;

public class OpponentMecanimAnimation : OpponentAnimation 
{
    private const string runCondition = "run";
    private const string hitCondition = "hit";

	public Animator anim;

    private string lastCondition = string.Empty;
    private float resumeSpeed = 1;

    private void setLastCondition(string condition)
    {
        lastCondition = condition;
    }

    private void resetCondition()
    {
        // Empty means no bool has been set yet, so there is nothing to clear.
        if (lastCondition != string.Empty)
        {
            anim.SetBool(lastCondition, false);
            lastCondition = string.Empty;
        }
    }

    protected override void run(bool fade)
    {
        if (anim != null)
        {
            resetCondition();
            anim.SetBool(runCondition, true);
			setLastCondition(runCondition);
        }
    }

    protected override void enableHit()
    {
        if (anim != null)
        {
            resetCondition();
            anim.SetBool(hitCondition, true);
            setLastCondition(hitCondition);
            StartCoroutine(disableHitAfterHitState());
        }
    }

    private System.Collections.IEnumerator disableHitAfterHitState()
    {
        // The hit bool takes effect only on the next Animator update, so the hit state is read a frame later.
        yield return 0;
        // While a transition is under way the current state is still the old one, so the length of
        // the state being entered is used as the delay before returning to run.
        Invoke("disableHit", anim.IsInTransition(0) ? anim.GetNextAnimatorStateInfo(0).length : anim.GetCurrentAnimatorStateInfo(0).length);
    }

    protected override void disableHit()
    {
        if (anim != null)
        {
            resetCondition();
            anim.SetBool(runCondition, true);
            setLastCondition(runCondition);
        }
    }

    protected override void pause()
    {
        if (anim != null)
        {
            resumeSpeed = anim.speed;
            anim.speed = 0;
        }
    }

    protected override void resume()
    {
        if (anim != null)
        {
            anim.speed = resumeSpeed;
        }
    }
}
