using UnityEngine;

/// <summary>
/// Sets up the ad SDKs (ADG interstitials, Unity Ads, AdColony rewarded videos). The SDKs of this
/// build only log; no ad is bought or sold here.
/// </summary>
public class AdManager : MonoBehaviour
{
	private static AdManager instance = null;

	public static AdManager GetInstance()
	{
		if (instance == null) {
			GameObject obj = new GameObject("AdManager");
			DontDestroyOnLoad(obj);
			instance = obj.AddComponent<AdManager>();
		}
		return instance;
	}

	/// <summary>Makes sure the manager exists (the Splash calls it once the token is in).</summary>
	public static void Load()
	{
		GetInstance();
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}

	public void InitADGForInterstitial()
	{
		Debug.Log("AdManager: ADG interstitial set up");
	}

	public void InitUnityAds()
	{
		Debug.Log("AdManager: Unity Ads set up");
	}

	public void InitAdColony(int rewardType)
	{
		Debug.Log("AdManager: AdColony set up for reward type " + rewardType);
	}
}
