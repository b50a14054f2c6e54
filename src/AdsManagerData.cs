/*
 * Holds the per-platform ad strings edited in the inspector and exposes one shared instance,
 * loaded lazily from a Resources asset named AdsManagerData.
 */
using UnityEngine;

/// <summary>
/// This class is responsible to load the game AdsManager data.
/// </summary>
[CreateAssetMenu(fileName = "AdsManagerData", menuName = "Template/AdsManagerData", order = 1)]
[ExecuteInEditMode]
public class AdsManagerData : ScriptableObject
{
	#region fields to be inspected
	public string iOS_admobPremiumAdUnit = string.Empty; 
	public string android_admobPremiumAdUnit = string.Empty; 
	public string iOS_revmobId = string.Empty; 
	public string android_revmobId = string.Empty; 
	#endregion

	private AdsManagerData()
	{
	}

	#region global game data
	private static AdsManagerData instance = null;
	#endregion

	#region properties

	#region Global Game Data   
	public string RevmobId
	{
		get
		{
			return android_revmobId;
		}
	}
	#endregion   

	public static AdsManagerData Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Resources.Load("AdsManagerData") as AdsManagerData;
				if (instance == null)
				{
					// Without that asset, a blank instance is created so callers get empty strings
					// rather than null; it is cached the same way a loaded asset would be.
					instance = ScriptableObject.CreateInstance<AdsManagerData>();
				}
			}

			return instance;
		}
	}
	#endregion
}
