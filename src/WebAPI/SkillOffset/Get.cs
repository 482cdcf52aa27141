/*
 * Fetches the skill offset master and rebuilds appData.masterSkillOffsets, keyed by id.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WebAPI.SkillOffset
{
	/// <summary>
	/// スキルオフセットマスタを取得する.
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
			// Cleared before the type check, so a response that is not a list leaves the table
			// empty and the call returns false.
			appData.masterSkillOffsets.Clear();
			if (rdata != null)
			{
				foreach (Dictionary<string, object> obj in rdata)
				{
					MasterSkillOffsetData data = new MasterSkillOffsetData(obj);
					// A repeated id overwrites the earlier entry, where Add would have thrown.
					appData.masterSkillOffsets[data.id] = data;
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
			             string.Format("{0}/api/skill_offset", "http://mock-api.example"),
			              null);
		}
	}
}
