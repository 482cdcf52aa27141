/*
 * Handles player input for a tutorial step that accepts only a drag onto one target cell. On
 * press, when no cell move is running, it raycasts and, if a Player-tagged object is hit, tints
 * that character blue and remembers it. While the button is held, moving at least 5% of the screen
 * width marks a drag, and after 0.3 seconds of holding the move-selection view is shown. On
 * release the view and tint are cleared. A drag ending on vertical 2, horizontal 0 adds a CellMove
 * for that character and removes this handler.
 */
using UnityEngine;

public class InputManagerTutorial2_1 : InputManager {
	
	// Use this for initialization
	void Start () {
		base.Start ();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonDown(0) && manager.isCellMove() == false) {
			startPos = Input.mousePosition;
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit raycastHit = new RaycastHit ();
			if (Physics.Raycast (ray, out raycastHit)) {
				GameObject obj = raycastHit.collider.gameObject;
				if (obj.tag == "Player") {
					targetPlayer = obj.GetComponent<SpineChara> ();
					SkeletonRenderer playerAnim = targetPlayer.gameObject.GetComponent<SkeletonRenderer> ();
					Spine.Skeleton skeleton = playerAnim.skeleton;
					skeleton.r = 0.2f;
					skeleton.g = 0.2f;
					skeleton.b = 1.0f;
				}
			}
		}
		if (Input.GetMouseButton(0)) {
			// On a 1080-pixel-wide screen the drag threshold is 54 pixels.
			if (Vector2.Distance(startPos, Input.mousePosition) >= Screen.width * 0.05f) {
				isMove = true;
			}
			
			// 1フレームずつ加算
			targetTimer += Time.deltaTime;
			if (targetPlayer != null && targetTimer > 0.3f) {
				moveSelView ();
			}
		}
		if (Input.GetMouseButtonUp(0)) {
			
			// UI移動選択表示を終了する
			MoveSelViewTerm ();
			
			// ハイライト表示を終了する
			if (targetPlayer != null) {
				SkeletonRenderer playerAnim = targetPlayer.gameObject.GetComponent<SkeletonRenderer> ();
				Spine.Skeleton skeleton = playerAnim.skeleton;
				skeleton.r = 1.0f;
				skeleton.g = 1.0f;
				skeleton.b = 1.0f;
			}
			
			// 移動許可を出す
			if (isMove && targetPlayer
			    && MoveCell.targetVertical == 2 && MoveCell.targetHorizontal == 0) {	// 左Cell以外なら移動キャンセル
				CellMove cellMove = targetPlayer.gameObject.AddComponent<CellMove> ();
				cellMove.manager = manager;
				cellMove.spineChara = targetPlayer;
				cellMove.vertical = MoveCell.targetVertical;
				cellMove.horizontal = MoveCell.targetHorizontal;
				Term ();
			}
			// These resets still run after Term, because Destroy takes effect at the end of the
			// frame.
			targetPlayer = null;
			targetTimer = 0.0f;
			isMove = false;
		}
	}
	
	void Term()
	{
		Destroy (this);
	}
}
