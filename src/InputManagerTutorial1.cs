/*
 * Tutorial input that lets the player press and drag a player character to order one cell move,
 * then removes itself. A press on an object tagged Player tints its skeleton blue, and holding
 * past 0.3 s shows the move selection. On release the colour is restored. If the drag was long
 * enough and MoveCell holds a nonzero direction, it attaches a CellMove with that direction and
 * ends.
 */
using UnityEngine;

public class InputManagerTutorial1 : InputManager {

	// Use this for initialization
	void Start () {
	
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {

		if(Input.GetMouseButtonDown(0) && !this.manager.isCellMove()) {

			this.startPos = Input.mousePosition;
			
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit = new RaycastHit();

			// 自分をタップしたか?.
			if (Physics.Raycast(ray, out hit)) {

				GameObject obj = hit.collider.gameObject;
				
				if (obj.tag == "Player") {

					this.targetPlayer = obj.GetComponent<SpineChara>();
					SkeletonRenderer skelton = this.targetPlayer.gameObject.GetComponent<SkeletonRenderer>();

					Spine.Skeleton skeleton = skelton.skeleton;
					skeleton.r = 0.2f;
					skeleton.g = 0.2f;
					skeleton.b = 1.0f;
				}
			}
		}

		if(Input.GetMouseButton(0)) {

			// The drag threshold is 5% of the screen width, for example 54 pixels on a 1080-wide
			// screen; once passed, isMove stays true until release.
			if(Vector2.Distance(this.startPos, Input.mousePosition) >= Screen.width * 0.05f) {
				
				this.isMove = true;
            }

			this.targetTimer += Time.deltaTime;

			if (this.targetPlayer != null && this.targetTimer > 0.3f) {

				this.moveSelView();
			}
        }

		if (Input.GetMouseButtonUp(0)) {

			this.MoveSelViewTerm();

			if (this.targetPlayer != null) {

				SkeletonRenderer skelton = this.targetPlayer.gameObject.GetComponent<SkeletonRenderer>();
				
				Spine.Skeleton skeleton = skelton.skeleton;
				skeleton.r = 1.0f;
				skeleton.g = 1.0f;
				skeleton.b = 1.0f;
			}

			if (this.isMove && this.targetPlayer) {

				// 指示を出さないかぎり、動かないように設定.
				if (MoveCell.targetVertical != 0 || MoveCell.targetHorizontal != 0) {

					var item = targetPlayer.gameObject.AddComponent<CellMove>();
					item.manager = this.manager;
					item.spineChara = this.targetPlayer;
					item.vertical   = MoveCell.targetVertical;
					item.horizontal = MoveCell.targetHorizontal;
					
					// Destroy is deferred, so the resets below still run in this frame.
					this.Term();
                }
			}

			this.targetPlayer = null;
			this.targetTimer = 0;
        	this.isMove = false;
		}
	}

	/// <summary>
	/// 後始末.
	/// </summary>
	void Term () {

		Destroy(this);
	}
}
