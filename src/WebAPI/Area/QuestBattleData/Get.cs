/*
 * Loads the battle data of one quest for the current user and replaces four master tables:
 * enemies, enemy groups, enemy formations and enemy AIs. The response must be a dictionary holding
 * all four lists. Each table is cleared just before its own list is read, so the tables are
 * rebuilt in that order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WebAPI.Area.QuestBattleData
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
			Dictionary<string, object> rdata = responseData as Dictionary<string, object>;

			if (rdata != null)
			{
				// 敵キャラ配列の取得
				appData.masterEnemies.Clear ();
				// The dictionary indexer throws if the key is absent, and Add below throws if two
				// enemies share an id.
				List<object> respondEnemies = rdata ["enemies"] as List<object>;
				foreach (Dictionary<string, object> obj in respondEnemies)
				{
					// 敵データを生成する
					MasterEnemyData enemy = new MasterEnemyData(obj);
					appData.masterEnemies.Add (enemy.id, enemy);
				}


				// 敵グループ配列の取得
				appData.masterEnemyGroups.Clear ();
				List<object> respondEnemyGroups = rdata ["enemy_groups"] as List<object>;
				foreach (Dictionary<string, object> obj in respondEnemyGroups)
				{
					// 敵グループを生成する
					MasterEnemyGroupData group = new MasterEnemyGroupData(obj);
					appData.masterEnemyGroups.Add (group.id, group);
				}


				// 敵配置配列の取得
				appData.masterEnemyFormations.Clear ();
				List<object> respondEnemyFormations = rdata ["enemy_formations"] as List<object>;
				foreach (Dictionary<string, object> obj in respondEnemyFormations)
				{
					// 敵配置を生成する
					MasterEnemyFormation formation = new MasterEnemyFormation(obj);
					// Formations are keyed by group id, so the response may hold at most one
					// formation per enemy group; a second formation for the same group makes Add
					// throw.
					appData.masterEnemyFormations.Add (formation.groupId, formation);
				}

				// 敵AI配列の取得
				appData.masterEnemyAis.Clear ();
				List<object> respondEnemyAi = rdata ["enemy_ais"] as List<object>;
				foreach (Dictionary<string, object> obj in respondEnemyAi)
				{
					MasterEnemyAi ai = new MasterEnemyAi(obj);
					appData.masterEnemyAis.Add (ai.id, ai);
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
			// The user's identityKey is part of the path, so the user data must be loaded before
			// this request is sent.
			BeginRequest(Base.Method.Get,
			             string.Format("{0}/api/users/{1}/areas/{2}/quests/{3}",
			              appData.systemData.apiServer,
			              appData.userData.identityKey,
			              areaId,
			              questId),
			              null);
		}
	}
}
