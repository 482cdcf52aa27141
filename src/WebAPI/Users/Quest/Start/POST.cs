/*
 * Starts a quest battle with the chosen enemy groups and reads the experience and medal drop rates
 * back into expRate and dropMedalRate.
 */
using UnityEngine;

namespace WebAPI.Users.Quest.Start
{
	public class POST : Base
	{
		public long areaId;

		public long questId;

		public long[] enemyGroupIds;

		/// <summary>
		/// Set from the response, not sent; any value set before Request is overwritten once
		/// Deserialize runs.
		/// </summary>
		public int expRate;

		public int dropMedalRate;
		
		/// <summary>
		/// ｺﾝｽﾄﾗｸﾀ
		/// </summary>
		public POST()
		{
		}
		
		/// <summary>
		/// 逆ｼﾘｱﾗｲｽﾞを実行
		/// </summary>
		/// <returns>成功したらtrue</returns>
		protected override bool Deserialize( )
		{			
			System.Collections.Generic.Dictionary<string, object> rdata = responseData as System.Collections.Generic.Dictionary<string, object>;
			expRate = rdata.GetInt("exp_rate");
			dropMedalRate = rdata.GetInt("drop_medal_rate");
			return true;
		}
		
		/// <summary>
		/// ﾘｸｴｽﾄ
		/// </summary>
		public override void Request()
		{
			parameters = new System.Collections.Generic.Dictionary<string, object>();
			// Enemy group ids go in the body; area and quest ids go in the path.
			parameters.Add("enemy_group_ids",enemyGroupIds);
			
			BeginRequest(Base.Method.Post,
			             string.Format("{0}/api/users/{1}/areas/{2}/quests/{3}/battles/start",
			              appData.systemData.apiServer,
			              appData.userData.identityKey,
			              areaId,
			              questId),
			              null);
		}
	}
}
