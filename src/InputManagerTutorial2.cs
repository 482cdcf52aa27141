/*
 * Lets the player pick a single enemy target by releasing over a living object tagged Enemy. Every
 * enemy's target flag is cleared, the tapped one is set, and an EnemyTarget pointing at it is
 * added. It keeps running until another component removes it and never destroys itself.
 */
using UnityEngine;

/// <summary>
/// シングルターゲットを選択.
/// </summary>
public class InputManagerTutorial2 : InputManager {

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		if(Input.GetMouseButtonUp(0)) {

			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit = new RaycastHit();
			
			// 敵キャラクターをタップしたら.
            if (Physics.Raycast(ray, out hit)) {

                GameObject obj = hit.collider.gameObject;

                if (obj.tag == "Enemy") {

                    if (obj.GetComponent<SpineChara>().isDead) {
                        return;
                    }

                    // ターゲット状態をクリアして.
                    for (int i = 0; i < this.manager.enemySpine.Length; ++i) {

                        this.manager.enemySpine[i].setTarget(false);
                    }
						
                    // ターゲットON.
                    SpineChara spine = obj.GetComponent<SpineChara>();

                    spine.setTarget(true);

                    // ターゲot.
                    EnemyTarget item = spine.gameObject.AddComponent<EnemyTarget>();
                    // A new EnemyTarget is added on every accepted tap, including repeat taps on
                    // the same enemy.
                    item.spineChara = spine;
                }
			}
		}
	}
}
