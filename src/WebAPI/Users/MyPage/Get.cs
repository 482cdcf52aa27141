/*
 * Fetches the my-page data. It refreshes appData.userData and keeps the present count and login
 * bonus state on this request for the caller to read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;

namespace WebAPI.Users.MyPage
{
	/// <summary>
	/// マイページ情報を取得する.
	/// </summary>
	public class Get : Base
	{
		
		public int presentCount;
		public bool isLoginBonusHourlies;
		public long loginBonusHourliesType;

		/// <summary>
		/// 初期化時にセットアップを実行
		/// </summary>
		public Get()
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
				Dictionary<string, object> user = (Dictionary<string, object>)rdata ["user"];

				// The key must be present and hold a list; an empty list means no bonus is
				// pending.
				List<object > loginBonusHourlies = (List<object>)rdata ["login_bonus_hourlies"];
				if (loginBonusHourlies.Count > 0)
				{
					isLoginBonusHourlies = true;
					foreach (Dictionary<string, object> hourlies in loginBonusHourlies)
					{
						// With several entries the loop keeps the last one's id: ids 2 then 5
						// leave 5.
						loginBonusHourliesType = hourlies.GetLong("id");
					}
				}
				else
				{
					isLoginBonusHourlies = false;
				}
					
				appData.userData.Deserialize(user);
				presentCount = rdata.GetInt("present_count");
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// 通信リクエスト
		/// </summary>
		public override void Request()
		{
			string url = string.Format("{0}/api/users/{1}/mypages",appData.systemData.apiServer,appData.userData.identityKey);
			// A request object is built here with Os and Version headers and handed to
			// BeginRequest, whereas the other requests pass null.
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
			req.Headers.Add("Os",ConstData.OS_TYPE.ToString());
			req.Headers.Add("Version", 1.ToString());
			BeginRequest(Base.Method.Get, url, req);
		}
	}
}
