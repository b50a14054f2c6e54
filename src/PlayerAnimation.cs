/*
 * Base for player animation drivers. While enabled it subscribes to the race, slipstream, hit,
 * turbo, timeout, death, save-me and pause events and maps each to an abstract hook that
 * subclasses implement. Race start, race end and an aborted timeout return to running without a
 * fade, while SaveMe returns with a fade. OnDisable removes exactly the handlers OnEnable adds.
 */
using UnityEngine;

public abstract class PlayerAnimation : MonoBehaviour {

    private void OnEnable()
    {
        EventManager.EndRace += endRaceHandler;
        EventManager.StartRace += startRaceHandler;
        EventManager.EnableSlipSteam += enableSlipSteamHandler;
        EventManager.DisableSlipSteam += disableSlipSteamHandler;
        EventManager.PlayerHit += playerHitHandler;
        EventManager.PlayerHitEnded += playerHitEndedHandler;
		EventManager.EnableTurbo += enableTurboHandler;
        EventManager.DisableTurbo += disableTurboHandler;
        EventManager.RaceTimeOut += raceTimeOutHandler;
		EventManager.AbortRaceTimeOut += abortRaceTimeOutHandler;
        EventManager.RaceDead += raceDeadHandler;
        EventManager.DeadEnd += deadEndHandler;
        EventManager.SaveMe += saveMeHandler;
        EventManager.Pause += pauseHandler;
        EventManager.Resume += resumeHandler;
        // Each enable starts in the run animation without a fade.
        run(false);
    }

    private void OnDisable()
    {
        EventManager.EndRace -= endRaceHandler;
        EventManager.StartRace -= startRaceHandler;
        EventManager.EnableSlipSteam -= enableSlipSteamHandler;
        EventManager.DisableSlipSteam -= disableSlipSteamHandler;
        EventManager.PlayerHit -= playerHitHandler;
        EventManager.PlayerHitEnded -= playerHitEndedHandler;
		EventManager.EnableTurbo -= enableTurboHandler;
        EventManager.DisableTurbo -= disableTurboHandler;
        EventManager.RaceTimeOut -= raceTimeOutHandler;
		EventManager.AbortRaceTimeOut -= abortRaceTimeOutHandler;
        EventManager.RaceDead -= raceDeadHandler;
        EventManager.DeadEnd -= deadEndHandler;
        EventManager.SaveMe -= saveMeHandler;
        EventManager.Pause -= pauseHandler;
        EventManager.Resume -= resumeHandler;
    }

    protected abstract void run(bool fade);
    protected abstract void enableSlipSteam();
    protected abstract void disableSlipSteam();
    protected abstract void enableHit();
    protected abstract void disableHit();
    protected abstract void enableTurbo();
    protected abstract void disableTurbo();
    protected abstract void timeOut();
    protected abstract void dead();
    protected abstract void pause();
    protected abstract void resume();

    //-- CALLBACKS ----------------------------------------------------

    private void endRaceHandler(object sender, System.EventArgs e)
    {
        run(false);
    }

    private void startRaceHandler(object sender, StartRaceEventArgs e)
    {
        run(false);
    }

    private void enableSlipSteamHandler(object sender, System.EventArgs e)
    {
        enableSlipSteam();
    }

    private void disableSlipSteamHandler(object sender, System.EventArgs e)
    {
        disableSlipSteam();
    }

    private void playerHitHandler(object sender, PlayerHitEventArgs e)
    {
        // Only front hits play the hit animation, the same filter CameraFollow uses for its hit
        // shake.
        if (e.FrontHit)
        {
            enableHit();
        }
    }

    private void playerHitEndedHandler(object sender, System.EventArgs e)
    {
        // The end of a hit arrives as its own event; the legacy player also schedules disableHit
        // itself, and its clip checks make a second call do nothing.
        disableHit();
    }

	private void enableTurboHandler(object sender, System.EventArgs e)
    {
		enableTurbo();
    }

    private void disableTurboHandler(object sender, System.EventArgs e)
    {
        disableTurbo();
    }

    private void raceTimeOutHandler(object sender, System.EventArgs e)
    {
        timeOut();
    }

	private void abortRaceTimeOutHandler(object sender, System.EventArgs e)
    {
        run(false);
	}

    private void raceDeadHandler(object sender, System.EventArgs e)
    {
        dead();
    }

    private void deadEndHandler(object sender, System.EventArgs e)
    {
        // DeadEnd plays the death animation only when Database.LoadNoAds() returns true; RaceDead
        // always does.
        if(Database.LoadNoAds()) dead();
    }

    private void saveMeHandler(object sender, System.EventArgs e)
    {
        // SaveMe brings the player back to running with a cross-fade instead of a cut.
        run(true);
    }

    private void pauseHandler(object sender, System.EventArgs e)
    {
        // Pause and Resume are forwarded as they are; subclasses store and restore the animation
        // speed.
        pause();
    }

    private void resumeHandler(object sender, System.EventArgs e)
    {
        resume();
    }

    //-----------------------------------------------------------------
}
