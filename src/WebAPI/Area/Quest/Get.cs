/*
 * Loads quest master data for an area into appData.masterQuests, either the whole list or a single
 * quest. Request and Deserialize both branch on questId, so it must not change between the two
 * calls. Zero asks for the area's list and rebuilds the table. Any other value fetches one quest
 * and updates only that quest's entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WebAPI.Area.Quest
{
	/// <summary>
	/// クエストの一覧を取得
	/// </summary>
	public class Get : Base
	{
		public long areaId;

		public long questId;
		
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
		protected override bool Deserialize( )
		{			
			// In list mode the table is cleared before the type check, so a response that is not a
			// list leaves it empty and the call returns false.
			if (questId == 0)
			{
				List<object> rdata = responseData as List<object>;
				appData.masterQuests.Clear();
				if (rdata != null)
				{
					foreach (Dictionary<string, object> obj in rdata)
					{
						MasterQuestData data = new MasterQuestData(obj);
						appData.masterQuests[data.id] = data;
					}
					return true;
				}	
			}
			else
			{
				Dictionary<string, object> rdata = responseData as Dictionary<string, object>;
				if (rdata != null)
				{
					MasterQuestData quest = new MasterQuestData(rdata);
					appData.masterQuests[quest.id] = quest;
					return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// ﾘｸｴｽﾄ
		/// </summary>
		public override void Request()
		{
			if (questId == 0)
			{
				BeginRequest(Base.Method.Get,
				             string.Format("{0}/api/areas/{1}/quests",
				              appData.systemData.apiServer,
				              areaId),
				              null);
			}
			else
			{
				BeginRequest(Base.Method.Get,
				             string.Format("{0}/api/areas/{1}/quests/{2}",
				              appData.systemData.apiServer,
				              areaId,
				              questId),
				              null);
			}
		}
	}
}
