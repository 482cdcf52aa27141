/*
 * Shows the Tuto6 window with a looping hand animation and the 3×3 cell grid, then watches the
 * manager's GameObject for an InputManagerTutorial1. Once that component is gone, Term clears the
 * first player's target, removes the cells and the InputManagerTutorial2, and attaches a plain
 * InputManager wired to the manager. It then destroys the window and itself.
 */
using UnityEngine;

public class BattleTutorialScene6 : MonoBehaviour {

	public PlayableBattle manager;
	
	private GameObject objWindow;

	private GameObject[] objCell;

	private GameObject objHand;

	// Use this for initialization
	void Start () {
		
		var main = this.manager.ResourceLoad("prefab/BattleUI/Tuto6");
		
		this.objWindow = (GameObject)Instantiate(main);
		this.objWindow.transform.SetParent(this.manager.uiCanvas2.transform, false);

		this.objHand = this.objWindow.transform.FindChild("Hand").gameObject;

		// Moves the hand in local space to (-284, -286) over 2 seconds after a 1-second delay,
		// then restarts from its start position.
		iTween.MoveTo(this.objHand, iTween.Hash(
			"x", -284f,
			"y", -286f,
			"time", 2f,
			"delay", 1f,
			"islocal", true,
			"looptype", iTween.LoopType.loop
			));

		this.CreateMoveCell();

		this.manager.someoneAction = false;
	}
	
	// Update is called once per frame
	void Update () {
	
		// If no InputManagerTutorial1 is present on the first Update, Term runs at once.
		if (this.manager.gameObject.GetComponent<InputManagerTutorial1>()) {
			return;
		}

		this.Term();
	}

	/// <summary>
	/// 後始末.
	/// </summary>
	void Term() {

		this.manager.playerSpine[0].setTarget(false);

		for (int i = 0; i < this.objCell.Length; ++i) {
			
			Destroy(this.objCell[i]);
		}

		Destroy(this.manager.gameObject.GetComponent<InputManagerTutorial2>());

		var script = this.manager.gameObject.AddComponent<InputManager>();
		script.manager = this.manager;

		Destroy(this.objWindow);
		Destroy(this);
	}

	/// <summary>
	/// 移動セルを生成.
	/// </summary>
	private void CreateMoveCell() {
		
		// This is the same grid as the Tuto2 step: index i is column i % 3 and row i / 3.
		float[] cellX = {-6.20f, -4.20f, -2.20f, -6.20f, -4.20f, -2.20f, -6.20f, -4.20f, -2.20f};
		float[] cellZ = { 8.00f,  8.00f,  8.00f,  2.00f,  2.00f,  2.00f, -4.00f, -4.00f,-4.00f};
		
		var main = AppMain.GetInstance().ResourceLoad("prefab/BattleUI/Cell");
		main.transform.localScale = new Vector3(1.38f, 2.00f, 1);

		this.objCell = new GameObject[9];
		
		// 移動セルを生成.
		for (int i = 0; i < this.objCell.Length; ++i) {

			var pos = new Vector3(cellX[i], 0.5f, cellZ[i]);
			this.objCell[i] = (GameObject)Instantiate(main);
			this.objCell[i].transform.SetParent(this.manager.uiCanvas2.transform, false);
			this.objCell[i].name = string.Format("CELL{0}", i);
			this.objCell[i].transform.localPosition = this.manager.calcWorldToScreen(pos);
		}
	}
}
