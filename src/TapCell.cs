using UnityEngine;

public class TapCell : MonoBehaviour {

	/// <summary>
	/// The field is shared by every TapCell, so each Start resets it to "Nothing" for all of them.
	/// </summary>
	public static string focusName;
	
	// Use this for initialization
	void Start () {
		focusName = "Nothing";
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// The pointer handlers only write logs and change no state.
	/// </summary>
	public void PointerDown() {
		Debug.Log("PointerDown:" + base.name);
	}

	public void PointerUp() {
		Debug.Log("PointerUp:" + base.name);
	}

	public void PointerEnter() {
		Debug.Log("PointerEnter:" + base.name);
	}

	public void PointerExit() {
		Debug.Log("PointerExit:" + base.name);
	}
}
