/*
 * Claims the given present boxes and applies the returned user record, item list and medals to app
 * data. Each section is optional and is handled only when its key is present in the response.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace WebAPI.Users.PresentBoxes
{
	/// <summary>
	/// プレゼントボックスの受取
	/// </summary>
	public class Post : Base
	{
		public long[] presentBoxIds;

		public List<UserData> users = new List<UserData>();
		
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
			Dictionary<string, object> rdata = responseData as Dictionary<string, object>;
			if (rdata != null)
			{
				// データを逆シリアライズする.
				if (rdata.ContainsKey("user"))
				{
					Dictionary<string, object> user = (Dictionary<string, object>)rdata["user"];
					appData.userData.Deserialize(user);
					
				}
				if (rdata.ContainsKey("items"))
				{
					// Items replace appData.userItems as a whole. A repeated master item id keeps
					// the last entry, and each master id must already be in appData.masterItems.
					Dictionary<long, UserItemData> items = new Dictionary<long, UserItemData>();
					List<object > itemDatas = (List<object>)rdata["items"];
					if (itemDatas != null)
					{
						foreach (Dictionary<string, object> obj in itemDatas)
						{
							UserItemData item = new UserItemData(obj);
							item.masterItem = appData.masterItems[item.masterItemId];
							items[item.masterItemId] = item;
						}
						appData.userItems = items;
					}
				}
				if (rdata.ContainsKey("medals"))
				{
					List<object > medals = (List<object>)rdata["medals"];
					if (medals != null)
					{
						foreach (Dictionary<string, object> obj in medals)
						{
							UserMedalData medal = new UserMedalData(obj, appData.masterMedals, appData.masterMonsters);
							// Remove followed by Add works as an upsert: a new medal is added, and
							// an existing one is replaced by a new object rather than updated in
							// place.
							appData.userMedals.Remove(medal.id);
							appData.userMedals.Add(medal.id,medal);
						}
					}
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
			// The id array is sent as the present_box_ids value.
			parameters.Add("present_box_ids",presentBoxIds);
			
			BeginRequest(Base.Method.Post,
			             string.Format("{0}/api/users/{1}/present_boxes",
			              appData.systemData.apiServer,
			              appData.userData.identityKey),
			              null);
		}
	}
}
