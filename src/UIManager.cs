/*
 * Drives the game's NGUI screens from EventManager events. Awake registers this object as the
 * static Instance, activates every panel, subscribes all handlers and starts WaitLoading, which
 * holds the load screen until loading is complete and then shows the selection panel. Start asks
 * the native bridge which social apps are installed, applies day or night styling and sets a fixed
 * button layout. The handlers then switch panels, show floating bonus labels, run countdowns and
 * toggle tutorial hints, mostly by rewinding and replaying tween components. Other scripts call
 * the public Open and Close methods and read Loading, DeadDuration and the flags through Instance,
 * and OnDestroy removes every subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    #region Inspector

    /// <summary>
    /// Top-level screens. showAllPanels and hideAllPanels toggle all six together, and each Open
    /// method builds its screen on top of that.
    /// </summary>
    [Header("Panels", order = 1)]
    [Space(10, order = 0)]
    public GameObject panelLoad;

    public GameObject panelSelect;

    public GameObject panelOptions;

    public GameObject panelGameplay;

    public GameObject panelScore;

    public GameObject panelSaveMe;

    [Header("Selection", order = 1)]
    [Space(10, order = 0)]
    public GameObject bttOptions;

    public GameObject bttCrossPromotion;

    public GameObject bttGift;
    public GameObject iconGiftGoogle;

    public GameObject bttFacebook;

    public GameObject bttTwitter;

    public GameObject bttGoogle;

    public GameObject bttUnlockAll;

    public GameObject bttNoAds;

    /// <summary>
    /// Shown over a focused player who is still locked. Its TweenScale stays rewound and disabled
    /// until an unlock replays it.
    /// </summary>
    public GameObject iconLock;

    /// <summary>
    /// Active only while an unlock animation plays. Any focus change hides it again.
    /// </summary>
    public GameObject iconLockShinning;

    public GameObject backOptions;

    /// <summary>
    /// This backdrop and backLock are shown only in night mode, set by initDaytime.
    /// </summary>
    public GameObject backScore;

    public GameObject backLock;

    [Header("Options", order = 1)]
    [Space(10, order = 0)]
    public GameObject bttSound;

    public GameObject bttLeaderboard;

    public GameObject bttRateUs;

    public GameObject bttRestore;

    [Header("Gameplay", order = 1)]
    [Space(10, order = 0)]
    public GameObject turboBar;

    public GameObject leftArrow;

    public GameObject rightArrow;

    public GameObject leftArrowHighlight;

    public GameObject rightArrowHighlight;

    public GameObject leftHand;

    public GameObject rightHand;

    public GameObject groupDistance;

    public GameObject groupCombo;

    public GameObject groupTurbos;

    public GameObject groupTime;

    public GameObject score;

    /// <summary>
    /// Its UILabel and TweenScale are reused by cowntDownUI for each number and for the closing
    /// GO!.
    /// </summary>
    public GameObject cowntDown;

    public GameObject background;

    /// <summary>
    /// A single floating label shared by the explosion, combo and turbo bonuses. It needs
    /// TweenColor, TweenPosition and TweenScale components on the same object.
    /// </summary>
    public UILabel addScore;

    /// <summary>
    /// Active only in night mode.
    /// </summary>
    public GameObject[] shadows;

    [Header("Fade", order = 1)]
    [Space(10, order = 0)]
    public UISprite fadeSprite;

    [Header("Score", order = 1)]
    [Space(10, order = 0)]
    public GameObject newHighScore;

    public TweenColor titleTC;

    public TweenColor line1TC;

    public TweenColor line2TC;

    /// <summary>
    /// Its alpha becomes 0.5 by day and 1 by night. The RGB values are left as authored.
    /// </summary>
    public UITexture backResults;

    [Header("Tweens", order = 1)]
    [Space(10, order = 0)]

    public TweenPosition addScoreTweenPos;

    /// <summary>
    /// Disabled in Awake, rebased after loading, and replayed each time the score panel opens.
    /// </summary>
    public TweenPosition[] scoreTweenPos;

    /// <summary>
    /// These arrays and the colour arrays below are all replayed on each matching left or right
    /// input.
    /// </summary>
    public TweenScale[] leftArrowsTweenScale;
    public TweenScale[] rightArrowsTweenScale;
	
	public TweenColor[] leftArrowsTweenColor;
    public TweenColor[] rightArrowsTweenColor;
	
    #endregion

    #region Getter & Setter

    /// <summary>
    /// Progress from the last Loading event. WaitLoading waits for it to reach 1, and
    /// UILoadingBarPanel sizes its bar from it.
    /// </summary>
    public float Loading
    {
        get { return loading; }
    }

    /// <summary>
    /// CowntDown value from the last RaceDead event, stored before the save-me panel opens.
    /// </summary>
    public float DeadDuration
    {
        get { return deadDuration; }
    }

    /// <summary>
    /// The PauseSaveMeTimer event only ever sets this to true. Nothing in this class clears it.
    /// </summary>
    public bool PauseSaveMeTimer
    {
        get { return pauseSaveMeTimer; }
        set { pauseSaveMeTimer = value; }
    }

    /// <summary>
    /// Stays false until the bridge answers the package check issued in Start. This applies to the
    /// Twitter and Google flags below as well.
    /// </summary>
    public bool FacebookInstalled
    {
        get { return facebookInstalled; }
        set { facebookInstalled = value; }
    }

    public bool TwitterInstalled
    {
        get { return twitterInstalled; }
        set { twitterInstalled = value; }
    }

    public bool GoogleInstalled
    {
        get { return googleInstalled; }
        set { googleInstalled = value; }
    }

    public bool SocialNetworkReward
    {
        get { return socialNetworkReward; }
        set { socialNetworkReward = value; }
    }

    #endregion

    #region Private

    private float loading;
    private float deadDuration;

    private bool pauseSaveMeTimer = false;

    private bool facebookInstalled = false;
    private bool twitterInstalled = false;
    private bool googleInstalled = false;

    private bool socialNetworkReward = false;

    /// <summary>
    /// Latest step from StartTutorialStep. StartTutorialState events reuse it, so a step event has
    /// to arrive before the state events that belong to it.
    /// </summary>
    private Tutorial.TutorialStep tutorialStep;

    /// <summary>
    /// Package names sent to the bridge. checkPackageInstalled matches replies against these exact
    /// strings.
    /// </summary>
    private string facebookPackage = "com.facebook.katana";
    private string twitterPackage = "com.twitter.android";
    private string googlePlusPackage = "com.google.android.apps.plus";

    #endregion


    #region Singleton

    /// <summary>
    /// Assigned in Awake with no check for an existing instance, so the last UIManager to wake is
    /// the one every caller reaches.
    /// </summary>
    public static UIManager Instance;

    #endregion


    #region Other components

    private float anchorLeftSoundIOSFree = 0.05372617f;
    private float anchorRightSoundIOSFree = 0.2686309f;

    private float anchorLeftLeaderboardIOSFree = 0.2720971f;
    private float anchorRightLeaderboardIOSFree = 0.4870017f;

    private float anchorLeftRateUsIOSFree = 0.4922010f;
    private float anchorRightRateUsIOSFree = 0.7071057f;

    /// <summary>
    /// Relative anchor positions, as fractions across each button's anchor target. initPlatform
    /// applies them to the sound, leaderboard and rate-us buttons.
    /// </summary>
    private float anchorLeftSoundIOSFullAndroid = 0.1590663f;
    private float anchorRightSoundIOSFullAndroid = 0.3599386f;

    private float anchorLeftLeaderboardIOSFullAndroid = 0.3986855f;
    private float anchorRightLeaderboardIOSFullAndroid = 0.604656f;

    private float anchorLeftRateUsIOSFullAndroid = 0.6362653f;
    private float anchorRightRateUsIOSFullAndroid = 0.8412161f;

    #endregion




    #region Unity callbacks

    /// <summary>
    /// The score position tweens are disabled before the panels are activated so that they do not
    /// start on activation. Listeners are attached before WaitLoading starts polling the loading
    /// value.
    /// </summary>
    void Awake()
    {
        Instance = this;

        fadeSprite.gameObject.SetActive(false);
        turboBar.SetActive(false);

        disableTweens();
        showAllPanels();
        addListeners();

        // Keeps the load screen up until loading is done, then opens the selection panel.
        StartCoroutine(WaitLoading());
    }

    /// <summary>
    /// Runs after every Awake in the scene. initPlatform applies fixed visibility to several
    /// buttons on each launch.
    /// </summary>
    void Start()
    {
        enableSocialNetworks();
        initDaytime();
        initPlatform();
    }

    void OnDestroy()
    {
        removeListeners();
        // This bridge subscription is made in enableSocialNetworks rather than addListeners, so it
        // is removed here separately.
        AlleTro.Bridge.OnPackageInstalled -= checkPackageInstalled;
    }

    #endregion

    #region EventHandlers

    /// <summary>
    /// Each subscription here has a matching removal in removeListeners. A new event must be added
    /// to both, or OnDestroy leaves a handler bound to a destroyed object.
    /// </summary>
    void addListeners()
    {
        EventManager.Loading += loadingHandler;
        EventManager.SelectToPlay += selectToPlayHandler;
        EventManager.StartRace += startRaceHandler;
        EventManager.RaceDead += raceDeadHandler;
        EventManager.EndRace += endRaceHandler;
        EventManager.EnableTurbo += enableTurboHandler;
        EventManager.DisableTurbo += disableTurboHandler;
        EventManager.StartTutorialStep += startTutorialStepHandler;
        EventManager.StartTutorialState += startTutorialStateHandler;
        EventManager.EndTutorial += endTutorialHandler;
        EventManager.TutorialCowntDown += tutorialCowntDownHandler;
        EventManager.PlayerInputKey += playerInputKeyHandler;
        EventManager.DeadEnd += deadEndHandler;
        EventManager.UnSuspend += unSuspendHandler;
        EventManager.AddExplosionMeters += addExplosionMetersHandler;
        EventManager.AddComboMeters += addComboMetersHandler;
        EventManager.AddTurboMeters += addTurboMetersHandler;
        EventManager.UnlockPlayer += unlockPlayerHandler;
        EventManager.UnlockAll += unlockAllHandler;
        EventManager.NoAds += noAdsHandler;
        EventManager.EnableSlipSteam += enableSlipSteamHandler;
        EventManager.DisableSlipSteam += disableSlipSteamHandler;
        EventManager.FocusPlayer += onFocusPlayerHandler;
        EventManager.PauseSaveMeTimer += pauseSaveMeTimerHandler;
    }

    void removeListeners()
    {
        EventManager.Loading -= loadingHandler;
        EventManager.SelectToPlay -= selectToPlayHandler;
        EventManager.StartRace -= startRaceHandler;
        EventManager.RaceDead -= raceDeadHandler;
        EventManager.EndRace -= endRaceHandler;
        EventManager.EnableTurbo -= enableTurboHandler;
        EventManager.DisableTurbo -= disableTurboHandler;
        EventManager.StartTutorialStep -= startTutorialStepHandler;
        EventManager.StartTutorialState -= startTutorialStateHandler;
        EventManager.EndTutorial -= endTutorialHandler;
        EventManager.TutorialCowntDown -= tutorialCowntDownHandler;
        EventManager.PlayerInputKey -= playerInputKeyHandler;
        EventManager.DeadEnd -= deadEndHandler;
        EventManager.UnSuspend -= unSuspendHandler;
        EventManager.AddExplosionMeters -= addExplosionMetersHandler;
        EventManager.AddComboMeters -= addComboMetersHandler;
        EventManager.AddTurboMeters -= addTurboMetersHandler;
        EventManager.UnlockPlayer -= unlockPlayerHandler;
        EventManager.UnlockAll -= unlockAllHandler;
        EventManager.NoAds -= noAdsHandler;
        EventManager.EnableSlipSteam -= enableSlipSteamHandler;
        EventManager.DisableSlipSteam -= disableSlipSteamHandler;
        EventManager.FocusPlayer -= onFocusPlayerHandler;
        EventManager.PauseSaveMeTimer -= pauseSaveMeTimerHandler;
    }


    void pauseSaveMeTimerHandler(object sender, EventArgs e)
    {
        PauseSaveMeTimer = true;
    }

    /// <summary>
    /// Shows the lock when the focused player is neither unlocked individually nor covered by
    /// unlock-all. The scale tween is rewound and disabled so the icon sits still until
    /// unlockPlayerHandler replays it.
    /// </summary>
    void onFocusPlayerHandler(object sender, FocusPlayerEventArgs e)
    {
        if (Database.LoadUnlockPlayer(e.FocusedPlayer) || Database.LoadUnlockAll())
        {
            iconLock.SetActive(false);
        }
        else
        {
            this.iconLock.SetActive(true);
            this.iconLock.GetComponent<TweenScale>().ResetToBeginning();
            this.iconLock.GetComponent<TweenScale>().enabled = false;
        }

        // The shine belongs to a single unlock animation, so it is cleared on any focus change,
        // locked or not.
        iconLockShinning.SetActive(false);
    }

    void enableSlipSteamHandler(object sender, EventArgs e)
    {
        groupCombo.SetActive(true);
    }

    void disableSlipSteamHandler(object sender, EventArgs e)
    {
        groupCombo.SetActive(false);
    }

    /// <summary>
    /// The explosion, combo and turbo handlers share this label. Each one rewrites the text and
    /// restarts all three tweens from the beginning, so a new bonus cuts off the one before it. For
    /// example, Score 50 shows "+50", or "COMBO +50" for a combo.
    /// </summary>
    void addExplosionMetersHandler(object sender, AddExplosionMetersEventArgs e)
    {
        addScore.text = "+" + e.Score;

        addScore.GetComponent<TweenColor>().ResetToBeginning();
        addScore.GetComponent<TweenColor>().PlayForward();

        addScore.GetComponent<TweenPosition>().ResetToBeginning();
        addScore.GetComponent<TweenPosition>().PlayForward();

        addScore.GetComponent<TweenScale>().ResetToBeginning();
        addScore.GetComponent<TweenScale>().PlayForward();
    }

    void addComboMetersHandler(object sender, AddComboMetersEventArgs e)
    {
        addScore.text = "COMBO +" + e.Score;

        addScore.GetComponent<TweenColor>().ResetToBeginning();
        addScore.GetComponent<TweenColor>().PlayForward();

        addScore.GetComponent<TweenPosition>().ResetToBeginning();
        addScore.GetComponent<TweenPosition>().PlayForward();

        addScore.GetComponent<TweenScale>().ResetToBeginning();
        addScore.GetComponent<TweenScale>().PlayForward();
    }

    void addTurboMetersHandler(object sender, AddTurboMetersEventArgs e)
    {
        addScore.text = "+" + e.Score;

        addScore.GetComponent<TweenColor>().ResetToBeginning();
        addScore.GetComponent<TweenColor>().PlayForward();

        addScore.GetComponent<TweenPosition>().ResetToBeginning();
        addScore.GetComponent<TweenPosition>().PlayForward();

        addScore.GetComponent<TweenScale>().ResetToBeginning();
        addScore.GetComponent<TweenScale>().PlayForward();
    }

    void unSuspendHandler(object sender, EventArgs e)
    {
        // Resuming shows 2 and then 1 for a second each, then GO! for a second; see cowntDownUI.
        StartCoroutine(cowntDownUI(2));
    }

    void startRaceHandler(object sender, StartRaceEventArgs e)
    {
        // The gameplay panel replaces every other panel, and the turbo bar starts hidden in each
        // race.
        OpenPanelGameplay();
        turboBar.SetActive(false);
    }

    void endRaceHandler(object sender, EventArgs e)
    {
        turboBar.SetActive(false);
    }

    void deadEndHandler(object sender, EventArgs e)
    {
        OpenPanelScore();
    }

    void raceDeadHandler(object sender, RaceDeadEventArgs e)
    {
        // The countdown is kept for DeadDuration before the save-me panel opens 0.3 s later. The
        // gameplay panel stays active underneath it.
        deadDuration = e.CowntDown;

        StartCoroutine(OpenPanelSaveMeDelayed());
    }

    void selectToPlayHandler(object sender, SelectToPlayEventArgs e)
    {
        // WaitTime is how long the overlay keeps fading in before it starts fading out.
        StartCoroutine(fade(e.WaitTime));
    }

    void loadingHandler(object sender, LoadingEventArgs e)
    {
        loading = e.Progress;
    }

    void enableTurboHandler(object sender, EventArgs e)
    {
        turboBar.SetActive(true);
        // The combo group is hidden while turbo runs. In this class only the EnableSlipSteam event
        // shows it again.
        groupCombo.SetActive(false);
    }

    void disableTurboHandler(object sender, EventArgs e)
    {
        turboBar.SetActive(false);
    }

    void startTutorialStepHandler(object sender, StartTutorialStepEventArgs e)
    {
        tutorialStep = e.Step;
    }

    void startTutorialStateHandler(object sender, StartTutorialStateEventArgs e)
    {
        // Pairs the stored step with the incoming state. A state that arrives before any step
        // event uses the default enum value.
        setTutorialUI(tutorialStep, e.State);
    }

    void tutorialCowntDownHandler(object sender, TutorialCowntDownEventArgs e)
    {
        StartCoroutine(cowntDownUI(e.CowntDown));
    }

    void endTutorialHandler(object sender, EventArgs e)
    {
        endTutorialUI();
    }

    void playerInputKeyHandler(object sender, PlayerInputKeyEventArgs e)
    {
        // Replays every scale and colour tween on the pressed side. Input actions other than Left
        // and Right change nothing.
        if (e.InputAction == InputAction.Left)
        {
            for (int i = 0; i < leftArrowsTweenScale.Length; i++)
            {
                leftArrowsTweenScale[i].ResetToBeginning();
                leftArrowsTweenScale[i].PlayForward();
            }

            for (int i = 0; i < leftArrowsTweenColor.Length; i++)
            {
                leftArrowsTweenColor[i].ResetToBeginning();
                leftArrowsTweenColor[i].PlayForward();
            }
        }
        else if (e.InputAction == InputAction.Right)
        {
            for (int i = 0; i < rightArrowsTweenScale.Length; i++)
            {
                rightArrowsTweenScale[i].ResetToBeginning();
                rightArrowsTweenScale[i].PlayForward();
            }

            for (int i = 0; i < rightArrowsTweenColor.Length; i++)
            {
                rightArrowsTweenColor[i].ResetToBeginning();
                rightArrowsTweenColor[i].PlayForward();
            }
        }
    }

    void unlockPlayerHandler(object sender, UnlockPlayerEventArgs e)
    {
        // The unlock-all check runs in a coroutine that waits a frame. The lock-icon and shine
        // animations start immediately.
        StartCoroutine(updateBttUnlockAll());

        iconLock.GetComponent<TweenScale>().enabled = true;
        iconLock.GetComponent<TweenScale>().ResetToBeginning();
        iconLock.GetComponent<TweenScale>().PlayForward();

        iconLockShinning.SetActive(true);
        iconLockShinning.GetComponent<TweenScale>().ResetToBeginning();
        iconLockShinning.GetComponent<TweenScale>().PlayForward();
    }

    /// <summary>
    /// Hides unlock-all only once every player is owned. The query runs one frame after the unlock
    /// event.
    /// </summary>
    IEnumerator updateBttUnlockAll()
    {
        yield return null;
        if (Database.AllPlayersBought())
        {
            bttUnlockAll.SetActive(false);
        }
    }

    void unlockAllHandler(object sender, EventArgs e)
    {
        // Unlocking everything removes both the lock and the option to buy everything.
        iconLock.SetActive(false);
        bttUnlockAll.SetActive(false);
    }

    void noAdsHandler(object sender, EventArgs e)
    {
        bttNoAds.SetActive(false);
    }

    #endregion

    #region Privates

    /// <summary>
    /// Called from Awake so that every panel starts active. OpenPanelSelect later hides all but the
    /// selection panel.
    /// </summary>
    void showAllPanels()
    {
        panelLoad.SetActive(true);
        panelSelect.SetActive(true);
        panelOptions.SetActive(true);
        panelGameplay.SetActive(true);
        panelScore.SetActive(true);
        panelSaveMe.SetActive(true);
    }

    void hideAllPanels()
    {
        panelLoad.SetActive(false);
        panelSelect.SetActive(false);
        panelOptions.SetActive(false);
        panelGameplay.SetActive(false);
        panelScore.SetActive(false);
        panelSaveMe.SetActive(false);
    }

    /// <summary>
    /// Applies a single fixed layout: the gift, no-ads, unlock-all and restore buttons are hidden,
    /// and the social and cross-promotion buttons are shown. The three option buttons move to the
    /// FullAndroid anchor set.
    /// </summary>
    void initPlatform()
    {
        iconGiftGoogle.SetActive(true);
        bttCrossPromotion.SetActive(true);
        bttGift.SetActive(false);
        bttFacebook.SetActive(true);
        bttTwitter.SetActive(true);
        bttNoAds.SetActive(false);
        bttUnlockAll.SetActive(false);
        bttRestore.SetActive(false);
        bttGoogle.SetActive(true);

        #region IOS_Full and Android_Full

        bttSound.GetComponent<UISprite>().leftAnchor.relative = anchorLeftSoundIOSFullAndroid;
        bttSound.GetComponent<UISprite>().rightAnchor.relative = anchorRightSoundIOSFullAndroid;

        bttLeaderboard.GetComponent<UISprite>().leftAnchor.relative = anchorLeftLeaderboardIOSFullAndroid;
        bttLeaderboard.GetComponent<UISprite>().rightAnchor.relative = anchorRightLeaderboardIOSFullAndroid;

        bttRateUs.GetComponent<UISprite>().leftAnchor.relative = anchorLeftRateUsIOSFullAndroid;
        bttRateUs.GetComponent<UISprite>().rightAnchor.relative = anchorRightRateUsIOSFullAndroid;

        // The options backdrop's right edge is tied to the Facebook button. Set(0, -55) puts that
        // edge 55 units left of the button's left side.
        backOptions.GetComponent<UISprite>().rightAnchor.target = bttFacebook.transform;
        backOptions.GetComponent<UISprite>().rightAnchor.Set(0, -55);

        #endregion
    }

    void initDaytime()
    {
        // Any GameDaytime value other than Day or Night leaves shadows, backdrops and alpha
        // exactly as authored.
        if (CoreConfig.Instance.gameDaytime == GameDaytime.Day)
        {
            for (int i = 0; i < this.shadows.Length; i++)
            {
                this.shadows[i].SetActive(false);
            }

            backScore.SetActive(false);

            backLock.SetActive(false);

            // Rebuilding the Color keeps the texture's RGB and changes only its alpha.
            backResults.color = new Color(backResults.color.r, backResults.color.g, backResults.color.b, 0.5f);
        }
        else if (CoreConfig.Instance.gameDaytime == GameDaytime.Night)
        {
            for (int i = 0; i < this.shadows.Length; i++)
            {
                this.shadows[i].SetActive(true);
            }

            backScore.SetActive(true);

            backLock.SetActive(true);

            backResults.color = new Color(backResults.color.r, backResults.color.g, backResults.color.b, 1f);
        }
    }

    IEnumerator WaitLoading()
    {
        bool loadAnalytics = false;

        // Exits only when loading has reached 1 and at least 2 s of game time have passed. If
        // loading completes at 0.5 s, the load screen still stays until 2 s.
        while (loading < 1 || Time.time < 2)
        {
            yield return null;

            // Analytics are sent once, on the first frame after 1 s. The install event goes only
            // on first install, and the load event is tagged Start_ftue until the tutorial is
            // done.
            if (!loadAnalytics && Time.time > 1)
            {
                loadAnalytics = true;

                if (Database.IsFirstInstalation())
                {
                    AlleTro.Bridge.logEventGoogleAnalytics("Install", "_", "_");

                    Database.FirstInstalationDone();
                }

                AlleTro.Bridge.logScreenGoogleAnalytics("Loading");
                AlleTro.Bridge.logEventGoogleAnalytics("LoadScreen", "_", Database.LoadTutorialDone() ? "_" : "Start_ftue");
            }
        }
        // One extra frame passes after the loop before the end of loading is announced.
        yield return null;

        EventManager.OnLoadingEnded();

        AlleTro.Bridge.logScreenGoogleAnalytics("MainMenu_Player01");

        // The tweens are rebased from the objects' current local positions before the selection
        // panel opens.
        initTweens();
        OpenPanelSelect();
    }

    /// <summary>
    /// Hides every panel, including options and score, and then shows only the selection panel. The
    /// unlock-all and no-ads buttons are only ever hidden here, never re-shown.
    /// </summary>
    public void OpenPanelSelect()
    {
        AlleTro.Bridge.logEventGoogleAnalytics("MainMenu", "Start", Database.LoadTutorialDone() ? "Start" : "Start_ftue");

        hideAllPanels();
        iconLock.SetActive(false);
        panelSelect.SetActive(true);

        // Unlock-all is hidden once every player has been bought individually or bought as a set.
        if (Database.AllPlayersBought() || Database.LoadUnlockAll())
        {
            bttUnlockAll.SetActive(false);
        }

        if (Database.LoadNoAds())
        {
            bttNoAds.SetActive(false);
        }

        CrossPromotion.Instance.ShowCrossPromotion();
    }

    public void ClosePanelSelect()
    {
        panelSelect.SetActive(false);
    }

    /// <summary>
    /// activeSelf reflects only this object's own flag, not whether a parent is inactive.
    /// </summary>
    public bool IsPanelSelect()
    {
        return panelSelect.activeSelf;
    }

    public void OpenPanelOptions()
    {
        AlleTro.Bridge.logScreenGoogleAnalytics("Options");

        panelOptions.SetActive(true);
    }

    public void ClosePanelOptions()
    {
        panelOptions.SetActive(false);
    }

    public void OpenPanelGameplay()
    {
        AlleTro.Bridge.logScreenGoogleAnalytics("Gameplay");

        hideAllPanels();
        panelGameplay.SetActive(true);

        leftArrowHighlight.SetActive(false);
        rightArrowHighlight.SetActive(false);
        leftHand.SetActive(false);
        rightHand.SetActive(false);
        cowntDown.SetActive(false);
        background.SetActive(false);
    }

    public void ClosePanelGameplay()
    {
        panelGameplay.SetActive(false);
    }

    /// <summary>
    /// The delay uses scaled time, so it stretches or stalls with Time.timeScale.
    /// </summary>
    public IEnumerator OpenPanelSaveMeDelayed()
    {
        yield return new WaitForSeconds(0.3f);

        OpenPanelSaveMe();
    }

    public void OpenPanelSaveMe()
    {
        AlleTro.Bridge.logScreenGoogleAnalytics("SaveMe");

        panelSaveMe.SetActive(true);
    }

    public void ClosePanelSaveMe()
    {
        panelSaveMe.SetActive(false);
    }

    /// <summary>
    /// Closes only the gameplay and save-me panels, leaving the others as they are, before the
    /// score panel is shown.
    /// </summary>
    public void OpenPanelScore()
    {
        AlleTro.Bridge.logScreenGoogleAnalytics("Score");

        ClosePanelGameplay();
        ClosePanelSaveMe();

        panelScore.SetActive(true);

        // A tie counts as a new high score. For example, 1200 meters against a stored 1200 shows
        // the badge.
        if (GameplayData.TotalMeters >= Database.LoadHighscore())
        {
            newHighScore.SetActive(true);
        }
        else
        {
            newHighScore.SetActive(false);
        }

        playTweenPosition(scoreTweenPos);

        titleTC.ResetToBeginning();
        titleTC.PlayForward();

        line1TC.ResetToBeginning();
        line1TC.PlayForward();

        line2TC.ResetToBeginning();
        line2TC.PlayForward();
    }

    /// <summary>
    /// Alpha rises by 0.015 per frame until the deadline and then falls by 0.01 per frame, so
    /// timing depends on frame rate. At 60 fps the fade-in takes 67 frames (about 1.1 s) and a full
    /// fade-out takes 100 frames (about 1.7 s).
    /// </summary>
    IEnumerator fade(float fadeOutDuration)
    {
        float fadeOutT = Time.time + fadeOutDuration;

        // The overlay always restarts from transparent, even if an earlier fade left it partly
        // visible.
        fadeSprite.color = new Color(fadeSprite.color.r, fadeSprite.color.g, fadeSprite.color.b, 0);
        fadeSprite.gameObject.SetActive(true);

        while (Time.time < fadeOutT)
        {
            if (fadeSprite.color.a < 1)
            {
                fadeSprite.color = new Color(fadeSprite.color.r, fadeSprite.color.g, fadeSprite.color.b, fadeSprite.color.a + 0.015f);
            }

            yield return null;
        }

        // Fading out starts from whatever alpha was reached. A short wait that left 0.3 takes 30
        // frames to clear.
        while (fadeSprite.color.a > 0)
        {
            fadeSprite.color = new Color(fadeSprite.color.r, fadeSprite.color.g, fadeSprite.color.b, fadeSprite.color.a - 0.01f);

            yield return null;
        }

        fadeSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// In the Out state every step hides the arrows, highlights, hands and dim background.
    /// Otherwise Left and Right show only their own side, the slipstream steps show both sides, and
    /// Turbo shows both arrows with no hands, highlights or background. Steps not listed here
    /// change nothing.
    /// </summary>
    void setTutorialUI(Tutorial.TutorialStep step, Tutorial.TutorialState state)
    {
        if (step == Tutorial.TutorialStep.Left)
        {
            // The Left step hides the distance, turbo, score and time HUD. endTutorialUI restores
            // all of these except the turbos.
            groupDistance.SetActive(false);
            groupTurbos.SetActive(false);
            score.SetActive(false);
            groupTime.SetActive(false);

            if (state == Tutorial.TutorialState.Out)
            {
                leftArrow.SetActive(false);
                rightArrow.SetActive(false);

                leftArrowHighlight.SetActive(false);
                rightArrowHighlight.SetActive(false);

                leftHand.SetActive(false);
                rightHand.SetActive(false);

                background.SetActive(false);
            }
            else
            {
                leftArrow.SetActive(true);
                rightArrow.SetActive(false);

                leftArrowHighlight.SetActive(true);
                rightArrowHighlight.SetActive(false);

                leftHand.SetActive(true);
                rightHand.SetActive(false);

                leftHand.GetComponent<TweenScale>().ResetToBeginning();
                leftHand.GetComponent<TweenScale>().PlayForward();

                leftArrowHighlight.GetComponent<TweenColor>().ResetToBeginning();
                leftArrowHighlight.GetComponent<TweenColor>().PlayForward();

                background.SetActive(true);
            }
        }
        else if (step == Tutorial.TutorialStep.Right)
        {
            if (state == Tutorial.TutorialState.Out)
            {
                leftArrow.SetActive(false);
                rightArrow.SetActive(false);

                leftArrowHighlight.SetActive(false);
                rightArrowHighlight.SetActive(false);

                leftHand.SetActive(false);
                rightHand.SetActive(false);

                background.SetActive(false);
            }
            else
            {
                leftArrow.SetActive(false);
                rightArrow.SetActive(true);

                leftArrowHighlight.SetActive(false);
                rightArrowHighlight.SetActive(true);

                leftHand.SetActive(false);
                rightHand.SetActive(true);

                rightHand.GetComponent<TweenScale>().ResetToBeginning();
                rightHand.GetComponent<TweenScale>().PlayForward();

                rightArrowHighlight.GetComponent<TweenColor>().ResetToBeginning();
                rightArrowHighlight.GetComponent<TweenColor>().PlayForward();

                background.SetActive(true);
            }
        }
        else if (step == Tutorial.TutorialStep.SlipStream1 || step == Tutorial.TutorialStep.SlipStream2)
        {
            if (state == Tutorial.TutorialState.Out)
            {
                leftArrow.SetActive(false);
                rightArrow.SetActive(false);

                leftArrowHighlight.SetActive(false);
                rightArrowHighlight.SetActive(false);

                leftHand.SetActive(false);
                rightHand.SetActive(false);

                background.SetActive(false);
            }
            else
            {
                leftArrow.SetActive(true);
                rightArrow.SetActive(true);

                leftArrowHighlight.SetActive(true);
                rightArrowHighlight.SetActive(true);

                leftHand.SetActive(true);
                rightHand.SetActive(true);

                leftHand.GetComponent<TweenScale>().ResetToBeginning();
                leftHand.GetComponent<TweenScale>().PlayForward();

                rightHand.GetComponent<TweenScale>().ResetToBeginning();
                rightHand.GetComponent<TweenScale>().PlayForward();

                leftArrowHighlight.GetComponent<TweenColor>().ResetToBeginning();
                leftArrowHighlight.GetComponent<TweenColor>().PlayForward();

                rightArrowHighlight.GetComponent<TweenColor>().ResetToBeginning();
                rightArrowHighlight.GetComponent<TweenColor>().PlayForward();

                background.SetActive(true);
            }
        }
        else if (step == Tutorial.TutorialStep.Turbo)
        {
            // The turbo group comes back on entering the Turbo step, in either state.
            groupTurbos.SetActive(true);

            if (state == Tutorial.TutorialState.Out)
            {
                leftArrow.SetActive(false);
                rightArrow.SetActive(false);

                leftArrowHighlight.SetActive(false);
                rightArrowHighlight.SetActive(false);

                leftHand.SetActive(false);
                rightHand.SetActive(false);

                background.SetActive(false);
            }
            else
            {
                leftArrow.SetActive(true);
                rightArrow.SetActive(true);

                leftArrowHighlight.SetActive(false);
                rightArrowHighlight.SetActive(false);

                leftHand.SetActive(false);
                rightHand.SetActive(false);

                background.SetActive(false);
            }

        }
    }

    /// <summary>
    /// Restores the HUD hidden during the Left step. groupTurbos is shown by the Turbo step
    /// instead.
    /// </summary>
    void endTutorialUI()
    {
        score.SetActive(true);

        groupDistance.SetActive(true);
        groupTime.SetActive(true);
    }

    /// <summary>
    /// Starts one frame late, then counts down once per second with a pop tween each tick, shows
    /// GO! for a second and hides. A start of 2.5 shows 2.5, 1.5 and 0.5, and a count of 0 or below
    /// goes straight to GO!.
    /// </summary>
    IEnumerator cowntDownUI(float count)
    {
        yield return null;

        UILabel label = cowntDown.GetComponent<UILabel>();
        TweenScale tween = cowntDown.GetComponent<TweenScale>();

        label.text = count.ToString();

        cowntDown.SetActive(true);

        tween.ResetToBeginning();
        tween.PlayForward();

        while (count > 0)
        {
            yield return new WaitForSeconds(1);

            // When the count reaches 0 or below, its text is replaced by GO! in the same frame, so
            // that value is never drawn.
            count--;

            label.text = count.ToString();

            tween.ResetToBeginning();
            tween.PlayForward();
        }

        label.text = "GO!";

        tween.ResetToBeginning();
        tween.PlayForward();

        yield return new WaitForSeconds(1);
        cowntDown.SetActive(false);
    }

    void playTweenPosition(TweenPosition[] tweens)
    {
        for (int i = 0; i < tweens.Length; i++)
        {
            tweens[i].ResetToBeginning();
            tweens[i].PlayForward();
        }
    }

    private void playTweenScales(TweenScale[] tweens)
    {
        for (int i = 0; i < tweens.Length; i++)
        {
            tweens[i].ResetToBeginning();
            tweens[i].PlayForward();
        }
    }

    /// <summary>
    /// Keeps the score panel's position tweens from playing until initTweens has rebased them.
    /// </summary>
    void disableTweens()
    {
        for (int i = 0; i < scoreTweenPos.Length; i++)
        {
            scoreTweenPos[i].enabled = false;
        }
    }

    /// <summary>
    /// Anchors every score tween and the bonus label tween so that they finish at each object's
    /// placed position.
    /// </summary>
    void initTweens()
    {
        for (int i = 0; i < scoreTweenPos.Length; i++)
        {
            initTweenTo(scoreTweenPos[i]);
        }

        initTweenTo(addScoreTweenPos);
    }

    /// <summary>
    /// Moves from to the current local position and shifts to by the same offset, keeping the
    /// authored displacement. For example, from (0,0) and to (0,100), with the object at (50,20),
    /// become from (50,20) and to (50,120).
    /// </summary>
    void initTweenFrom(TweenPosition tween)
    {
        Vector3 diffTween = tween.from;

        tween.from = tween.transform.localPosition;

        tween.to += (tween.from - diffTween);
    }

    /// <summary>
    /// Mirror of initTweenFrom. For example, from (0,-200) and to (0,0), with the object at
    /// (30,40), become to (30,40) and from (30,-160), so the tween ends where the object was
    /// placed.
    /// </summary>
    void initTweenTo(TweenPosition tween)
    {
        Vector3 diffTween = tween.to;

        tween.to = tween.transform.localPosition;

        tween.from += (tween.to - diffTween);
    }

    // CHECK IF SOCIAL NETOWRKS ARE INSTALLED ON THE DEVICE
    void enableSocialNetworks()
    {
        // The reply handler is attached before the three checks are issued. Each reply arrives as
        // a package name with a bool.
        AlleTro.Bridge.addEventListener(AlleTro.Bridge.PackageInstalled);
        AlleTro.Bridge.OnPackageInstalled += checkPackageInstalled;

        AlleTro.Bridge.CheckIsPackageInstalled(facebookPackage);

        AlleTro.Bridge.CheckIsPackageInstalled(twitterPackage);

        AlleTro.Bridge.CheckIsPackageInstalled(googlePlusPackage);
    }

    /// <summary>
    /// Replies for any other package name are ignored, and a repeated reply overwrites the earlier
    /// result.
    /// </summary>
    void checkPackageInstalled(String packageName, bool result)
    {
        if (packageName == facebookPackage)
        {
            facebookInstalled = result;
        }
        else if (packageName == twitterPackage)
        {
            twitterInstalled = result;
        }
        else if (packageName == googlePlusPackage)
        {
            googleInstalled = result;
        }
    }

    #endregion
}
