/*
 * Fetches the current user's formations and rebuilds appData.userFormations, keyed by formation
 * id.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

namespace WebAPI.Users.Formation
{
	/// <summary>
	/// ユーザー編成配列一覧を取得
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
		protected override bool Deserialize()
		{			
			
			if (responseData != null)
			{
				// The table is cleared before the count check, so an empty response leaves no
				// formations.
				appData.userFormations.Clear();
				List<object > datas = (List<object>)responseData;
				if( datas.Count == 0 )
				{
					// 直接リストでレスポンスしてくる
					errorMessage = JsonMapper.ToJson(responseData);
					stackTrace = Environment.StackTrace;
					return false;
				}

				foreach (Dictionary<string, object> obj in datas)
				{
					UserFormationData data = new UserFormationData();
					data.Deserialize(obj);
					// Add throws on a duplicate formation id.
					appData.userFormations.Add(data.id,data);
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
			BeginRequest(Base.Method.Get,
			             string.Format("{0}/api/users/{1}/formations", appData.systemData.apiServer,appData.userData.identityKey),
			             null);
		}
	}
}
