/*
 * Raises the checkpoint event once per enable, the first time a Player-layer collider enters this
 * trigger.
 */
using UnityEngine;

public class CheckpointTrigger : MonoBehaviour {

	int playerLayer;
	bool used;

	void Awake () {
		playerLayer = LayerMask.NameToLayer("Player");
	}

	void OnEnable () {
		used		= false;
	}

	void OnTriggerEnter (Collider col) {
		if (!used && col.gameObject.layer == playerLayer) {
			used		= true;
			EventManager.OnCheckpointCrossing();
		}
	}

		
}
