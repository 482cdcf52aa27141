// Stand-in for the Unity Ads package (UnityEngine.Advertisements): an ad service that is always ready; Show logs and reports
// through the result callback that the ad was watched to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
		public string gamerSid { get; set; }
	}

	public static class Advertisement
	{
		public static bool IsReady() { return true; }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			StandIn.Log("ad: show " + (placementId ?? "default"));
			if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Finished);
		}
	}
}
