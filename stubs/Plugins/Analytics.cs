// Stand-in for the analytics and tracking SDKs (Google Universal Analytics, its settings object, F.O.X): every hit
// is logged, nothing is sent.
using UnityEngine;

public class GoogleUniversalAnalytics
{
	public static readonly GoogleUniversalAnalytics Instance = new GoogleUniversalAnalytics();

	public void sendEventHit(string eventCategory, string eventAction, string eventLabel = null, int eventValue = -1)
	{
		StandIn.Log("analytics: event " + eventCategory + "/" + eventAction + (eventLabel != null ? "/" + eventLabel : "") + (eventValue >= 0 ? " " + eventValue : ""));
	}

	public void sendAppScreenHit(string screenName)
	{
		StandIn.Log("analytics: screen " + screenName);
	}
}

public class Analytics
{
	public static readonly Analytics Instance = new Analytics();

	public string appVersion;
}

public static class FoxPlugin
{
	public static void sendStartSession()
	{
		StandIn.Log("fox: start session");
	}
}
