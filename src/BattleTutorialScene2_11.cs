/*
 * Shows the Tuto2_11 window and fills the first player's skill gauge to its maximum on start. On
 * the first mouse-button release it clears skillGageNotAccumulate on every player, then destroys
 * the window and this component.
 */
using UnityEngine;

public class BattleTutorialScene2_11 : MonoBehaviour {

	public PlayableBattle manager;
	
	private GameObject objWindow;
	
	// Use this for initialization
	void Start () {
		
		var main = this.manager.ResourceLoad("prefab/BattleUI/Tuto2_11");
		
		this.objWindow = (GameObject)Instantiate(main);
		this.objWindow.transform.SetParent(this.manager.uiCanvas2.transform, false);

		this.manager.playerSpine[0].currentSkillGauge = this.manager.playerSpine[0].maxSkillGauge;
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

		// Runs over all of playerSpine, not only index 0, whose gauge Start filled.
		for (int i = 0; i < this.manager.playerSpine.Length; ++i) {
			
			this.manager.playerSpine[i].skillGageNotAccumulate = false;
		}

		Destroy(this.objWindow);
		Destroy(this);
	}
}
