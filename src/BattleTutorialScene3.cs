/*
 * Shows the Tuto3 window with tap markers placed over the second enemy, then waits until that
 * living enemy is tapped. The tap makes it the only target and adds an EnemyTarget to it. Term
 * then hands input to a new InputManagerTutorial2, sets isTutorial3 and removes the window and
 * this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleTutorialScene3 : MonoBehaviour {

	public PlayableBattle manager;

	private GameObject objWindow;

	private Image imgCurcle;

	private Image imgTap;

	private Image imgHand;

	// Use this for initialization
	void Start () {

		var main = this.manager.ResourceLoad("prefab/BattleUI/Tuto3");
		
		this.objWindow = (GameObject)Instantiate(main);
		this.objWindow.transform.SetParent(this.manager.uiCanvas2.transform, false);

		this.imgCurcle = this.objWindow.transform.FindChild("TapCurcle").GetComponent<Image>();
		this.imgTap = this.objWindow.transform.FindChild("Tap").gameObject.GetComponent<Image>();
		this.imgHand = this.objWindow.transform.FindChild("Hand").gameObject.GetComponent<Image>();
		
		Vector3 pos = this.manager.enemySpine[1].screenPos;
		// The circle and tap images sit 64 above enemySpine[1].screenPos and the hand 192 below
		// it; for a screen y of 100 they land at 164 and -92.
		pos.y +=64;
		
		this.imgCurcle.rectTransform.localPosition = pos;
		this.imgTap.rectTransform.localPosition = pos;
		
		pos.y -=256;
		
		this.imgHand.rectTransform.localPosition = pos;
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetMouseButtonUp(0)) {

			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit = new RaycastHit();

			// 敵キャラクターをタップしたら.
			if (Physics.Raycast(ray, out hit)) {

				GameObject obj = hit.collider.gameObject;

				// Any other hit, a dead enemy or a miss leaves the tutorial waiting for the next
				// release.
				if (obj == this.manager.enemySpine[1].gameObject && !obj.GetComponent<SpineChara>().isDead) {

					// ターゲット状態をクリアして.
					for (int j = 0; j < this.manager.enemySpine.Length; ++j) {

						this.manager.enemySpine[j].setTarget(false);
					}

					// ターゲットON.
					SpineChara spine = obj.GetComponent<SpineChara>();

					spine.setTarget(true);

					// ターゲot.
					EnemyTarget item = spine.gameObject.AddComponent<EnemyTarget>();
					item.spineChara = spine;

					this.Term();
				}
			}
		}
	}
	
	/// <summary>
	/// 後始末.
	/// </summary>
	void Term() {
		
		var script = this.manager.gameObject.AddComponent<InputManagerTutorial2>();
		script.manager = this.manager;

		this.manager.isTutorial3 = true;

		Destroy(this.objWindow);
		Destroy(this);
	}
}
