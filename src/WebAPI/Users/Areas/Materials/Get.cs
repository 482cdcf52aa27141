/*
 * Fetches the area-screen materials for one user item and replaces appData.userAreaMaterials with
 * them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WebAPI.Users.Areas.Materials
{
	/// <summary>
	/// エリア画面用素材.
	/// </summary>
	public class Get : Base
	{
		public long userItemId;
		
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
			// ディクショナリ情報です
			appData.userAreaMaterials = new Dictionary<long, UserAreaMaterialData>();
			
			// リストデータです
			List<object > datas = (List<object>)responseData;

			// 0件です
			if( datas.Count == 0 )
			{
				// An empty list still counts as success and leaves the dictionary empty.
				return true;
			}

			// Entries are keyed by their position in the response, not by an id: three materials
			// get keys 0, 1 and 2.
			int cnt = 0;
			foreach (Dictionary<string, object> obj in datas)
			{
				UserAreaMaterialData data = new UserAreaMaterialData();
				data.Deserialize(obj);
				
				// 追加
				appData.userAreaMaterials[cnt] = data;
				
				// カウントアップ
				cnt++;
			}

			return true;
		}
		
		/// <summary>
		/// 通信リクエスト
		/// </summary>
		public override void Request()
		{			
			BeginRequest(Base.Method.Get,
			             string.Format("{0}/api/users/{1}/areas/materials/{2}",
				appData.systemData.apiServer,appData.userData.identityKey, userItemId),
					null);
		}
	}
}
