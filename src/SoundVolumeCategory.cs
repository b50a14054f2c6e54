/*
 * At Start, sets this object's AudioSource volume from the configured players category, vehicle or
 * animal; any other category keeps the inspector volume.
 */
using UnityEngine;


public class SoundVolumeCategory : MonoBehaviour
{
	public float			volumeVehicle;
	public float			volumeAnimal;

	
	private void Start()
	{
		if (CoreConfig.Instance.playersCategory == GameCategory.Vehicle)
		{
			this.GetComponent<AudioSource>().volume = volumeVehicle;
		}
		else if (CoreConfig.Instance.playersCategory == GameCategory.Animal)
		{
			this.GetComponent<AudioSource>().volume = volumeAnimal;
		}
	}
}
