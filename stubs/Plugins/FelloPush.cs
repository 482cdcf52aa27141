// Stand-in for the Fello push-notification SDK component: keeps and logs the on/off setting it is given.
using UnityEngine;

public class FelloPush : MonoBehaviour
{
	public bool notificationsEnabled = true;

	public void SetNotificationsEnabled(bool enabled)
	{
		notificationsEnabled = enabled;
		StandIn.Log("push: notifications " + (enabled ? "on" : "off"));
	}
}
