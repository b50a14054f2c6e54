/*
 * Plays and stops the scene's audio sources in response to static EventManager events. Handlers
 * subscribe in OnEnable and unsubscribe in OnDisable. Engine-like loops (idle, slipsteam, turbo,
 * end race, front hit) share one slot: playExclusive stops those sources before starting the next
 * one. The shared fields raceTimeOut and playerHitTime gate delayed coroutines, so a late idle or
 * turbo sound cannot replace the end-race or hit sound. Every start goes through play(), which
 * checks the stored sound setting.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class SoundManager : MonoBehaviour
{
	public AudioSource			startRace;
	public AudioSource			bttStartRace;
	public AudioSource			idle;
	public AudioSource			endRace;
	public AudioSource			startSlipsteam;
	public AudioSource			idleSlipsteam;
	public AudioSource			startTurbo;
	public AudioSource			idleTurbo;
	public AudioSource			idleTurbo2;
	public AudioSource			endTurbo;
	public AudioSource			hitFront;
	public AudioSource			hitSide;
	public AudioSource			hitPlayerFront;
	public AudioSource[]		explosion;
	public AudioSource			music;
	public AudioSource			checkpoint;
	public AudioSource			item;
	public AudioSource			countDown;
	public AudioSource			score;
	public AudioSource			buy;
	public AudioSource			combo;
	public AudioSource			resultText1;
	public AudioSource			resultText2;
	public AudioSource			resultText3;
	public AudioSource			resultText4;
	public AudioSource			resultText5;
	public AudioSource			saveMe;

	
	/// <summary>
	/// Inspector volume of idle, read once in initVolumes; fades ramp up to this value because they
	/// overwrite idle.volume while running. Stays 0 if idle is null.
	/// </summary>
	private float				idleVolume;
	/// <summary>
	/// Set by RaceTimeOut and cleared by StartRace, AbortRaceTimeOut and SaveMe; while true,
	/// delayed sounds and the return to idle are skipped so endRace keeps playing.
	/// </summary>
	private bool				raceTimeOut;
	/// <summary>
	/// Coroutines started for the result sounds, kept so endRaceHandler can cancel those that have
	/// not played yet.
	/// </summary>
	private List<Coroutine>		scoreCoroutines = new List<Coroutine>();
	/// <summary>
	/// Together with opponentHitTime, a second side hit on the same opponent within 0.1 s plays no
	/// new sound.
	/// </summary>
	private Transform			hitTransform;
	private float				opponentHitTime;		// prevents playing hit sound immediately after previous hit sound; needs special thouching as "hitSound.isPlaying" with delay does not work (source is deleted before sound is finished)
	private float				playerHitTime;			// prevents playing fanfares and start race sounds after hit sound
	/// <summary>
	/// Latest progress from the Loading event; purchase sounds play only once it reaches 1.
	/// </summary>
	private float				loading = 0f;


	
	/// <summary>
	/// initVolumes runs before updateAudioListener, which may start music.
	/// </summary>
	void OnEnable()
	{
		addListeners();
		initVolumes();
		updateAudioListener();
	}


	/// <summary>
	/// The events are static, so without unsubscribing they would keep calling into a disabled or
	/// destroyed component.
	/// </summary>
	void OnDisable()
	{
		removeListeners();
	}

	private void initVolumes()
	{
		if (idle != null)
		{
			idleVolume = idle.volume;
		}
	}

	void addListeners()
	{
		EventManager.SelectToPlay   		+= selectToPlayHandler;
		EventManager.StartRace				+= startRaceHandler;
		EventManager.EndRace				+= endRaceHandler;
		EventManager.RaceTimeOut			+= raceTimeOutHandler;
		EventManager.AbortRaceTimeOut		+= abortRaceTimeOutHandler;
		EventManager.SaveMe					+= saveMeHandler;
		EventManager.EnableSlipSteam		+= enableSlipsteamHandler;
		EventManager.DisableSlipSteam		+= disableSlipsteamHandler;
		EventManager.EnableTurbo			+= enableTurboHandler;
		EventManager.DisableTurbo			+= disableTurboHandler;
		EventManager.PlayerHit				+= playerHitHandler;
		EventManager.OpponentHit			+= opponentHitHandler;		
		EventManager.OpponentExplosion		+= opponentExplosionHandler;	
		EventManager.SwitchSound			+= switchSoundHandler;	
		EventManager.CheckpointCrossing		+= checkpointCrossingHandler;
		EventManager.TakeTurbo				+= takeTurboHandler;	
		EventManager.TutorialCowntDown		+= tutorialCowntDownHandler;
		EventManager.RaceDead				+= raceDeadHandler;
		EventManager.EndScoreCounting		+= endScoreCountingHandler;
		EventManager.DeadEnd				+= deadTimeExceededHandler;
		EventManager.UnSuspend				+= unSuspendHandler;
		EventManager.UnlockPlayer			+= unlockPlayerHandler;
		EventManager.UnlockAll				+= unlockAllHandler;
		EventManager.NoAds					+= noAdsHandler;
		EventManager.Loading				+= loadingHandler;
		EventManager.AddCombo				+= addComboHandler;
		EventManager.PauseAudioListener		+= pauseAudioListenerHandler;
		EventManager.UnpauseAudioListener	+= unpauseAudioListenerHandler;
	}

	void removeListeners()
	{
		EventManager.SelectToPlay			-= selectToPlayHandler;
		EventManager.StartRace				-= startRaceHandler;
		EventManager.EndRace				-= endRaceHandler;
		EventManager.RaceTimeOut			-= raceTimeOutHandler;
		EventManager.AbortRaceTimeOut		-= abortRaceTimeOutHandler;
		EventManager.SaveMe					-= saveMeHandler;
		EventManager.EnableSlipSteam		-= enableSlipsteamHandler;
		EventManager.DisableSlipSteam		-= disableSlipsteamHandler;
		EventManager.EnableTurbo			-= enableTurboHandler;
		EventManager.DisableTurbo			-= disableTurboHandler;
		EventManager.PlayerHit				-= playerHitHandler;
		EventManager.OpponentHit			-= opponentHitHandler;		
		EventManager.OpponentExplosion		-= opponentExplosionHandler;
		EventManager.SwitchSound			-= switchSoundHandler;	
		EventManager.CheckpointCrossing		-= checkpointCrossingHandler;
		EventManager.TakeTurbo				-= takeTurboHandler;	
		EventManager.TutorialCowntDown		-= tutorialCowntDownHandler;
		EventManager.RaceDead				-= raceDeadHandler;
		EventManager.EndScoreCounting		-= endScoreCountingHandler;
		EventManager.DeadEnd				-= deadTimeExceededHandler;
		EventManager.UnSuspend				-= unSuspendHandler;
		EventManager.UnlockPlayer			-= unlockPlayerHandler;
		EventManager.UnlockAll				-= unlockAllHandler;
		EventManager.NoAds					-= noAdsHandler;
		EventManager.Loading				-= loadingHandler;
		EventManager.AddCombo				-= addComboHandler;
		EventManager.PauseAudioListener		-= pauseAudioListenerHandler;
		EventManager.UnpauseAudioListener	-= unpauseAudioListenerHandler;
	}
	
	/// <summary>
	/// Pausing AudioListener silences every source in the scene, not only the ones this class
	/// holds.
	/// </summary>
	private void updateAudioListener()
	{
		if (Database.LoadSound())
		{
			unpauseAudioListener();
		}
		else
		{
			pauseAudioListener();
		}
	}
	
	private void pauseAudioListener()
	{
		AudioListener.pause = true;
	}

	/// <summary>
	/// Music is restarted on unpause, but play() checks the stored setting again. So unpausing
	/// while sound is off unpauses the listener without starting music.
	/// </summary>
	private void unpauseAudioListener()
	{
		AudioListener.pause = false;

		play(music);
	}

	
	// Event handlers
	
	private void pauseAudioListenerHandler(object sender, EventArgs e)
	{
		pauseAudioListener();
	}
	
	
	private void unpauseAudioListenerHandler(object sender, EventArgs e)
	{
		unpauseAudioListener();
	}
	
	
	private void loadingHandler(object sender, LoadingEventArgs e)
	{
		this.loading = e.Progress;
	}


	/// <summary>
	/// A purchase event received while loading is below 1 plays nothing; the same rule holds in the
	/// two handlers below.
	/// </summary>
	private void unlockPlayerHandler(object sender, UnlockPlayerEventArgs e)
	{
		if (loading >= 1f)
		{
			play(buy);
		}
	}
	
	private void unlockAllHandler(object sender, EventArgs e)
	{
		if (loading >= 1f)
		{
			play(buy);
		}
	}

	private void noAdsHandler(object sender, EventArgs e)
	{
		if (loading >= 1f)
		{
			play(buy);
		}
	}
	
	/// <summary>
	/// Flips the stored setting, writes it to disk, then reapplies it: on to off pauses the
	/// listener, and off to on unpauses it and starts music.
	/// </summary>
	private void switchSoundHandler(object sender, EventArgs e)
	{
		Database.SaveSound(!Database.LoadSound());
		Database.SaveToDisk();
		updateAudioListener();
	}
	
	private void unSuspendHandler(object sender, EventArgs e)
	{
		play(countDown);
	}
	
	/// <summary>
	/// Idle waits 2 s after the start sounds, then fades from 0 to idleVolume over 80 frames.
	/// </summary>
	private void selectToPlayHandler(object sender, SelectToPlayEventArgs e)
	{
		play(startRace);
		play(bttStartRace);
		StartCoroutine(fadeInDelayed(idle, idleVolume, 2, 80));
	}

	private void startRaceHandler(object sender, StartRaceEventArgs e)
	{
		raceTimeOut = false;		
	}

	/// <summary>
	/// Stops result and gameplay sounds and cancels pending result coroutines; the list is cleared
	/// so it only ever holds one race's handles.
	/// </summary>
	private void endRaceHandler(object sender, EventArgs e)
	{
		stop(score);
		stop(resultText1);
		stop(resultText2);
		stop(resultText3);
		stop(resultText4);
		stop(resultText5);

		stopGameplayEffects();
		
		for (int i = 0; i < scoreCoroutines.Count; ++i)
		{
			StopCoroutine(scoreCoroutines[i]);
		}
		scoreCoroutines.Clear();
	}

	/// <summary>
	/// Staggers the result sounds: score at 0.2 s, then resultText1 to resultText5 every 0.2 s from
	/// 0.3 s to 1.1 s. Unlike playDelayed, these ignore raceTimeOut and hits.
	/// </summary>
	private void deadTimeExceededHandler(object sender, EventArgs e)
	{
		stop(saveMe);
		
		scoreCoroutines.Add(StartCoroutine(playDelayedScore(score,			0.2f)));
		scoreCoroutines.Add(StartCoroutine(playDelayedScore(resultText1,	0.3f)));
		scoreCoroutines.Add(StartCoroutine(playDelayedScore(resultText2,	0.5f)));
		scoreCoroutines.Add(StartCoroutine(playDelayedScore(resultText3,	0.7f)));
		scoreCoroutines.Add(StartCoroutine(playDelayedScore(resultText4,	0.9f)));
		scoreCoroutines.Add(StartCoroutine(playDelayedScore(resultText5,	1.1f)));
	}	
	
	/// <summary>
	/// endRace takes the engine slot; setting the flag afterwards blocks pending delayed idle or
	/// turbo sounds from replacing it.
	/// </summary>
	private void raceTimeOutHandler(object sender, EventArgs e)
	{
		playExclusive(endRace);
		raceTimeOut = true;
	}
	
	
	private void raceDeadHandler(object sender, EventArgs e)
	{
		play(saveMe);
	}

	
	private void abortRaceTimeOutHandler(object sender, EventArgs e)
	{
		playExclusive(idle);
		raceTimeOut = false;
	}

	
	/// <summary>
	/// Dismisses the save-me prompt, fades idle back in over 40 frames and clears the timeout flag,
	/// so delayed sounds can play again.
	/// </summary>
	private void saveMeHandler(object sender, EventArgs e)
	{
		stop(saveMe);
		StartCoroutine(fadeIn(idle, idleVolume, 40)); 
		raceTimeOut = false;
	}
	
	
	private void endScoreCountingHandler(object sender, EventArgs e)
	{
		stop(score);
	}
	
	
	private void tutorialCowntDownHandler(object sender, TutorialCowntDownEventArgs e)
	{
		play(countDown);
	}
	
	private void enableSlipsteamHandler(object sender, EventArgs e)
	{
		play(startSlipsteam);
		playExclusive(idleSlipsteam);
	}


	/// <summary>
	/// Returns to idle only with no timeout, no turbo and no front hit in the last 0.1 s. Otherwise
	/// it only stops the slipsteam loop, leaving the turbo, hit or end-race sound in place.
	/// </summary>
	private void disableSlipsteamHandler(object sender, EventArgs e)
	{
		if (!raceTimeOut && !GameplayData.IsTurboEnabled && !isPlayerHit())
		{
			playExclusive(idle);
		}
		else
		{
			stop(idleSlipsteam);
		}
	}

	/// <summary>
	/// Pitch rises 0.12 per combo step, e.g. ComboAmount 5 gives 1 + 0.6 = 1.6. No combo sound
	/// plays during turbo.
	/// </summary>
	public void addComboHandler(object sender, EventArgs e)
	{
		if (!GameplayData.IsTurboEnabled)
		{
			combo.pitch = 1f + (GameplayData.ComboAmount * 0.12f);
			play(combo);
		}
	}

	/// <summary>
	/// idleTurbo2 is layered after 0.2 s and is not stopped by playExclusive, so it overlaps the
	/// slot. idleTurbo takes the slot after 1 s. Both are skipped if the race times out or the
	/// player is hit during the wait.
	/// </summary>
	private void enableTurboHandler(object sender, EventArgs e)
	{
		playExclusive(startTurbo);
		StartCoroutine(playDelayedExclusive(idleTurbo,	1.0F));
		StartCoroutine(playDelayed(idleTurbo2, 0.2f));
	}


	/// <summary>
	/// idleTurbo2 is stopped here because playExclusive never stops it. When timed out, nothing
	/// else changes and endRace keeps playing.
	/// </summary>
	private void disableTurboHandler(object sender, EventArgs e)
	{
		stop(idleTurbo2);
		if (!raceTimeOut)
		{
			if (endTurbo != null)
			{
				playExclusive(endTurbo);
				StartCoroutine(playDelayedExclusive(idle, 1.0F));
			}
			else
			{
				playExclusive(idle);
			}
		}
	}
	

        /// <summary>
        /// Side hits on the player are ignored here. A second front hit within 3 s makes the first
        /// coroutine's elapsed check fail, so only the latest hit brings idle back.
        /// </summary>
        private void playerHitHandler(object sender, PlayerHitEventArgs e)
	{
		if (e.FrontHit && !raceTimeOut)
		{
			if (hitPlayerFront != null)
			{
				playExclusive(hitPlayerFront);
				StartCoroutine(playDelayedExclusive(idle, 3.0f));
			}
			else
			{
				playExclusive(idle);
			}
			playerHitTime = Time.time;
		}
	}
	
	
	/// <summary>
	/// Back hits always play hitFront; side hits are throttled per opponent, as described at
	/// hitTransform.
	/// </summary>
	private void opponentHitHandler(object sender, OpponentHitEventArgs e)
	{
		if (e.BackHit)
		{
			play(hitFront);
		}
		else if (hitTransform != e.MyTransform || Time.time - opponentHitTime > 0.1f)
		{
			opponentHitTime = Time.time;
			hitTransform = e.MyTransform;
			play(hitSide);
		}
	}


	private void opponentExplosionHandler(object sender, OpponentExplosionEventArgs e)
	{
		playClon(explosion);
	}

	private void checkpointCrossingHandler(object sender, EventArgs e)
	{
		play(checkpoint);
	}


	private void takeTurboHandler(object sender, EventArgs e)
	{
		play(item);
	}

	/// <summary>
	/// Uses the first explosion source that is not playing; if all are busy, the last one is
	/// restarted. An empty array plays nothing.
	/// </summary>
	private void playClon(AudioSource[] audios)
	{
		for (int i = 0; i < audios.Length; ++i)
		{
			if ((i == audios.Length - 1) || !audios[i].isPlaying)
			{
				play(audios[i]);
				return;
			}
		}
	}
	
	/// <summary>
	/// Skips if the race timed out or the player was hit since the wait began. For example, with a
	/// 0.2 s delay and a hit 0.1 s in, the elapsed time is 0.1 &lt; 0.2, so nothing plays.
	/// </summary>
	private IEnumerator playDelayed(AudioSource audio, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (!raceTimeOut && (Time.time - playerHitTime > delay))
		{
			play(audio);
		}
	}
	
	private IEnumerator playDelayedScore(AudioSource audio, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		play(audio);
	}
	
	
	private IEnumerator playDelayedExclusive(AudioSource audio, float delay)
	{
		yield return new WaitForSeconds(delay);
		// Same rule as playDelayed: a hit during the wait lets the hit sound keep the engine slot
		// instead of being cut off. Idle does not cut off a turbo that started during the wait.
		if (!raceTimeOut && (Time.time - playerHitTime > delay) && !(audio == idle && GameplayData.IsTurboEnabled))
		{
			playExclusive(audio);
		}
	}
	
	/// <summary>
	/// Music, idleTurbo2, startSlipsteam, the opponent hit sounds and the explosions are left
	/// untouched.
	/// </summary>
	private void playExclusive(AudioSource audio)
	{
		stop(endRace);
		stop(endTurbo);
		stop(hitPlayerFront);
		stop(idleSlipsteam);
		stop(idleTurbo);
		stop(idle);
		stop(startTurbo);
		play(audio);
		
	}


	/// <summary>
	/// Null sources are ignored, so unassigned inspector slots are allowed; the stored setting is
	/// read on every call.
	/// </summary>
	private void play(AudioSource audio)
	{
		if (audio != null && Database.LoadSound())
		{
			audio.Play();
		}
	}
	
	private void stop(AudioSource audio)
	{
		if (audio != null)
		{
			audio.Stop();
		}
	}
	
	/// <summary>
	/// Music is not stopped, so it continues past the end of a race.
	/// </summary>
	private void stopGameplayEffects()
	{
		stop(idle);
		stop(endRace);
		stop(startSlipsteam);
		stop(idleSlipsteam);
		stop(startTurbo);
		stop(idleTurbo);
		stop(idleTurbo2);
		stop(endTurbo);
		stop(hitFront);
		stop(hitSide);
		stop(hitPlayerFront);
		
		for (int i = 0; i < explosion.Length; ++i)
		{
			stop(explosion[i]);
		}
	}

	/// <summary>
	/// Linear crossfade over chunks frames, e.g. volume 0.8 with 40 chunks changes by 0.02 per
	/// frame. Afterwards it stops the ending source and restores both volumes so the next play
	/// starts at full level.
	/// </summary>
	private IEnumerator fade(AudioSource audioEnding, float audioEndingVolume, AudioSource audioStarting, float audioStartingVolume, int chunks = 40)
	{
		float audioEndingDelta   =  audioEndingVolume   / chunks;
		float audioStartingDelta =  audioStartingVolume / chunks;
		
		if (audioEnding != null)
		{
			audioEnding.volume		= audioEndingVolume;
		}
		if (audioStarting != null)
		{
			audioStarting.volume	= 0.0F;
		}
		play(audioStarting);
		
		for (int i = 0; i < chunks; ++i)
		{
			if (audioEnding != null)
			{
				audioEnding.volume		-= audioEndingDelta;
			}
			if (audioStarting != null)
			{
				audioStarting.volume	+= audioStartingDelta;
			}
			yield return 0;
		}
		
		// done
		stop(audioEnding);
		if (audioEnding != null)
		{
			audioEnding.volume		= audioEndingVolume;
		}
		if (audioStarting != null)
		{
			audioStarting.volume	= audioStartingVolume;
		}
	}

	/// <summary>
	/// A null source just waits one frame. The final assignment removes float drift left by the
	/// repeated additions, e.g. 0.5 / 40 = 0.0125 per frame.
	/// </summary>
	private IEnumerator fadeIn(AudioSource audioStarting, float audioStartingVolume, int chunks = 40)
	{
		if (audioStarting == null)
		{
			yield return 0;
		}
		else
		{
			float audioStartingDelta =  audioStartingVolume / chunks;
			
			audioStarting.volume	= 0.0F;
			play(audioStarting);
			
			for (int i = 0; i < chunks; ++i)
			{
				audioStarting.volume	+= audioStartingDelta;
				yield return 0;
			}

			// done
			audioStarting.volume	= audioStartingVolume;
		}
	}

	/// <summary>
	/// The null check comes before the delay, so a null source ends after one frame instead of
	/// waiting.
	/// </summary>
	private IEnumerator fadeInDelayed(AudioSource audioStarting, float audioStartingVolume, float delay, int chunks = 40)
	{
		if (audioStarting == null)
		{
			yield return 0;
		}
		else
		{
			yield return new WaitForSeconds(delay);

			float audioStartingDelta =  audioStartingVolume / chunks;
			
			audioStarting.volume	= 0.0F;
			play(audioStarting);
			
			for (int i = 0; i < chunks; ++i)
			{
				audioStarting.volume	+= audioStartingDelta;
				yield return 0;
			}
			
			// done
			audioStarting.volume	= audioStartingVolume;
		}
	}
	
	/// <summary>
	/// Volume is restored after stopping, so the next plain play() is not silent.
	/// </summary>
	private IEnumerator fadeOut(AudioSource audioEnding, float audioEndingVolume, int chunks = 40)
	{
		if (audioEnding == null)
		{
			yield return 0;
		}
		else
		{
			float audioEndingDelta = audioEndingVolume / chunks;
			
			audioEnding.volume		= audioEndingVolume;
			
			for (int i = 0; i < chunks; ++i)
			{
				audioEnding.volume		-= audioEndingDelta;

				yield return 0;
			}
			
			// done
			stop(audioEnding);
			audioEnding.volume		= audioEndingVolume;
		}
	}

	/// <summary>
	/// True within 0.1 s of the last front hit recorded in playerHitHandler.
	/// </summary>
	private bool isPlayerHit()
	{
		return Time.time - playerHitTime < 0.1f;
	}
}
