/*
 * Drives the player through the legacy Animation clips Run, SlipSteam, Hit, Turbo, TimeOut and
 * Dead. Every switch calls resetSlowMotion first, then sets currentAnim and plays or cross-fades
 * that clip. Enable methods do nothing if their clip is already playing. The disable methods
 * return to Run only while the clip being left is playing and Run is not. Hit, and leaving
 * slipstream or hit, also require the Racing state.
 */
using UnityEngine;
using System.Collections;

public class PlayerLegacyAnimation : PlayerAnimation {
	public Animation anim;
	/// <summary>
	/// Handle of the slow-motion coroutine started by timeOut; it stays set after the loop ends
	/// until resetSlowMotion clears it.
	/// </summary>
	private Coroutine coroutine;
    private string currentAnim = string.Empty;
    private float resumeSpeed = 1;

	protected override void run(bool fade)
    {
        if (anim != null)
        {
            if (!anim.IsPlaying("Run"))
            {
                resetSlowMotion();
                currentAnim = "Run";
                if (fade) anim.CrossFade(currentAnim);
                else anim.Play(currentAnim);
            }
        }
    }

    //-- SLOW MOTION ----------------------------------------------
    private IEnumerator slowMotion(float iniSpeed, float endSpeed, float deltaSpeed)
    {
        // Lowers the current clip's speed once per frame until it is at or below endSpeed. For 3,
        // 0.5 and 0.02 that takes 125 frames. While pause holds the speed at 0, the loop waits.
        anim[currentAnim].speed = iniSpeed;
        while(anim[currentAnim].speed > endSpeed || anim[currentAnim].speed == 0)
        {
            if (anim[currentAnim].speed != 0) anim[currentAnim].speed -= deltaSpeed;
            yield return 0;
        }
    }

    private void resetSlowMotion()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
            // Runs before currentAnim changes, so it restores speed 1 on the clip that was slowed.
            anim[currentAnim].speed = 1f;
        }
    }
    //-----------------------------------------------------------

    protected override void enableSlipSteam()
    {
        if (anim != null)
        {
            if (!anim.IsPlaying("SlipSteam"))
            {
				resetSlowMotion();
                currentAnim = "SlipSteam";
				anim.CrossFade(currentAnim);
            }
        }
    }

    protected override void disableSlipSteam()
    {
        if (anim != null)
        {
            // Hack!!
            if (!anim.IsPlaying("Run") && anim.IsPlaying("SlipSteam") && GameplayData.GameplayState == Gameplay.State.Racing)
            {
				resetSlowMotion();
                currentAnim = "Run";
                anim.CrossFade(currentAnim);
            }
        }
    }

    protected override void enableHit()
    {
        if (anim != null)
        {
            if (!anim.IsPlaying("Hit") && GameplayData.GameplayState == Gameplay.State.Racing)
            {
                resetSlowMotion();
                currentAnim = "Hit";
                // disableHit runs after one play of Hit; since it rechecks the clips and the
                // state, it has nothing to do if a PlayerHitEnded call already returned to Run.
                Invoke("disableHit", anim.GetClip(currentAnim).length);
                anim.Play(currentAnim);
            }
        }
    }

    protected override void disableHit()
    {
        if (anim != null)
        {
            if (!anim.IsPlaying("Run") && anim.IsPlaying("Hit") && GameplayData.GameplayState == Gameplay.State.Racing)
            {
				resetSlowMotion();
                currentAnim = "Run";
                anim.CrossFade(currentAnim);
            }
        }
    }

    protected override void enableTurbo()
    {
        if (anim != null)
        {
            if (!anim.IsPlaying("Turbo"))
            {
				resetSlowMotion();
                currentAnim = "Turbo";
                anim.CrossFade(currentAnim);
                // Set after the cross-fade, so Turbo plays at double speed each time it starts.
                anim[currentAnim].speed = 2f;
            }
        }
    }

    protected override void disableTurbo()
    {
        if (anim != null)
        {
            // Hack!!
            if (!anim.IsPlaying("Run") && anim.IsPlaying("Turbo"))
            {
				resetSlowMotion();
                currentAnim = "Run";
                anim.CrossFade(currentAnim);
            }
        }
    }

    protected override void timeOut()
    {
        if (anim != null)
        {
            if (!anim.IsPlaying("TimeOut"))
            {
				resetSlowMotion();
                currentAnim = "TimeOut";
                anim.CrossFade(currentAnim);
                // Slow motion starts the clip at 3 times normal speed and lowers it to 0.5.
                coroutine = StartCoroutine(slowMotion(3f, 0.5f, 0.02f));
            }
        }
    }

    protected override void dead()
    {
        if (anim != null)
        {
            if (!anim.IsPlaying("Dead"))
            {
				resetSlowMotion();
                currentAnim = "Dead";
                anim.CrossFade(currentAnim);
            }
        }
    }

    protected override void pause()
    {
        if (anim != null)
        {
            // Saves the current clip's speed, which may be partway through slow motion; the
            // slowMotion loop waits while it is 0 and continues from the restored value.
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
