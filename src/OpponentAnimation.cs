/*
 * Base for opponent animation drivers. While enabled it subscribes to opponent-hit, pause and
 * resume events and forwards them to the abstract hooks, and each enable starts the run animation
 * without a fade.
 */
using UnityEngine;

public abstract class OpponentAnimation : MonoBehaviour
{
    private void OnEnable()
    {
        EventManager.OpponentHit += opponentHitHandler;
        EventManager.Pause += pauseHandler;
        EventManager.Resume += resumeHandler;
        run(false);
    }

    private void OnDisable()
    {
        EventManager.OpponentHit -= opponentHitHandler;
        EventManager.Pause -= pauseHandler;
        EventManager.Resume -= resumeHandler;
    }

    //-- CALLBACKS ----------------------------------------------------
    private void opponentHitHandler(object sender, OpponentHitEventArgs e)
    {
        if (e.BackHit)
        {
            // Only back hits on this object trigger the hit, matched by comparing transform
            // instance IDs.
            if (e.MyTransform.GetInstanceID() == transform.GetInstanceID()) enableHit();
        }
    }

    private void pauseHandler(object sender, System.EventArgs e)
    {
        pause();
    }

    private void resumeHandler(object sender, System.EventArgs e)
    {
        resume();
    }
    //-----------------------------------------------------------------

    protected abstract void run(bool fade);
    protected abstract void enableHit();
    protected abstract void disableHit();
    protected abstract void pause();
    protected abstract void resume();
}
