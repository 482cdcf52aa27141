/*
 * Shows an interstitial ad after a failed battle, then returns to quest selection. Awake turns on
 * the loading view and requests the ad; the ad callbacks show the ad when it arrives, or change
 * scene when it closes or fails to load.
 */
using UnityEngine;


public class BattleFailed : MonoBehaviour
{
	void Awake()
	{
		AppDebug.Log("Awake ADGUnitySDK.loadInterADG()");
		WebAPIProcess.GetInstance().EnableLoadingView();
		ADGUnitySDK.loadInterADG();
		ADGUnitySDK.hideStatusBar();
	}

	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	void ADGReceiveAd(string msg)
	{
		AppDebug.Log("ADGReceiveAd");
		WebAPIProcess.GetInstance().DisableLoadingView();
		ADGUnitySDK.showInterADG();
		ADGUnitySDK.hideStatusBar();
	}

	void ADGInterstitialClose(string msg)
	{
		AppDebug.Log("ADGInterstitialClose");
		AppMain.GetInstance().ChangeScene(AppMain.Scene.QuestSelect, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DEFAULT_SCENE_IN, AppMain.SceneOption.Destroy);
	}

	void ADGFailedToReceiveAd(string msg)
	{
		AppDebug.Log("ADGFailedToReceiveAd");
		WebAPIProcess.GetInstance().DisableLoadingView();
		AppMain.GetInstance().ChangeScene(AppMain.Scene.QuestSelect, TransitionData.DEFAULT_SCENE_OUT, TransitionData.DEFAULT_SCENE_IN, AppMain.SceneOption.Destroy);
	}
}
