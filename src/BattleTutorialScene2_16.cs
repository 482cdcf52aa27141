/*
 * Shows the Tuto2_16 tutorial window one second after starting and removes it on the next mouse or
 * touch release. A delegate table indexed by Scene2_12State is filled in Start and called by
 * Update. DamageViewWait spawns the window under manager.uiCanvas2 once the timer passes 1.0 and
 * moves to TapWait. TapWait destroys the window and this component on release.
 */
using System;
using UnityEngine;

public class BattleTutorialScene2_16 : MonoBehaviour
{
	public enum Scene2_12State
	{
		DamageViewWait,
		TapWait,
		MaxLength,
	}
    
	public delegate void taskFunction();
	public struct funcArray
	{
		public taskFunction funcTable;
	};

	public PlayableBattle manager = null;
	
	private GameObject objWindow = null;
	private float timer = 0.0f;

	private funcArray[] taskTable;
	Scene2_12State scene2_12State;
	
	
	// Use this for initialization
	void Start () {
		taskTable = new funcArray[(int)Scene2_12State.MaxLength];
		taskTable[(int)Scene2_12State.DamageViewWait].funcTable = DamageViewWait;
		taskTable[(int)Scene2_12State.TapWait].funcTable = TapWait;
	}
	
	// Update is called once per frame
	void Update () {
		taskTable[(int)scene2_12State].funcTable();
	}
	
	void DamageViewWait()
	{
		timer += Time.deltaTime;
		if (1.0f < timer)
		{
			GameObject prefab = manager.ResourceLoad ("prefab/BattleUI/Tuto2_16");
			objWindow = UnityEngine.Object.Instantiate (prefab);
			objWindow.transform.SetParent (manager.uiCanvas2.transform, false);
			scene2_12State = Scene2_12State.TapWait;
		}
	}
	
	void TapWait()
	{
		if (Input.GetMouseButtonUp(0))
		{
			Term();
		}
	}
	
	void Term()
	{
		Destroy(objWindow);
		Destroy(this);
	}
}
