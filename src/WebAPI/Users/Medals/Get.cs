/*
 * Loads the current user's medals, either all of them or a single one. Request and Deserialize
 * both branch on userMedalId, so it must stay the same between the two calls. Zero fetches the
 * list and rebuilds appData.userMedals. Any other id fetches one medal and updates or adds just
 * that entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WebAPI.Users.Medals
{
	/// <summary>
    /// ユーザー所持メダルの一覧
    /// </summary>
	public class Get : Base
	{
		public long userMedalId;
		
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
			if (userMedalId == 0)
			{
				AppDebug.Log ("UsersMedals Get::Desirialize()1");
				List<object> rdata = responseData as List<object>;
				// Cleared before the type check, so a failed list parse leaves no medals and the
				// call returns false.
				appData.userMedals.Clear();
				if (rdata != null)
				{
					foreach (Dictionary<string, object> obj in rdata)
					{
						UserMedalData data = new UserMedalData(obj, appData.masterMedals, appData.masterMonsters);
						appData.userMedals.Add(data.id,data);
					}
					return true;
				}	
			}
			else
			{
				Dictionary<string, object> rdata = responseData as Dictionary<string, object>;
				if (rdata != null)
				{
					// The id is unboxed, so it must arrive as a long. An existing medal is updated
					// in place, which keeps the same object for anyone already holding it.
					long mId = (long)rdata["id"];
					if (appData.userMedals.ContainsKey (mId)) 
					{
						appData.userMedals [mId].Deserialize (rdata,appData.masterMedals,appData.masterMonsters);
					}
					else
					{
						appData.userMedals.Add (mId, new UserMedalData (rdata,appData.masterMedals,appData.masterMonsters));
					}
					return true;
				}	
			}

			return false;
		}
		
		/// <summary>
		/// 通信リクエスト
		/// </summary>
		public override void Request()
		{
			if (userMedalId == 0)
			{
				BeginRequest(Base.Method.Get,
			             string.Format("{0}/api/users/{1}/medals",
				              appData.systemData.apiServer,
				              appData.userData.identityKey),
				              null);
			}
			else
			{
				BeginRequest(Base.Method.Get,
				             string.Format("{0}/api/users/{1}/medals/{2}",
				              appData.systemData.apiServer,
				              appData.userData.identityKey,
				              userMedalId),
				              null);
			}
		}
	}
}
