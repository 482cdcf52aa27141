/*
 * Reports a lost quest battle to the server. The response body is ignored, and the call counts as
 * successful whenever Deserialize runs.
 */
using UnityEngine;

namespace WebAPI.Users.Quest.Fail
{
	public class POST : Base
	{
		public long areaId;

		public long questId;
		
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
			return true;
		}
		
		/// <summary>
		/// ﾘｸｴｽﾄ
		/// </summary>
		public override void Request()
		{
			parameters = new System.Collections.Generic.Dictionary<string, object>();
			// Turns on the retry flag before sending. The body is an empty dictionary, and the
			// area and quest ids go in the path.
			enableRetryOnError = true;
			
			BeginRequest(Base.Method.Post,
			             string.Format("{0}/api/users/{1}/areas/{2}/quests/{3}/battles/fail",
			              appData.systemData.apiServer,
			              appData.userData.identityKey,
			              areaId,
			              questId),
			              null);
		}
	}
}
