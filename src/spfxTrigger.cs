using UnityEngine;
using SPFX;

/// <summary>
/// Fires trigger 1 on the SPFXInstance on this object once, after triggerTime seconds.
/// </summary>
public class spfxTrigger : MonoBehaviour {
	
	/// <summary>
	/// Public so it can be set per instance; it counts down to zero, so its value is not kept.
	/// </summary>
	public float triggerTime = 3.0f;
	SPFXInstance spfx;
	bool isActive;
	
	// Use this for initialization
	void Start () {
		spfx = gameObject.GetComponent<SPFXInstance> ();
		isActive = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (isActive) {
			triggerTime -= Time.deltaTime;
			// Fires once on the first frame at or below zero, then stops counting.
			if (triggerTime <= 0) {
				spfx.KickTrigger (1);
				isActive = false;
			}
		}
	}
}
