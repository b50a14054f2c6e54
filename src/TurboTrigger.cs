/*
 * Raises the take-turbo event with this object whenever a Player-layer collider enters the
 * trigger.
 */
using UnityEngine;

public class TurboTrigger : MonoBehaviour {

	int playerLayer;

	void Awake () {
		playerLayer = LayerMask.NameToLayer("Player");
	}
		
	void OnTriggerEnter (Collider col) {
		if (col.gameObject.layer == playerLayer) {
			EventManager.OnTakeTurbo(gameObject);
		}
	}

}
