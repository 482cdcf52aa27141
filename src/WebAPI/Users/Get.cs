/*
 * Fetches the current user's record and deserializes it straight into appData.userData, the same
 * object the request URL reads its identityKey from.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WebAPI.Users
{
	/// <summary>
	/// ユーザー情報を取得する.
	/// </summary>
	public class Get : Base
	{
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
			appData.userData.Deserialize((Dictionary<string, object>)responseData);

			// Returns true whatever the response held; the cast above throws if the response is a
			// non-null value of another type.
			return true;
			
		}
		
		/// <summary>
		/// 通信リクエスト
		/// </summary>
		public override void Request()
		{
			BeginRequest(Base.Method.Get,
			             string.Format("{0}/api/users/{1}",
				              appData.systemData.apiServer,
				              appData.userData.identityKey),
			              null);
		}
	}
}
