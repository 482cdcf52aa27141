using UnityEngine;

public class BattleTutorialScene1 : MonoBehaviour {

	public PlayableBattle manager;

	private GameObject objWindow;

	// Use this for initialization
	void Start () {
			
		var main = this.manager.ResourceLoad("prefab/BattleUI/Tuto1");

		this.objWindow = (GameObject)Instantiate(main);
		this.objWindow.transform.SetParent(this.manager.uiCanvas2.transform, false);
	}
	
	// Update is called once per frame
	void Update () {
	
		// Any release of a tap or click closes the window, wherever it lands.
		if (Input.GetMouseButtonUp(0)) {
			
			this.Term();
		}
	}

	/// <summary>
	/// 後始末.
	/// </summary>
	void Term() {
		
		// The hint window is destroyed first, then this component.
		Destroy(this.objWindow);
		Destroy(this);
	}
}
