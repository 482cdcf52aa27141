/*
 * Lets the player pick an attack target by tapping. On each release it raycasts from the main
 * camera, and if the hit object is tagged Enemy and its SpineChara is not dead, it clears every
 * enemy's target mark, marks the hit one and attaches an EnemyTarget to it.
 */
using UnityEngine;

public class InputManagerTutorial2_2 : InputManager {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonUp(0))
		{
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit raycastHit = new RaycastHit ();
			if (Physics.Raycast (ray, out raycastHit)) {
				GameObject obj = raycastHit.collider.gameObject;
				if (obj.tag == "Enemy" && obj.GetComponent<SpineChara>().isDead == false) {
					for (int i = 0; i < manager.enemySpine.Length; i++) {
						manager.enemySpine [i].setTarget (false);
					}
					SpineChara targetEnemy = obj.GetComponent<SpineChara> ();
					targetEnemy.setTarget (true);
					EnemyTarget enemyTarget = targetEnemy.gameObject.AddComponent<EnemyTarget>();
					enemyTarget.spineChara = targetEnemy;
				}
			}
		}
	}
}
