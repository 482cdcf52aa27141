using UnityEngine;

public class BattleTutorialScene8 : MonoBehaviour {

	public PlayableBattle manager;

	private GameObject objWindow;

	// Use this for initialization
	void Start () {
			
		var main = this.manager.ResourceLoad("prefab/BattleUI/Tuto8");

		this.objWindow = (GameObject)Instantiate(main);
		this.objWindow.transform.SetParent(this.manager.uiCanvas2.transform, false);
	}
	
	// Update is called once per frame
	void Update () {
	
		if (Input.GetMouseButtonUp(0)) {
			
			this.Term();
		}
	}

	/// <summary>
	/// 後始末.
	/// </summary>
	void Term() {
		
		Destroy(this.objWindow);
		Destroy(this);
	}

}
