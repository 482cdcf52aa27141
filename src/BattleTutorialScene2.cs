/*
 * Shows the Tuto2 window on the manager's uiCanvas2 together with a 3×3 grid of cell markers. On
 * the first mouse-button release it removes the window, the cells and this component. Start builds
 * everything, and Term owns the teardown, so it must destroy every entry in objCell.
 */
using UnityEngine;

public class BattleTutorialScene2 : MonoBehaviour {

	public PlayableBattle manager;

	private GameObject objWindow;

	private GameObject[] objCell;

	// Use this for initialization
	void Start () {

		var main = this.manager.ResourceLoad("prefab/BattleUI/Tuto2");

		this.objWindow = (GameObject)Instantiate(main);
		this.objWindow.transform.SetParent(this.manager.uiCanvas2.transform, false);

		this.CreateMoveCell();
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

		for (int i = 0; i < this.objCell.Length; ++i) {

			Destroy(this.objCell[i]);
		}

		Destroy(this.objWindow);
		Destroy(this);
	}

	/// <summary>
	/// 移動セルを生成.
	/// </summary>
	private void CreateMoveCell() {
		
		// Index i maps to column i % 3 and row i / 3; for example i = 4 gives world point (-4.2,
		// 0.5, 2.0) and the name CELL4.
		float[] cellX = {-6.20f, -4.20f, -2.20f, -6.20f, -4.20f, -2.20f, -6.20f, -4.20f, -2.20f};
		float[] cellZ = { 8.00f,  8.00f,  8.00f,  2.00f,  2.00f,  2.00f, -4.00f, -4.00f,-4.00f};
		
		var main = AppMain.GetInstance().ResourceLoad("prefab/BattleUI/Cell");
		// The scale is set on the loaded object before cloning, so every instantiated cell
		// inherits it.
		main.transform.localScale = new Vector3(1.38f, 2.00f, 1);

		this.objCell = new GameObject[9];
		
		// 移動セルを生成.
		for (int i = 0; i < this.objCell.Length; ++i) {

			var pos = new Vector3(cellX[i], 0.5f, cellZ[i]);
			this.objCell[i] = (GameObject)Instantiate(main);
			// With worldPositionStays false the cell keeps its local values, and the localPosition
			// set below is then relative to uiCanvas2.
			this.objCell[i].transform.SetParent(this.manager.uiCanvas2.transform, false);
			this.objCell[i].name = string.Format("CELL{0}", i);
			this.objCell[i].transform.localPosition = this.manager.calcWorldToScreen(pos);
		}
	}
}
