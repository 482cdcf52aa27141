/*
 * Spawns the Tuto2_3 tutorial window under manager.uiCanvas2 when the component starts. The window
 * stays until the first mouse or touch release, which destroys it and then this component; manager
 * must be assigned before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleTutorialScene2_3 : MonoBehaviour {
	
	public PlayableBattle manager = null;
	
	private GameObject objWindow = null;
	private Image imgCurcle = null;
	private Image imgTap = null;
	private Image imgHand = null;
	
	// Use this for initialization
	void Start () {
		GameObject prefab = manager.ResourceLoad ("prefab/BattleUI/Tuto2_3");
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
