/*
 * Marks the current battle as cleared without fighting: Start blocks player input, jumps the wave
 * count to maxWave and recomputes the reward totals from master data, and the first Update
 * destroys the component.
 */
using UnityEngine;

public class ForceClear : MonoBehaviour {
	public	Manager			manager;
	public	GoldItemView	goldItemView;
	public	bool			isEventClear;

	// Use this for initialization
	void Start () {
		// プレイヤー入力を持たせない（擬似的な夢）
		manager.someoneAction = true;

		// ウェーブ数をMaxに入れて入場前にリザルト参照させる
		manager.wave = manager.maxWave;

		// 取得exp＆Gold＆ドロップアイテムを初期化する
		manager.appData.battleResult.exp = 0;
		goldItemView.goldNum = 0;
		goldItemView.dropMedals.Clear();
		goldItemView.itemIds.Clear();

		// Adds the exp and gold of every enemy in every enemy group in masterEnemyGroups; a medal
		// or item id is added whenever it is nonzero and dropRate is positive, with no random
		// roll.
		foreach( long key in manager.appData.masterEnemyGroups.Keys ) {
			// EnemyGroupからEnemyDataを取得（MasterEnemy）
			long[]	enemyIdTable = manager.appData.masterEnemyGroups[key].enemyIds;

			// EnemyGroupから位置情報を取得
			long[]	positionTable = manager.appData.masterEnemyGroups[key].positions;

			for( int	i = 0;i < enemyIdTable.Length;i++ ) {
				MasterEnemyData	masterEnemyData = manager.appData.masterEnemies[enemyIdTable[i]];
				MasterMonsterData	masterMonsterData = manager.appData.masterMonsters[masterEnemyData.masterMonsterId];

				manager.appData.battleResult.exp += masterEnemyData.exp;

				// ドロップ判定
				goldItemView.goldNum += masterEnemyData.gold;
				if( masterEnemyData.masterDropMedalId != 0 && masterEnemyData.dropRate > 0 ) {
					goldItemView.dropMedals.Add( masterEnemyData.masterDropMedalId );
				}
				if( masterEnemyData.masterItemId != 0 && masterEnemyData.dropRate > 0 ) {
					goldItemView.itemIds.Add( masterEnemyData.masterItemId );
				}
			}
		}

		// イベントのみ敵グループから取得したgoldItemViewの報酬を0にする
		// イベントの場合はExp,Gold,Itemsは一緒にサーバから受け取る
		if( isEventClear ) {
			manager.appData.battleResult.exp = 0;
			goldItemView.goldNum = 0;
			goldItemView.dropMedals.Clear();
			goldItemView.itemIds.Clear();
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Removing the component here makes Start's work happen a single time.
		Destroy( this );
	}
}
