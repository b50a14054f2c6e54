/*
 * Drives an opponent through the legacy Animation component with the Run and Hit clips;
 * currentAnim holds the clip whose speed pause and resume act on.
 */
using UnityEngine;

public class OpponentLegacyAnimation : OpponentAnimation
{
	public Animation anim;

    private string currentAnim = string.Empty;
    private float resumeSpeed = 1;

    protected override void run(bool fade)
    {
        if (anim != null)
        {
            if (!anim.IsPlaying("Run"))
            {
                currentAnim = "Run";
                if (fade) anim.CrossFade(currentAnim);
                else anim.Play(currentAnim);
            }
        }
    }
    
    protected override void enableHit()
    {
        if (anim != null)
        {
            if (!anim.IsPlaying("Hit"))
            {
                currentAnim = "Hit";
                // Schedules the return to Run after one play of Hit; disableHit only cross-fades
                // if Hit is still playing and Run is not.
                Invoke("disableHit", anim.GetClip(currentAnim).length);
                anim.Play(currentAnim);
            }
        }
    }

    protected override void disableHit()
    {
        if (anim != null)
        {
            if (!anim.IsPlaying("Run") && anim.IsPlaying("Hit"))
            {
                currentAnim = "Run";
                anim.CrossFade(currentAnim);
            }
        }
    }

    protected override void pause()
    {
        if (anim != null)
        {
            // Saves the clip's speed before zeroing it, so resume restores that value.
            resumeSpeed = anim[currentAnim].speed;
            anim[currentAnim].speed = 0;
        }
    }

    protected override void resume()
    {
        if (anim != null)
        {
            anim[currentAnim].speed = resumeSpeed;
        }
    }
}
