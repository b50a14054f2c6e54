/*
 * When a collider on the Player layer enters this trigger, it reports its own GameObject through
 * OnShotHitPlayer.
 */
using UnityEngine;

public class ShotTrigger : MonoBehaviour {

	int playerLayer;

	void Awake () {
		playerLayer = LayerMask.NameToLayer("Player");
	}

	void OnTriggerEnter (Collider col) {
		if (col.gameObject.layer == playerLayer) {
			EventManager.OnShotHitPlayer(gameObject);
		}
	}

}
