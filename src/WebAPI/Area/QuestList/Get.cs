/*
 * Loads one area's quests together with the user's progress on them. Deserialize resets
 * appData.masterQuests and the area's own quest list, then keeps only the quests whose areaId
 * matches. It also records a QuestRecordData for every entry in appData.questRecords.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WebAPI.Area.QuestList
{
	/// <summary>
	/// クエストの一覧を取得
	/// </summary>
	public class Get : Base
	{
		public int areaId;
		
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
			// The area must already be present in appData.masterAreas. Both quest collections are
			// reset before the response is checked.
			MasterAreaData masterArea = appData.masterAreas [areaId];
			masterArea.masterQuests = new List<MasterQuestData> ();
			appData.masterQuests = new Dictionary<long, MasterQuestData>();
			List<object> rdata = responseData as List<object>;
			if (rdata != null)
			{
				foreach (Dictionary<string, object> obj in rdata)
				{
					// 指定エリアからクエストを生成
					MasterQuestData data = new MasterQuestData(obj);
					if( areaId == data.areaId)
					{
						appData.masterQuests[data.id] = data;
						masterArea.masterQuests.Add(data);
					}

					// ユーザー情報からクエスト進行情報を生成
					QuestRecordData questRecordData = new QuestRecordData(obj);
					// This runs for every entry, including the ones skipped above because they
					// belong to a different area.
					appData.questRecords[data.id] = questRecordData;

				}

				// エリア情報を更新
				appData.masterAreas[areaId] = masterArea;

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
			             string.Format("{0}/api/users/{1}/areas/{2}/quests",
			              appData.systemData.apiServer,
			              appData.userData.identityKey,
			              areaId),
			              null);
		}
	}
}
