/*
 * Fetches the enemy groups of one quest for the current user and rebuilds
 * appData.masterEnemyGroups from them; no other table is touched.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WebAPI.Area.QuestEnemyGroups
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

			// The table is cleared only after the response is known to be a list, so a failed
			// parse keeps the old groups.
			if (rdata != null)
			{
				// 選択エリアのデータを更新する.
				appData.masterEnemyGroups.Clear ();

				foreach (Dictionary<string, object> obj in rdata)
				{
					// 敵グループを生成する
					MasterEnemyGroupData group = new MasterEnemyGroupData(obj);
					// Add throws on a duplicate group id.
					appData.masterEnemyGroups.Add (group.id, group);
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
			             string.Format("{0}/api/users/{1}/areas/{2}/quests/{3}/enemy_groups",
			              appData.systemData.apiServer,
			              appData.userData.identityKey,
			              areaId,
			              questId),
			              null);
		}
	}
}
