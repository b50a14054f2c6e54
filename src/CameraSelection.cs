/*
 * Camera for the off-game selection screen. It follows the focused player's selection object, but
 * only after loading has ended, while off-game, and once a target is set. begin sets the start
 * rotation and, a frame later, the start offset, and enters Beginning. Each frame the camera then
 * lerps toward target plus posFromPlayer, and within 1 unit it switches to Selecting, where
 * distZoom sways it along its forward axis. StartRace makes it Inactive, EndRace runs begin again
 * and SelectToPlay enters Ending; in those states it keeps following with the last distZoom.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class CameraSelection : MonoBehaviour 
{
    private enum CamState
    {
        Inactive,
        Beginning,
        Selecting,
        Ending
    }

    private Vector3 iniPosFromPlayer;
    public Vector3 iniRotation;

    [Header("Game Environment - Land")]
    public Vector3 iniPosFromPlayerLand;
    public Vector3 posFromPlayerLand;
    public Vector3 rotationLand;
    [Header("Game Environment - Air")]
    public Vector3 iniPosFromPlayerAir;
    public Vector3 posFromPlayerAir;
    public Vector3 rotationAir;
    
    private Vector3 posFromPlayer;
    private Vector3 rotation;
    private CamState camState;
    private Transform myTran;
    private Transform target;
    private Camera myCam;
    /// <summary>
    /// Offset along the camera's forward axis; in Selecting it moves by zoomInc per frame between
    /// −maxDistZoom and +maxDistZoom, so going from 0 to 1 takes about 334 frames.
    /// </summary>
    private float distZoom;
    private bool closer;
    private bool loadingEnded;
    /// <summary>
    /// Lerp and Slerp rate per second: held at 1 in Beginning, otherwise raised 0.1 per frame to a
    /// cap of 5, which takes about 40 frames.
    /// </summary>
    private float speed = 1.0f;
    private float maxDistZoom = 1.0f;
    private float zoomInc = 0.003f;

    #region MONOBEHAVIOUR
    /// <summary>
    /// Start runs after OnEnable, so the listeners are already in place; the transform and camera
    /// must be cached before begin uses them.
    /// </summary>
    private void Start()
    {
        myTran = transform;
        myCam = transform.GetComponent<Camera>();
        init();
        begin();
    }

    private void OnEnable()
    {
        addListeners();
    }

    private void OnDisable()
    {
        removeListeners();
    }
    #endregion MONOBEHAVIOUR

    #region EVENTS
    private void addListeners()
    {
        EventManager.FocusPlayer += focusPlayerHandler;
        EventManager.SelectToPlay += selectToPlayHandler;
        EventManager.StartRace += startRaceHandler;
        EventManager.EndRace += endRaceHandler;
        EventManager.LoadingEnded += loadingEndedHandler;
    }

    private void removeListeners()
    {
        EventManager.FocusPlayer -= focusPlayerHandler;
        EventManager.SelectToPlay -= selectToPlayHandler;
        EventManager.StartRace -= startRaceHandler;
        EventManager.EndRace -= endRaceHandler;
        EventManager.LoadingEnded -= loadingEndedHandler;
    }
    #endregion EVENTS

    #region FUNCTIONS
    private void init()
    {
        if (CoreConfig.Instance.gameEnvironment == GameEnvironment.Land)
        {
            iniPosFromPlayer = iniPosFromPlayerLand;
            posFromPlayer = posFromPlayerLand;
            rotation = rotationLand;
        }
        else if (CoreConfig.Instance.gameEnvironment == GameEnvironment.Air)
        {
            iniPosFromPlayer = iniPosFromPlayerAir;
            posFromPlayer = posFromPlayerAir;
            rotation = rotationAir;
        }
    }

    private void begin()
    {
        setBeginningState();
        StartCoroutine(setPosIni());
        setRotIni();
        setFar();
    }

    /// <summary>
    /// Waits one frame before reading target, which is assigned in focusPlayerHandler.
    /// </summary>
    private IEnumerator setPosIni()
    {
        yield return 0;
        myTran.position = target.transform.position + iniPosFromPlayer;
    }

    private void setRotIni()
    {
        myTran.rotation = Quaternion.Euler(iniRotation);
    }

    private void setFar()
    {
        myCam.farClipPlane = 300;
    }

    private void setBeginningState()
    {
        camState = CamState.Beginning;
    }

    /// <summary>
    /// Each entry into Selecting restarts the sway from 0, moving closer first.
    /// </summary>
    private void setSelectingState()
    {
        distZoom = 0;
        closer = true;            
        camState = CamState.Selecting;
    }

    private void setEndingState()
    {
        camState = CamState.Ending;
    }

    private void setInactiveState()
    {
        camState = CamState.Inactive;
    }
    #endregion FUNCTIONS

    #region UPDATE
    private void Update()
    {
        if (loadingEnded && GameplayData.Offgame && target != null)
        {
            updateStates();
            updateSpeed();
            updatePos();
            updateRot();
        }
    }

    private void updateStates()
    {
		if (camState == CamState.Beginning)
        {
            updateIniState();
        }
        else if (camState == CamState.Selecting)
        {
            updateSelectingState();
        }
    }

    private void updateIniState()
    {
		// The 1-unit check measures only to target plus posFromPlayer and leaves distZoom out.
		if (Vector3.Distance(myTran.position, target.transform.position + posFromPlayer) <= 1.0f) setSelectingState();
    }

    private void updateSelectingState()
    {
        if (closer)
        {
            distZoom += zoomInc;
            if (distZoom >= maxDistZoom) closer = false;
        }
        else
        {
            distZoom -= zoomInc;
            if (distZoom <= -maxDistZoom) closer = true;
        }
    }

    private void updateSpeed()
    {
        if (camState == CamState.Beginning)
            speed = 1.0f;
        else
        {
            float inc = 0.1f;
            if (speed + inc < 5.0f) speed += inc;
            else speed = 5.0f;
        }
    }

    private void updatePos()
    {
        // Lerp by speed × deltaTime closes a fixed share of the gap each frame, about 1.7% at
        // speed 1 and 60 fps, so the approach slows as it nears.
        myTran.position = Vector3.Lerp(myTran.position, target.transform.position + posFromPlayer + distZoom * myTran.forward, speed * Time.deltaTime);
    }

    private void updateRot()
    {
        myTran.rotation = Quaternion.Slerp(myTran.rotation, Quaternion.Euler(rotation), speed * Time.deltaTime);
    }
    #endregion UPDATE

    #region CALLBACKS
    private void focusPlayerHandler(object sender, FocusPlayerEventArgs e)
    {
        // Refocusing while already Selecting keeps the current drift phase, and Beginning goes on
        // until the camera is near. From any other state the drift restarts at 0.
        if (camState != CamState.Selecting && camState != CamState.Beginning) setSelectingState();

        // Switching target keeps the current state, so in Beginning the 1-unit check then measures
        // to the new player.
        target = CoreConfig.Instance.players[e.FocusedPlayer].playerSelection.transform;
    }
    
    private void startRaceHandler(object sender, StartRaceEventArgs e)
    {   
        setInactiveState();
    }
    
    private void endRaceHandler(object sender, System.EventArgs e)
    {
        // After a race the camera starts over from the start offset in Beginning.
        begin();
    }

    private void selectToPlayHandler(object sender, SelectToPlayEventArgs e)
    {
        setEndingState();
    }

    private void loadingEndedHandler(object sender, System.EventArgs e)
    {
        loadingEnded = true;
    }
    #endregion CALLBACKS
}
