/*
 * Fetches the user level-up master into the appData.masterUserLevelUps list, with a locally made
 * level 0 entry at the front.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WebAPI.UserLevelUp
{
	/// <summary>
	/// ユーザーのレベルアップマスタを取得する.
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
			appData.masterUserLevelUps.Clear();
			// レベル0のデータがないために、クラス内で再現して追加.
			MasterUserLevelUpData masterUserLevelUpInitData = new MasterUserLevelUpData();
			// Level 0 needs zero exp. It goes in first, so if the server lists levels from 1
			// upward in order, each entry's list index equals its level; for example, index 3
			// holds level 3.
			masterUserLevelUpInitData.level = 0;
			masterUserLevelUpInitData.exp = 0;
			appData.masterUserLevelUps.Add(masterUserLevelUpInitData);
			// On a failed parse the list keeps only the level 0 entry and the call returns false.
			if (rdata != null)
			{
				foreach (Dictionary<string, object> obj in rdata)
				{
					MasterUserLevelUpData masterUserLevelUpData = new MasterUserLevelUpData(obj);
					appData.masterUserLevelUps.Add(masterUserLevelUpData);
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
			             string.Format("{0}/api/user_level_ups", "http://mock-api.example"),
			              null);
		}
	}
}
