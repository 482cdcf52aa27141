/*
 * Fetches the enemy list of one quest for the current user and rebuilds appData.masterEnemies from
 * it. Unlike the combined battle data request, it touches only this one table.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WebAPI.Area.QuestEnemies
{
	public class Get : Base
	{
		public int areaId;
		public int questId;

		/// <summary>
		/// ｺﾝｽﾄﾗｸﾀ
		/// </summary>
		public Get()
		{
		}

		/// <summary>
		/// 逆ｼﾘｱﾗｲｽﾞを実行
		/// </summary>
		/// <returns>成功したらtrue</returns>
		protected override bool Deserialize()
		{
			List<object> rdata = responseData as List<object>;
			
			
			if (rdata != null)
			{
				// 選択エリアのデータを更新する.
				appData.masterEnemies.Clear ();

				foreach (Dictionary<string, object> obj in rdata)
				{
					// 敵データを生成する
					MasterEnemyData enemy = new MasterEnemyData(obj);
					// Add throws on a duplicate enemy id, which ends the loop and leaves the table
					// only partly filled.
					appData.masterEnemies.Add (enemy.id, enemy);
				}

				return true;
			}	
			
			return false;
		}
		
		/// <summary>
		/// ﾘｸｴｽﾄ
		/// </summary>
		public override void Request()
		{
			BeginRequest(Base.Method.Get,
			             string.Format("{0}/api/users/{1}/areas/{2}/quests/{3}/enemies",
			              appData.systemData.apiServer,
			              appData.userData.identityKey,
			              areaId,
			              questId),
			              null);
		}
	}
}
