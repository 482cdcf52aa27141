using UnityEngine;
using UnityEngine.UI;

public class TextLoading : MonoBehaviour {

	private Text text;
	private Color origin;
	private float alpha = 0;

	// Use this for initialization
	void Start () {

		// A Text component is required on the same GameObject.
		this.text = this.gameObject.GetComponent<Text>();
		this.origin = this.text.color;
	}
	
	// Update is called once per frame
	void Update () {

	}
}
