/*
 * Turns mouse presses into battle orders on a 3x3 terrain grid. Pressing a player who can act dims
 * the other units, lays out nine cell objects and adds an arrow. Dragging makes each cell under
 * the cursor receive PointerEnter. On release, a drag adds a CellMove toward the chosen cell, and
 * a click without a drag marks a living enemy as the target. State lives across frames in
 * startPos, isMove, targetPlayer, targetTimer and the moveSelView delegate. If the main loop ends
 * mid-press, Update tears the grid down and calls reset.
 */
using UnityEngine;

public class InputManagerTerrain : MonoBehaviour {

	public Manager manager;

	protected Vector2 startPos;
	protected bool isMove = false;
	/// <summary>
	/// Holds the current grid stage. It starts as MoveSelViewInit and becomes MoveSelViewLoop once
	/// the cells exist, so the grid is built only once per press.
	/// </summary>
	protected delegate void MoveSelView();
	protected MoveSelView moveSelView;

	public bool isCellView = false;
	protected Arrow arrow;
	/// <summary>
	/// The player being dragged. It stays null when nothing valid was pressed, which blocks the
	/// grid and the CellMove.
	/// </summary>
	protected SpineChara targetPlayer = default(SpineChara);
	/// <summary>
	/// Seconds the button has been held. The grid opens once this passes 0.1 s.
	/// </summary>
	protected float targetTimer = 0F;
	/// <summary>
	/// The nine live cells. Every CellTerrain gets this same array.
	/// </summary>
	GameObject[] objCell;

	// Use this for initialization
	protected void Start () {
		moveSelView = this.MoveSelViewInit;
	}

	// Update is called once per frame
	void Update () {
		// Leaving the main loop during a press undoes the press. The color restore skips
		// targetPlayer, matching the press-time dimming, which also left it untouched.
		if (manager.mainState != Manager.MainState.MainLoop) {
			if (isCellView) {
				MoveSelViewTerm ();
				isCellView = false;
				if (targetPlayer && !targetPlayer.isDead) {
					for(int i = 0; i < manager.playerSpine.Length; ++i) {
						if ((targetPlayer != manager.playerSpine [i]) && !manager.playerSpine [i].isDead) {
							SkeletonRenderer skeletonRenderer = manager.playerSpine [i].gameObject.GetComponent<SkeletonRenderer> ();
							Spine.Skeleton skeleton = skeletonRenderer.skeleton;
							ColorControllSpine colorControll = manager.playerSpine [i].gameObject.AddComponent<ColorControllSpine> ();
							colorControll.targetColor = new Color (1F, 1F, 1F, 1F);
							colorControll.skeleton = skeleton;
							colorControll.playTime = 0.2F;
						}
					}
					for(int i = 0; i < manager.enemySpine.Length; ++i) {
						if (!manager.enemySpine [i].isDead) {
							SkeletonRenderer skeletonRenderer = manager.enemySpine [i].gameObject.GetComponent<SkeletonRenderer> ();
							Spine.Skeleton skeleton = skeletonRenderer.skeleton;
							ColorControllSpine colorControll = manager.enemySpine [i].gameObject.AddComponent<ColorControllSpine>();
							colorControll.targetColor = new Color(1F, 1F, 1F, 1F);
							colorControll.skeleton = skeleton;
							colorControll.playTime = 0.2F;
						}
					}
				}
				reset ();
			}
			return;
		}
		// Presses are ignored while manager.isCellMove() reports true.
		if (Input.GetMouseButtonDown (0) && !manager.isCellMove ()) {
			// スタート座標を取得.
			startPos = Input.mousePosition;
			//マウスカーソルからRay（光線）を飛ばす.
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit = new RaycastHit();
			//もしRayが当たったらtrue.
			if (Physics.Raycast(ray, out hit)) {
				//Rayが当たったオブジェクトのGameObjectを取得.
				GameObject obj = hit.collider.gameObject;
				if (obj.tag == "Player") {
					// Spineコンポーネントを取得.
					targetPlayer = obj.GetComponent<SpineChara>();
					// A paralysed, sleeping or petrified player cannot be chosen. Clearing
					// targetPlayer keeps the grid and the move from starting.
					if (!targetPlayer.isParalysis && !targetPlayer.isSleep && !targetPlayer.isPetrify) {
						for(int i = 0; i < manager.playerSpine.Length; ++i) {
							if ((targetPlayer != manager.playerSpine [i]) && !manager.playerSpine [i].isDead) {
								SkeletonRenderer skeletonRenderer = manager.playerSpine [i].gameObject.GetComponent<SkeletonRenderer> ();
								Spine.Skeleton skeleton = skeletonRenderer.skeleton;
								// Other living players are tinted at once. Enemies instead fade
								// toward red over 0.24 s.
								skeleton.r = 0.2F;
								skeleton.g = 0.2F;
								skeleton.b = 1F;
								skeleton.a = 0.25F;
							}
						}
						for(int i = 0; i < manager.enemySpine.Length; ++i) {
							if (!manager.enemySpine [i].isDead) {
								SkeletonRenderer skeletonRenderer = manager.enemySpine [i].gameObject.GetComponent<SkeletonRenderer> ();
								Spine.Skeleton skeleton = skeletonRenderer.skeleton;
								ColorControllSpine colorControll = manager.enemySpine [i].gameObject.AddComponent<ColorControllSpine>();
								colorControll.targetColor = new Color(1F, 0.2F, 0.2F, 0.25F);
								colorControll.skeleton = skeleton;
								colorControll.playTime = 0.24F;
							}
						}
						//Cellの表示
						isCellView = true;
						// Players go onto the Ignore Raycast layer, which the default
						// Physics.Raycast skips, so drag raycasts can hit the cells under them.
						SetIgnoreRaycast (true);
						//矢印表示
						arrow = targetPlayer.gameObject.AddComponent<Arrow> ();
						arrow.spineChara = targetPlayer;
					} else {
						targetPlayer = null;
					}
				}
			}
		}

		if (Input.GetMouseButton (0) ) {
			// A drag counts once the cursor is 1.5% of the screen width from the press point, e.g.
			// 28.8 px on a 1920 px screen. isMove then stays true until release or reset.
			if (Vector2.Distance(startPos, Input.mousePosition) >= Screen.width * 0.015F) {
				isMove = true;
			}
			// The timer runs even with no target. It is zeroed on release.
			targetTimer += Time.deltaTime;
			// 一定時間経過
			if (targetPlayer && targetTimer > 0.1F) {
				// 戦術マップ展開.
				moveSelView();
			}
		}

		// Each frame of a drag, the cell under the cursor, found by its "CELL" name, gets
		// PointerEnter.
		if (isMove) {
			// Move状態
			// スタート座標を取得.
			startPos = Input.mousePosition;
			//マウスカーソルからRay（光線）を飛ばす.
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit = new RaycastHit();
			//もしRayが当たったらtrue.
			if (Physics.Raycast(ray, out hit)) {
				//Rayが当たったオブジェクトのGameObjectを取得.
				GameObject obj = hit.collider.gameObject;
				if (obj.name == "CELL") {
					CellTerrain cell = obj.GetComponent<CellTerrain>();
					Debug.Log(string.Format("Name:{0} V:{1} H:{2}", obj.name, cell.vertical, cell.horizontal));
					cell.PointerEnter ();
				}
			}
		}

		// Release fades every living player, the target included, and every living enemy back to
		// white over 0.2 s.
		if (Input.GetMouseButtonUp (0)) {
			// Button―Up状態
			// 戦術マップ解除
			MoveSelViewTerm ();
			isCellView = false;
			if (targetPlayer) {
				for(int i = 0; i < manager.playerSpine.Length; ++i) {
					if (!manager.playerSpine [i].isDead) {
						SkeletonRenderer skeletonRenderer = manager.playerSpine [i].gameObject.GetComponent<SkeletonRenderer> ();
						Spine.Skeleton skeleton = skeletonRenderer.skeleton;
						ColorControllSpine colorControll = manager.playerSpine [i].gameObject.AddComponent<ColorControllSpine> ();
						colorControll.targetColor = new Color (1F, 1F, 1F, 1F);
						colorControll.skeleton = skeleton;
						colorControll.playTime = 0.2F;
					}
				}
				for(int i = 0; i < manager.enemySpine.Length; ++i) {
					if (!manager.enemySpine [i].isDead) {
						SkeletonRenderer skeletonRenderer = manager.enemySpine [i].gameObject.GetComponent<SkeletonRenderer> ();
						Spine.Skeleton skeleton = skeletonRenderer.skeleton;
						ColorControllSpine colorControll = manager.enemySpine [i].gameObject.AddComponent<ColorControllSpine>();
						colorControll.targetColor = new Color(1F, 1F, 1F, 1F);
						colorControll.skeleton = skeleton;
						colorControll.playTime = 0.2F;
					}
				}
			}
			//Cellの処理
			if (isMove) {
				// The destination comes from the static MoveCell.targetVertical and
				// targetHorizontal, not from this class.
				if (targetPlayer) {
					// Moveに移行
					CellMove move = targetPlayer.gameObject.AddComponent<CellMove>();
					move.manager = manager;
					move.spineChara = targetPlayer;
					move.vertical = MoveCell.targetVertical;
					move.horizontal = MoveCell.targetHorizontal;
				}
			} else {
				//マウスカーソルからRay（光線）を飛ばす.
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit = new RaycastHit();
				//もしRayが当たったらtrue.
				if (Physics.Raycast(ray, out hit)) {
					//Rayが当たったオブジェクトのGameObjectを取得.
					GameObject obj = hit.collider.gameObject;
					// A click without a drag retargets. Every enemy's target flag is cleared
					// first, so only one enemy stays marked.
					if (obj.tag == "Enemy" && !obj.GetComponent<SpineChara>().isDead) {
						for(int i = 0;i<manager.enemySpine.Length;++i) {
							manager.enemySpine [i].setTarget (false);
						}
						// Spineコンポーネントを取得.
						SpineChara spineChara = obj.GetComponent<SpineChara>();
						spineChara.setTarget (true);
						//ターゲットマーク
						EnemyTarget arrow = spineChara.gameObject.AddComponent<EnemyTarget>();
						arrow.spineChara = spineChara;
						SkeletonRenderer skeletonRenderer = spineChara.gameObject.GetComponent<SkeletonRenderer> ();
						Spine.Skeleton skeleton = skeletonRenderer.skeleton;
						// The chosen enemy is set green, then ColorControllSpine fades it to white
						// over 0.24 s.
						skeleton.r = 0.2F;
						skeleton.g = 1F;
						skeleton.b = 0.2F;
						skeleton.a = 0.5F;
						ColorControllSpine colorControll = spineChara.gameObject.AddComponent<ColorControllSpine> ();
						colorControll.targetColor = new Color (1F, 1F, 1F, 1F);
						colorControll.skeleton = skeleton;
						colorControll.playTime = 0.24F;
					}
				}
			}
			// Per-press state is cleared on every release, whatever branch ran.
			targetPlayer = null;
			targetTimer = 0F;
			isMove = false;
		}
	}

	/// <summary>
	/// Resets the per-press fields and rearms the grid builder. It does not destroy cells;
	/// MoveSelViewTerm does that.
	/// </summary>
	public void reset() {
		isMove = false;
		isCellView = false;
		startPos = Vector2.zero;
		targetPlayer = null;
		targetTimer = 0F;
		moveSelView = this.MoveSelViewInit;
	}
	/// <summary>
	/// 戦術マップ初期化処理
	/// </summary>
	void MoveSelViewInit() {
		// 戦術マップ初期化.
		float[] vBase = new float[]{ -6.2F, -4.2F, -2.2F, -6.2F, -4.2F, -2.2F, -6.2F, -4.2F, -2.2F };
		// Index i pairs vBase[i] and hBase[i] + 2 as the first and third SetPos arguments with
		// vertical[i] and horizontal[i]. For example, i = 0 gives (-6.2, -0.7, 10) with vertical
		// 2, horizontal 2, and i = 4 gives (-4.2, -0.7, 4) with vertical 1, horizontal 1.
		float[] hBase = new float[]{ 8F, 8F, 8F, 2F, 2F, 2F, -4F, -4F, -4F };
		int[] vertical = new int[]{ 2, 1, 0, 2, 1, 0, 2, 1, 0 };
		int[] horizontal = new int[]{ 2, 2, 2, 1, 1, 1, 0, 0, 0 };
		// The prefab is loaded on each build, and nine copies are made from it.
		Object load = Resources.Load ("prefab/BattleUI/PlaneCell");
		objCell = new GameObject[9];
		for (int i = 0; i < objCell.Length; ++i) {
			objCell[i] = (GameObject)Instantiate (load);
			objCell [i].transform.SetPos (vBase[i], -0.7F, hBase[i] + 2F);
			objCell[i].name = "CELL";
			CellTerrain cell = objCell[i].AddComponent<CellTerrain>();
			cell.manager = manager;
			cell.objCell = objCell;
			cell.vertical = vertical[i];
			cell.horizontal = horizontal[i];
		}
		// Later calls during the same press hit the empty loop stage instead of rebuilding.
		moveSelView = this.MoveSelViewLoop;
	}

	/// <summary>
	/// 戦術マップループ処理
	/// </summary>
	void MoveSelViewLoop() {
	}

	/// <summary>
	/// 戦術マップ解除
	/// </summary>
	protected void MoveSelViewTerm() {
		// 戦術マップ解除.
		if (objCell != null) {
			// Every cell from the last build is destroyed. objCell keeps the destroyed references
			// until the next build replaces the array.
			for (int i = 0; i < objCell.Length; ++i) {
				Destroy (objCell [i]);
			}
		}
		//矢印解除.
		if (arrow != null) {
			arrow.Term ();
		}
		// Players return to the Default layer so the next press raycast can hit them.
		SetIgnoreRaycast (false);
		// 戦術マップ解除状態.
		moveSelView = this.MoveSelViewInit;
	}

	/// <summary>
	/// Acts on every entry in playerSpine, dead or alive.
	/// </summary>
	void SetIgnoreRaycast (bool ignore) {
		if (ignore) {
			for (int i = 0; i < manager.playerSpine.Length; ++i) {
				manager.playerSpine [i].gameObject.layer = LayerMask.NameToLayer ("Ignore Raycast");
			}
		} else {
			for (int i = 0; i < manager.playerSpine.Length; ++i) {
				manager.playerSpine [i].gameObject.layer = LayerMask.NameToLayer ("Default");
			}
		}
	}
}
