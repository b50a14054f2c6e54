/*
 * Three Z cursors are reset relative to the player on StartRace. Each frame they advance by fixed
 * gaps until they pass spawnDistance ahead of the player. Every spawned object is tracked in
 * usedObjs and leaves it through release. Race start and end, pickups, shot hits, the delayed
 * explosion release and the sweep behind the player all lead there. Spawning is a two-step
 * exchange over EventManager: ask for a free object, then announce it to get its lane.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the road ahead of the player filled from the pools: traffic, turbo items and checkpoint
/// gates at intervals, and the shots that opponents drop. What falls behind goes back to its pool.
/// </summary>
public class Spawner : MonoBehaviour
{
	public float spawnDistance = 150f; // m ahead of the player
	public float releaseDistance = 30f; // m behind the player
	public float firstOpponentDistance = 60f;
	public float opponentGap = 35f;
	public float turboGap = 200f;
	public float tutorialTurboGap = 40f;
	public float checkpointGap = 1000f;
	public float explodedReleaseDelay = 2f; // secs

	/// <summary>
	/// Every object currently taken from a pool. Entries leave this list only in release.
	/// </summary>
	private List<PoolObj> usedObjs = new List<PoolObj> ();
	private float nextOpponentZ;
	private float nextTurboZ;
	private float nextCheckpointZ;

	private void OnEnable ()
	{
		EventManager.StartRace += startRaceHandler;
		EventManager.EndRace += endRaceHandler;
		EventManager.TakeTurbo += takeTurboHandler;
		EventManager.OpponentShot += opponentShotHandler;
		EventManager.OpponentExplosion += opponentExplosionHandler;
		EventManager.ShotHitPlayer += shotHitPlayerHandler;
	}

	private void OnDisable ()
	{
		EventManager.StartRace -= startRaceHandler;
		EventManager.EndRace -= endRaceHandler;
		EventManager.TakeTurbo -= takeTurboHandler;
		EventManager.OpponentShot -= opponentShotHandler;
		EventManager.OpponentExplosion -= opponentExplosionHandler;
		EventManager.ShotHitPlayer -= shotHitPlayerHandler;
	}

	private void startRaceHandler (object sender, StartRaceEventArgs e)
	{
		// Leftovers from the previous race go back first, so none stay tracked.
		releaseAll ();
		float z = e.Player.transform.position.z;
		// With the player at z 0, the first opponent goes at 60, the first turbo at 200 and the
		// first checkpoint at 1000.
		nextOpponentZ = z + firstOpponentDistance;
		nextTurboZ = z + turboGap;
		nextCheckpointZ = z + checkpointGap;
	}

	private void endRaceHandler (object sender, EventArgs e)
	{
		releaseAll ();
	}

	private void Update ()
	{
		if (GameplayData.Playing && !GameplayData.Pause) {
			float playerZ = GameplayData.Player.transform.position.z;
			bool tutorialTurbo = isTutorialTurbo ();
			// This is a loop, not a single check, so a large jump in player Z fills several slots
			// in one frame. In the tutorial turbo step the opponent slots are still used up but
			// left empty, so traffic resumes at the same spacing.
			while (nextOpponentZ < playerZ + spawnDistance) {
				if (!tutorialTurbo) {
					spawn (PoolObjType.Opponent, nextOpponentZ);
				}
				nextOpponentZ += opponentGap;
			}
			while (nextTurboZ < playerZ + spawnDistance) {
				spawn (PoolObjType.Turbo, nextTurboZ);
				// In the tutorial turbo step items come every 40 m instead of every 200 m.
				nextTurboZ += tutorialTurbo ? tutorialTurboGap : turboGap;
			}
			while (nextCheckpointZ < playerZ + spawnDistance) {
				if (!GameplayData.TutorialActive) {
					spawn (PoolObjType.Checkpoint, nextCheckpointZ);
				}
				nextCheckpointZ += checkpointGap;
			}
			releaseBehind (playerZ);
		}
	}

	private bool isTutorialTurbo ()
	{
		return GameplayData.TutorialActive && GameplayData.TutorialStep == Tutorial.TutorialStep.Turbo;
	}

	private PoolObj spawn (PoolObjType type, float z)
	{
		// A null here means the pool has no free object. The caller's cursor still moves on, so
		// that slot stays empty.
		PoolObj obj = EventManager.OnAskForFreeObj (type).Obj;
		if (obj == null) {
			return null;
		}
		Lane lane = EventManager.OnSpawnFreeObj (obj).LaneIni;
		// && binds tighter than ||. Tutorial opponents, and turbos during the tutorial turbo step,
		// go in the player's target lane instead of the lane the spawn event returned.
		if (type == PoolObjType.Opponent && GameplayData.TutorialActive || type == PoolObjType.Turbo && isTutorialTurbo ()) {
			lane = GameplayData.Player.NewLane;
		}
		// Checkpoint gates are centred across the road at x 0.
		float x = (type == PoolObjType.Checkpoint) ? 0f : lane.Pos;
		obj.Obj.transform.position = new Vector3 (x, 0f, z);
		obj.Obj.transform.rotation = Quaternion.identity;
		obj.Obj.SetActive (true);
		usedObjs.Add (obj);

		if (type == PoolObjType.Opponent) {
			EventManager.OnSpawnOpponent (lane);
		} else if (type == PoolObjType.Turbo) {
			EventManager.OnSpawnItem ();
		}
		return obj;
	}

	private void opponentShotHandler (object sender, OpponentShotEventArgs e)
	{
		// spawn first places the shot on a lane centre. It is then moved to the opponent's own x,
		// so the shot lands where the opponent was.
		PoolObj shot = spawn (PoolObjType.Shot, e.ShotParent.position.z);
		if (shot != null) {
			shot.Obj.transform.position = new Vector3 (e.ShotParent.position.x, 0f, e.ShotParent.position.z);
		}
	}

	private void takeTurboHandler (object sender, TakeTurboEventArgs e)
	{
		releaseObj (e.Turbo);
	}

	private void shotHitPlayerHandler (object sender, ShotHitPlayerEventArgs e)
	{
		releaseObj (e.Shot);
	}

	// Blown-up opponents fly on ahead: they go back to the pool a little later.
	private void opponentExplosionHandler (object sender, OpponentExplosionEventArgs e)
	{
		StartCoroutine (releaseLater (e.MyTransform.gameObject));
	}

	private IEnumerator releaseLater (GameObject obj)
	{
		yield return new WaitForSeconds (explodedReleaseDelay);
		// After the delay, the object is released only if its box collider is still off. One whose
		// collider was enabled again in the meantime stays in play.
		if (!obj.GetComponent<BoxCollider> ().enabled) {
			releaseObj (obj);
		}
	}

	private void releaseObj (GameObject obj)
	{
		// A GameObject that is not tracked, for example one already released, is ignored.
		for (int i = 0; i < usedObjs.Count; i++) {
			if (usedObjs [i].Obj == obj) {
				release (usedObjs [i]);
				return;
			}
		}
	}

	private void releaseBehind (float playerZ)
	{
		// The loop runs backwards so that removing index i leaves the lower indices valid. With
		// the player at z 500 and releaseDistance 30, everything below z 470 is released.
		for (int i = usedObjs.Count - 1; i >= 0; i--) {
			if (usedObjs [i].Obj.transform.position.z < playerZ - releaseDistance) {
				release (usedObjs [i]);
			}
		}
	}

	private void releaseAll ()
	{
		for (int i = usedObjs.Count - 1; i >= 0; i--) {
			release (usedObjs [i]);
		}
	}

	private void release (PoolObj obj)
	{
		usedObjs.Remove (obj);
		EventManager.OnReleaseObj (obj);
		obj.Obj.SetActive (false);
	}
}
