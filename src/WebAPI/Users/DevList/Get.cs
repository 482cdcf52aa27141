/*
 * Fetches the developer user list and appends each entry to this request's own users list; app
 * data is not touched.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WebAPI.Users.DevList
{
	/// <summary>
	/// 開発担当者一覧を取得
	/// </summary>
	public class Get : Base
	{

		/// <summary>
		/// This list is never cleared here, so calling Request again on the same instance appends a
		/// second copy of the list.
		/// </summary>
		public List<UserData> users = new List<UserData>();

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
		protected override bool Deserialize()
		{			
			
			List<object> rdata = responseData as List<object>;
			if (rdata != null)
			{
				foreach (Dictionary<string, object> obj in rdata)
				{
					// ユーザ情報を更新する.
					users.Add(new UserData(obj));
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
			// Only the API server is needed, not the current user's key.
			BeginRequest(Base.Method.Get,
				             string.Format("{0}/api/users/dev_list",
					appData.systemData.apiServer),
						null);
		}
	}
}
