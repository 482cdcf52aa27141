/*
 * Spawns eleven copies of t_kira1_1 as children, one every 0.1 seconds, from a coroutine;
 * tweenCount runs 0 through 10.
 */
using UnityEngine;
using System.Collections;

public class kira_root : MonoBehaviour {
	
	private int  tweenCount;
	public	GameObject	t_kira1_1;
	
	// Use this for initialization
	void Start () {
		StartCoroutine(CloneObject());
	}

	IEnumerator CloneObject()
	{
		while(tweenCount <= 10)
		{
			yield return new WaitForSeconds(0.1f);
			
			// 位置や角度、親の指名を行う
			GameObject tmp	= (GameObject)Instantiate(t_kira1_1, new Vector3(0,0,0), Quaternion.identity);
			tmp.transform.parent	= this.transform;
			tweenCount++ ;
		}
		yield break;
	}

	void Update () {
	}
}
