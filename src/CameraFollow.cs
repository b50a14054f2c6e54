/*
 * Chase camera for the race. Each physics step it moves four values (distance behind the player,
 * height above it, field of view and pitch) one fixed increment. They go toward their speed-up
 * targets while turbo is on and not ending or a combo is running, and back toward their defaults
 * otherwise. The camera then moves toward the resulting offset from the player. A StartRace event
 * resets these values and places the camera one frame later, after which speedDeltaPos ramps the
 * position smoothing up from zero. Front hits switch the return to the AfterHit decrements. Turbo
 * start, and a front hit while turbo is off, each start a sideways shake that takes over the
 * camera's x.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class CameraFollow : MonoBehaviour 
{
    /// <summary>
    /// Per-step amounts: inc moves distToPlayer up toward distToPlayerSpeedUp, dec moves it down
    /// toward distToPlayerDefault, and the AfterHit amount replaces dec while zoomAfterHit is set;
    /// height, field of view and rotation below follow the same scheme.
    /// </summary>
    [SerializeField, Space(10)] private float incDistToPlayer = 0.05f;
    [SerializeField] private float decDistToPlayer = 0.01f;
    [SerializeField] private float decDistToPlayerAfterHit = 0.05f;
    [Header("Zoom")]
    public float distToPlayerIni;
    public float distToPlayerDefault;
    public float distToPlayerSpeedUp;

    private float distToPlayer;

    [SerializeField] private float incHeightToPlayer = 0.05f;
    [SerializeField] private float decHeightToPlayer = 0.01f;
    [SerializeField] private float decHeightToPlayerAfterHit = 0.05f;
    [Space(10)]
    public float heightToPlayerDefault;
    public float heightToPlayerSpeedUpLand;
    public float heightToPlayerSpeedUpAir;

    /// <summary>
    /// Chosen in Start from the Land or Air value; if the environment is neither, this, fovSpeedUp
    /// and decRotationAfterHit stay 0.
    /// </summary>
    private float heightToPlayerSpeedUp;
    private float heightToPlayer;

    [SerializeField] private float incFov = 0.05f;
    [SerializeField] private float decFov = 0.01f;
    [SerializeField] private float decFovAfterHit = 0.05f;
    [Space(10)]
    public float fovDefault;
    public float fovSpeedUpLand;
    public float fovSpeedUpAir;
    
    private float fovSpeedUp;
    private float fov;

    [SerializeField] private float incRotation = 0.05f;
    [SerializeField] private float decRotation = 0.01f;
    [SerializeField] private float decRotationAfterHitLand = 1f;
    [SerializeField] private float decRotationAfterHitAir = 0.8f;
    [Space(10)]
    public float rotationDefault;
    public float rotationSpeedUp;

    private float rotation;
    private float decRotationAfterHit;
    /// <summary>
    /// Set by a front hit to pick the AfterHit decrements; cleared once speed-up resumes or all
    /// four values are back at their defaults.
    /// </summary>
    private bool zoomAfterHit;

    private bool iniRace;
    /// <summary>
    /// Position smoothing factor: 0 at race start, so the camera holds where iniPos put it, then
    /// +0.2 per step. With a 0.02 s fixed step, Lerp's clamped factor reaches 1 at 50 (250 steps),
    /// after which the camera sits exactly on its target each step; iniRace ends once it reaches
    /// 100, after about 500 steps.
    /// </summary>
    private float speedDeltaPos;
    
    private Transform myTran;

    [Header("Hit")]
    [Space(10)]
    public float shakeHitMaxDisplacement;
    public float shakeHitSpeed;
    public float shakeHitDuration;
    [Header("Turbo")]
    [Space(10)]
    public float shakeTurboMaxDisplacement;
    public float shakeTurboSpeed;
    /// <summary>
    /// Active shake parameters copied in by playShake; a turbo shake has duration 0, so it lasts
    /// only while turbo is enabled.
    /// </summary>
    private float shakeMaxDisplacement;
    private float shakeSpeed;
    private float shakeDuration;
    private float shakeTime;
    private int shakeDir;
    private Vector3 shakeInitPosition;

    private Camera cam;

    #region MONOBEHAVIOUR
    /// <summary>
    /// Caches the transform and camera before subscribing; OnDisable removes the same handlers, so
    /// each enable leaves one subscription per event.
    /// </summary>
    private void OnEnable()
    {
        myTran = transform;
        cam = transform.GetComponent<Camera>();

        addListeners();
	}

    private void Start()
    {
        if (CoreConfig.Instance.gameEnvironment == GameEnvironment.Land)
        {
            heightToPlayerSpeedUp = heightToPlayerSpeedUpLand;
            fovSpeedUp = fovSpeedUpLand;
            decRotationAfterHit = decRotationAfterHitLand;
        }
        else if (CoreConfig.Instance.gameEnvironment == GameEnvironment.Air)
        {
            heightToPlayerSpeedUp = heightToPlayerSpeedUpAir;
            fovSpeedUp = fovSpeedUpAir;
            decRotationAfterHit = decRotationAfterHitAir;
        }
    }

    private void OnDisable()
    {
        removeListeners();
    }
    #endregion MONOBEHAVIOUR

    #region EVENTS
    private void addListeners()
    {
        EventManager.StartRace += startRaceHandler;
        EventManager.PlayerHit += playerHitHandler;
        EventManager.EnableTurbo += enableTurboHandler;
    }

    private void removeListeners()
    {
        EventManager.StartRace -= startRaceHandler;
        EventManager.PlayerHit -= playerHitHandler;
        EventManager.EnableTurbo -= enableTurboHandler;
    }
    #endregion EVENTS
    #region INIT
    private void initRace()
    {
        // Resets every value the zoom steps from; the shake state is left as it was.
        iniRace = true;
        zoomAfterHit = false;
        speedDeltaPos = 0;
        // POS
        distToPlayer = distToPlayerIni;
        heightToPlayer = heightToPlayerDefault;
        // FOV
        fov = fovDefault;
        // ROTATION
        rotation = rotationDefault;
        // FAR
        cam.farClipPlane = 200;
    }

    private void iniPos()
    {
        // Uses distToPlayerIni and the height initRace just reset; unlike updateCamPos it keeps
        // the player's x instead of pinning x to 0.
        myTran.position = GameplayData.Player.transform.position - Vector3.forward * distToPlayerIni + Vector3.up * heightToPlayer;
    }

    private void iniRot()
    {
        myTran.rotation = Quaternion.Euler(new Vector3(rotationDefault, 0, 0));
    }

    private void iniFov()
    {
        cam.fieldOfView = fovDefault;
    }
    #endregion INIT
	
	#region UPDATE
	/// <summary>
	/// updateZoom runs before updateCam so the camera applies this step's values; nothing moves
	/// while not playing or while paused.
	/// </summary>
	void FixedUpdate()
    {
        if (GameplayData.Playing && !GameplayData.Pause)
        {
            updateZoom();
            updateCam();
            if (iniRace) updateIniRace();
        }
	}

    private void updateIniRace()
    {
        if (speedDeltaPos < 100)
        {
            speedDeltaPos += 0.2f;
        }
        else
        {
            iniRace = false;
        }
    }

    private void updateCam()
    {
        updateCamPos();
        updateCamRot();
        updateCamFov();
    }

    private void updateCamPos()
    {
        var pos = GameplayData.Player.transform.position - Vector3.forward * distToPlayer + Vector3.up * heightToPlayer;
        pos.x = 0;
        // During a shake x becomes the camera's own x plus shakeX(), so each step pushes it
        // shakeSpeed further, scaled by the Lerp factor, in the current direction.
        if (shakeItBaby()) pos.x = myTran.position.x + shakeX();
        myTran.position = Vector3.Lerp(myTran.position, pos, speedDeltaPos * Time.fixedDeltaTime);
    }

    private void updateCamRot()
    {
        // Slerp clamps its factor, so with a 0.02 s fixed step (100 × 0.02 = 2) the target pitch
        // is applied fully each step.
        myTran.rotation = Quaternion.Slerp(myTran.rotation, Quaternion.Euler(new Vector3(rotation, 0, 0)), 100 * Time.fixedDeltaTime);
    }

    private void updateCamFov()
    {
        cam.fieldOfView = fov;
    }

    private void updateZoom()
    {
        // && binds tighter than ||, so speed-up applies when turbo is on and not ending, or
        // whenever ComboAmount is above 0.
        if (GameplayData.IsTurboEnabled && !GameplayData.IsTurboEnding || GameplayData.ComboAmount > 0)
        {
            zoomAfterHit = false;
            updateDistToPlayer(true);
            updateHeightToPlayer(true);
            updateFovValue(true);
            updateRotationValue(true);
        }
        else
        {
            updateDistToPlayer(false);
            updateHeightToPlayer(false);
            updateFovValue(false);
            updateRotationValue(false);

            // Exact float comparison holds because each update method assigns the default itself
            // once the next step would reach or pass it.
            if(isZoomDefault()) zoomAfterHit = false;
        }
    }

    private bool isZoomDefault()
    {
        return distToPlayer == distToPlayerDefault && heightToPlayer == heightToPlayerDefault && fov == fovDefault && rotation == rotationDefault;
    }

    private void updateDistToPlayer(bool speedUp)
    {
        if (speedUp)
        {
            // Stops exactly at the target: from 4.98 with inc 0.05 and target 5, 5.03 is not below
            // 5, so the value becomes 5. A value already above the target is set to it in one
            // step; the decrease branch likewise lifts a value below the default straight to it.
            if (distToPlayer + incDistToPlayer < distToPlayerSpeedUp)
            {
                distToPlayer += incDistToPlayer;
            }
            else
            {
                distToPlayer = distToPlayerSpeedUp;
            }
        }
        else
        {
            float dec = zoomAfterHit ? decDistToPlayerAfterHit : decDistToPlayer;
            if (distToPlayer - dec > distToPlayerDefault)
            {
                distToPlayer -= dec;
            }
            else
            {
                distToPlayer = distToPlayerDefault;
            }
        }
    }

    private void updateHeightToPlayer(bool speedUp)
    {
        if (speedUp)
        {
            if (heightToPlayer + incHeightToPlayer < heightToPlayerSpeedUp)
            {
                heightToPlayer += incHeightToPlayer;
            }
            else
            {
                heightToPlayer = heightToPlayerSpeedUp;
            }
        }
        else
        {
            float dec = zoomAfterHit ? decHeightToPlayerAfterHit : decHeightToPlayer;
            if (heightToPlayer - dec > heightToPlayerDefault)
            {
                heightToPlayer -= dec;
            }
            else
            {
                heightToPlayer = heightToPlayerDefault;
            }
        }
    }

    private void updateFovValue(bool speedUp)
    {
        if (speedUp)
        {
            if (fov + incFov < fovSpeedUp)
            {
                fov += incFov;
            }
            else
            {
                fov = fovSpeedUp;
            }
        }
        else
        {
            float dec = zoomAfterHit ? decFovAfterHit : decFov;
            if (fov - dec > fovDefault)
            {
                fov -= dec;
            }
            else
            {
                fov = fovDefault;
            }
        }
    }

    private void updateRotationValue(bool speedUp)
    {
        if (speedUp)
        {
            if (rotation + incRotation < rotationSpeedUp)
            {
                rotation += incRotation;
            }
            else
            {
                rotation = rotationSpeedUp;
            }
        }
        else
        {
            float dec = zoomAfterHit ? decRotationAfterHit : decRotation;
            if (rotation - dec > rotationDefault)
            {
                rotation -= dec;
            }
            else
            {
                rotation = rotationDefault;
            }
        }
    }
    #endregion UPDATE

    #region CALLBACKS
    private void startRaceHandler(object sender, StartRaceEventArgs e)
    {
        StartCoroutine(startRace());
    }

    /// <summary>
    /// Waits one frame, then resets and snaps; initRace must run before iniPos, which reads the
    /// heightToPlayer it sets.
    /// </summary>
    private IEnumerator startRace()
    {
        yield return 0;
        initRace();
        iniPos();
        iniRot();
        iniFov();
    }

    private void playerHitHandler(object sender, PlayerHitEventArgs e)
    {
        if (e.FrontHit)
        {
			zoomAfterHit = true;
            // The hit shake is skipped during turbo so it does not replace the turbo shake's
            // parameters; zoomAfterHit is still set.
            if (!shakingTurbo()) playShake(shakeHitMaxDisplacement, shakeHitSpeed, shakeHitDuration);
        }
    }

    private void enableTurboHandler(object sender, System.EventArgs e)
    {
        playShake(shakeTurboMaxDisplacement, shakeTurboSpeed);
    }
    #endregion CALLBACKS
	
	#region SHAKE
	/// <summary>
	/// Starts a shake from the camera's current position and the current level time, moving in the
	/// positive direction first. With duration 0 the time window is already over, so only
	/// shakingTurbo keeps it going.
	/// </summary>
	private void playShake(float maxDisplacement, float speed, float duration = 0)
    {
        shakeDir = 1;
        shakeInitPosition = myTran.position;
        shakeTime = Time.timeSinceLevelLoad;
        
        shakeMaxDisplacement = maxDisplacement;
        shakeSpeed = speed;
        shakeDuration = duration;
    }

    /// <summary>
    /// Ping-pong around the start x: with start 0, max 0.3 and speed 0.1 it returns +0.1 until the
    /// camera's x reaches 0.3, then −0.1 until it is at or below −0.3, and so on.
    /// </summary>
    private float shakeX()
    {
        if (shakeDir == 1)
        {
            if (myTran.position.x >= shakeInitPosition.x + shakeMaxDisplacement) shakeDir *= -1;
        }
        else
        {
            if (myTran.position.x <= shakeInitPosition.x - shakeMaxDisplacement) shakeDir *= -1;
        }

        return shakeSpeed * shakeDir;
    }

    private bool shakeItBaby()
    {
        return shakingHit() || shakingTurbo();
    }

    private bool shakingHit()
    {
        return (Time.timeSinceLevelLoad < shakeTime + shakeDuration);
    }

    private bool shakingTurbo()
    {
        return GameplayData.IsTurboEnabled;
    }
    #endregion SHAKE
}
