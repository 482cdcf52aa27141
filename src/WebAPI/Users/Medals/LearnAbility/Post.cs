/*
 * Asks the server to learn an ability on one medal, then refreshes that medal in
 * appData.userMedals from the returned medal data.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace WebAPI.Users.Medals.LearnAbility
{
	public class Post : Base
	{
		public long medalId;
		public int rank;
		public int groupIndex;
		public int abilityIndex;
		public uint learnedBit;
		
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
					// A medal id missing from the local table is only logged; the call still
					// reports success and nothing is added.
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
			// A new parameters dictionary is built on each call, so the field values set just
			// before Request are the ones that are sent.
			parameters = new Dictionary<string, object>();
			parameters.Add("rank",rank);
			parameters.Add("group_index",groupIndex);
			parameters.Add("ability_index",abilityIndex);
			parameters.Add("learned_bit",learnedBit);
			
			BeginRequest(Base.Method.Post,
			             string.Format("{0}/api/users/{1}/medals/{2}/abilities",
				              appData.systemData.apiServer,
				              appData.userData.identityKey,
				              medalId),
			              null);
		}
	}
}
