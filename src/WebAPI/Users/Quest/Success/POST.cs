/*
 * Reports a won quest battle and stores the server's reply as appData.battleResult. The report
 * carries the medals used, the rating, the defeated enemy groups, the rewards, and the dropped
 * items and medals.
 */
using UnityEngine;

namespace WebAPI.Users.Quest.Success
{
	public class POST : Base
	{
		public long areaId;

		public long questId;

		public long[] userMedalIds;

		public int rating;

		public long [] enemyGroupIds;

		public int exp;

		public long gold;

		public long [] itemIds;

		public long[] medalIds;

		public bool enableRetryOnError = true;
		
		/// <summary>
		/// ｺﾝｽﾄﾗｸﾀ
		/// </summary>
		public POST()
		{
			enableRetryOnError = true;
		}
		
		/// <summary>
		/// 逆ｼﾘｱﾗｲｽﾞを実行
		/// </summary>
		/// <returns>成功したらtrue</returns>
		protected override bool Deserialize( )
		{			
			System.Collections.Generic.Dictionary<string, object> rdata = responseData as System.Collections.Generic.Dictionary<string, object>;
			
			if (rdata != null)
			{
				// The previous battle result is replaced by a new object, not merged.
				appData.battleResult = new BattleResult (rdata);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// ﾘｸｴｽﾄ
		/// </summary>
		public override void Request()
		{
			// Every field goes in the body under a snake_case key, for example userMedalIds as
			// user_medal_ids. The area and quest ids go only in the path.
			parameters = new System.Collections.Generic.Dictionary<string, object>();
			parameters.Add("user_medal_ids",userMedalIds);
			parameters.Add("rating",rating);
			parameters.Add("enemy_group_ids",enemyGroupIds);
			parameters.Add("exp",exp);
			parameters.Add("gold",gold);
			parameters.Add("item_ids",itemIds);
			parameters.Add("medal_ids",medalIds);
			
			BeginRequest(Base.Method.Post,
			             string.Format("{0}/api/users/{1}/areas/{2}/quests/{3}/battles/success",
			              appData.systemData.apiServer,
			              appData.userData.identityKey,
			              areaId,
			              questId),
			              null);
		}
	}
}
