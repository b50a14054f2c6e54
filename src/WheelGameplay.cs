/*
 * During play, spins the wheel about its x axis each frame by the rigidbody's z speed in degrees.
 */
using UnityEngine;

public class WheelGameplay : MonoBehaviour {

	public Rigidbody characterRigidbody;

	void Update ()
	{
		if (GameplayData.Playing)
		{
			transform.Rotate (Vector3.right * characterRigidbody.velocity.z);
		}
	}
}
