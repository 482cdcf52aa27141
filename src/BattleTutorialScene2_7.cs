/*
 * Spawns the Tuto2_7 tutorial window under manager.uiCanvas2 when the component starts; the first
 * mouse or touch release destroys the window and then this component, ending the step.
 */
using UnityEngine;

public class BattleTutorialScene2_7 : MonoBehaviour {
	
	public PlayableBattle manager = null;
	
	private GameObject objWindow = null;
	private GameObject[] objCell = null;
	
	// Use this for initialization
	void Start () {
		GameObject prefab = manager.ResourceLoad ("prefab/BattleUI/Tuto2_7");
		objWindow = GameObject.Instantiate (prefab) as GameObject;
		objWindow.transform.SetParent (manager.uiCanvas2.transform, false);
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonUp(0))
		{
			Term();
		}
	}
	
	void Term()
	{
		Destroy (objWindow);
		Destroy (this);
	}
}
