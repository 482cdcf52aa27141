/*
 * Ranks up one medal, then applies the returned medal and the user's full item list to app data.
 * The response must hold both a medal dictionary and an items list.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace WebAPI.Users.Medals.RankUp
{
	public class Post : Base
	{
		public long medalId;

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
				
				Dictionary<string, object> medal = (Dictionary<string, object>)rdata ["medal"];
				if (appData.userMedals.ContainsKey (medal.GetLong ("id")) == true) 
				{
					appData.userMedals [medal.GetLong ("id")].Deserialize (medal, appData.masterMedals, appData.masterMonsters);
				}
				else
				{
					AppDebug.Log ("キーが存在しない:" + medal.GetLong ("id"));
					// Unlike the ability and skill requests, an unknown medal is treated as a
					// failure here, and the item list is then left unchanged.
					return false;
				}

				// Items are cleared and refilled in place, keyed by master item id. Add throws on
				// a repeated id, and each master id must already be in appData.masterItems.
				appData.userItems.Clear ();
				List<object> items = (List<object>)rdata ["items"];
				for (int i = 0; i < items.Count; i++) 
				{
					Dictionary<string, object> aItem = (Dictionary<string, object>)items [i];
					UserItemData data = new UserItemData (aItem);
					data.masterItem = appData.masterItems[data.masterItemId];
					appData.userItems.Add (data.masterItemId, data);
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
			parameters = new Dictionary<string, object>();

			BeginRequest(Base.Method.Post,
			             string.Format("{0}/api/users/{1}/medals/{2}/rank_up",
				              appData.systemData.apiServer,
				              appData.userData.identityKey,
				              medalId),
			              null);
		}
	}
}
