/*
 * Fetches the purchase master and rebuilds the appData.masterPurchases list from it, with one
 * entry per response item in response order.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace WebAPI.Purchase
{
	/// <summary>
	/// 課金マスタを取得する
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
			List<object> rdata = responseData as List<object>;
			// Cleared before the type check, so a response that is not a list leaves the list
			// empty and the call returns false.
			appData.masterPurchases.Clear();
			if (rdata != null)
			{
				foreach (Dictionary<string, object> obj in rdata)
				{
					MasterPurchaseData data = new MasterPurchaseData(obj);
					appData.masterPurchases.Add(data);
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
			// The host is a fixed literal here, not appData.systemData.apiServer.
			BeginRequest(Base.Method.Get,
			             string.Format("{0}/api/purchases","http://mock-api.example"),
			              null);
		}
	}
}
