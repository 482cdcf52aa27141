using UnityEngine;

/// <summary>
/// Battle input on the UI move grid, the base of the tutorial input managers and the regular input
/// after the tutorial's move step. In MainLoop: a long press on a party member shows the nine UI
/// cells (prefab/BattleUI/Cell with MoveCell), a drag picks a cell, the release moves the member
/// there (CellMove); a tap on a living enemy makes it the target.
/// </summary>
public class InputManager : MonoBehaviour
{
	public Manager manager;

	protected Vector2 startPos;
	protected bool isMove;
	protected SpineChara targetPlayer;
	protected float targetTimer;
	protected delegate void MoveSelView();
	protected MoveSelView moveSelView;

	GameObject[] objCell;
	MoveCell currentCell;

	protected void Start()
	{
		moveSelView = MoveSelViewInit;
	}

	void Update()
	{
		if (manager.mainState != Manager.MainState.MainLoop)
		{
			if (objCell != null)
			{
				MoveSelViewTerm();
			}
			targetPlayer = null;
			targetTimer = 0f;
			isMove = false;
			return;
		}

		if (Input.GetMouseButtonDown(0) && !manager.isCellMove())
		{
			startPos = Input.mousePosition;
			GameObject obj = RaycastObject();
			if (obj != null && obj.tag == "Player")
			{
				targetPlayer = obj.GetComponent<SpineChara>();
				// The same refusals as InputManagerTerrain.
				if (targetPlayer.isDead || targetPlayer.isParalysis || targetPlayer.isSleep || targetPlayer.isPetrify)
				{
					targetPlayer = null;
				}
			}
		}

		if (Input.GetMouseButton(0))
		{
			if (Vector2.Distance(startPos, Input.mousePosition) >= Screen.width * 0.015f)
			{
				isMove = true;
			}
			targetTimer += Time.deltaTime;
			if (targetPlayer != null && targetTimer > 0.1f)
			{
				moveSelView();
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			MoveSelViewTerm();
			if (isMove)
			{
				if (targetPlayer != null)
				{
					CellMove move = targetPlayer.gameObject.AddComponent<CellMove>();
					move.manager = manager;
					move.spineChara = targetPlayer;
					move.vertical = MoveCell.targetVertical;
					move.horizontal = MoveCell.targetHorizontal;
				}
			}
			else
			{
				GameObject obj = RaycastObject();
				if (obj != null && obj.tag == "Enemy" && !obj.GetComponent<SpineChara>().isDead)
				{
					for (int i = 0; i < manager.enemySpine.Length; i++)
					{
						manager.enemySpine[i].setTarget(false);
					}
					SpineChara spineChara = obj.GetComponent<SpineChara>();
					spineChara.setTarget(true);
					EnemyTarget enemyTarget = spineChara.gameObject.AddComponent<EnemyTarget>();
					enemyTarget.spineChara = spineChara;
				}
			}
			targetPlayer = null;
			targetTimer = 0f;
			isMove = false;
		}
	}

	GameObject RaycastObject()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(ray, out hit))
		{
			return hit.collider.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Builds the nine UI cells over the player's grid, once per press.
	/// </summary>
	void MoveSelViewInit()
	{
		float[] cellX = { -6.2f, -4.2f, -2.2f, -6.2f, -4.2f, -2.2f, -6.2f, -4.2f, -2.2f };
		float[] cellZ = { 8f, 8f, 8f, 2f, 2f, 2f, -4f, -4f, -4f };
		// x_pos runs -2.2, -4.2, -6.2 for vertical 0..2 and z_pos -4, 2, 8 for horizontal 0..2.
		int[] vertical = { 2, 1, 0, 2, 1, 0, 2, 1, 0 };
		int[] horizontal = { 2, 2, 2, 1, 1, 1, 0, 0, 0 };
		GameObject prefab = (GameObject)Resources.Load("prefab/BattleUI/Cell");
		objCell = new GameObject[9];
		for (int i = 0; i < objCell.Length; i++)
		{
			objCell[i] = (GameObject)Instantiate(prefab);
			objCell[i].transform.SetParent(manager.uiCanvas2.transform, false);
			objCell[i].name = string.Format("CELL{0}", i);
			objCell[i].transform.localPosition = manager.calcWorldToScreen(new Vector3(cellX[i], 0.5f, cellZ[i]));
			MoveCell cell = objCell[i].GetComponent<MoveCell>();
			if (cell == null)
			{
				cell = objCell[i].AddComponent<MoveCell>();
			}
			cell.vertical = vertical[i];
			cell.horizontal = horizontal[i];
			cell.inputManager = this;
		}
		moveSelView = MoveSelViewLoop;
	}

	/// <summary>
	/// While the grid is up, the cell nearest the finger (within half a cell) is the pointed one,
	/// as the cells' pointer enter and exit events would report it.
	/// </summary>
	void MoveSelViewLoop()
	{
		Vector2 canvasSize = manager.rectTransFormCanvas2.sizeDelta;
		Vector3 pointer = new Vector3((Input.mousePosition.x / Screen.width - 0.5f) * canvasSize.x,
			(Input.mousePosition.y / Screen.height - 0.5f) * canvasSize.y, 0f);
		MoveCell nearest = null;
		float nearestDistance = 100f;
		for (int i = 0; i < objCell.Length; i++)
		{
			float distance = Vector3.Distance(pointer, objCell[i].transform.localPosition);
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearest = objCell[i].GetComponent<MoveCell>();
			}
		}
		if (nearest == currentCell)
		{
			return;
		}
		if (currentCell != null)
		{
			currentCell.PointerExit();
		}
		currentCell = nearest;
		if (currentCell != null)
		{
			currentCell.PointerEnter();
		}
	}

	protected void MoveSelViewTerm()
	{
		if (objCell != null)
		{
			for (int i = 0; i < objCell.Length; i++)
			{
				Destroy(objCell[i]);
			}
		}
		objCell = null;
		currentCell = null;
		moveSelView = MoveSelViewInit;
	}
}
