/*
 * Registers a new user under the current identityKey with the three chosen names, then loads the
 * returned user record into appData.userData.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace WebAPI.Users.Regist
{
	public class Post : Base
	{		
		public string name;
		public string majoName;
		public string miruName;
		
		/// <summary>
		/// ｺﾝｽﾄﾗｸﾀ
		/// </summary>
		public Post()
		{
		}
		
		/// <summary>
		/// 逆ｼﾘｱﾗｲｽﾞを実行
		/// </summary>
		/// <returns>成功したらtrue</returns>
		protected override bool Deserialize( )
		{			
			if (responseData != null)
			{
				appData.userData.Deserialize((Dictionary<string, object>)responseData);
				// The names sent in the request are written back after Deserialize, so they take
				// precedence over whatever the response held for them.
				appData.userData.name = name;
				appData.userData.majoName = majoName;
				appData.userData.miruName = miruName;
				return true;
			}	

			return false;
		}
		
		/// <summary>
		/// ﾘｸｴｽﾄ
		/// </summary>
		public override void Request()
		{
			parameters = new Dictionary<string, object>();
			parameters.Add("name",name);
			parameters.Add("majo_name",majoName);
			parameters.Add("miru_name",miruName);
			// The identity key is sent in the body, not in the path as in the other user requests.
			parameters.Add("identity_key",appData.userData.identityKey);
			
			BeginRequest(Base.Method.Post,
			             string.Format("{0}/api/users",
				              appData.systemData.apiServer),
			              null);
		}
	}
}
