// Stand-in for the ad SDKs (ADG interstitials, AdColony V4VC videos): they show nothing and log each call; an ad
// that is loaded is received and an ad that is shown closes, reported one frame later through the callbacks the
// scripts use (ADG: messages by name to the scene's objects; AdColony: the delegates set on it).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ADGUnitySDK
{
	public static void loadInterADG()
	{
		StandIn.Log("ad: ADG load interstitial");
		PluginCallbacks.Later(() => PluginCallbacks.SendToScene("ADGReceiveAd", string.Empty));
	}

	public static void showInterADG()
	{
		StandIn.Log("ad: ADG show interstitial");
		PluginCallbacks.Later(() =>
		{
			StandIn.Log("ad: ADG interstitial closed");
			PluginCallbacks.SendToScene("ADGInterstitialClose", string.Empty);
		});
	}

	public static void hideStatusBar()
	{
		StandIn.Log("ad: ADG hide status bar");
	}
}

public static class AdColony
{
	public delegate void VideoFinishedDelegate(bool ad_was_shown);
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;

	public static bool IsV4VCAvailable(string zone_id)
	{
		return true;
	}

	public static void OfferV4VC(bool postPopup, string zone_id)
	{
		StandIn.Log("ad: AdColony offer V4VC " + zone_id);
		Finish(zone_id);
	}

	public static void ShowV4VC(bool postPopup, string zone_id)
	{
		StandIn.Log("ad: AdColony show V4VC " + zone_id);
		Finish(zone_id);
	}

	// the video plays to its end: finished, then the reward result
	static void Finish(string zone_id)
	{
		PluginCallbacks.Later(() =>
		{
			StandIn.Log("ad: AdColony video finished " + zone_id);
			if (OnVideoFinished != null) OnVideoFinished(true);
			if (OnV4VCResult != null) OnV4VCResult(true, string.Empty, 1);
		});
	}
}

// Runs the SDKs' callbacks in a later frame, as the native side would.
internal class PluginCallbacks : MonoBehaviour
{
	static PluginCallbacks runner;
	readonly List<Action> queue = new List<Action>();

	internal static void Later(Action action)
	{
		if (runner == null)
		{
			GameObject go = new GameObject("PluginCallbacks");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<PluginCallbacks>();
		}
		runner.queue.Add(action);
	}

	// the message goes to every active object that has a script
	internal static void SendToScene(string message, object value)
	{
		List<GameObject> targets = new List<GameObject>();
		foreach (MonoBehaviour b in FindObjectsOfType<MonoBehaviour>())
			if (!targets.Contains(b.gameObject)) targets.Add(b.gameObject);
		foreach (GameObject go in targets)
			if (go != null) go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
	}

	void Update()
	{
		if (queue.Count == 0) return;
		Action[] due = queue.ToArray();
		queue.Clear();
		foreach (Action action in due) action();
	}
}
