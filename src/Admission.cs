using UnityEngine;

/// <summary>
/// The wave's entrance: living players run from where they stand to their cells, the enemies run
/// in from beyond the right edge. When the run is over (and the background has loaded) it removes
/// the loading text and the black "Develop" panel and destroys itself; AdmissionLoop waits for that.
/// </summary>
public class Admission : MonoBehaviour
{
	public Manager manager;
	public AssetBGFile assetBGFile;

	// Length of the run in (scaled) seconds, and how far right the enemies start.
	const float RUN_TIME = 1.2f;
	const float ENEMY_START_X = 12f;

	float timer;

	void Start()
	{
		for (int i = 0; i < manager.playerSpine.Length; i++)
		{
			SpineChara spine = manager.playerSpine[i];
			if (!spine.isDead)
			{
				spine.GetComponent<MoveControll>().setMove(spine.transform.position, spine.vecBasePosition, RUN_TIME, true);
			}
		}
		for (int i = 0; i < manager.enemySpine.Length; i++)
		{
			SpineChara spine = manager.enemySpine[i];
			spine.transform.position = spine.vecBasePosition + new Vector3(ENEMY_START_X, 0f, 0f);
			spine.GetComponent<MoveControll>().setMove(spine.transform.position, spine.vecBasePosition, RUN_TIME, true);
		}
	}

	void Update()
	{
		timer += Time.deltaTime;
		if (timer < RUN_TIME || !assetBGFile.GetLoad())
		{
			return;
		}

		// Everyone stands exactly on the cell when the fight begins.
		for (int i = 0; i < manager.playerSpine.Length; i++)
		{
			if (!manager.playerSpine[i].isDead)
			{
				manager.playerSpine[i].transform.position = manager.playerSpine[i].vecBasePosition;
			}
		}
		for (int i = 0; i < manager.enemySpine.Length; i++)
		{
			manager.enemySpine[i].transform.position = manager.enemySpine[i].vecBasePosition;
		}

		if (manager.objTextLoad != null)
		{
			Destroy(manager.objTextLoad);
		}
		if (manager.uiBlack != null)
		{
			Destroy(manager.uiBlack);
		}
		Destroy(this);
	}
}
