/*
 * Points the player at the third enemy and waits until it is tapped. Start spawns the Tuto2_5
 * window and places its circle, tap and hand images relative to enemySpine[2]'s screen position.
 * Update raycasts from the main camera on each release. Only a hit on that enemy while it is alive
 * clears every enemy's target mark, marks it, attaches an EnemyTarget and calls Term. Term adds an
 * InputManagerTutorial2 wired to the manager, sets isTutorial3, and removes the window and this
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleTutorialScene2_5 : MonoBehaviour {
	
	public PlayableBattle manager = null;

	private GameObject objWindow = null;
	private Image imgCurcle = null;
	private Image imgTap = null;
	private Image imgHand = null;
	
	// Use this for initialization
	void Start () {
		GameObject prefab = manager.ResourceLoad ("prefab/BattleUI/Tuto2_5");
		objWindow = GameObject.Instantiate (prefab) as GameObject;
		objWindow.transform.SetParent (manager.uiCanvas2.transform, false);
		
		// These are read from the spawned window, so positions are set on the shown window.
		imgCurcle = objWindow.transform.FindChild ("TapCurcle").GetComponent<Image> ();
		imgTap = objWindow.transform.FindChild ("Tap").gameObject.GetComponent<Image> ();
		imgHand = objWindow.transform.FindChild ("Hand").gameObject.GetComponent<Image> ();

		// For example, a screen position of (100, 50) puts the circle and tap image at (100, 114)
		// and the hand at (100, 8), 106 units below them.
		Vector3 calcPos = manager.enemySpine [2].screenPos;
		calcPos.y += 64.0f;
		imgCurcle.rectTransform.localPosition = calcPos;
		imgTap.rectTransform.localPosition = calcPos;
		calcPos.y -= 106.0f;
		imgHand.rectTransform.localPosition = calcPos;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonUp(0))
		{
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit raycastHit = new RaycastHit ();
			if (Physics.Raycast (ray, out raycastHit)) {
				GameObject obj = raycastHit.collider.gameObject;
				if (obj == manager.enemySpine[2].gameObject && obj.GetComponent<SpineChara>().isDead == false) {
					for (int i = 0; i < manager.enemySpine.Length; i++) {
						manager.enemySpine [i].setTarget (false);
					}
					SpineChara targetEnemy = obj.GetComponent<SpineChara> ();
					targetEnemy.setTarget (true);
					EnemyTarget enemyTarget = targetEnemy.gameObject.AddComponent<EnemyTarget>();
					enemyTarget.spineChara = targetEnemy;
					Term ();
				}
			}
		}
	}
	
	void Term()
	{
		InputManagerTutorial2 inputManager = manager.gameObject.AddComponent<InputManagerTutorial2> ();
		inputManager.manager = manager;
		manager.isTutorial3 = true;
		Destroy (objWindow);
		Destroy (this);
	}
}
