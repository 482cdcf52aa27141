/*
 * Shows the Tuto2_15 window with a looping hand animation and nine cell markers, then lets
 * characters move until the tutorial input handler is gone. Start spawns the window, starts the
 * hand tween, builds the cells and clears manager.someoneAction. Update returns while an
 * InputManagerTutorial1 is still on the manager's object. Once it is absent, Term clears the first
 * player's target mark and destroys the cells. It then swaps InputManagerTutorial2 for a plain
 * InputManager wired to the manager, and removes the window and this component.
 */
using UnityEngine;

public class BattleTutorialScene2_15 : MonoBehaviour {
	
	public PlayableBattle manager = null;
	private GameObject objWindow = null;
	private GameObject[] objCell = null;
	
	private GameObject objHand = null;
	
	// Use this for initialization
	void Start () {
		GameObject prefab = manager.ResourceLoad ("prefab/BattleUI/Tuto2_15");
		objWindow = GameObject.Instantiate (prefab) as GameObject;
		objWindow.transform.SetParent (manager.uiCanvas2.transform, false);
		
		objHand = objWindow.transform.FindChild ("Hand").gameObject;
		iTween.MoveTo (objHand, iTween.Hash("x", -204.0f,"y", -306.0f,"time", 2.0f,"delay", 1.0f, "islocal", true, "looptype", iTween.LoopType.loop));
		
		CreateMoveCell ();
		manager.someoneAction = false;	// キャラ移動を許可する
	}
	
	// Update is called once per frame
	void Update () {
		if (manager.gameObject.GetComponent<InputManagerTutorial1> ()) {
			return;
		}
		Term ();
	}
	
	void Term()
	{
		manager.playerSpine [0].setTarget (false);
		for (int i = 0; i < objCell.Length; i++) {
			Destroy(objCell[i]);
		}
		Destroy (manager.gameObject.GetComponent<InputManagerTutorial2>());
		InputManager inputManager = manager.gameObject.AddComponent<InputManager> ();
		inputManager.manager = manager;
		Destroy (objWindow);
		Destroy (this);
	}
	
	void CreateMoveCell()
	{
		// The cells form 3 columns (x -6.2, -4.2, -2.2) by 3 rows (z 8, 2, -4), so index 4 sits at
		// (-4.2, 0.5, 2) before conversion to screen space.
		float[] cellVecX = new float[9]{ -6.2f, -4.2f, -2.2f,
			-6.2f, -4.2f, -2.2f,
			-6.2f, -4.2f, -2.2f };
		float[] cellVecZ = new float[9]{ 8.0f, 8.0f, 8.0f,
			2.0f, 2.0f, 2.0f,
			-4.0f, -4.0f, -4.0f };
		GameObject prefabCell = AppMain.GetInstance().ResourceLoad ("prefab/BattleUI/Cell");
		prefabCell.transform.localScale = new Vector3 (1.38f, 2.0f, 1);
		objCell = new GameObject[9];
		for (int i = 0; i < objCell.Length; i++) {
			Vector3 cellPos = new Vector3 (cellVecX [i], 0.5f, cellVecZ [i]);
			objCell [i] = GameObject.Instantiate (prefabCell) as GameObject;
			objCell [i].transform.SetParent (manager.uiCanvas2.transform, false);
			objCell [i].name = string.Format ("CELL{0}", i);
			objCell [i].transform.localPosition = manager.calcWorldToScreen (cellPos);
		}
	}
}
