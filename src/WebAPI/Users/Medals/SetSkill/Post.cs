/*
 * Sets a skill on one medal by putting both ids in the path, then refreshes that medal in
 * appData.userMedals from the response.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace WebAPI.Users.Medals.SetSkill
{
	public class Post : Base
	{
		public long medalId;
		public long skillId;
		
		/// <summary>
		/// 初期化時にセットアップを実行
		/// </summary>
		public Post()
		{
		}
		
		/// <summary>
		/// 逆シリアライズを実行
		/// </summary>
		/// <returns>成功したらtrue</returns>
		protected override bool Deserialize( )
		{
			if (responseData != null)
			{
				Dictionary<string, object> rdata = (Dictionary<string, object>)responseData;
				if( appData.userMedals.ContainsKey(rdata.GetLong("id")) == true)
				{
					appData.userMedals [rdata.GetLong("id")].Deserialize (rdata,appData.masterMedals,appData.masterMonsters);
				}
				else
				{
					// An unknown medal id is only logged, and the call still returns true.
					AppDebug.Log("キーが存在しない:" + rdata.GetLong("id"));
				}

				return true;
			}	
			return false;
		}
		
		/// <summary>
		/// 通信リクエスト
		/// </summary>
		public override void Request()
		{			
			// The body is an empty dictionary; everything the server needs is in the URL.
			parameters = new Dictionary<string, object>();

			BeginRequest(Base.Method.Post,
			             string.Format("{0}/api/users/{1}/medals/{2}/skills/{3}",
				appData.systemData.apiServer,
				              appData.userData.identityKey,
				              medalId,
				              skillId),
			              null);
		}
	}
}
