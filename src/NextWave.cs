using UnityEngine;

public class NextWave : MonoBehaviour {

	// Use this for initialization
	void Start () {
		//使ってないようなので、消す
		Destroy(this);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
