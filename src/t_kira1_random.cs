/*
 * Places the object at a random local x and y, each an integer from 0 to 149, and keeps its z.
 */
using UnityEngine;

public class t_kira1_random : MonoBehaviour {
	
	void Start () {
		int test		= (int)Random.Range(0, 150);
		int test2		= (int)Random.Range(0, 150);
		this.gameObject.transform.localPosition		= new Vector3(test, test2, this.gameObject.transform.localPosition.z);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
