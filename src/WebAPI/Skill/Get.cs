/*
 * Fetches the skill master and rebuilds appData.masterSkills, keyed by skill id.
 */
using UnityEngine;
using System.Collections.Generic;

namespace WebAPI.Skill
{
	/// <summary>
	/// スキルマスタを取得する.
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
			// Cleared before the type check, so a failed parse leaves no skills and the call
			// returns false.
			appData.masterSkills.Clear();
			if (rdata != null)
			{
				foreach (Dictionary<string, object> obj in rdata)
				{
					MasterSkillData data = new MasterSkillData(obj);
					// Uses index assignment rather than Add, so a repeated id keeps the last entry
					// instead of throwing.
					appData.masterSkills[data.id] = data;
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
			             string.Format("{0}/api/skill","http://mock-api.example"),
			              null);
		}
	}
}
