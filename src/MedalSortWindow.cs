/*
 * Lets the player pick a medal sort order. Each button in sortObjArray maps to the sort type with
 * the same index, and the current choice is drawn in yellow. A changed choice is stored in the
 * backup data and reported through onUpdateSort.
 */
using System;
using UnityEngine;

public class MedalSortWindow : MonoBehaviour
{
	public class SortData
	{
		public GameObject obj;
		public UILabel nameLabel;
		public ConstData.SortType type;

		public SortData(GameObject obj, ConstData.SortType type)
		{
			this.obj = obj;
			this.type = type;
			this.nameLabel = obj.transform.Find("Label").GetComponent<UILabel>();
		}
	}

	public System.Action onUpdateSort;
	public CommonWindow mainWindow;
	public GameObject[] sortObjArray;

	private AppData appData;
	private SortData[] sortDataArray;
	private SortData selectSortData;

	private void Start()
	{
		this.appData = AppData.GetInstance();

		this.sortDataArray = new SortData[this.sortObjArray.Length];
		for (int i = 0; i < this.sortObjArray.Length; ++i) {
			// The index is cast to the sort type, so sortObjArray must list its buttons in enum
			// order.
			this.sortDataArray[i] = new SortData(this.sortObjArray[i], (ConstData.SortType)i);
		}

		// The stored sort type must match one entry; otherwise selectSortData is null and the next
		// line throws.
		this.selectSortData = Array.Find(this.sortDataArray, (data) => data.type == this.appData.backupData.sortType);
		this.selectSortData.nameLabel.color = Color.yellow;
	}

	public void OnClickButton(GameObject obj)
	{
		this.selectSortData.nameLabel.color = Color.white;
		
		this.selectSortData = Array.Find(this.sortDataArray, (data) => data.obj == obj);
		this.selectSortData.nameLabel.color = Color.yellow;

		if (this.appData.backupData.sortType != this.selectSortData.type)
		{
			this.appData.backupData.sortType = this.selectSortData.type;
			if (this.onUpdateSort != null)
			{
				this.onUpdateSort();
			}
		}

		this.Close();
	}

	// 親ウィンドウを指定して表示する
	public void Show(CommonWindow parent)
	{	
		// Close is registered with the escape handler here and removed again in Close, so the back
		// key closes this window.
		AppMain.GetInstance().AddEscape(this.Close);
		this.mainWindow.Show(parent);
	}

	// ウィンドウを閉じる
	public void Close()
	{
		AppMain.GetInstance().RemoveEscape(this.Close);
		this.mainWindow.Hide();
	}
}
